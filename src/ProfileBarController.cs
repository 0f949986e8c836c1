/*
 * A top bar that tracks both screen and overlay changes and sets its title, navigation button,
 * wallet and visibility to suit each. Init must be called with the Accessor, which subscribes to
 * both view managers' viewChangedEvent. OnScreenChanged and OnOverlayChanged map the current
 * controller's type to a DisplayState and title, and SwitchDisplayState applies the result. The
 * static Show, Hide and HideWallet act on the instance stored in Start. Pressing Escape clicks
 * whichever navigation button is currently shown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using Facebook.Unity;

public class ProfileBarController : MonoBehaviour
{
    /// <summary>
    /// Default shows the back button, Close the screen-close button, and Overlay and OverlayTitle
    /// the overlay-close button. NoNavigation and OnlyTitle show no button. OnlyTitle also hides
    /// the wallet, Overlay hides the title, and Inactive hides the whole bar.
    /// </summary>
    public enum DisplayState { Inactive, Default, Close, NoNavigation, Overlay, OverlayTitle, OnlyTitle }

    /// <summary>
    /// Built on first access and cached statically. Keys are fixed names, or MatchResult enum names
    /// so the summary screen can look up its title by result. The "&lt;NAME&gt;" in the challenge
    /// entry is replaced when displayed.
    /// </summary>
    public static Dictionary<string, string> Localization
    {
        get
        {
            if (localization == null)
            {
                localization = new Dictionary<string, string>
                {
                    { "options", Localizer.Instance.Get("ProfileBar/TitleOptions", "OPTIONS") },
                    { "packs", Localizer.Instance.Get("ProfileBar/TitlePacks", "PACKS") },
                    { "packs_all", Localizer.Instance.Get("PackScreen/BtnAll", "ALL PACKS") },
                    { "packs_artist", Localizer.Instance.Get("PackScreen/BtnArtist", "ARTIST PACKS") },
                    { "packs_brand", Localizer.Instance.Get("PackScreen/BtnBrand", "BRAND PACKS") },
                    { "packs_genre", Localizer.Instance.Get("PackScreen/BtnGenre", "GENRE PACKS") },
                    { "store", Localizer.Instance.Get("ProfileBar/TitleStore", "STORE") },
                    { "stats", Localizer.Instance.Get("ProfileBar/TitleStats", "STATS") },
                    { "followers", Localizer.Instance.Get("ProfileBar/Followers", "FOLLOWERS") },
                    { "followees", Localizer.Instance.Get("ProfileBar/Followees", "FOLLOWING") },
                    { MatchResult.Win.ToString(), Localizer.Instance.Get("EndMatch/Victory", "VICTORY") },
                    { MatchResult.Loss.ToString(), Localizer.Instance.Get("EndMatch/Defeat", "DEFEAT") },
                    { MatchResult.Draw.ToString(), Localizer.Instance.Get("EndMatch/Draw", "DRAW") },
                    { "leaderboards", Localizer.Instance.Get("SummaryScreen/Leaderboards", "LEADERBOARDS") },
                    { "share", Localizer.Instance.Get("Share/Title", "SHARE THE ROCK!") },
                    { "invite", Localizer.Instance.Get("Invite/Title", "INVITE") },
                    { "redeem", Localizer.Instance.Get("Redeem/Title", "REDEEM CODE") },
                    { "duels", Localizer.Instance.Get("ProfileBar/TitleDuels", "DUEL MODE") },
                    { "challenge", Localizer.Instance.Get("ProfileBar/TitleChallenge", "CHALLENGE <NAME>") },
                    { "achievements", Localizer.Instance.Get("ProfileBar/TitleAchievements", "ACHIEVEMENTS") }
                };
            }

            return localization;
        }
    }

    private static Dictionary<string, string> localization;

    public GameObject btnBack;
    public GameObject btnOverlayClose;
    public GameObject btnScreenClose;
    public GameObject clickBlocker;
    public GameObject title;
    public GameObject wallet;
    public Text playerSoftCurrency;
    public Text playerHardCurrency;
    public Text textTitle;
    /// <summary>
    /// Set from outside this class. OnScreenChanged applies it as-is whenever the summary screen
    /// becomes current.
    /// </summary>
    public static ProfileBarController.DisplayState summaryScreenDisplayState;

    private Accessor Accessor { get; set; }
    /// <summary>
    /// Set by OnClickBack and read by GetNextDisplayState. It is cleared only when that method
    /// returns Close, so it can stay set across several later screen changes.
    /// </summary>
    private bool handleBackButton = false;

    private ProfileBarController.DisplayState currentDisplayState;
    private GameObject currentNavigationButton;
    /// <summary>
    /// Assigned in Start. Show, Hide and HideWallet dereference it, so they throw
    /// NullReferenceException if called before Start has run.
    /// </summary>
    private static ProfileBarController instance;
    /// <summary>
    /// Hiding moves the bar to y = 200 instead of deactivating it, so the object stays active and
    /// keeps handling events and Escape presses.
    /// </summary>
    private float profileBarPositionOffset = 200f;

    private bool Visible
    {
        set
        {
            // This sets the world position, with x and z forced to 0. Becoming visible also
            // refreshes the currency texts.
            GetComponent<RectTransform>().position = new Vector3(0, value ? 0 : profileBarPositionOffset, 0);
            if (value) UpdateDisplay();
        }
    }

    void Start()
    {
        clickBlocker.SetActive(false);
        Visible = false;
        ProfileBarController.instance = this;
    }

    void OnDestroy()
    {
        // Removes the handlers added in Init. It relies on Init having run, since Accessor is null
        // before that.
        Accessor.ScreenViewManager.viewChangedEvent -= OnScreenChanged;
        Accessor.OverlayViewManager.viewChangedEvent -= OnOverlayChanged;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (currentNavigationButton != null)
            {
                // Escape invokes the Button on the first child of the current navigation button,
                // so it runs the same handler as a tap. In states with no navigation button
                // (NoNavigation, OnlyTitle, Inactive) it does nothing.
                currentNavigationButton.transform.GetChild(0).GetComponent<Button>().onClick.Invoke();
            }
        }
    }

    public void Init(Accessor accessor)
    {
        Accessor = accessor;
        Accessor.ScreenViewManager.viewChangedEvent += OnScreenChanged;
        Accessor.OverlayViewManager.viewChangedEvent += OnOverlayChanged;
    }

    public void UpdateDisplay()
    {
        // Protects against calls made before Init has supplied the Accessor.
        if (Accessor == null)
        {
            CustomDebug.LogWarning("Apply Data!");
            return;
        }

        playerSoftCurrency.text = Accessor.Data.player.Currency.Soft.ToString();
        playerHardCurrency.text = Accessor.Data.player.Currency.Hard.ToString();
    }

    public void OnClickOverlayClose()
    {
        // The current screen's state is reapplied directly after closing. OnScreenChanged also
        // calls HideCurrent on the overlay manager.
        Accessor.OverlayViewManager.CurrentController.CloseSelf();
        this.OnScreenChanged(this.Accessor.ScreenViewManager);
        this.PlaySound("Buttons");
    }

    public void OnClickScreenClose()
    {
        // Closing a summary screen during a direct match goes back to the duels screen. Every
        // other close goes to the main menu.
        if (Accessor.Data.directMatchLogic && (Accessor.ScreenViewManager.CurrentController is SummaryScreenController))
        {
            Accessor.ScreenViewManager.Show<DuelsScreenController>();
        }
        else
        {
            Accessor.ScreenViewManager.Show<MainMenuScreenController>();
        }
         
        PlaySound("Buttons");
    }

    public void OnClickBack()
    {
        // Set before Back so that GetNextDisplayState can see it when the resulting screen change
        // is handled.
        handleBackButton = true;
        Accessor.ScreenViewManager.Back();
        PlaySound("Buttons");
    }

    public void PlaySound(string triggerName)
    {
        // The sound itself is played by a FireTrigger receiver on this object or one of its
        // parents.
        this.SendMessageUpwards("FireTrigger", triggerName);
    }

    public static void Hide()
    {
        ProfileBarController.instance.Visible = false;
    }

    public static void Show()
    {
        ProfileBarController.instance.Visible = true;
    }

    public static void HideWallet()
    {
        instance.wallet.SetActive(false);
    }

    public static void ResetTriggers(Accessor accessor) {
        // Clears the flags that choose another player's profile name and the direct-match titles
        // and navigation.
        accessor.Data.fetchOtherPlayer = false;
        accessor.Data.directMatchLogic = false;
    }

    private void OnOverlayChanged(ViewManager<OverlayBaseController> om)
    {
        // Only four overlay types set a title. The connecting and share-image overlays only turn
        // on the click blocker. Any other overlay leaves the bar as it was, apart from the blocker
        // being cleared. With no current overlay, the screen's state is reapplied.
        clickBlocker.SetActive(false);

        if (om.CurrentController == null)
        {
            OnScreenChanged(this.Accessor.ScreenViewManager);
        }
        else if (om.CurrentController is RedeemCodeOverlay)
        {
            SwitchDisplayState(ProfileBarController.DisplayState.OverlayTitle, Localization["redeem"]);
        }
        else if (om.CurrentController is InviteOverlay)
        {
            SwitchDisplayState(ProfileBarController.DisplayState.OverlayTitle, Localization["invite"]);
        }
        else if (om.CurrentController is ShareOverlay)
        {
            SwitchDisplayState(ProfileBarController.DisplayState.OverlayTitle, Localization["share"]);
        }
        else if (om.CurrentController is TagFilterOverlay)
        {
            SwitchDisplayState(ProfileBarController.DisplayState.OverlayTitle, Localization["packs"]);
        }
        else if (om.CurrentController is ConnectingOverlay || om.CurrentController is ShareImageBuilderOverlay)
        {
            clickBlocker.SetActive(true);
        }
    }

    private void OnScreenChanged(ViewManager<ScreenBaseController> sm)
    {
        clickBlocker.SetActive(false);

        // Any screen change first hides whatever overlay is open.
        this.Accessor.OverlayViewManager.HideCurrent();

        if (sm.CurrentController is PackChooseScreenController)
        {
            if (Accessor.Data.directMatchLogic)
            {
                string opponentName = Accessor.Data.opponentName;
                // In a direct match the pack chooser's title names the opponent, e.g. "CHALLENGE "
                // followed by opponentName.
                SwitchDisplayState(ProfileBarController.DisplayState.Default, Localization["challenge"].Replace("<NAME>", opponentName));
            }
            else
            {
                SwitchDisplayState(ProfileBarController.DisplayState.Default, Localization["packs"]);
            }
        }
        else if (sm.CurrentController is PackScreenController)
        {
            SwitchDisplayState(ProfileBarController.DisplayState.Default, Localization["packs"]);
        }
        else if (sm.CurrentController is PackBuyScreenController)
        {
            PackFilterType lastFilter = PackScreenController.lastPackFilter;
            // The title follows the filter last used on the pack screen. A filter value outside
            // these four cases leaves the bar unchanged.
            switch (lastFilter)
            {
                case PackFilterType.ALL: 
                    SwitchDisplayState(ProfileBarController.DisplayState.Default, Localization["packs_all"]);
                    break;
                case PackFilterType.ARTIST:
                    SwitchDisplayState(ProfileBarController.DisplayState.Default, Localization["packs_artist"]);
                    break;
                case PackFilterType.BRAND:
                    SwitchDisplayState(ProfileBarController.DisplayState.Default, Localization["packs_brand"]);
                    break;
                case PackFilterType.GENRE:
                    SwitchDisplayState(ProfileBarController.DisplayState.Default, Localization["packs_genre"]);
                    break;
            }
        }
        else if (sm.CurrentController is PackInfoScreenController)
        {
            SwitchDisplayState(ProfileBarController.DisplayState.Default, Accessor.Data.selectedPack.Name);
        }
        else if (sm.CurrentController is PurchasePackTutorialController)
        {
            SwitchDisplayState(ProfileBarController.DisplayState.OnlyTitle, Localization["packs"]);
            // SwitchDisplayState has just made the bar visible, so during the first part of the
            // tutorial it is hidden again right away.
            if (!PurchasePackTutorialController.purchaseTutorialFirstPartComplete)
            {
                ProfileBarController.Hide();
            }
        }
        else if (sm.CurrentController is StoreScreenController)
        {
            SwitchDisplayState(ProfileBarController.DisplayState.Default, Localization["store"]);
        }
        else if (sm.CurrentController is GameSettingsScreenController)
        {
            SwitchDisplayState(ProfileBarController.DisplayState.Default, Localization["options"]);
        }
        else if (sm.CurrentController is StatsScreenController)
        {
            SwitchDisplayState(ProfileBarController.DisplayState.Default, Localization["stats"]);
        }
        else if (sm.CurrentController is PlayerProfileScreenController)
        {
            // Uses the other player's name when fetchOtherPlayer is set, otherwise the local
            // player's.
            var playerName = Accessor.Data.fetchOtherPlayer ? Accessor.Data.otherPlayer.Name : Accessor.Data.player.Name;
            DisplayState nextDisplayState = GetNextDisplayState(DataAccessor.LastScreenStatuses.Profile);
            SwitchDisplayState(nextDisplayState, playerName);
        }
        else if (sm.CurrentController is PlayerAchievementsScreenController)
        {
            SwitchDisplayState(ProfileBarController.DisplayState.Default, Localization["achievements"]);
        }
        else if (sm.CurrentController is SummaryScreenController)
        {
            // The result's enum name is the key, so MatchResult.Win maps to the localized
            // "VICTORY".
            var title = Localization[Accessor.Data.result.Result.ToString()];
            SwitchDisplayState(ProfileBarController.summaryScreenDisplayState, title);
        }
        else if (sm.CurrentController is LeaderboardsScreenController)
        {
            DisplayState nextDisplayState = GetNextDisplayState(DataAccessor.LastScreenStatuses.Leaderboard);
            SwitchDisplayState(nextDisplayState, Localization["leaderboards"]);
        }
        else if (sm.CurrentController is FollowerListScreenController)
        {
            DisplayState nextDisplayState = GetNextDisplayState(DataAccessor.LastScreenStatuses.Followers);
            SwitchDisplayState(nextDisplayState, Localization["followers"]);
        }
        else if (sm.CurrentController is FolloweeListScreenController)
        {
            DisplayState nextDisplayState = GetNextDisplayState(DataAccessor.LastScreenStatuses.Followees);
            SwitchDisplayState(nextDisplayState, Localization["followees"]);
        }
        else if (sm.CurrentController is DuelsScreenController)
        {
            // Duels uses the screen-close button, which OnClickScreenClose routes to the main
            // menu.
            SwitchDisplayState(ProfileBarController.DisplayState.Close, Localization["duels"]);
        }
        else
        {
            // Any screen not listed hides the bar and clears the title.
            SwitchDisplayState(ProfileBarController.DisplayState.Inactive, string.Empty);
        }
    }

    /// <summary>
    /// Returns Close only when this change came from the back button and the last fetched screen
    /// differs from compareTo. For example, going back to the leaderboards while lastFetchedScreen
    /// is Profile gives Close and clears the flag. If lastFetchedScreen is Leaderboard, it gives
    /// Default and leaves the flag set.
    /// </summary>
    private DisplayState GetNextDisplayState(DataAccessor.LastScreenStatuses compareTo)
    {
        DisplayState nextState = DisplayState.Default;
        if (Accessor.Data.lastFetchedScreen != compareTo && handleBackButton)
        {
            handleBackButton = false;
            nextState = DisplayState.Close;
        }

        return nextState;
    }

    private void SwitchDisplayState(DisplayState ds, string text = "")
    {
        currentDisplayState = ds;

        // All three navigation buttons are switched off, and at most one is switched back on
        // below. No state shows two at once.
        btnBack.SetActive(false);
        btnOverlayClose.SetActive(false);
        btnScreenClose.SetActive(false);

        currentNavigationButton = null;

        switch (currentDisplayState)
        {
            case ProfileBarController.DisplayState.Inactive:
            // Unknown values share the Inactive branch, so they hide the bar.
            default:
                Visible = false;
                break;

            case ProfileBarController.DisplayState.Default:
                currentNavigationButton = btnBack;
                wallet.SetActive(true);
                title.SetActive(true);
                break;

            case ProfileBarController.DisplayState.Close:
                currentNavigationButton = btnScreenClose;
                wallet.SetActive(true);
                title.SetActive(true);
                break;

            case ProfileBarController.DisplayState.NoNavigation:
                wallet.SetActive(true);
                title.SetActive(true);
                break;

            case ProfileBarController.DisplayState.Overlay:
                currentNavigationButton = btnOverlayClose;
                wallet.SetActive(true);
                title.SetActive(false);
                break;

            case ProfileBarController.DisplayState.OverlayTitle:
                currentNavigationButton = btnOverlayClose;
                wallet.SetActive(true);
                title.SetActive(true);
                break;

            case ProfileBarController.DisplayState.OnlyTitle:
                wallet.SetActive(false);
                title.SetActive(true);
                break;
        }

        if (currentNavigationButton != null) 
        {
            currentNavigationButton.SetActive(true);
        }

        // Visible = true also calls UpdateDisplay, so every visible state refreshes the currency
        // amounts.
        if (DisplayState.Inactive != currentDisplayState)
        {
            Visible = true;
        }

        // The title text is written even when the bar ends up hidden.
        textTitle.text = text;
    }

} 
