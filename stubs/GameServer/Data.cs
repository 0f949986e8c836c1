// Stand-in for the game server and CDN: the data files and the in-memory state they seed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class QuestionData { public string text; public List<string> choices; public int difficulty; }   // choices[0] is the correct one

	public class PackData
	{
		public string id, name, description, released;
		public List<string> tags;
		public int soft, hard;
		public bool free;
		public List<QuestionData> questions;
	}

	public class AchievementData { public string id, title, description, attributeName; public int attributeLevel; }
	public class ActionData { public string action; public int soft, hard; public bool once; }
	public class PromoData { public string code, campaign, pack; public int soft, hard; }
	public class BotData { public string id, name, avatarUrl; public int xp; }

	public class Settings
	{
		public string lowestAppVersion;
		public int startSoft, startHard, levelUpCoins, packLevelUpCoins, incorrectAnswerPoints, timedOutAnswerPoints;
		public int finishedMatchXP, xpPerCorrectAnswer, victoryXPBonus, finishedMatchCurrency, victoryBonusCurrency, ratingStart;
		public List<int> playerLevels, packLevels, correctAnswerPoints;
		public Dictionary<string, int> rating, iapProducts;
	}

	/// <summary>The data files of stubs/GameServer/data, read once per server.</summary>
	public class GameData
	{
		public Settings Settings;
		public List<PackData> Packs;
		public List<AchievementData> Achievements;
		public List<ActionData> Actions;
		public List<PromoData> PromoCodes;
		public List<BotData> Bots;

		public static GameData Load(string folder)
		{
			T Read<T>(string file) { return JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(folder, file))); }
			var d = new GameData();
			d.Settings = Read<Settings>("settings.json");
			d.Packs = Read<List<PackData>>("packs.json");
			d.Achievements = Read<List<AchievementData>>("achievements.json");
			d.Actions = Read<List<ActionData>>("actions.json");
			d.PromoCodes = Read<List<PromoData>>("promocodes.json");
			d.Bots = Read<JObject>("cdn/bots.json")["Bots"].ToObject<List<BotData>>();
			return d;
		}

		public PackData Pack(string id) { return Packs.FirstOrDefault(p => p.id == id); }

		/// <summary>Level number (1-based) for an XP total on the given thresholds, with its start and next threshold.</summary>
		public static int[] Level(List<int> thresholds, int xp)
		{
			int n = thresholds.Count(t => xp >= t);
			int start = thresholds[n - 1];
			int next = n < thresholds.Count ? thresholds[n] : start;
			return new[] { n, start, next };
		}
	}

	public class NotificationRec { public string Type; public Dictionary<string, string> Meta; public long Timestamp; }
	public class PushEndpoint { public string Platform, Endpoint; }
	public class RatingRec { public int Rating, Win, Loss, Draw; }

	public class PlayerRec
	{
		public string Id, Name, AuthToken, AvatarUrl;
		public bool IsBot;
		public long Ctime;
		public int Soft, Hard, XP;
		public Dictionary<string, string> LinkedIds = new Dictionary<string, string>();   // normalised type (FACEBOOK, GAMECENTER) -> id
		public HashSet<string> OwnedPacks = new HashSet<string>();
		public Dictionary<string, int> PackXP = new Dictionary<string, int>();
		public List<string> Achievements = new List<string>();
		public HashSet<string> Followees = new HashSet<string>();
		public List<PushEndpoint> PushEndpoints = new List<PushEndpoint>();
		public HashSet<string> RedeemedCodes = new HashSet<string>();
		public HashSet<string> RewardedActions = new HashSet<string>();
		public List<NotificationRec> Notifications = new List<NotificationRec>();
		public HashSet<string> DaysPlayed = new HashSet<string>();
		public int Wins, Losses, Draws, MatchCount, CorrectAnswers, IncorrectAnswers, SoftGained, HardGained;
		public int WinStreak, LongestWinStreak, CorrectStreak, LongestCorrectStreak;
	}

	public class AnswerRec { public int ChoiceNum; public bool IsCorrect; public int Points; public long Time; }

	public class ResultRec
	{
		public string Result;   // WIN, LOSS, DRAW
		public int Correct, Incorrect, XP, Coins, LevelUpCoins, PackLevelUpCoins, Rating, Position;
		public int[] PackLevel;
		public List<string> NewAchievements = new List<string>();
	}

	public class MatchRec
	{
		public const int Rounds = 5;
		public string Id, PackId, CreatorId;
		public bool IsDuel;
		public string State;   // live: RUNNING / FINISHED; duel: OPENED / ACCEPTED / DECLINED / FINISHED
		public List<string> PlayerIds = new List<string>();
		public List<QuestionData> Questions = new List<QuestionData>();
		public Dictionary<string, Dictionary<int, AnswerRec>> Answers = new Dictionary<string, Dictionary<int, AnswerRec>>();
		public Dictionary<string, ResultRec> Results = new Dictionary<string, ResultRec>();
		public long Created, Timestamp, TurnStarted;   // ms since the epoch; TurnStarted: when the current duel turn began

		public string Opponent(string playerId) { return PlayerIds.FirstOrDefault(p => p != playerId); }
		public int AnsweredCount(string playerId) { return Answers[playerId].Count; }
		public int Score(string playerId) { return Answers[playerId].Values.Sum(a => a.Points); }
		public bool AllAnswered { get { return PlayerIds.All(p => AnsweredCount(p) >= Rounds); } }
	}

	public class ChallengeRec { public string PlayerId, Key, PackId; }

	/// <summary>Everything the server holds; tests may read and change it (take the lock: lock (server.State)).</summary>
	public class ServerState
	{
		public GameData Data;
		public string LowestAppVersion;
		public Dictionary<string, PlayerRec> Players = new Dictionary<string, PlayerRec>();
		public Dictionary<string, MatchRec> Matches = new Dictionary<string, MatchRec>();
		public List<ChallengeRec> Challenges = new List<ChallengeRec>();   // waiting challengers
		public Dictionary<string, Dictionary<string, RatingRec>> Ratings = new Dictionary<string, Dictionary<string, RatingRec>>();   // packId -> playerId

		public PlayerRec PlayerByName(string name)
		{
			return Players.Values.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		public List<string> Followers(string playerId)
		{
			return Players.Values.Where(p => p.Followees.Contains(playerId)).Select(p => p.Id).ToList();
		}

		public bool Friends(string a, string b) { return Players[a].Followees.Contains(b) && Players[b].Followees.Contains(a); }
	}
}
