// Stand-in for the game server and CDN: the JSON the client's models read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		const string Cdn = "https://cdn.example";

		static JObject Ev(string ev, object body)
		{
			var o = body == null ? new JObject() : JObject.FromObject(body);
			if (ev != null) o.AddFirst(new JProperty("Event", ev));
			return o;
		}

		static JObject Error(string command, string type, string message)
		{
			return new JObject { ["Event"] = "ERROR", ["Command"] = command, ["ErrorType"] = type, ["Message"] = message };
		}

		static object LevelView(int[] l) { return new { Number = l[0], XP = l[1], NextLevelXP = l[2] }; }

		int[] PlayerLevel(PlayerRec p) { return GameData.Level(State.Data.Settings.playerLevels, p.XP); }

		JObject PlayerView(PlayerRec p, string ev, bool withToken = false)
		{
			var o = Ev(ev, new {
				p.Id, p.Name, Currency = new { p.Soft, p.Hard }, Level = LevelView(PlayerLevel(p)), p.XP,
				Stats = new { Overall = new { DaysPlayed = p.DaysPlayed.Count, SoftCurrencyGained = p.SoftGained, HardCurrencyGained = p.HardGained,
					p.Wins, p.Losses, p.Draws, p.MatchCount, p.CorrectAnswers, p.IncorrectAnswers, AnswerCount = p.CorrectAnswers + p.IncorrectAnswers } },
				Streaks = new { Overall = new { Wins = p.WinStreak, LongestWins = p.LongestWinStreak, CorrectAnswers = p.CorrectStreak, LongestCorrectAnswers = p.LongestCorrectStreak } },
				p.Ctime, p.Achievements, avatarURL = p.AvatarUrl,
				followers = State.Followers(p.Id).Count, followees = p.Followees.Count
			});
			if (withToken) o["AuthToken"] = p.AuthToken;
			return o;
		}

		object PackView(PackData d, PlayerRec p)
		{
			int xp;
			p.PackXP.TryGetValue(d.id, out xp);
			var levels = State.Data.Settings.packLevels;
			return new {
				Id = d.id, Name = d.name, Description = d.description, Image = Cdn + "/images/packs/" + d.id + ".png", Tags = d.tags,
				ReleaseDate = DateTimeOffset.Parse(d.released, CultureInfo.InvariantCulture).ToUnixTimeMilliseconds(),
				SoftCurrencyPrice = d.soft, HardCurrencyPrice = d.hard, Level = LevelView(GameData.Level(levels, xp)), MaxLevel = levels.Count,
				XP = xp, IsOwned = p.OwnedPacks.Contains(d.id), IsLocalised = false, LeaderboardId = d.id
			};
		}

		JObject MatchView(MatchRec m, string ev)
		{
			var questions = new JObject();
			for (int i = 0; i < m.Questions.Count; i++) {
				var q = m.Questions[i];
				var pack = State.Data.Pack(m.PackId);
				questions[(i + 1).ToString()] = JObject.FromObject(new {
					Id = m.PackId + "-" + pack.questions.IndexOf(q), Text = q.text, Theme = pack.name, Category = pack.tags[0], Difficulty = q.difficulty,
					Choices = q.choices.Select((c, k) => new { Text = c, IsCorrect = k == 0 })
				});
			}
			return Ev(ev, new {
				m.Id, packId = m.PackId, creatorId = m.IsDuel ? m.CreatorId : null,
				Participants = m.PlayerIds.ToDictionary(id => id, id => PlayerView(State.Players[id], null)),
				Questions = questions,
				Answers = m.Answers.ToDictionary(a => a.Key, a => a.Value.ToDictionary(r => r.Key.ToString(), r => new { r.Value.ChoiceNum, r.Value.IsCorrect, r.Value.Points })),
				Score = Scores(m)
			});
		}

		static Dictionary<string, int> Scores(MatchRec m) { return m.PlayerIds.ToDictionary(id => id, m.Score); }

		static JObject ScoreUpdateView(MatchRec m, string playerId, int round)
		{
			var a = m.Answers[playerId][round];
			return Ev("ANSWERED", new { MatchId = m.Id, PlayerId = playerId, RoundNum = round, a.ChoiceNum, a.IsCorrect, a.Points, Score = Scores(m) });
		}

		JObject ResultView(MatchRec m, string playerId, bool withOpponent)
		{
			var r = m.Results[playerId];
			var rewards = new JObject { ["MATCH"] = Items(r.Coins, 0, null, r.XP) };
			if (r.LevelUpCoins > 0) rewards["LEVEL_UP"] = Items(r.LevelUpCoins, 0, null);
			if (r.PackLevelUpCoins > 0) rewards["PACK_LEVEL_UP"] = Items(r.PackLevelUpCoins, 0, null);
			if (r.NewAchievements.Count > 0) rewards["ACHIEVEMENTS"] = AchievementRewards(r.NewAchievements);
			var o = Ev("MATCH_ENDED", new {
				MatchId = m.Id, PackId = m.PackId, r.Result, Score = Scores(m),
				Answers = new { correct = r.Correct, incorrect = r.Incorrect }, PackLevel = LevelView(r.PackLevel),
				PackXP = State.Players[playerId].PackXP[m.PackId], LeaderboardPosition = r.Position, LeaderboardRating = r.Rating
			});
			o["Player"] = PlayerView(State.Players[playerId], null);
			o["Rewards"] = rewards;
			if (withOpponent) o["Opponents"] = new JArray(ResultView(m, m.Opponent(playerId), false));
			return o;
		}

		/// <summary>A reward group: { "SOFT_CURRENCY": {IntValue}, "HARD_CURRENCY": ..., "PACK": {StringValue}, "XP": ... } (zero items left out).</summary>
		static JObject Items(int soft, int hard, string pack, int xp = 0)
		{
			var g = new JObject();
			if (soft != 0) g["SOFT_CURRENCY"] = new JObject { ["IntValue"] = soft };
			if (hard != 0) g["HARD_CURRENCY"] = new JObject { ["IntValue"] = hard };
			if (pack != null) g["PACK"] = new JObject { ["IntValue"] = 0, ["StringValue"] = pack };
			if (xp != 0) g["XP"] = new JObject { ["IntValue"] = xp };
			return g;
		}

		static JObject AchievementRewards(List<string> ids)
		{
			var g = new JObject();
			foreach (var id in ids) g[id] = new JObject { ["IntValue"] = 0, ["StringValue"] = id };
			return g;
		}

		object AchievementView(AchievementData a)
		{
			return new { a.id, a.title, a.description, images = new { big = Cdn + "/images/achievements/" + a.id + ".png" }, a.attributeName, a.attributeLevel };
		}

		// Duel state of one player: Invited, notStarted, Started, Finished.
		string DuelPlayerState(MatchRec m, string id)
		{
			if (m.State == "OPENED" && id != m.CreatorId) return "Invited";
			int n = m.AnsweredCount(id);
			return n == 0 ? "notStarted" : n < MatchRec.Rounds ? "Started" : "Finished";
		}

		object DirectMatchView(MatchRec m)
		{
			return new {
				m.Id, packId = m.PackId, timestamp = m.Timestamp, matchState = m.State, Rounds = MatchRec.Rounds,
				metadata = new {
					creatorId = m.CreatorId,
					players = m.PlayerIds.ToDictionary(id => id, id => new {
						id, name = State.Players[id].Name, avatarURL = State.Players[id].AvatarUrl, state = DuelPlayerState(m, id),
						answered = m.AnsweredCount(id), correct = m.Answers[id].Values.Count(a => a.IsCorrect), timedOut = DuelTimedOut(m, id)
					})
				}
			};
		}

		object FollowItem(PlayerRec p, string idKey, bool withFriend, string of)
		{
			var o = new JObject { [idKey] = p.Id, ["name"] = p.Name, ["avatarURL"] = p.AvatarUrl, ["xp"] = p.XP, ["level"] = JObject.FromObject(LevelView(PlayerLevel(p))) };
			if (withFriend) o["friend"] = State.Friends(p.Id, of);
			return o;
		}

		JObject LeaderboardEntry(string packId, string playerId)
		{
			var board = Board(packId);
			RatingRec r;
			var p = State.Players[playerId];
			if (!board.TryGetValue(playerId, out r)) return JObject.FromObject(new { p.Id, p.Name, rating = 0, win = 0, loss = 0, draw = 0, gamesPlayed = 0, position = 0 });
			return JObject.FromObject(new { p.Id, p.Name, rating = r.Rating, win = r.Win, loss = r.Loss, draw = r.Draw, gamesPlayed = r.Win + r.Loss + r.Draw, position = Position(packId, playerId) });
		}
	}
}
