/*
 * Shows reward amounts prefixed with "+". A value of -1 for XP or pack XP means that field is left
 * untouched.
 */
using UnityEngine;
using UnityEngine.UI;

public class XPCoinPair : MonoBehaviour {

    public Text txtCoins;
    public Text txtXP;
    public Text txtPackXP;

    public void Display(int coins, int xp)
    {
        // Passing -1 means txtPackXP is never touched by this overload.
        Display(coins, xp, -1);
    }

    public void Display(int coins, int xp, int packXP)
    {
        txtCoins.text = "+" + coins;
        // Coins are always written. A skipped field keeps whatever text it had before.
        if (xp != -1)
        {
            txtXP.text = "+" + xp;
        }
        if (packXP != -1)
        {
            txtPackXP.text = "+" + packXP;
        }
    }
}
