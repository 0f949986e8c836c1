using System.Collections.Generic;

/// <summary>
/// The rewards the server grants per reported action (GET /actions).
/// </summary>
public class RewardSettings
{
	public List<ActionReward> Actions { get; set; }

	public class ActionReward
	{
		public string Action { get; set; }
		public Dictionary<string, Reward> Rewards { get; set; }
	}

	// The coins granted for action, 0 if none.
	public int GetReward(string action)
	{
		foreach (var a in Actions)
		{
			Reward r;
			if (a.Action == action && a.Rewards.TryGetValue("SOFT_CURRENCY", out r)) return r.IntValue;
		}
		return 0;
	}
}
