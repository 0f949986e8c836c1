using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;

public class GameManager : MonoBehaviour {

	public StateMachine stateMachine;
	public BackgroundMatchController backgroundMatchController;
	public ProfileBarController profileBar;
	private bool isTutorialFirstMatch = false;
	private bool opponentIsBot { get { return Accessor.Data.opponentIsBot; } set { Accessor.Data.opponentIsBot = value; } }
	private bool postLogin = false;
	private bool refreshDuels = false;

	private bool connectingOverlayComplete;
	private bool branchLogicHandled;
 
	private float connectingOverlayAliveFor;
	private Match matchToResume = null;

	public string version = "1.6.0";

	public float waitBeforeClosingMatch = 1f;
	public float waitBetweenRounds = 3f;
	public float waitBeforeDuelRefresh = 300f;
	public float connectingOverlayMinLength = 1f;
	float connectingOverlayStep = 0.1f;
  
	public Accessor Accessor { get; set; }

	delegate void RedirectDelegate ();
	static RedirectDelegate redirectAction;

	public static bool initialLoadingComplete = false;
	PreloadScreenController preloadScreen;
	public PlayerProfileScreenController profileScreen;
	public CanvasGroup profileScreenCanvas;
  
	public BranchSession branch;
    public GameObject debugPanel;
  
  
  static GameManager instance = null;
  
  private GameServiceConfig currentGameServiceConfig;

	private PreloadScreenController PreloadScreen {
    
		get {
			if (preloadScreen == null) {
				preloadScreen = Accessor.ScreenViewManager.GetController<PreloadScreenController> ();
			}
			return preloadScreen;
		}
    
	}
  
  DateTime? lastBackgroundedTs = null;
  
  static Dictionary<string, int> currencySum;
  static Dictionary<string, int> rewardByID;
  static Dictionary<string, int> rewardByGeneration;
  
  static NotificationListHandler additionalNotificationsHandler = null;

	#region UnityCallbacks
	void Start() {
    
		instance = this;
		Time.timeScale = 1f;
    
		Accessor = new Accessor ();
		Accessor.Data = new DataAccessor ();
    
		Accessor.Settings = GetComponent<SettingsManager>();
		
		Accessor.ScreenViewManager = new ViewManager<ScreenBaseController> (Accessor, transform.Find ("Screens"));
		Accessor.ScreenViewManager.viewChangedEvent += OnScreenChanged;
    
		// Editor and debug builds start on the server settings screen instead of the preload
		// screen.
		if (Application.isEditor || Debug.isDebugBuild) {
			Accessor.ScreenViewManager.Show<ServerSettingsScreenController> ();
		} else {
			Accessor.ScreenViewManager.Show<PreloadScreenController> ();
		}
    
		Accessor.OverlayViewManager = new ViewManager<OverlayBaseController> (Accessor, transform.Find ("Overlays"));
        
		ShareMaster.Accessor = Accessor;
		BranchSession.Accessor = Accessor;
		NotificationBarController.Accessor = Accessor;
		profileBar.Init(Accessor);
		branch.Init();
		
		GetComponent<SNS>().Init();
		
		if (Debug.isDebugBuild) {
			debugPanel.SetActive(true);
			DebugPanel.Accessor = this.Accessor;	
		}
		
		// Message registrations
		Messenger.RegisterForMessage(PaymentWrapper.PaymentMessageType.HardCurrencyPurchase.ToString(), delegate(object obj) {
          
			PaymentWrapper.HardCurrencyPurchaseMessage hcRequest = (PaymentWrapper.HardCurrencyPurchaseMessage)obj;
			if (hcRequest.success) {
				ShowConnectingOverlay();
				Accessor.GameService.ReportInAppPurchase (hcRequest, Accessor.Data.player.Id, PaymentWrapper.CurrencyType.HARD.ToString()); 
			} else {
				Accessor.OverlayViewManager.Show<PurchaseOverlay> ();
				Accessor.OverlayViewManager.GetController<PurchaseOverlay> ().Show (false);
			}
            
		});
		
		Messenger.RegisterForMessage(SocialWrapper.SocialMessageType.Login.ToString(), delegate(object obj) {
			SocialWrapper.SocialMessage fbRequest = (SocialWrapper.SocialMessage)obj;
			if (fbRequest.success) {
				Accessor.Data.player.facebookProfile = new ProfilePrototype (fbRequest.profile);
				CustomDebug.LogInfo("FBProfile: " + Accessor.Data.player.facebookProfile);
				postLogin = true;
				// Rebuilds the game service, so the session is created again with the new Facebook
				// link. postLogin makes the next session creation do a full reload.
				RunGameWithConfig (currentGameServiceConfig);
			} else {
				HideConnectingOverlay ();
			}
        
		});
		
		Messenger.RegisterForMessage(SocialWrapper.SocialMessageType.ShareComplete.ToString(), delegate(object obj) {
			SocialWrapper.SocialMessage shareComplete = (SocialWrapper.SocialMessage)obj;
			if (shareComplete.success) {
				ShareMaster.shareSuccess = true;
				if(ShareMaster.actionToReport == "INVITATION_SHARED") {
					HideConnectingOverlay();
					Accessor.OverlayViewManager.Show<ShareCompleteOverlay> ();
				} else {
					Accessor.GameService.ReportPlayerAction (Accessor.Data.player.Id, ShareMaster.actionToReport);
				}

				SegmentAnalytics.SendShared(ShareMaster.actionToReport, ShareMaster.sharePlatform.ToString());
			} else {
				ShareMaster.shareSuccess = false;
				HideConnectingOverlay ();
				Accessor.OverlayViewManager.Show<ShareCompleteOverlay> ();
			}
		});
    
		// Message registrations
		Messenger.RegisterForMessage(GameCenterWrapper.GameCenterMessageType.Authenticate.ToString(), delegate(object obj) {
			GameCenterWrapper.GameCenterMessage gcRequest = (GameCenterWrapper.GameCenterMessage)obj;
			if (gcRequest.user != null) {
				Accessor.Data.player.gameCenterProfile = new ProfilePrototype (gcRequest.user);
				CustomDebug.LogInfo("GCProfile: " + Accessor.Data.player.gameCenterProfile);
			}
			// Session creation waits for the Game Center result and runs whether or not a user
			// came back.
			CreateSession ();
		});
    
	}
    
	void OnDestroy () {
		Accessor.ScreenViewManager.viewChangedEvent -= OnScreenChanged;
		if (this.Accessor.GameService != null) {
			this.Accessor.GameService.Destroy ();
		}
	}

	/// <summary>
	/// Backgrounding records the time and stores a BACKGROUND_APP error for the current screen to
	/// act on.
	/// </summary>
	void OnApplicationPause (bool isPaused) {
		if (isPaused) {
			lastBackgroundedTs = DateTime.UtcNow;
			CustomDebug.Log("App backgrounded at " + ((DateTime)lastBackgroundedTs).ToString("u"));
			this.Accessor.Data.gameError = new GameError("BACKGROUND_APP", GameError.Types.WS_ERROR, "App backgrounded");
			this.Accessor.ScreenViewManager.CurrentController.OnBackgrounded();
		} else {
			DateTime now = DateTime.UtcNow;
			int? secondsInBackground = null;
			if (lastBackgroundedTs != null) {
				// The cast truncates, so 90.7 seconds becomes 90. The value stays null if no pause
				// was recorded first.
				secondsInBackground = (int)now.Subtract((DateTime)lastBackgroundedTs).TotalSeconds;
			}
			CustomDebug.Log("App foregrounded at " + now.ToString("u") +
				(secondsInBackground != null ? "; backgrounded for " + secondsInBackground + " seconds" : string.Empty));
			if (this.Accessor != null && this.Accessor.ScreenViewManager != null) {
				ScreenBaseController controller = this.Accessor.ScreenViewManager.CurrentController;
				if (controller != null) {
					controller.OnForegrounded(secondsInBackground);
				}
			}
			// Resets link handling and restarts the Branch session, so a link that reopened the
			// app is evaluated again.
			branchLogicHandled = false;
            
			Branch.logout ();
			branch.Init ();
		}
	}
	
	void Update() {
		if(refreshDuels) {
			refreshDuels = false;
			// The coroutine is started by name so that this StopCoroutine call can stop it. Any
			// new refresh request restarts the timer rather than adding a second loop.
			StopCoroutine("RefreshDuelsInBackgroundLoop");
			StartCoroutine("RefreshDuelsInBackgroundLoop");
		}
	}
	#endregion
  
//GAME LOGIC
  
    /// <summary>
	/// Runs the game with config.
	/// </summary>
	public void RunGameWithConfig (GameServiceConfig gameServiceConfig) {
      
		currentGameServiceConfig = gameServiceConfig;
      
		// State machine handlers and analytics are set up only before the first load finishes. The
		// game service is rebuilt on every call.
		if (!initialLoadingComplete) {
			InitStateMachine ();
		}
      
		InitGameService (gameServiceConfig);
		
		if (!initialLoadingComplete) {
			SegmentAnalytics.Initialize(Accessor);
		}
      
		GameCenterWrapper.Init ();
	}
  
	public void UpdatePlayerNameSuccess () {
		Accessor.ScreenViewManager.Show<MainMenuScreenController> ();
	}
   

//APP FACILITATEDTASKS
 
  /// <summary>
  /// Shows the connecting overlay and connects for a random pack challenge 
  /// </summary>
  public void SendRandomPackChallenge () {
    ShowConnectingOverlay ();
    isTutorialFirstMatch = false;
    Accessor.Data.randomPackChosen = true;
    SegmentAnalytics.packSelectionStatus = SegmentAnalytics.PACK_SELECTION_RANDOM;
    Accessor.GameService.Connect ();
  }

  /// <summary>
  /// Shows the connecting overlay and starts match between two players.
  /// </summary>
  public void StartDuel () {
    ShowConnectingOverlay ();
    opponentIsBot = false;                             // Make sure we're playing against humans
    Accessor.GameService.Connect ();
    SegmentAnalytics.packSelectionStatus = SegmentAnalytics.PACK_SELECTION_CHOSEN;
    SegmentAnalytics.SendDirectMatchEvent(SegmentAnalytics.DirectMatchEvent.Played, Accessor.Data.chosenDuel, 0);
  }
  
//STATE SWITCH (SCREEN) METHODS

	/// <summary>
	/// Shows the home screen.
	/// </summary>
	public void ShowHomeScreen () {
		Accessor.ScreenViewManager.Show<MainMenuScreenController> ();
	}

