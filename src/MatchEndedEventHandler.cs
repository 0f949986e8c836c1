/// <summary>
/// Callback signature that receives a MatchEndedResult and returns void.
/// </summary>
public delegate void MatchEndedEventHandler(MatchEndedResult result);
