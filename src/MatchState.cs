/// <summary>
/// Four match states numbered 0 to 3; OPENED is the default value.
/// </summary>
public enum MatchState
{
	OPENED,
	ACCEPTED,
	DECLINED,
	FINISHED
}