	/// <summary>
	/// Sends the first game tutorial challenge.
	/// </summary>
	public void SendTutorialChallenge () {
		isTutorialFirstMatch = true;
		Accessor.GameService.Connect ();
	}

	/// <summary>
	/// Shows the rewards screen. Should only be shown after unlocking a new pack.
	/// </summary>
	public void ShowRewardsScreen () {
		Accessor.ScreenViewManager.Show<RewardsScreenController> ();
	}
  
  /// <summary>
  /// Shows the profile screen
  /// </summary>
  public void ShowPlayerProfileScreen () {
    Accessor.ScreenViewManager.Show<PlayerProfileScreenController> ();
  }

	/// <summary>
	/// Shows the store screen (challenge state).
	/// </summary>
	public void ShowStoreScreen () {
		Accessor.ScreenViewManager.Show<StoreScreenController> ();
	}
  
  /// <summary>
  /// Shows the game settings screen.
  /// </summary>
  public void ShowGameSettingsScreen () {
    Accessor.ScreenViewManager.Show<GameSettingsScreenController> ();
  }
  
  /// <summary>
  /// Shows the find player screen.
  /// </summary>
  public void ShowFindPlayerScreen () {
    Accessor.ScreenViewManager.Show<FindPlayerScreenController> ();
  }
  

//LOCAL STATE SWITCH (SCREEN) METHODS (IN-SCREEN STATES)

	/// <summary>
	/// Transitions to RoundInProgess state
	/// </summary>
	public void TransitionToRoundInProgress () {
		StateMachineTransition (GameState.RoundInProgress);
	}

	/// <summary>
	/// Transitions to MatchEnded state
	/// </summary>
	public void TransitionToMatchEnded () {
		StateMachineTransition (GameState.MatchEnded);
	}

  /// <summary>
  /// Transitions to ChangingPlayerProfile state
  /// </summary>
  public void TransitionToChangingPlayerProfile () {
    Accessor.ScreenViewManager.Show<PlayerCustomizationScreenController> ();
  }
  
//OVERLAYS

	/// <summary>
	/// Shows the connecting overlay.
	/// </summary>
	public void ShowConnectingOverlay () {
		StartCoroutine ("DisplayConnectingOverlay");
	}
	
	/// <summary>
	/// Only sets a flag. The overlay disappears at the next tick of DisplayConnectingOverlay, and
	/// never before the minimum length is up.
	/// </summary>
	public void HideConnectingOverlay () {
		connectingOverlayComplete = true;
	}
    
  // Shows the profile bar with balance
  public void UpdateProfileBar () {
    profileBar.UpdateDisplay ();
  }

	/// <summary>
	/// Shows the redeem code overlay.
	/// </summary>
	public void ShowRedeemCodeOverlay () {
		Accessor.OverlayViewManager.Show<RedeemCodeOverlay> ();
	}
  
	/// <summary>
	/// Shows the invite a friend overlay.
	/// </summary>
	public void ShowInviteOverlay () {
		Accessor.OverlayViewManager.Show<InviteOverlay> ();
	}

//BACKEND FACILITATED TASKS

  /// <summary>
  /// Sends the challenge: shows the connecting overlay and connects to the game service.
  /// </summary>
  public void SendChallenge () {
    ShowConnectingOverlay ();
    isTutorialFirstMatch = false;
    Accessor.GameService.Connect ();
  }

  /// <summary>
  /// Creates a Facebook session.
  /// </summary>
  public void CreateFacebookSession () {
    ShowConnectingOverlay ();
    ShareMaster.actionToReport = "FACEBOOK_CONNECTED";
    SocialWrapper.CreateFacebookSession ();
  }

  /// <summary>
  /// Wait <connectionDropTimeout> seconds till <connectionWaitBeforeRetry> attempts are exhausted. Reconnect attempt will be made after 
  /// after every wait interval.
  /// If we are still not able to connect, we will display connection error alert.
  /// </summary>
  public void Reconnect () {
    // Retries the connection every connectionWaitBeforeRetry seconds and adds each wait to
    // connectionLostFor. With a wait of 5 and a drop timeout of 30, it makes six connect attempts
    // (at 0, 5, …, 25 s) and gives up when the total reaches 30.
    CustomDebug.LogError ("Connection has been lost for " + Accessor.Data.connectionLostFor + " seconds, restoring...");
    Accessor.GameService.Connect ();
    Wait.Run (Accessor.Data.connectionWaitBeforeRetry, delegate () {
      Accessor.Data.connectionLostFor += Accessor.Data.connectionWaitBeforeRetry;
      // Giving up sets connectionBroken, and the Disconnected handler then ignores further
      // disconnects. The chain also stops without an overlay once connectionLost is cleared by
      // OnConnect, OnPong or MatchResumed.
      if (Accessor.Data.connectionLostFor >= Accessor.Data.connectionDropTimeout) {
        Accessor.Data.connectionBroken = true;
       	Accessor.OverlayViewManager.Show<ConnectionLostOverlay> ();
      } else if (Accessor.Data.connectionLost) {
        Reconnect();
      }
    });
  }
  
  /// <summary>
  /// Initiate leaderboards data fetch for packid given.
  /// 2 new calls are made for leaderboards and player leaderboards data. These calls are queued by signing the callbackLeft
  /// counter to 2. These counters are decremented at respective callback handler
  /// </summary>
  /// <param name="packId">Pack identifier.</param>
  public void InitFetchLeaderboards (string packId) {
    ShowConnectingOverlay ();
    Accessor.Data.leaderboardFetched = false;
    Accessor.Data.openLeaderboardsFromSummary = false;
    Accessor.GameService.FetchLeaderboards (packId, Accessor.Data.leaderboardsTopAmount);
    Accessor.GameService.FetchPlayerLeaderboards (packId, Accessor.Data.player.Id);
    // Both leaderboard callbacks decrement this counter, and the screen opens when it reaches
    // zero. The counter is set after the requests are sent, which relies on the callbacks arriving
    // later.
    Accessor.Data.callbacksLeft = 2;
  }
  
  /// <summary>
  /// Initiate player data fetch for the playerId given. Given player data, 2 new calls are made for player and
  /// player's pack data fetch. These calls are queued by signing the callbackLeft
  /// counter to 3. These counters are decremented at respective callback handler.
  /// if function receives player isCached 
  /// </summary>
  /// <param name="playerId">Player identifier.</param>
  public void InitFetchOtherPlayerProfile (string playerId) {
    InitFetchOtherPlayerProfile (playerId, false);
  }
  
  /// <summary>
  /// Initiate player data fetch for the playerId given. Given player data, 2 new calls are made for player and
  /// player's pack data fetch. These calls are queued by signing the callbackLeft
  /// counter to 3. These counters are decremented at respective callback handler.
  /// if function receives player isCached 
  /// </summary>
  /// <param name="playerId">Player identifier.</param>
  public void InitFetchOtherPlayerProfile (string playerId, bool playerAlreadyFetched) {
    if (playerAlreadyFetched) {
      // Only the packs and followee-check callbacks will arrive, because the player data was
      // already fetched by name.
      Accessor.Data.callbacksLeft = 2;
    } else {
      ShowConnectingOverlay ();
      Accessor.GameService.FetchPlayer (playerId);
      // Three callbacks are expected: player, packs and followee check. Each one decrements the
      // counter and calls OpenOtherPlayersProfile.
      Accessor.Data.callbacksLeft = 3;
    }
    
    // While this flag is set, the player and packs callbacks fill the other-player fields instead
    // of this player's own data. It is cleared by OpenThisPlayerProfile and
    // OpenAchievements(true).
    Accessor.Data.fetchOtherPlayer = true;
    Accessor.GameService.FetchPacks (playerId, Accessor.Data.languageISOCode);
    Accessor.GameService.VerifyFollowee (Accessor.Data.player.Id, playerId);
  }
  
  /// <summary>
  /// Initiate API call for fetching match result
  /// </summary>
  public void InitFetchMatchResult (string matchId) {
  	ShowConnectingOverlay ();
  	Accessor.Data.directMatchLogic = true;
  	Accessor.GameService.GetMatch(matchId, Accessor.Data.player.Id, true, Accessor.Data.languageISOCode);
  }
  
#region Duel Method For Game Manager

	public void OpenDuels()
	{
		Accessor.ScreenViewManager.Show<DuelsScreenController>();
	}
  
	public void SendDuel(Player opponent)
	{
    Dictionary<string, string> data = new Dictionary<string, string>();
    data.Add("id", opponent.Id);
    data.Add("name", opponent.Name);
    data.Add("avatarURL", opponent.avatarURL);
    SendDuel(data);
  }
  
	public void SendDuel(Dictionary<string, string> opponentData)
	{	
		// Check if there is any ongoing match with same player
		if (DirectMatch.ongoingMatches.ContainsKey(opponentData["id"])) {
			// ongoingMatches is keyed by opponent ID, so only one duel per opponent can be open.
			NotificationBarController.ShowNotification(NotificationType.MatchAlreadyInProgress, opponentData["name"], opponentData["avatarURL"]);
		} else {
			Accessor.Data.directMatchLogic = true;
			Accessor.Data.opponentId = opponentData["id"];
			Accessor.Data.opponentName = opponentData["name"];
			Accessor.ScreenViewManager.Show<PackChooseScreenController>();
		}
	}
  
	public void RefreshDuels(bool openDuelsScreen = false)
	{
		// Forces the duels screen to reload, starting on the active filter.
		DuelsScreenController.preloaded = false;
		DuelsScreenController.lastFilter = DuelFilter.Active;
		if (openDuelsScreen) {
			OpenDuels();
		} else { 
			RefreshDuelsInBackground();
		}
	}
  
	public void RefreshDuelsInBackground()
	{
		refreshDuels = true;
	}
  
#endregion
  
#region After Fetch Screen Procedures
  
  /// <summary>
  /// Opens the leaderboards screen only if both leaderboards and player leaderboards player are fetched (callbackLeft counter is 0)
  /// Once both data have been fetched, value of player leaderboards gamesPlayed is checked to see if player gasn't yet played with
  /// chosen pack. If no playes, leaderboard position is hidden. Leaderboard position indicatr however is visible if player
  /// has played before and leaderboards position is updated to the player's current leaderboard position.
  /// </summary>
  public void OpenLeaderboards () {
    OpenLeaderboards (true);
  }
  
