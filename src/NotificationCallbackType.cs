/// <summary>
/// Two callback kinds: Duel, which is 0 and the default, and Invite.
/// </summary>
public enum NotificationCallbackType
{
	Duel,
	Invite
}
