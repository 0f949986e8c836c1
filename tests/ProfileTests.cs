/*
 * Checks the profile, stats and achievements screens against the server's record after played
 * matches, and renaming on the name screen. PlayBotMatches plays matches with given results for a
 * player, and StartGame reloads the client, so the screens show freshly fetched server data.
 * Screen texts are checked as substrings of the "screen" dump, and achievement lists are compared
 * without regard to order.
 */
using System.Collections.Concurrent;
using System.Linq;
using UnityEngine.UI;
using Xunit;

public class ProfileTests : GameTest
{
	void OpenNameScreen()
	{
		Run("click MainMenuScreenController.OnClickOptions");
		Run("click GameSettingsScreenController.ShowPlayerCustomizationScreen");
		Assert.IsType<PlayerCustomizationScreenController>(Current);
	}

	/// <summary>
	/// Returns the fillAmount of each Image under the chart, in child order.
	/// </summary>
	static float[] Fills(UIPieChart chart) { return chart.GetComponentsInChildren<Image>().Select(i => i.fillAmount).ToArray(); }

	string[] ActiveAchievements()
	{
		// Returns the ids of the achievement items currently shown in the container.
		return ((PlayerAchievementsScreenController)Current).achievementsContainer.GetComponentsInChildren<PlayerAchievementItem>().Select(i => i.id).ToArray();
	}

	[Fact]
	public void ProfileStatsAchievementsAndANewNameShowWhatTheServerHoldsAfterMatches()
	{
		StartAtMainMenu();
		// Two wins, then a loss and a draw, all on Music Basics.
		PlayBotMatches((Data.player.Id, Data.player.AuthToken), "music-basics", "WIN", "WIN", "LOSS", "DRAW");
		StartGame();   // the returning player loads what the server holds
		Until(() => Current is MainMenuScreenController);
		var p = ServerPlayer(Data.player.Id);

		Run("click MainMenuScreenController.OnClickProfile");
		string screen = Run("screen");
		foreach (var line in new[] { "levelText: 3", "playerXP: 45 / 200", "titleText: Groupie", "Pack1/textName: Music Basics", "Pack1/textLevel: 3",
			"packsButton: 2 PACKS", "statsButton: 2 WINS", "achievementsButton: 6 OF 18 ACHIEVEMENTS", "followersSquareButtonCounter: 0", "followeesSquareButtonCounter: 0" })
			Assert.Contains(line, screen);
		// Total XP of 295, shown as level 3 with 45 of 200 points.
		Assert.Equal(295, p.XP);
		Assert.False(((PlayerProfileScreenController)Current).bestPacksContainer.GetChild(1).gameObject.activeSelf);   // Pop Hits, no XP

		Run("click PlayerProfileScreenController.ClickStats");
		screen = Run("screen");
		// The longest win streak is 2, from the two opening wins, and the current streak is 0
		// after the loss and the draw; 2 of 4 matches is 50% won, and 9 of 20 answers is 45%
		// correct.
		foreach (var line in new[] { "lineCurrentWinStreak/Number: 0", "lineLongestWinStreak/Number: 2", "lineCurrentCorrectAnswerStreak/Number: 0",
			"lineLongestCorrectAnswerStreak/Number: 3", "lineTotalExpericeAquired/Number: 295", "linePacksOwned/Number: 2 / 9", "lineDaysPlayed/Number: 1",
			"lineTotalCoinsGained/Number: " + p.SoftGained, "cmTxtWins: 2 WINS", "cmTxtLosses: 1 LOSSES", "cmTxtDraws: 1 DRAWS", "cmTxtHeadline: 4 MATCHES",
			"cmTxtSubline: 50% WON", "caTxtCorrect: 9 CORRECT", "caTxtIncorrect: 11 WRONG", "caTxtHeadline: 20 ANSWERS", "caTxtSubline: 45% CORRECT" })
			Assert.Contains(line, screen);
		var stats = (StatsScreenController)Current;
		// Wins give 2/4 = 0.5, adding the losses gives 3/4 = 0.75, and adding the draws gives 1.
		Assert.Equal(new[] { 1f, 0.75f, 0.5f }, Fills(stats.chartMatches));   // draws, losses, wins: each slice over the earlier ones
		// The whole ring is 1, and the correct slice is 9/20 = 0.45.
		Assert.Equal(new[] { 1f, 0.45f }, Fills(stats.chartAnswers));

		Run("click ProfileBarController.OnClickBack");
		Run("click PlayerProfileScreenController.ClickAchievements");
		var held = new[] { "level-1", "matches-1", "wins-1", "level-3", "loss-1", "draw-1" };
		Assert.Equal(held.OrderBy(x => x), p.Achievements.OrderBy(x => x));
		Assert.Equal(held.OrderBy(x => x), ActiveAchievements().OrderBy(x => x));
		Run("click PlayerAchievementsScreenController.ClickLockedAchievements");
		// 18 achievements minus the 6 held leaves 12 locked, none of them held.
		Until(() => ActiveAchievements().Length == 12 && !ActiveAchievements().Intersect(held).Any());
		Run("click PlayerAchievementsScreenController.ClickAllAchievements");
		Until(() => ActiveAchievements().Length == 18);
		Run("click PlayerAchievementItem#6.OnClick");   // Debut
		Assert.IsType<AchievementOverlay>(Overlay);
		Assert.Equal("Debut", ((AchievementOverlay)Overlay).achievementTitle.text);

		Run("click ProfileBarController.OnClickOverlayClose");
		Run("click ProfileBarController.OnClickScreenClose");
		OpenNameScreen();
		Run("type PlayerCustomizationScreenController.playerNameInputField Zed Head");
		Run("click PlayerCustomizationScreenController.SaveButtonPressed");
		Until(() => Current is MainMenuScreenController);
		// The server stores the typed name in upper case.
		Assert.Equal("ZED HEAD", ServerPlayer(p.Id).Name);
		Run("click MainMenuScreenController.OnClickProfile");
		Assert.Contains("nameText: ZED HEAD", Run("screen"));
	}