  /// <summary>
  /// Same as OpenLeaderboards() without input parameter except its leaderboard position is derived from match end result.
  /// E.g. when player has just finished the match, showing leaderboard should hint leaderboard position from last match score result
  /// </summary>
  /// <param name="fromSummaryScreen"> to tell wether leaderboard has been invoked from summary screen from last match user has played</param>
  public void OpenLeaderboards (bool fromSummaryScreen) {
    // From the summary screen the leaderboard opens at once, using the position from the match
    // result. Otherwise it waits until both fetch callbacks have come in.
    if (fromSummaryScreen || Accessor.Data.callbacksLeft == 0) {
      HideConnectingOverlay ();
      Accessor.Data.lastFetchedScreen = DataAccessor.LastScreenStatuses.Leaderboard;
      Accessor.ScreenViewManager.Show <LeaderboardsScreenController> ();
    }
    
    if (fromSummaryScreen) {
      Accessor.Data.leaderboardPosition = Accessor.Data.result.LeaderboardPosition;
      Accessor.ScreenViewManager.GetController<LeaderboardsScreenController> ().UpdatePlayerLeaderboardsPosition (Accessor.Data.player.Name, Accessor.Data.result.LeaderboardRating.ToString());
    } else if (Accessor.Data.callbacksLeft == 0) {
      // A player with no games in this pack has no meaningful position, so the position row is
      // hidden.
      if (Accessor.Data.leaderboardPlayer.gamesPlayed != 0) {
        Accessor.Data.leaderboardPosition = Accessor.Data.leaderboardPlayer.position;
        Accessor.ScreenViewManager.GetController<LeaderboardsScreenController> ().UpdatePlayerLeaderboardsPosition (Accessor.Data.player.Name, Accessor.Data.leaderboardPlayer.rating.ToString());
      } else {
        Accessor.ScreenViewManager.GetController<LeaderboardsScreenController> ().HideLeaderboardPosition ();
      }
    }
  }
  
  public void OpenAchievements(bool resetToThisPlayer = false) {
    if (resetToThisPlayer){
      Accessor.Data.fetchOtherPlayer = false;
    }
    Accessor.ScreenViewManager.Show<PlayerAchievementsScreenController>();
  }

  /// <summary>
  /// Opens the other players profile.
  /// </summary>
  public void OpenOtherPlayersProfile () {
    if (Accessor.Data.callbacksLeft == 0) {
      Accessor.Data.lastFetchedScreen = DataAccessor.LastScreenStatuses.Profile;
      Accessor.ScreenViewManager.Show<PlayerProfileScreenController> ();
    }
  }

  /// <summary>
  /// Opens the profile screen of this player.
  /// </summary>
  public void OpenThisPlayerProfile () {
    Accessor.Data.fetchOtherPlayer = false;
    Accessor.Data.lastFetchedScreen = DataAccessor.LastScreenStatuses.Profile;
    Accessor.ScreenViewManager.Show<PlayerProfileScreenController> ();
  }
  
  /// <summary>
  /// Opens the friend list screen.
  /// </summary>
  public void OpenFolloweesScreen () {
    HideConnectingOverlay();
    Accessor.Data.lastFetchedScreen = DataAccessor.LastScreenStatuses.Followees;
    Accessor.ScreenViewManager.Show<FolloweeListScreenController> ();
  }
  
  /// <summary>
  /// Opens the friend list screen.
  /// </summary>
  public void OpenFollowersScreen () {
    HideConnectingOverlay();
    Accessor.Data.lastFetchedScreen = DataAccessor.LastScreenStatuses.Followers;
    Accessor.ScreenViewManager.Show<FollowerListScreenController> ();
  }
  
  /// <summary>
  /// Request player's followees (followings) list.
  /// </summary>
  /// <param name="playerId">Chosen player.</param>
  public void InitFetchPlayerFollowees (string playerId) {
    ShowConnectingOverlay ();
    Accessor.GameService.GetFolloweesList (playerId, Accessor.Settings.friendListLength,
                                       Accessor.Settings.friendListSortOrder.ToString(), String.Empty, false);
    
    Accessor.Data.callbacksLeft = 1;
  }
  
  /// <summary>
  /// Request player's followers (liked or followed by list) list.
  /// </summary>
  /// <param name="playerId">Chosen player.</param>
  public void InitFetchPlayerFollowers (string playerId) {
    ShowConnectingOverlay ();
    Accessor.GameService.GetFollowersList (playerId, Accessor.Settings.friendListLength,
                                       Accessor.Settings.friendListSortOrder.ToString(), String.Empty);
    
    Accessor.Data.callbacksLeft = 1;
  }

#endregion
  
//OTHER FUNCTIONALITY
  public void HandleBranchLogic() {
	// Runs at most once per foreground period and only after the initial load, because the calls
	// below need the player ID and game service.
	if (!initialLoadingComplete || branchLogicHandled) {
		return;
	}
	
	if (PlayerPrefsWrapper.PlayerIsNewToTheGame &&
		Accessor.Data.playerInvitedFromLink &&  !String.IsNullOrEmpty (Accessor.Data.refererId)) {
		// Report invite accepted
		ShareMaster.shareType = ShareMaster.ShareTypes.InviteAccepted;
		Accessor.GameService.ReportPlayerActionWithReffererId(Accessor.Data.player.Id, Accessor.Data.refererId, BranchSession.actionToReport);
		branchLogicHandled = true;
	}
	  
	// A gift code from a link is redeemed only when the same link is not an invite.
	if (Accessor.Data.playerRewardWithGiftFromLink && !Accessor.Data.playerInvitedFromLink) {
		GiftFromLink ();
		branchLogicHandled = true;
	}

	if (Accessor.Data.playerShouldFollowReferer) {
		ShareMaster.shareType = ShareMaster.ShareTypes.InviteAccepted;
		FollowReferer ();
		branchLogicHandled = true;
	}
  }
  
  /// <summary>
  /// Follow player with chosen id
  /// </summary>
  /// <param name="playerId">Chosen player.</param>
  public static void FollowPlayer (string playerId, GameObject callerObject = null) {
    Accessor instanceAccessor = instance.Accessor;
    instanceAccessor.GameService.FollowPlayer (instanceAccessor.Data.player.Id, playerId, callerObject);
    instance.ShowConnectingOverlay ();
  }
  
  /// <summary>
  /// UnFollow player with chosen id.
  /// </summary>
  /// <param name="playerId">Chosen player.</param>
  public static void UnFollowPlayer (string playerId, GameObject callerObject = null) {
    Accessor instanceAccessor = instance.Accessor;
    instanceAccessor.GameService.UnFollowPlayer (instanceAccessor.Data.player.Id, playerId, callerObject);
    instance.ShowConnectingOverlay ();
  }
  
  public static void TryToUpdatePushEndpoint() {
	  Accessor accessor = global::Accessor.instance;
	  // Does nothing before loading finishes or while no push endpoint is known. FinishLoading
	  // calls this again once loading is done.
	  if (accessor == null || !initialLoadingComplete || String.IsNullOrEmpty(SNS.endpointArn)) {
		  return;
	  }

	  accessor.GameService.SendUpdatePlayerPushEndpoint(accessor.Data.player.Id, SNS.endpointArn);
  }
  
  public static void StaticLoadingStep (float index, float count) {
    instance.LoadingStep (index, count);
  }
  
  /// <summary>
  /// Schedules action to be performed after game data has been loaded (for the events which occur
  /// earlier).
  /// </summary>
  public static void ScheduleActionAfterLoad(NotificationCallbackType type, IDictionary<string, string> userData) {
    ViewManager<ScreenBaseController> ScreenViewManager = global::Accessor.instance.ScreenViewManager;
    switch (type) {
      case NotificationCallbackType.Duel:
        // userData must contain "event_type" for duels and "accepted_by" for invites. A missing
        // key throws KeyNotFoundException, which for invites happens when the redirect runs. Other
        // callback types leave redirectAction as it was.
        switch (userData["event_type"]) {
          case DirectMatch.EventType.OPENED:
          case DirectMatch.EventType.ANSWERED:
          case DirectMatch.EventType.DECLINED:
            DuelsScreenController.lastFilter = DuelFilter.Active;
            break;
          case DirectMatch.EventType.FINISHED:
            DuelsScreenController.lastFilter = DuelFilter.History;
            break;
        }
        DuelsScreenController.preloaded = false;
        redirectAction = delegate {
          ScreenViewManager.ResetQueue();
          instance.OpenDuels();
        };
        break;
      case NotificationCallbackType.Invite:
        redirectAction = delegate {
          ScreenViewManager.ResetQueue();
          instance.InitFetchOtherPlayerProfile(userData["accepted_by"]);
        };
        break;
    }
      
    // Runs the redirect at once only if loading is done and no match or challenge is on screen.
    // Otherwise FinishLoading runs it later, and a new notification replaces any redirect still
    // waiting.
    if (initialLoadingComplete && !(ScreenViewManager.CurrentController is MatchScreenController)
      && !(ScreenViewManager.CurrentController is ChallengeScreenController)) {
      redirectAction();
      redirectAction = null;
    }
  }
  
//PRIVATE HELPER METHODS
	void CreateSession () {
    
		// Does nothing until RunGameWithConfig has created the game service.
		if (Accessor.GameService == null) {
			return;
		}
    
		Player p = Accessor.Data.player;
		// A session is resumed only with both a player ID and an auth token. Otherwise empty
		// strings request a new player, and any linked IDs let the server recover an existing
		// account.
		bool loggedIn = p != null && p.Id != null && p.AuthToken != null;
		LinkedIds linkedIds = new LinkedIds ();
		if (Accessor.Data.FacebookId != null) {
			linkedIds.Add(LinkedIdType.Facebook, Accessor.Data.FacebookId);
		}
		if (Accessor.Data.GameCenterId != null) {
			linkedIds.Add(LinkedIdType.GameCenter, Accessor.Data.GameCenterId);
		}
		CustomDebug.LogInfo("Creating session for " + (loggedIn ? "player ID " + p.Id : "new player") +
			(linkedIds.HasIds ? "; linkedIds: " + linkedIds : String.Empty));
		Accessor.Data.linkedIds = linkedIds;
		Accessor.GameService.CreateSession (loggedIn ? p.Id : String.Empty,
                                        loggedIn ? p.AuthToken : string.Empty, Accessor.Data.linkedIds, version);
	}
  
