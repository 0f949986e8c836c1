using System.Collections.Generic;

/// <summary>
/// Rewards: group (e.g. "ACHIEVEMENTS", "PROMO", an action name) -> item ("SOFT_CURRENCY", "XP", an
/// achievement id...) -> reward.
/// </summary>
public class HasRewards
{
	public Dictionary<string, Dictionary<string, Reward>> Rewards { get; set; }

	// Sum of IntValue of this item over all reward groups.
	public int SumRewardsByItem(string item)
	{
		int sum = 0;
		foreach (var group in Rewards.Values)
		{
			Reward r;
			if (group.TryGetValue(item, out r)) sum += r.IntValue;
		}
		return sum;
	}
}
