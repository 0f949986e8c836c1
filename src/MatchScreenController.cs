using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;


/// <summary>
/// Drives one match screen. It makes one card per question and slides cards in and out round by
/// round. It also keeps both players' answers locally so they can be resent when the server's match
/// lacks them.
/// </summary>
public class MatchScreenController : ScreenBaseController {

	private const string CARD_TAG = "CardTag";

	private const int NUM_ROUNDS = 5;
	private const float CARD_DESTROY_DELAY_SECS = 1f;
	private const float UPDATE_ROUND_COUNTER_DELAY_SECS = 1.2f;

	// The amount of time (in seconds) before the bot is to answer a question
	private const int OPPONENT_ANSWER_DELAY_MIN_SECS = 3;
	private const int OPPONENT_ANSWER_DELAY_MAX_SECS = 8;
	
	// Controllers
	public Animator duelDesciption;

    // Local game objects
    public Button mockDisconnectButton;
    public Button forfeitButton;
	public CardController card;
	public DifficultyPopUpController difficultyScreenController;
	public TopBarController topBarController;

	// Layout
	public float difficultyScreenDelay;
	public float waitBeforeDuelEnd;
	
	// Configuration
	public float cardSlideOutDelaySecs;
	public float cardSlideInTimeoutSecs;
	
	// Internals
	public BackgroundMatchController BackgroundMatchCtrl;
	public Image profilePicture;
	public Image opponentProfilePicture;
	public Image opponentProfileColorRing;
	public Text opponentProfileName;
    private Color defaultOpponentProfileNameColor;
    private Color defaultOpponentProfileColorRingColor;
    private Color defaultOpponentProfilePictureColor;
	public Text packName;
	
	// Internal state.
	// We avoid the use of an Array because the iOS compiler is based on Mono 2 and does not support "more than two singe dimension arrays".
	private List<CardController> cardList;
	private int currentCardIndex;
	private int lastActiveCardIndex;
	private bool hasShownFirstCard;
	
	private bool opponentIsBot;
	private int errorFilter;

	// We store player answers locally here so that we can improve connectivity issues.
	// If we miss a Match answer updated event, we can locally compare what's happening
	// and correctly update (or re-send) the answer.
	//
	// With large cases of latency and/or many players, this can produce a
	// recursive effect where the more we re-answer, the more that slows
	// down latency and the match stalls. In such a case, we should add a delay to this
	// check (e.g. if await latency > X).
	private Dictionary<string, Dictionary<int, PlayerAnswer>> playerAnswers = new Dictionary<string, Dictionary<int, PlayerAnswer>>();

	// Bot answer and response time
	private double botCorrectAnswerPct = 0.5;
	// 1..4
	private readonly System.Random random = new System.Random();

    public override void OnBackgrounded()
    {
        CustomDebug.Log("App backgrounded; disconnecting");
        // The game service is disconnected while backgrounded. OnForegrounded then shortens the
        // card timer by the time spent away.
        Accessor.GameService.Disconnect(true);
    }

	public void Start () {
        // These colours are captured once so that ResetOpponentUIColors can undo
        // GreyOutOpponentUI.
        defaultOpponentProfileNameColor = opponentProfileName.GetComponent<Text>().color;
        defaultOpponentProfileColorRingColor = opponentProfileColorRing.GetComponent<Image>().color;
        defaultOpponentProfilePictureColor = opponentProfilePicture.GetComponent<Image>().color;
	}

    public override void OnForegrounded(int? backgroundedSecs) {
        CustomDebug.LogInfo("App foregrounded" + (backgroundedSecs.HasValue ? " after " + backgroundedSecs + " in background" : string.Empty));
        if (backgroundedSecs.HasValue)
        {
            // Only the card at currentCardIndex gets its timer reduced, so the round cannot
            // outlast its real duration after a stay in the background.
            var card = (this.cardList != null && currentCardIndex >= 0 && this.cardList.Count > currentCardIndex) ? cardList[this.currentCardIndex] : null;
            if (card != null)
            {
                CustomDebug.Log("We have a card; decrementing timer by " + backgroundedSecs + " seconds");
                card.DecrementTimer(backgroundedSecs.Value);
            }
            else
            {
                CustomDebug.Log("We have no card; can't decrement timer");
            }
        }
    }

