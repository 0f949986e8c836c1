/*
 * Shows a localized difficulty label for a fixed time. SetDifficulty chooses the text and sets the
 * hide time, and Update deactivates the object once Time.time reaches it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the next question's difficulty (1 easy, 2 medium, otherwise hard) and hides itself after
/// visibleSecs.
/// </summary>
public class DifficultyPopUpController : MonoBehaviour
{
	[Localized("Difficulty/Easy")]
	public const string STR_EASY = "EASY";
	[Localized("Difficulty/Medium")]
	public const string STR_MEDIUM = "MEDIUM";
	[Localized("Difficulty/Hard")]
	public const string STR_HARD = "HARD";

	public Text difficultyText;
	public float visibleSecs = 2f;

	private float hideAt;

	public void SetDifficulty(int difficulty)
	{
		switch (difficulty)
		{
			case 1: difficultyText.text = Localizer.Instance.Get("Difficulty/Easy", STR_EASY); break;
			case 2: difficultyText.text = Localizer.Instance.Get("Difficulty/Medium", STR_MEDIUM); break;
			// Any value other than 1 or 2, including 0 or a negative number, shows the hard label.
			default: difficultyText.text = Localizer.Instance.Get("Difficulty/Hard", STR_HARD); break;
		}
		hideAt = Time.time + visibleSecs;
	}

	void Update()
	{
		// hideAt starts at 0, so an object enabled before any SetDifficulty call hides on its
		// first Update.
		if (Time.time >= hideAt) gameObject.SetActive(false);
	}
}
