/// <summary>
/// Callback signature that receives a VerifiedFollowee and returns nothing.
/// </summary>
public delegate void VerifyFolloweesEventHandler(VerifiedFollowee verifiedFollowee);
