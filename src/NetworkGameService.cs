using System.Collections.Generic;
using Fbsc2;
using UnityEngine;
using WebSocketSharp;
using Newtonsoft.Json;
using System;
using Facebook.Unity;
using System.Linq;

public class NetworkGameService {

	// The following event handlers propagate the network events upwards to those classes that care about them
	ActionListEventHandler onActionListFetched;
	ActionReportedEventHandler onActionReported;
	ChallengeCreatedEventHandler onChallengeCreated;
	ChallengeCancelledEventHandler onChallengeCancelled;
	DepositHandler onDeposit;
	DirectMatchEventHandler onDirectMatchAccepted;
	DirectMatchEventHandler onDirectMatchCreated;
	DirectMatchEventHandler onDirectMatchDeclined;
	DirectMatchListEventHandler onDirectMatchListFetched;
	ErrorEventHandler onError;
	EventHandler onConnect;
	EventHandler onDisconnect;
	FollowersListEventHandler onGetFollowersList;
	FolloweesListEventHandler onGetFolloweesList;
	FolloweesListEventHandler onGetFriendsList;
	LeaderboardsEventHandler onLeaderboardsFetched;
	MatchUpdatedEventHandler onMatchFetched;
	MatchUpdatedEventHandler onChallengeAccepted;
	MatchUpdatedEventHandler onMatchResumed;
	MatchEndedEventHandler onMatchEnded;
	MatchEndedEventHandler onMatchResultFetched;
	NotificationListHandler onNotificationListFetched;
	OpponentConnectionStateChangedEventHandler onOpponentConnectionStateChanged;
	PacksEventHandler onPacksFetched;
	PackUnlockedEventHandler onPackUnlocked;
	AchievementsRetrievedEventHandler onAchievementsFetched;
	PlayerEventHandler onSessionCreated;
	PlayerEventHandler onLogin;
	PlayerEventHandler onPlayerFetched;
	PlayerEventHandler onPlayerFetchedByName;
	PlayerNameEventHandler onPlayerFetchedByNameError;
	PlayerFollowEventHandler onPlayerFollow;
	PlayerLeaderboardsEventHandler onPlayerLeaderboardsFetched;
	PongEventHandler onPong;
	PromoCodeRedeemedEventHandler onPromoCodeRedeemed;
	ReportInAppPurchaseErrorEventHandler onReportInAppPurchaseError;
	ReportInAppPurchaseHandler onReportInAppPurchase;
	ScoreEventHandler onScoreUpdate;
	ScoreEventHandler onAnswerTimeout;
	VerifyFolloweesEventHandler onVerifyFollowees;
	VersionNotSupportedHandler onVersionNotSupported;
	
	// Whether websocket errors are passed on to the error handler
	bool handleWsError;

	// Should we try to reconnect on connection loss
	public bool HandleConnectionLost { get; protected set; }

	public GameError LastError { get; protected set; }

	private WebSocketWrapper wsw;
	
	private int roundDurationInEditor = 30000;
	
	public NetworkGameService ( MonoBehaviour mb, GameServiceConfig config ) {

		// Build config objects
		string httpProto = config.useSSL ? "https" : "http";
		string httpHost = config.host;
		string httpPath = "/lanrilix2/v2";
		int? httpPort = config.port;
		Dictionary<string, string> httpHeader = new Dictionary<string, string> {
			{ "Accept", "application/json" },
			{ "Content-Type", "application/json" }
		};
		W3WrapperConfig httpConfig = new W3WrapperConfig( httpProto, httpHost, httpPath, httpPort, httpHeader );
		W3Wrapper.Config = httpConfig;

		string wsProto = config.useSSL ? "wss" : "ws";
		string wsHost = config.host;
		string wsPath = "/lanrilix2";
		int? wsPort = config.port;
		int wsDelay = 2500;
		var wsConfig = new WebSocketConfig( wsProto, wsHost, wsPath, wsPort, wsDelay );
		wsw = new WebSocketWrapper( wsConfig );

		// Grab normal and error event
		wsw.RegisterEvents(
			o => { // OnOpen
				if ( onConnect != null ) onConnect();
			},
			o => { // OnMessage
				HandleWebSocketResponse( o as MessageEventArgs );
			},
			o => { // OnClose
				if ( onDisconnect != null ) onDisconnect();
			},
			o => { // OnError
				var e = o as ErrorEventArgs;
				HandleError( new GameError( "UNKNOWN", GameError.Types.WS_ERROR, e.Message ) );
			},
			o => { // OnPingTimeout
				HandleError ( new GameError( "PING", GameError.Types.WS_ERROR, "Websocket ping timed out at " + DateTime.UtcNow.ToString() ) );
			}
		);
	}

