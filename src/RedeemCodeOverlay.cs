/*
 * Validates a promo code typed by the player and sends it to the game service. CodeRedeemed
 * handles the result: on success it updates currency and rewards and moves on; on failure it shows
 * an error. Both outcomes are reported to analytics. The error line is hidden on enable and on any
 * new input.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class RedeemCodeOverlay : OverlayBaseController
{
    [LocalizedAttribute("RedeemCode/InvalidInput")]
    private const string INVALID_INPUT = "CODE MUST BE IN FORM XXXX-XXXX-XXXX";
    [LocalizedAttribute("RedeemCode/Error")]
    private const string INVALID_CODE = "CODE INVALID OR ALREADY USED";
    
    public InputField codeInputField;
    public LocalizedText errorMessage;
    
    /// <summary>
    /// Accepts exactly three groups of four ASCII letters or digits joined by hyphens, in either
    /// case.
    /// </summary>
    private Regex inputValidator = new Regex("^[0-9A-Za-z]{4}-[0-9A-Za-z]{4}-[0-9A-Za-z]{4}$");

    private void OnEnable()
    {
        CustomDebug.Log("Redeem code overlay enabled");
        // Each showing starts with an empty field and no error.
        codeInputField.text = string.Empty;
        SetError(null);
    }

    private void OnDisable()
    {
        CustomDebug.Log("Redeem code overlay disabled");
    }

    public void RedeemCode()
    {
        // A 12-character entry typed without hyphens is normalized, e.g. "ABCD1234EFGH" becomes
        // "ABCD-1234-EFGH"; any other length is checked exactly as typed.
        string inputText = codeInputField.text.Length == 12 ? 
                            String.Join ("-", new string[] {codeInputField.text.Substring(0, 4), codeInputField.text.Substring(4, 4), codeInputField.text.Substring(8, 4)}) :
                            codeInputField.text;

        CustomDebug.Log("Validating code " + inputText);
        // A valid code only sends the request; the error text is set later in CodeRedeemed if the
        // server rejects it.
        if (inputValidator.Match(inputText).Success)
        {
            Accessor.GameService.SendRedeemPromoCode(Accessor.Data.player.Id, inputText);
            return;
        }

        SetError(Localizer.Instance.Get("RedeemCode/InvalidInput", INVALID_INPUT));
    }

    public void OngoingInput()
    {
        // Clear error message on ongoing input for now
        if (errorMessage.enabled)
        {
            errorMessage.enabled = false;
        }
    }
    
    /// <summary>
    /// Passing null hides the error line; any other value is shown as the message.
    /// </summary>
    public void SetError(string msg)
    {
        if (msg == null)
        {
            errorMessage.enabled = false;
            return;
        }

        CustomDebug.Log("Setting error message: " + msg);
        errorMessage.text = msg;
        errorMessage.enabled = true;
    }
    
    /// <summary>
    /// result is read in both branches, so it must be non-null even on failure.
    /// </summary>
    public void CodeRedeemed(bool success, PromoCodeRedeemedResult result)
    {
        if (success)
        {
            Accessor.Data.player.Currency = result.Player.Currency;
            SendMessageUpwards("UpdateProfileBar");
            
            // Set current rewards to the one from redeeming
            Accessor.Data.currentRewards = result.Rewards["PROMO"];
            
            // Clear error message
            SetError(null);
            
            // Tell parent to close or go to reward overlay
            gameObject.SendMessageUpwards("ShowNextRewardOverlayOrClose");

            // name is this GameObject's name.
            SegmentAnalytics.SendPromoCodeRedeemed(result.Id, result.CampaignName, name);
        }
        else
        {
            SetError(Localizer.Instance.Get("RedeemCode/Error", INVALID_CODE));
            SegmentAnalytics.SendPromoCodeRedeemError(result.Id, result.CampaignName, name, result.ErrorMessage);
        }
    }
}
