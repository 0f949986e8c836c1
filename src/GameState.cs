/// <summary>
/// Any is explicitly 0, so an unset GameState equals Any; the other 26 members number implicitly 1
/// to 26, and inserting one mid-list renumbers all later members.
/// </summary>
public enum GameState
{
	Any = 0,
	SettingServerSettings,
	GameStarted,
	SessionCreated,
	UnlockingPack,
	LoggedIn,
	WaitingForMatch,
	SendingChallenge,
	ChallengeAccepted,
	ChallengeCanceled,
	StartingMatch,
	StartingBotMatch,
	RoundStart,
	RoundInProgress,
	WaitingForPlayer,
	WaitingForOpponent,
	Answered,
	MatchResumed,
	MatchForfeited,
	MatchEnded,
	NotConnected,
	Disconnected,
	ChallengeDeclined,
	ChallengeClicked,
	SendingRandomChallenge,
	ChallengeTimedOut,
	ClockTimedOut
}