	public void OnActionListFetched ( ActionListEventHandler handler ) { this.onActionListFetched = handler; }
	public void OnActionReported ( ActionReportedEventHandler handler ) { this.onActionReported = handler; }
	public void OnAnswerTimeout ( ScoreEventHandler handler ) { this.onAnswerTimeout = handler; }
    public void OnConnect( EventHandler handler ) { this.onConnect = handler; }
	public void OnChallengeAccepted ( MatchUpdatedEventHandler handler ) { this.onChallengeAccepted = handler; }
	public void OnChallengeCreated( ChallengeCreatedEventHandler handler ) { this.onChallengeCreated = handler; }
	public void OnChallengeCancelled( ChallengeCancelledEventHandler handler ) { this.onChallengeCancelled = handler; }
	public void OnDeposit( DepositHandler handler ) { this.onDeposit = handler; }
	public void OnDisconnect( EventHandler handler ) { this.onDisconnect = handler; }
	public void OnDirectMatchAccepted( DirectMatchEventHandler handler ) { this.onDirectMatchAccepted = handler; }
	public void OnDirectMatchCreated( DirectMatchEventHandler handler ) { this.onDirectMatchCreated = handler; }
	public void OnDirectMatchDeclined( DirectMatchEventHandler handler ) { this.onDirectMatchDeclined = handler; }
	public void OnDirectMatchListFetched( DirectMatchListEventHandler handler ) { this.onDirectMatchListFetched = handler; }
	public void OnError( ErrorEventHandler handler ) { this.onError = handler; }
	public void OnGetFollowersList( FollowersListEventHandler handler) { this.onGetFollowersList = handler;  }
	public void OnGetFolloweesList( FolloweesListEventHandler handler) { this.onGetFolloweesList = handler;  }
	public void OnGetFriendsList( FolloweesListEventHandler handler) { this.onGetFriendsList = handler;  }
	public void OnLeaderboardsFetched ( LeaderboardsEventHandler handler ) { this.onLeaderboardsFetched = handler; }
	public void OnLogin ( PlayerEventHandler handler) { this.onLogin = handler; }
	public void OnMatchFetched ( MatchUpdatedEventHandler handler ) { this.onMatchFetched = handler; }
	public void OnMatchEnded( MatchEndedEventHandler handler ) { this.onMatchEnded = handler; }
	public void OnMatchResultFetched ( MatchEndedEventHandler handler ) { this.onMatchResultFetched = handler; }
	public void OnMatchResumed ( MatchUpdatedEventHandler handler ) { this.onMatchResumed = handler; }
	public void OnNotificationListFetched ( NotificationListHandler handler ) { this.onNotificationListFetched = handler; }
	public void OnOpponentConnectionStateChanged ( OpponentConnectionStateChangedEventHandler handler ) { this.onOpponentConnectionStateChanged = handler; }
	public void OnPlayerFetched ( PlayerEventHandler handler) { this.onPlayerFetched = handler; }
	public void OnPlayerFetchedByName ( PlayerEventHandler handler) { this.onPlayerFetchedByName = handler; }
	public void OnPlayerFetchedByNameError ( PlayerNameEventHandler handler) { this.onPlayerFetchedByNameError = handler; }
	public void OnPacksFetched ( PacksEventHandler handler ) { this.onPacksFetched = handler; }
	public void OnAchievementsFetched ( AchievementsRetrievedEventHandler handler ) { this.onAchievementsFetched = handler; }
	public void OnPackUnlocked ( PackUnlockedEventHandler handler ) { this.onPackUnlocked = handler; }
	public void OnPlayerLeaderboardsFetched ( PlayerLeaderboardsEventHandler handler ) { this.onPlayerLeaderboardsFetched = handler; }	
	public void OnPlayerFollow ( PlayerFollowEventHandler handler ) { this.onPlayerFollow = handler; }
	public void OnPong( PongEventHandler handler ) { this.onPong = handler; }
	public void OnPromoCodeRedeemed( PromoCodeRedeemedEventHandler handler ) { this.onPromoCodeRedeemed = handler; }
	public void OnReportInAppPurchase( ReportInAppPurchaseHandler handler ) { this.onReportInAppPurchase = handler; }
	public void OnReportInAppPurchaseError( ReportInAppPurchaseErrorEventHandler handler ) { this.onReportInAppPurchaseError = handler; }
	public void OnScoreUpdate ( ScoreEventHandler handler ) { this.onScoreUpdate = handler; }
	public void OnSessionCreated ( PlayerEventHandler handler) { this.onSessionCreated = handler; }
	public void OnVerifyFollowees( VerifyFolloweesEventHandler handler) { this.onVerifyFollowees = handler; }
	public void OnVersionNotSupported( VersionNotSupportedHandler handler ) { this.onVersionNotSupported = handler; }

	// Used to connect websocket connection
	public void Connect () 
	{
		HandleConnectionLost = true;
		handleWsError = true;
		LastError = null;
		wsw.Connect();
	}

	public void Disconnect ( bool handleConnectionLost ) 
	{
		HandleConnectionLost = handleConnectionLost;
		handleWsError = false;
		wsw.Disconnect();
	}
	
	public void Destroy() 
	{
		wsw.Destroy();
	}
	
	public void RunLastCommand () 
	{
		wsw.RunCommand( wsw.LastCommand );
	}

