using System.Collections.Generic;

/// <summary>A social profile (Facebook or Game Center) as the wrappers hand it over: a dictionary with "id", "name" and an optional picture URL.</summary>
public class ProfilePrototype
{
	public string Id { get; set; }
	public string Name { get; set; }
	public string ImageURL { get; set; }

	public ProfilePrototype(object source)
	{
		var d = source as IDictionary<string, object>;
		if (d == null) return;
		object id = Get(d, "id");
		Id = id == null ? null : id.ToString();
		Name = Get(d, "name") as string;
		object picture = Get(d, "picture") ?? Get(d, "imageURL") ?? Get(d, "url");
		// Graph style: { "data": { "url": ... } }
		var pd = picture as IDictionary<string, object>;
		if (pd != null) picture = Get(pd, "data") is IDictionary<string, object> data ? Get(data, "url") : Get(pd, "url");
		ImageURL = picture as string;
	}

	static object Get(IDictionary<string, object> d, string key)
	{
		object v;
		return d.TryGetValue(key, out v) ? v : null;
	}

	public override string ToString() { return "Profile " + Id + " (" + Name + ")"; }
}