	[Fact]
	public void NameScreenRefusesEmptyTooLongAndTakenNamesAndKeepsAnUnchangedOne()
	{
		// The name "TAKEN" is taken before the player starts, so typing "taken" conflicts with it.
		Remote.NewPlayer(Port, "TAKEN");
		StartAtMainMenu();
		string name = Data.player.Name;
		var requests = new ConcurrentQueue<string>();
		// Records each request the server logs, so the test can count rename requests by their
		// "playerAlias" field.
		Server.Log = requests.Enqueue;
		OpenNameScreen();
		var screen = (PlayerCustomizationScreenController)Current;

		Run("type PlayerCustomizationScreenController.playerNameInputField");
		Run("click PlayerCustomizationScreenController.SaveButtonPressed");
		Assert.True(screen.errorText.enabled);
		Assert.Equal("Come on... Please choose a name!", screen.errorText.text);
		// 21 characters is over the allowed length, so the save is refused without a request.
		Run("type PlayerCustomizationScreenController.playerNameInputField " + new string('A', 21));
		Run("click PlayerCustomizationScreenController.SaveButtonPressed");
		Assert.Equal("This name is too long. Pick a shorter one!", screen.errorText.text);
		// Both the empty and the too-long name were refused by the client alone.
		Assert.DoesNotContain(requests, r => r.Contains("playerAlias"));

		Run("type PlayerCustomizationScreenController.playerNameInputField taken");
		Run("click PlayerCustomizationScreenController.SaveButtonPressed");
		Until(() => screen.errorText.enabled);
		Assert.Equal("This name is already in use. Pick another!", screen.errorText.text);
		// After a refused name the save button stays enabled for another try.
		Assert.True(screen.saveButton.enabled);
		// a name the server refuses as invalid shows the too-long text
		Run("type PlayerCustomizationScreenController.playerNameInputField <b>me</b>");
		Run("click PlayerCustomizationScreenController.SaveButtonPressed");
		Until(() => screen.errorText.enabled);
		Assert.Equal("This name is too long. Pick a shorter one!", screen.errorText.text);
		// None of the refused names changed the server's record.
		Assert.Equal(name, ServerPlayer(Data.player.Id).Name);

		Run("type PlayerCustomizationScreenController.playerNameInputField " + name);
		Run("click PlayerCustomizationScreenController.SaveButtonPressed");
		// Saving the unchanged name returns at once, without waiting for the server.
		Assert.IsType<MainMenuScreenController>(Current);
		// Exactly two rename requests were sent (taken and markup), so neither the client-side
		// refusals nor the unchanged name sent one.
		Assert.Equal(2, requests.Count(r => r.Contains("playerAlias")));
	}

	[Fact]
	public void AnotherPlayersAchievementsFilterAndOpenByTheirs()
	{
		// Bob is created directly on the server and wins one bot match before the client starts.
		var bob = Remote.NewPlayer(Port, "BOB");
		PlayBotMatches(bob, "pop-hits", "WIN");
		StartAtMainMenu();
		Run("click GameManager.ShowFindPlayerScreen");
		// The search is in lower case, and it still finds BOB.
		Run("type FindPlayerScreenController.inputField bob");
		Run("click FindPlayerScreenController.ClickFind");
		Until(() => Current is PlayerProfileScreenController && Overlay == null);
		Run("click PlayerProfileScreenController.ClickAchievements");
		// The list shows Bob's achievements as held on the server, not the player's.
		Assert.Equal(ServerPlayer(bob.Id).Achievements.OrderBy(x => x), ActiveAchievements().OrderBy(x => x));
		Assert.Contains("wins-1", ActiveAchievements());
		Run("click PlayerAchievementItem#2.OnClick");   // Debut: Bob's, not the player's
		Assert.IsType<AchievementOverlay>(Overlay);
		Run("click ProfileBarController.OnClickOverlayClose");
		Run("click PlayerAchievementsScreenController.ClickLockedAchievements");
		// The locked tab shows the 18 achievements minus Bob's.
		Until(() => ActiveAchievements().Length == 18 - ServerPlayer(bob.Id).Achievements.Count);
		Run("click PlayerAchievementItem#1.OnClick");   // locked for Bob
		Assert.Null(Overlay);

		// the own achievements open on the tab chosen last
		Run("click ProfileBarController.OnClickScreenClose");
		Run("click MainMenuScreenController.OnClickProfile");
		Run("click PlayerProfileScreenController.ClickAchievements");
		// Returning to the player's own list keeps the Locked tab: 17 entries, without the
		// player's level-1.
		Until(() => ActiveAchievements().Length == 17 && !ActiveAchievements().Contains("level-1"));
	}
}
