using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Social ids sent with LOGIN and POST /sessions, keyed by LinkedIdType name.
/// </summary>
public class LinkedIds
{
	public Dictionary<string, string> Ids { get; private set; }

	public LinkedIds() { Ids = new Dictionary<string, string>(); }

	public bool HasIds { get { return Ids.Count > 0; } }

	public void Add(LinkedIdType type, string id)
	{
		Ids[type.ToString()] = id;
	}

	public override string ToString() { return "LinkedIds(" + string.Join(", ", Ids.Select(kv => kv.Key + "=" + kv.Value)) + ")"; }
}
