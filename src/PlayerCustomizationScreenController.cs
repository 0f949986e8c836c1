/*
 * Edits the local player's display name. The name is trimmed and checked locally for empty or
 * over-long input, and it is sent to the game service only when it differs from the current name.
 * Server errors come back through ChangingPlayerProfileError, which shows a localized message and
 * re-enables saving. The ERROR_ strings double as fallback text for Localizer lookups.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerCustomizationScreenController : ScreenBaseController {
	
	public const string ERROR_TYPE_NOT_UNIQUE_NAME = "NOT_UNIQUE";
	public const string ERROR_TYPE_INVALID_NAME = "INVALID";

	[Localized("PlayerCustomization/ErrorEmptyName")]
	public const string ERROR_EMPTY_NAME = "Come on... Please choose a name!";
	[Localized("PlayerCustomization/ErrorNotUniqueName")]
	public const string ERROR_NOT_UNIQUE_NAME = "This name is already in use. Pick another!";
	[Localized("PlayerCustomization/ErrorTooLongName")]
	public const string ERROR_TOO_LONG_NAME = "This name is too long. Pick a shorter one!";

	public InputField playerNameInputField;
	public Button saveButton;
	public LocalizedText errorText;
	public int maxNameLength;
	public Button cancelButton;

	private void OnEnable() {
		playerNameInputField.text = Accessor.Data.player.Name;
		saveButton.enabled = true;
		// Cancel is offered only once the pack purchase tutorial has been seen.
		cancelButton.gameObject.SetActive(PlayerPrefsWrapper.PlayerHasSeenPackPurchaseTutorial);
	}
	
	public void CancelButtonPressed() {
		Accessor.ScreenViewManager.Back();
	}

	public void SaveButtonPressed() {

		// Text format
		playerNameInputField.text = string.IsNullOrEmpty(playerNameInputField.text) ? string.Empty : playerNameInputField.text.Trim();

		// Verify name for empty or too long
		if (playerNameInputField.text.Equals(string.Empty))
		{
			errorText.text = Localizer.Instance.Get("PlayerCustomization/ErrorEmptyName", ERROR_EMPTY_NAME);
			errorText.enabled = true;
		}
		else if (playerNameInputField.text.Length > maxNameLength)
		{
			// Length is tested after trimming, so with maxNameLength 12 a name of 13 characters
			// after trimming fails here.
			errorText.text = Localizer.Instance.Get("PlayerCustomization/ErrorTooLongName", ERROR_TOO_LONG_NAME);
			errorText.enabled = true;
		}
		// Verify new name is has really changed
		else if (!playerNameInputField.text.Equals(Accessor.Data.player.Name))
		{
			// Update Player Profile
			errorText.enabled = false;
			// The text is preset while hidden; the error handler sets it again before showing it.
			errorText.text = Localizer.Instance.Get("PlayerCustomization/ErrorNotUniqueName", ERROR_NOT_UNIQUE_NAME);
			ChangingPlayerProfile();
		}
		else
		{
			CustomDebug.Log("Keeping the same name");
			// An unchanged name skips the service call and reports success directly.
			SendMessageUpwards("UpdatePlayerNameSuccess");
		}
	}
	
	public void ChangingPlayerProfile()
	{
		// When an error returns the saveButtonPressed is reenabled
		Accessor.GameService.SendUpdatePlayerUsername(Accessor.Data.player.Id, playerNameInputField.text);
		// Save stays disabled until ChangingPlayerProfileError turns it back on.
		saveButton.enabled = false;
		errorText.enabled = false;
	}

	public void ChangingPlayerProfileError(GameError gameError)
	{
		saveButton.enabled = true;
		// Only NOT_UNIQUE maps to its own message; every other error type, INVALID included, shows
		// the too-long text.
		string errorInfo = gameError.ErrorType.Equals(ERROR_TYPE_NOT_UNIQUE_NAME) ? "PlayerCustomization/ErrorNotUniqueName" : "PlayerCustomization/ErrorTooLongName";
		string errorText = gameError.ErrorType.Equals(ERROR_TYPE_NOT_UNIQUE_NAME) ? ERROR_NOT_UNIQUE_NAME : ERROR_TOO_LONG_NAME;

		SegmentAnalytics.SendUsernameChangeError(playerNameInputField.text, errorInfo);

		// The local errorText string shadows the field, hence this.errorText.
		this.errorText.text = Localizer.Instance.Get(errorInfo, errorText);
		this.errorText.enabled = true;
	}
}
