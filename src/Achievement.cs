/// <summary>
/// attributeName "level" marks a player title; attributeLevel is the level or count required.
/// </summary>
public class Achievement
{
	public string id;
	public string title;
	public string description;
	public AchievementImages images;
	public string attributeName;
	public int attributeLevel;
}
