/// <summary>
/// Overall match and answer counters, each count being the sum of its parts. WinPercentString uses
/// integer division, so 2 wins in 3 matches gives "66". CorrectAnswerRatio keeps the fraction, so 2
/// correct of 3 gives 66.67.
/// </summary>
public class StatsFields
{
	public int DaysPlayed { get; set; }
	public int SoftCurrencyGained { get; set; }
	public int HardCurrencyGained { get; set; }
	public int Wins { get; set; }
	public int Losses { get; set; }
	public int Draws { get; set; }
	public int CorrectAnswers { get; set; }
	public int IncorrectAnswers { get; set; }

	public int MatchCount { get { return Wins + Losses + Draws; } }
	public int AnswerCount { get { return CorrectAnswers + IncorrectAnswers; } }

	// Whole percent of won matches, "0" before any match.
	public string WinPercentString { get { return (MatchCount == 0 ? 0 : Wins * 100 / MatchCount).ToString(); } }

	// Percent (0..100) of correct answers.
	public float CorrectAnswerRatio { get { return AnswerCount == 0 ? 0f : CorrectAnswers * 100f / AnswerCount; } }
}
