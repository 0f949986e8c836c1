/// <summary>
/// Five audio actions numbered 0 to 4 in declaration order, from Play through SelfDestruct.
/// </summary>
public enum AudioActionType
{
	Play,
	Stop,
	Reset,
	SetTo,
	SelfDestruct
}
