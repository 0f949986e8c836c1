/*
 * Checks redeeming promo codes: rewards shown one overlay at a time and credited on the server,
 * one use per player, the client-side format check, unknown codes, and a gift code passed in at
 * start. ShareMaster.ShowNextRewardOverlayOrClose moves to a code's next reward, or closes after
 * the last one.
 */
using Xunit;

public class PromoCodeTests : GameTest
{
	void OpenRedeemOverlay()
	{
		StartAtMainMenu();
		Run("click GameManager.ShowRedeemCodeOverlay");
		Until(() => Overlay is RedeemCodeOverlay);
	}

	void Redeem(string code)
	{
		Run("type RedeemCodeOverlay.codeInputField " + code);
		Run("click RedeemCodeOverlay.RedeemCode");
	}

	[Fact]
	public void CodeRewardsAreShownInTurnAndCredited()
	{
		OpenRedeemOverlay();
		// The code is typed without dashes and is still accepted.
		Redeem("BOTH2016DDDD");
		Until(() => Overlay is CoinsUnlockedOverlay);
		string screen = Run("screen");
		Assert.Contains("CoinsText: 500 NuCoins", screen);
		// 21000 plus the 500-coin reward gives 21500; the gems reach 150 at once, before their
		// overlay is shown.
		Assert.Contains("playerSoftCurrency: 21500", screen);
		Assert.Contains("playerHardCurrency: 150", screen);
		Run("click ShareMaster.ShowNextRewardOverlayOrClose");
		Until(() => Overlay is GemsUnlockedOverlay);
		Assert.Contains("NumGemsText: 50 NUGEMS", Run("screen"));
		Run("click ShareMaster.ShowNextRewardOverlayOrClose");
		Until(() => Overlay == null);
		var p = ServerPlayer(Data.player.Id);
		Assert.Equal(new[] { 21500, 150 }, new[] { p.Soft, p.Hard });

		Run("click GameManager.ShowRedeemCodeOverlay");
		// The same code with dashes counts as the one already used, so the coins stay at 21500.
		Redeem("BOTH-2016-DDDD");   // each code once per player
		Until(() => Run("screen").Contains("errorMessage: CODE INVALID OR ALREADY USED"));
		Assert.Equal(21500, ServerPlayer(Data.player.Id).Soft);

		Redeem("PACKJAZZCCCC");
		Until(() => Overlay is PackUnlockedOverlay);
		Assert.Contains("unlockedUI/nameText: Jazz Club", Run("screen"));
		Assert.True(Data.packs.List.GetByID("jazz-club").IsOwned);
		Assert.Contains("jazz-club", ServerPlayer(Data.player.Id).OwnedPacks);
	}

	[Fact]
	public void MalformedCodeIsRefusedUnsentAndAnUnknownOneIsInvalid()
	{
		OpenRedeemOverlay();
		// Eleven characters fail the client's format check.
		Redeem("COIN2016AAA");
		// Passes a second instead of polling, so that a server reply, had the code been sent,
		// would have replaced the format error.
		Host.RunFor(1);   // a sent code's answer would replace the form error
		Assert.Contains("errorMessage: CODE MUST BE IN FORM XXXX-XXXX-XXXX", Run("screen"));

		Redeem("ZZZZ-9999-ZZZZ");
		Until(() => Run("screen").Contains("errorMessage: CODE INVALID OR ALREADY USED"));
	}

	[Fact]
	public void GiftCodeFromTheLinkIsRedeemedAfterLoading()
	{
		// The code arrives with the start arguments and is redeemed once loading finishes: 21000 +
		// 200 = 21200 coins, and Luna Ray is unlocked.
		StartGame("--branch", "gift_code=GIFT-LUNA-EEEE");
		Until(() => Overlay is CoinsUnlockedOverlay);
		Assert.Contains("CoinsText: 200 NuCoins", Run("screen"));
		Run("click ShareMaster.ShowNextRewardOverlayOrClose");
		Until(() => Overlay is PackUnlockedOverlay);
		Assert.Contains("luna-ray", ServerPlayer(Data.player.Id).OwnedPacks);
		Assert.Equal(21200, ServerPlayer(Data.player.Id).Soft);
	}
}
