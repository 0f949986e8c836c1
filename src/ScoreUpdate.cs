/*
 * One scored choice: the player, round and choice number, whether it was correct, the points, and
 * a string-keyed score table.
 */
using System.Collections.Generic;

public class ScoreUpdate
{
	public string PlayerId { get; set; }
	public int RoundNum { get; set; }
	public int ChoiceNum { get; set; }
	public bool IsCorrect { get; set; }
	public int Points { get; set; }
	public Dictionary<string, int> Score { get; set; }
}
