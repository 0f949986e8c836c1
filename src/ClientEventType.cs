/// <summary>
/// Single-member enum; IN_APP_PURCHASE is 0, so it is also the default.
/// </summary>
public enum ClientEventType
{
	IN_APP_PURCHASE
}
