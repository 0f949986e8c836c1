using System;
using System.Collections.Generic;
using UnityEngine;

public class AchievementsList
{
    public List<Achievement> achievementsList;
    public Achievement GetById(string id) { throw null; }
    public Achievement[] GetPlayerTitles(List<string> playerAchievements) { throw null; }
    public Achievement[] GetPlayerAchievements(List<string> playerAchievements) { throw null; }
}
