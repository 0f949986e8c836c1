/*
 * Shows the update notes and opens the store page when the player chooses to update.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using System.Linq;
using System;

public class VersionNotSupportedOverlay : OverlayBaseController
{
    public Text newStuff;
    public string androidLink = "market://details?id=YOUR_ID";
    public string iosLink = "itms-apps://itunes.apple.com/app/idYOUR_ID";
    
    private static List<string> updateNotes = null;

    /// <summary>
    /// Static and built once from one localized string split on '|', e.g. "A|B" gives the two notes
    /// "A" and "B".
    /// </summary>
    public static List<string> UpdateNotes
    {
        get
        {
            if (updateNotes == null)
            {
                updateNotes = Localizer.Instance.Get("VersionNotSupportedOverlay/UpdateNotes", "NEW PACKS|BUGHUNT 9000|MASSIVE JUICE-UP|SOCIAL LEADERBOARDS").Split('|').ToList();
            }
            
            return updateNotes;
        }
    }

    void OnEnable()
    {
        // Cleared first so enabling the overlay again does not repeat the notes.
        newStuff.text = string.Empty;

        foreach (string u in UpdateNotes)
        {
            // Each note gets its own line, e.g. "NEW PACKS" becomes "- NEW PACKS -".
            newStuff.text += "- " + u + " -\n";
        }
    }
    
    public void UpdateClicked()
    {
        // Opens androidLink as it is set on this component.
        Application.OpenURL(androidLink);
    }
}
