/*
 * Prepares the first-game tutorial. On enable it selects the custom tutorial pack if one is set,
 * and otherwise the classic pack found by the tutorial id. The start button sends a tutorial
 * challenge upward and hides the screen. The other buttons open the pack-unlocked overlay, or mark
 * the tutorials as seen and go to the main menu.
 */
using UnityEngine;

public class FirstGameTutorialController : ScreenBaseController
{
	public float boltSoundDelay;
	public GameObject skipTutorialButton;

	public Pack classicTutorialPack { get; set; }

	void OnEnable()
	{
		classicTutorialPack = Accessor.Data.packs.List.GetByID(Accessor.Data.tutorialPackId);

		if (Accessor.Data.customTutorialPack != null)
		{
			Accessor.Data.selectedPack = Accessor.Data.customTutorialPack;

            Accessor.Data.playerRewardWithGiftFromLink = false;
        }
		else
		{
			Accessor.Data.selectedPack = classicTutorialPack;
		}

		PlaySound("VSScreen/" + boltSoundDelay.ToString());

		// dev bypass for first game
        if (Debug.isDebugBuild)
		{
			// Only in debug builds: shows the skip button and fetches the player again.
			skipTutorialButton.SetActive(true);
			Accessor.GameService.FetchPlayer(Accessor.Data.player.Id);
		}

	}

	public void OnPressStartGame()
	{
        if (Accessor.Data.customTutorialPack != null)
        {
            Accessor.Data.selectedPack = Accessor.Data.customTutorialPack;
            Accessor.Data.playerRewardWithGiftFromLink = false;
        }

		SendMessageUpwards("SendTutorialChallenge");
		SendMessageUpwards("ShowConnectingOverlay");
		gameObject.SetActive(false);
	}

	public void OnPressPackUnlocked()
	{
		if (Accessor.Data.customTutorialPack != null)
		{
			// Selects the classic pack whenever a custom one exists, which is why OnPressStartGame
			// selects the custom pack again before it starts.
			Accessor.Data.selectedPack = classicTutorialPack;
		}

		Accessor.OverlayViewManager.Show<PackUnlockedOverlay>();
		Accessor.OverlayViewManager.GetController<PackUnlockedOverlay>().Show();
	}

	public void OnPressSkipTutorial()
	{
		PlayerPrefsWrapper.PlayerIsNewToTheGame = false;
		PlayerPrefsWrapper.PlayerHasSeenPackPurchaseTutorial = true;
        NotificationBarController.CheckForNotifications();
        Accessor.ScreenViewManager.Show<MainMenuScreenController>();
	}
}
