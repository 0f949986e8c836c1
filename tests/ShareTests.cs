using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class ShareTests : GameTest
{
	/// <summary>From the pack info screen: a bot match, every card answered right (choice 1 is the right one), up to the end screen.</summary>
	internal static void WinBotMatch(GameHost host)
	{
		host.Run("click PackInfoScreenController.ChallengeRandomOpponent");
		for (int round = 1; round <= 5; round++)
		{
			var cards = new CardController[0];
			Assert.True(host.RunUntil(() => (cards = EngineLoop.RootObjects.SelectMany(r => r.GetComponentsInChildren<CardController>()).ToArray()).Any(c => c.RoundNumber == round), 30), host.Run("screen"));
			var card = cards.First(c => c.RoundNumber == round);
			host.Run("click CardController#" + (System.Array.IndexOf(cards, card) + 1) + ".ClickChoice " + card.ButtonOf(1));
		}
		Assert.True(host.RunUntil(() => Accessor.instance.ScreenViewManager.CurrentController is EndMatchScreenController, 30), host.Run("screen"));
		Assert.Equal(MatchResult.Win, Accessor.instance.Data.result.Result);
	}

	void StartOnMainMenu(params string[] args)
	{
		Server.BotChallengeTimeoutSeconds = 1;
		Server.BotCorrectAnswerPct = 0;
		StartGame(args);
		if (Current is FirstGameTutorialController) Run("click FirstGameTutorialController.OnPressSkipTutorial");
		Until(() => Current is MainMenuScreenController);
	}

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
		Run("click MainMenuScreenController.OnClickPacks");
		Run("click PackDisplayController#1.Click");
		Until(() => Current is PackInfoScreenController);
	}

	// Shares the open share overlay on Facebook; the complete overlay, then the coins the server granted.
	void ShareAndCollect(string shared, int coins)
	{
		int soft = ServerPlayer(Data.player.Id).Soft;
		Run("click ShareOverlay.ShareFacebook");
		Until(() => Overlay is ShareCompleteOverlay);
		Assert.Contains("hintText: " + shared, Run("screen"));
		Run("click ShareCompleteOverlay.CloseSelf");
		Until(() => Overlay is CoinsUnlockedOverlay);
		Assert.Contains("CoinsText: " + coins + " NuCoins", Run("screen"));
		Assert.Equal(soft + coins, ServerPlayer(Data.player.Id).Soft);
		Run("click CoinsUnlockedOverlay.CloseSelf");
	}

	[Fact]
	public void PackWinAndLeaderboardAreSharedAndRewarded()
	{
		StartOnMainMenu("--fb-user", "1001", "--fb-name", "Fay Book");
		ConnectFacebook();
		OpenPackInfo();
		Run("click PackInfoScreenController.SharePack");
		Until(() => Overlay is ShareOverlay);
		Assert.StartsWith("https://branch.example/", ShareOverlay.InviteLink);
		string screen = Run("screen");
		Assert.Contains("coinsText: Get 50 FREE NuCoins for your first share of the day!", screen);
		Assert.Contains("shareText: Daaam, look at my #MusicBasics! Come play with me, it'll get you some. " + ShareOverlay.InviteLink, screen);
		ShareAndCollect("Music Basics was shared on Facebook", 50);

		WinBotMatch(Host);
		Assert.True(((EndMatchScreenController)Current).shareButton.activeSelf);
		Run("click EndMatchScreenController.ShareResult");
		Until(() => Overlay is ShareOverlay);
		Assert.Equal(ShareMaster.sharePreview.width, ShareMaster.sharePreview.height);
		Assert.Contains("shareText: Just rocked the hell outta " + Data.opponent.Name + " on #MusicBasics! Gg, man. " + ShareOverlay.InviteLink, Run("screen"));
		Run("type ShareOverlay.shareText What a win!");
		ShareAndCollect("Your victory was shared on Facebook", 50);
		Assert.Equal("What a win!", ShareMaster.shareText);

		Run("click GameManager.ShowRewardsScreen");
		Run("click RewardsScreenController.OnClickContinue");
		Until(() => Current is SummaryScreenController);
		Run("click SummaryScreenController.OnLeaderBoardClick");
		Until(() => Current is LeaderboardsScreenController && Overlay == null);
		Run("click LeaderboardsScreenController.ClickShare");
		Until(() => Overlay is ShareOverlay);
		Assert.Contains("shareText: Hey, I'm #1 on #MusicBasics in LanriLix! Care to beat me? Join and get rewards! " + ShareOverlay.InviteLink, Run("screen"));
		ShareAndCollect("Music Basics leaderboard was shared on Facebook", 50);
	}
}
