/*
 * Main menu that opens the other screens and shows new-content markers for duels and packs. On
 * enable it refreshes the profile ring and checks the played-matches counter for the rate and
 * Facebook-connect prompts. It then stores the counter in lastVisit and, after exactly one match,
 * shows the pack purchase tutorial if it has not been seen. DisplayDuelsNewMarker is static and
 * may run before any menu exists; the flag is stored and Start applies it.
 */
using UnityEngine;

public class MainMenuScreenController : ScreenBaseController {

	public GameManager gameManager;

	public GameObject duelsNewMarker;
	public GameObject packsNewMarker;
	public static bool newDuelsEventsPresent = false;
	
	public ProfileRing profileRing;

	/// <summary>
	/// Holds the counter from the previous enable; it starts at 0, so the first enable counts as a
	/// change.
	/// </summary>
	private int lastVisit;
	
	/// <summary>
	/// Set in Start so static callers can update the duels marker. Before that, only the flag is
	/// stored, and Start applies it.
	/// </summary>
	private static MainMenuScreenController instance;
	
	// Unity Methods

	private void Start() {
		instance = this;
		DisplayDuelsNewMarker(newDuelsEventsPresent);
	}

	public void OnEnable() {
		profileRing.UpdateDisplay(Accessor.Data.player);
		ShouldShowRatePopup();
		ShouldShowConnectFacebookPopup();
		// Must follow the two popup checks; storing it first would make their counter-changed test
		// always fail.
		lastVisit = PlayerPrefsWrapper.PlayedMatchesCounter;
		
		ProfileBarController.ResetTriggers(Accessor);
		packsNewMarker.SetActive(CheckViewedPacks());
		
		DisplayDuelsNewMarker(newDuelsEventsPresent);

		// Only after exactly one played match.
		if (PlayerPrefsWrapper.PlayedMatchesCounter == 1 && !PlayerPrefsWrapper.PlayerHasSeenPackPurchaseTutorial) {
			Accessor.ScreenViewManager.Show<PurchasePackTutorialController>();
		}
	}

	// UI Triggers

	public void OnClickDuels() {
		Accessor.ScreenViewManager.Show<DuelsScreenController>();
	}

	public void OnClickStart() {
		Accessor.ScreenViewManager.Show<PackChooseScreenController>();
	}

	public void OnClickPacks() {
		Accessor.ScreenViewManager.Show<PackScreenController>();
	}

	public void OnClickStore() {
		Accessor.ScreenViewManager.Show<StoreScreenController>();
	}

	public void OnClickProfile() {
		gameManager.OpenThisPlayerProfile();
	}

	public void OnClickOptions() {
		Accessor.ScreenViewManager.Show<GameSettingsScreenController>();
	}
	
	// Methods

	public static void DisplayDuelsNewMarker(bool active) {
		// The flag is stored even with no instance so Start can apply it.
		newDuelsEventsPresent = active;
		
		if(instance != null) {
			instance.duelsNewMarker.SetActive(newDuelsEventsPresent);
		}
	}

	private void ShouldShowConnectFacebookPopup()
	{
		// Fires when the counter changed since the last visit, equals 1, 6, 11 and so on, and no
		// Facebook profile is linked; the overlay opens 0.25 s later.
		if (lastVisit != PlayerPrefsWrapper.PlayedMatchesCounter &&
		    PlayerPrefsWrapper.PlayedMatchesCounter % 5 == 1 &&
		    Accessor.Data.player.facebookProfile == null)
		{
			CustomDebug.Log ("Showing connect Facebook popup after " + PlayerPrefsWrapper.PlayedMatchesCounter + " matches");
			Wait.Run(0.25f, delegate() {
				Accessor.OverlayViewManager.Show<FacebookConnectOverlay>();
				});
		}
	}
	
	private void ShouldShowRatePopup()
	{
		int matches = PlayerPrefsWrapper.PlayedMatchesCounter;
		
		if (lastVisit != PlayerPrefsWrapper.PlayedMatchesCounter &&
		    !PlayerPrefsWrapper.RatedSuccessful)
		{
			// Fires at 15 matches and then at 51, 101, 151; 1 is excluded by the greater-than-50
			// test.
			if (matches == 15 ||
			    matches > 50 && matches % 50 == 1)
			{
				CustomDebug.Log("Showing connect Rate popup after " + PlayerPrefsWrapper.PlayedMatchesCounter + " matches");
				HelpDeskWrapper.RateApp();
			}
		}
	}

	/// <summary>
	/// Returns true as soon as any free or featured pack id is missing from the viewed ids; an
	/// empty pack list gives false.
	/// </summary>
	private bool CheckViewedPacks() {
		var viewed = PlayerPrefsWrapper.ViewedPacksIds;
		bool result = false;

		foreach(var pack in Accessor.Data.FreeAndFeaturedPackList) {
			if(!viewed.Contains(pack.Id)) {
				result = true;
				break;
			}
		}

		return result;
	}
}
