using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A match as the server sends it. Each player moves through the rounds at their own pace: a player's
/// round is the first one they have not answered (Questions.Count + 1 once all are answered).
/// </summary>
public class Match
{
	public string Id { get; set; }
	public string packId { get; set; }
	public string creatorId { get; set; }   // the duel's creator; null for live matches
	public Dictionary<string, int> Score { get; set; }
	public Dictionary<string, Player> Participants { get; set; }
	public Dictionary<int, Question> Questions { get; set; }
	public Dictionary<string, Dictionary<int, Answer>> Answers { get; set; }

	int RoundCount { get { return Questions.Count; } }

	public int GetRoundNumber(string playerId)
	{
		int round = 1;
		while (round <= RoundCount && GetAnswer(playerId, round) != null) round++;
		return round;
	}

	// The player's answers by round; null before their first.
	Dictionary<int, Answer> AnswersOf(string playerId)
	{
		Dictionary<int, Answer> answers;
		return playerId != null && Answers != null && Answers.TryGetValue(playerId, out answers) ? answers : null;
	}

	public Answer GetAnswer(string playerId, int roundNum)
	{
		var answers = AnswersOf(playerId);
		Answer answer;
		return answers != null && answers.TryGetValue(roundNum, out answer) ? answer : null;
	}

	public Question GetQuestion(int roundNum) { return Questions[roundNum]; }

	/// <summary>
	/// The state of the player's current round: both answered -> Answered, only the player ->
	/// WaitingForOpponent, only the opponent -> WaitingForPlayer, neither -> RoundInProgress. A duel
	/// ignores the opponent (they play in their own turn).
	/// </summary>
	public GameState GetRoundState(string playerId, string opponentId, bool directMatchLogic)
	{
		int round = GetRoundNumber(playerId);
		bool playerAnswered = round > RoundCount;
		if (directMatchLogic) return playerAnswered ? GameState.Answered : GameState.RoundInProgress;
		if (playerAnswered) return GetRoundNumber(opponentId) > RoundCount ? GameState.Answered : GameState.WaitingForOpponent;
		return GetAnswer(opponentId, round) != null ? GameState.WaitingForPlayer : GameState.RoundInProgress;
	}

	// The player's points in the rounds before roundNum.
	public int GetPlayerScoreForRounds(string playerId, int roundNum)
	{
		var answers = AnswersOf(playerId);
		return answers == null ? 0 : answers.Where(kv => kv.Key < roundNum).Sum(kv => kv.Value.Points);
	}

	/// <summary>
	/// Duel turn rule: the player may play the next round when the opponent already answered it, or
	/// when it is the player's round to open (the creator opens odd rounds, the other player even
	/// ones).
	/// </summary>
	public bool IsDirectMatchReady(string playerId)
	{
		string opponentId = Participants.Keys.First(k => k != playerId);
		return DirectMatch.IsTurnOf(creatorId == null || playerId == creatorId, GetRoundNumber(playerId) - 1, GetRoundNumber(opponentId) - 1, RoundCount);
	}

	/// <summary>
	/// Takes over a score update's totals and stores the answer it reports; an update without a
	/// player (a resume's) carries only totals.
	/// </summary>
	public void ApplyScoreUpdate(ScoreUpdate update)
	{
		if (update.Score != null)
		{
			if (Score == null) Score = new Dictionary<string, int>();
			foreach (var kv in update.Score) Score[kv.Key] = kv.Value;
		}
		if (update.PlayerId == null) return;
		if (Answers == null) Answers = new Dictionary<string, Dictionary<int, Answer>>();
		if (!Answers.ContainsKey(update.PlayerId)) Answers[update.PlayerId] = new Dictionary<int, Answer>();
		Answers[update.PlayerId][update.RoundNum] = new Answer { ChoiceNum = update.ChoiceNum, IsCorrect = update.IsCorrect, Points = update.Points };
	}

	public override string ToString()
	{
		return "Match " + Id + " (pack " + packId + ", score " + (Score == null ? "-" : string.Join(", ", Score.Select(kv => kv.Key + ":" + kv.Value))) + ")";
	}
}
