/// <summary>
/// Callback signature that receives a ChallengeCancelledResult and returns nothing.
/// </summary>
public delegate void ChallengeCancelledEventHandler(ChallengeCancelledResult result);
