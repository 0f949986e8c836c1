/*
 * Shows the unlocked-pack overlay: it resets the image to the default, starts loading the pack
 * picture, sets the name and fires the UnlockPack trigger.
 */
using UnityEngine;
using UnityEngine.UI;

public class PackOverlayUnlockedController : MonoBehaviour
{
    public Image packImage;
    public Sprite defaultImage;
    public Text nameText;

    public void Apply(Pack pack)
	{
        packImage.sprite = defaultImage;
        nameText.text = pack.Name;
		TextureCache.GetAndApplyPackSpriteToImage(pack.Image, packImage);
		SendMessageUpwards("FireTrigger", "UnlockPack");
	}
}
