/*
 * Checks push notifications: that starting the game registers the device's endpoint with the
 * server, and which screen each tapped notification type opens. Run("push ...") delivers a
 * notification with the given fields. duel::opened opens the duels screen on Active,
 * duel::finished on History, action::invitation-accepted the profile of accepted_by, and
 * duel::expired changes nothing. A tap during a match or during loading is held until the next
 * load or the end of loading, and it opens only once.
 */
using System.Linq;
using Xunit;

public class PushTests : GameTest
{
	[Fact]
	public void StartRegistersThePushEndpointAndTappedNotificationsOpenTheirScreens()
	{
		LosingBots();
		StartAtMainMenu("--gcm-project", "123456789012", "--fb-user", "1001", "--fb-name", "Fay Book", "--speed", "4");
		// The server must hold exactly one push endpoint for the player, equal to SNS.endpointArn.
		Assert.Equal(SNS.endpointArn, ServerPlayer(Data.player.Id).PushEndpoints.Single().Endpoint);

		Run("push event_type=duel::opened");
		Until(() => Current is DuelsScreenController && Overlay == null);
		Assert.Equal(DuelFilter.Active, DuelsScreenController.lastFilter);
		Run("click ProfileBarController.OnClickBack");
		Until(() => Current is MainMenuScreenController);
		Run("push event_type=duel::finished");
		Until(() => Current is DuelsScreenController && Overlay == null);
		Assert.Equal(DuelFilter.History, DuelsScreenController.lastFilter);

		string other = Remote.NewPlayer(Port).Id;
		Run("push event_type=action::invitation-accepted accepted_by=" + other);
		Until(() => Current is PlayerProfileScreenController && Overlay == null);
		Assert.Contains("textTitle: " + ServerPlayer(other).Name, Run("screen"));

		string screen = Run("screen");
		Run("push event_type=duel::expired");
		Host.RunFor(2);
		// The screen dump is unchanged two seconds after the duel::expired push.
		Assert.Equal(screen, Run("screen"));

		// tapped during a match: the match plays on; the next load (after a Facebook login) opens it
		Run("click ProfileBarController.OnClickBack");
		Until(() => Current is DuelsScreenController);
		Run("click ProfileBarController.OnClickBack");
		Until(() => Current is MainMenuScreenController);
		Run("click MainMenuScreenController.OnClickStart");
		Run("click PackDisplayController#1.Click");
		Until(() => Current is PackInfoScreenController);
		// The notification is tapped during the bot match, and the match continues to its end.
		WinBotMatch("push event_type=duel::opened");
		ToSummary();
		Run("click SummaryScreenController.OnHomeScreenClick");
		Run("click PlayerCustomizationScreenController.SaveButtonPressed");
		Until(() => Current is MainMenuScreenController);
		Run("click MainMenuScreenController.OnClickOptions");
		Run("click GameSettingsScreenController.ClickCreateFacebookSession");
		// The load after the Facebook login opens the duels screen from the tap made during the
		// match.
		Until(() => Current is DuelsScreenController && Overlay == null);
		Assert.Equal(DuelFilter.Active, DuelsScreenController.lastFilter);
	}

	[Fact]
	public void ATappedNotificationsScreenOpensOnceNotAgainOnTheNextLoad()
	{
		StartAtMainMenu();
		// tapped while the app starts: it opens after loading
		StartHost("--fb-user", "1001", "--fb-name", "Fay Book");
		Run("push event_type=action::invitation-accepted accepted_by=" + Remote.NewPlayer(Port).Id);
		Run("click ServerSettingsScreenController.OnClickStart");
		Until(() => Current is PlayerProfileScreenController && Overlay == null);
		Run("click ProfileBarController.OnClickBack");
		Until(() => Current is MainMenuScreenController);
		Run("click MainMenuScreenController.OnClickOptions");
		Run("click GameSettingsScreenController.ClickCreateFacebookSession");
		// The next load after the Facebook login shows a coins overlay and does not open the
		// profile again.
		Until(() => Overlay is CoinsUnlockedOverlay);
		Run("wait 3");
		Assert.IsType<MainMenuScreenController>(Current);
		Assert.IsType<CoinsUnlockedOverlay>(Overlay);
	}

	[Fact]
	public void NotificationTappedWhileLoadingOpensAfterLoading()
	{
		StartAtMainMenu();
		// the tap starts the app: it arrives before the game is loaded
		StartHost();
		Run("push event_type=duel::finished");
		// The push must arrive while initial loading is still unfinished.
		Assert.False(GameManager.initialLoadingComplete);
		Run("click ServerSettingsScreenController.OnClickStart");
		Until(() => Current is DuelsScreenController && Overlay == null);
		Assert.Equal(DuelFilter.History, DuelsScreenController.lastFilter);
	}
}
