/*
 * Pack picker for starting a match. When enabled it gathers the unlocked packs of either the
 * player or another player, optionally narrows them to one tag, shows them through the base list
 * and re-applies the last sort tab, defaulting to most played. A tag filter swaps the random-pack
 * button for a play-this-tag button. In a direct match the top buttons and more-packs button are
 * hidden, the full unlocked list is shown and the duel description appears.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PackChooseScreenController : PackBaseScreenController {

	public static PackChooseScreenController instance;

	[Header ("Filter By Tag")]
	public Button playTagButton;
    public Text playTagButtonText;
    public Color playTagActiveColor;
    public Color playTagPassiveColor;
	public GameObject playRandomPackButton;

    public GameObject topButtons;
    public GameObject morePacksButton;
    public GameObject duelDescription;

    private List<Pack> allPacks;
	private List<Pack> currentViewedPacks;
	public static bool filteredList;
	public static string currentFilter = "";

    private static Dictionary<string, string> packChooseStrings = null;
    /// <summary>
    /// Built on first access and reused while the field stays set.
    /// </summary>
    public static Dictionary<string, string> PackChooseStrings
    {
        get
        {
            if (packChooseStrings == null)
            {
                packChooseStrings = new Dictionary<string, string>();
                packChooseStrings.Add("playTagButton", Localizer.Instance.Get("PackChooseScreen/BtnPlayTag", "PLAY <TAG> PACK"));
            }
            return packChooseStrings;

		}
	}

    private void Start()
    {
        instance = this;
    }
	
    public void OnEnable() {

		SegmentAnalytics.packSelectionStatus = SegmentAnalytics.PACK_SELECTION_CHOSEN;

        if (Accessor.Data.fetchOtherPlayer) {
            allPacks = Accessor.Data.otherPlayersPacks.List.FilteredByUnlocked();
        } else {
            allPacks = Accessor.Data.packs.List.FilteredByUnlocked();            
        }

		if (filteredList) {
			playRandomPackButton.SetActive (false);
			playTagButton.gameObject.SetActive (true);
            // If the localized text is "PLAY <TAG> PACK" and the tag is Sports, the button reads
            // "PLAY Sports PACK".
            playTagButtonText.text = PackChooseStrings["playTagButton"].Replace("<TAG>", currentFilter);
			currentViewedPacks = allPacks.FilteredByTag(currentFilter);
            // With no unlocked pack carrying the tag, the button is disabled and takes the passive
            // colour.
            playTagButton.interactable = currentViewedPacks.Count > 0;
            playTagButtonText.color = currentViewedPacks.Count > 0 ? playTagActiveColor : playTagPassiveColor;
		} else {
			playRandomPackButton.SetActive (true);
			playTagButton.gameObject.SetActive (false);
			currentViewedPacks = allPacks;
		}

        if (Accessor.Data.directMatchLogic)
        {
            topButtons.SetActive(false);
            morePacksButton.SetActive(false);
            // Direct matches drop any tag narrowing and show every unlocked pack.
            currentViewedPacks = allPacks;
            duelDescription.SetActive(true);
        }
        else
        {
            morePacksButton.SetActive(true);
            topButtons.SetActive(true);
            duelDescription.SetActive(false);
        }

        // OnShow builds the unsorted items first; RestoreLastTab then rebuilds them sorted.
        OnShow(currentViewedPacks);
		RestoreLastTab();
	}

    void OnDisable() {
        OnHide();
    }

	public void RestoreLastTab(){
        // Tab positions here are fixed numbers 0 to 3 for A to Z, most played, levels and newest;
        // the first time, most played at position 1 is used.
        ApplyFilter(lastFilter == Filters.Default ? Filters.MostPlayed : lastFilter, lastTabNumber == -1 ? 1 : lastTabNumber, true);
	}

	public void PlayRandomPack(){
		SendMessageUpwards ("SendRandomPackChallenge");
	}

	public void FilterByTag(){
		Accessor.OverlayViewManager.Show<TagFilterOverlay>();
	}

	public void ClickMorePacks(){
		Accessor.ScreenViewManager.Show<PackScreenController>();
	}

	public void ClickFilterAtoZ() {
		ClickFilterAtoZ(false);
	}
	public void ClickFilterAtoZ(bool ignoreFade) {
		ApplyFilter(Filters.AToZ, 0, ignoreFade);
	}
	
	public void ClickFilterMostPlayed() {
		ClickFilterMostPlayed(false);
	}
	public void ClickFilterMostPlayed(bool ignoreFade) {
		ApplyFilter(Filters.MostPlayed, 1, ignoreFade);
	}
	
	public void ClickFilterLevels() {
		ClickFilterLevels(false);
	}
	public void ClickFilterLevels(bool ignoreFade) {
		ApplyFilter(Filters.Levels, 2, ignoreFade);
	}

    public void ClickFilterNewest() {
        ClickFilterNewest(false);
    }
    public void ClickFilterNewest(bool ignoreFade) {
        ApplyFilter(Filters.Newest, 3, ignoreFade);
    }
}
