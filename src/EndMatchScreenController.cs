/*
 * When the screen is shown, it stops the combat and explore music and plays the win, loss or draw
 * sound, pop-up trigger and background animation for Accessor.Data.result. The close buttons stay
 * hidden for one second. For direct matches it restores the opponent and pack from the result, and
 * if the result belongs to the current match it sends RefreshDuels upward. HidePopup plays the
 * matching out-trigger, and ShareResult hands off to the share overlay.
 */
using UnityEngine;

public class EndMatchScreenController : ScreenBaseController {

	public GameObject[] closeButtons;
	public Animator popUpAnimator;
	public BackgroundMatchController BackgroundMatchCtrl;
	public float victorySoundDelay;
	public float drawSoundDelay;
	public float defeatSoundDelay;
	public GameObject shareButton;
	
	private void OnEnable() {

		// Sharing is offered only when the player has a Facebook profile.
		shareButton.SetActive(Accessor.Data.player.facebookProfile != null);

		PlaySound("Music/Combat/Stop");
		PlaySound("Music/Explore/Stop");

		ReactToMatchResult();

		if(Accessor.Data.directMatchLogic) {
			RestoreObjectsForDirectMatches();

			// The refresh is sent only when a current match exists and its Id equals the result's
			// MatchId.
			if(Accessor.Data.match != null && Accessor.Data.match.Id == Accessor.Data.result.MatchId) {
				SendMessageUpwards("RefreshDuels", false);
			}	
		}

		foreach(var button in closeButtons) {
			button.SetActive(false);
		}

		// Close buttons return after 1 s, so the popup cannot be dismissed before then.
		Wait.Run(1f, delegate {
			foreach(var button in closeButtons) {
				button.SetActive(true);
			}
		});
	}

	public void HidePopup() {
		string animation;

		// Any result other than Win or Loss uses DrawOut, matching the default branch in
		// ReactToMatchResult.
		if(Accessor.Data.result.Result == MatchResult.Win)
			animation = "VictoryOut";
		else if(Accessor.Data.result.Result == MatchResult.Loss)
			animation = "DefeatOut";
		else animation = "DrawOut";

		popUpAnimator.SetTrigger(animation);
	}

	public void ShareResult() {
		shareButton.SetActive(false);
		ShareMaster.shareType = ShareMaster.ShareTypes.Win;
		gameObject.SendMessageUpwards("PrepareShare");
		Accessor.OverlayViewManager.Show<ShareImageBuilderOverlay>();
	}

	private void ReactToMatchResult() {
		switch(Accessor.Data.result.Result) {
			case MatchResult.Win:
			{
				// The delay is appended as text to the end of the event path; e.g. a delay of 1.5
				// ends it with "/1.5".
				PlaySound("Music/EndGame/Victory//EndGame/Victory/" + victorySoundDelay);
				
				popUpAnimator.SetTrigger("VictoryIn");
				
				BackgroundMatchCtrl.Animate(BackgroundMatchController.AnimationType.Positive);
			}
			break;
			case MatchResult.Loss:
			{
				PlaySound("Music/EndGame/Defeat//EndGame/Defeat/" + defeatSoundDelay);
				
				popUpAnimator.SetTrigger("DefeatIn");
				
				BackgroundMatchCtrl.Animate(BackgroundMatchController.AnimationType.Negative);
			}
			break;
			case MatchResult.Draw:
			// Unknown results are treated as a draw.
			default:
			{	
				PlaySound("Music/EndGame/Draw//EndGame/Draw/" + drawSoundDelay);
				
				popUpAnimator.SetTrigger("DrawIn");	

				BackgroundMatchCtrl.Animate(BackgroundMatchController.AnimationType.Reset);
			} break;
		}			
	}

	private void RestoreObjectsForDirectMatches() {
		// Takes the first opponent, so Opponents must not be empty.
		Accessor.Data.opponent = Accessor.Data.result.Opponents[0].Player;
		Accessor.Data.selectedPack = Accessor.Data.packs.List.GetByID(Accessor.Data.result.PackId);
	}
}
