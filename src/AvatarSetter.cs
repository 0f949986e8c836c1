using UnityEngine;
using UnityEngine.UI;

public static class AvatarSetter
{
	/// <summary>
	/// Shows the sprite in the image; null clears and hides it.
	/// </summary>
	public static void Set(Image image, Sprite sprite)
	{
		if (image == null) return;
		image.sprite = sprite;
		image.enabled = sprite != null;
	}
}
