using UnityEngine.SocialPlatforms;

/// <summary>
/// Game Center sign-in. On Android there is no Game Center: Init reports Authenticate with no user
/// on the next frame, and the game goes on to create its session.
/// </summary>
public class GameCenterWrapper
{
	public enum GameCenterMessageType { Authenticate }

	public struct GameCenterMessage
	{
		public object user;   // null: no Game Center user
	}

	public static void Init()
	{
		Wait.Run(0f, () => Messenger.TriggerMessage(GameCenterMessageType.Authenticate.ToString(), new GameCenterMessage { user = null }));
	}

	public static void ShowLeaderboardUI(string leaderboardId, TimeScope timeScope)
	{
		CustomDebug.Log("Game Center leaderboard " + leaderboardId + " (" + timeScope + ") is not available on this platform");
	}
}
