using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using WebSocketSharp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the game as a player does: the server stand-in in-process on a free port, the host's scenes and typed commands.</summary>
public abstract class GameTest : IDisposable
{
	protected readonly GameServer.Server Server = new GameServer.Server();
	protected readonly int Port;
	protected readonly string Prefs = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
	protected GameHost Host;

	protected GameTest()
	{
		Port = Server.Start(0);
	}

	/// <summary>Starts the host (splash, server settings screen) with extra host arguments.</summary>
	protected void StartHost(params string[] args)
	{
		Host = new GameHost(new[] { "--prefs", Prefs, "--server-port", Port.ToString(), "--speed", "2" }.Concat(args).ToArray());
		Host.Start();
		Assert.True(Host.RunUntil(() => Current is ServerSettingsScreenController, 20), Host.Run("screen"));
	}

	/// <summary>Starts the host and plays through loading to the first screen after it.</summary>
	protected void StartGame(params string[] args)
	{
		StartHost(args);
		Run("click ServerSettingsScreenController.OnClickStart");
		Assert.True(Host.RunUntil(() => GameManager.initialLoadingComplete && !(Current is PreloadScreenController), 60), Host.Run("screen"));
	}

	/// <summary>From a new player's first screen to the main menu (the debug build's tutorial skip).</summary>
	protected void StartAtMainMenu(params string[] args)
	{
		StartGame(args);
		Run("click FirstGameTutorialController.OnPressSkipTutorial");
		Until(() => Current is MainMenuScreenController);
	}

	/// <summary>Bots that come within a second and always answer wrong, for WinBotMatch; set before the start (loading reads them).</summary>
	protected void LosingBots()
	{
		Server.BotChallengeTimeoutSeconds = 1;
		Server.BotCorrectAnswerPct = 0;
	}

	/// <summary>From the pack info screen: a match against a losing bot won up to the end screen, each card answered right once the bot has answered it; duringMatch is typed in round 2.</summary>
	protected void WinBotMatch(string duringMatch = null)
	{
		Run("click PackInfoScreenController.ChallengeRandomOpponent");
		for (int round = 1; round <= 5; round++)
		{
			var card = CardOf(round, () => Data.match.GetAnswer(Data.opponent.Id, round) != null);
			if (round == 2 && duringMatch != null) Run(duringMatch);
			Run("click CardController.ClickChoice " + card.ButtonOf(1));
		}
		Until(() => Current is EndMatchScreenController);
		Assert.Equal(MatchResult.Win, Data.result.Result);
	}

	/// <summary>From the end screen through the rewards to the summary.</summary>
	protected void ToSummary()
	{
		Run("click GameManager.ShowRewardsScreen");
		Run("click RewardsScreenController.OnClickContinue");
		Until(() => Current is SummaryScreenController);
	}

	/// <summary>A player's duel rounds answered right on another device.</summary>
	protected void RemoteAnswers((string Id, string Token) player, string matchId, params int[] rounds)
	{
		using (var client = new GameClient(Port, player)) client.Answers(matchId, rounds);
	}

	/// <summary>A player's bot matches on another device (see GameClient.BotMatches).</summary>
	protected void PlayBotMatches((string Id, string Token) player, string pack, params string[] results)
	{
		using (var client = new GameClient(Port, player)) client.BotMatches(pack, results);
	}

	protected static List<CardController> Cards { get { return GameObject.Find("GameManager").GetComponentsInChildren<CardController>().ToList(); } }

	/// <summary>Waits until the round's card is the only one shown (the last one has gone) and passes the condition.</summary>
	protected CardController CardOf(int round, Func<bool> also = null)
	{
		Until(() => Cards.Count == 1 && Cards[0].RoundNumber == round && (also == null || also()));
		return Cards[0];
	}

	protected ScreenBaseController Current { get { return Accessor.instance == null || Accessor.instance.ScreenViewManager == null ? null : Accessor.instance.ScreenViewManager.CurrentController; } }
	protected OverlayBaseController Overlay { get { return Accessor.instance == null || Accessor.instance.OverlayViewManager == null ? null : Accessor.instance.OverlayViewManager.CurrentController; } }
	protected DataAccessor Data { get { return Accessor.instance.Data; } }

	/// <summary>Runs a typed command; fails on the host's error lines.</summary>
	protected string Run(string command)
	{
		string output = Host.Run(command);
		Assert.False(output.StartsWith("error"), command + ": " + output);
		return output;
	}

	// The console lines (Debug.Log) written while the steps run.
	protected string Logged(Action steps)
	{
		var log = new StringWriter();
		var console = Console.Out;
		Console.SetOut(log);
		try { steps(); } finally { Console.SetOut(console); }
		return log.ToString();
	}

	protected void Until(Func<bool> condition, float seconds = 30)
	{
		Assert.True(Host.RunUntil(condition, seconds), Host.Run("screen"));
	}

