/// <summary>
/// Win and correct-answer streak counts, each paired with its longest value.
/// </summary>
public class StreakFields
{
	public int Wins { get; set; }
	public int LongestWins { get; set; }
	public int CorrectAnswers { get; set; }
	public int LongestCorrectAnswers { get; set; }
}
