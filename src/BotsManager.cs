using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The bots from the CDN's bots.json: { ChallengeTimeoutSecs, CorrectAnswerPct (0..1), Bots: [ {
/// Id, Name } ] }.
/// </summary>
public class BotsManager
{
	static BotsManager instance;
	public static BotsManager Instance { get { return instance ?? (instance = new BotsManager()); } }

	class BotsConfig
	{
		public int ChallengeTimeoutSecs;
		public double CorrectAnswerPct;
		public List<Bot> Bots = new List<Bot>();
	}

	BotsConfig config = new BotsConfig();
	int next;

	/// <summary>
	/// Share of rounds a bot answers correctly (0..1).
	/// </summary>
	public double CorrectAnswerPct { get { return config.CorrectAnswerPct; } }

	public void Init(string json)
	{
		config = JsonConvert.DeserializeObject<BotsConfig>(json);
		next = 0;
	}

	public bool IsBot(string playerId) { return config.Bots.Exists(bot => bot.Id == playerId); }

	/// <summary>
	/// Seconds a challenge waits for a human opponent before a bot takes it.
	/// </summary>
	public int ChallengeTimeoutSecs() { return config.ChallengeTimeoutSecs; }

	/// <summary>
	/// The bots in turn.
	/// </summary>
	public Bot NextBot()
	{
		return config.Bots[next++ % config.Bots.Count];
	}
}
