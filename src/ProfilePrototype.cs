using System.Collections.Generic;

/// <summary>
/// A social profile as the wrappers hand it over: a dictionary with "id" and "name" (no picture URL
/// comes with it).
/// </summary>
public class ProfilePrototype
{
	public string Id { get; set; }
	public string Name { get; set; }
	public string ImageURL { get; set; }

	public ProfilePrototype(object source)
	{
		var d = (IDictionary<string, object>)source;
		Id = d["id"].ToString();
		Name = d["name"] as string;
	}

	public override string ToString() { return "Profile " + Id + " (" + Name + ")"; }
}
