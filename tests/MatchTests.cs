/*
 * Runs the game client through whole matches against the in-process server, and also tests the
 * Match round-state logic directly. Each test sets Server.BotChallengeTimeoutSeconds before
 * starting, so an unanswered challenge becomes a bot match within that many seconds. Run("click
 * Type.Method") calls a UI handler, and a "#n" suffix picks the n-th instance, counting from 1.
 * Until polls until a condition holds. Server.State is shared with the server, so every read of it
 * is taken under lock on Server.State.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Helpers of the match and connection tests.</summary>
public abstract class MatchTestBase : GameTest
{
	/// <summary>
	/// Asks the screen view manager on each access, so it returns the same controller the running
	/// match screen uses.
	/// </summary>
	protected MatchScreenController MatchScreen { get { return Accessor.instance.ScreenViewManager.GetController<MatchScreenController>(); } }

	/// <summary>
	/// Looks up the server's record of the client's current match by Data.match.Id, under the same
	/// lock the assertions use on Server.State.
	/// </summary>
	protected GameServer.MatchRec ServerMatch()
	{
		lock (Server.State) return Server.State.Matches[Data.match.Id];
	}

	/// <summary>Chooses the first pack of the pack list and challenges from its info screen.</summary>
	protected void ChallengeOnFirstPack()
	{
		Run("click MainMenuScreenController.OnClickStart");
		Run("click PackDisplayController#1.Click");
		// Fails here if the pack click did not land on the info screen, rather than later at the
		// challenge click.
		Assert.IsType<PackInfoScreenController>(Current);
		Run("click PackInfoScreenController.ChallengeRandomOpponent");
	}
}

public class MatchTests : MatchTestBase
{
	[Fact]
	public void ChosenPackWithNobodyElseSearchingIsPlayedAgainstABotThroughToTheSummary()
	{
		// A one-second timeout with nobody else searching means the challenge is turned into a bot
		// match almost at once.
		Server.BotChallengeTimeoutSeconds = 1;
		StartAtMainMenu("--speed", "4");
		string id = Data.player.Id;
		// The soft currency before the match, so that the coin reward can be checked as the
		// difference at the rewards screen.
		int soft = ServerPlayer(id).Soft;
		ChallengeOnFirstPack();
		string pack = Data.selectedPack.Id;
		Until(() => Current is MatchScreenController);
		var m = ServerMatch();
		string bot = m.Opponent(id);
		Assert.True(Data.opponentIsBot);
		Assert.Equal(bot, Data.opponent.Id);
		Assert.Equal(pack, m.PackId);

		for (int round = 1; round <= 4; round++)
		{
			// the bot's answer glows on the card while the player still answers
			var card = CardOf(round, () => Cards[0].opponentRightGlow.activeSelf || Cards[0].opponentWrongGlow.activeSelf);
			// The glow the client shows must agree with whether the server stored the bot's answer
			// as correct.
			lock (Server.State) Assert.Equal(m.Answers[bot][round].IsCorrect, card.opponentRightGlow.activeSelf);
			// Odd rounds pick choice 1 and even rounds choice 2; the glow check below expects
			// choice 1 to be right and choice 2 wrong.
			bool right = round % 2 == 1;
			Run("click CardController.ClickChoice " + card.ButtonOf(right ? 1 : 2));
			Assert.True((right ? card.rightGlow : card.wrongGlow).activeSelf);
		}
		// round 5 is left to time out
		Until(() => Current is EndMatchScreenController, 40);
		lock (Server.State)
		{
			// The timed-out round 5 is stored with ChoiceNum 0, so the expected sequence is 1, 2,
			// 1, 2, 0.
			Assert.Equal(new[] { 1, 2, 1, 2, 0 }, Enumerable.Range(1, 5).Select(r => m.Answers[id][r].ChoiceNum));
			Assert.Equal(m.Score(id).ToString(), MatchScreen.topBarController.playerScore.text);
			Assert.Equal(m.Score(bot).ToString(), MatchScreen.topBarController.opponentScore.text);
		}
		var mine = m.Results[id];
		var end = (EndMatchScreenController)Current;
		// WIN maps to the VictoryIn trigger, LOSS to DefeatIn, and any other result to DrawIn.
		Assert.True(end.popUpAnimator.HasTrigger(mine.Result == "WIN" ? "VictoryIn" : mine.Result == "LOSS" ? "DefeatIn" : "DrawIn"));

		Run("click GameManager.ShowRewardsScreen");
		var rewards = (RewardsScreenController)Current;
		// The XP text stays empty until the rewards arrive, so it is awaited before it is
		// compared.
		Until(() => rewards.xpCoinPair.txtXP.text != "");
		Assert.Equal("+" + mine.XP, rewards.xpCoinPair.txtXP.text);
		// The coins shown must equal the player's server-side soft currency gain since the start
		// of the test.
		Assert.Equal("+" + (ServerPlayer(id).Soft - soft), rewards.xpCoinPair.txtCoins.text);

		Run("click RewardsScreenController.OnClickContinue");
		var summary = (SummaryScreenController)Current;
		var theirs = m.Results[bot];
		// Compares the player's and the bot's correct counts and XP, in that order, with the four
		// summary texts.
		Assert.Equal(new[] { mine.Correct, theirs.Correct, mine.XP, theirs.XP }.Select(n => n.ToString()),
			new[] { summary.userCorrectAnswers, summary.opponentCorrectAnswers, summary.userExpGained, summary.opponentExpGained }.Select(t => t.text));
	}

	[Fact]
	public void ARandomPackSearchBecomesABotMatchOnTheAnnouncedPackThatEndsThoughThePlayerAnswersFirstAndItsRematchSendsOnlyNewAnswers()
	{
		// Here no pack is chosen: the server picks one, and the test checks that the client shows
		// the one it announced.
		Server.BotChallengeTimeoutSeconds = 1;
		StartAtMainMenu("--speed", "4");
		Run("click MainMenuScreenController.OnClickStart");
		Run("click PackChooseScreenController.PlayRandomPack");
		Until(() => Current is MatchScreenController);
		var m = ServerMatch();
		Assert.True(Data.opponentIsBot);
		// The random pack must be one the player owns on the server, and the client's selected
		// pack and its title must match it.
		Assert.Contains(m.PackId, ServerPlayer(Data.player.Id).OwnedPacks);
		Assert.Equal(m.PackId, Data.selectedPack.Id);
		Assert.Equal(Data.selectedPack.Name, MatchScreen.packName.text);
		// answered before the bot each time (its client answers the round current when its delay ends)
		for (int round = 1; round <= 5; round++) Run("click CardController.ClickChoice " + CardOf(round).ButtonOf(1));
		Until(() => Current is EndMatchScreenController);
		// The end screen's result must belong to the match just played, not to an earlier one.
		Assert.Equal(m.Id, Data.result.MatchId);
		// a rematch once the bot answers still pending at the end have come in
		Run("wait 8");
		ToSummary();
		Run("click SummaryScreenController.OnRematchClick");
		// Waits for a match with a new id, so the old match screen is not mistaken for the
		// rematch.
		Until(() => Current is MatchScreenController && Data.match.Id != m.Id);

		// in the rematch the player answers wrong, slowly in rounds 2 and 4: the server gets those answers only
		var rematch = ServerMatch();
		for (int round = 1; round <= 5; round++)
		{
			var card = CardOf(round);
			// Waits before answering rounds 2 and 4 only, so the player answers late in those
			// rounds.
			if (round % 2 == 0) Run("wait 8");
			Run("click CardController.ClickChoice " + card.ButtonOf(2));
		}
		Until(() => Current is EndMatchScreenController);
		// Every answer the server stores for the player must be choice 2, so nothing from the
		// first match (all choice 1) was sent again with the rematch answers.
		lock (Server.State) Assert.All(rematch.Answers[Data.player.Id].Values, a => Assert.Equal(2, a.ChoiceNum));
	}

	[Fact]
	public void EachMatchOfASessionShowsItsOwnLevelTitleAndSummary()
	{
		// LosingBots makes the bots answer wrong, so the first match is a win and the second, with
		// all answers wrong, a draw.
		LosingBots();
		StartAtMainMenu("--speed", "4");
		var summary = Accessor.instance.ScreenViewManager.GetController<SummaryScreenController>();
		var title = Accessor.instance.ScreenViewManager.GetController<RewardPlayerTitleScreen>();
		// Resetting the label to the scene's placeholder lets the wait below see the summary
		// replace it with this match's pack name.
		summary.leaderboardPackname.text = "<PACKNAME> LEADERBOARD";   // the scene's text
		(summary.WinColor, summary.LoseColor) = (Color.white, Color.grey);

		// won with all answers right to level 3, then drawn with none right (the bots answer wrong) to level 5
		foreach (var (pack, xp, choice) in new[] { ("Music Basics", 240, 1), ("Pop Hits", 690, 2) })
		{
			// Sets the server XP just below the level the match should reach, so each match leads
			// to the title screen.
			lock (Server.State) ServerPlayer(Data.player.Id).XP = xp;
			Run("click MainMenuScreenController.OnClickStart");
			// FindIndex is 0-based and the "#n" suffix counts from 1, hence the added 1; the pack
			// display is found by its name text.
			Run("click PackDisplayController#" + (1 + Array.FindIndex(Current.GetComponentsInChildren<PackDisplayController>(), d => d.textName.text == pack)) + ".Click");
			Run("click PackInfoScreenController.ChallengeRandomOpponent");
			for (int round = 1; round <= 5; round++)
				Run("click CardController.ClickChoice " + CardOf(round, () => Data.match.GetAnswer(Data.opponent.Id, round) != null).ButtonOf(choice));
			Until(() => Current is EndMatchScreenController);
			Run("click GameManager.ShowRewardsScreen");
			Until(() => ((RewardsScreenController)Current).xpCoinPair.txtXP.text != "");
			Run("click RewardsScreenController.OnClickContinue");
			Assert.IsType<RewardPlayerTitleScreen>(Current);
			Assert.True(title.image.gameObject.activeSelf);
			Run("click RewardPlayerTitleScreen.OnClickContinue");
			Run("click RewardPlayerTitleScreen.OnClickThanks");
			// The summary must show the pack of this match in upper case, not the pack of the
			// previous match.
			Until(() => summary.leaderboardPackname.text == pack.ToUpper() + " LEADERBOARD");
			Run("click SummaryScreenController.OnHomeScreenClick");
			// Going home may first show the name screen, which is saved to return to the main
			// menu.
			if (Current is PlayerCustomizationScreenController) Run("click PlayerCustomizationScreenController.SaveButtonPressed");
		}
		// After the drawn second match the player's correct-answer count is grey, the colour set
		// as LoseColor above.
		Assert.Equal(Color.grey, summary.userCorrectAnswers.color);
	}

	[Fact]
	public void CancellingTheSearchWithdrawsTheChallengeAndNoBotMatchFollows()
	{
		// The 4-second wait after cancelling is longer than this 2-second timeout, so a surviving
		// challenge would have become a bot match.
		Server.BotChallengeTimeoutSeconds = 2;
		StartAtMainMenu();
		string id = Data.player.Id;
		ChallengeOnFirstPack();
		// Waits until the server actually holds the challenge, so the cancel withdraws a real
		// challenge.
		Until(() => { lock (Server.State) return Server.State.Challenges.Any(c => c.PlayerId == id); });
		Run("click ChallengeScreenController.CancelOpponentSearch");
		Until(() => Current is MainMenuScreenController);
		Run("wait 4");
		Assert.IsType<MainMenuScreenController>(Current);
		lock (Server.State)
		{
			Assert.DoesNotContain(Server.State.Challenges, c => c.PlayerId == id);
			// Neither the challenge nor any match that includes the player may remain on the
			// server.
			Assert.DoesNotContain(Server.State.Matches.Values, x => x.PlayerIds.Contains(id));
		}
	}

	[Fact]
	public void TwoPlayersSearchingTheSameTagAreMatchedAndSeeEachOthersAnswers()
	{
		// The rival challenges first and the player searches the same tag within this 4-second
		// timeout, so the two are paired before a bot is chosen.
		Server.BotChallengeTimeoutSeconds = 4;
		StartAtMainMenu();
		using (var rival = new GameClient(Port, "RIVAL"))
		{
			rival.Send(new { command = "CHALLENGE", playerId = rival.Id, language = "en", tags = new[] { "POP" } });
			// Blocks until the rival's connection receives CHALLENGE_CREATED, so the rival's
			// challenge is registered before the player searches.
			rival.Next("CHALLENGE_CREATED");
			Run("click MainMenuScreenController.OnClickStart");
			Run("click PackChooseScreenController.FilterByTag");
			var tags = GameObject.Find("GameManager").GetComponentsInChildren<TagObject>().ToList();
			Run("click TagObject#" + (tags.FindIndex(t => t.tag == "POP") + 1) + ".ApplyTag");
			Assert.Contains("PLAY POP PACK", Run("screen"));
			Run("click PackChooseScreenController.PlayRandomPack");
			Until(() => Current is MatchScreenController);
			// The rival must receive MATCH_STARTED with the same id as the client's match, proving
			// that the two players share one match.
			string match = (string)rival.Next("MATCH_STARTED")["Id"];
			Assert.Equal(match, Data.match.Id);
			Assert.Equal("pop-hits", Data.selectedPack.Id);
			Assert.False(Data.opponentIsBot);
			Assert.Equal("RIVAL", MatchScreen.topBarController.opponentName.text);

			var card = CardOf(1);
			rival.Answer(match, 1);
			// The rival's answer must reach the player's card before the player answers.
			Until(() => card.opponentRightGlow.activeSelf);
			Run("click CardController.ClickChoice " + card.ButtonOf(1));
			Until(() => MatchScreen.topBarController.playerScore.text != "0");
			// The opponent score shown must equal the server's score for the rival.
			lock (Server.State) Assert.Equal(ServerMatch().Score(rival.Id).ToString(), MatchScreen.topBarController.opponentScore.text);
			// Waiting past the 4-second timeout must not replace the human match with a bot match.
			Run("wait 5");   // past the bot timeout: still the same match
			Assert.Equal(match, Data.match.Id);
			Assert.False(Data.opponentIsBot);
		}
	}

	[Fact]
	public void RoundStateFollowsWhoAnsweredThePlayersCurrentRound()
	{
		// Two questions: after a player has answered round 2, their round number is 3, past the
		// last round.
		var m = new Match { Questions = Enumerable.Range(1, 2).ToDictionary(r => r, r => new Question()) };
		// Round r is worth 10·r points, so round 1 gives 10 and round 2 gives 20.
		Action<string, int> answer = (p, r) => m.ApplyScoreUpdate(new ScoreUpdate { PlayerId = p, RoundNum = r, ChoiceNum = 1, Points = 10 * r });
		// The state is always read for "me" against "you"; duel selects the other rule set.
		Func<bool, GameState> state = duel => m.GetRoundState("me", "you", duel);

		Assert.Equal(GameState.RoundInProgress, state(false));
		answer("you", 1);
		// Outside a duel, an opponent who is ahead leaves me with WaitingForPlayer; in a duel the
		// round is still RoundInProgress.
		Assert.Equal(GameState.WaitingForPlayer, state(false));
		Assert.Equal(GameState.RoundInProgress, state(true));
		answer("me", 1);
		Assert.Equal(2, m.GetRoundNumber("me"));
		Assert.Equal(GameState.RoundInProgress, state(false));
		answer("me", 2);
		Assert.Equal(3, m.GetRoundNumber("me"));
		Assert.Equal(GameState.WaitingForOpponent, state(false));
		Assert.Equal(GameState.Answered, state(true));
		answer("you", 2);
		Assert.Equal(GameState.Answered, state(false));
		// Returns 10, round 1's points only, so round 2's 20 points are not counted here.
		Assert.Equal(10, m.GetPlayerScoreForRounds("me", 2));
	}
}
