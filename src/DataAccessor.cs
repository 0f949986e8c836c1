using System;
using System.Collections.Generic;

/// <summary>
/// The session's state: fields the game reads and writes, and the values derived from them.
/// </summary>
public class DataAccessor
{
	public enum LastScreenStatuses { Profile, Leaderboard, Followers, Followees }
	public delegate void WarmPacksCacheCallback(float index, float count);

	// player / opponent
	Player _player;
	string previousPlayerId;
	/// <summary>
	/// The signed-in player; its id and auth token are stored (PlayerPrefsWrapper) so the next
	/// start resumes it.
	/// </summary>
	public Player player {
		get { return _player; }
		set {
			previousPlayerId = _player.Id;
			// The linked profiles are client-side only: a player from the server keeps the session's ones.
			if (value.facebookProfile == null) value.facebookProfile = _player.facebookProfile;
			if (value.gameCenterProfile == null) value.gameCenterProfile = _player.gameCenterProfile;
			_player = value;
			if (!string.IsNullOrEmpty(value.Id) && !string.IsNullOrEmpty(value.AuthToken)) {
				PlayerPrefsWrapper.PlayerId = value.Id;
				PlayerPrefsWrapper.AuthToken = value.AuthToken;
			}
		}
	}
	public Player otherPlayer;
	public Player opponent;
	public string opponentId;
	public string opponentName;
	public bool opponentIsBot;
	public bool fetchOtherPlayer;
	public string FacebookId { get { return player.facebookProfile != null ? player.facebookProfile.Id : null; } }
	public string GameCenterId { get { return player.gameCenterProfile != null ? player.gameCenterProfile.Id : null; } }
	public LinkedIds linkedIds;
	public string languageISOCode;
	/// <summary>
	/// Languages whose players get only packs localised for them (none).
	/// </summary>
	public List<string> onlyLocalisedPacksPlayingLanguages = new List<string>();

	// packs; setting them gives the tag filter overlay every pack tag
	Packs _packs;
	public Packs packs {
		get { return _packs; }
		set {
			_packs = value;
			TagFilterOverlay.allTags = new HashSet<string>();
			foreach (Pack pack in value.List) TagFilterOverlay.allTags.UnionWith(pack.Tags);
		}
	}
	public Packs otherPlayersPacks;
	public Packlists packlists;
	public Pack selectedPack;
	public Pack customTutorialPack;
	public bool randomPackChosen;
	public List<Pack> featuredPackList;
	public List<Pack> freePackList;

	public string tutorialPackId { get { return packlists.Tutorial; } }

	public List<Pack> FeaturedPackList {
		get { return featuredPackList ?? (featuredPackList = packlists.FeaturedPacksFromAllPacks(packs)); }
	}

	public List<Pack> FreePackList {
		get { return freePackList ?? (freePackList = packlists.FreePacksFromList(packs.List)); }
	}

	public List<Pack> FreeAndFeaturedPackList {
		get {
			var list = new List<Pack>(FeaturedPackList);
			foreach (Pack pack in FreePackList) {
				if (!list.Contains(pack)) list.Add(pack);
			}
			return list;
		}
	}

	// match
	public Match match;
	public MatchEndedResult result;
	/// <summary>
	/// The opponent's side of result.
	/// </summary>
	public MatchEndedResult opponentResult {
		get { return result != null && result.Opponents != null && result.Opponents.Count > 0 ? result.Opponents[0] : null; }
	}
	public ScoreUpdate opponentScoreUpdate;
	public bool opponenentDisconnected;
	public bool opponenentDisconnectedAndLost;
	/// <summary>
	/// Seconds to wait for a disconnected opponent before the next round, polled every
	/// waitingForOpponentTimeStep.
	/// </summary>
	public float waitingForOpponentConnectionBackTime = 10f;
	public float waitingForOpponentTimeStep = 0.5f;

	// duels
	public bool directMatchLogic;
	public DirectMatch chosenDuel;
	public DirectMatchList directMatchList;
	public DirectMatchList directMatchListHistory;

