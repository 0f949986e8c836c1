using System.Collections.Generic;

public class Pack
{
	public string Id { get; set; }
	public string Name { get; set; }
	public string Description { get; set; }
	public List<string> Artists { get; set; }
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

	public string MergedDescription
	{
		get
		{
			if (Artists == null || Artists.Count == 0) return Description ?? string.Empty;
			return (string.IsNullOrEmpty(Description) ? string.Empty : Description + "\n\n") + string.Join(", ", Artists);
		}
	}

	public bool HasTag(string tag)
	{
		return Tags != null && Tags.Exists(t => string.Equals(t, tag, System.StringComparison.OrdinalIgnoreCase));
	}
}
