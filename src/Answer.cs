/// <summary>
/// One player's answer in one round; ChoiceNum 0 means the round timed out.
/// </summary>
public class Answer
{
	public int ChoiceNum { get; set; }
	public bool IsCorrect { get; set; }
	public int Points { get; set; }

	public override string ToString() { return "choice " + ChoiceNum + (IsCorrect ? " (correct, " : " (incorrect, ") + Points + " points)"; }
}
