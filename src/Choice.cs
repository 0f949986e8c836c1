/// <summary>
/// One answer option: its Text and whether IsCorrect is set.
/// </summary>
public class Choice
{
	public string Text { get; set; }
	public bool IsCorrect { get; set; }
}