	void OnScreenChanged (ViewManager<ScreenBaseController> sm) {
    
		if (sm.CurrentController is MainMenuScreenController) {
			backgroundMatchController.gameObject.SetActive (false);
		} else if (sm.CurrentController is RewardsScreenController) {
			Accessor.ScreenViewManager.GetController<EndMatchScreenController>().HidePopup();
			// The one-second delay gives the end-match popup time to hide before the rewards are
			// shown.
			Wait.Run (1f, delegate() {
				Accessor.ScreenViewManager.GetController<RewardsScreenController> ().ShowRewards ();
			});
		} else if (sm.CurrentController is PlayerCustomizationScreenController) {
			PlayerPrefsWrapper.PlayerHasSeenProfileCustomizationScreen = true;
		}
    
	}   
  
	#region Init methods
  
	/// <summary>
	/// Init the state machine: add handlers and error handlers
	/// </summary>
	void InitStateMachine () {
		
		// Unlocking pack start (check balance)
		stateMachine.AddHandler (GameState.UnlockingPack, delegate() {
			
			// Sends the unlock only if the player can pay the pack price. Otherwise the store is
			// opened.
			if (PaymentWrapper.BuyIfAffordable (Accessor.Data.player, Accessor.Data.selectedPack)) {
				Accessor.GameService.UnlockPack (Accessor.Data.player.Id, Accessor.Data.selectedPack.Id, PaymentWrapper.SelectedCurrencyType.ToString());
				var isFeatured = Accessor.Data.packlists.FeaturedPacksFromAllPacks(Accessor.Data.packs).Contains(Accessor.Data.selectedPack);
				SegmentAnalytics.SendPackUnlocked(isFeatured ? "featured packs" : "locked_packs");
			} else {
				Accessor.ScreenViewManager.Show<StoreScreenController>();
			}
            
		});
      
		// Logged in with server
		stateMachine.AddHandler (GameState.LoggedIn, delegate() {
			
			CustomDebug.LogInfo("LoggedIn");
			
			Accessor.OverlayViewManager.HideCurrent ();
			ScreenBaseController currentScreen = Accessor.ScreenViewManager.CurrentController;

			// A pending duel is fetched and started before any other reconnect case.
			if (Accessor.Data.directMatchLogic) {
				StateMachineTransition (GameState.WaitingForMatch);
				Accessor.GameService.GetMatch (Accessor.Data.chosenDuel.Id, Accessor.Data.player.Id, false, Accessor.Data.languageISOCode);
			} else if (currentScreen is PlayerProfileScreenController || 
				currentScreen is PackScreenController || 
				currentScreen is PackBaseScreenController ||
				currentScreen is FirstGameTutorialController ||
				currentScreen is SummaryScreenController ||
				currentScreen is PackInfoScreenController) {

				// Player was on profile screen when connection was lost: same as logged in on home screen
				CustomDebug.Log("Logged in on home screen");
				
				ChallengeScreenController ccController = Accessor.ScreenViewManager.GetController<ChallengeScreenController>();
				ccController.IsChallengeAccepted = false;
				Accessor.ScreenViewManager.GetController<ChallengeScreenController>().CancelButtonMustBeHidden = isTutorialFirstMatch;
				
				Accessor.ScreenViewManager.Show<ChallengeScreenController>();
				StateMachineTransition (GameState.SendingChallenge);
				
			} else if (currentScreen is ChallengeScreenController) {

				// An accepted challenge already has a match on the server, so it is resumed.
				// Otherwise the challenge is sent again.
				bool isChallengeAccepted = ((ChallengeScreenController)currentScreen).IsChallengeAccepted;
				CustomDebug.Log("Logged in on challenge screen; challenge accepted? " + isChallengeAccepted);
				
				if (isChallengeAccepted) {
					// Player had an open match waiting for an opponent to connect
					Accessor.GameService.ResumeMatch (Accessor.Data.player.Id, Accessor.Data.match.Id);
				} else {
					// Player had sent a challenge, but opponent not found yet (this will never happen if session timeout = 30sec)
					StateMachineTransition (GameState.SendingChallenge);
				}
	        
			} else if (currentScreen is MatchScreenController) {
				// Player had an open match in progress when connection was lost: resume match
				CustomDebug.LogInfo("Logged in on match screen; resuming match: " + Accessor.Data.match);
				Accessor.GameService.ResumeMatch (Accessor.Data.player.Id, Accessor.Data.match.Id);
			} else {
				CustomDebug.LogInfo("Reconnected from somewhere else; retrying last game service command");
				// Any screen not listed above repeats the last game-service command sent before
				// the drop.
				Accessor.GameService.RunLastCommand ();
			}
	        
		});
      
		// Sending challenge
		stateMachine.AddHandler (GameState.SendingChallenge, delegate() {
			
			GameState currentState;
			if (stateMachine.IsState (GameState.SendingChallenge, out currentState)) {
				Accessor.ScreenViewManager.GetController<ChallengeScreenController>().StartSearchAnimation ();

				if (!isTutorialFirstMatch) {
					opponentIsBot = false;
                    
					if (Accessor.Data.randomPackChosen) {
						Accessor.GameService.SendChallenge (Accessor.Data.player.Id, Accessor.Data.languageISOCode, Accessor.Data.onlyLocalisedPacksPlayingLanguages);    
					} else {
						Accessor.GameService.SendChallenge (Accessor.Data.player.Id, Accessor.Data.languageISOCode, Accessor.Data.selectedPack.Id);
					}
                    
					// Wait before sending the challenge to a bot in case no human challenger is found in between
					int delay = BotsManager.Instance.ChallengeTimeoutSecs ();
					CustomDebug.Log("Waiting " + delay + " secs before replacing challenge with a bot match");
					// Runs only if the state is still SendingChallenge when the timeout ends. If a
					// human opponent was found in the meantime, the state has moved on and the bot
					// replacement is skipped.
					Wait.Run (delay, delegate() {
						// Check if still sending challenge
						if (stateMachine.IsState (GameState.SendingChallenge, out currentState)) {
							CustomDebug.Log("Timing out challenge and starting match against bot");
							// The state must become StartingBotMatch before the cancel goes out.
							// OnChallengeCancelled reads this state to choose between starting a
							// bot match and going back to the main menu.
							StateMachineTransition (GameState.StartingBotMatch);
							Accessor.GameService.CancelChallenge (Accessor.Data.player.Id);
						}
					});

				} else if (!Accessor.Data.directMatchLogic) {
					CustomDebug.Log("Sending challenge to a bot in first game tutorial");
					SegmentAnalytics.CompleteTutorial("intro");
					opponentIsBot = true;
					Bot bot = BotsManager.Instance.NextBot ();
					// The tutorial bot challenge is sent three seconds after the search starts.
					// Duels skip the tutorial path.
					Wait.Run (3f, delegate() {
						Accessor.GameService.SendChallenge (Accessor.Data.player.Id, Accessor.Data.languageISOCode, Accessor.Data.selectedPack.Id, bot);
					});
				}    
                
			} else {
				CustomDebug.LogWarning("Not sending challenge in state " + currentState);
			}
            
		});
      
		// Challenge accepted
		stateMachine.AddHandler (GameState.ChallengeAccepted, delegate() {
			Accessor.ScreenViewManager.GetController<ChallengeScreenController>().OpponentFound ();
		});
      
  	
		// Challenge cancelled
		stateMachine.AddHandler (GameState.ChallengeCanceled, delegate() {
			Accessor.ScreenViewManager.Show<MainMenuScreenController> ();
		});
      
		// Starting match (between two players)
		stateMachine.AddHandler (GameState.StartingMatch, delegate() {
			Accessor.ScreenViewManager.Show<MatchScreenController> ();
			Accessor.ScreenViewManager.GetController<MatchScreenController> ().StartMatch (opponentIsBot, BotsManager.Instance.CorrectAnswerPct);
		});
      
		// Round start: show the next card
		stateMachine.AddHandler (GameState.RoundStart, delegate() {
        	Accessor.ScreenViewManager.GetController<MatchScreenController>().ShowNextCard ();
		});
      
		// Waiting for opponent to answer
		stateMachine.AddHandler (GameState.WaitingForOpponent, delegate() {
			
			Accessor.ScreenViewManager.GetController<MatchScreenController> ().topBarController.UpdatePointsBar (Accessor);

			if (!Accessor.Data.opponenentDisconnectedAndLost) { //Don't show hints all the time if opponnent lost connection and closed direct match view
				Accessor.ScreenViewManager.GetController<MatchScreenController> ().ShowWaitingForOpponentHint ();
			}
          
		});
      
		// Waiting for player to answer
		stateMachine.AddHandler (GameState.WaitingForPlayer, delegate() {
          
			Accessor.ScreenViewManager.GetController<MatchScreenController> ().topBarController.UpdatePointsBar (Accessor);
			OpponentGlow ();
          
		});
      
		// Player answered, opponent not yet
		stateMachine.AddHandler (GameState.Answered, delegate() {
          
			CustomDebug.Log("Enter Answered state");
			Accessor.ScreenViewManager.GetController<MatchScreenController> ().topBarController.UpdatePointsBar (Accessor);
			StartCoroutine(runNextRoundIfOpponentConnected());
          
		});
		
		// Reconnected within match
		stateMachine.AddHandler (GameState.MatchResumed, delegate() {

			Accessor.Data.connectionLost = false;
			Accessor.Data.connectionBroken = false;
			Accessor.Data.fakeDisconnect = false;

			// On the challenge screen the resumed match had not started in the UI, so it is
			// started from scratch.
			if (Accessor.ScreenViewManager.CurrentController is MatchScreenController) {
				Accessor.ScreenViewManager.GetController<MatchScreenController> ().ResumeMatch (matchToResume);
			} else if (Accessor.ScreenViewManager.CurrentController is ChallengeScreenController) {
				CustomDebug.Log ("Resuming match in ChallengeScreenController: " + matchToResume);
				Accessor.Data.match = matchToResume;
				StateMachineTransition (GameState.StartingMatch);
			} else {
				CustomDebug.LogWarning ("Do not know how to resume match: " + Accessor.ScreenViewManager.CurrentController);
			}
			matchToResume = null;

		});
		
		// Opponent forfeited so you win
		stateMachine.AddHandler (GameState.MatchForfeited, delegate() {
			
			Accessor.ScreenViewManager.GetController<MatchScreenController> ().EndMatch ();
			Accessor.ScreenViewManager.Show<MainMenuScreenController> ();
		});
      
		// Match ended (round > NUM_ROUNDS_PER_MATCH including timeouts)
		stateMachine.AddHandler (GameState.MatchEnded, delegate() {
          
			CustomDebug.Log("Match ended, disconnecting");
			
			// The false argument matches the one used for the other intended closes (challenge
			// cancelled, duel turn finished), not a lost connection.
			Accessor.GameService.Disconnect (false);
          
			// The match screen ends its own UI. From any other screen, the background match view
			// is turned on. The end screen appears one second later either way.
			if (Accessor.ScreenViewManager.CurrentController is MatchScreenController) {
				Accessor.ScreenViewManager.GetController<MatchScreenController> ().EndMatch ();
			} else {
				backgroundMatchController.gameObject.SetActive (true);
			}
            
			Wait.Run (1f, delegate() {

				Accessor.ScreenViewManager.Show<EndMatchScreenController>();
				
			});
          
		});
      
		// Disconnected, state stays until reconnected or normal disconnect
		stateMachine.AddHandler (GameState.Disconnected, delegate() {

	        // A broken connection has already shown ConnectionLostOverlay, so no new retry chain
	        // is started.
	        if (Accessor.Data.connectionBroken) {
	        	return;
	        }

			if (!Accessor.GameService.HandleConnectionLost) {
				CustomDebug.Log("Disconnected normally, not handling");
				return;
			}
          
			// Stops a second Reconnect chain from starting while one is already counting.
			if (Accessor.Data.connectionLost) {
				// Already disconnected
				return;
			}
          
			Accessor.Data.connectionLost = true;
			Accessor.Data.connectionLostFor = 0;
          
			// A fake disconnect still marks the connection as lost, so later disconnects are
			// ignored, but it starts no retries.
			if (!Accessor.Data.fakeDisconnect) {
				CustomDebug.LogError("Connection broken, trying to restore...");
				Reconnect();
			}
          
		});

	}
  
