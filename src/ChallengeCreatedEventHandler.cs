/// <summary>
/// Callback signature that receives a ChallengeCreatedResult and returns nothing.
/// </summary>
public delegate void ChallengeCreatedEventHandler(ChallengeCreatedResult result);