	protected GameServer.PlayerRec ServerPlayer(string id)
	{
		lock (Server.State) return Server.State.Players[id];
	}

	public void Dispose()
	{
		Server.Stop();
		try { Directory.Delete(Prefs, true); } catch (IOException) { }
	}
}

public static class CardButtons
{
	/// <summary>The answer button (1..4) that shows a choice number, found by its text.</summary>
	public static int ButtonOf(this CardController card, int choiceNum)
	{
		string text = card.question.GetChoice(choiceNum).Text;
		return Array.FindIndex(new[] { card.choiceText1, card.choiceText2, card.choiceText3, card.choiceText4 }, t => t.text == text) + 1;
	}
}

/// <summary>Other devices and past matches: plain requests to the server stand-in, as NetworkGameService sends them.</summary>
static class Remote
{
	static readonly HttpClient Http = new HttpClient();

	public static JObject Post(int port, string path, object body)
	{
		var content = new StringContent(JObject.FromObject(body).ToString(), Encoding.UTF8, "application/json");
		return JObject.Parse(Http.PostAsync("http://127.0.0.1:" + port + "/lanrilix2/v2" + path, content).Result.Content.ReadAsStringAsync().Result);
	}

	/// <summary>A new account (POST /sessions), renamed when a name is given.</summary>
	public static (string Id, string Token) NewPlayer(int port, string name = null)
	{
		var p = Post(port, "/sessions", new { appVersion = "9.9" });
		string id = (string)p["Id"];
		if (name != null) Assert.Equal("UPDATE_PLAYER", (string)Post(port, "/player/" + id, new { playerAlias = name })["Event"]);
		return (id, (string)p["AuthToken"]);
	}

	public static void Follow(int port, string id, string followee)
	{
		Assert.Equal("PLAYER_FOLLOWED", (string)Post(port, "/player/" + id + "/followship", new { followee })["Event"]);
	}

	/// <summary>A duel on Music Basics that the player calls the opponent out to; its id.</summary>
	public static string CallOut(int port, string id, string opponent)
	{
		return (string)Post(port, "/player/" + id + "/call-out", new { opponent, pack = "music-basics" })["playerMatch"]["Id"];
	}
}

/// <summary>Another player's device (the engine runs one game per process): a raw game-service client, logged in over the WebSocket.</summary>
public class GameClient : IDisposable
{
	public readonly string Id;
	readonly WebSocket socket;
	readonly BlockingCollection<JObject> inbox = new BlockingCollection<JObject>();

	/// <summary>A new account (Remote.NewPlayer) with that name.</summary>
	public GameClient(int port, string name) : this(port, Remote.NewPlayer(port, name)) { }

	public GameClient(int port, (string Id, string Token) player)
	{
		Id = player.Id;
		socket = new WebSocket("ws://127.0.0.1:" + port + "/lanrilix2");
		socket.OnMessage += (s, e) => inbox.Add(JObject.Parse(e.Data));
		socket.Connect();
		Send(new { command = "LOGIN", playerId = Id, authToken = player.Token });
		Next("LOGGED_IN");
	}

	public void Send(object command) { socket.Send(JObject.FromObject(command).ToString()); }

	/// <summary>The next event of one of these kinds (the others before it are passed over).</summary>
	public JObject Next(params string[] events)
	{
		JObject m;
		do Assert.True(inbox.TryTake(out m, 10000), "no " + string.Join(" or ", events)); while (!events.Contains((string)m["Event"]));
		return m;
	}

	/// <summary>An answer of this player, or of the bot of its bot match.</summary>
	public void Answer(string matchId, int round, int choice = 1, string playerId = null)
	{
		Send(new { command = "ANSWER", playerId = playerId ?? Id, matchId, roundNum = round, choiceNum = choice });
	}

	/// <summary>Duel rounds answered right, each once the one before is taken.</summary>
	public void Answers(string matchId, params int[] rounds)
	{
		foreach (int round in rounds) {
			Answer(matchId, round);
			Next("ANSWERED", "MATCH_ENDED");
		}
	}

	/// <summary>Bot matches on a pack, one per result (WIN: 3 right answers to the bot's 1, LOSS: 1 to 3, DRAW: 2 to 2).</summary>
	public void BotMatches(string pack, params string[] results)
	{
		foreach (var result in results) {
			Send(new { command = "CHALLENGE", playerId = Id, language = "en", packId = pack, opponentId = "bot-1" });
			string match = (string)Next("MATCH_STARTED")["Id"];
			int mine = result == "WIN" ? 3 : result == "LOSS" ? 1 : 2;
			for (int round = 1; round <= 5; round++) {
				Answer(match, round, round <= mine ? 1 : 2);
				Answer(match, round, round <= 4 - mine ? 1 : 2, "bot-1");
			}
			Assert.Equal(result, (string)Next("MATCH_ENDED")["Result"]);
		}
	}

	public void Dispose() { socket.Close(); }
}
