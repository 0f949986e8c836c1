/*
 * Checks the per-pack leaderboard screens against the ratings the test server holds. Other
 * players' results are set up before the game starts, either through PlayBotMatches or by writing
 * Server.State directly under its lock. The board is then opened from a match summary or from a
 * pack's info screen. Rows are read from the LeaderboardsPosition components under topList and
 * rendered as "position name score". Server.Log collects the request lines so a test can tell
 * whether the board was fetched.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using UnityEngine.UI;
using Xunit;

public class LeaderboardTests : GameTest
{
	LeaderboardsScreenController Board { get { return (LeaderboardsScreenController)Current; } }
	LeaderboardsPosition[] Rows { get { return Board.topList.GetComponentsInChildren<LeaderboardsPosition>(); } }

	// From the main menu's pack list: the pack's info.
	void OpenPack(string packName)
	{
		Run("click ProfileBarController.OnClickScreenClose");
		Run("click MainMenuScreenController.OnClickStart");
		// Run's click commands take a 1-based index, hence the 1 +; a pack name that is not found
		// gives FindIndex -1 and so index 0.
		int n = 1 + Array.FindIndex(Current.GetComponentsInChildren<PackDisplayController>(), d => d.textName.text == packName);
		Run("click PackDisplayController#" + n + ".Click");
	}

	void OpenLeaderboard(string packName)
	{
		OpenPack(packName);
		Run("click PackInfoScreenController.OnClickShowLeaderBoard");
		Until(() => Current is LeaderboardsScreenController && Overlay == null);
	}

	static string Row(LeaderboardsPosition r) { return r.positionText.text + " " + r.nameText.text + " " + r.scoreText.text; }

	[Fact]
	public void PackLeaderboardListsTheTopByRatingWithTheOwnPositionAndOpensProfiles()
	{
		var ann = Remote.NewPlayer(Port, "ANN");
		var bob = Remote.NewPlayer(Port, "BOB");
		// These results give ANN 1050 and BOB 1010 on Music Basics, and BOB 1025 on Pop Hits, as
		// the rows below expect.
		PlayBotMatches(ann, "music-basics", "WIN", "WIN");
		PlayBotMatches(bob, "music-basics", "WIN", "LOSS");
		PlayBotMatches(bob, "pop-hits", "WIN");
		LosingBots();
		StartAtMainMenu("--speed", "4");
		string me = Data.player.Name;
		var requests = new ConcurrentQueue<string>();
		// From here on every request line is queued, so the checks below can see whether a board
		// was fetched.
		Server.Log = requests.Enqueue;

		// a won bot match on the pack; the summary's button opens the board with the match result's position
		OpenPack("Music Basics");
		WinBotMatch();
		ToSummary();
		// The win gives the player 1025, between ANN's 1050 and BOB's 1010, hence position 2.
		Assert.Equal(2, Data.result.LeaderboardPosition);
		Run("click SummaryScreenController.OnLeaderBoardClick");
		Until(() => Current is LeaderboardsScreenController && Overlay == null);
		Assert.Equal(new[] { "1 ANN 1050", "2 " + me + " 1025", "3 BOB 1010" }, Rows.Select(Row));
		Assert.Equal("2 " + me + " 1025", Row(Board.playerLeaderboardsPosition));
		// The board opened from the summary shows its rows without any /leaderboard/music-basics/
		// request.
		Assert.DoesNotContain(requests, r => r.Contains("/leaderboard/music-basics/"));

		// from the pack info: both answers, then the season, the rows with their pies and the own entry
		OpenLeaderboard("Music Basics");
		// Opened from the pack info, the board is fetched, with the player's id in the path.
		Assert.Contains(requests, r => r.Contains("/leaderboard/music-basics/" + Data.player.Id));
		Assert.Equal(new[] { "1 ANN 1050", "2 " + me + " 1025", "3 BOB 1010" }, Rows.Select(Row));
		string month = DateTime.UtcNow.ToString("MMMM", CultureInfo.InvariantCulture).ToUpperInvariant();
		Assert.Equal("Leaderboard for " + month + " " + DateTime.UtcNow.Year, Board.season.text);
		// each row's pie: draws, losses, wins, each slice over the earlier ones
		Assert.Equal(new[] { 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 0.5f }, Rows.SelectMany(r => r.winRateChart.GetComponentsInChildren<Image>().Select(i => i.fillAmount)));
		Assert.True(Board.playerLeaderboardObj.activeSelf);
		Assert.Equal("2 " + me + " 1025", Row(Board.playerLeaderboardsPosition));

		// The click index counts LeaderboardsPosition components across the whole screen, not only
		// topList's, so the first top row's index is looked up rather than assumed.
		Run("click LeaderboardsPosition#" + (1 + Array.IndexOf(Current.GetComponentsInChildren<LeaderboardsPosition>(), Rows[0])) + ".OpenOtherPlayerProfile");
		Until(() => Current is PlayerProfileScreenController && Overlay == null);
		Assert.Equal(ann.Id, Data.otherPlayer.Id);
		Assert.Contains("nameText: ANN", Run("screen"));

		// no games on the pack: no own position
		OpenLeaderboard("Pop Hits");
		// Only BOB has played Pop Hits so far, so the player has no entry on it.
		Assert.Equal(new[] { "1 BOB 1025" }, Rows.Select(Row));
		Assert.False(Board.playerLeaderboardObj.activeSelf);

		// after a match on it, the summary's button fetches the board again
		OpenPack("Pop Hits");
		WinBotMatch();
		ToSummary();
		Run("click SummaryScreenController.OnLeaderBoardClick");
		Until(() => Current is LeaderboardsScreenController && Overlay == null);
		// Only the name is checked: the player's row is present after the new fetch.
		Assert.Contains(me, Rows.Select(r => r.nameText.text));
	}

	[Fact]
	public void EqualRatingsShareARankAndTheNextRatingSkipsAhead()
	{
		StartAtMainMenu();
		lock (Server.State) {
			// The pack's board is replaced outright, so only the four ratings set here exist on
			// it.
			var board = Server.State.Ratings["pop-hits"] = new System.Collections.Generic.Dictionary<string, GameServer.RatingRec>();
			foreach (var (name, rating) in new[] { ("ANN", 900), ("BEA", 800), ("CID", 700) }) {
				Server.State.Players["x-" + name] = new GameServer.PlayerRec { Id = "x-" + name, Name = name };
				board["x-" + name] = new GameServer.RatingRec { Rating = rating, Win = 1 };
			}
			board[Data.player.Id] = new GameServer.RatingRec { Rating = 800, Loss = 1 };
		}
		OpenLeaderboard("Pop Hits");
		// Equal ratings share a rank and the next one skips ahead: 900 is 1, both 800s are 2, and
		// 700 is 4 because three players rate above it.
		Assert.Equal(new[] { "1 ANN 900", "2 BEA 800", "2 " + Data.player.Name + " 800", "4 CID 700" }, Rows.Select(Row));
		Assert.Equal("2 " + Data.player.Name + " 800", Row(Board.playerLeaderboardsPosition));
	}
}