  void WarmPacksCacheRunFinishLoading () {
    Accessor.Data.WarmPacksCache (new DataAccessor.WarmPacksCacheCallback (LoadingStep), delegate () {
      FinishLoading ();
    });
  }
  
  void FinishLoading () {
    // After the first load only a social login's reload finishes, once: its packs and
    // achievements callbacks both call this.
    if (initialLoadingComplete && !postLogin) return;

    // Reports the pending share action only on the load that follows a social login.
    if (postLogin && ShareMaster.actionToReport != null) {
      Accessor.GameService.ReportPlayerAction(Accessor.Data.player.Id, ShareMaster.actionToReport);
    }
    
    // Reset notifications db so old notifications can be shown after refresh by pull or resumed game
    if (postLogin) {
      // Resetting the last-checked time lets older notifications show again after a login.
      PlayerPrefsWrapper.LastCheckedForNotifications = 0;
    }
      
    postLogin = false;
    
    // Must be set before the calls below. HandleBranchLogic and TryToUpdatePushEndpoint return
    // early while it is false, and ScheduleActionAfterLoad only runs redirects at once after this
    // point.
    initialLoadingComplete = true;
    RefreshDuelsInBackground ();

    if (PlayerPrefsWrapper.PlayerIsNewToTheGame) {
      NotificationBarController.StartNotificationsCoroutine();
      Accessor.ScreenViewManager.Show<FirstGameTutorialController> ();
    } else {
      NotificationBarController.CheckForNotifications();
      if (Accessor.ScreenViewManager.CurrentController is MainMenuScreenController) {
        Accessor.ScreenViewManager.GetController<MainMenuScreenController>().OnEnable();
      } else if (redirectAction != null) {
        redirectAction();
        redirectAction = null;
      } else {
        Accessor.ScreenViewManager.Show<MainMenuScreenController> ();
      }
    }
    
    HandleBranchLogic ();

    TryToUpdatePushEndpoint();
  }

  /// <summary>
  /// Updates the preload screen progress for a pack cache warming step.
  /// </summary>
  void LoadingStep (float index, float count) {
    // Maps cache-warming step index (0 to count−1) onto 0–85. With count = 4, the steps give 17,
    // 34, 51 and 68, so the steps alone never reach 85.
    PreloadScreen.SetPercent (85f * ((index + 1f) / (count + 1f)), 15f);
  }