	// Login command via websocket
	public void Login ( string playerId, string authToken, LinkedIds linkedIds, string version ) {
		if ( !String.IsNullOrEmpty( playerId ) && !String.IsNullOrEmpty( authToken ) )
		{
			var command = JsonConvert.SerializeObject( new {
				command = "LOGIN",
				playerId = playerId,
				authToken = authToken,
				linkedIds = linkedIds.Ids,
				version = version
			});
			wsw.RunCommand( command, true );
		}
		else if ( onError != null ) onError( new GameError( String.Empty, String.Empty, "Player Id or Auth Token is null on Login Command"));
	}
	
	// Challenge (start) command via websocket
	public void SendChallenge ( string playerId, string language ) {
	    SendChallenge( playerId, language, null, null, null );
	}

    public void SendChallenge( string playerId, string language, List<string> onlyLocalisedPacksPlayingLanguagesList) {
	    SendChallenge( playerId, language, null, null, onlyLocalisedPacksPlayingLanguagesList );
    }

    // Challenge (start) with specific pack id command via websocket
    public void SendChallenge ( string playerId, string language, string packId ) {
		SendChallenge( playerId, language, packId, null, null );
	}
	
	public void SendChallenge ( string playerId, string language, string packId, Bot bot,
			List<string> onlyLocalisedPacksPlayingLanguagesList = null)
	{
		string languageLower = language.ToLower();
		var body = new Dictionary<string, object> {
			{ "command", "CHALLENGE" },
			{ "playerId", playerId },
			{ "language", languageLower },
		};

		if ( packId != null ) {
			body["packId"] = packId;
		} else if ( PackChooseScreenController.filteredList ) {
			body["tags"] = new string[]{ PackChooseScreenController.currentFilter };
		}

		if ( bot != null ) {
			body["opponentId"] = bot.Id;
		}

		if ( onlyLocalisedPacksPlayingLanguagesList != null ) {
			body["isLocalisedPacks"] =

				onlyLocalisedPacksPlayingLanguagesList.Any( langCode => languageLower.StartsWith( langCode ) );
		}

		wsw.RunCommand( JsonConvert.SerializeObject( body ) );
	}
	
	// Cancel Pending Challenge Command
	public void CancelChallenge ( string playerId ) {
		var command = JsonConvert.SerializeObject( new {
			command = "CANCEL_CHALLENGE", playerId = playerId
		});
		wsw.RunCommand( command);
	}
	
	// Answer command via websocket
	public void SendAnswer ( Match match, string playerId, int roundNum, int choiceNum ) {
		var command = JsonConvert.SerializeObject( new {
			command = "ANSWER",
			playerId = playerId,
			matchId = match.Id,
			roundNum = roundNum,
			choiceNum = choiceNum
		});
		wsw.RunCommand( command);
	}

	public void SendTimedOutAnswer ( Match match, string requestorId, string playerId, int roundNum ) {
		var command = JsonConvert.SerializeObject( new {
			command = "ANSWER_TIMEOUT",
			playerId = requestorId,
			opponentId = playerId,
			matchId = match.Id,
			roundNum = roundNum
		});
		wsw.RunCommand( command);
	}

	public void ResumeMatch ( string playerId, string matchId ) {
		var command = JsonConvert.SerializeObject( new {
			command = "RESUME_MATCH", playerId = playerId, matchId = matchId }
		 );
		wsw.RunCommand( command);
	}
	
