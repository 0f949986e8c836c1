/*
 * While enabled, shows Coins followed by the localized soft-currency suffix, and clears the text
 * on disable. Coins must be assigned before the object is activated, because the text is built
 * only in OnEnable.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinsUnlockedOverlay : OverlayBaseController
{
    [Localized("Currency/Soft")]
    public const string STR_COINS = " NuCoins";

    public int Coins;
    public Text CoinsText;

    private void OnEnable()
    {
        CustomDebug.Log("Code redeemed overlay enabled; player earned " + this.Coins + STR_COINS);
		// STR_COINS starts with a space, so Coins = 50 gives "50" plus that suffix.
		this.CoinsText.text = this.Coins + Localizer.Instance.Get("Currency/Soft", STR_COINS);
    }

    private void OnDisable()
    {
        CustomDebug.Log("Code redeemed overlay disabled");
        this.CoinsText.text = string.Empty;
    }
}