  /// <summary>
  /// Initialize the game service: create and add listeners
  /// </summary>
  /// <param name="config">Config.</param>
  void InitGameService (GameServiceConfig config) {
    if (Accessor.GameService != null) {
      Accessor.GameService.Destroy ();
    }
    Accessor.GameService = new NetworkGameService(this, config);

    // Session created (pack fetch)
    Accessor.GameService.OnSessionCreated (delegate (Player player) {

      CustomDebug.LogInfo("Created session for player with ID '" + player.Id + "'");
      // A player with no ID yet counts as a new account. Only that case sends the account-created
      // event.
      if (Accessor.Data.player == null || Accessor.Data.player.Id == null) {
        // Create new player
        CustomDebug.LogInfo("Analytics::SendAccountCreated");
        Accessor.Data.player = player;
        SegmentAnalytics.SendAccountCreated ();
      } else {
        // Recovered player
        Accessor.Data.player = player;
      }

      SegmentAnalytics.Identify(Accessor.Data.player);
      AppsFlyer.setCustomerUserID(Accessor.Data.player.Id);
      UpdateProfileBar ();

	  // A player recovered through a linked Facebook or Game Center ID is treated as returning, so
	  // the intro and first-time tutorials are skipped.
	  if (Accessor.Data.LoggedInWithLinkedId()) {
		  CustomDebug.LogInfo ("Player " + player.Name + " (" + player.Id + ") recovered using linked IDs: " + Accessor.Data.linkedIds);
		  PlayerPrefsWrapper.PlayerIsNewToTheGame = false;
		  PlayerPrefsWrapper.PlayerHasSeenProfileCustomizationScreen = true;
		  PlayerPrefsWrapper.PlayerHasSeenPackPurchaseTutorial = true;
      }

      // A full data load runs from the preload screen or after a social login. If the session was
      // rebuilt during a match, the match is resumed. Anywhere else, only the overlay is closed.
      if (Accessor.ScreenViewManager.CurrentController is PreloadScreenController || postLogin) {
            Accessor.GameService.SendUpdatePlayerLanguage (Accessor.Data.player.Id, Accessor.Data.languageISOCode);
            Accessor.GameService.FetchPacks (Accessor.Data.player.Id, Accessor.Data.languageISOCode);
            Accessor.GameService.FetchAchievements(Accessor.Data.languageISOCode);
      } else if (Accessor.ScreenViewManager.CurrentController is MatchScreenController) {
        // Reconnected to a match: resume match
        Accessor.GameService.ResumeMatch (Accessor.Data.player.Id, Accessor.Data.match.Id);
      } else {
        Accessor.OverlayViewManager.HideCurrent ();
      }

    });

    Accessor.GameService.FetchActionList ();

    Accessor.GameService.OnVersionNotSupported (delegate (GameError error) {
      Accessor.OverlayViewManager.Show<VersionNotSupportedOverlay> ();
    });


    // Player fetched
    Accessor.GameService.OnPlayerFetched (delegate (Player player) {

      CustomDebug.Log("Fetched player " + player.Name + " with ID '" + player.Id + "'");

	  // Chooses between the other-player flow and this player's data, based on the
	  // fetchOtherPlayer flag.
	  if (Accessor.Data.fetchOtherPlayer) {
        Accessor.Data.otherPlayer = player;
        Accessor.Data.callbacksLeft -= 1;
        OpenOtherPlayersProfile ();
      } else {
        // A name change is reported only when an earlier name existed, so a player's first name is
        // not counted as a rename.
        if (!String.IsNullOrEmpty(Accessor.Data.player.Name) && !Accessor.Data.player.Name.Equals(player.Name)) {
          // Name changed
          CustomDebug.Log("Name changed from '" + Accessor.Data.player.Name + "' to '" + player.Name + "'");
          SegmentAnalytics.Identify(player);
          SegmentAnalytics.SendUsernameChanged(Accessor.Data.player.Name, player.Name);
          AppsFlyer.setCustomerUserID(player.Id);
        }

        // Update player data (overwriting new with old values doesn't work, that's why new is copied to old)
		Accessor.Data.player.UpdatePlayer(player, false);

        Player me = Accessor.Data.player;
        if (me.facebookProfile != null) {
            string newUrl = Accessor.Data.player.FACEBOOK_AVATAR_URL.Replace("<FACEBOOK_ID>",me.facebookProfile.Id.ToString());
			if (me.facebookProfile.ImageURL != null && me.facebookProfile.ImageURL.Length > 0) {
				// The avatar is updated on the server only when the Facebook-based URL differs
				// from the stored one. This avoids a write on every player fetch.
				if (me.avatarURL == null || me.avatarURL != newUrl) {
					me.avatarURL = newUrl;
					Accessor.GameService.SendUpdatePlayerAvatar (me.Id, newUrl);
				}               
			}
        }
      }
    });

    // Player fetched by name
    Accessor.GameService.OnPlayerFetchedByName (delegate (Player player) {
      Accessor.Data.otherPlayer = player;
      InitFetchOtherPlayerProfile (player.Id, true);
    });

    // Player fetched by name: error
    Accessor.GameService.OnPlayerFetchedByNameError (delegate (string playerName) {
      Accessor.ScreenViewManager.GetController<FindPlayerScreenController> ().OnNotFoundError (playerName);
    });
    
    // Packs fetched: only continue loading packs when all have been fetched from API
    Accessor.GameService.OnPacksFetched (delegate (Packs packs) {
      
      Accessor.ScreenViewManager.GetController<PreloadScreenController>().SetPercent (15f, 0f);

      // Routes to the other-player profile flow. This player's pack list and caches stay
      // untouched.
      if (Accessor.Data.fetchOtherPlayer) {
        Accessor.Data.otherPlayersPacks = packs;
        Accessor.Data.callbacksLeft -= 1;
        OpenOtherPlayersProfile ();
      } else {
        Accessor.Data.packs = packs;
        Accessor.Data.featuredPackList = null;
        Accessor.Data.freePackList = null;
        Accessor.Data.freePackList = null;
      
        PackScreenController.packsSpawned = false;
        TextureCache.packsTotal = packs.List.Count;
      
        // The first pack load warms the texture cache before finishing. Later pack loads, for
        // example after a social login, finish at once.
        if (initialLoadingComplete) {
          FinishLoading ();
        } else {
          WarmPacksCacheRunFinishLoading ();
        }
      }
    });
    
    Accessor.GameService.OnAchievementsFetched(delegate(AchievementsList achievementsList) {
      Accessor.Data.allAchievements = achievementsList;
      // Finishes loading here only after the first load. During the first load, the packs callback
      // drives FinishLoading.
      if (initialLoadingComplete) {
        FinishLoading ();
      }
    });

    Accessor.GameService.OnActionReported (delegate (ActionRewards result) {
      HideConnectingOverlay();
      NotificationBarController.CheckForAchievements(result);
      OverlayBaseController.OnCloseHandler loadRewardHandler = delegate () {
        if (result.Rewards != null && result.Rewards.Count > 0) {
          Accessor.Data.player.Currency = result.Player.Currency;
          UpdateProfileBar();
          
          // currentRewards ends up holding the rewards of the last entry in result.Rewards.
          foreach(KeyValuePair<string, Dictionary<string, Reward>> entry in result.Rewards) {
              Accessor.Data.currentRewards = entry.Value;
          }
          SendMessage ("ShowNextRewardOverlayOrClose");
        }
      };
      // Facebook-connect rewards are applied at once. Other actions apply them when the share
      // overlay closes. Invite-accepted reports show no overlay and apply nothing here.
      if (ShareMaster.actionToReport == "FACEBOOK_CONNECTED") {
        loadRewardHandler();
      } else if (ShareMaster.shareType == ShareMaster.ShareTypes.InviteAccepted) {
      }else {
        Accessor.OverlayViewManager.Show<ShareCompleteOverlay> ();
        SegmentAnalytics.SendPlayerActionRewarded(ShareMaster.shareType.ToString());
        Accessor.OverlayViewManager.GetController<ShareCompleteOverlay>().OnNextClose = loadRewardHandler;
      }
      
    });

    // Leaderboards fetched
    Accessor.GameService.OnLeaderboardsFetched (delegate (Leaderboard leaderboard) {
      Accessor.Data.leaderboard = leaderboard;
      Accessor.Data.callbacksLeft -= 1;

      OpenLeaderboards (Accessor.Data.openLeaderboardsFromSummary);
    });

    // Player leaderboards fetched
    Accessor.GameService.OnPlayerLeaderboardsFetched (delegate (LeaderboardsPlayer leaderboardPlayer) {
      Accessor.Data.leaderboardPlayer = leaderboardPlayer;
      Accessor.Data.callbacksLeft -= 1;

      OpenLeaderboards (Accessor.Data.openLeaderboardsFromSummary);
    });

    Accessor.GameService.OnActionListFetched(delegate(RewardSettings rewardSettings) {
      Accessor.Data.rewardSettings = rewardSettings;
    });

	// Notification list fetched during game run with WebSockets instead of backend POST request (new/resumed session 
	//     calls FetchNotificationList on its own through WebSockets and server replies with GetNotificationListSuccess message)
	Accessor.GameService.OnNotificationListFetched (delegate (NotificationList data) {
      CustomDebug.LogInfo("Fetched notifications list: " + data);
      NotificationBarController.Queue = data.Notifications;
      PlayerPrefsWrapper.LastCheckedForNotifications = NotificationBarController.nextNotificationLastChecked;      
	});
  
	Accessor.GameService.OnPackUnlocked (delegate (PackUnlockedResult result) {
		
		CustomDebug.Log ("Unlocked pack " + result.PackId);
	  
		Accessor.Data.packs.UnlockPack(result.PackId);
		Accessor.Data.player.Currency = result.Currency;
		UpdateProfileBar ();
      
		// Off the pack screen, and before the pack-purchase tutorial was seen, the unlock
		// continues that tutorial. Otherwise the pack detail view is shown unlocked.
		if(!(Accessor.ScreenViewManager.CurrentController is PackScreenController) && ! PlayerPrefsWrapper.PlayerHasSeenPackPurchaseTutorial) {
		// first purchase
		CustomDebug.Log("Pack unlocked from purchase tutorial");
        	Accessor.OverlayViewManager.Show<PackUnlockedOverlay> ();
        	Accessor.OverlayViewManager.GetController<PackUnlockedOverlay>().Show (() => {
          		Accessor.ScreenViewManager.Show<PurchasePackTutorialController>();
          		Accessor.ScreenViewManager.GetController<PurchasePackTutorialController>().DisplaySecondPart();
        	});
        	
	  } else {
		  CustomDebug.Log("Pack unlocked from home screen");
		  //not first purchase
	      Accessor.OverlayViewManager.Show<PackUnlockedOverlay>();
	      Accessor.OverlayViewManager.GetController<PackUnlockedOverlay>().Show();
		  
		  var packDetailVC = Accessor.ScreenViewManager.GetController<PackInfoScreenController>();
		  packDetailVC.Show (PackInfoScreenController.Type.DetailUnlocked, false);
		  Accessor.Data.packlists.Featured.Remove (result.PackId);

	  }	
		  
	  // Set on both paths, so the tutorial branch above runs at most once.
	  PlayerPrefsWrapper.PlayerHasSeenPackPurchaseTutorial = true;
	});


	Accessor.GameService.OnPromoCodeRedeemed (delegate (PromoCodeRedeemedResult result) {
      
      string code = "code " + result.Id + " campaign " + result.CampaignName;
      bool success = result.ErrorMessage == null;
      
      if (success) {
        CustomDebug.Log("Promo code redeemed for " + code);
      } else {
	  	CustomDebug.LogWarning("Failed to redeem promo code for " + code);
      }
      
      Accessor.OverlayViewManager.GetController<RedeemCodeOverlay>().CodeRedeemed(success, result);
	  
	});

	// Connection established
    Accessor.GameService.OnConnect (delegate () {
      
      CustomDebug.Log("Connected to game service");
      Accessor.GameService.Login (Accessor.Data.player.Id, Accessor.Data.player.AuthToken, Accessor.Data.linkedIds, version);

      Accessor.Data.connectionLost = false;
      Accessor.Data.connectionBroken = false;
      Accessor.Data.fakeDisconnect = false;
      
    });

    // Connection lost / disconnected
    Accessor.GameService.OnDisconnect (delegate () {
	  CustomDebug.Log("Disconnected from game service");
      // Disconnected happens after connection or server error
      // - After connection error the state won't change
      // - After server error the state become Disconnected
      if (Accessor.GameService.HandleConnectionLost) {
        // HandleConnectionLost decides whether the drop enters the retry path (Disconnected) or
        // counts as an intended close (NotConnected).
        StateMachineTransition (GameState.Disconnected);
      } else {
        StateMachineTransition (GameState.NotConnected);
      }
    });
    
    // Login: all information (player and packs) loaded server
    Accessor.GameService.OnLogin (delegate (Player player) {
      CustomDebug.LogInfo("Logged in as player " + player.Id);
      StateMachineTransition (GameState.LoggedIn);
	});
    

    

    // Challenge created
    Accessor.GameService.OnChallengeCreated (delegate (ChallengeCreatedResult result) {
      
    	if (result.packId != null) {
			Accessor.Data.selectedPack = Accessor.Data.packs.List.GetByID(result.packId);
      }

    });
    
    // Challenge accepted
    Accessor.GameService.OnChallengeAccepted (delegate (Match match) {
      
      Accessor.Data.match = match;
		Accessor.Data.selectedPack = Accessor.Data.packs.List.GetByID(match.packId);
      SetOpponent(match);
      StateMachineTransition (GameState.ChallengeAccepted);

    });

    // Challenge cancelled
    Accessor.GameService.OnChallengeCancelled(delegate (ChallengeCancelledResult result) {
      // A cancel that answers the bot timeout starts a bot match. Any other cancel returns to the
      // main menu and disconnects.
      if(stateMachine.GetState() == GameState.StartingBotMatch) {
     	// Zero cancelled challenges means nothing was withdrawn. The state stays StartingBotMatch,
     	// and no bot match is sent from here.
     	if (result.NumCancelled > 0) {
          Bot bot = BotsManager.Instance.NextBot ();
          opponentIsBot = true;
          CustomDebug.Log("Challenge cancelled; starting match against bot: " + bot);
          Accessor.GameService.SendChallenge (Accessor.Data.player.Id, Accessor.Data.languageISOCode, Accessor.Data.selectedPack.Id, bot);
        } else {
          CustomDebug.LogWarning("Failed to cancel challenge, probably because it is in the process of being accepted. Waiting longer");
        }
      } else {
        // Store logic
        StateMachineTransition (GameState.ChallengeCanceled);
        Accessor.GameService.Disconnect (false);
      }
    });

    // Score update from you or your opponent, and you might both have answered
    Accessor.GameService.OnScoreUpdate (delegate (ScoreUpdate scoreUpdate) {
      
      string playerId = Accessor.Data.player.Id;
      int round = Accessor.Data.match.GetRoundNumber(playerId);
      CustomDebug.Log("Got score update in round " + round + " of match " + Accessor.Data.match.Id + " against " + Accessor.Data.opponent.Id);

      Accessor.Data.UpdateMatchScore (scoreUpdate);
      
      int currentRound = Accessor.Data.match.GetRoundNumber(playerId);
      // Compares the round number before and after applying the update. If the round moved on, the
      // player's answer closed it, so Answered is used to run the next round. Otherwise the match
      // decides whose turn it is.
      GameState state = currentRound == round ? Accessor.Data.match.GetRoundState(playerId, Accessor.Data.opponent.Id, Accessor.Data.directMatchLogic) : GameState.Answered;
      CustomDebug.Log("Next state in round " + currentRound + " is " + state);
      StateMachineTransition (state);

    }); 

    // Match timed out when our opponent didn't answer in time, also pass score update with same data as OnScoreUpdate
    Accessor.GameService.OnAnswerTimeout (delegate (ScoreUpdate scoreUpdate) {

      // Only duels react to an answer timeout. In that case the duel is restarted through
      // StartDuel.
      if (!Accessor.Data.directMatchLogic) {
        return;
      }
      
      StartDuel ();
      
    });
    
    // Reconnected to match
    Accessor.GameService.OnMatchResumed (delegate (Match match) {
      // Stored for the MatchResumed handler, which uses it and then clears it.
      matchToResume = match;
      StateMachineTransition (GameState.MatchResumed);
    });

    // Match has fully completed, contains updated ratings
    Accessor.GameService.OnMatchEnded (delegate (MatchEndedResult result) {
        Accessor.Data.result = result;
        Accessor.Data.leaderboardFetched = false;

        // The background duel refresh is requested before the MatchEnded state is entered.
        if (Accessor.Data.directMatchLogic) {
          RefreshDuels ();
        }
      
        StateMachineTransition (GameState.MatchEnded);
    });
    
    // Direct match ended result (from single match API call)
    Accessor.GameService.OnMatchResultFetched (delegate (MatchEndedResult result) { 
      Accessor.Data.result = result;
      HideConnectingOverlay ();
      
      backgroundMatchController.gameObject.SetActive (true);
      Accessor.ScreenViewManager.Show<EndMatchScreenController>();
    });

    // Match fetched with single match API call
    Accessor.GameService.OnMatchFetched (delegate (Match match) {
        
        if (Accessor.Data.directMatchLogic) {
            Accessor.Data.match = match;
            Accessor.Data.selectedPack = Accessor.Data.packs.List.GetByID(match.packId);
            SetOpponent(match);
            
            // Show challenge screen, with opponent already found
            ChallengeScreenController cCS = Accessor.ScreenViewManager.GetController<ChallengeScreenController> ();
            cCS.CancelButtonMustBeHidden = true;
            Accessor.ScreenViewManager.Show<ChallengeScreenController> ();
            cCS.StartDirectMatch();
        }
      
    });

	Accessor.GameService.OnDeposit (delegate (Currencies currencies) {
		Accessor.Data.player.Currency = currencies;
		UpdateProfileBar ();
	});

    Accessor.GameService.OnPong (delegate () {
      
      Accessor.Data.connectionLost = false;
      Accessor.Data.connectionBroken = false;
      Accessor.Data.fakeDisconnect = false;
      
    });

    Accessor.GameService.OnOpponentConnectionStateChanged (delegate (bool value) {
        Accessor.Data.opponenentDisconnected = value;
	});
    Accessor.GameService.OnError (delegate (GameError error) {
      CustomDebug.LogWarning ("Game service error: " + error);
      
      Accessor.Data.gameError = error;
      // HTTP errors show the lost-connection overlay. WebSocket errors enter Disconnected and may
      // start reconnecting. Other errors are handled by the command that failed.
      if(error.ErrorType.Equals(GameError.Types.HTTP_ERROR)) {
        Accessor.OverlayViewManager.Show<ConnectionLostOverlay> ();
      } else if(error.ErrorType.Equals(GameError.Types.WS_ERROR))  {
        StateMachineTransition (GameState.Disconnected);
      } else {
        switch(error.Command) {
        case GameCommand.UPDATE_PLAYER:
          Accessor.ScreenViewManager.GetController<PlayerCustomizationScreenController> ().ChangingPlayerProfileError (Accessor.Data.gameError);
          break;
        case GameCommand.CREATE_SESSION:
          Accessor.OverlayViewManager.Show<AuthenticationFailedOverlay>();
          break;
        default:
          CustomDebug.LogError ("Unhandled error: " + error);
          break;
        }
      }
    });
		
    Accessor.GameService.OnDirectMatchListFetched (delegate (DirectMatchList matches, bool activeDuelsFetched) {
	  
      bool updateDuelsButtonMarker = false;
      if (activeDuelsFetched) {
        // Only an active-list fetch rebuilds ongoingMatches. A history fetch leaves it as it was.
        DirectMatch.ongoingMatches = new Dictionary<string, DirectMatch> ();
      }
	
      bool matchIsReady;
      List<DirectMatch> matchesToBeRemoved = new List<DirectMatch> ();
      foreach (DirectMatch match in matches.List) {
		  
        if (match.matchState == MatchState.DECLINED) {
          matchesToBeRemoved.Add (match);
          continue;
        }
		
        match.MergeMetadata(true);
	
        // If match is waiting for player to answer or for player to accept a match
        matchIsReady = match.state == DirectMatchState.UNDEFINED ||
	      (match.matchState == MatchState.ACCEPTED && match.IsDirectMatchReady (Accessor.Data.player.Id)) || //MatchState.ACCEPTED is returned even if player has all rounds played and waits for opponent to complete theirs
	      match.isRoundTimeout;

        // The duels button marker shows if any active match is waiting on this player: a new
        // challenge, this player's turn, or a round timeout.
        if (!updateDuelsButtonMarker && activeDuelsFetched && matchIsReady) {
          updateDuelsButtonMarker = true;
        }

      }
      // Declined matches are removed after the loop, because removing from a List inside its own
      // foreach throws InvalidOperationException.
      foreach (DirectMatch match in matchesToBeRemoved) {
        matches.List.Remove (match);
      }
      matchesToBeRemoved.Clear ();
	  
      if (activeDuelsFetched) {
        Accessor.Data.directMatchList = matches;
        MainMenuScreenController.DisplayDuelsNewMarker (updateDuelsButtonMarker);
      } else {
        Accessor.Data.directMatchListHistory = matches;
      }
      
      // During direct-match logic, this fetch counts as one pending callback. Otherwise it marks
      // the duels screen as preloaded, but only when the fetched list matches the filter the
      // screen will show.
      if (Accessor.Data.directMatchLogic) {
        // If duels screen should not be displayed
        Accessor.Data.callbacksLeft -= 1;
      } else if ((DuelsScreenController.lastFilter == DuelFilter.Active && activeDuelsFetched) ||
        (DuelsScreenController.lastFilter == DuelFilter.History && !activeDuelsFetched)) {
        DuelsScreenController.preloaded = true;
      }
      
	});

	Accessor.GameService.OnDirectMatchAccepted (delegate(DirectMatch match) {
		// Go play the game
		StartDuel ();
	});

	Accessor.GameService.OnDirectMatchDeclined (delegate(DirectMatch match) {
		HideConnectingOverlay ();
		
		// Works on the duel chosen in the UI, not the match passed in, so chosenDuel must be set
		// before a decline is sent.
		DirectMatch duel = Accessor.Data.chosenDuel;
		
		Destroy (duel.duelItemGameObject);
		
		if (Accessor.Data.directMatchList != null && Accessor.Data.directMatchList.List.Contains (duel)) {
			Accessor.Data.directMatchList.List.Remove (duel);
		}
		
		if (DirectMatch.ongoingMatches.ContainsKey(duel.Opponent.id)) {
			DirectMatch.ongoingMatches.Remove(duel.Opponent.id);
		}
	});

	Accessor.GameService.OnDirectMatchCreated (delegate(DirectMatch match) {
    match.MergeMetadata(false);
    SegmentAnalytics.SendDirectMatchEvent (SegmentAnalytics.DirectMatchEvent.Created, match, 0);
    
	Accessor.Data.chosenDuel = match;
		StartDuel ();
	});

	Accessor.GameService.OnGetFriendsList (delegate(FolloweesList friendsList, string playerId) {
		Accessor.Data.friendsList = friendsList;
		Accessor.Data.callbacksLeft -= 1;
	});
	
    Accessor.GameService.OnGetFolloweesList (delegate(FolloweesList followeeList, string playerId) {
		Accessor.Data.callbacksLeft -= 1;
      
        Accessor.Data.followeeList = followeeList;
        // Update followers number in player object about to be displayed in profile tile
        Player player = GetCachedPlayerById(playerId);
        if (player != null) {
            player.followees = followeeList.List.Count;
        }
      	if (!Accessor.Data.directMatchLogic) {
      		OpenFolloweesScreen ();
      	}
		
    });
  
	Accessor.GameService.OnGetFollowersList (delegate(FollowersList followersList, string playerId) {
		Accessor.Data.callbacksLeft -= 1;
      
        Accessor.Data.followersList = followersList;
        // Update followers number in player object about to be displayed in profile tile
        Player player = GetCachedPlayerById(playerId);
        if (player != null) {
            player.followers = followersList.List.Count;
        }
        OpenFollowersScreen ();
      
    });
  
    Accessor.GameService.OnPlayerFollow (delegate(Followship followship, GameObject callerObject, bool isFollow) {
      HideConnectingOverlay();
      // A null result only closes the overlay. No counters or buttons change.
      if (followship == null) {
          return;
      }
      if (callerObject != null) {
          callerObject.SendMessage ("UpdateFollowButton", !isFollow);
      }
      
      string followeeId = followship.followshipItem.followeeId;
      string followerId = followship.followshipItem.followerId;
      if (followeeId == followerId) {
        // Case not supported (user tried to follow itself eg.):
        return;
      }
      
      // Update followers number in player object about to be displayed in profile tile
      // followers users for every followee +1 / -1
      int diff = isFollow ? 1 : -1;
      // Counts move by one in either direction: this player's followees, and the shown player's
      // followers if they are the followee.
      Accessor.Data.player.followees += diff;
      if (Accessor.Data.otherPlayer != null && Accessor.Data.otherPlayer.Id == followeeId) {
        Accessor.Data.otherPlayer.followers += diff;
      }
      
      // Current screen is profile screen? Update follower and followee counters (respectively)
      if (Accessor.ScreenViewManager.CurrentController is PlayerProfileScreenController) {
        Accessor.ScreenViewManager.CurrentController.SendMessage ("UpdateFollowCounters");
      }
      
      // The friends duel list depends on who is followed, so its preload is dropped.
      if (DuelsScreenController.lastFilter == DuelFilter.Friends) {
        DuelsScreenController.preloaded = false;
      }
      
      // The referer follow from an invite link shows the invite-accepted overlay once, then the
      // flag is cleared.
      if(Accessor.Data.playerShouldFollowReferer) {
        Accessor.OverlayViewManager.GetController<ShareCompleteOverlay>().inviteAccepted = true;
        Accessor.OverlayViewManager.Show<ShareCompleteOverlay>();
        SegmentAnalytics.SendPlayerActionRewarded(ShareMaster.shareType.ToString());
        Accessor.Data.playerShouldFollowReferer = false;
      }
      
      // Analytics dispatch for following an player
      SegmentAnalytics.FollowEvent action = isFollow ? SegmentAnalytics.FollowEvent.Follow : SegmentAnalytics.FollowEvent.Unfollow;
      SegmentAnalytics.SendFollowEvent(action, followeeId);
      
      NotificationBarController.CheckForAchievements(followship.followshipItem);
      	  		
	});

	Accessor.GameService.OnVerifyFollowees (delegate(VerifiedFollowee verifiedFollowee) {
		Accessor.Data.verifiedFollowee = verifiedFollowee;
		Accessor.Data.callbacksLeft -= 1;
		OpenOtherPlayersProfile();
	});
    
    Accessor.GameService.OnReportInAppPurchaseError(delegate(GameError error) {
        HideConnectingOverlay();
		Accessor.OverlayViewManager.Show<PurchaseOverlay> ();
		Accessor.OverlayViewManager.GetController<PurchaseOverlay> ().Show (false);
    });
    
    Accessor.GameService.OnReportInAppPurchase (delegate(Currencies currencies, PaymentWrapper.HardCurrencyPurchaseMessage hcpm) {
        HideConnectingOverlay();
        Accessor.OverlayViewManager.Show<PurchaseOverlay> ();
        Accessor.OverlayViewManager.GetController<PurchaseOverlay> ().Show (true, hcpm.currencyAmount);
      	SegmentAnalytics.SendPurchaseMade(hcpm.currencyAmount, hcpm.price, hcpm.token, hcpm.pvi.ItemId);
        SegmentAnalytics.SendMonetizationEvent(hcpm.pvi, hcpm.token);
      
        // Player data is fetched again five seconds later, and the result is handled by
        // OnPlayerFetched.
        Wait.Run(5, delegate { 
          Accessor.GameService.FetchPlayer(Accessor.Data.player.Id);
        });
    });
    
  }
  #endregion
  
  
  