	// Dispatching messages to handlers based on the type of the payload from the server
	void HandleWebSocketResponse ( MessageEventArgs e ) {
		try {

			// Deserializing into the generic type for us to check the value in Event
			GameEvent bte = JsonConvert.DeserializeObject<GameEvent>( e.Data );

			// Deserialize e into an object and dispatch based on Event
			if ( bte.Event.Equals( "PONG" ) ) {
				Pong rc = JsonConvert.DeserializeObject<Pong>( e.Data );
				if ( onPong != null ) onPong();
			}
			else if ( bte.Event.Equals( "LOGGED_IN" ) ) {
				Player rc = JsonConvert.DeserializeObject <Player>( e.Data );
				wsw.isLoggedIn = true;
				if( onLogin != null) onLogin( rc );
			}
			else if ( bte.Event.Equals( "PLAYER_RETRIEVED" ) ) {
				Player rc = JsonConvert.DeserializeObject <Player>( e.Data );
				if( onPlayerFetched != null) onPlayerFetched( rc );
			}
			else if ( bte.Event.Equals( "MATCH_STARTED" ) ) {
				Match rc = JsonConvert.DeserializeObject<Match>( e.Data );
				if(onChallengeAccepted != null)
					onChallengeAccepted( rc );
			}
			else if( bte.Event.Equals( "CHALLENGE_CREATED" ) ) {
				if(onChallengeCreated != null) {
					ChallengeCreatedResult rc = JsonConvert.DeserializeObject<ChallengeCreatedResult>( e.Data );
					onChallengeCreated( rc );
				}
			}
			else if( bte.Event.Equals( "CHALLENGE_CANCELLED" ) ) {
				if(onChallengeCancelled != null) {
					ChallengeCancelledResult rc = JsonConvert.DeserializeObject<ChallengeCancelledResult>( e.Data );
					onChallengeCancelled( rc );
				}
			}
			else if ( bte.Event.Equals( "ANSWERED" ) ) {
				ScoreUpdate rc = JsonConvert.DeserializeObject <ScoreUpdate>( e.Data );
				if( onScoreUpdate != null ) onScoreUpdate( rc );
			}
			else if ( bte.Event.Equals( "MATCH_RESUMED" ) ) {
				Match rc = JsonConvert.DeserializeObject <Match>( e.Data );
				ScoreUpdate user = JsonConvert.DeserializeObject <ScoreUpdate>( e.Data );
				if ( onOpponentConnectionStateChanged != null )
				{
					onOpponentConnectionStateChanged( false );
				}
				if ( onMatchResumed != null )
				{
					onMatchResumed( rc );
				}
				if( onScoreUpdate != null ) onScoreUpdate( user );
			}
			else if ( bte.Event.Equals( "MATCH_ENDED" ) ) {
				MatchEndedResult rc = JsonConvert.DeserializeObject <MatchEndedResult>( e.Data );
				if ( onMatchEnded != null )
				{
					CustomDebug.Log(rc.ToString());
					onMatchEnded( rc );
				}
			}
			else if ( bte.Event.Equals( "ERROR" ) ) {
				if( onError != null ) onError( JsonConvert.DeserializeObject <GameError>( e.Data ) );
			}
			else if ( bte.Event.Equals( "OPPONENT_DISCONNECTED" ) ) {
				if( onOpponentConnectionStateChanged != null ) onOpponentConnectionStateChanged( true );
			}
			else
				CustomDebug.LogWarning( "Unknown server event!" );
		}
		catch ( Exception ex ) {
			CustomDebug.LogError( "Exception on parsing server response: " + ex );
		}
	}
	
	// Create session via HTTP REST API
	public void CreateSession ( string playerId, string authToken, LinkedIds linkedIds, string version ) {

		string postData;
		// Creation Path
		if ( String.IsNullOrEmpty (playerId) || String.IsNullOrEmpty (authToken) ) 
		{
			postData = JsonConvert.SerializeObject( new {
				linkedIds = linkedIds.Ids,
				appVersion = version
			});
		}
		// Login with existing credentials path
		else
		{
			postData = JsonConvert.SerializeObject( new {
				playerId = playerId,
				authToken = authToken,
				linkedIds = linkedIds.Ids,
				appVersion = version
			});
		}
		
		W3Wrapper.RunWithConfig("/sessions", postData, 
			www => {
				if ( httpErrorHandled( www, "CREATE_SESSION" ) ) return;

				// Deserializing into the generic type for us to check the value in Event
				if ( onSessionCreated != null ) {
					GameEvent rc = JsonConvert.DeserializeObject<GameEvent>(www.text);
					if ( rc.Event.Equals( "ERROR" ) ) {
						var err = JsonConvert.DeserializeObject<GameError>( www.text );
						if ( err.ErrorType == "UNSUPPORTED_APP_VERSION" ) {
							if ( onVersionNotSupported != null ) onVersionNotSupported( err );
						}
						else if ( onError != null ) {
							onError( err );
						}
						return;
					}
					
					onSessionCreated( JsonConvert.DeserializeObject <Player>( www.text ) );
				}
			}
		);
	} 
	
	public void Deposit ( string playerId, int amount, string currencyType ) {
		string postData = JsonConvert.SerializeObject( new {
			CurrencyType = currencyType,
			Amount = amount 
		});
		
		W3Wrapper.RunWithConfig( "/player/" + playerId + "/depositCurrency", postData, 
			www => {
				if ( httpErrorHandled( www, "DEPOSIT_CURRENCY" ) ) return;
				if ( onDeposit != null ) {
					CustomDebug.Log( "Got from server: " + www.text );
					GameEvent rc = JsonConvert.DeserializeObject <GameEvent>( www.text );
					if ( rc.Event.Equals( "ERROR" ) ) {
						if( onError != null )
							onError( JsonConvert.DeserializeObject <GameError>( www.text ) );
					}
					else {
						onDeposit( JsonConvert.DeserializeObject <Currencies>( www.text ) );
					}
				}
			}
		);
	}
	
	public void FetchPlayer ( string playerId ) {
		W3Wrapper.RunWithConfig( "/player/" + playerId,  
			www => {
				if ( httpErrorHandled( www, "GET_PLAYER" ) ) return;
				if ( onPlayerFetched != null ) onPlayerFetched( JsonConvert.DeserializeObject <Player>( www.text ) );
			}
		);
	}
	
