/*
 * Checks the pack lists on the pack, buy and choose screens, their sort and tag filters, unlocking
 * with coins or gems, and the move to the store when the player lacks coins. The lists are read
 * from the "screen" text dump, which has lines such as
 * "containerList/packDisplayController/textName: Pop Hits". Listed keeps the names under one
 * container in screen order, and ShowsIn polls until they equal the expected names exactly, so the
 * tests check order as well as content.
 */
using System.Linq;
using Xunit;

public class PackTests : GameTest
{
	// The pack names the screen lists under that container, in order.
	string[] Listed(string container)
	{
		// List entries in containerList are named packDisplayController, while the other
		// containers hold packPrototype(Clone) copies.
		string prefix = container + "/" + (container == "containerList" ? "packDisplayController" : "packPrototype(Clone)") + "/textName: ";
		// Lines are trimmed before the prefix test, so indentation in the dump does not hide an
		// entry.
		return Host.Run("screen").Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith(prefix)).Select(l => l.Substring(prefix.Length)).ToArray();
	}

	void ShowsIn(string container, params string[] names)
	{
		// SequenceEqual makes the check depend on order; with no names given, it waits for an
		// empty list.
		Until(() => Listed(container).SequenceEqual(names), 5);
	}

	void Shows(params string[] names) { ShowsIn("containerList", names); }

	void OpenPack(int n)
	{
		Run("click PackDisplayController#" + n + ".Click");
		Until(() => Current is PackInfoScreenController);
	}

	/// <summary>
	/// The currency word completes the handler name, giving UnlockForSoftCurrencyPressed or
	/// UnlockForHardCurrencyPressed.
	/// </summary>
	void Unlock(string currency)
	{
		Run("click PackScreenDetailsController.UnlockFor" + currency + "CurrencyPressed");
		Until(() => Overlay is PackUnlockedOverlay);
		// The info screen must already show the unlocked details while the overlay is still open.
		Assert.True(((PackInfoScreenController)Current).detailUnlockedUI.gameObject.activeSelf);
		Run("click PackUnlockedOverlay.CloseSelf");
	}

	[Fact]
	public void PacksAreListedAndUnlockedForCoinsOrGems()
	{
		StartAtMainMenu();
		// The "new" marker shows until the packs screen has been visited once.
		Assert.True(((MainMenuScreenController)Current).packsNewMarker.activeSelf);
		Run("click MainMenuScreenController.OnClickPacks");
		ShowsIn("featuredPacksContainer", "Luna Ray", "Electro Beats", "Soundwave Records");
		ShowsIn("freePacksContainer", "Music Basics", "Pop Hits");
		Run("click ProfileBarController.OnClickBack");
		Until(() => Current is MainMenuScreenController);
		Assert.False(((MainMenuScreenController)Current).packsNewMarker.activeSelf);

		Run("click MainMenuScreenController.OnClickPacks");
		Run("click PackScreenController.ClickAll");
		Run("click PackBuyScreenController.ClickFilterPrice");
		Shows("Music Basics", "Pop Hits", "Rock Legends", "The Velvet Foxes", "Jazz Club", "Tonecraft Guitars", "Electro Beats", "Luna Ray", "Soundwave Records");
		OpenPack(3);
		string info = Run("screen");
		// Rock Legends, third by price, costs 5000 coins or 50 gems.
		Assert.Contains("detailLockedUI/enoughsoftCurrencyText: 5000", info);
		Assert.Contains("detailLockedUI/hardCurrencyText: 50", info);
		Unlock("Soft");
		Assert.Contains("detailUnlockedUI/nameText: Rock Legends", Run("screen"));
		// 21000 starting coins minus 5000 leaves 16000.
		Assert.Contains("playerSoftCurrency: 16000", Run("screen"));

		Run("click ProfileBarController.OnClickBack");
		Until(() => Current is PackBuyScreenController);
		OpenPack(4);
		Unlock("Hard");
		var p = ServerPlayer(Data.player.Id);
		// Paying with gems for The Velvet Foxes leaves the coins at 16000 and the gems at 40.
		Assert.Equal(new[] { 16000, 40 }, new[] { p.Soft, p.Hard });
		Assert.Subset(p.OwnedPacks, new[] { "rock-legends", "velvet-foxes" }.ToHashSet());
	}

	[Fact]
	public void BuyScreenShowsOnlyTheChosenKindAndItsTabsReorderIt()
	{
		StartAtMainMenu();
		Run("click MainMenuScreenController.OnClickPacks");
		Run("click PackScreenController.ClickArtist");
		Shows("Luna Ray", "The Velvet Foxes");
		Run("click ProfileBarController.OnClickBack");
		Run("click PackScreenController.ClickBrand");
		Shows("Soundwave Records", "Tonecraft Guitars");
		Run("click ProfileBarController.OnClickBack");
		Run("click PackScreenController.ClickGenre");
		// The genre tab's default order equals the newest order checked at the end.
		Shows("Electro Beats", "Jazz Club", "Rock Legends", "Pop Hits", "Music Basics");
		Run("click PackBuyScreenController.ClickFilterAtoZ");
		Shows("Electro Beats", "Jazz Club", "Music Basics", "Pop Hits", "Rock Legends");
		Run("click PackBuyScreenController.ClickFilterPrice");
		// Sorting by price puts the free packs first.
		Shows("Music Basics", "Pop Hits", "Rock Legends", "Jazz Club", "Electro Beats");
		Run("click PackBuyScreenController.ClickFilterUnlocked");
		// Only the two packs the player owns remain.
		Shows("Music Basics", "Pop Hits");
		Run("click PackBuyScreenController.ClickFilterNewest");
		Shows("Electro Beats", "Jazz Club", "Rock Legends", "Pop Hits", "Music Basics");
	}

	[Fact]
	public void ChooseScreenOrdersTheUnlockedPacksAndATagNarrowsThem()
	{
		StartAtMainMenu();
		lock (Server.State) {
			var p = Server.State.Players[Data.player.Id];
			// The server record is changed directly, and the restart below makes the client fetch
			// it.
			p.OwnedPacks.UnionWith(new[] { "rock-legends", "jazz-club" });
			p.PackXP["music-basics"] = 60;
			p.PackXP["rock-legends"] = 200;
			p.PackXP["jazz-club"] = 20;
		}
		StartGame();   // a returning player fetches the packs again
		Until(() => Current is MainMenuScreenController);
		Run("click MainMenuScreenController.OnClickStart");
		// The default order is by pack XP, highest first: Rock 200, Music 60, Jazz 20, then Pop
		// Hits with none.
		Shows("Rock Legends", "Music Basics", "Jazz Club", "Pop Hits");
		Run("click PackChooseScreenController.ClickFilterNewest");
		Shows("Jazz Club", "Rock Legends", "Pop Hits", "Music Basics");
		Run("click PackChooseScreenController.ClickFilterLevels");
		Shows("Rock Legends", "Music Basics", "Jazz Club", "Pop Hits");
		Run("click PackChooseScreenController.ClickFilterAtoZ");
		Shows("Jazz Club", "Music Basics", "Pop Hits", "Rock Legends");

		Run("click PackChooseScreenController.FilterByTag");
		Until(() => Overlay is TagFilterOverlay);
		// The tag overlay must not list the GENRE kind as a tag.
		Assert.DoesNotContain(": GENRE", Run("screen"));
		Run("click TagObject#6.ApplyTag");   // ROCK
		Shows("Rock Legends");
		var choose = (PackChooseScreenController)Current;
		Assert.True(choose.playTagButton.interactable);
		Run("click PackChooseScreenController.FilterByTag");
		Run("click TagObject#2.ApplyTag");   // ELECTRONIC: no unlocked pack
		// No unlocked pack has this tag, so the list empties and the play button is disabled.
		Shows();
		Assert.False(choose.playTagButton.interactable);
	}

	[Fact]
	public void TooFewCoinsOpensTheStoreInstead()
	{
		StartAtMainMenu();
		Run("click MainMenuScreenController.OnClickPacks");
		Run("click PackScreenController.ClickBrand");
		Shows("Soundwave Records", "Tonecraft Guitars");
		OpenPack(1);
		var details = ((PackInfoScreenController)Current).detailLockedUI;
		// Soundwave Records costs more than the player's 21000 coins, so the not-enough button is
		// shown.
		Assert.True(details.notEnoughSoftCurrencyButton.gameObject.activeSelf);
		Run("click PackScreenDetailsController.UnlockForSoftCurrencyPressed");
		Until(() => Current is StoreScreenController && Overlay == null);
		var p = ServerPlayer(Data.player.Id);
		// The soft currency stays at its starting 21000 and the pack stays locked.
		Assert.Equal(21000, p.Soft);
		Assert.DoesNotContain("soundwave-records", p.OwnedPacks);
	}
}
