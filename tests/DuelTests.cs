/*
 * Drives duels between the game's player and a second account, BOB, on the test server. The app
 * side is driven by Run commands that click controller methods and read the screen dump. BOB's
 * side is driven by direct Remote calls, and the match state is read from Server.State under its
 * lock. ToMainMenuWithFriendBob has to come first, since it creates BOB, starts the game and makes
 * the two follow each other. PlayTurn and ShowsRows then wait on the UI. The last test checks turn
 * order without the UI, holding DirectMatch and Match to the same answer counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

public class DuelTests : GameTest
{
	/// <summary>
	/// Sends to the test server on this test's port and returns the reply as a JObject; it is used
	/// here for BOB's accept.
	/// </summary>
	JObject Post(string path, object body) { return Remote.Post(Port, path, body); }

	/// <summary>The main menu of a player who is friends with BOB (each follows the other); BOB's account.</summary>
	(string Id, string Token) ToMainMenuWithFriendBob()
	{
		var bob = Remote.NewPlayer(Port, "BOB");
		StartAtMainMenu("--speed", "4");
		// Following in both directions is what puts BOB under the friends filter that the tests
		// click.
		Remote.Follow(Port, Data.player.Id, bob.Id);
		Remote.Follow(Port, bob.Id, Data.player.Id);
		return bob;
	}

	/// <summary>
	/// Single throws when there is no such duel or more than one, so each test keeps at most one
	/// duel that is not DECLINED at a time; declined and cancelled duels both end up DECLINED and
	/// drop out of this filter.
	/// </summary>
	GameServer.MatchRec Duel { get { lock (Server.State) return Server.State.Matches.Values.Single(m => m.IsDuel && m.State != "DECLINED"); } }

	/// <summary>
	/// The lock is taken here and again inside Duel; C#'s lock is re-entrant on the same thread, so
	/// this does not deadlock.
	/// </summary>
	int Answered(string id) { lock (Server.State) return Duel.AnsweredCount(id); }

	/// <summary>Plays the host player's turn (right answers) from the start of the match screen to the duel-ended note, then closes it.</summary>
	void PlayTurn(params int[] rounds)
	{
		// Rounds are the match's round numbers: PlayTurn(2, 3) clicks the first choice on the
		// cards of rounds 2 and 3, in that order.
		foreach (int round in rounds) Run("click CardController.ClickChoice " + CardOf(round).ButtonOf(1));
		var match = (MatchScreenController)Current;
		// The duel description shows once this player's turn is over, and only then can the direct
		// match be closed.
		Until(() => match.duelDesciption.gameObject.activeSelf);
		Run("click MatchScreenController.CloseDirectMatch");
		// Also waits for the overlay to go, so the caller's next ShowsRows reads the settled duels
		// list.
		Until(() => Current is DuelsScreenController && Overlay == null);
	}

	string[] Rows()
	{
		// Keeps the dump lines under a cloned duel item and cuts off the item's own path.
		// "container/" puts its slash at index 9, so IndexOf('/', 10) finds the slash that ends
		// "duelItemTemplate(Clone)", leaving e.g. "nameText: BOB". Lines from several items come
		// back in one flat array.
		return Run("screen").Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("container/duelItemTemplate(Clone)/")).Select(l => l.Substring(l.IndexOf('/', 10) + 1)).ToArray();
	}

	/// <summary>
	/// Waits for an exact, ordered match; with no arguments it waits for an empty list, which is
	/// how the tests see a row removed.
	/// </summary>
	void ShowsRows(params string[] rows) { Until(() => Rows().SequenceEqual(rows), 10); }

	[Fact]
	public void ChallengeAFollowedPlayerPlayInTurnsSkipATimedOutTurnAndOpenTheResult()
	{
		var bob = ToMainMenuWithFriendBob();
		string me = Data.player.Id;

		Run("click MainMenuScreenController.OnClickDuels");
		Run("click DuelsScreenController.ClickFilterFriends");
		// With no duel yet, the friends filter offers BOB as someone to challenge.
		ShowsRows("nameText: BOB", "statusText: CHALLENGE TO A DUEL");
		Run("click DuelItem.OnClickChallenge");
		Until(() => Current is PackChooseScreenController);
		Assert.Contains("textTitle: CHALLENGE BOB", Run("screen"));
		Run("click PackDisplayController#1.Click");
		// The creator plays round 1 alone, and the duel stays OPENED until BOB accepts.
		PlayTurn(1);
		ShowsRows("nameText: BOB", "statusText: WAITING FOR AN ANSWER", "packText: Music Basics");
		string id = Duel.Id;
		Assert.Equal("OPENED", Duel.State);
		Assert.Equal(1, Answered(me));

		// a second challenge while this one runs
		Run("click DuelsScreenController.ClickFilterFriends");
		ShowsRows("nameText: BOB", "statusText: CHALLENGE TO A DUEL");
		Run("click DuelItem.OnClickChallenge");
		// A second challenge to the same friend is refused with a notice and leaves the duels
		// screen in place.
		Until(() => Run("screen").Contains("MATCH WITH BOB IS ALREADY IN PROGRESS!"));
		Assert.IsType<DuelsScreenController>(Current);

		// Bob accepts and plays rounds 1 and 2: the duels marker shows on the main menu
		Assert.Equal("PLAYER_MATCH_ACCEPTED", (string)Post("/player/" + bob.Id + "/matches/" + id + "/accept", new { timestamp = 0 })["Event"]);
		// After the creator's opening round, turns go in pairs: creator 1, BOB 1 and 2, creator 2
		// and 3, BOB 3 and 4, creator 4 and 5, then BOB's round 5.
		RemoteAnswers(bob, id, 1, 2);
		// The active filter is clicked again after each of BOB's moves on the server before its
		// row is checked.
		Run("click DuelsScreenController.ClickFilterActive");
		ShowsRows("nameText: BOB", "statusText: YOUR TURN", "packText: Music Basics");
		Run("click ProfileBarController.OnClickBack");
		Until(() => Current is MainMenuScreenController);
		Assert.True(((MainMenuScreenController)Current).duelsNewMarker.activeSelf);
		Run("click MainMenuScreenController.OnClickDuels");
		ShowsRows("nameText: BOB", "statusText: YOUR TURN", "packText: Music Basics");
		Run("click DuelItem.OnClickPlay");
		PlayTurn(2, 3);
		ShowsRows("nameText: BOB", "statusText: THEIR TURN", "packText: Music Basics");

		RemoteAnswers(bob, id, 3, 4);
		Run("click DuelsScreenController.ClickFilterActive");
		ShowsRows("nameText: BOB", "statusText: YOUR TURN", "packText: Music Basics");
		Run("click DuelItem.OnClickPlay");
		PlayTurn(4, 5);

		// Bob's last turn times out and is skipped: the duel ends
		Server.DuelRoundTimeoutSeconds = 0;
		Run("click DuelsScreenController.ClickFilterActive");
		ShowsRows("nameText: BOB", "statusText: OUT OF TIME", "packText: Music Basics");
		Run("click DuelItem.OnClickSkip");
		Until(() => Overlay is ConfirmOverlay);
		Assert.Contains("skip to the next round? BOB will not get points", Run("screen"));
		Run("click ConfirmOverlay.ClickSkip");
		// Skipping BOB's last round ends the duel. The player answered rounds 1 to 5 and BOB only
		// 1 to 4, hence the win and the 5 and 4 checked in the summary below.
		Until(() => Current is EndMatchScreenController);
		Assert.Equal("FINISHED", Duel.State);
		Assert.Equal(MatchResult.Win, Data.result.Result);
		ToSummary();
		// A duel's summary hides the leaderboards button.
		Assert.False(((SummaryScreenController)Current).leaderboardsButton.gameObject.activeSelf);

		// the summary closes to the duels; the finished duel opens from the history
		Run("click ProfileBarController.OnClickScreenClose");
		Until(() => Current is DuelsScreenController);
		Run("click DuelsScreenController.ClickFilterHistory");
		ShowsRows("nameText: BOB", "statusText: FINISHED", "packText: Music Basics");
		Run("click DuelItem.OnClickResult");
		Until(() => Current is EndMatchScreenController);
		// Opening the result from the history loads the same match as before.
		Assert.Equal(id, Data.result.MatchId);
		ToSummary();
		string summary = Run("screen");
		foreach (var line in new[] { "opponentProfile/nameText: BOB", "userCorrectAnswers: 5", "opponentCorrectAnswers: 4" })
			Assert.Contains(line, summary);
	}

	[Fact]
	public void DeclineAndCancelAskFirstAndRemoveTheRowAcceptPlaysTheTurn()
	{
		var bob = ToMainMenuWithFriendBob();
		string me = Data.player.Id;
		// Each call makes BOB challenge the player on the server and returns the new match's id.
		Func<string> callOut = () => Remote.CallOut(Port, bob.Id, me);
		// This first challenge exists before the duels screen opens and is the one declined below.
		string declined = callOut();

		Run("click MainMenuScreenController.OnClickDuels");
		ShowsRows("nameText: BOB", "statusText: CHALLENGES YOU!", "packText: Music Basics");
		Run("click DuelItem.OnClickDecline");
		Until(() => Overlay is ConfirmOverlay);
		Assert.Contains("Are you sure you want to decline BOB's challenge?", Run("screen"));
		// Not sure closes the confirmation and keeps the row.
		Run("click ConfirmOverlay.ClickNotSure");
		Until(() => Overlay == null);
		ShowsRows("nameText: BOB", "statusText: CHALLENGES YOU!", "packText: Music Basics");
		Run("click DuelItem.OnClickDecline");
		Run("click ConfirmOverlay.ClickCancelOrDecline");
		Until(() => Overlay == null);
		// A declined duel leaves no row, and its state on the server is DECLINED.
		ShowsRows();
		lock (Server.State) Assert.Equal("DECLINED", Server.State.Matches[declined].State);

		// the player's own challenge, from Bob's profile, cancelled after the first turn
		Run("click GameManager.InitFetchOtherPlayerProfile " + bob.Id);
		Until(() => Current is PlayerProfileScreenController && Overlay == null);
		Run("click PlayerProfileScreenController.ClickChallenge");
		Until(() => Current is PackChooseScreenController);
		Run("click PackDisplayController#1.Click");
		PlayTurn(1);
		// Duel finds this one because the earlier challenge is already DECLINED.
		string cancelled = Duel.Id;
		ShowsRows("nameText: BOB", "statusText: WAITING FOR AN ANSWER", "packText: Music Basics");
		Run("click DuelItem.OnClickCancel");
		Until(() => Overlay is ConfirmOverlay);
		Assert.Contains("Are you sure you want to cancel your duel with BOB?", Run("screen"));
		Run("click ConfirmOverlay.ClickCancelOrDecline");
		Until(() => Overlay == null);
		ShowsRows();
		// Cancelling one's own duel ends in the same DECLINED state as declining.
		lock (Server.State) Assert.Equal("DECLINED", Server.State.Matches[cancelled].State);

		// accepted: the invitee plays rounds 1 and 2 after Bob's first
		string id = callOut();
		RemoteAnswers(bob, id, 1);
		Run("click DuelsScreenController.ClickFilterActive");
		ShowsRows("nameText: BOB", "statusText: CHALLENGES YOU!", "packText: Music Basics");
		Run("click DuelItem.OnClickAccept");
		PlayTurn(1, 2);
		ShowsRows("nameText: BOB", "statusText: THEIR TURN", "packText: Music Basics");
		// Accepting leaves the duel ACCEPTED, where the first test's duel was still OPENED after
		// the creator's own turn.
		Assert.Equal("ACCEPTED", Duel.State);
		Assert.Equal(2, Answered(me));
	}

	[Fact]
	public void TheCreatorOpensOddRoundsAndTheInviteeEvenOnes()
	{
		// (rounds the creator answered, rounds the invitee answered) -> the creator's turn, the invitee's turn
		var cases = new[] { (0, 0, true, false), (1, 0, false, true), (1, 1, false, true), (5, 5, false, false) };
		// DirectMatch and Match must give the same pair for every case.
		foreach (var (a, b, creatorTurn, inviteeTurn) in cases) {
			var duel = DuelOf(a, b, MatchState.ACCEPTED);
			Assert.Equal((creatorTurn, inviteeTurn), (duel.IsDirectMatchReady("c"), duel.IsDirectMatchReady("i")));
			var match = MatchOf(a, b);
			Assert.Equal((creatorTurn, inviteeTurn), (match.IsDirectMatchReady("c"), match.IsDirectMatchReady("i")));
		}
		// With 1 and 2 answered, round 3 would be the creator's turn, yet a declined duel is
		// nobody's turn.
		Assert.False(DuelOf(1, 2, MatchState.DECLINED).IsDirectMatchReady("c"));
	}

	static Match MatchOf(int creatorAnswered, int inviteeAnswered)
	{
		// Answers are keyed by round from 1 to n, one empty Answer each; the five questions make
		// (5, 5) a fully answered match.
		Func<int, Dictionary<int, Answer>> answers = n => Enumerable.Range(1, n).ToDictionary(r => r, r => new Answer());
		return new Match { creatorId = "c", Participants = new Dictionary<string, Player> { { "c", new Player() }, { "i", new Player() } },
			Questions = Enumerable.Range(1, 5).ToDictionary(r => r, r => new Question()),
			Answers = new Dictionary<string, Dictionary<int, Answer>> { { "c", answers(creatorAnswered) }, { "i", answers(inviteeAnswered) } } };
	}

	static DirectMatch DuelOf(int creatorAnswered, int inviteeAnswered, MatchState state)
	{
		// The same cases as MatchOf, given as answered counts in the duel metadata instead of
		// answer maps.
		return new DirectMatch { matchState = state, metadata = new DirectMatchMetadata { creatorId = "c", players = new Dictionary<string, DirectMatchMetadata.PlayerEntry> {
			{ "c", new DirectMatchMetadata.PlayerEntry { id = "c", answered = creatorAnswered } }, { "i", new DirectMatchMetadata.PlayerEntry { id = "i", answered = inviteeAnswered } } } } };
	}
}
