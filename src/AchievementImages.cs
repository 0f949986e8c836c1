public class AchievementImages
{
	public string big;   // image URL
}
