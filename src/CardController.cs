using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One question card. MatchScreenController clones the template per round, calls PrepareCard (which
/// hides the clone) and activates it when its round starts. revealDelaySecs later the answer timer
/// starts; a click on an answer button answers once, and a timer that runs out sends the timeout.
/// The server lists the correct choice first, so the four choices are shown shuffled.
/// </summary>
public class CardController : MonoBehaviour
{
	[Localized("Card/Seconds")]
	public const string STR_SECONDS = "s";

	public int RoundNumber;
	public Question question;
	public MatchScreenController MatchCtrl;
	public BackgroundMatchController BackgroundMatchCtrl;
	public TopBarController TopBarCtrl;

	public Text questionText;
	public Text choiceText1, choiceText2, choiceText3, choiceText4;
	public Text timerText;
	public Image timerBar;
	public GameObject rightGlow, wrongGlow;
	public GameObject opponentRightGlow, opponentWrongGlow;
	public GameObject waitingForOpponentHint, opponentDisconnectedHint;
	public Color rightColor = new Color(0.2f, 0.8f, 0.2f, 1f);
	public Color wrongColor = new Color(0.9f, 0.2f, 0.2f, 1f);

	// The server's rounds last 30 s (NetworkGameService.roundDurationInEditor is 30000 ms).
	public float roundDurationSecs = 30f;
	public float revealDelaySecs = 0.5f;

	private static System.Random random = new System.Random();
	// order[b] is the choice number shown on answer button b + 1.
	private int[] order;

	// The choice number (1..4, as the server counts) once the player answered, 0 otherwise.
	private int chosenChoice;
	private float remaining;
	private float revealAt;
	private bool timerStarted;
	private bool finished;

	private Text[] ChoiceTexts { get { return new Text[] { choiceText1, choiceText2, choiceText3, choiceText4 }; } }

	public void PrepareCard()
	{
		questionText.text = question.Text;
		order = new int[] { 1, 2, 3, 4 };
		for (int i = 3; i > 0; i--)
		{
			int j = random.Next(i + 1);
			int swap = order[i]; order[i] = order[j]; order[j] = swap;
		}
		for (int b = 0; b < 4; b++)
		{
			ChoiceTexts[b].text = question.GetChoice(order[b]).Text;
		}
		foreach (var go in new GameObject[] { rightGlow, wrongGlow, opponentRightGlow, opponentWrongGlow, waitingForOpponentHint, opponentDisconnectedHint })
		{
			go.SetActive(false);
		}
		remaining = roundDurationSecs;
		ShowTimer();
		// Hidden until MatchScreenController slides it in.
		gameObject.SetActive(false);
	}

	void OnEnable()
	{
		revealAt = Time.time + revealDelaySecs;
	}

	void Update()
	{
		if (finished) return;
		if (!timerStarted)
		{
			if (Time.time >= revealAt) StartTimer();
			return;
		}
		remaining -= Time.deltaTime;
		ShowTimer();
		if (remaining <= 0f)
		{
			finished = true;
			CustomDebug.Log("Round " + RoundNumber + " timed out");
			MatchCtrl.AnswerTimedOut(RoundNumber);
			ShowResult(false);
		}
	}

	/// <summary>
	/// Answer button 1..4 (top to bottom). Only the first click of the round counts.
	/// </summary>
	public void ClickChoice(int button)
	{
		if (finished) return;
		if (!timerStarted) StartTimer();
		finished = true;
		chosenChoice = order[button - 1];
		MatchCtrl.Answer(RoundNumber, chosenChoice);
		ShowResult(question.GetChoice(chosenChoice).IsCorrect);
	}

	public void DecrementTimer(int seconds)
	{
		remaining -= seconds;
		ShowTimer();
	}

	public bool IsTimedOut()
	{
		return timerStarted && remaining <= 0f;
	}

	public void OpponentAnsweredCorrectly() { opponentRightGlow.SetActive(true); }
	public void OpponentAnsweredIncorrectly() { opponentWrongGlow.SetActive(true); }
	public void ShowWaitingForOpponent() { waitingForOpponentHint.SetActive(true); }
	public void HideWaitingForOpponent() { waitingForOpponentHint.SetActive(false); }
	public void ShowOpponentDisconnected() { opponentDisconnectedHint.SetActive(true); }
	public void HideOpponentDisconnected() { opponentDisconnectedHint.SetActive(false); }

	private void StartTimer()
	{
		timerStarted = true;
		MatchCtrl.CardTimerStarted();
		SendMessageUpwards("TransitionToRoundInProgress");
	}

	private void ShowTimer()
	{
		float left = remaining > 0f ? remaining : 0f;
		timerText.text = (int)System.Math.Ceiling(left) + Localizer.Instance.Get("Card/Seconds", STR_SECONDS);
		timerBar.fillAmount = left / roundDurationSecs;
	}

	/// <summary>
	/// Marks the correct choice, and the chosen one when it was wrong.
	/// </summary>
	private void ShowResult(bool correct)
	{
		(correct ? rightGlow : wrongGlow).SetActive(true);
		for (int b = 0; b < 4; b++)
		{
			if (question.GetChoice(order[b]).IsCorrect) ChoiceTexts[b].color = rightColor;
			else if (order[b] == chosenChoice) ChoiceTexts[b].color = wrongColor;
		}
		BackgroundMatchCtrl.Animate(correct ? BackgroundMatchController.AnimationType.Positive : BackgroundMatchController.AnimationType.Negative);
		SendMessageUpwards("FireTrigger", correct ? "CorrectAnswer" : "WrongAnswer");
	}
}
