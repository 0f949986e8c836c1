/*
 * Displays how many gems a redeemed code granted. NumGems must be set before the overlay is
 * enabled, and the text is cleared again on disable.
 */
using UnityEngine;
using UnityEngine.UI;

public class GemsUnlockedOverlay : OverlayBaseController
{
    public int NumGems;
    public Text NumGemsText;

    private void OnEnable()
    {
        CustomDebug.Log("Code redeemed overlay enabled; player earned " + NumGems + " NUGEMS");
        NumGemsText.text = NumGems + " NUGEMS";
    }

    private void OnDisable()
    {
        CustomDebug.Log("Code redeemed overlay disabled");
        NumGemsText.text = string.Empty;
    }
}
