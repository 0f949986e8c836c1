using System;
using System.IO;
using System.Linq;
using Helpshift;
using UnityEngine;
using Xunit;

public class SettingsTests : GameTest
{
	AudioController Audio { get { return GameObject.Find("GameManager").GetComponent<AudioController>(); } }
	GameSettingsScreenController Options { get { return (GameSettingsScreenController)Current; } }

	void OpenOptions()
	{
		Run("click MainMenuScreenController.OnClickOptions");
		Until(() => Current is GameSettingsScreenController);
	}

	// The console lines (Debug.Log) written while the command runs.
	string Logged(string command)
	{
		var log = new StringWriter();
		var console = Console.Out;
		Console.SetOut(log);
		try { Run(command); } finally { Console.SetOut(console); }
		return log.ToString();
	}

	[Fact]
	public void OptionsSwitchSoundAndMusicOpenHelpAndConnectFacebook()
	{
		StartAtMainMenu();
		OpenOptions();
		Run("click GameSettingsScreenController.UpdateMusicSettings");
		Run("click GameSettingsScreenController.UpdateSoundFXSettings");
		string screen = Run("screen");
		Assert.Contains("musicButtonText: ENABLE MUSIC", screen);
		Assert.Contains("soundFXButtonText: ENABLE SOUND", screen);
		Assert.True(Options.musicIconOff.activeSelf && !Options.musicIconOn.activeSelf && Options.soundFXIconOff.activeSelf && !Options.soundFXIconOn.activeSelf);

		Run("click GameSettingsScreenController.OpenHelpshift");
		Assert.Equal(Data.player.Name, HelpshiftSdk.LastConversationConfig["name"]);
		Assert.Equal(Data.player.Id, HelpshiftSdk.LastConversationConfig["userIdentifier"]);

		// without a Facebook user the sign-in is cancelled: the connecting overlay just closes
		Run("click GameSettingsScreenController.ClickCreateFacebookSession");
		Until(() => Overlay == null);
		Assert.Null(Data.player.facebookProfile);

		// leaving sends the settings-changed event; the back button's click sound stays silent
		int played = Audio.Played.Count;
		string log = Logged("click ProfileBarController.OnClickBack");
		Assert.Contains("Track(settings_changed, {\"music_state\":\"disabled\",\"music_changed_state\":\"changed\",\"sfx_state\":\"disabled\"", log);
		Assert.Equal(played, Audio.Played.Count);

		// the choice survives a restart; switched on again, the next click sounds; Facebook connects with a user
		string id = Data.player.Id;
		StartGame("--fb-user", "1001", "--fb-name", "Fay Book");
		Until(() => Current is MainMenuScreenController);
		OpenOptions();
		screen = Run("screen");
		Assert.Contains("musicButtonText: ENABLE MUSIC", screen);
		Assert.Contains("soundFXButtonText: ENABLE SOUND", screen);
		Run("click GameSettingsScreenController.UpdateSoundFXSettings");
		Assert.Contains("soundFXButtonText: DISABLE SOUND", Run("screen"));
		Run("click ProfileBarController.OnClickBack");
		Assert.Equal("Buttons", Audio.Played.Last());

		OpenOptions();
		Run("click GameSettingsScreenController.ClickCreateFacebookSession");
		Until(() => Overlay is CoinsUnlockedOverlay);
		Assert.Contains("CoinsText: 1000 NuCoins", Run("screen"));
		Assert.Equal(id, Data.player.Id);
		Assert.Equal("1001", Data.linkedIds.Ids["Facebook"]);
		Assert.Equal("1001", ServerPlayer(id).LinkedIds["FACEBOOK"]);
		Assert.Equal(22000, ServerPlayer(id).Soft);
	}

