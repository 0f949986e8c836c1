/*
 * Adds a days counter to the reward pair, choosing the singular or plural localized label from the
 * count.
 */
using UnityEngine;
using UnityEngine.UI;

public class XPCoinPairDaily : XPCoinPair
{
    [Localized("XPCoinPairDaily/DayOnTour")]
    public const string STR_DAY_ON_TOUR = "DAY ON TOUR";

    [Localized("XPCoinPairDaily/DaysOnTour")]
    public const string STR_DAYS_ON_TOUR = "DAYS ON TOUR";

    public Text txtDays;

    public void DisplayDays(int days)
    {
        // Only exactly 1 takes the singular key, so 0 gives "0" plus the plural "DAYS ON TOUR"
        // default. The key and its default are switched together.
        string key = days == 1 ? "XPCoinPairDaily/DayOnTour" : "XPCoinPairDaily/DaysOnTour";
        string defaultStr = days == 1 ? STR_DAY_ON_TOUR : STR_DAYS_ON_TOUR;

        txtDays.text = days + " " + Localizer.Instance.Get(key, defaultStr);
    }
}
