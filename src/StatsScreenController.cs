/*
 * Fills the stats screen for either the local player or a fetched other player, chosen by
 * Accessor.Data.fetchOtherPlayer when the screen is enabled. Streak, XP, pack and currency lines
 * are set directly, and the two pie charts get the match and answer totals. After a short wait,
 * the "<NUM>" placeholders in the chart labels are replaced with the numbers. The Facebook line
 * and the currency details are hidden when viewing another player.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsScreenController : ScreenBaseController
{
	/// <summary>
	/// These constants are the fallback text passed to Localizer.Instance.Get for the Facebook
	/// line.
	/// </summary>
	[Localized("StatsScreen/Yes")]
	public const string YES = "YES";
	[Localized("StatsScreen/No")]
	public const string NO = "NO";

	public Sprite chartView;
	public AvatarView avatarView;
	public Image playerImage;
	public Color winColor, loseColor, drawColor;
	public GameObject coinsAndNugemsBlock;

	[Header("Lines")]
	public StatsLineEntry lineCurrentWinStreak;
	public StatsLineEntry lineLongestWinStreak;
	public StatsLineEntry lineCurrentCorrectAnswerStreak;
	public StatsLineEntry lineLongestCorrectAnswerStreak;

	public StatsLineEntry lineTotalExpericeAquired;
	public StatsLineEntry linePacksOwned;
	public StatsLineEntry linePacksOwnedRatio;
	public StatsLineEntry lineMaxLevelPacks;
	public StatsLineEntry lineConnectedToFacebook;

	public StatsLineEntry lineDaysPlayed;
	public StatsLineEntry lineTotalCoinsGained;
	public StatsLineEntry lineTotalNuGemsGained;

	[Header("ChartA")]
	public UIPieChart chartMatches;
	public Text cmTxtWins;
	public Text cmTxtLosses;
	public Text cmTxtDraws;
	public Text cmTxtHeadline;
	public Text cmTxtSubline;

	[Header("ChartB")]
	public UIPieChart chartAnswers;
	public Text caTxtCorrect;
	public Text caTxtIncorrect;
	public Text caTxtHeadline;
	public Text caTxtSubline;

	/// <summary>
	/// Template copies of the chart label texts, taken on the first delayed run and restored on
	/// later runs.
	/// </summary>
	string cmCacheWins;
	string cmCacheLosses;
	string cmCacheDraws;
	string cmCacheHeadline;
	string cmCacheSubline;

	string caCacheCorrect;
	string caCacheIncorrect;
	string caCacheHeadline;
    string caCacheSubline;

    bool cachedStrings;

	Player 	_player;
	Packs 	_packs;

	void OnEnable()
	{
		// When viewing another player, that player's data and packs are used; _player and _packs
		// feed every line below.
		if (Accessor.Data.fetchOtherPlayer)
		{
			avatarView.UpdateDisplay(Accessor.Data.otherPlayer, Accessor);
			_player = Accessor.Data.otherPlayer;
			_packs = Accessor.Data.otherPlayersPacks;
		}
		else
		{
			avatarView.UpdateDisplay(Accessor);
			_player = Accessor.Data.player;
			_packs = Accessor.Data.packs;
		}
			

		// Overall figures are used, and statsData is also captured by the delayed callback below.
		StreakFields overallStreak = _player.Streaks.Overall;
		StatsFields statsData = _player.Stats.Overall;

        lineCurrentWinStreak.SetValue(overallStreak.Wins.ToString());
		lineLongestWinStreak.SetValue(overallStreak.LongestWins.ToString());
        lineCurrentCorrectAnswerStreak.SetValue(overallStreak.CorrectAnswers.ToString());
        lineLongestCorrectAnswerStreak.SetValue(overallStreak.LongestCorrectAnswers.ToString());

		lineTotalExpericeAquired.SetValue(_player.XP.ToString());
		// Shown as unlocked over total, e.g. "3 / 10".
		linePacksOwned.SetValue(_packs.List.FilteredByUnlocked().Count + " / " + _packs.List.Count);
		// The int cast drops any fraction, e.g. 33.9 shows as "33%".
		linePacksOwnedRatio.SetValue((int)_packs.UnlockedRatio + "%");
		// Counts the unlocked packs that have reached max level.
		lineMaxLevelPacks.SetValue(_packs.List.FilteredByUnlocked().FilteredByMaxLevelReached().Count.ToString());
		lineConnectedToFacebook.SetValue( _player.facebookProfile != null ? Localizer.Instance.Get("StatsScreen/Yes", YES) : Localizer.Instance.Get("StatsScreen/No", NO));
		// Hidden for other players, as is the coins and gems block below.
		lineConnectedToFacebook.gameObject.SetActive(!Accessor.Data.fetchOtherPlayer);

		lineDaysPlayed.SetValue(statsData.DaysPlayed.ToString());
		lineTotalCoinsGained.SetValue(statsData.SoftCurrencyGained.ToString());
        lineTotalNuGemsGained.SetValue(statsData.HardCurrencyGained.ToString());

		coinsAndNugemsBlock.SetActive(!Accessor.Data.fetchOtherPlayer);

		// Matches
		var chartMatchElements = new System.Collections.Generic.List<UIPieChartEntry>();

		// Entry order is draws, losses, wins, each drawn in its own colour.
		chartMatchElements.Add(new UIPieChartEntry(statsData.Draws, drawColor, chartView));
		chartMatchElements.Add(new UIPieChartEntry(statsData.Losses, loseColor, chartView));
		chartMatchElements.Add(new UIPieChartEntry(statsData.Wins, winColor, chartView));

		chartMatches.Run(chartMatchElements, forceUpdate: false);

		// Answers
		var chartAnswerElements = new System.Collections.Generic.List<UIPieChartEntry>();

		// Incorrect answers use the lose colour and correct answers use the win colour.
		chartAnswerElements.Add(new UIPieChartEntry(statsData.IncorrectAnswers, loseColor, chartView));
		chartAnswerElements.Add(new UIPieChartEntry(statsData.CorrectAnswers, winColor, chartView));

		chartAnswers.Run(chartAnswerElements, forceUpdate: false);

		// cache the initial chart strings
		Wait.Run(0.1f, () => {
			if (!cachedStrings) {
				cachedStrings = true;
				cmCacheWins = cmTxtWins.text;
				cmCacheLosses = cmTxtLosses.text;
				cmCacheDraws = cmTxtDraws.text;
				cmCacheHeadline = cmTxtHeadline.text;
				cmCacheSubline = cmTxtSubline.text;
				caCacheCorrect = caTxtCorrect.text;
				caCacheIncorrect = caTxtIncorrect.text;
				caCacheHeadline = caTxtHeadline.text;
				caCacheSubline = caTxtSubline.text;
			} else {
				cmTxtWins.text = cmCacheWins;
				cmTxtLosses.text = cmCacheLosses;
				cmTxtDraws.text = cmCacheDraws;
				cmTxtHeadline.text = cmCacheHeadline;
				cmTxtSubline.text = cmCacheSubline;
				caTxtCorrect.text = caCacheCorrect;
				caTxtIncorrect.text = caCacheIncorrect;
				caTxtHeadline.text = caCacheHeadline;
				caTxtSubline.text = caCacheSubline;
			}

			// match chart
			cmTxtWins.text = cmTxtWins.text.Replace("<NUM>", statsData.Wins.ToString());
			cmTxtLosses.text = cmTxtLosses.text.Replace("<NUM>", statsData.Losses.ToString());
			cmTxtDraws.text = cmTxtDraws.text.Replace("<NUM>", statsData.Draws.ToString());
			cmTxtHeadline.text = cmTxtHeadline.text.Replace("<NUM>", statsData.MatchCount.ToString());
			cmTxtSubline.text = cmTxtSubline.text.Replace("<NUM>", statsData.WinPercentString);

			// answers chart
			caTxtCorrect.text = caTxtCorrect.text.Replace("<NUM>", statsData.CorrectAnswers.ToString());
			caTxtIncorrect.text = caTxtIncorrect.text.Replace("<NUM>", statsData.IncorrectAnswers.ToString());
			caTxtHeadline.text = caTxtHeadline.text.Replace("<NUM>", statsData.AnswerCount.ToString());
			// The int cast drops the fraction of the ratio, e.g. 72.6 becomes "72".
			caTxtSubline.text = caTxtSubline.text.Replace("<NUM>", ((int)statsData.CorrectAnswerRatio).ToString());
		});

		Debug.Log("OnEnable StatsScreenController");
	}


	void OnDisable()
	{
		// Clears the player image when the screen is left.
		AvatarSetter.Set(playerImage, null);
	}

}
