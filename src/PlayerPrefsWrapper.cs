using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class PlayerPrefsWrapper
{
    public delegate void ToggleHandler(bool enabled);
    public static event ToggleHandler toggleMusicEvent;
    public static event ToggleHandler toggleSoundFXEvent;
    public static bool MusicEnabled { get; set; }
    public static bool SoundFXEnabled { get; set; }
    public static bool PlayerIsNewToTheGame { get; set; }
    public static bool PlayerHasSeenPackPurchaseTutorial { get; set; }
    public static bool PlayerHasSeenProfileCustomizationScreen { get; set; }
    public static bool RatedSuccessful { get; set; }
    public static int PlayedMatchesCounter { get { throw null; } }
    public static long LastCheckedForNotifications { get; set; }
    public static HashSet<string> ViewedPacksIds { get { throw null; } }
    public static void WriteViewedPacksIds() { }
}