  //PLAYER POLISH
  /// <summary>
  /// Gets the cached player by id. Returns null if player is neither other player nor this player
  /// </summary>
  /// <returns>The cached player by identifier.</returns>
  /// <param name="playerId">Player identifier.</param>
  Player GetCachedPlayerById (string playerId) {
    if (playerId == Accessor.Data.player.Id) {
      return Accessor.Data.player;
    } else if (Accessor.Data.otherPlayer != null && Accessor.Data.otherPlayer.Id == playerId) {
      return Accessor.Data.otherPlayer;
    }
    return null;
  }
  
  /// <summary>
  /// Reads Accessor.Data.match, not the argument, so callers assign the match first. With two
  /// participants, the entry whose key differs from the player becomes the opponent.
  /// </summary>
  void SetOpponent (Match match) {
    // Gets the opponent from the match participants
    foreach (KeyValuePair<string, Player> entry in Accessor.Data.match.Participants) {
      if (entry.Key != Accessor.Data.player.Id) {
        Accessor.Data.opponent = entry.Value;
      }
    }
  }
  
  //INTERNAL STATE TRANSITION HELPERS
  /// <summary>
  /// Handles the opponents UI glow when round finished.
  /// </summary>
  void OpponentGlow () {
    // Each opponent score update makes the opponent glow once and is then cleared.
    if (Accessor.Data.opponentScoreUpdate != null) {
      Accessor.ScreenViewManager.GetController<MatchScreenController> ().ShowOpponentsGlow (Accessor.Data.opponentScoreUpdate);
      Accessor.Data.opponentScoreUpdate = null;
    }
  }

