/*
 * Holds tuning values set in the inspector for answer scoring, match rewards and friend list
 * display, with no logic of its own.
 */
using UnityEngine;

public class SettingsManager : MonoBehaviour {
    public int correctAnswerPointsDifficulty1;
    public int correctAnswerPointsDifficulty2;
    public int correctAnswerPointsDifficulty3;

    public int incorrectAnswerPoints;
    public int timedOutAnswerPoints;

    public int finishedMatchXP;
    public int finishedMatchCurrency;

    public int victoryXPBonus;
    public int victoryBonusCurrency;

    public SortOrderType friendListSortOrder;
    /// <summary>
    /// Defaults to 100 entries unless the inspector overrides it.
    /// </summary>
    public int friendListLength = 100;
}
