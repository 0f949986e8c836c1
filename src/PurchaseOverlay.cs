/*
 * Shows the result of a purchase: either the number of gems bought or a cancelled panel.
 */
using UnityEngine;

public class PurchaseOverlay : OverlayBaseController
{
    [LocalizedAttribute("PurchasePopUp/NuGems")]
    private const string NUGEMS = "NUGEMS";

    public UnityEngine.UI.Text textGems;
    public GameObject successfulUI, cancelledUI;

    private string cachedNugems;

    /// <summary>
    /// amount is used only on success and defaults to 0.
    /// </summary>
    public void Show(bool success, int amount = 0)
    {
        if (success)
        {
            // The label is localized on the first successful purchase and cached on this instance.
            if (cachedNugems == null)
            {
                cachedNugems = Localizer.Instance.Get("PurchasePopUp/NuGems", NUGEMS);
            }

            // For example, an amount of 100 shows "100 NUGEMS" when the fallback label is used.
            textGems.text = amount + " " + cachedNugems;

            successfulUI.SetActive(true);
            cancelledUI.SetActive(false);
        }
        else
        {
            successfulUI.SetActive(false);
            cancelledUI.SetActive(true);
        }
    }
}