	public void StartMatch(bool opponentIsBot, double botCorrectAnswerPct) {
		// Clear any previous card
		GameObject[] gos = GameObject.FindGameObjectsWithTag(CARD_TAG);
		foreach (GameObject go in gos) {
			GameObject.Destroy (go);
		}

	    this.packName.text = Accessor.Data.selectedPack.Name;
		PlaySound("Music/Combat");
		this.opponentIsBot = opponentIsBot;
		this.botCorrectAnswerPct = botCorrectAnswerPct;

		this.BackgroundMatchCtrl.gameObject.SetActive (true);

		// Set Controller status
        var roundNumber = Accessor.Data.match.GetRoundNumber(Accessor.Data.player.Id);
        // The index starts one below this round's card because ShowNextCard increments before
        // showing. For example, round 1 gives -1, and the first ShowNextCard shows index 0, which
        // is round 1 again through GetRoundNumber.
        currentCardIndex = roundNumber - 2;
		lastActiveCardIndex = currentCardIndex;
		hasShownFirstCard = false;
		playerAnswers.Clear();
		
		// Prepare new cards
		PrepareCards ();
        topBarController.SetNamesAndResetScore(Accessor.Data.player.Name, Accessor.Data.opponent.Name);
		topBarController.UpdateRoundCounter(roundNumber, 0f);
		topBarController.UpdatePointsBar (Accessor);

        // Save some time before the card appears
        Accessor.Data.opponenentDisconnected = false;
        Accessor.Data.opponenentDisconnectedAndLost = false;
		ShowDifficultyPopup ();
        // The round-start transition waits difficultyScreenDelay seconds so the difficulty popup
        // stays on screen first. A resume in the meantime may have shown the first card already.
        Wait.Run(difficultyScreenDelay, () => {
            if (!hasShownFirstCard)
                SendMessageUpwards("StateMachineTransition", GameState.RoundStart);
        });

	    var isOpponentBot = BotsManager.Instance.IsBot(Accessor.Data.opponent.Id);

	    SegmentAnalytics.SendMatchStarted();
	}

    void OnDisable()
    {
        AvatarSetter.Set(opponentProfilePicture, null);
        // Restores the system's sleep timeout when the screen goes away.
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        ResetOpponentUIColors();
    }
	
	// Called when the screen is shown
	void OnEnable() {
		topBarController.gameObject.SetActive (true);
		Accessor.Data.player.GetProfilePicture(s => AvatarSetter.Set(this.profilePicture, s));
        Accessor.Data.opponent.GetOtherPlayerProfilePicture(s => AvatarSetter.Set(this.opponentProfilePicture, s));
	}
	
	public void ShowDifficultyPopup() {
		difficultyScreenController.gameObject.SetActive(true);
		difficultyScreenController.SetDifficulty(NextCardDifficulty());
	}

	public void ShowDuelEndedDescription(){
		duelDesciption.gameObject.SetActive (true);
		duelDesciption.SetBool("showDuelDescription", true);

        // The opponent is not notified when we created this duel and it has not started yet.
        if (Accessor.Data.chosenDuel.state == DirectMatchState.notStarted && Accessor.Data.chosenDuel.metadata.creatorId == Accessor.Data.player.Id)
            return;

        Accessor.GameService.NotifyOpponentOfDirectMatchStatus(Accessor.Data.player.Id, Accessor.Data.chosenDuel.Id, Accessor.Data.chosenDuel.timestamp);
	}

	public void CloseDirectMatch(){
		duelDesciption.SetBool ("showDuelDescription", false);
		Wait.Run(waitBeforeDuelEnd, () => {
			duelDesciption.gameObject.SetActive(false);
			SendMessageUpwards("FinishClosingDirectMatch");
		});
	}

