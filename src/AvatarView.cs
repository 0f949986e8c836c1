/*
 * Fills a profile panel with a player's XP ring, an "earned / total" XP label and a background
 * sprite from the first pack that passes the unlocked and XP filters. Start fills the optional
 * message label once, and the two UpdateDisplay overloads differ only in source: the local player
 * with its own packs, or a given player with the other players' pack list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class AvatarView : MonoBehaviour
{
	public ProfileRing profileRing;
	public Text playerXP;
	public Image imageProfileBg;
	public Text connectFacebookMessage;

	void Start()
	{
		string facebookButtonText = "Google Play";

		if(connectFacebookMessage != null)
		{
			// Any {0} in the label's existing text becomes the platform name, and a label without
			// a placeholder keeps its text.
			connectFacebookMessage.text = string.Format(connectFacebookMessage.text, facebookButtonText);
		}
	}

	public void UpdateDisplay(Accessor accessor)
	{
		profileRing.UpdateDisplay(accessor.Data.player);
		playerXP.text = accessor.Data.player.XPToNextLevelEarned + " / " + accessor.Data.player.XPToNextLevelTotal;

		var packList = accessor.Data.packs.List.FilteredByUnlocked().FilteredByXP();
		// At least one pack must pass both filters, because the first entry is read without a
		// check.
		TextureCache.GetAndApplyPackSpriteToImage(packList[0].Image, imageProfileBg);
	}

	public void UpdateDisplay(Player player, Accessor accessor)
	{
		profileRing.UpdateDisplay(player, false);
		playerXP.text = player.XPToNextLevelEarned + " / " + player.XPToNextLevelTotal;

		var packList = accessor.Data.otherPlayersPacks.List.FilteredByUnlocked().FilteredByXP();
		TextureCache.GetAndApplyPackSpriteToImage(packList[0].Image, imageProfileBg);
	}
}
