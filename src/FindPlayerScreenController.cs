/*
 * Search form for finding a player by name. Input is uppercased as it is typed. Empty input shows
 * a message, and the player's own name opens their own profile. Any other name shows the
 * connecting overlay and asks the game service to fetch that player. OnNotFoundError hides the
 * overlay and shows a localized message with the name inserted. Disabling the screen clears both
 * the input and the error.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class FindPlayerScreenController : ScreenBaseController {

	public InputField inputField;
	public Text errorText;

	private static Dictionary<string, string> findPlayerString;
	/// <summary>
	/// Built on first access and kept statically, so later language changes do not update these
	/// strings.
	/// </summary>
	public static Dictionary<string, string> FindPlayerString {
		get {
			if(findPlayerString == null)
				findPlayerString = new Dictionary<string, string>() {
				{"errorName", Localizer.Instance.Get("FindPlayerOverlay/NotFound", "We know no one named <b><NAME></b>. Are you sure you typed the name in correctly?")},
				{"errorEmpty", Localizer.Instance.Get("FindPlayerOverlay/Empty", "Please enter a name")}
			};
			
			return findPlayerString;
		}
	}
	
	// UI Triggers

	public void OnInput() {
		inputField.text = inputField.text.ToUpper();
	}

	public void ClickFind() {
		// An earlier error is cleared before each new search.
		HideError();
		
		string input = inputField.text;

		if(input == string.Empty) {
			OnEmptyError();
			return;
		}

		// Protection against finding own profile
		if(input == Accessor.Data.player.Name) {
			SendMessageUpwards("OpenThisPlayerProfile");
			return;
		}

		SendMessageUpwards("ShowConnectingOverlay");
		
		Accessor.GameService.FetchPlayerByName(input);
	}

	public void ClickCancel() {
		Accessor.ScreenViewManager.Back();
	}
	
	// Methods
	
	public void OnNotFoundError(string name) {
		SendMessageUpwards("HideConnectingOverlay");
		// The <NAME> token is replaced with the uppercased name, e.g. "bob" becomes BOB inside the
		// bold tags.
		string res = FindPlayerString["errorName"].Replace("<NAME>", name.ToUpper());
		OnError(res);
	}
	
	public void OnEmptyError() {
		OnError(FindPlayerString["errorEmpty"]);
	}
	
	private void OnError(string error) {
		// The text object is activated and then given the message; HideError and OnDisable
		// deactivate it.
		errorText.gameObject.SetActive(true);
		errorText.text = error;
	}
	
	private void HideError() {
		errorText.gameObject.SetActive(false);
	}

	// This function is called when 'cancel' is pressed or the view is somehow closed

	private void OnDisable() {
		inputField.text = string.Empty;
		errorText.gameObject.SetActive(false);
	}
}
