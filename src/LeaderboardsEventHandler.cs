/// <summary>
/// Callback signature that receives one Leaderboard and returns nothing.
/// </summary>
public delegate void LeaderboardsEventHandler(Leaderboard leaderboard);
