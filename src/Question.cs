using System.Collections.Generic;

public class Question
{
	public string Id { get; set; }
	public string Text { get; set; }
	public string Theme { get; set; }
	public string Category { get; set; }
	public int Difficulty { get; set; }
	// Choice 1 (the first) is the correct one as sent by the server; cards show them shuffled.
	public List<Choice> Choices { get; set; }

	// 1-based; null when there is no such choice (e.g. 0 for a timeout).
	public Choice GetChoice(int choiceNum)
	{
		return choiceNum >= 1 && choiceNum <= Choices.Count ? Choices[choiceNum - 1] : null;
	}
}