	public void FetchPlayerByName ( string playerName ) {
		string escapedPlayerName = Uri.EscapeDataString( playerName );
		W3Wrapper.RunWithConfig( "/player/by-name/" + escapedPlayerName,
			www => {
				if ( httpErrorHandled( www, "GET_PLAYER" ) ) return;
				GameEvent rc = JsonConvert.DeserializeObject <GameEvent>(www.text);
				if (rc.Event == "ERROR") {
					if (rc.ErrorType == "PLAYER_NAME_NOT_FOUND") {
						onPlayerFetchedByNameError( playerName );
					} else if ( onError != null ) {
						onError( JsonConvert.DeserializeObject <GameError>( www.text ) );
					}
					return;
				}
				
				onPlayerFetchedByName( JsonConvert.DeserializeObject <Player>( www.text ) );
			}
		);
	}
	
	public void FetchPacks ( string playerId, string language ) {
		W3Wrapper.RunWithConfig( "/player/" + playerId + "/packs?language=" + language, 
			www => {
				if ( httpErrorHandled( www, "GET_PACKS" ) ) return;
					
				if ( onPacksFetched != null ) onPacksFetched( JsonConvert.DeserializeObject <Packs>( www.text ) );
			}
		);
	}

	public void FetchAchievements ( string language ) {
		W3Wrapper.RunWithConfig( "/achievements?language=" + language, 
			www => {
				if ( httpErrorHandled( www, "GET_ACHIEVEMENTS" ) ) return;
					
				if ( onAchievementsFetched != null ) onAchievementsFetched( JsonConvert.DeserializeObject <AchievementsList>( www.text ) );
			}
		);
	}
	
	
	public void FetchLeaderboards ( string packId, int n ) {
		W3Wrapper.RunWithConfig( "/leaderboard/" + packId + "?n=" + n.ToString(), 
			www => {
				if ( httpErrorHandled( www, "GET_LEADERBOARDS" ) ) return;
					
				if ( onLeaderboardsFetched != null ) onLeaderboardsFetched( JsonConvert.DeserializeObject <Leaderboard>( www.text ) );
			}
		);
	}
	
	public void FetchPlayerLeaderboards ( string packId, string playerId ) {
		W3Wrapper.RunWithConfig( "/leaderboard/" + packId + "/" + playerId, 
			www => {
				if ( httpErrorHandled( www, "GET_PLAYER_LEADERBOARDS" ) ) return;
					
				if ( onPlayerLeaderboardsFetched != null ) onPlayerLeaderboardsFetched( JsonConvert.DeserializeObject <LeaderboardsPlayer>( www.text ) );
			}
		);
	}
	
	public void FetchActionList () {
		W3Wrapper.RunWithConfig( "/actions", 
			www => {
				if ( httpErrorHandled( www, "ACTIONS_RETRIEVED" ) ) return;
					
				if ( onActionListFetched != null ) onActionListFetched( JsonConvert.DeserializeObject <RewardSettings>( www.text ) );
			}
		);
	}
	
	public void FetchNotifications ( Accessor Accessor ) {
		string playerId = Accessor.Data.player.Id; 
		var lastChecked = PlayerPrefsWrapper.LastCheckedForNotifications;
		string request = lastChecked != 0 ? "?from=" + lastChecked.ToString() : string.Empty;
		NotificationBarController.nextNotificationLastChecked = TimeTools.UtcNow();
		W3Wrapper.RunWithConfig( "/player/" + playerId + "/notifications" + request, 
			www => {
				if ( httpErrorHandled( www, "PLAYER_NOTIFICATIONS_RETRIEVED" ) ) return;
					
				if ( onNotificationListFetched != null ) onNotificationListFetched( JsonConvert.DeserializeObject <NotificationList>( www.text ) );
			}
		);
	}
	
	public void GetFollowersList(string playerId, int followersLimit, string order, string lastKey) {
		W3Wrapper.RunWithConfig( "/player/" + playerId + "/followers?n=" + followersLimit.ToString() + "&order=" + order, 
			www => {
				if ( httpErrorHandled( www, "FOLLOWERS_RETRIEVED" ) ) return;
					
				if ( onGetFollowersList != null ) onGetFollowersList( JsonConvert.DeserializeObject <FollowersList>( www.text ), playerId );
			}
		);
	}
	
	public void GetFolloweesList(string playerId, int followeesLimit, string order, string lastKey, bool friendsOnly = false) {
		W3Wrapper.RunWithConfig( "/player/" + playerId + "/followees?n=" + followeesLimit.ToString() + "&order=" + order + "&friends=" + friendsOnly.ToString(), 
			www => {
				if ( httpErrorHandled( www, "FOLLOWEES_RETRIEVED" ) ) return;
					
				if ( ( friendsOnly ? onGetFriendsList : onGetFolloweesList ) != null ) {
					var followeesList = JsonConvert.DeserializeObject<FolloweesList>( www.text );
					if (friendsOnly) {
						onGetFriendsList( followeesList, playerId );
					} else {	
						onGetFolloweesList( followeesList, playerId );
					}
				}
			}
		);
	}
						
