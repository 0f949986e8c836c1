/// <summary>
/// This player's state in a duel.
/// </summary>
public enum DirectMatchState
{
	UNDEFINED,
	Invited,      // invited and not yet accepted
	notStarted,   // created or accepted, no round answered yet
	Started,
	Finished
}
