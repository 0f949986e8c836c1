/*
 * Fills the pack details screen from a Pack and the Player, choosing which purchase buttons to
 * show, and turns button presses into an unlock request. Unlock records the chosen currency in
 * PaymentWrapper, shows the connecting overlay and asks the state machine to move to
 * UnlockingPack.
 */
using UnityEngine;
using UnityEngine.UI;

public class PackScreenDetailsController : MonoBehaviour
{
	public PackDisplayController packDisplay;
    public Text nameText;
    public Text fullDescriptionText;
    public Text hardCurrencyText;
    public Button enoughSoftCurrencyButton;
	public Button notEnoughSoftCurrencyButton;
	public Button hardCurrencyButton;
	public Text enoughsoftCurrencyText;
	public Text notEnoughsoftCurrencyText;
	public GameObject redeemButton;
    public GameObject leaderboardsButton;

	public GameManager gameManager;

	private Pack pack;
	private bool showRedeemButton;
	private string submitQuestionUrl = "http://www.quizshow.example/?page_id=216";
	public void Apply(Pack pack, Player player, bool isTutorialPack = false)
	{
		CustomDebug.Log("Pack: " + pack.Name);
		this.pack = pack;
		packDisplay.Pack = pack;
		nameText.text = pack.Name;
		fullDescriptionText.text = pack.MergedDescription;
		// Price and purchase controls are updated only for packs not owned; for owned packs they
		// keep their previous state.
		if (!pack.IsOwned)
		{
			enoughsoftCurrencyText.text = pack.SoftCurrencyPrice.ToString();
			notEnoughsoftCurrencyText.text = pack.SoftCurrencyPrice.ToString();
			hardCurrencyText.text = pack.HardCurrencyPrice.ToString();
			// A price of 500 with 300 soft currency shows the not-enough button; an equal balance
			// counts as enough.
			bool notEnoughSoftCurrency = pack.SoftCurrencyPrice > player.Currency.Soft;
			enoughSoftCurrencyButton.gameObject.SetActive(!notEnoughSoftCurrency);
			notEnoughSoftCurrencyButton.gameObject.SetActive(notEnoughSoftCurrency);
			showRedeemButton = true;
			// Tutorial packs hide redeem, disable hard-currency purchase and hide the wallet.
			redeemButton.SetActive(showRedeemButton && !isTutorialPack);
			hardCurrencyButton.interactable = !isTutorialPack;
			if (isTutorialPack)
			{
				ProfileBarController.HideWallet();
			}
		}

        leaderboardsButton.SetActive(!isTutorialPack);
	}

	public void UnlockForSoftCurrencyPressed()
	{
		Unlock(PaymentWrapper.CurrencyType.SOFT);
	}

	public void UnlockForHardCurrencyPressed()
	{
		Unlock(PaymentWrapper.CurrencyType.HARD);
	}

	public void OnClickSubmitQuestion()
	{
		Application.OpenURL(submitQuestionUrl);
	}

	private void Unlock(PaymentWrapper.CurrencyType currencyType)
	{
		CustomDebug.LogWarning("TryToBuy -> " + currencyType);
		gameManager.ShowConnectingOverlay();
		// The currency is stored before the state transition is requested.
		PaymentWrapper.SelectedCurrencyType = currencyType;
		SendMessageUpwards("StateMachineTransition", GameState.UnlockingPack);
	}
}
