/// <summary>
/// Two statuses; OPENED is 0 and therefore the default value.
/// </summary>
public enum DirectMatchStatus
{
	OPENED,
	CLOSED
}
