/*
 * Checks start-up: a new account from the preload screen to the tutorial, a returning player
 * keeping the same account, the language fallback, the overlays for a refused token and a too-old
 * version, and the profile bar's titles and navigation.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void NewPlayerStartsOnTheFirstGameTutorialWithANewAccount()
	{
		StartHost();
		Run("click ServerSettingsScreenController.OnClickStart");
		var percents = new List<string>();
		// Each distinct percent shown on the preload screen is recorded until the tutorial is
		// current, within a limit of 60.
		Until(() => {
			var preload = Current as PreloadScreenController;
			if (preload != null && percents.LastOrDefault() != preload.txtPercent.text) percents.Add(preload.txtPercent.text);
			return Current is FirstGameTutorialController;
		}, 60);
		Assert.Equal("98%", percents.Last());
		// Equal to its sorted order, so the shown progress never goes down.
		Assert.Equal(percents.OrderBy(p => int.Parse(p.TrimEnd('%'))), percents);

		var server = ServerPlayer(Data.player.Id);
		// The client holds the token the server issued for the new account.
		Assert.Equal(server.AuthToken, Data.player.AuthToken);
		Assert.Contains("playerSoftCurrency: " + server.Soft, Run("screen"));
	}

	[Fact]
	public void ReturningPlayerReachesTheMainMenuAsTheSamePlayer()
	{
		StartGame();
		string id = Data.player.Id;
		PlayerPrefsWrapper.PlayerIsNewToTheGame = false; // as after the tutorial match
		ServerPlayer(id).Soft = 12345;
		int accounts;
		// Counted before the second start to show that no new account is made.
		lock (Server.State) accounts = Server.State.Players.Count;

		StartGame();
		Assert.IsType<MainMenuScreenController>(Current);
		Assert.Equal(id, Data.player.Id);
		Assert.Contains("playerSoftCurrency: 12345", Run("screen"));
		lock (Server.State) Assert.Equal(accounts, Server.State.Players.Count);
	}

	[Fact]
	public void MissingTranslationFallsBackToEnglish()
	{
		StartGame("--lang", "French"); // the CDN has no fr.json
		Assert.Equal("en", Data.languageISOCode);
		Assert.Equal("CODE INVALID OR ALREADY USED", Localizer.Instance.Get("RedeemCode/Error", null));
	}

	[Fact]
	public void RefusedSessionsShowTheirOverlays()
	{
		StartGame();
		string id = Data.player.Id, token = Data.player.AuthToken;
		// Changing the server's copy makes the stored token fail on the next start.
		ServerPlayer(id).AuthToken = "revoked";
		StartHost();
		Run("click ServerSettingsScreenController.OnClickStart");
		Until(() => Overlay is AuthenticationFailedOverlay);
		string screen = Run("screen");
		Assert.Contains("playerIdText: ID: '" + id + "'", screen);
		Assert.Contains("playerAuthTokenText: Token: '" + token + "'", screen);

		// A lowest version above the app's makes the server refuse it, and initial loading never
		// completes.
		lock (Server.State) Server.State.LowestAppVersion = "9.0.0";
		StartHost();
		Run("click ServerSettingsScreenController.OnClickStart");
		Until(() => Overlay is VersionNotSupportedOverlay);
		Assert.Contains("- NEW PACKS -", Run("screen"));
		Assert.False(GameManager.initialLoadingComplete);
	}

	[Fact]
	public void ProfileBarShowsTitleAndWalletAndGoesBackAndHome()
	{
		StartAtMainMenu();
		var bar = GameObject.Find("GameManager").GetComponentInChildren<ProfileBarController>();
		// Every screen below must show its title and the wallet.
		System.Action<string> shows = title => {
			Assert.Equal(title, bar.textTitle.text);
			Assert.True(bar.title.activeSelf && bar.wallet.activeSelf);
		};

		Run("click MainMenuScreenController.OnClickStore");
		shows("STORE");
		Run("click GameManager.ShowGameSettingsScreen");
		shows("OPTIONS");
		Assert.True(bar.btnBack.activeSelf);
		Run("click ProfileBarController.OnClickBack");
		Assert.IsType<StoreScreenController>(Current);
		// Escape from the store goes back to the main menu.
		Input.PressKey(KeyCode.Escape);
		Until(() => Current is MainMenuScreenController);

		Run("click MainMenuScreenController.OnClickDuels");
		Until(() => Current is DuelsScreenController);
		shows("DUEL MODE");
		Assert.True(bar.btnScreenClose.activeSelf);
		Run("click GameManager.ShowRedeemCodeOverlay");
		shows("REDEEM CODE");
		// The first Escape closes only the overlay and restores the screen's title; the second
		// leaves the screen.
		Input.PressKey(KeyCode.Escape);
		Until(() => Overlay == null);
		shows("DUEL MODE");
		Input.PressKey(KeyCode.Escape);
		Until(() => Current is MainMenuScreenController);
	}
}
