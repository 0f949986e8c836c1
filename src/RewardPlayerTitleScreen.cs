/*
 * Shows the player title held in the static chosenPlayerTitle, which must be set before the screen
 * is enabled and is cleared when it is disabled. The continue button appears after
 * continueButtonDelay seconds. Pressing it reveals the message bubble and lower buttons, and
 * Thanks plays their exit triggers and moves on to the summary screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardPlayerTitleScreen : ScreenBaseController {

	public float boltSoundDelay;

	public Animator lowerButtonsAnimator;
	public Animator messageBubble;
	public GameObject continueButton;
	public float continueButtonDelay = 1.5f;

	public Image image;
	public static Achievement chosenPlayerTitle;

	public Text title;
	public Text description;

	private void OnEnable() {
		image.gameObject.SetActive(true);
		title.text = chosenPlayerTitle.title;
		description.text = chosenPlayerTitle.description;
		// The sprite is assigned whenever the cache callback fires.
		TextureCache.GetAsSprite(chosenPlayerTitle.images.big, true, delegate (Sprite s) {
			image.sprite = s;
		});
		PlaySound("VSScreen/" + boltSoundDelay.ToString());

		Wait.Run(continueButtonDelay, delegate {
			continueButton.SetActive(true);
		});
	}

	private void OnDisable() {
		chosenPlayerTitle = null;
		// The buttons and bubble stay hidden on the next showing until Continue is pressed.
		image.gameObject.SetActive(false);
		lowerButtonsAnimator.gameObject.SetActive(false);
		messageBubble.gameObject.SetActive(false);
	}

	public void OnClickThanks() {
		lowerButtonsAnimator.SetTrigger("ButtonsOut");
		messageBubble.SetTrigger("BubleOut");
		Accessor.ScreenViewManager.Show<SummaryScreenController>();
	}

	public void OnClickContinue() {
		image.gameObject.GetComponent<Animator>().SetTrigger("BubleOut");
		messageBubble.gameObject.SetActive(true);
		lowerButtonsAnimator.gameObject.SetActive(true);
		continueButton.SetActive(false);
	}

}
