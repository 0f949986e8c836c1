/*
 * Drives the game through its share and invitation flows and checks both the screens and the
 * server's records. ConnectFacebook and OpenPackInfo bring the game to a known screen, and
 * ShareAndCollect finishes a share from the open share overlay, checking the coin reward against
 * the server balance read just before the click. The first test shares a pack, a won match and a
 * leaderboard rank in turn, each paying 50. The second shares without a Facebook user and expects
 * the error view and no reward. The third shares an invitation, then restarts twice from its link
 * as new players.
 */
using System.IO;
using System.Linq;
using Xunit;

public class ShareTests : GameTest
{
	/// <summary>
	/// Connecting grants coins, so their overlay must be closed before going back; the method
	/// returns only once the main menu is current with no overlay, which is where OpenPackInfo
	/// starts.
	/// </summary>
	void ConnectFacebook()
	{
		Run("click MainMenuScreenController.OnClickOptions");
		Run("click GameSettingsScreenController.ClickCreateFacebookSession");
		Until(() => Overlay is CoinsUnlockedOverlay);
		Run("click CoinsUnlockedOverlay.CloseSelf");
		Run("click ProfileBarController.OnClickBack");
		Until(() => Current is MainMenuScreenController && Overlay == null);
	}

	void OpenPackInfo()
	{
		// Callers must already be on the main menu; the first pack's display is the one opened.
		Run("click MainMenuScreenController.OnClickPacks");
		Run("click PackDisplayController#1.Click");
		Until(() => Current is PackInfoScreenController);
	}

	// Shares the open share overlay on Facebook; the complete overlay, then the coins the server granted.
	string ShareAndCollect(string shared, int coins)
	{
		// Read before the click so the final check counts only this share's reward, e.g. the
		// earlier balance plus 50.
		int soft = ServerPlayer(Data.player.Id).Soft;
		// The log written during the click is returned so a caller can match the posted message,
		// as the match share does.
		string log = Logged(() => Run("click ShareOverlay.ShareFacebook"));
		Until(() => Overlay is ShareCompleteOverlay);
		Assert.Contains("hintText: " + shared, Run("screen"));
		Run("click ShareCompleteOverlay.CloseSelf");
		Until(() => Overlay is CoinsUnlockedOverlay);
		Assert.Contains("CoinsText: " + coins + " NuCoins", Run("screen"));
		Assert.Equal(soft + coins, ServerPlayer(Data.player.Id).Soft);
		Run("click CoinsUnlockedOverlay.CloseSelf");
		return log;
	}

	[Fact]
	public void PackWinAndLeaderboardAreSharedAndRewarded()
	{
		LosingBots();
		StartAtMainMenu("--fb-user", "1001", "--fb-name", "Fay Book", "--speed", "4");
		ConnectFacebook();
		OpenPackInfo();
		Run("click PackInfoScreenController.SharePack");
		Until(() => Overlay is ShareOverlay);
		// Every share text ends with this link, so each expected text below is built from it.
		Assert.NotNull(ShareOverlay.InviteLink);
		string screen = Run("screen");
		Assert.Contains("coinsText: Get 50 FREE NuCoins for your first share of the day!", screen);
		Assert.Contains("shareText: Daaam, look at my #MusicBasics! Come play with me, it'll get you some. " + ShareOverlay.InviteLink, screen);
		ShareAndCollect("Music Basics was shared on Facebook", 50);

		// LosingBots at the start makes the bot lose, so this match is won and the end screen
		// offers sharing.
		WinBotMatch();
		Assert.True(((EndMatchScreenController)Current).shareButton.activeSelf);
		Run("click EndMatchScreenController.ShareResult");
		Until(() => Overlay is ShareOverlay);
		// The preview image is square; its side is used below to match the posted image size.
		Assert.Equal(ShareMaster.sharePreview.width, ShareMaster.sharePreview.height);
		Assert.Contains("shareText: Just rocked the hell outta " + Data.opponent.Name + " on #MusicBasics! Gg, man. " + ShareOverlay.InviteLink, Run("screen"));
		// The typed text replaces the default one; it is what gets posted and what
		// ShareMaster.shareText keeps afterwards.
		Run("type ShareOverlay.shareText What a win!");
		int side = ShareMaster.sharePreview.width;
		// The byte count is left open in the pattern, while the size must be the preview's side in
		// both directions.
		Assert.Matches(@"\[Facebook\] share posted: photo /SharingVictory.png \(" + side + "x" + side + @" PNG, \d+ bytes\): What a win!", ShareAndCollect("Your victory was shared on Facebook", 50));
		Assert.Equal("What a win!", ShareMaster.shareText);

		// ToSummary leaves the end-match screen for the summary, from which the leaderboard is
		// opened.
		ToSummary();
		Run("click SummaryScreenController.OnLeaderBoardClick");
		Until(() => Current is LeaderboardsScreenController && Overlay == null);
		Run("click LeaderboardsScreenController.ClickShare");
		Until(() => Overlay is ShareOverlay);
		Assert.Contains("shareText: Hey, I'm #1 on #MusicBasics in LanriLix! Care to beat me? Join and get rewards! " + ShareOverlay.InviteLink, Run("screen"));
		ShareAndCollect("Music Basics leaderboard was shared on Facebook", 50);
	}

