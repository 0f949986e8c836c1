using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent flags and values, each kept in PlayerPrefs under its member name (bools as 0/1,
/// longs as strings, ViewedPacksIds comma-separated).
/// </summary>
public static class PlayerPrefsWrapper
{
	public delegate void ToggleHandler(bool enabled);
	public static event ToggleHandler toggleMusicEvent;
	public static event ToggleHandler toggleSoundFXEvent;

	static HashSet<string> viewedPacksIds;

	static bool GetBool(string key, bool defaultValue) { return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0; }
	static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); PlayerPrefs.Save(); }
	static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); PlayerPrefs.Save(); }

	public static bool MusicEnabled {
		get { return GetBool("MusicEnabled", true); }
		set {
			bool changed = value != MusicEnabled;
			SetBool("MusicEnabled", value);
			if (changed && toggleMusicEvent != null) toggleMusicEvent(value);
		}
	}

	public static bool SoundFXEnabled {
		get { return GetBool("SoundFXEnabled", true); }
		set {
			bool changed = value != SoundFXEnabled;
			SetBool("SoundFXEnabled", value);
			if (changed && toggleSoundFXEvent != null) toggleSoundFXEvent(value);
		}
	}

	public static bool PlayerIsNewToTheGame { get { return GetBool("PlayerIsNewToTheGame", true); } set { SetBool("PlayerIsNewToTheGame", value); } }
	public static bool PlayerHasSeenPackPurchaseTutorial { get { return GetBool("PlayerHasSeenPackPurchaseTutorial", false); } set { SetBool("PlayerHasSeenPackPurchaseTutorial", value); } }
	public static bool PlayerHasSeenProfileCustomizationScreen { get { return GetBool("PlayerHasSeenProfileCustomizationScreen", false); } set { SetBool("PlayerHasSeenProfileCustomizationScreen", value); } }
	public static bool RatedSuccessful { get { return GetBool("RatedSuccessful", false); } set { SetBool("RatedSuccessful", value); } }

	public static int PlayedMatchesCounter { get { return PlayerPrefs.GetInt("PlayedMatchesCounter", 0); } }

	/// <summary>
	/// Called once per played match (by the rewards screen).
	/// </summary>
	public static void IncrementPlayedMatchesCounter()
	{
		PlayerPrefs.SetInt("PlayedMatchesCounter", PlayedMatchesCounter + 1);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Unix time (ms) of the last notifications check; 0 = never.
	/// </summary>
	public static long LastCheckedForNotifications {
		get { long value; return long.TryParse(PlayerPrefs.GetString("LastCheckedForNotifications", "0"), out value) ? value : 0; }
		set { SetString("LastCheckedForNotifications", value.ToString()); }
	}

	/// <summary>
	/// The stored player's id and auth token, so a new start resumes the same account.
	/// </summary>
	public static string PlayerId { get { return PlayerPrefs.GetString("PlayerId", null); } set { SetString("PlayerId", value); } }
	public static string AuthToken { get { return PlayerPrefs.GetString("AuthToken", null); } set { SetString("AuthToken", value); } }

	/// <summary>
	/// Ids of the packs the player has seen in the pack lists; loaded once, changed by callers,
	/// saved by WriteViewedPacksIds.
	/// </summary>
	public static HashSet<string> ViewedPacksIds {
		get {
			if (viewedPacksIds == null) {
				viewedPacksIds = new HashSet<string>(PlayerPrefs.GetString("ViewedPacksIds", "").Split(','));
				viewedPacksIds.Remove("");
			}
			return viewedPacksIds;
		}
	}

	public static void WriteViewedPacksIds() { SetString("ViewedPacksIds", string.Join(",", ViewedPacksIds)); }
}
