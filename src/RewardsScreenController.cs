using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// After a match: shows the XP, pack XP and coins gained, applies the result to the player and the
/// pack, counts the match, then shows the player's and the pack's level-up overlays one after the
/// other. Continue goes on to the won player title, if any, and to the summary.
/// </summary>
public class RewardsScreenController : ScreenBaseController
{
	public XPCoinPair xpCoinPair;
	public float levelUpDelay = 1f;

	// Rewards are applied and the match counted once per match.
	private static string lastRewardedMatchId;
	private readonly List<Action> pendingOverlays = new List<Action>();

	public void ShowRewards()
	{
		DataAccessor data = Accessor.Data;
		MatchEndedResult result = data.result;
		Pack pack = data.selectedPack;
		// A finished duel opened from the history was rewarded when it was played.
		bool fresh = data.match != null && data.match.Id == result.MatchId && lastRewardedMatchId != result.MatchId;
		int xp = result.SumRewardsByItem("XP");
		int coins = result.SumRewardsByItem("SOFT_CURRENCY");
		xpCoinPair.Display(coins, xp, fresh && pack != null ? result.PackXP - pack.XP : xp);
		PlaySound("CorrectCoins");
		if (!fresh) return;

		lastRewardedMatchId = result.MatchId;
		PlayerPrefsWrapper.IncrementPlayedMatchesCounter();
		// After the first (tutorial) match the next start is a returning player's.
		PlayerPrefsWrapper.PlayerIsNewToTheGame = false;
		NotificationBarController.CheckForAchievements(result);

		pendingOverlays.Clear();
		if (data.PlayerLevelledUpAfterMatchBeforeRewardsApplied())
		{
			int level = result.Player.Level.Number;
			int levelCoins = GroupCoins(result, "LEVEL_UP");
			pendingOverlays.Add(() => {
				Accessor.OverlayViewManager.Show<LevelUpOverlay>();
				var overlay = Accessor.OverlayViewManager.GetController<LevelUpOverlay>();
				overlay.Display(levelCoins, level);
				overlay.OnNextClose = ShowNextOverlay;
			});
		}
		if (pack != null)
		{
			if (result.PackLevel.Number > pack.Level.Number)
			{
				int packLevel = result.PackLevel.Number;
				int packCoins = GroupCoins(result, "PACK_LEVEL_UP");
				pendingOverlays.Add(() => {
					Accessor.OverlayViewManager.Show<PackLevelUpOverlay>();
					var overlay = Accessor.OverlayViewManager.GetController<PackLevelUpOverlay>();
					overlay.Display(packCoins, packLevel, pack.Name);
					overlay.OnNextClose = ShowNextOverlay;
				});
			}
			pack.Level = result.PackLevel;
			pack.XP = result.PackXP;
		}

		// The result carries the player as the server left it after the match.
		data.player.UpdatePlayer(result.Player, false);
		SendMessageUpwards("UpdateProfileBar");

		if (pendingOverlays.Count > 0) Wait.Run(levelUpDelay, ShowNextOverlay);
	}

	public void OnClickContinue()
	{
		pendingOverlays.Clear();
		Accessor.OverlayViewManager.HideCurrent();
		SummaryScreenController.directMatchSummary = Accessor.Data.directMatchLogic;
		ProfileBarController.summaryScreenDisplayState = ProfileBarController.DisplayState.Close;
		PlaySound("Buttons");
		if (RewardPlayerTitleScreen.chosenPlayerTitle != null)
		{
			Accessor.ScreenViewManager.Show<RewardPlayerTitleScreen>();
		}
		else
		{
			Accessor.ScreenViewManager.Show<SummaryScreenController>();
		}
	}

	private void ShowNextOverlay()
	{
		if (pendingOverlays.Count == 0 || !(Accessor.ScreenViewManager.CurrentController is RewardsScreenController)) return;
		Action show = pendingOverlays[0];
		pendingOverlays.RemoveAt(0);
		show();
	}

	private static int GroupCoins(HasRewards rewards, string group)
	{
		Dictionary<string, Reward> items;
		Reward coins;
		if (!rewards.Rewards.TryGetValue(group, out items) || !items.TryGetValue("SOFT_CURRENCY", out coins)) return 0;
		return coins.IntValue;
	}
}
