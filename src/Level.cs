/// <summary>
/// XP is the total XP at the start of this level, NextLevelXP the total XP the next level needs.
/// </summary>
public class Level
{
	public int Number { get; set; }
	public int XP { get; set; }
	public int NextLevelXP { get; set; }
}
