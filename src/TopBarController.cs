/*
 * The in-match top bar, showing names, scores, a round label and a points bar that animates toward
 * the player's share of the total. UpdatePointsBar builds an ease-in-out curve over
 * pointsBarUpdateTime seconds, starting from the current fill, and Update samples it every frame.
 * The same call sets the bolt's Victory, Defeat or Draw trigger. The animator is fetched in
 * OnEnable, so SlideOut and AnimatePointsBar need the object to have been enabled first.
 */
using UnityEngine;
using UnityEngine.UI;
using Soomla;

public class TopBarController : MonoBehaviour 
{
    private const string BOLT_ANIMATION_TRIGGER_VICTORY = "Victory";
    private const string BOLT_ANIMATION_TRIGGER_DRAW = "Draw";
    private const string BOLT_ANIMATION_TRIGGER_DEFEAT = "Defeat";
    private const string POINTS_BAR_ANIMATION_TRIGGER_SLIDEOUT = "SlideOut";

	[Localized("TopBar/Round")]
	private const string ROUND_NAME = "Round";

	public Text playerScore;
	public Text opponentScore;
    public Text round;
    public Image pointsBar;

    public Text playerName;
    public Text opponentName;

    public GameObject bolt;

    public float pointsBarUpdateTime;

    private AnimationCurve curve;
    private Animator animator;

    private void OnEnable() 
    {
       animator = gameObject.GetComponent<Animator>();
    }

    public void SetNamesAndResetScore(string playerName, string opponentName)
    {
        playerScore.text = "0";
        opponentScore.text = "0";

        this.playerName.text = playerName;
        this.opponentName.text = opponentName;
    }

    public void UpdatePointsBar(Accessor Accessor) 
    {
        string playerId = Accessor.Data.player.Id;
        string opponentId = Accessor.Data.opponent.Id;
        Match match = Accessor.Data.match;

        // The round comes from the player's progress. In a direct match, the opponent's score
        // comes from GetPlayerScoreForRounds with this round number rather than from the running
        // Score total.
        int roundNum = match.GetRoundNumber(playerId);
        int playerPoints = match.Score[playerId];

        int opponentPoints = 0;
        if (Accessor.Data.directMatchLogic) 
        {
            opponentPoints = match.GetPlayerScoreForRounds(opponentId, roundNum);
        } 
        else 
        {
            opponentPoints = match.Score[opponentId];
        }

        this.UpdatePointsBar(playerPoints, opponentPoints);
    }

    public void UpdatePointsBar(int playerPoints, int opponentPoints)
    {
        playerScore.text = playerPoints.ToString();
        opponentScore.text = opponentPoints.ToString();

        this.AnimateBolt(playerPoints, opponentPoints);

        float fromFloat = pointsBar.fillAmount;
        // Gives the player's share of all points: 3 vs 1 gives 0.75, and 0 vs 0 gives an even 0.5
        // instead of dividing by zero.
        float toFloat = playerPoints + opponentPoints != 0 ? playerPoints / ((float)playerPoints + (float)opponentPoints) : 0.5f;
        // The keys use absolute times, so sampling with Time.time in Update moves the fill from
        // fromFloat to toFloat over pointsBarUpdateTime seconds.
        curve = AnimationCurve.EaseInOut(Time.time, fromFloat, Time.time + pointsBarUpdateTime, toFloat);
    }

    public void UpdateRoundCounter(int roundNum, float seconds) 
    {
        // The label changes only after the delay, with roundNum captured at call time.
        Wait.Run(seconds, () =>
            round.text = Localizer.Instance.Get("TopBar/Round", ROUND_NAME) + "\n" + roundNum);
    }

    public void SlideOut() 
    {
        animator.SetBool(POINTS_BAR_ANIMATION_TRIGGER_SLIDEOUT, true);
    }

    public void AnimatePointsBar(string triggerName) 
    {
        animator.SetTrigger(triggerName);
    }
     
    private void AnimateBolt(int playerPoints, int opponentPoints) 
    {
        Animator boltAnimator = bolt.GetComponent<Animator>();

        // All three triggers are reset first, so a trigger left unconsumed by an earlier update
        // cannot fire together with the new one.
        boltAnimator.ResetTrigger(BOLT_ANIMATION_TRIGGER_VICTORY);
        boltAnimator.ResetTrigger(BOLT_ANIMATION_TRIGGER_DEFEAT);
        boltAnimator.ResetTrigger(BOLT_ANIMATION_TRIGGER_DRAW);

        if (playerPoints > opponentPoints) 
        {
            boltAnimator.SetTrigger(BOLT_ANIMATION_TRIGGER_VICTORY);
        } 
        else if (playerPoints < opponentPoints) 
        {
            boltAnimator.SetTrigger(BOLT_ANIMATION_TRIGGER_DEFEAT);
        } 
        else 
        {
            boltAnimator.SetTrigger(BOLT_ANIMATION_TRIGGER_DRAW);
        }
    }

    private void Update()
    {
        // The fill stays as it is until UpdatePointsBar has created the curve.
        if (curve != null) pointsBar.fillAmount =curve.Evaluate(Time.time);
    }

}
