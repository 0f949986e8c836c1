/// <summary>
/// Commands NetworkGameService names in its errors (GameError.Command).
/// </summary>
public static class GameCommand
{
	public const string UPDATE_PLAYER = "UPDATE_PLAYER";
	public const string CREATE_SESSION = "CREATE_SESSION";
}
