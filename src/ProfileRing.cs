/*
 * Shows a player's level, XP ring, avatar and, when nameText is present, name. The Player
 * overloads choose between the local and other-player picture loaders. The XP and Level overload
 * computes the ring fill from the level's XP range.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfileRing : MonoBehaviour 
{
	public Image ringXPImage;
	public Image pictureImage;

	public Text levelText;
	public Text nameText;

	public void UpdateDisplay(Player player, bool isPlayer)
	{
		levelText.text = player.Level.Number.ToString();
        ringXPImage.fillAmount = player.XPToNextLevelFloat;

        if (isPlayer)
        {
            // The sprite arrives through a callback, so pictureImage may be updated after this
            // method has returned.
            player.GetProfilePicture(
                (Sprite s) =>
                {
                    AvatarSetter.Set(pictureImage, s);
                }
            );
        }
        else
        {
            player.GetOtherPlayerProfilePicture(
                (Sprite s) =>
                {
                    AvatarSetter.Set(pictureImage, s);
                }
            );
        }

        // nameText is optional, and rings without one simply skip the name.
        if (nameText != null)
        {
            nameText.text = player.Name;
        }
	}

	public void UpdateDisplay(Player player)
	{
		this.UpdateDisplay(player, true);
	}

	public void UpdateDisplay(int xp, Level level)
	{
		// A null level leaves the ring and level text unchanged.
		if (level != null) 
		{
			levelText.text = level.Number.ToString();
			int xpToNextLevel = xp - (level != null ? level.XP : 0);
			int totalXPToNextLevel = level.NextLevelXP - level.XP;
			// The fill is progress within the current level. For example, xp 150 with level XP 100
			// and NextLevelXP 300 gives 50 / 200 = 0.25. A level with zero width gives 0 instead
			// of dividing by zero.
			float fillValue = totalXPToNextLevel != 0 ? (float) xpToNextLevel / (float) totalXPToNextLevel : 0;
			ringXPImage.fillAmount = fillValue;
		}
	}
}
