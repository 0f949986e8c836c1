using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ConnectionTests : MatchTestBase
{
	StateMachine States { get { return GameObject.Find("GameManager").GetComponent<StateMachine>(); } }

	static int Seconds(Text timer) { return int.Parse(timer.text.TrimEnd('s')); }

	[Fact]
	public void BackgroundingAndALostServerReconnectAndResumeTheBotMatch()
	{
		Server.BotChallengeTimeoutSeconds = 1;
		StartAtMainMenu("--speed", "4");
		string id = Data.player.Id;
		ChallengeOnFirstPack();
		Until(() => Current is MatchScreenController);
		var m = ServerMatch();

		// backgrounded for 3 s: reconnects, logs in and resumes round 1 with 3 s less on the card and the resumed totals
		var card = CardOf(1, () => Seconds(Cards[0].timerText) < 30);
		int before = Seconds(card.timerText);
		Run("pause");
		Run("wait 12");
		Assert.DoesNotContain("Exception", Logged(() => {
			Run("resume");
			Assert.InRange(before - Seconds(card.timerText), 3, 5);
			Until(() => States.GetPreviousState() == GameState.MatchResumed);
		}));
		lock (Server.State) Assert.Equal(m.Score(m.Opponent(id)).ToString(), MatchScreen.topBarController.opponentScore.text);
		Assert.Equal(1, card.RoundNumber);
		Assert.Same(card, Cards.Single());
		Run("click CardController.ClickChoice 1");
		Until(() => { lock (Server.State) return m.Answers[id].ContainsKey(1); });

		// the server stops: the overlay after the drop timeout; with the server back its retry logs in and the match goes on
		CardOf(2);
		Server.Stop();
		Until(() => Overlay is ConnectionLostOverlay, 60);
		Assert.True(((ConnectionLostOverlay)Overlay).timeOutPanel.activeSelf);
		Server.Start(Port);
		Run("click ConnectionLostOverlay.ClickReconnect");
		Until(() => States.GetPreviousState() == GameState.MatchResumed);
		Until(() => { lock (Server.State) return m.Answers[id].ContainsKey(2); });   // round 2 ran out meanwhile

		// backgrounded after the bot answered round 3: the server closes the player's round meanwhile, and the resume goes on to round 4
		CardOf(3, () => Data.match.GetAnswer(Data.opponent.Id, 3) != null);
		Server.LiveAnswerTimeoutSeconds = 1;
		Run("pause");
		Run("wait 12");
		lock (Server.State) Assert.Equal(0, m.Answers[id][3].ChoiceNum);
		Run("resume");
		CardOf(4);

		// stopped again: closing the overlay returns to the main menu
		Server.Stop();
		Until(() => Overlay is ConnectionLostOverlay, 60);
		Run("click ConnectionLostOverlay.ClickClose");
		Assert.IsType<MainMenuScreenController>(Current);
		Assert.Null(Overlay);
	}

	[Fact]
	public void BackgroundingDuringTheFirstDifficultyPopupResumesWithTheFirstCard()
	{
		Server.BotChallengeTimeoutSeconds = 1;
		StartAtMainMenu("--speed", "4");
		MatchScreen.difficultyScreenDelay = 15;
		string id = Data.player.Id;
		ChallengeOnFirstPack();
		Until(() => Current is MatchScreenController);
		Run("pause");
		Run("wait 3");
		Assert.DoesNotContain("Exception", Logged(() => {
			Run("resume");
			Until(() => States.GetPreviousState() == GameState.MatchResumed);
		}));
		// the popup's delay passes: round 1's card stays the only one, and an answer counts for round 1
		var card = CardOf(1);
		Run("wait 15");
		Assert.Same(card, Cards.Single());
		Run("click CardController.ClickChoice 1");
		var m = ServerMatch();
		Until(() => { lock (Server.State) return m.Answers[id].ContainsKey(1); });
		lock (Server.State) Assert.NotEqual(0, m.Answers[id][1].ChoiceNum);
	}

	[Fact]
	public void ALostConnectionIsRetriedSixTimesBeforeTheOverlay()
	{
		Server.BotChallengeTimeoutSeconds = 100;
		StartAtMainMenu("--speed", "4");
		string id = Data.player.Id;
		ChallengeOnFirstPack();
		Until(() => { lock (Server.State) return Server.State.Challenges.Any(c => c.PlayerId == id); });
		Server.Stop();
		// in its place: a port that takes game-service connections and drops them, counting them
		var listener = new TcpListener(IPAddress.Loopback, Port);
		listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
		listener.Start();
		int attempts = 0;
		new Thread(() => {
			try
			{
				for (;;)
					using (var client = listener.AcceptTcpClient())
						if (new StreamReader(client.GetStream()).ReadLine().StartsWith("GET /lanrilix2 ")) Interlocked.Increment(ref attempts);
			}
			catch (Exception) { }
		}) { IsBackground = true }.Start();
		try
		{
			// every 5 s until 30 s: at 0, 5, ..., 25 s
			Until(() => attempts == 6, 60);
			Assert.False(Overlay is ConnectionLostOverlay);
			Until(() => Overlay is ConnectionLostOverlay, 10);
			Run("wait 10");
			Assert.Equal(6, attempts);
		}
		finally { listener.Stop(); }
	}

	[Fact]
	public void TheOverlaysRetryReconnectsOnlyAfterASocketError()
	{
		Server.BotChallengeTimeoutSeconds = 100;
		StartAtMainMenu();
		string id = Data.player.Id;
		Run("click MainMenuScreenController.OnClickStart");
		Run("click PackDisplayController#1.Click");
		Server.Stop();

		// a request while the server is down: the HTTP error; its retry goes back without connecting
		Run("click PackInfoScreenController.OnClickShowLeaderBoard");
		Until(() => Overlay is ConnectionLostOverlay);
		var overlay = (ConnectionLostOverlay)Overlay;
		Assert.True(overlay.connectionLostPanel.activeSelf);
		Assert.Equal("HTTP_ERROR", Data.gameError.ErrorType);
		Server.Start(Port);
		Run("click ConnectionLostOverlay.ClickReconnect");
		Run("wait 3");
		Assert.IsType<PackInfoScreenController>(Current);

		// a socket that can't connect: the socket error; its retry connects, logs in and searches again
		Server.Stop();
		Data.connectionWaitBeforeRetry = 1;
		Data.connectionDropTimeout = 2;
		Run("click PackInfoScreenController.ChallengeRandomOpponent");
		Until(() => Overlay is ConnectionLostOverlay);
		Assert.True(overlay.timeOutPanel.activeSelf);
		Assert.Equal("WS_ERROR", Data.gameError.ErrorType);
		Server.Start(Port);
		Run("click ConnectionLostOverlay.ClickReconnect");
		Until(() => { lock (Server.State) return Server.State.Challenges.Any(c => c.PlayerId == id); });
		Assert.IsType<ChallengeScreenController>(Current);
	}

	[Fact]
	public void AnOpponentWhoDropsIsGreyedOutAndTheMatchGoesOn()
	{
		Server.BotChallengeTimeoutSeconds = 100;
		Server.LiveAnswerTimeoutSeconds = 1;
		StartAtMainMenu("--speed", "4");
		string id = Data.player.Id;
		var rival = new GameClient(Port, "RIVAL");
		rival.Send(new { command = "CHALLENGE", playerId = rival.Id, language = "en", packId = "music-basics" });
		rival.Next("CHALLENGE_CREATED");
		ChallengeOnFirstPack();
		Assert.Equal("music-basics", Data.selectedPack.Id);
		Until(() => Current is MatchScreenController);
		rival.Next("MATCH_STARTED");
		var m = ServerMatch();
		CardOf(1);
		rival.Answer(m.Id, 1);
		rival.Dispose();
		Until(() => !Data.IsOpponentConnected());

		Run("click CardController.ClickChoice 1");
		Until(() => Cards.Any(c => c.opponentDisconnectedHint.activeSelf));
		Assert.Equal(Color.grey, MatchScreen.opponentProfileName.color);
		for (int round = 2; round <= 5; round++)
		{
			CardOf(round);
			Run("click CardController.ClickChoice 1");
		}
		Until(() => Current is EndMatchScreenController);
		lock (Server.State) Assert.True(Enumerable.Range(2, 4).All(r => m.Answers[rival.Id][r].ChoiceNum == 0));
	}
}
