/*
 * Settings screen for the music and sound toggles, Facebook connect, help desk and player
 * customization. Start applies the stored prefs to the labels and icons, subscribes to the toggle
 * and localization events and records the starting values; OnDestroy unsubscribes. Button clicks
 * only flip PlayerPrefsWrapper values. OnDisable sends analytics when either value differs from
 * the one recorded at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameSettingsScreenController : ScreenBaseController {
	
	public Text soundFXButtonText;
	public Text musicButtonText;

	public GameObject soundFXIconOn;
	public GameObject soundFXIconOff;
	public GameObject musicIconOn;
	public GameObject musicIconOff;

	public GameObject connectFacebookButton;
	public GameObject redeemButton;
	
	/// <summary>
	/// These constants are the fallback text passed to Localizer.Get under the same keys.
	/// </summary>
	[Localized("GameSettings/EnableMusic")]
	public const string ENABLE_MUSIC = "ENABLE MUSIC";
	[Localized("GameSettings/DisableMusic")]
	public const string DISABLE_MUSIC = "DISABLE MUSIC";
	
	[Localized("GameSettings/EnableSound")]
	public const string ENABLE_SOUND = "ENABLE SOUND";
	[Localized("GameSettings/DisableSound")]
	public const string DISABLE_SOUND = "DISABLE SOUND";

	/// <summary>
	/// Captured once in Start rather than per enable, so every disable compares against the values
	/// at first start.
	/// </summary>
	private bool musicEnabledOnStart;
	private bool soundFXEnabledOnStart;
	
	// Unity Methods
	
	private void Start() {
		redeemButton.SetActive(true);

		OnToggleMusic(PlayerPrefsWrapper.MusicEnabled);
		OnToggleSoundFX(PlayerPrefsWrapper.SoundFXEnabled);

		PlayerPrefsWrapper.toggleMusicEvent += OnToggleMusic;
		PlayerPrefsWrapper.toggleSoundFXEvent += OnToggleSoundFX;
		Localizer.Instance.updateLocalizationEvent += UpdateLocalization;

		// Music on at Start, then switched off and on again, counts as no change at disable.
		musicEnabledOnStart = PlayerPrefsWrapper.MusicEnabled;
		soundFXEnabledOnStart = PlayerPrefsWrapper.SoundFXEnabled;
	}

	private void OnEnable() {
		// The connect button is shown only while the player has no Facebook profile.
		connectFacebookButton.SetActive(Accessor.Data.player.facebookProfile == null);
	}

	/// <summary>
	/// Reapplies both handlers with the current values so the labels are re-read in the new
	/// language.
	/// </summary>
	private void UpdateLocalization() {
		OnToggleMusic(PlayerPrefsWrapper.MusicEnabled);
		OnToggleSoundFX(PlayerPrefsWrapper.SoundFXEnabled);
	}

	private void OnDisable() {
		// Each flag is true only if the current value differs from the value recorded in Start.
		bool musicEnabledHasChanged = musicEnabledOnStart != PlayerPrefsWrapper.MusicEnabled;
		bool soundFXEnabledHasChanged = soundFXEnabledOnStart != PlayerPrefsWrapper.SoundFXEnabled;

		if(musicEnabledHasChanged || soundFXEnabledHasChanged) {
			SegmentAnalytics.SendSettingsChanged(
					musicEnabledHasChanged, soundFXEnabledHasChanged, 
					PlayerPrefsWrapper.MusicEnabled, PlayerPrefsWrapper.SoundFXEnabled
			);
		}
	}

	private void OnDestroy() {
		PlayerPrefsWrapper.toggleMusicEvent -= OnToggleMusic;
		PlayerPrefsWrapper.toggleSoundFXEvent -= OnToggleSoundFX;
		Localizer.Instance.updateLocalizationEvent -= UpdateLocalization;
	}

	// UI Triggers

	public void OpenHelpshift() {
		CustomDebug.Log("OpenHelpshift");
		HelpDeskWrapper.OpenConversation(Accessor.Data.player);
	}
	
	public void UpdateMusicSettings() {
		// Only the stored flag is flipped here; nothing in this method sets the label or icons.
		PlayerPrefsWrapper.MusicEnabled = !PlayerPrefsWrapper.MusicEnabled;
	}

	public void UpdateSoundFXSettings() {
		PlayerPrefsWrapper.SoundFXEnabled = !PlayerPrefsWrapper.SoundFXEnabled;
	}

	public void ShowPlayerCustomizationScreen() {
		Accessor.ScreenViewManager.Show<PlayerCustomizationScreenController>();
	}

	public void ClickCreateFacebookSession() {
		// Hidden before the request goes upward; OnEnable shows it again only while no profile is
		// linked.
		connectFacebookButton.SetActive(false);
		SendMessageUpwards("CreateFacebookSession");
	}

	// Call Backs

	private void OnToggleMusic(bool b) {
		// b true means music is playing, so the label offers to disable it.
		musicButtonText.text = b ? Localizer.Instance.Get("GameSettings/DisableMusic", DISABLE_MUSIC) :
			Localizer.Instance.Get("GameSettings/EnableMusic", ENABLE_MUSIC);

		musicIconOn.SetActive(b);
		musicIconOff.SetActive(!b);
	}
	
	private void OnToggleSoundFX(bool b) {
		soundFXButtonText.text = b ? Localizer.Instance.Get("GameSettings/DisableSound", DISABLE_SOUND) :
			Localizer.Instance.Get("GameSettings/EnableSound", ENABLE_SOUND);

		soundFXIconOn.SetActive(b);
		soundFXIconOff.SetActive(!b);
	}
}
