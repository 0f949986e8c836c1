/// <summary>
/// One leaderboard row: a player's id and name, rating, win, loss and draw counts, games played and
/// position.
/// </summary>
public class LeaderboardsPlayer
{
	public string Id { get; set; }
	public string Name { get; set; }
	public int rating { get; set; }
	public int win { get; set; }
	public int loss { get; set; }
	public int draw { get; set; }
	public int gamesPlayed { get; set; }
	public int position { get; set; }
}
