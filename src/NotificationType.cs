/// <summary>
/// Thirteen notification kinds numbered 0 to 12; Default is 0, so unset fields read as Default.
/// </summary>
public enum NotificationType
{
	Default,
	InvitationAccepted,
	NewFollower,
	NewFriend,
	DirectMatchAccepted,
	DirectMatchDeclined,
	DirectMatchReceived,
	DirectMatchEnded,
	WaitForOpponentTurn,
	WaitForOpponentTurnOrSkip,
	WaitForInvitationResponse,
	MatchAlreadyInProgress,
	AchievementReceived
}
