/*
 * Holds one shared set of translations: ApplyData replaces the whole dictionary and then raises
 * updateLocalizationEvent for subscribers, and Get looks keys up in whichever dictionary was
 * applied last.
 */
using System.Collections.Generic;

/// <summary>
/// Translations loaded from the CDN's translations/&lt;iso&gt;.json; Get falls back to the given
/// text.
/// </summary>
public class Localizer
{
	public delegate void UpdateLocalizationHandler();

	static Localizer instance;
	public static Localizer Instance { get { return instance ?? (instance = new Localizer()); } }

	public event UpdateLocalizationHandler updateLocalizationEvent;

	Dictionary<string, string> translations = new Dictionary<string, string>();

	public string Get(string key, string defaultValue)
	{
		string value;
		// A missing key and an empty translation both yield defaultValue.
		return translations.TryGetValue(key, out value) && !string.IsNullOrEmpty(value) ? value : defaultValue;
	}

	public void ApplyData(Dictionary<string, string> data)
	{
		translations = data;
		if (updateLocalizationEvent != null) updateLocalizationEvent();
	}
}
