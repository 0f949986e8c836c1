using System;

/// <summary>
/// Marks a const string as the fallback text of a translation key (Localizer.Get(Key, value)).
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class LocalizedAttribute : Attribute
{
	public string Key { get; private set; }
	public LocalizedAttribute(string key) { Key = key; }
}