	public void FollowPlayer ( string playerId, string playerToFollowId, GameObject callerObject ) {
		if ( playerId == playerToFollowId ) {
		        CustomDebug.LogError("playerId == playerToFollowId");
			onPlayerFollow( null, null, true );
			return;
		}
		string postData = JsonConvert.SerializeObject( new {
			followee = playerToFollowId,
		});
		W3Wrapper.RunWithConfig("/player/" + playerId + "/followship", postData,
			www => {
				if ( httpErrorHandled( www, "PLAYER_FOLLOWED" ) ) return;
				if( onPlayerFollow != null) onPlayerFollow( JsonConvert.DeserializeObject <Followship>( www.text ), callerObject, true );
			}
		);
	}
	
	public void UnFollowPlayer ( string playerId, string followeePlayerId, GameObject callerObject ) {
		string postData = JsonConvert.SerializeObject( new {
			followee = followeePlayerId,
		});
		W3Wrapper.RunWithConfig("/player/" + playerId + "/followship/" + followeePlayerId, postData,
			www => {
				if ( httpErrorHandled( www, "PLAYER_UNFOLLOWED" ) ) return;
				if( onPlayerFollow != null ) onPlayerFollow( JsonConvert.DeserializeObject <Followship>( www.text ), callerObject, false );
			}
		);
	}

	public void VerifyFollowee ( string playerId, string followeePlayerId ) {
		W3Wrapper.RunWithConfig("/player/" + playerId + "/verify-followees?ids[]=" + followeePlayerId,
			www => {
				if ( httpErrorHandled( www, "FOLLOWEES_VERIFIED" ) ) return;
				if( onVerifyFollowees != null) onVerifyFollowees( JsonConvert.DeserializeObject <VerifiedFollowee>( www.text ) );
			}
		);
	}
	
	public void ReportEvent ( string playerId, ClientEvent clientEvent ) {
		string postData = JsonConvert.SerializeObject( clientEvent );

		W3Wrapper.RunWithConfig("/player/" + playerId + "/events", postData, 
			www => {
				if ( !String.IsNullOrEmpty( www.error ) ) {
					CustomDebug.LogError("Failed to report event: " + www.error);
					return;
				}
				
				CustomDebug.Log("Got from server: " + www.text);
			}
		);
	}

	public void UnlockPack ( string playerId, string packId, string currencyType ) {
		string postData = JsonConvert.SerializeObject( new {
			packId = packId,
			currencyType = currencyType 
		});
		
		W3Wrapper.RunWithConfig( "/player/" + playerId + "/unlockPack", postData, 
			www => {
				if ( httpErrorHandled( www, "UNLOCK_PACK" ) ) return;
				if ( onPackUnlocked != null ) {
					CustomDebug.Log( "Got from server: " + www.text );
					GameEvent rc = JsonConvert.DeserializeObject <GameEvent>( www.text );
					if ( rc.Event.Equals( "ERROR" ) ) {
						if( onError != null )
							onError( JsonConvert.DeserializeObject <GameError>( www.text ) );
					}
					else {
						onPackUnlocked( JsonConvert.DeserializeObject <PackUnlockedResult>( www.text ) );
					}
				}
			}
		);
	}
	
	public void SendUpdatePlayerUsername ( string playerId, string playerName ) {
		string postData = JsonConvert.SerializeObject( new {
			playerAlias = playerName 
		});
		
		W3Wrapper.RunWithConfig( "/player/" + playerId, postData, 
			www => {
				if ( httpErrorHandled( www, "UPDATE_PLAYER" ) ) return;
				if ( onPlayerFetched != null ) {
					CustomDebug.Log( "Got from server: " + www.text );
					GameEvent rc = JsonConvert.DeserializeObject <GameEvent>( www.text );
					if ( rc.Event.Equals( "ERROR" ) ) {
						if( onError != null )
							onError( JsonConvert.DeserializeObject <GameError>( www.text ) );
					}
					else {
						onPlayerFetched( JsonConvert.DeserializeObject <Player>( www.text ) );
						GameObject.Find( "GameManager" ).SendMessage( "UpdatePlayerNameSuccess" );
					}
				}
			}
		);
	}

	public void SendUpdatePlayerAvatar ( string playerId, string avatarURL ) {
		string postData = JsonConvert.SerializeObject( new {
			avatarUrl = avatarURL 
		});
		
		W3Wrapper.RunWithConfig( "/player/" + playerId, postData, 
			www => {
				if ( httpErrorHandled( www, "UPDATE_PLAYER" ) ) return;
				if ( onPlayerFetched != null ) {
					GameEvent rc = JsonConvert.DeserializeObject <GameEvent>( www.text );
					if ( rc.Event.Equals( "ERROR" ) ) {
						if( onError != null )
							onError( JsonConvert.DeserializeObject <GameError>( www.text ) );
					}
					else {
						onPlayerFetched( JsonConvert.DeserializeObject <Player>( www.text ) );
					}
				}
			}
		);
	}
	
	public void SendUpdatePlayerLanguage ( string playerId, string language ) {
		string postData = JsonConvert.SerializeObject( new {
			locale = language 
		});
		
		W3Wrapper.RunWithConfig( "/player/" + playerId, postData, 
			www => {
				if ( httpErrorHandled( www, "UPDATE_PLAYER" ) ) return;
					if ( onPlayerFetched != null ) {
					GameEvent rc = JsonConvert.DeserializeObject <GameEvent>( www.text );
					if ( rc.Event.Equals( "ERROR" ) ) {
						if( onError != null )
							onError( JsonConvert.DeserializeObject <GameError>( www.text ) );
					}
					else {
						onPlayerFetched( JsonConvert.DeserializeObject <Player>( www.text ) );
					}
				}
			}
		);
	}
	
