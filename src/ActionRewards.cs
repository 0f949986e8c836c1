/// <summary>
/// Adds a settable Player to whatever HasRewards holds.
/// </summary>
public class ActionRewards : HasRewards
{
	public Player Player { get; set; }
}
