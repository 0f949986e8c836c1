/*
 * Shows one achievement in the player's list: Apply writes title, requirement text and image, the
 * Locked property switches between the locked and unlocked images, and a click on an unlocked item
 * opens the achievement overlay with this item. Requirement text comes from a lazily built table
 * keyed by the achievement's attributeName.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerAchievementItem : MonoBehaviour
{
	[HideInInspector]
	public string id;

	public string description;

	[HideInInspector]
	public Accessor Accessor;

	public Image lockedImage;
	public Image unlockedImage;
	public Text title;
	public Text requirement;

	private string imageUrl;

	private bool locked;

	private Dictionary<string, string> localization;

	public bool  Locked  {
		get { return  locked;  } 
		// Exactly one of the two images is active at a time.
		set { 
			locked = value;
			lockedImage.gameObject.SetActive(locked);
			unlockedImage.gameObject.SetActive(!locked);
		}
	}

	/// <summary>
	/// Appended to an attribute name to find its singular text; only followees has such an entry.
	/// </summary>
	private string singularPostfix = "-singular";
	public Dictionary<string, string> Localization {
		get {
			// Built once on first access with the Localizer strings current at that time.
			if (localization == null) {
				localization = new Dictionary<string, string>() {
					{ "level", Localizer.Instance.Get("Achievements/Level", "Get level <NUM>") },
					{ "followees", Localizer.Instance.Get("Achievements/Followees", "Follow <NUM> people") },
					{ "followees" + singularPostfix, Localizer.Instance.Get("Achievements/FolloweesSingular", "Follow <NUM> person") },
					{ "longest-correct-answers", Localizer.Instance.Get("Achievements/LongestCorrectAnswers", "<NUM> correct answers in a row") },
					{ "matches", Localizer.Instance.Get("Achievements/Matches", "Play <NUM> matches") },
					{ "longest-wins", Localizer.Instance.Get("Achievements/LongestWins", "Win <NUM> games in a row") },
					{ "play-minutes-in-row", Localizer.Instance.Get("Achievements/PlayMinutesInRow", "Play at least <NUM> minutes in a row") },
					{ "days-played", Localizer.Instance.Get("Achievements/DaysPlayed", "Play for <NUM> days") },
					{ "draw", Localizer.Instance.Get("Achievements/Draw", "Draw <NUM> matches") },
					{ "loss", Localizer.Instance.Get("Achievements/Loss", "Lose <NUM> matches") },
					{ "facebook-connected", Localizer.Instance.Get("Achievements/ShowYourFace", "Connect to Facebook") },
					{ "correct-answers", Localizer.Instance.Get("Achievements/Lamb", "Play a perfect match") },
					{ "secret", Localizer.Instance.Get("Achievements/Secret", "Hidden") },
				};
			}
			return localization;
		}
	}

	public void Apply(Achievement achievement)
	{
		imageUrl = achievement.images.big;
		title.text = achievement.title;
		FillRequirement(achievement);
		id = achievement.id;
		description = achievement.description;
		// Only the unlocked image receives the downloaded sprite; the locked image keeps its own.
		TextureCache.GetAsSprite(imageUrl, true, delegate (Sprite s) {
			unlockedImage.sprite = s;
		});
	}

	private void FillRequirement(Achievement achievement) {
		string tmpString;
		string attributeName = achievement.attributeName;
		if (Localization.TryGetValue(attributeName, out tmpString)) {
			// Level 1 with a singular entry uses it, so followees gives "Follow 1 person", while
			// level 5 gives "Follow 5 people".
			if (Localization.ContainsKey(attributeName + singularPostfix) && achievement.attributeLevel == 1) {
				tmpString = Localization[attributeName + singularPostfix];
			}
			requirement.text = tmpString.Replace("<NUM>", achievement.attributeLevel.ToString());
		} else {
			// Attribute names missing from the table show the secret text.
			requirement.text = Localization["secret"];
		}
	}

	public void OnClick()
	{
		// Locked achievements ignore clicks.
		if (Locked)
		{
			return;
		}
		// The overlay is given this item before it is shown.
		Accessor.OverlayViewManager.GetController<AchievementOverlay>().Display(this);
		Accessor.OverlayViewManager.Show<AchievementOverlay>();
	}
}
