/// <summary>
/// Two store kinds; GOOGLE_PLAY is 0 and ITUNES is 1.
/// </summary>
public enum InAppPurchaseType
{
	GOOGLE_PLAY,
	ITUNES
}
