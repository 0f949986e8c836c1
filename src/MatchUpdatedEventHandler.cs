/// <summary>
/// Callback signature that receives a Match instance and returns nothing.
/// </summary>
public delegate void MatchUpdatedEventHandler(Match match);