  /// <summary>
  /// Transitions to a new state in the state machine
  /// </summary>
  void StateMachineTransition (GameState newState) {
    // A transition from Any applies whatever the current state is.
    StateMachineTransition (new List<ConditionalTransition> () { new ConditionalTransition (GameState.Any, newState) });
  }
  
  void StateMachineTransition (List<ConditionalTransition> conditionalTransitions) {
    stateMachine.Transition (conditionalTransitions);
  }
  
  void StateMachineTransitionToPrevious () {
    stateMachine.Transition (stateMachine.GetPreviousState ());
  }
  
  void ShowOpponentDisconnected () {
	  CustomDebug.LogError("Going to ShowOpponentDisconnected");
  	Accessor.ScreenViewManager.GetController<MatchScreenController>().HideWaitingForOpponentHint();
  	// Shows the hint and greys out the opponent only once, as long as
  	// opponenentDisconnectedAndLost stays set. The WaitingForOpponent handler also reads this
  	// flag.
  	if (Accessor.Data.opponenentDisconnectedAndLost) {
  		return;
  	}
  	
  	Accessor.Data.opponenentDisconnectedAndLost = true;
  	Accessor.ScreenViewManager.GetController<MatchScreenController>().ShowOpponentDisconnectedHint();
  	Accessor.ScreenViewManager.GetController<MatchScreenController>().GreyOutOpponentUI();
	Wait.Run(4f, delegate() {
		Accessor.ScreenViewManager.GetController<MatchScreenController>().HideOpponentDisconnectedHint();
	});
  }

  /// <summary>
  /// Closes the direct match
  /// </summary> 
  void FinishClosingDirectMatch () {
    backgroundMatchController.gameObject.SetActive (false);
    gameObject.SendMessage ("FireTrigger", "Music/Explore");
    RefreshDuels (true);
  }
  
  /// <summary>
  /// Reruns the next round passing Next State of the current round directMatchController;
  /// </summary>
  void RunNextRound () {
    MatchScreenController matchScreenController = Accessor.ScreenViewManager.GetController<MatchScreenController> ();

    matchScreenController.topBarController.UpdatePointsBar (Accessor);
    matchScreenController.HideWaitingForOpponentHint();
    OpponentGlow ();
    matchScreenController.SlideOutCurrentCard ();
    
    
    // If duel match (no question from A vs question from B - matches
    if (Accessor.Data.directMatchLogic && !Accessor.Data.match.IsDirectMatchReady(Accessor.Data.player.Id)) {
        // In a duel where it is no longer this player's turn, the live session is closed and the
        // duel-ended text is shown instead of a new round.
        Accessor.GameService.Disconnect (false);
        Accessor.ScreenViewManager.GetController<MatchScreenController>().ShowDuelEndedDescription();
    } else {
        //Proceeding to the Next round: check if the player has Disconnected
        if (matchScreenController.ShouldShowDifficultyPopup ()) {
            // The difficulty popup delays the next round by waitBetweenRounds seconds. Without the
            // popup, a round starts only while the match is still in progress.
            matchScreenController.ShowDifficultyPopup ();
            Wait.Run (waitBetweenRounds, delegate () {
                StateMachineTransition (GameState.RoundStart);
            });
        } else if (matchScreenController.MatchInProgress ()) {
            StateMachineTransition (GameState.RoundStart);
        }
    }
  }
  
  /// <summary>
  /// Gets the redeem code if player comes from link and uses it to get gift
  /// </summary>
  void GiftFromLink () {
    // Accepts three groups of four characters separated by hyphens, such as "AB12-CD34-EF56". The
    // code must not be null, because Regex.Match throws on null input.
    Regex codeRegex = new Regex(@"^[0-9A-Za-z]{4}-[0-9A-Za-z]{4}-[0-9A-Za-z]{4}$");
    string code = Accessor.Data.giftRedeemCode;
    if (codeRegex.Match(code).Success) {
      Accessor.GameService.SendRedeemPromoCode (Accessor.Data.player.Id, code);
    } else {
      CustomDebug.LogError("Got incorrect code: " + code);
    }
  }
  
  void FollowReferer () {
    string refererId = Accessor.Data.refererId;
    if (string.IsNullOrEmpty(refererId)) {
      CustomDebug.LogError("FollowReferer: Got null instead of refererId");
      return;
    }
    // Following oneself is skipped. The follow handler also ignores a self-follow that reaches the
    // server.
    if (Accessor.Data.player.Id == refererId) {
      CustomDebug.LogError("Accessor.Data.player.Id == refererId");
      return;
    }
    FollowPlayer(refererId);
    CustomDebug.Log("FollowReferer: successfully follow player with ID: " + refererId);
  }
  
  IEnumerator runNextRoundIfOpponentConnected () {
      float waitTimeLeft = Accessor.Data.waitingForOpponentConnectionBackTime;
      bool opponentConnected = Accessor.Data.IsOpponentConnected();
      // This will wait until opponent is connected till ~10sec timeout or until game decides to break the waiting (yield return false)
      if (!opponentConnected && !Accessor.Data.opponenentDisconnectedAndLost) {
		  // Polls every waitingForOpponentTimeStep seconds until the opponent is back or the
		  // budget runs out. A budget of 10 with a step of 0.5 gives at most 20 polls. The loop is
		  // skipped if the opponent is connected or was already marked as lost.
		  while (waitTimeLeft > 0f) {
			  opponentConnected = Accessor.Data.IsOpponentConnected();
			  if (opponentConnected) {
				  break;  
			  }
			  waitTimeLeft -= Accessor.Data.waitingForOpponentTimeStep;
			  yield return new WaitForSeconds(Accessor.Data.waitingForOpponentTimeStep);
		  }
	  }
	  // Timeout has occured and opponent is not idle and we don't display opponentNotConnected Alert
    if (waitTimeLeft <= 0) {
		// waitTimeLeft only reaches zero or below when the wait fully ran out. A budget of zero
		// or less also lands here, even when the opponent is connected. The next round runs in
		// both cases.
		CustomDebug.LogError (waitTimeLeft.ToString ());
		ShowOpponentDisconnected ();
	}
	RunNextRound();

  }
  /// <summary>
  /// Fetches open duels, waits waitBeforeDuelRefresh seconds (300 by default), and then raises the
  /// flag again. Update restarts this coroutine, so it repeats about every five minutes.
  /// </summary>
  IEnumerator RefreshDuelsInBackgroundLoop () {
		
		Accessor.GameService.GetDirectMatchList (Accessor.Data.player.Id, DirectMatchStatus.OPENED, 0, 0, 0, string.Empty);
		yield return new WaitForSeconds (waitBeforeDuelRefresh);

		RefreshDuelsInBackground ();
	}
  
  /// <summary>
  /// Shows the connecting overlay and keeps it up until HideConnectingOverlay has been called and
  /// at least connectingOverlayMinLength seconds have passed. Every Show call resets the shared
  /// flag and timer, so a Hide call made before the latest Show is lost. One Hide call ends every
  /// running copy of this coroutine.
  /// </summary>
  IEnumerator DisplayConnectingOverlay () {
    
		connectingOverlayComplete = false;
		connectingOverlayAliveFor = 0F;
		
		Accessor.OverlayViewManager.Show<ConnectingOverlay> ();
		// The overlay lives in connectingOverlayStep ticks. With a step of 0.1 and a minimum of 1,
		// it stays up for at least ten ticks (about a second), even if the hide request comes back
		// at once.
		while (!connectingOverlayComplete || connectingOverlayAliveFor < connectingOverlayMinLength) {			
			connectingOverlayAliveFor += connectingOverlayStep;
			yield return new WaitForSeconds (connectingOverlayStep);
		}

		Accessor.OverlayViewManager.Hide<ConnectingOverlay> ();
  }
  
}
