/// <summary>
/// Callback signature that receives a FolloweesList together with a playerId string.
/// </summary>
public delegate void FolloweesListEventHandler(FolloweesList followeesList, string playerId);
