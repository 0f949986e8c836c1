/*
 * On every enable, shows a localized error text with ERROR_MESSAGE passed as its default. It also
 * shows the player's ID and auth token. Each value is wrapped in single quotes, so an empty value
 * still shows as ''.
 */
using UnityEngine;
using UnityEngine.UI;

public class AuthenticationFailedOverlay : OverlayBaseController
{
    /// <summary>
    /// This key must match the one passed to Localizer.Instance.Get in OnEnable.
    /// </summary>
    [Localized("AuthenticationFailed/ErrorMessage")]
    public const string ERROR_MESSAGE =
        "It seems like your authentication token is broken. " +
        "Please take a screenshot of this screen and send it to help@studio.example. " +
        "We'll fix the problem for you.";

    public LocalizedText descriptionText;

    public Text playerIdText;
    public Text playerAuthTokenText;

    private void OnEnable()
    {
        descriptionText.text = Localizer.Instance.Get("AuthenticationFailed/ErrorMessage", ERROR_MESSAGE);
        playerIdText.text = "ID: '" + Accessor.Data.player.Id + "'";
        playerAuthTokenText.text = "Token: '" + Accessor.Data.player.AuthToken + "'";
    }
}
