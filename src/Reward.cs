/// <summary>
/// An amount (currencies, XP) or an id (pack, achievement).
/// </summary>
public class Reward
{
	public int IntValue { get; set; }
	public string StringValue { get; set; }
}
