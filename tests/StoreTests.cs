/*
 * Opens the store and buys gem packs with the purchase either unpaid or marked paid in advance
 * through SoomlaStore, checking which overlay view appears and the hard currency on the server.
 */
using UnityEngine.UI;
using Xunit;

public class StoreTests : GameTest
{
	void OpenStore()
	{
		StartAtMainMenu();
		Run("click MainMenuScreenController.OnClickStore");
		Until(() => Current is StoreScreenController);
		string screen = Run("screen");
		Assert.Contains("StoreListItem1/textGems: 190 NuGems", screen);
		Assert.Contains("StoreListItem6/textGems: 7300 NuGems", screen);
		Assert.Contains("StoreListItem1/textButton: $0.99", screen);
	}

	PurchaseOverlay Purchase { get { return Overlay as PurchaseOverlay; } }

	[Fact]
	public void UnpaidPurchaseShowsTheCancelledViewAndChangesNothing()
	{
		OpenStore();
		Run("click StoreListItem#1.Buy");
		Until(() => Purchase != null);
		Assert.True(Purchase.cancelledUI.activeSelf);
		Assert.False(Purchase.successfulUI.activeSelf);
		// Gives any late request time to reach the server before the balance is checked.
		Host.RunFor(1);
		Assert.Equal(100, ServerPlayer(Data.player.Id).Hard);
	}

	[Fact]
	public void PaidPurchaseShowsTheGemsAndCreditsThemOnTheServer()
	{
		OpenStore();
		// Without this call the purchase ends cancelled, as in the unpaid test.
		Soomla.Store.SoomlaStore.StandInPayNextPurchase();
		Run("click StoreListItem#2.Buy");
		Until(() => Purchase != null && Purchase.successfulUI.activeSelf);
		Assert.Equal("600 NUGEMS", Purchase.textGems.text);
		Assert.Equal(700, ServerPlayer(Data.player.Id).Hard);
		// The client's own wallet catches up later, within a limit of 15.
		Until(() => Data.player.Currency.Hard == 700, 15);
	}
}
