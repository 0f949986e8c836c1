/*
 * Runs the pack-purchase tutorial. The first enable shows the player's coins before and after the
 * tutorial gift, records that the first-match tutorial is complete and plays a sound.
 * DisplaySecondPart then swaps the purchase screen for the follow-up view and marks the purchase
 * tutorial as seen. HideWallet can receive the message that PurchaseFirstPackController sends
 * upward.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchasePackTutorialController : ScreenBaseController
{
	static System.Action onSecondPartComplete;
	static System.Action onSecondPartVAEnd;

	public float boltSoundDelay;
	public GameObject purchasePackScreen;
	public GameObject afterQuestion;
	public GameObject btn;
	public GameObject wallet; // soft currency display
	public Text coinsBeforeGiftText, coinsAfterGiftText;

	// size of the free coin gift from the tutorial
	public int giftSize = 20500;

	float tutorialFlagDelay = 0.25f;

	public static bool purchaseTutorialFirstPartComplete = false;

	void OnEnable()
	{
		if (purchaseTutorialFirstPartComplete) {
			return;
		}

		int playerCoins = Accessor.Data.player.Currency.Soft;
		coinsAfterGiftText.text = playerCoins.ToString();
		// The before-gift value is clamped at zero: 30000 coins gives 9500, while 15000 gives 0
		// instead of -5500.
		int playerCoinsBeforeGift = Mathf.Max(0, playerCoins - giftSize);
		coinsBeforeGiftText.text = playerCoinsBeforeGift.ToString();

		SegmentAnalytics.CompleteTutorial("first_match");

		PlaySoundBolt();

		// The static flag is set only in this delayed callback. Once it is set, every later enable
		// returns at the top.
		Wait.Run(tutorialFlagDelay, () => {
			purchaseTutorialFirstPartComplete = true;
		});
	}

	public void DisplaySecondPart()
	{
		PlaySoundBolt();

		PlayerPrefsWrapper.PlayerHasSeenPackPurchaseTutorial = true;

		SegmentAnalytics.CompleteTutorial("purchase");

		purchasePackScreen.SetActive(false);
		afterQuestion.SetActive(true);
		btn.SetActive(true);

		Wait.Run(tutorialFlagDelay, () => {
			ProfileBarController.Hide();
		});
	}

	public void GetGems()
	{
		PlaySound("GetGems");
		Accessor.Data.tutorialSecondPartMoneyGiven = true;
	}

	public void HideWallet()
	{
		wallet.SetActive(false);
	}

	void PlaySoundBolt()
	{
		PlaySound("VSScreen/" + boltSoundDelay.ToString());
	}
}