	public void SendUpdatePlayerPushEndpoint ( string playerId, string endpoint ) {
		string pushPlatform = string.Empty;
		#if(UNITY_ANDROID)
		pushPlatform = "android";
		#elif(UNITY_IOS)
		pushPlatform = "apns";
		#endif
		
		if ( string.IsNullOrEmpty( pushPlatform ) ) {
			return;
		}
		
		string postData = JsonConvert.SerializeObject( new {
			platform = pushPlatform,
			endpoint = endpoint 
		});
		
		W3Wrapper.RunWithConfig( "/player/" + playerId + "/push-endpoints", postData, 
			www => {
				if ( httpErrorHandled( www, "PUSH_ENDPOINT_ADDED" ) ) return;
					
				GameEvent rc = JsonConvert.DeserializeObject <GameEvent>( www.text );
				if ( rc.Event.Equals( "ERROR" ) ) {
					if ( onError != null )
						onError( JsonConvert.DeserializeObject <GameError>( www.text ) );
				}
			}
		);
	}
	
	public void ReportPlayerAction ( string playerId, string action ) {
		string postData = JsonConvert.SerializeObject( new {
			action = action 
		});
		RewardPlayerActionBaseLogic( postData, playerId);
	}
	
	public void ReportPlayerActionWithReffererId ( string playerId, string reffererPlayerId, string action ) {
		string postData = JsonConvert.SerializeObject( new {
			action = action,
			referrer = reffererPlayerId
		});
		RewardPlayerActionBaseLogic( postData, playerId);
	}
	
	private void RewardPlayerActionBaseLogic ( string requestBody, string playerId) {
		W3Wrapper.RunWithConfig( "/player/" + playerId + "/action", requestBody, 
			www => {
				if ( httpErrorHandled( www, "PLAYER_REWARDED" ) ) return;
				if ( onActionReported != null ) {
					CustomDebug.Log( "Got from server: " + www.text );
					GameEvent rc = JsonConvert.DeserializeObject <GameEvent>( www.text );
					if ( rc.Event.Equals( "ERROR" ) ) {
						if( onError != null )
							onError( JsonConvert.DeserializeObject <GameError>( www.text ) );
					}
					else {
						onActionReported( JsonConvert.DeserializeObject <ActionRewards>( www.text ) );
					}
				}
			}
		);
	}
	
	public void SendRedeemPromoCode ( string playerId, string promoCode ) {
		string postData = JsonConvert.SerializeObject( new {
			code = promoCode 
		});
		
		W3Wrapper.RunWithConfig( "/player/" + playerId + "/redeemPromoCode", postData, 
			www => {
				if ( httpErrorHandled( www, "REDEEM_PROMO_CODE" ) ) return;
					
				if ( onPromoCodeRedeemed != null ) {
					onPromoCodeRedeemed( JsonConvert.DeserializeObject <PromoCodeRedeemedResult>( www.text ) );
				}
			}
		);
	}
	
	public void ReportInAppPurchase( PaymentWrapper.HardCurrencyPurchaseMessage hcpm, string playerId, string currencyType ) {
		
		var postData = new Dictionary<string, string>();
		postData.Add("playerId", playerId);
		postData.Add("provider", "google");
		postData.Add("signature", hcpm.signature);
		postData.Add("receipt", hcpm.receipt);
		postData.Add("price", hcpm.price.ToString());
		postData.Add("currencyCode", currencyType);
		postData.Add("currencyPrice", hcpm.currencyPrice);
		
		W3Wrapper.RunWithConfig("/iap", JsonConvert.SerializeObject(postData),
			www => {
				GameEvent rc = JsonConvert.DeserializeObject <GameEvent>( www.text );
				if ( rc.Event.Equals( "ERROR" ) ) {
					if( onReportInAppPurchaseError != null )
						onReportInAppPurchaseError( JsonConvert.DeserializeObject <GameError>( www.text ) );
				}
				else {
					onReportInAppPurchase( JsonConvert.DeserializeObject <Currencies>( www.text ), hcpm );
				}
				
			}
		);
	}
	
	public void AcceptDirectMatch ( string playerId, string matchId, long timestamp ) {
		string postData = JsonConvert.SerializeObject( new {
			timestamp = timestamp
		});
		
		W3Wrapper.RunWithConfig( "/player/" + playerId + "/matches/" + matchId + "/accept", postData, 
			www => {
				if ( httpErrorHandled( www, "PLAYER_MATCH_ACCEPTED" ) ) return;
				if ( onDirectMatchAccepted != null ) {
					onDirectMatchAccepted( JsonConvert.DeserializeObject <DirectMatchWrapper>( www.text ).playerMatch );
				}
			}
		);
	}
	
