using System;
using System.Collections.Generic;
using UnityEngine;

public class Leaderboard
{
    public List<LeaderboardsPlayer> List { get; set; }
    public string seasonMonth { get; set; }
    public int seasonYear { get; set; }
}
