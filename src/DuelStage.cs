/// <summary>
/// Seven duel stages numbered 0 to 6; Prototype is first and is the default.
/// </summary>
public enum DuelStage
{
	Prototype,
	InviteSent,
	InviteReceived,
	ReadyToPlay,
	Paused,
	Skippable,
	History
}
