/*
 * Checks following, followers, followees and player search against the in-process server. A second
 * player is made through Remote, given two won bot matches and an extra pack, then found by name;
 * on every follow and unfollow the on-screen counters, Data.player.followees and the server's
 * followee list must change together. Server state is read under its lock because the server runs
 * alongside the game. The search test records the server's request log to show which searches
 * reach the server.
 */
using System.Collections.Concurrent;
using System.Linq;
using Xunit;

public class SocialTests : GameTest
{
	/// <summary>
	/// The cast holds only while a profile screen is current; elsewhere it throws.
	/// </summary>
	PlayerProfileScreenController Profile { get { return (PlayerProfileScreenController)Current; } }

	/// <summary>
	/// Callers pass names in lower case and the screens show them upper-cased, so the search
	/// ignores case.
	/// </summary>
	void Find(string name)
	{
		Run("click GameManager.ShowFindPlayerScreen");
		Run("type FindPlayerScreenController.inputField " + name);
		Run("click FindPlayerScreenController.ClickFind");
	}

	/// <summary>
	/// Locks Server.State because the server may change it while the game runs.
	/// </summary>
	bool Following(string follower, string followee) { lock (Server.State) return ServerPlayer(follower).Followees.Contains(followee); }

	[Fact]
	public void FindFollowAndUnfollowAPlayerThenFollowBackFromTheFollowersList()
	{
		var bob = Remote.NewPlayer(Port, "BOB");
		PlayBotMatches(bob, "pop-hits", "WIN", "WIN");
		// After this the other player owns three packs, shown below as "3 PACKS" and "3 / 9".
		lock (Server.State) ServerPlayer(bob.Id).OwnedPacks.Add("jazz-club");
		StartAtMainMenu();
		string me = Data.player.Id;

		Find("bob");
		Until(() => Current is PlayerProfileScreenController && Overlay == null);
		string screen = Run("screen");
		foreach (var line in new[] { "nameText: BOB", "levelText: 2", "playerXP: 100 / 150", "packsButton: 3 PACKS", "statsButton: 2 WINS", "followersSquareButtonCounter: 0" })
			Assert.Contains(line, screen);
		Assert.True(Profile.followButton.activeSelf && !Profile.unFollowButton.activeSelf && Profile.challengeButton.activeSelf);

		Run("click PlayerProfileScreenController.ClickFollowButton");
		Until(() => Overlay == null);
		Assert.True(Following(me, bob.Id));
		Assert.Contains("followersSquareButtonCounter: 1", Run("screen"));
		Assert.True(Profile.unFollowButton.activeSelf && !Profile.followButton.activeSelf);
		// The local count drops back to 0 on unfollow below.
		Assert.Equal(1, Data.player.followees);

		// Bob's stats and packs, not the player's own
		Run("click PlayerProfileScreenController.ClickStats");
		screen = Run("screen");
		// The stats are the other player's, 200 total XP, since Data.otherPlayer is shown.
		Assert.Contains("lineTotalExpericeAquired/Number: 200", screen);
		Assert.Contains("linePacksOwned/Number: 3 / 9", screen);
		Run("click ProfileBarController.OnClickBack");
		Run("click PlayerProfileScreenController.ClickPacks");
		Assert.Contains("Jazz Club", Run("screen"));
		Run("click ProfileBarController.OnClickBack");

		Run("click PlayerProfileScreenController.ClickUnFollowButton");
		Until(() => Overlay == null);
		Assert.False(Following(me, bob.Id));
		Assert.Contains("followersSquareButtonCounter: 0", Run("screen"));
		Assert.Equal(0, Data.player.followees);

		// Bob follows the player: the followers list shows him with his ring; his row follows back
		Remote.Follow(Port, bob.Id, me);
		Run("click ProfileBarController.OnClickScreenClose");
		Run("click MainMenuScreenController.OnClickProfile");
		Run("click PlayerProfileScreenController.ClickFollowers");
		Until(() => Current is FollowerListScreenController && Overlay == null);
		screen = Run("screen");
		Assert.Contains("followerObj(Clone)/nameText: BOB", screen);
		Assert.Contains("followerObj(Clone)/levelText: 2", screen);
		// The row is kept so its own buttons can be checked after its follow click.
		var row = ((FollowerListScreenController)Current).topList.GetComponentInChildren<FollowPosition>();
		Assert.True(row.followButton.activeSelf);
		Run("click FollowPosition.ClickFollowButton");
		Until(() => Overlay == null);
		Assert.True(Following(me, bob.Id));
		Assert.True(row.unFollowButton.activeSelf && !row.followButton.activeSelf);

		Run("click ProfileBarController.OnClickBack");
		Assert.Contains("followeesSquareButtonCounter: 1", Run("screen"));
		Run("click PlayerProfileScreenController.ClickFollowees");
		Until(() => Current is FolloweeListScreenController && Overlay == null);
		Assert.Contains("followeeObj(Clone)/nameText: BOB", Run("screen"));
		Run("click FollowPosition.OpenOtherPlayerProfile");
		Until(() => Current is PlayerProfileScreenController && Overlay == null);
		// Opening the profile from a followee row sets Data.otherPlayer to that player.
		Assert.Equal(bob.Id, Data.otherPlayer.Id);
		Assert.True(Profile.unFollowButton.activeSelf);
		Assert.Contains("followeesSquareButtonCounter: 1", Run("screen"));
	}

	[Fact]
	public void FindPlayerRefusesAnEmptyNameNamesTheUnknownOneAndOpensTheOwnProfile()
	{
		StartAtMainMenu();
		var requests = new ConcurrentQueue<string>();
		// Every server request is queued so the by-name lookups can be counted.
		Server.Log = requests.Enqueue;
		Run("click GameManager.ShowFindPlayerScreen");
		Run("click FindPlayerScreenController.ClickFind");
		Assert.Contains("errorText: Please enter a name", Run("screen"));

		Find("nobody here");
		Until(() => Overlay == null && Run("screen").Contains("We know no one named <b>NOBODY HERE</b>."));
		Assert.IsType<FindPlayerScreenController>(Current);
		// The empty name sent nothing; only the unknown name made a by-name request.
		Assert.Single(requests, r => r.Contains("by-name"));

		// Searching the own name opens the own profile without fetching another player, so the
		// by-name count stays at one.
		Find(Data.player.Name.ToLower());
		Assert.IsType<PlayerProfileScreenController>(Current);
		Assert.False(Data.fetchOtherPlayer);
		Assert.Contains("nameText: " + Data.player.Name, Run("screen"));
		Assert.Single(requests, r => r.Contains("by-name"));
	}
}
