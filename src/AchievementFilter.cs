/// <summary>
/// Three filter values numbered 0 to 2 in declaration order; Received, as 0, is the default.
/// </summary>
public enum AchievementFilter
{
	Received,
	Locked,
	All
}
