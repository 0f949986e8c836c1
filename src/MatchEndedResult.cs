using System;
using System.Collections.Generic;
using UnityEngine;

public class MatchEndedResult
{
    public string MatchId { get; set; }
    public MatchResult Result { get; set; }
    public Dictionary<string, int> Score { get; set; }
    public List<MatchOpponent> Opponents { get; set; }
    public string PackId { get; set; }
    public Level PackLevel { get; set; }
    public Dictionary<string, int> Answers { get; set; }
    public int LeaderboardPosition { get; set; }
    public int LeaderboardRating { get; set; }
    public int SumRewardsByItem(string item) { throw null; }
}