	/// <summary>
	/// The bounds exclude the state before the first card (index -1) and the last card. They also
	/// keep NextCardDifficulty's index + 1 inside cardList.
	/// </summary>
	public bool ShouldShowDifficultyPopup()
	{
		// Don't show the popup if we're the last card, or the first card
		if (currentCardIndex >= 0 && currentCardIndex < cardList.Count - 1 &&
			NextCardDifficulty() != CurrentCardDifficulty())
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// This is true while at least one card follows the current one. Before the first card (index
	/// -1), any non-empty list counts as in progress.
	/// </summary>
	public bool MatchInProgress()
	{
		if (currentCardIndex < cardList.Count - 1)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The index is incremented before the card is shown, so the first call after StartMatch shows
	/// the card for the match's current round.
	/// </summary>
	public void ShowNextCard() {
		hasShownFirstCard = true;

		// Show next card
		currentCardIndex++;
		lastActiveCardIndex = currentCardIndex;
		if (currentCardIndex >= 0 && currentCardIndex < cardList.Count) {
			// We don't update the counter at the beginning of a match, since it will always start at 0 and look weird.
			if (currentCardIndex >= 1) {
                topBarController.UpdateRoundCounter(currentCardIndex + 1, UPDATE_ROUND_COUNTER_DELAY_SECS);
            }
			SlideInCard(currentCardIndex);
			
		}
	}

	// Called when the card sets the timer for this round, typically when the card is Revealed.
	public void CardTimerStarted() {
		if (this.opponentIsBot)
        {
            // The int overload of UnityEngine.Random.Range excludes the maximum, so the bot waits
            // 3 to 7 whole seconds.
            var timeBeforeAnswer = UnityEngine.Random.Range(OPPONENT_ANSWER_DELAY_MIN_SECS, OPPONENT_ANSWER_DELAY_MAX_SECS);
            Wait.Run(timeBeforeAnswer, () =>
            {
			    // The round is read when the delay ends. If the card changed during the wait, the
			    // bot's answer goes to the newer round.
			    var roundNum = GetRoundNumber();
                // Choice 1 is taken as the bot's right answer; otherwise Next(2, 5) picks 2, 3 or
                // 4. With botCorrectAnswerPct at 0.5, about half of the bot's rounds pick choice
                // 1.
                var choice = (random.NextDouble() < this.botCorrectAnswerPct) ? 1 : random.Next(2, 5);

			    CustomDebug.Log("Sending mock opponent's answer in round " + roundNum + ": choice " + choice);
                this.Answer(Accessor.Data.match, Accessor.Data.opponent.Id, roundNum, choice);
            
            });
		}
	}
	
	public void ResumeMatch(Match match) {
        Match localMatch = Accessor.Data.match;

        int localRoundNum = GetRoundNumber();
        int newRoundNum = match.GetRoundNumber(Accessor.Data.player.Id);

        CustomDebug.Log("Resuming match: " + match);
        CustomDebug.Log("Current round " + localRoundNum + "; new round: " + newRoundNum);
        // This assignment must come before ResendAnswersIfMissing, which checks the server's view
        // through Accessor.Data.match, not through localMatch.
        Accessor.Data.match = match;

        bool resentMyAnswer = ResendAnswersIfMissing(localMatch, localRoundNum);

        // If our answer was not resent and the current card ran out of time meanwhile, the round
        // is closed with a timeout instead of being resumed.
        if (!resentMyAnswer && hasShownFirstCard && cardList[currentCardIndex].IsTimedOut())
        {
            CustomDebug.Log("Round " + localRoundNum + " already timed out; sending timeout");
            AnswerTimedOut(localRoundNum);
        }
        else
        {
            CustomDebug.Log("Resuming in-progress round " + newRoundNum);
            // ResumeMatch can arrive before any card was shown. The first card is shown here so
            // the state transition below has a card to act on.
            if (!hasShownFirstCard)
            {
                CustomDebug.Log("First card has not yet been shown; doing it now");
                ShowNextCard();
            }
        }
        SendMessageUpwards("StateMachineTransition", match.GetRoundState(Accessor.Data.player.Id, Accessor.Data.opponent.Id, Accessor.Data.directMatchLogic));
        SendMessageUpwards("HideConnectingOverlay");
	}
	
	public void EndMatch() {
		// EndMatch always targets the last round's card, index NUM_ROUNDS - 1.
		SlideOutCard(NUM_ROUNDS - 1);
		topBarController.SlideOut();
		BackgroundMatchCtrl.Animate (BackgroundMatchController.AnimationType.Reset);

        SegmentAnalytics.SendMatchPlayed();
	}
	
	public void Answer(int roundNum, int choiceNum) {
		Answer (Accessor.Data.match, Accessor.Data.player.Id, roundNum, choiceNum);
	}

    public void AnswerTimedOut(
        int roundNum) {
        ReAnswerTimedOut (roundNum);
    }
	
	void ReAnswerTimedOut (int roundNum) {
		// Nothing is sent once the connection is marked broken. This also ends any pending retry
		// loop.
		if (Accessor.Data.connectionBroken) return;

		if (Accessor.Data.IsConnected ()) {
            Accessor.GameService.SendTimedOutAnswer(Accessor.Data.match, 
                Accessor.Data.player.Id, Accessor.Data.player.Id, roundNum);
		} else {
			// Log one error every 20 failed attempts
			errorFilter ++;
			if (errorFilter % 20 == 0) {
				CustomDebug.LogError ("Cannot send AnswerTimedOut for round " + roundNum + ", retrying...");
				errorFilter = 0;
			}
			
			// Wait for some time and try again
			Wait.Run(0.1f, () => {
				ReAnswerTimedOut(roundNum);
			});
		}
	}

    public void ShowOpponentsGlow(ScoreUpdate scoreUpdate)
    {
        // A ChoiceNum of zero or less, or one the question does not have, is shown as an incorrect
        // answer.
        if (scoreUpdate.ChoiceNum > 0)
        {
            var chosenAnswer = Accessor.Data.match.GetQuestion(scoreUpdate.RoundNum).GetChoice(scoreUpdate.ChoiceNum);
            bool isCorrect = chosenAnswer != null ? chosenAnswer.IsCorrect : false;

            if (isCorrect)
                cardList[currentCardIndex].OpponentAnsweredCorrectly();
            else
                cardList[currentCardIndex].OpponentAnsweredIncorrectly();
        }
        else
        {
            cardList[currentCardIndex].OpponentAnsweredIncorrectly();
        }
    }

    public void ShowWaitingForOpponentHint()
    {
        cardList[currentCardIndex].ShowWaitingForOpponent();
    }

    public void HideWaitingForOpponentHint()
    {
        cardList[currentCardIndex].HideWaitingForOpponent();
    }

    public void ShowOpponentDisconnectedHint()
    {
        cardList[currentCardIndex].ShowOpponentDisconnected();
    }

    public void HideOpponentDisconnectedHint()
    {
        cardList[currentCardIndex].HideOpponentDisconnected();
    }

    public void GreyOutOpponentUI()
    {
        opponentProfileName.GetComponent<Text>().color = Color.grey;
        opponentProfileColorRing.GetComponent<Image>().color = Color.grey;
        opponentProfilePicture.GetComponent<Image>().color = Color.grey;
    }

    public void ResetOpponentUIColors()
    {
        opponentProfileName.GetComponent<Text>().color = defaultOpponentProfileNameColor;
        opponentProfileColorRing.GetComponent<Image>().color = defaultOpponentProfileColorRingColor;
        opponentProfilePicture.GetComponent<Image>().color = defaultOpponentProfilePictureColor;
    }

    // Called during the answer feedback phase only, before the card becomes inactive
    public void SlideOutCurrentCard()
    {
        // Check if there's a card to be hidden. We need to make sure there's one, otherwise
        // we will hide the last incorrectly in some cases (e.g. when phantom disconnection matches are resolved).
        if (lastActiveCardIndex >= 0 && hasShownFirstCard)
        {
            // On the last round the card is left for EndMatch to slide out, unless direct-match
            // logic is active.
            if (currentCardIndex < NUM_ROUNDS - 1 || Accessor.Data.directMatchLogic)
            {
                SlideOutCard (lastActiveCardIndex);
                BackgroundMatchCtrl.Animate(BackgroundMatchController.AnimationType.Reset);
            }
        }
    }

    int GetRoundNumber() {
		return currentCardIndex + 1;
	}
	
	void PrepareCards() {
		ClearCards();
		cardList = new List<CardController>();
        for (int i = 1; i <= this.Accessor.Data.match.Questions.Count; i++)
        {
			// Prepare new card
			GameObject newCardGO = (GameObject) GameObject.Instantiate(card.gameObject);
            newCardGO.transform.SetParent(gameObject.transform, false);
			// The tag lets StartMatch find and destroy these clones later.
			newCardGO.tag = CARD_TAG;
			CardController newCard = newCardGO.GetComponent<CardController>();
			newCard.RoundNumber = i;
			newCard.question = this.Accessor.Data.match.Questions[i];
			newCard.PrepareCard();
			newCard.MatchCtrl = this;
			newCard.BackgroundMatchCtrl = this.BackgroundMatchCtrl;
			newCard.TopBarCtrl = topBarController;
			cardList.Add(newCard);
		}
	}

	void ClearCards () {
		if (cardList == null || cardList.Count == 0)
        {
            return;
        }

        foreach (CardController c in cardList)
        {
            // Unity's == null is also true for destroyed objects. That skips cards already removed
            // by SlideOutCard's delayed Destroy.
            if (c == null || c.gameObject == null)
            {
                continue;
            }
            GameObject.Destroy(c.gameObject);
        }
	}
	
	int CurrentCardDifficulty()
	{
		return GetQuestionDifficulty(currentCardIndex);
	}
	
	int NextCardDifficulty()
	{
		return GetQuestionDifficulty(currentCardIndex + 1);
	}
	
	int GetQuestionDifficulty(int index)
	{
		return cardList[index].question.Difficulty;
	}
		
	void SlideOutCard(int index) {
		// Indices at NUM_ROUNDS or above have no card.
		if (index >= NUM_ROUNDS) {
			// All match ended, no card to hide
			CustomDebug.Log ("Match over, no card to hide");
			return;
		}
		
		CustomDebug.Log ("Sliding out card for round " + (index + 1));
		if (cardList[index] != null) {
			GameObject cardGo = cardList[index].gameObject;
			// We use the ANswered flag, since finished matches can still have answers correct and incorrect.
			cardGo.GetComponent<Animator>().SetBool("Answered", true);

			CustomDebug.Log ("Destroying card for round " + (index + 1));
			// The delay lets the Answered animation play before removal. Afterwards this list slot
			// compares equal to null.
			GameObject.Destroy(cardGo, CARD_DESTROY_DELAY_SECS);
			
			int oldRound = index + 1;
			// This delayed callback only logs the old and new round once the slide-out and
			// slide-in times have passed.
			float testDelay = cardSlideOutDelaySecs + cardSlideInTimeoutSecs;
            Wait.Run(testDelay, () => {
                int newRound = GetRoundNumber();
				CustomDebug.Log ("Old round: " + oldRound + "; new round: " + newRound + "; controller: " + Accessor.ScreenViewManager.CurrentController);
            });
		}
	}
	
	void SlideInCard(int index) {
		CustomDebug.Log ("Showing card for round " + (index + 1));
			GameObject cardGo = cardList[index].gameObject;
			cardGo.SetActive(true);
	}
	
	void Answer(Match match, string playerId, int roundNum, int choiceNum) {
		// The answer is cached before anything is sent, so a later ResumeMatch can resend it even
		// if this send never reaches the server.
		AddPlayerAnswer (playerId, roundNum, choiceNum);

        // ResendAnswersIfMissing only calls this when the server lacks the answer. On that path it
        // always sends rather than resuming again.
        if (match.GetAnswer(playerId, roundNum) == null)
        {
			ReAnswer (match, playerId, roundNum, choiceNum);
        }
        else
        {
            CustomDebug.Log(Accessor.Data.PlayerIdToStr(playerId) + " answer for round " + roundNum + " already exists in match; not sending");
			ResumeMatch(match);
		}
	}
	
	void ReAnswer (Match match, string playerId, int roundNum, int choiceNum) {
		if (Accessor.Data.connectionBroken) return;

        if (Accessor.Data.IsConnected())
        {
            Accessor.GameService.SendAnswer(match, playerId, roundNum, choiceNum);
        }
        else
        {
			// Log one error every 20 failed attempts
			errorFilter ++;
			if (errorFilter % 20 == 0) {
                CustomDebug.LogError("Cannot send Answer for player " + playerId + ", round " + roundNum + " with choice " + choiceNum + ", retrying...");
				errorFilter = 0;
			}
			
			// Wait for some time and try again
			Wait.Run(0.1f, () => {
				ReAnswer(match, playerId, roundNum, choiceNum);
			});
		}
	}

    // Returns whether our player's answer was resent
	bool ResendAnswersIfMissing (Match clientMatch, int roundNum) {
        bool resentMyAnswer = false;
        // Both players are checked because the bot's answers also go through Answer on this
        // client.
        foreach (var playerId in new string[] { Accessor.Data.player.Id, Accessor.Data.opponent.Id })
        {
            if (playerAnswers.ContainsKey(playerId) && playerAnswers[playerId].ContainsKey(roundNum))
            {
                PlayerAnswer playerAnswer = playerAnswers[playerId][roundNum];

                var answer = Accessor.Data.match.GetAnswer(playerId, roundNum);
				CustomDebug.Log ("Server's view of " + Accessor.Data.PlayerIdToStr(playerId) + "'s answer in round " + roundNum + ": " + answer);
                if (answer == null)
                {
					CustomDebug.Log("Re-sending answer for " + Accessor.Data.PlayerIdToStr(playerId) + " in round " + roundNum);
                    Answer(
                        Accessor.Data.match, playerId, playerAnswer.RoundNum, playerAnswer.ChoiceNum);
                    if (playerId.Equals(Accessor.Data.player.Id))
                        resentMyAnswer = true;
                }
			}
		}

        return resentMyAnswer;
	}
	
	/// <summary>
	/// The first answer saved per player and round is kept and later ones are ignored, so a resend
	/// always uses the original choice.
	/// </summary>
	void AddPlayerAnswer (string playerId, int roundNum, int choiceNum) {
        CustomDebug.Log("Saving " + Accessor.Data.PlayerIdToStr(playerId) + " answer in round " + roundNum);
		if (!playerAnswers.ContainsKey(playerId)) {
			playerAnswers.Add(playerId, new Dictionary<int, PlayerAnswer>());
		}
		
		if (playerAnswers[playerId].ContainsKey(roundNum)) {
            CustomDebug.Log(Accessor.Data.PlayerIdToStr(playerId) + " answer for round " + roundNum + " has already been saved");
		} else {
			playerAnswers[playerId].Add(roundNum, new PlayerAnswer(roundNum, choiceNum));
		}
	}
	
	// The last answer in every round for both players.
	class PlayerAnswer {
		public readonly int RoundNum;
		public readonly int ChoiceNum;
		
		public PlayerAnswer(int roundNum, int choiceNum) {
			this.RoundNum = roundNum;
			this.ChoiceNum = choiceNum;
		}
	}
}