	// social
	public FolloweesList followeeList = new FolloweesList();
	public FolloweesList friendsList;
	public FollowersList followersList;
	public VerifiedFollowee verifiedFollowee;

	// leaderboards
	public Leaderboard leaderboard;
	public LeaderboardsPlayer leaderboardPlayer;
	public bool leaderboardFetched;
	public int leaderboardPosition;
	public int leaderboardsTopAmount = 10;
	public bool openLeaderboardsFromSummary;
	public LastScreenStatuses lastFetchedScreen;

	// achievements / rewards
	public AchievementsList allAchievements;
	public Dictionary<string, Reward> currentRewards;
	/// <summary>
	/// Reward items in the order their overlays are shown.
	/// </summary>
	public List<string> rewardItems = new List<string> { "SOFT_CURRENCY", "HARD_CURRENCY", "PACK" };
	public RewardSettings rewardSettings;
	public bool tutorialSecondPartMoneyGiven;

	// connection
	public int callbacksLeft;
	public bool connectionLost;
	public bool connectionBroken;
	public bool fakeDisconnect;
	public float connectionLostFor;
	/// <summary>
	/// Seconds between reconnect attempts, and the total after which the connection counts as lost.
	/// </summary>
	public float connectionWaitBeforeRetry = 5f;
	public float connectionDropTimeout = 30f;
	public GameError gameError;

	// branch links
	public string refererId;
	public string giftRedeemCode;
	public bool playerInvitedFromLink;
	public bool playerRewardWithGiftFromLink;
	public bool playerShouldFollowReferer;

	public DataAccessor()
	{
		// A stored player (id and auth token) is resumed by the next session; otherwise the player has no id yet.
		string id = PlayerPrefsWrapper.PlayerId, token = PlayerPrefsWrapper.AuthToken;
		_player = new Player();
		if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(token)) {
			_player.Id = id;
			_player.AuthToken = token;
		}
	}

	/// <summary>
	/// The coins the server's action list gives for the action ("0" when unknown).
	/// </summary>
	public string GetRewardForAction(string action)
	{
		return (rewardSettings != null ? rewardSettings.GetReward(action) : 0).ToString();
	}

	public bool IsConnected() { return !connectionLost && !connectionBroken; }

	public bool IsOpponentConnected() { return !opponenentDisconnected; }

	/// <summary>
	/// True when the session answered with another account than the one asked for, found by a
	/// linked Facebook/Game Center id.
	/// </summary>
	public bool LoggedInWithLinkedId()
	{
		return linkedIds.HasIds && player.Id != previousPlayerId;
	}

	public string PlayerIdToStr(string playerId)
	{
		if (playerId == player.Id) return "player " + playerId;
		return (opponentIsBot ? "bot " : "opponent ") + playerId;
	}

	public bool PlayerLevelledUpAfterMatchBeforeRewardsApplied()
	{
		return player.XP + PlayerXPFromMatch() >= player.Level.NextLevelXP;
	}

	public int PlayerPointsFromMatch()
	{
		return result.Score[player.Id];
	}

	public int PlayerXPFromMatch() { return result.SumRewardsByItem("XP"); }

	/// <summary>
	/// Applies an answer's score update to the match; the opponent's is kept for the glow.
	/// </summary>
	public void UpdateMatchScore(ScoreUpdate scoreUpdate)
	{
		match.ApplyScoreUpdate(scoreUpdate);
		if (opponent != null && scoreUpdate.PlayerId == opponent.Id) opponentScoreUpdate = scoreUpdate;
	}

	/// <summary>
	/// Loads every pack's image into TextureCache (bundled TextureStorage art first); onStep after
	/// each, then onComplete.
	/// </summary>
	public void WarmPacksCache(WarmPacksCacheCallback onStep, Action onComplete)
	{
		int count = packs.List.Count, done = 0;
		foreach (Pack pack in packs.List) {
			TextureCache.GetAsSprite(pack.Image, sprite => {
				onStep(done, count);
				if (++done == count) onComplete();
			});
		}
	}
}
