/*
 * Builds and handles one button in the server-settings language list: Init labels it and registers
 * it with the screen, and OnClick records its language as the chosen one.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageButton : MonoBehaviour
{
	public Button languageButton;
	public Text languageText1;
	public Text languageText2;

	[HideInInspector]
	public string languageCode;

	[HideInInspector]
	public ServerSettingsScreenController serverSettingsScreen;

	private AppLanguage appLanguage;
	public string testLanguageMarker = " [TEST]";

	public void Init(ServerSettingsScreenController serverSettingsScreen, AppLanguage appLanguage)
	{
		this.serverSettingsScreen = serverSettingsScreen;
		this.appLanguage = appLanguage;

		this.languageCode = appLanguage.isoCode;
		// Test languages get the marker appended, so "English" becomes "English [TEST]"; both text
		// fields receive the same label.
		string decoratedLanguageName = appLanguage.languageName;
		if (appLanguage.isTest)
		{
			decoratedLanguageName += testLanguageMarker;
		}
		this.languageText1.text = decoratedLanguageName;
		this.languageText2.text = decoratedLanguageName;

		// Passing false keeps the button's local layout values under the container, and the button
		// is then added to the screen's langButtons list.
		transform.SetParent(serverSettingsScreen.langButtonsContainer, false);
		serverSettingsScreen.langButtons.Add(this.languageButton);
	}

	public void OnClick()
	{
		// The screen call runs first and this button is disabled afterwards, so the chosen button
		// always ends up non-interactable.
		serverSettingsScreen.SetLanguageButtonsActive();
		this.languageButton.interactable = false;
		ServerSettingsScreenController.chosenLanguage = appLanguage;
	}
}
