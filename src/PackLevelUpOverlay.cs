/*
 * Fills the pack level-up popup with the coins earned and the pack's new level, then asks a parent
 * to refresh the profile bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class PackLevelUpOverlay : OverlayBaseController
{
    [LocalizedAttribute("LevelUpOverlay/Coins")]
    public const string STR_COINS = " NUCOINS FOR LEVELLING UP!";
    [LocalizedAttribute("Reward/LevelUpPackSubtitle")]
    public const string STR_LEVEL = " IS NOW LEVEL ";

    public Text coinsText;
    public Text levelUpText;
    
    public void Display(int coins, int level, string packName)
    {
		coinsText.text = coins + " " + Localizer.Instance.Get("LevelUpOverlay/Coins", STR_COINS);
		// The pack name is joined directly to the localized subtitle, so the subtitle has to carry
		// its own surrounding spaces; a further space comes before the level number.
		levelUpText.text = packName + Localizer.Instance.Get("Reward/LevelUpPackSubtitle", STR_LEVEL) + " " + level;
		SendMessageUpwards("UpdateProfileBar");
    }
    
    private void OnDisable()
    {
        coinsText.text = string.Empty;
    }
}
