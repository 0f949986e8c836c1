/*
 * Shows the selected pack in one of two detail panels, unlocked or locked, and passes challenge,
 * leaderboard and share actions up the hierarchy by message, each reading the pack and player from
 * Accessor.Data.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class PackInfoScreenController : ScreenBaseController {

	public enum Type {
		DetailUnlocked,
		DetailLocked
	}

	public PackScreenDetailsController detailUnlockedUI;
	public PackScreenDetailsController detailLockedUI;

	public GameObject shareButton;
	
	public void Show(Type packScreenType, bool isTutorialPack = false) {
		switch (packScreenType) {
		case Type.DetailUnlocked:
			// The unlocked panel always gets false for the tutorial flag; only the locked panel
			// uses isTutorialPack.
			detailUnlockedUI.Apply(Accessor.Data.selectedPack, Accessor.Data.player, false);
			detailUnlockedUI.gameObject.SetActive(true);
			
			detailLockedUI.gameObject.SetActive(false);
			
			// Sharing needs a linked Facebook profile; the locked case leaves this button as it
			// was.
			shareButton.SetActive(Accessor.Data.player.facebookProfile != null);
			break;
		case Type.DetailLocked:
			detailLockedUI.Apply (Accessor.Data.selectedPack, Accessor.Data.player, isTutorialPack);
			
			detailUnlockedUI.gameObject.SetActive(false);
			detailLockedUI.gameObject.SetActive(true);
			break;
		}
	}
	
	public void ChallengeRandomOpponent() {
		Accessor.Data.randomPackChosen = false;
		SendMessageUpwards ("SendChallenge");
	}

	public void ShowGameCenterLeaderboardUI() {
		GameCenterWrapper.ShowLeaderboardUI (Accessor.Data.selectedPack.LeaderboardId, TimeScope.AllTime);
	}

	public void OnClickShowLeaderBoard() {
		gameObject.SendMessageUpwards("InitFetchLeaderboards", Accessor.Data.selectedPack.Id);
	}

	public void SharePack()
	{
		// The static share type is set before PrepareShare is sent and before the overlay opens.
		ShareMaster.shareType = ShareMaster.ShareTypes.Pack;
		gameObject.SendMessageUpwards("PrepareShare");
		Accessor.OverlayViewManager.Show<ShareImageBuilderOverlay>();
	}
}
