using System;
using System.Linq;
using Helpshift;
using UnityEngine;
using Xunit;

public class SettingsTests : GameTest
{
	AudioController Audio { get { return GameObject.Find("GameManager").GetComponent<AudioController>(); } }
	// The clips the game's AudioSources hold; every play loads its clip anew.
	AudioClip[] Clips { get { return Audio.GetComponentsInChildren<AudioSource>().Select(s => s.clip).ToArray(); } }

	// The clips that the action started, by name.
	string Played(Action action)
	{
		var before = Clips;
		action();
		return string.Join(", ", Clips.Except(before).Select(c => c.name));
	}
	GameSettingsScreenController Options { get { return (GameSettingsScreenController)Current; } }

	void OpenOptions()
	{
		Run("click MainMenuScreenController.OnClickOptions");
		Until(() => Current is GameSettingsScreenController);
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
		string log = null;
		Assert.Equal("", Played(() => log = Logged(() => Run("click ProfileBarController.OnClickBack"))));
		Assert.Contains("Track(settings_changed, {\"music_state\":\"disabled\",\"music_changed_state\":\"changed\",\"sfx_state\":\"disabled\"", log);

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
		Assert.Equal("Buttons", Played(() => Run("click ProfileBarController.OnClickBack")));

		OpenOptions();
		Run("click GameSettingsScreenController.ClickCreateFacebookSession");
		Until(() => Overlay is CoinsUnlockedOverlay);
		Assert.Contains("CoinsText: 1000 NuCoins", Run("screen"));
		Assert.Equal(id, Data.player.Id);
		Assert.Equal("1001", Data.linkedIds.Ids["Facebook"]);
		Assert.Equal("1001", ServerPlayer(id).LinkedIds["FACEBOOK"]);
		Assert.Equal(22000, ServerPlayer(id).Soft);

		// the device keeps the sign-in: after a restart the session sends the linked id and Options offers no connect
		StartGame("--fb-user", "1001", "--fb-name", "Fay Book");
		Until(() => Current is MainMenuScreenController);
		Assert.Equal("1001", Data.linkedIds.Ids["Facebook"]);
		OpenOptions();
		Assert.False(Options.connectFacebookButton.activeSelf);
	}

	[Fact]
	public void TriggersPlayStepAndStopSoundsAndMusicUnlessSwitchedOff()
	{
		StartHost();
		var audio = Audio;
		audio.FireTrigger("CorrectAnswer/SetTo/3");
		Assert.Equal("CorrectAnswer/4", Played(() => audio.FireTrigger("CorrectAnswer")));
		Assert.Equal("CorrectAnswer/5", Played(() => audio.FireTrigger("CorrectAnswer")));
		audio.FireTrigger("CorrectAnswer/Reset");
		Assert.Equal("CorrectAnswer/1", Played(() => audio.FireTrigger("CorrectAnswer")));

		// two triggers in one, the second delayed
		var before = Clips;
		Assert.Equal("Music/EndGame/Victory", Played(() => audio.FireTrigger("Music/EndGame/Victory//EndGame/Victory/0.5")));
		Assert.Equal("Music/EndGame/Victory", audio.CurrentMusic);
		Until(() => Clips.Except(before).Any(c => c.name == "EndGame/Victory"), 2);
		Assert.Equal("Music/Combat", Played(() => audio.FireTrigger("Music/Combat")));
		Assert.Equal(new[] { "Music/Combat" }, audio.GetComponentsInChildren<AudioSource>().Where(s => s.isPlaying && s.loop).Select(s => s.clip.name));
		audio.FireTrigger("Music/Combat/Stop");
		Assert.Null(audio.CurrentMusic);
		Assert.DoesNotContain(audio.GetComponentsInChildren<AudioSource>(), s => s.isPlaying && s.loop);

		// music off: music triggers stay silent and the last one starts when music is switched on
		PlayerPrefsWrapper.MusicEnabled = false;
		Assert.Equal("", Played(() => audio.FireTrigger("Music/Explore")));
		Assert.Equal("Buttons", Played(() => audio.FireTrigger("Buttons")));
		Assert.Equal("Music/Explore", Played(() => PlayerPrefsWrapper.MusicEnabled = true));

		// sound off: effects stay silent, music plays on
		PlayerPrefsWrapper.SoundFXEnabled = false;
		Assert.Equal("", Played(() => {
			audio.FireTrigger("Buttons");
			audio.FireTrigger("VSScreen/0.2");
			Host.RunFor(0.5f);
		}));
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
