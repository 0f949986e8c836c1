/*
 * Shows the end-of-match comparison between the player and the opponent: pack level, correct
 * answers, leaderboard position, XP gained and coins gained. For each one the better side gets
 * WinColor and the other gets LoseColor, and on a tie both get LoseColor. Data is read from
 * Accessor.Data. The static directMatchSummary flag hides the leaderboard controls and turns a
 * rematch into a duel with the same opponent. The buttons route rematch, home, leaderboard and
 * avatar clicks to other screens or to upward messages.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SummaryScreenController : ScreenBaseController {
    /// <summary>
    /// Static, so it keeps its value across screens until code elsewhere changes it. While it is
    /// true, enabling this screen also sets Accessor.Data.directMatchLogic.
    /// </summary>
    public static bool directMatchSummary = false;
    public Sprite chartView;
    public Text resultText;
    public PackDisplayController packDisplay;
    public Text userName;
    public ProfileRing userProfile;
    public Text opponentName;
    public ProfileRing opponentProfile;
    public Image opponentImage;
    public Text packName;
    public Text packNumberLevel;
    public Text bottomPanelUserName;
    public Text bottomPanelOpponentName;
    public Text userPackLevel;
    public Text opponentPackLevel;
    public Text userCorrectAnswers;
    public Text opponentCorrectAnswers;
    public UIPieChart correctAnswersChart;
    public Text leaderboardPackname;
    public Text userLeaderboardPosition;
    public Text opponentLeaderboardPosition;
    public Text userExpGained;
    public Text opponentExpGained;
    public Text userGoldGained;
    public Text opponentGoldGained;
    public Color WinColor, LoseColor;
    public GameManager gameManager;
	public Animator leaderboardsButton;
	public GameObject leaderboardDataWrapper;

    private Pack pack;
    private Player player;
    private Player opponent;

    private MatchEndedResult result;
    private MatchEndedResult opponentResult;
    private string leaderboardPacknameCache;

    private void SetWinner(Text winner, Text loser)
    {
        SetWinner(winner, loser, false);
    }

    /// <summary>
    /// Colours the winner with WinColor and the loser with LoseColor. When draw is true both get
    /// LoseColor, so neither side stands out.
    /// </summary>
    private void SetWinner(Text winner, Text loser, bool draw)
    {
        if (!draw)
        {
            winner.color = WinColor;
        }
        else
        {
            winner.color = LoseColor;
        }

        loser.color = LoseColor;
    }

    void OnEnable()
    {
        if (directMatchSummary)
        {
            Accessor.Data.directMatchLogic = true;
        }
        // Sets the Released trigger on the leaderboard button, then hides the button and the
        // leaderboard data for direct-match summaries.
        leaderboardsButton.SetTrigger("Released");
        leaderboardsButton.gameObject.SetActive(!directMatchSummary);
        leaderboardDataWrapper.SetActive(!directMatchSummary);

        player = Accessor.Data.player;
        opponent = Accessor.Data.opponent;
        pack = Accessor.Data.selectedPack;
        result = Accessor.Data.result;
        opponentResult = Accessor.Data.opponentResult;

        packDisplay.Pack = pack;
        userProfile.UpdateDisplay(player);
        opponentProfile.UpdateDisplay(opponent, false);

        // Copies whatever the top name texts hold at this point into the bottom panel.
        bottomPanelUserName.text = userName.text;
        bottomPanelOpponentName.text = opponentName.text;

        userPackLevel.text = result.PackLevel.Number.ToString();
        opponentPackLevel.text = opponentResult.PackLevel.Number.ToString();

        // The higher pack level wins; equal levels go through the draw branch.
        if (result.PackLevel.Number > opponentResult.PackLevel.Number)
        {
            SetWinner(userPackLevel, opponentPackLevel);
        }
        else if (result.PackLevel.Number < opponentResult.PackLevel.Number)
        {
            SetWinner(opponentPackLevel, userPackLevel);
        }
        else
        {
            SetWinner(opponentPackLevel, userPackLevel, true);
        }

        int correct = result.Answers["correct"];
        int opponentCorrect = opponentResult.Answers["correct"];
        userCorrectAnswers.text = correct.ToString();
        opponentCorrectAnswers.text = opponentCorrect.ToString();

        var pieChartElements = new List<UIPieChartEntry>();
        // The player loses only on a strictly lower count. Equal counts reach the else branch with
        // draw true, so both show LoseColor.
        if (correct < opponentCorrect)
        {
            SetWinner(opponentCorrectAnswers, userCorrectAnswers);
        }
        else
        {
            SetWinner(userCorrectAnswers, opponentCorrectAnswers, correct == opponentCorrect);
        }

        // The player's slice always uses WinColor and the opponent's always uses LoseColor,
        // whoever won.
        pieChartElements.Add(new UIPieChartEntry(correct, WinColor, chartView));
        pieChartElements.Add(new UIPieChartEntry(opponentCorrect, LoseColor, chartView));
        correctAnswersChart.Run(pieChartElements, forceUpdate: false);

        // Position plus its ordinal suffix, e.g. 22 becomes "22nd" and 112 becomes "112th".
        userLeaderboardPosition.text = result.LeaderboardPosition.ToString() + getNumberEnding(result.LeaderboardPosition);
        opponentLeaderboardPosition.text = opponentResult.LeaderboardPosition.ToString() + getNumberEnding(opponentResult.LeaderboardPosition);
        // A lower leaderboard position is better, so this comparison is reversed compared with the
        // other stats.
        if (result.LeaderboardPosition < opponentResult.LeaderboardPosition)
        {
            SetWinner(userLeaderboardPosition, opponentLeaderboardPosition);
        }
        else if (result.LeaderboardPosition > opponentResult.LeaderboardPosition)
        {
            SetWinner(opponentLeaderboardPosition, userLeaderboardPosition);
        }
        else
        {
            SetWinner(opponentLeaderboardPosition, userLeaderboardPosition, true);
        }

        // The XP and coin totals come from summing each result's rewards by item name; the higher
        // total wins.
        int userXPGrained = result.SumRewardsByItem("XP");
        int opponentXPGrained = opponentResult.SumRewardsByItem("XP");
        if (userXPGrained > opponentXPGrained)
        {
            SetWinner(userExpGained, opponentExpGained);
        }
        else if (userXPGrained < opponentXPGrained)
        {
            SetWinner(opponentExpGained, userExpGained);
        }
        else
        {
            SetWinner(opponentExpGained, userExpGained, true);
        }


        int userCoinsrained = result.SumRewardsByItem("SOFT_CURRENCY");
        int opponentCoinsGrained = opponentResult.SumRewardsByItem("SOFT_CURRENCY");
        if (userCoinsrained > opponentCoinsGrained)
        {
            SetWinner(userGoldGained, opponentGoldGained);
        }
        else if (userCoinsrained < opponentCoinsGrained)
        {
            SetWinner(opponentGoldGained, userGoldGained);
        }
        else
        {
            SetWinner(opponentGoldGained, userGoldGained, true);
        }

        userExpGained.text = userXPGrained.ToString();
        opponentExpGained.text = opponentXPGrained.ToString();
        userGoldGained.text = userCoinsrained.ToString();
        opponentGoldGained.text = opponentCoinsGrained.ToString();

        // Inserts the upper-cased name of the selected pack into the "<PACKNAME>" placeholder
        // after a 0.1 second wait; the text with the placeholder is cached on the first showing.
        Wait.Run(0.1f, () => {
            // The template is captured once per component. Later enables reuse it, because the
            // label has already lost its placeholder.
            if (leaderboardPacknameCache == null) leaderboardPacknameCache = leaderboardPackname.text;
            leaderboardPackname.text = leaderboardPacknameCache.Replace("<PACKNAME>", Accessor.Data.selectedPack.Name.ToUpper());
        });
    }

    void OnDisable()
    {
        AvatarSetter.Set(opponentImage, null);
    }

    /// <summary>
    /// Returns the label text with "&lt;PACKNAME&gt;" replaced by the upper-cased name, without
    /// changing the label itself.
    /// </summary>
    public string ParsePackname(Text src, string name)
    {
        return src.text.Replace("<PACKNAME>", name.ToUpper());
    }

    public void OnLeaderBoardClick()
    {
        Accessor.Data.openLeaderboardsFromSummary = true;
        // When leaderboards are not loaded yet, fetches them for this pack and shows the
        // connecting overlay; otherwise opens them directly. openLeaderboardsFromSummary is set in
        // both cases.
        if (!Accessor.Data.leaderboardFetched)
        {
            Accessor.GameService.FetchLeaderboards(pack.Id, Accessor.Data.leaderboardsTopAmount);
            SendMessageUpwards("ShowConnectingOverlay");
        }
        else
        {
            SendMessageUpwards("OpenLeaderboards");
        }
    }

    void UnfetchLeaderboards()
    {
        // Clearing the flag makes the next leaderboard click fetch again; both rematch and home
        // call this.
        Accessor.Data.leaderboardFetched = false;
    }

    public void OnRematchClick()
    {
        UnfetchLeaderboards();
        SegmentAnalytics.SendRematchButtonPressed(Accessor.Data.randomPackChosen);
        // A direct-match summary takes priority and duels the same opponent. Otherwise the rematch
        // repeats a random-pack or a regular challenge, depending on randomPackChosen.
        if (directMatchSummary) {
            SendMessageUpwards("SendDuel", opponent);
        } else if (Accessor.Data.randomPackChosen) {
            SendMessageUpwards("SendRandomPackChallenge");
        } else {
            SendMessageUpwards("SendChallenge");
        }
    }

    public void OnHomeScreenClick()
    {
        UnfetchLeaderboards();

        Accessor.ScreenViewManager.Show<MainMenuScreenController>();

        // Players who have not seen the customization screen are sent there after the main menu is
        // shown.
        if (PlayerPrefsWrapper.PlayerHasSeenProfileCustomizationScreen)
        {
            Accessor.ScreenViewManager.Show<MainMenuScreenController>();
        }
        else
        {
            Accessor.ScreenViewManager.Show<PlayerCustomizationScreenController>();
        }
    }

    public void OnPlayerAvatarClick()
    {
        SendMessageUpwards("OpenThisPlayerProfile");
    }

    public void OnOpponentAvatarClick()
    {
        SendMessageUpwards("InitFetchOtherPlayerProfile", opponent.Id);
    }

    /// <summary>
    /// Picks the English ordinal suffix from the decimal text. Last two digits of 11, 12 or 13 give
    /// "th"; otherwise the last digit decides, e.g. 1 gives "st", 23 gives "rd", 113 gives "th" and
    /// 40 gives "th".
    /// </summary>
    public string getNumberEnding(int n)
    {
        string n_s = n.ToString();
        var lastTwoDigits = n_s.Length >= 2 ? n_s.Substring(n_s.Length - 2) : n_s;
        if (lastTwoDigits == "11") return "th";
        if (lastTwoDigits == "12") return "th";
        if (lastTwoDigits == "13") return "th";
        var lastNumberKey = n_s.Substring(n_s.Length - 1);
        if (lastNumberKey == "1") return "st";
        if (lastNumberKey == "2") return "nd";
        if (lastNumberKey == "3") return "rd";
        return "th";

    }
}
