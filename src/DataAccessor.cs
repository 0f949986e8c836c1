using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DataAccessor
{
    public enum LastScreenStatuses { Profile, Leaderboard, Followers, Followees }
    public delegate void WarmPacksCacheCallback(float index, float count);

    // player / opponent
    public Player player;
    public Player otherPlayer;
    public Player opponent;
    public string opponentId;
    public string opponentName;
    public bool opponentIsBot;
    public bool fetchOtherPlayer;
    public string FacebookId { get { throw null; } }
    public string GameCenterId { get { throw null; } }
    public LinkedIds linkedIds;
    public string languageISOCode;
    public List<string> onlyLocalisedPacksPlayingLanguages;

    // packs
    public Packs packs;
    public Packs otherPlayersPacks;
    public Packlists packlists;
    public Pack selectedPack;
    public Pack customTutorialPack;
    public string tutorialPackId;
    public bool randomPackChosen;
    public List<Pack> featuredPackList;
    public List<Pack> freePackList;
    public List<Pack> FeaturedPackList { get { throw null; } }
    public List<Pack> FreePackList { get { throw null; } }
    public List<Pack> FreeAndFeaturedPackList { get { throw null; } }

    // match
    public Match match;
    public MatchEndedResult result;
    public MatchEndedResult opponentResult;
    public ScoreUpdate opponentScoreUpdate;
    public bool opponenentDisconnected;
    public bool opponenentDisconnectedAndLost;
    public float waitingForOpponentConnectionBackTime;
    public float waitingForOpponentTimeStep;

    // duels
    public bool directMatchLogic;
    public DirectMatch chosenDuel;
    public DirectMatchList directMatchList;
    public DirectMatchList directMatchListHistory;

    // social
    public FolloweesList followeeList;
    public FolloweesList friendsList;
    public FollowersList followersList;
    public VerifiedFollowee verifiedFollowee;

    // leaderboards
    public Leaderboard leaderboard;
    public LeaderboardsPlayer leaderboardPlayer;
    public bool leaderboardFetched;
    public int leaderboardPosition;
    public int leaderboardsTopAmount;
    public bool openLeaderboardsFromSummary;
    public LastScreenStatuses lastFetchedScreen;

    // achievements / rewards
    public AchievementsList allAchievements;
    public Dictionary<string, Reward> currentRewards;
    public List<string> rewardItems;
    public RewardSettings rewardSettings;
    public bool tutorialSecondPartMoneyGiven;

    // connection
    public int callbacksLeft;
    public bool connectionLost;
    public bool connectionBroken;
    public bool fakeDisconnect;
    public float connectionLostFor;
    public float connectionWaitBeforeRetry;
    public float connectionDropTimeout;
    public GameError gameError;

    // branch links
    public string refererId;
    public string giftRedeemCode;
    public bool playerInvitedFromLink;
    public bool playerRewardWithGiftFromLink;
    public bool playerShouldFollowReferer;

    public string GetRewardForAction(string action) { throw null; }
    public bool IsConnected() { throw null; }
    public bool IsOpponentConnected() { throw null; }
    public bool LoggedInWithLinkedId() { throw null; }
    public string PlayerIdToStr(string playerId) { throw null; }
    public bool PlayerLevelledUpAfterMatchBeforeRewardsApplied() { throw null; }
    public int PlayerPointsFromMatch() { throw null; }
    public int PlayerXPFromMatch() { throw null; }
    public void UpdateMatchScore(ScoreUpdate scoreUpdate) { }
    public void WarmPacksCache(WarmPacksCacheCallback onStep, Action onComplete) { }
}
