using Xunit;

public class TutorialTests : GameTest
{
	[Fact]
	public void FirstMatchAgainstABotLeadsToThePurchaseTutorialAndAFirstUnlock()
	{
		StartGame("--speed", "4");
		string id = Data.player.Id;
		Run("click FirstGameTutorialController.OnPressStartGame");
		for (int round = 1; round <= 5; round++)
		{
			// after the bot's answer (a bot answers 3-7 s into the round)
			CardOf(round, () => Data.match.GetAnswer(Data.opponent.Id, round) != null);
			Run("click CardController.ClickChoice 1");
		}
		Assert.True(Data.opponentIsBot);
		Until(() => Current is EndMatchScreenController);
		Run("click GameManager.ShowRewardsScreen");
		Until(() => Run("screen").Contains("xpCoinPair"));
		Run("click RewardsScreenController.OnClickContinue");
		Until(() => Current is SummaryScreenController);
		Run("click SummaryScreenController.OnHomeScreenClick");
		// a new player picks a name first (keeping the given one), then the main menu opens the purchase tutorial
		Until(() => Current is PlayerCustomizationScreenController);
		Run("click PlayerCustomizationScreenController.SaveButtonPressed");

		// The purchase tutorial over the main menu: coins before and after the tutorial's gift.
		Until(() => Current is PurchasePackTutorialController);
		var tutorial = (PurchasePackTutorialController)Current;
		int coins = ServerPlayer(id).Soft;
		Assert.Equal(coins.ToString(), tutorial.coinsAfterGiftText.text);
		Assert.Equal((coins - tutorial.giftSize).ToString(), tutorial.coinsBeforeGiftText.text);
		if (Overlay != null) Run("click " + Overlay.GetType().Name + ".CloseSelf");

		Run("click PackDisplayController.Click");
		var pack = Data.selectedPack;
		Assert.False(pack.IsOwned);
		Run("click PackScreenDetailsController.UnlockForSoftCurrencyPressed");
		Until(() => Overlay is PackUnlockedOverlay);
		Assert.Equal(coins - pack.SoftCurrencyPrice, ServerPlayer(id).Soft);
		Assert.Contains(pack.Id, ServerPlayer(id).OwnedPacks);
		Run("click PackUnlockedOverlay.CloseSelf");
		Until(() => Current is PurchasePackTutorialController && tutorial.afterQuestion.activeSelf);
		Assert.False(PlayerPrefsWrapper.PlayerIsNewToTheGame);   // the next start is a returning player's (StartTests)
	}

	[Fact]
	public void SkippingGoesToTheMainMenuAndMarksBothTutorialsSeen()
	{
		StartGame();
		Run("click FirstGameTutorialController.OnPressSkipTutorial");
		Assert.IsType<MainMenuScreenController>(Current);
		Assert.False(PlayerPrefsWrapper.PlayerIsNewToTheGame);
		Assert.True(PlayerPrefsWrapper.PlayerHasSeenPackPurchaseTutorial);
	}
}
