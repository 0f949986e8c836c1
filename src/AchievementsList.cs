using System.Collections.Generic;
using System.Linq;

public class AchievementsList
{
	public List<Achievement> achievementsList;

	public Achievement GetById(string id)
	{
		return achievementsList.FirstOrDefault(a => a.id == id);
	}

	// The player's level titles, highest first.
	public Achievement[] GetPlayerTitles(List<string> playerAchievements)
	{
		return GetPlayerAchievements(playerAchievements).Where(a => a.attributeName == "level").OrderByDescending(a => a.attributeLevel).ToArray();
	}

	// The listed achievements the player holds, in list order.
	public Achievement[] GetPlayerAchievements(List<string> playerAchievements)
	{
		return achievementsList.Where(a => playerAchievements.Contains(a.id)).ToArray();
	}
}
