/*
 * Fills the player level-up popup with the coins earned and the new level, then asks a parent to
 * refresh the profile bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUpOverlay : OverlayBaseController
{
    [LocalizedAttribute("LevelUpOverlay/Coins")]
    public const string STR_COINS = "NUCOINS FOR LEVELLING UP!";
    [LocalizedAttribute("LevelUpOverlay/Level")]
    public const string STR_LEVEL = "YOU ARE NOW LEVEL";

    public Text coinsText;
    public Text levelUpText;
    
    public void Display(int coins, int level)
    {
		// For example, Display(50, 7) gives "50 NUCOINS FOR LEVELLING UP!" and "YOU ARE NOW LEVEL
		// 7".
		coinsText.text = coins + " " + Localizer.Instance.Get("LevelUpOverlay/Coins", STR_COINS);
		levelUpText.text = Localizer.Instance.Get("LevelUpOverlay/Level", STR_LEVEL) + " " + level;
		SendMessageUpwards("UpdateProfileBar");
    }
    
    private void OnDisable()
    {
        // Only the coins text is cleared; the level text keeps its last value.
        coinsText.text = string.Empty;
    }
}
