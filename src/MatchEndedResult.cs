using System.Collections.Generic;

/// <summary>
/// A finished match from one player's side; Opponents hold the other side(s) with the same keys.
/// </summary>
public class MatchEndedResult : HasRewards
{
	public string MatchId { get; set; }
	public string PackId { get; set; }
	public MatchResult Result { get; set; }
	public Dictionary<string, int> Score { get; set; }
	public Player Player { get; set; }   // the player after the match
	public Level PackLevel { get; set; }
	public int PackXP { get; set; }
	public Dictionary<string, int> Answers { get; set; }   // "correct", "incorrect"
	public int LeaderboardPosition { get; set; }
	public int LeaderboardRating { get; set; }
	public List<MatchOpponent> Opponents { get; set; }
}
