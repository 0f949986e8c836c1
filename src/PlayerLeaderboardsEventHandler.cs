/// <summary>
/// Callback signature that receives a LeaderboardsPlayer and returns nothing.
/// </summary>
public delegate void PlayerLeaderboardsEventHandler(LeaderboardsPlayer playerLeaderboard);