	[Fact]
	public void TriggersPlayStepAndStopSoundsAndMusicUnlessSwitchedOff()
	{
		StartHost();
		var audio = Audio;
		audio.FireTrigger("CorrectAnswer/SetTo/3");
		audio.FireTrigger("CorrectAnswer");
		audio.FireTrigger("CorrectAnswer");
		Assert.Equal(new[] { "CorrectAnswer/4", "CorrectAnswer/5" }, audio.Played.TakeLast(2));
		audio.FireTrigger("CorrectAnswer/Reset");
		audio.FireTrigger("CorrectAnswer");
		Assert.Equal("CorrectAnswer/1", audio.Played.Last());

		// two triggers in one, the second delayed
		audio.FireTrigger("Music/EndGame/Victory//EndGame/Victory/0.5");
		Assert.Equal("Music/EndGame/Victory", audio.CurrentMusic);
		Assert.Equal("Music/EndGame/Victory", audio.Played.Last());
		Until(() => audio.Played.Last() == "EndGame/Victory", 2);
		audio.FireTrigger("Music/Combat");
		Assert.Equal("Music/Combat", audio.CurrentMusic);
		audio.FireTrigger("Music/Combat/Stop");
		Assert.Null(audio.CurrentMusic);

		// music off: music triggers stay silent and the last one starts when music is switched on
		PlayerPrefsWrapper.MusicEnabled = false;
		int played = audio.Played.Count;
		audio.FireTrigger("Music/Explore");
		Assert.Null(audio.CurrentMusic);
		audio.FireTrigger("Buttons");
		Assert.Equal(new[] { "Buttons" }, audio.Played.Skip(played));
		PlayerPrefsWrapper.MusicEnabled = true;
		Assert.Equal("Music/Explore", audio.CurrentMusic);

		// sound off: effects stay silent, music plays on
		PlayerPrefsWrapper.SoundFXEnabled = false;
		played = audio.Played.Count;
		audio.FireTrigger("Buttons");
		audio.FireTrigger("VSScreen/0.2");
		Host.RunFor(0.5f);
		Assert.Equal(played, audio.Played.Count);
		Assert.Equal("Music/Explore", audio.CurrentMusic);
	}

	// A won bot match from the main menu, through rewards and summary, home.
	void PlayAMatch()
	{
		Run("click MainMenuScreenController.OnClickStart");
		Run("click PackDisplayController#1.Click");
		Until(() => Current is PackInfoScreenController);
		WinBotMatch();
		ToSummary();
		Run("click SummaryScreenController.OnHomeScreenClick");
	}

	[Fact]
	public void MainMenuAsksToConnectFacebookAfterTheFirstMatchAndForARatingAtTheFifteenth()
	{
		LosingBots();
		StartAtMainMenu("--fb-user", "1001", "--fb-name", "Fay Book", "--rate", "HS_RATE_ALERT_SUCCESS", "--speed", "4");
		PlayAMatch();
		Until(() => Overlay is FacebookConnectOverlay);
		Assert.Contains("coinsText: Connect to Facebook and get 1000 NuCoins!", Run("screen"));
		Run("click GameManager.CreateFacebookSession");
		Until(() => Overlay is CoinsUnlockedOverlay);
		Assert.Contains("CoinsText: 1000 NuCoins", Run("screen"));
		Assert.Equal("1001", ServerPlayer(Data.player.Id).LinkedIds["FACEBOOK"]);
		Assert.Null(HelpshiftSdk.LastRateUrl);
		Run("click CoinsUnlockedOverlay.CloseSelf");
		Until(() => Current is MainMenuScreenController && Overlay == null);

		// 14 matches played: the next one is the 15th
		PlayerPrefs.SetInt("PlayedMatchesCounter", 14);
		PlayAMatch();
		Until(() => PlayerPrefsWrapper.RatedSuccessful);
		Assert.Equal("market://details?id=tv.lanrilix.LanriLix2", HelpshiftSdk.LastRateUrl);
		Assert.IsType<MainMenuScreenController>(Current);

		// rated: the 51st asks no more
		HelpshiftSdk.LastRateUrl = null;
		PlayerPrefs.SetInt("PlayedMatchesCounter", 51);
		OpenOptions();
		Run("click ProfileBarController.OnClickBack");
		Until(() => Current is MainMenuScreenController);
		Assert.Null(HelpshiftSdk.LastRateUrl);
	}
}
