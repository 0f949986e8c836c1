/*
 * A confirmation dialog for cancelling, declining or skipping in a direct match. The static
 * currentConfirmType must be set before the overlay is enabled. OnEnable then shows the matching
 * button, inserts the opponent's name into the text and stores the analytics event for that
 * choice. The click handlers send that event, call the game service and ask a parent to show the
 * connecting overlay.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class ConfirmOverlay : OverlayBaseController 
{
	public GameObject cancelButton;
	public GameObject declineButton;
	public GameObject skipButton;
	public Text descriptionText;
    private SegmentAnalytics.DirectMatchEvent directMatchEvent;

    /// <summary>
    /// Static so a caller can pick the mode before this overlay instance becomes active.
    /// </summary>
    public static ConfirmType currentConfirmType;

    /// <summary>
    /// Built lazily on first access and then cached statically, so the strings come from whatever
    /// language Localizer has loaded at that first read.
    /// </summary>
    public static Dictionary<string, string> Localization
    {
        get
        {
            if (localization == null)
            {
                localization = new Dictionary<string, string>
                {
                    { ConfirmType.Cancel.ToString(), Localizer.Instance.Get("ConfirmOverlay/CancelInfo", "Are you sure you want to cancel your duel with <NAME>?") },
                    { ConfirmType.Decline.ToString(), Localizer.Instance.Get("ConfirmOverlay/DeclineInfo", "Are you sure you want to decline <NAME>'s challenge?") },
                    { ConfirmType.Skip.ToString(), Localizer.Instance.Get("ConfirmOverlay/SkipInfo", "Are you sure you want to skip to the next round? <NAME> will not get points for this round.") }
                };
            }

            return localization;
        }
    }

    private static Dictionary<string, string> localization;	

	private void OnEnable() 
    {
		cancelButton.SetActive(false);
		declineButton.SetActive(false);
        skipButton.SetActive(false);
		// The three buttons are hidden first, so only the one for the current type ends up active.
		// The key is the enum's name, so a ConfirmType with no entry makes the indexer throw
		// KeyNotFoundException.
		descriptionText.text = Localization[currentConfirmType.ToString()].Replace("<NAME>", this.Accessor.Data.opponentName);

		switch (currentConfirmType) 
        {
		    case ConfirmType.Cancel:
			    cancelButton.SetActive(true);
                // Remembered so the click handler sends the event that matches the dialog shown.
                this.directMatchEvent = SegmentAnalytics.DirectMatchEvent.Cancelled;
			    break;

		    case ConfirmType.Decline:
			    declineButton.SetActive(true);
                this.directMatchEvent = SegmentAnalytics.DirectMatchEvent.Declined;
			    break;

            case ConfirmType.Skip:
                skipButton.SetActive(true);
                this.directMatchEvent = SegmentAnalytics.DirectMatchEvent.RoundSkipped;
                break;
		}
	}
	
	public void ClickNotSure() 
    {
		this.CloseSelf();
	}
	
	/// <summary>
	/// Both the Cancel and Decline buttons lead here. Each calls DeclineDirectMatch, and they
	/// differ only in the stored analytics event. Round 0 is reported to analytics.
	/// </summary>
	public void ClickCancelOrDecline() 
    {
		DirectMatch directMatch = this.Accessor.Data.chosenDuel;
        SegmentAnalytics.SendDirectMatchEvent(this.directMatchEvent, directMatch, 0);
        this.Accessor.GameService.DeclineDirectMatch(this.Accessor.Data.player.Id, directMatch.metadata.creatorId, directMatch.Id, directMatch.timestamp);
		this.SendMessageUpwards("ShowConnectingOverlay");
	}

    public void ClickSkip()
    {
        // Unlike ClickCancelOrDecline, the connecting overlay is requested before the analytics
        // and service calls.
        this.SendMessageUpwards("ShowConnectingOverlay");

        DirectMatch directMatch = this.Accessor.Data.chosenDuel;
        // The round is read from the opponent's progress (opponentId). The same id is passed to
        // SendAnswerTimeout after the local player's id.
        string playerId = this.Accessor.Data.opponentId;
        SegmentAnalytics.SendDirectMatchEvent(this.directMatchEvent, directMatch, directMatch.GetCurrentRoundForPlayer(playerId));
        this.Accessor.GameService.SendAnswerTimeout(directMatch.Id, this.Accessor.Data.player.Id, playerId, directMatch.GetCurrentRoundForPlayer(playerId));
    }
}
