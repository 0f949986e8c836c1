/*
 * One season's leaderboard rows, with the month as text and the year as a number.
 */
using System.Collections.Generic;

public class Leaderboard
{
	public List<LeaderboardsPlayer> List { get; set; }   // by descending rating
	public string seasonMonth { get; set; }
	public int seasonYear { get; set; }
}
