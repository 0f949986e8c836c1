using System.Collections.Generic;

/// <summary>The rewards the server grants per reported action (GET /actions).</summary>
public class RewardSettings
{
	public List<ActionReward> Actions { get; set; }

	public class ActionReward
	{
		public string Action { get; set; }
		public Dictionary<string, Reward> Rewards { get; set; }
	}

	// The amount of item granted for action, 0 if none.
	public int GetReward(string action, string item = "SOFT_CURRENCY")
	{
		if (Actions == null) return 0;
		foreach (var a in Actions)
		{
			Reward r;
			if (a.Action == action && a.Rewards != null && a.Rewards.TryGetValue(item, out r)) return r.IntValue;
		}
		return 0;
	}
}
