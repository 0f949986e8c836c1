/// <summary>
/// Callback signature that receives a FollowersList together with a playerId string.
/// </summary>
public delegate void FollowersListEventHandler(FollowersList followersList, string playerId);
