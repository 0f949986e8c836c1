/*
 * Drives the versus screen shown before a match. On enable it resets its flags, keeps the device
 * awake and prepares the pack image. The screen then takes one of two paths: StartDirectMatch for
 * a known duel, or StartSearchAnimation followed by OpponentFound from an animation trigger.
 * Either path ends with names, avatars and the bolt sound filled in, and OpponentFound marks the
 * challenge accepted. When the animation finishes, AnimationDoneTrigger moves the state machine to
 * StartingMatch unless the app was backgrounded after acceptance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeScreenController : ScreenBaseController
{
	public Text playerName;
	public Text opponentName;
	public Text roundText;
    
    public Button mockDisconnectButton;
    public float boltSoundDelay;
    public float duelBoltSoundDelay;

    public Button cancelButton;
    public Image vsImage;
    public GameObject searchOpponentText;

    public Image profilePicture;
    public Image opponentProfilePicture;

    /// <summary>
    /// Set only when the app is backgrounded after the challenge was accepted, and cleared on every
    /// enable.
    /// </summary>
    bool wasDisconnected = false;
    
    Animator challengeAnimator = null;

    public bool IsChallengeAccepted { get; set; }
    public bool CancelButtonMustBeHidden { get; set; }

    /// <summary>
    /// Looks up the Animator on the same GameObject the first time it is needed and caches it.
    /// </summary>
    Animator ChallengeAnimator
    {
        get
        {
            if (challengeAnimator == null)
            {
                challengeAnimator = GetComponent<Animator>();
            }

            return challengeAnimator;
        }
    }

    /// <summary>
    /// Static and shared by every instance, so the localized round template is fetched once and
    /// later language changes are not picked up.
    /// </summary>
    public static Dictionary<string, string> ChallengeStrings
    {
        get
        {
            if (challengeStrings == null)
            {
                challengeStrings = new Dictionary<string, string>() {
                    { "round", Localizer.Instance.Get("Challenge/Round", "ROUND <ROUND>") },
                };
            }

            return challengeStrings;
        }
    }
    private static Dictionary<string, string> challengeStrings = null;

    private void OnEnable()
	{
        if (Accessor.Data.directMatchLogic)
        {
            // The sound key carries the player's position in the correct-answer sequence, e.g.
            // position 2 gives "CorrectAnswer/SetTo/2".
            PlaySound("CorrectAnswer/SetTo/" + Accessor.Data.chosenDuel.GetCorrectAnswerSequencePositionForPlayer(Accessor.Data.player.Id));
        }
        else
        {
            PlaySound("CorrectAnswer/Reset");
        }

        // Just to be sure it's reset, will be cleared off OnExit too
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        IsChallengeAccepted = false;
        wasDisconnected = false;

        // CancelButtonMustBeHidden has to be set before the screen is enabled to take effect.
        cancelButton.gameObject.SetActive(!CancelButtonMustBeHidden);
        searchOpponentText.SetActive(false);
        
        // For a random pack the image is applied in OpponentFound instead.
        if (!Accessor.Data.randomPackChosen) {
            TextureCache.GetAndApplyPackSpriteToImage(Accessor.Data.selectedPack.Image, vsImage);
        }

        SegmentAnalytics.searchForOpponentStartedTime = Time.time;
    }

    private void OnDisable()
    {
        AvatarSetter.Set(opponentProfilePicture, null);
    }

    public override void OnBackgrounded()
    {
        CustomDebug.Log("App backgrounded; disconnecting");
        Accessor.GameService.Disconnect(true);

        // Backgrounding before acceptance only disconnects, so AnimationDoneTrigger can still
        // start the match.
        if (IsChallengeAccepted)
        {
            wasDisconnected = true;
        }
    }

    // Triggered from animation event
    public void AnimationDoneTrigger()
    {
        // Cleared so the next run of the animation defaults to the search path.
        ChallengeAnimator.SetBool("isDirectMatch", false);

        // After a disconnect the screen stays put instead of starting the match.
        if (!wasDisconnected)
        {
            SendMessageUpwards("StateMachineTransition", GameState.StartingMatch);
        }
    }

    // Button
	public void StartDirectMatch()
	{
        ChallengeAnimator.SetBool("isDirectMatch", true);

        // Search is skipped here, hide search text
        searchOpponentText.SetActive(false);

        roundText.gameObject.SetActive(true);

        // Set round number
        roundText.text = ChallengeStrings["round"].Replace("<ROUND>", Accessor.Data.match.GetRoundNumber(Accessor.Data.player.Id).ToString());

        // Show players and play sound after this
        OpponentFound();
	}

    public void StartSearchAnimation()
    {
        // Search for opponent, then OnEvent() can change state
        ChallengeAnimator.SetTrigger("StartSearch");

        roundText.gameObject.SetActive(false);
        searchOpponentText.SetActive(true);
    }

    // Called from animation trigger
    public void OpponentFound()
    {
        if (Accessor.Data.randomPackChosen)
        {
            TextureCache.GetAndApplyPackSpriteToImage(Accessor.Data.selectedPack.Image, vsImage);
        }

        IsChallengeAccepted = true;
        // Reports the time since the screen was enabled, tagged "bot".
        SegmentAnalytics.SendSearchedForOpponent(Time.time - ScreenEnabledTime, "bot");

        // Set names
        playerName.text = Accessor.Data.player.Name;
        opponentName.text = Accessor.Data.opponent.Name;
        
        // Opponent found
        ChallengeAnimator.SetTrigger("OpponentFound");
        
        // Play thunder sound after vs display
        float delay = Accessor.Data.directMatchLogic ? duelBoltSoundDelay : boltSoundDelay;
        PlaySound("VSScreen/" + delay);

        // Avatars load asynchronously and each callback sets its own image when it arrives;
        // OnDisable clears the opponent's image again.
        Accessor.Data.player.GetProfilePicture((s) => {
            AvatarSetter.Set(profilePicture, s);
        });
        Accessor.Data.opponent.GetOtherPlayerProfilePicture((s) => {
            AvatarSetter.Set(opponentProfilePicture, s);
        });
    }

	// Reset Pack Search
	public void CancelOpponentSearch()
	{
		CustomDebug.Log("Cancelling search for opponent");
        // Reports time spent searching before asking the game service to cancel the player's
        // challenge.
        SegmentAnalytics.SendSearchedForOpponent(Time.time - ScreenEnabledTime, "canceled");
        Accessor.GameService.CancelChallenge(Accessor.Data.player.Id);
	}
}