	[Fact]
	public void FailedShareShowsTheErrorViewAndGrantsNothing()
	{
		// without a Facebook user the share is cancelled
		StartAtMainMenu();
		// Read before sharing so the balance can be shown unchanged at the end.
		int soft = ServerPlayer(Data.player.Id).Soft;
		OpenPackInfo();
		Run("click PackInfoScreenController.SharePack");
		Until(() => Overlay is ShareOverlay);
		Run("click ShareOverlay.ShareFacebook");
		Until(() => Overlay is ShareCompleteOverlay);
		var complete = (ShareCompleteOverlay)Overlay;
		Assert.True(complete.error.activeSelf && !complete.success.activeSelf);
		// Lets the host run one more unit so any late reward request would already have reached
		// the server before the checks.
		Host.RunFor(1);
		Assert.Equal(soft, ServerPlayer(Data.player.Id).Soft);
		// Neither coins nor the pack-shared action are recorded for a failed share.
		Assert.DoesNotContain("PACK_SHARED", ServerPlayer(Data.player.Id).RewardedActions);
	}

	// A new player's first start from a link with these parameters, up to the first screen.
	string StartFromLink(params string[] branch)
	{
		// Deleting the prefs folder makes the next start a new player with a new id; each
		// parameter becomes its own "--branch" pair, so two parameters give four arguments.
		Directory.Delete(Prefs, true);
		StartGame(branch.SelectMany(b => new[] { "--branch", b }).ToArray());
		return Data.player.Id;
	}

	[Fact]
	public void InvitationsAreSharedAndAcceptedFromTheirLinks()
	{
		StartAtMainMenu("--fb-user", "1001", "--fb-name", "Fay Book");
		ConnectFacebook();
		// Kept because the restarts below replace Data.player with the new players.
		string referer = Data.player.Id;
		Run("click GameManager.ShowInviteOverlay");
		Until(() => Overlay is InviteOverlay);
		Assert.Contains("coinsText: Get FREE 500 NuCoins for every friend you invite! Invited friends also get 500 NuCoins!", Run("screen"));
		Assert.True(((InviteOverlay)Overlay).shareOnFacebookButton.activeSelf);
		Assert.NotNull(ShareOverlay.InviteLink);
		// The share sheet is only written to the console, so console output is captured around the
		// click; the finally restores it even if the click throws.
		var log = new StringWriter();
		var console = System.Console.Out;
		System.Console.SetOut(log);
		try { Run("click InviteOverlay.OnShareClick"); } finally { System.Console.SetOut(console); }
		Assert.Contains("[Branch] share sheet: Play LanriLix " + ShareOverlay.InviteLink, log.ToString());
		Run("click InviteOverlay.OnFacebookShareClick");
		Until(() => Overlay is ShareCompleteOverlay);
		Assert.Contains("hintText: Invitation to LanriLix was shared on Facebook", Run("screen"));
		// Read after the share, so the invitation's 500 is measured from here.
		int refererSoft = ServerPlayer(referer).Soft;

		// a first session from the referer's link: the invitation is accepted (both rewarded), the referer followed
		string invited = StartFromLink("referer_player_id=" + referer, "+is_first_session=true");
		Until(() => Overlay is ShareCompleteOverlay);
		Assert.Contains("hintText: Thanks for accepting the invitation to play LanriLix!", Run("screen"));
		// The accepted invitee holds 500 more than the player started from a non-first session
		// below, 21500 against 21000.
		Assert.Equal(21500, ServerPlayer(invited).Soft);
		Assert.Equal(refererSoft + 500, ServerPlayer(referer).Soft);
		Assert.Contains(referer, ServerPlayer(invited).Followees);

		// not a first session: the referer is followed, no invitation is reported
		string other = StartFromLink("referer_player_id=" + referer, "+is_first_session=false");
		Until(() => Overlay is ShareCompleteOverlay);
		Assert.Contains(referer, ServerPlayer(other).Followees);
		Assert.Equal(21000, ServerPlayer(other).Soft);
		// Still refererSoft + 500, so the second link pays the referer nothing.
		Assert.Equal(refererSoft + 500, ServerPlayer(referer).Soft);
	}
}
