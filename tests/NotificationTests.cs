using System;
using System.Linq;
using Xunit;

public class NotificationTests : GameTest
{
	NotificationBarController Bar { get { return UnityEngine.Object.FindObjectOfType<NotificationBarController>(); } }

	// The messages the bar shows, top to bottom.
	string[] Shown()
	{
		const string prefix = "notificationTemplate(Clone)/message: ";
		return Run("screen").Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith(prefix)).Select(l => l.Substring(prefix.Length)).ToArray();
	}

	void Shows(params string[] messages) { Until(() => Shown().SequenceEqual(messages), 20); }

	void Click(string message)
	{
		int n = Array.IndexOf(Shown(), message) + 1;
		Assert.True(n > 0, message);
		Run("click NotificationItem#" + n + ".ClickNotification");
	}

	// Seconds between the bar's items (the scene's 0.3 unless a test sets it before the start).
	float itemDelay = 0.3f;

	/// <summary>New players follow the player before the first check, which polls every 10 s instead of every minute.</summary>
	(string Id, string Token)[] StartFollowedBy(params string[] names)
	{
		var others = names.Select(name => Remote.NewPlayer(Port, name)).ToArray();
		StartHost("--speed", "4");
		Bar.checkTimeout = 10;
		Bar.delayBetweenNotifications = itemDelay;
		Run("click ServerSettingsScreenController.OnClickStart");
		Until(() => Current is FirstGameTutorialController);
		foreach (var f in others) Remote.Follow(Port, f.Id, Data.player.Id);
		Run("click FirstGameTutorialController.OnPressSkipTutorial");
		return others;
	}

	void Accept(string id, string duel) { Remote.Post(Port, "/player/" + id + "/matches/" + duel + "/accept", new { timestamp = 0 }); }

	[Fact]
	public void NotificationsShowOutsideMatchesThreeAtATimeAndOpenWhatTheyAreAbout()
	{
		var bob = Remote.NewPlayer(Port, "BOB");
		var others = StartFollowedBy("CAROL", "DAVE", "EVE", "FRANK");
		var (carol, dave) = (others[0], others[1]);
		var mine = (Data.player.Id, Data.player.AuthToken);
		string me = mine.Id;

		// the first check, on the way to the main menu: three at a time, then the next, then closed
		Shows("CAROL FOLLOWED YOU", "DAVE FOLLOWED YOU", "EVE FOLLOWED YOU");
		Run("click NotificationBarController.CloseAllNotificationsOrScrollToNext");
		Shows("FRANK FOLLOWED YOU");
		Run("click NotificationBarController.CloseAllNotificationsOrScrollToNext");
		Shows();
		Until(() => !Bar.closeNotificationsButton.activeSelf);

		// a new follower on the main menu, within one check
		Remote.Follow(Port, bob.Id, me);
		Shows("BOB FOLLOWED YOU");
		long at;
		lock (Server.State) at = ServerPlayer(me).Notifications.Last().Timestamp;
		Assert.Contains("notificationTemplate(Clone)/time: " + DateTimeOffset.FromUnixTimeMilliseconds(at).LocalDateTime.ToString("MM/dd HH:mm"), Run("screen"));
		Assert.IsType<MainMenuScreenController>(Current);
		Click("BOB FOLLOWED YOU");
		Until(() => Current is PlayerProfileScreenController && Overlay == null);
		Assert.Contains("nameText: BOB", Run("screen"));
		Shows();

		// Bob's duel, played up to the player's last round
		string duel = Remote.CallOut(Port, bob.Id, me);
		Accept(me, duel);
		foreach (var (player, rounds) in new[] { (bob, new[] { 1 }), (mine, new[] { 1, 2 }), (bob, new[] { 2, 3 }), (mine, new[] { 3, 4 }), (bob, new[] { 4, 5 }) })
			RemoteAnswers(player, duel, rounds);
		Shows("BOB CALLED YOU OUT!");
		Click("BOB CALLED YOU OUT!");
		Until(() => Current is DuelsScreenController && Run("screen").Contains("statusText: YOUR TURN"));

		// nothing during the match or on its end screen; its achievement after them
		Run("click DuelItem.OnClickPlay");
		Until(() => Current is MatchScreenController);
		Remote.CallOut(Port, carol.Id, me);
		Run("click CardController.ClickChoice " + CardOf(5).ButtonOf(1));
		Until(() => Current is EndMatchScreenController);
		Host.RunFor(12);
		Assert.Empty(Shown());
		Run("click GameManager.ShowRewardsScreen");
		var rewards = (RewardsScreenController)Current;
		Until(() => rewards.xpCoinPair.txtXP.text != "");
		Assert.Empty(Shown());
		Run("click RewardsScreenController.OnClickContinue");
		Until(() => Current is SummaryScreenController);
		Shows("CAROL CALLED YOU OUT!", "ACHIEVEMENT UNLOCKED: Debut", "ACHIEVEMENT UNLOCKED: Sharp Ear");
		Click("ACHIEVEMENT UNLOCKED: Debut");
		Until(() => Current is PlayerAchievementsScreenController);

		// a duel of the player's that Dave finished opens its result
		string ended = Remote.CallOut(Port, me, dave.Id);
		Accept(dave.Id, ended);
		foreach (var (player, rounds) in new[] { (mine, new[] { 1 }), (dave, new[] { 1, 2 }), (mine, new[] { 2, 3 }), (dave, new[] { 3, 4 }), (mine, new[] { 4, 5 }), (dave, new[] { 5 }) })
			RemoteAnswers(player, ended, rounds);
		Shows("DAVE ACCEPTED YOUR CHALLENGE", "MATCH AGAINST DAVE IS FINISHED!");
		Click("MATCH AGAINST DAVE IS FINISHED!");
		Until(() => Current is EndMatchScreenController);
		Assert.Equal(ended, Data.result.MatchId);
	}

	[Fact]
	public void PressingBeforeTheFirstItemsHaveAppearedClosesTheBarWithoutShowingThemAgain()
	{
		itemDelay = 2;
		StartFollowedBy("CAROL", "DAVE", "EVE", "FRANK");
		Shows("CAROL FOLLOWED YOU");
		Run("click NotificationBarController.CloseAllNotificationsOrScrollToNext");
		Run("wait 5");   // past the last item's time, before the next check
		Assert.Empty(Shown());
	}

	[Fact]
	public void ANotificationFetchedAgainWhileQueuedIsQueuedOnce()
	{
		StartFollowedBy("CAROL", "DAVE", "EVE", "BOB");
		Shows("CAROL FOLLOWED YOU", "DAVE FOLLOWED YOU", "EVE FOLLOWED YOU");
		// two more checks from the start (as after a new login) while Bob's waits in the queue
		for (int i = 0; i < 2; i++) {
			PlayerPrefsWrapper.LastCheckedForNotifications = 0;
			Until(() => PlayerPrefsWrapper.LastCheckedForNotifications != 0);
		}
		Assert.Equal(new[] { "BOB", "CAROL", "DAVE", "EVE" }, NotificationBarController.Queue.Select(n => n.Meta["name"]));
		Run("click NotificationBarController.CloseAllNotificationsOrScrollToNext");
		Shows("BOB FOLLOWED YOU", "CAROL FOLLOWED YOU", "DAVE FOLLOWED YOU");
		Run("click NotificationBarController.CloseAllNotificationsOrScrollToNext");
		Shows("EVE FOLLOWED YOU");
		Run("click NotificationBarController.CloseAllNotificationsOrScrollToNext");
		Shows();
		Until(() => !Bar.closeNotificationsButton.activeSelf);
	}
}
