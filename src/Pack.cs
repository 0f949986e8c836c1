using System.Collections.Generic;

public class Pack
{
	public string Id { get; set; }
	public string Name { get; set; }
	public string Description { get; set; }
	public string Image { get; set; }   // image URL
	public List<string> Tags { get; set; }
	public long ReleaseDate { get; set; }   // Unix ms
	public Level Level { get; set; }
	public int MaxLevel { get; set; }
	public int XP { get; set; }
	public bool IsOwned { get; set; }
	public bool IsLocalised { get; set; }
	public int SoftCurrencyPrice { get; set; }
	public int HardCurrencyPrice { get; set; }
	public string LeaderboardId { get; set; }

	// The packs carry no artist list, so this is the description alone.
	public string MergedDescription { get { return Description; } }

	public bool HasTag(string tag)
	{
		return Tags.Exists(t => string.Equals(t, tag, System.StringComparison.OrdinalIgnoreCase));
	}
}