	// This just sends the server a message to provoke it to send a push notification to the opponent player
	public void NotifyOpponentOfDirectMatchStatus ( string playerId, string matchId, long timestamp ) {
		string postData = JsonConvert.SerializeObject( new {
			timestamp = timestamp
		});
		
		W3Wrapper.RunWithConfig( "/player/" + playerId + "/matches/" + matchId + "/answered", postData, 
			www => {
				httpErrorHandled( www, "PUSH_NOTIFICATION_SENT" );
			}
		);
	}
	
	public void CreateDirectMatch ( string playerId, string opponentId, string packId ) {
		string postData = JsonConvert.SerializeObject( new {
			opponent = opponentId,
			pack = packId
		});
		
		W3Wrapper.RunWithConfig( "/player/" + playerId + "/call-out", postData, 
			www => {
				if ( httpErrorHandled( www, "PLAYER_MATCH_CREATED" ) ) return;
				if ( onDirectMatchCreated != null ) {
					onDirectMatchCreated( JsonConvert.DeserializeObject <DirectMatchWrapper>( www.text ).playerMatch );
				}
			}
		);
	}
	
	public void DeclineDirectMatch ( string playerId, string matchCreatorId, string matchId, long timestamp ) {
		string postData = JsonConvert.SerializeObject( new {
			timestamp = timestamp
		});
		bool isMatchCancel = playerId == matchCreatorId;
		string cmd = isMatchCancel ? "/cancel" : "/decline";
		
		W3Wrapper.RunWithConfig( "/player/" + playerId + "/matches/" + matchId + cmd, postData, 
			www => {
				if ( httpErrorHandled( www, "PLAYER_MATCH_DECLINED" ) ) return;
				if ( onDirectMatchDeclined != null ) {
					onDirectMatchDeclined( JsonConvert.DeserializeObject <DirectMatchWrapper>( www.text ).playerMatch );
				}
			}
		);
	}
	
	public void GetDirectMatchList ( string playerId, DirectMatchStatus status, int amount = 0 ,
			long fromTime = 0, long toTime = 0, string lastKey = "" ) {

		string cmd = "/player/" + playerId + "/matches?status=" + status.ToString();
		if ( amount != 0 ) {
			cmd += "&n=" + amount.ToString();
		}
		if ( fromTime != 0 ) {
			cmd += "&from=" + fromTime.ToString();
		}
		if ( toTime != 0 ) {
			cmd += "&through=" + toTime.ToString();
		}
		
		W3Wrapper.RunWithConfig( cmd, 
			www => {
				if ( httpErrorHandled( www, "PLAYER_MATCH_RETRIEVED" ) ) return;
				if ( onDirectMatchListFetched != null ) {
					onDirectMatchListFetched( JsonConvert.DeserializeObject <DirectMatchList>( www.text ), status == DirectMatchStatus.OPENED );
				}
			}
		);
	}
	

	public void GetMatch ( string matchId, string playerId, bool isMatchOver, String language ) {
		string cmd = "/match/" + matchId + "?playerId=" + playerId + "&language=" + language;

		W3Wrapper.RunWithConfig( cmd, 
			www => {
				if ( httpErrorHandled( www, "MATCH_RETRIEVED" ) ) return;
				var rc = JsonConvert.DeserializeObject <GameEvent>( www.text );
				if ( onMatchFetched != null && onMatchResultFetched != null ) {
					if ( rc.Event.Equals("MATCH_RETRIEVED" ) ) {
						onMatchFetched( JsonConvert.DeserializeObject<Match>( www.text ) );
						return;
					}

					if ( isMatchOver ) {
						onMatchResultFetched( JsonConvert.DeserializeObject <MatchEndedResult>( www.text ) );
					} else if ( onMatchEnded != null ) {
						onMatchEnded( JsonConvert.DeserializeObject<MatchEndedResult>( www.text ) );
					}
				}
			}
		);
	}
	
	public void SendAnswerTimeout ( string matchId, string requestorId, string playerId, int roundNum ) {
		string cmd = "/match/" + matchId + "/timeout";
		
		string postData = JsonConvert.SerializeObject( new {
			playerId = requestorId,
			opponentId = playerId,
			roundNum = roundNum
		});
		
		W3Wrapper.RunWithConfig( cmd, postData, 
			www => {
				if ( httpErrorHandled( www, "ANSWERED" ) ) return;
				if( onAnswerTimeout != null) onAnswerTimeout( JsonConvert.DeserializeObject <ScoreUpdate>( www.text ) );
			}
		);
	}

	bool httpErrorHandled( WWW www, string command ) {
		if ( !String.IsNullOrEmpty( www.error ) ) {
			if ( onError != null ) {
				onError( new GameError( command, GameError.Types.HTTP_ERROR, www.error ) );
			}
			return true;
		}
		return false;
	}
	
	void HandleError ( GameError error) {
		LastError = error;
		if ( handleWsError ) {
			if (onError != null) { 
				CustomDebug.Log( "Running error handler with error: " + error );
				onError( error );
			}
		}
	}
}
