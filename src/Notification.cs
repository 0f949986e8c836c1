/*
 * A notification of one type with string metadata, stamped with the current time when it is built.
 * IsEqual compares type, stamp and metadata.
 */
using System.Collections.Generic;
using System.Linq;

public class Notification
{
	public NotificationType type;
	public Dictionary<string, string> Meta { get; set; }
	public long Timestamp { get; set; }   // Unix ms

	public Notification(NotificationType type, Dictionary<string, string> meta)
	{
		this.type = type;
		Meta = meta;
		Timestamp = TimeTools.UtcNow();
	}

	public bool IsEqual(Notification other)
	{
		// The stamps must match too, so two notifications with the same type and meta that were
		// built at different times are unequal. Meta must be non-null on both sides.
		return type == other.type && Timestamp == other.Timestamp &&
			Meta.Count == other.Meta.Count && Meta.All(kv => { string v; return other.Meta.TryGetValue(kv.Key, out v) && v == kv.Value; });
	}
}
