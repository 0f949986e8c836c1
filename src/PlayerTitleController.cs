/*
 * Shows a player's title achievement with its picture and name, and on click opens the achievement
 * overlay unless another player's profile is being viewed. Apply must run first, since Click reads
 * the Accessor it stores.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerTitleController : MonoBehaviour
{
	public Image titleImage;
	public Text titleText;

	[HideInInspector]
	public Achievement playerTitle;

	private Accessor Accessor;

	public void Apply(Accessor Accessor, Achievement playerTitle)
	{
		this.playerTitle = playerTitle;
		this.Accessor = Accessor;

		var imageUrl = playerTitle.images.big;
		// The title text is set right away, while the picture is filled in when the sprite
		// arrives.
		TextureCache.GetAsSprite(imageUrl, true, delegate (Sprite s) {
			titleImage.sprite = s;
		});
		titleText.text = playerTitle.title;
	}

	public void Click()
	{
		// Titles on another player's profile do not open the overlay.
		if (Accessor.Data.fetchOtherPlayer)
		{
			return;
		}
		Accessor.OverlayViewManager.GetController<AchievementOverlay>().Display(this);
		Accessor.OverlayViewManager.Show<AchievementOverlay>();
	}
}
