// Stand-in for the game server and CDN: WebSocket commands, matchmaking, rounds, duels, results and achievements.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		// ---------------- WebSocket commands (state lock held) ----------------

		void Command(Sock s, JObject c)
		{
			string cmd = (string)c["command"];
			if (cmd == "PING") { Send(s, new { Event = "PONG" }); return; }
			if (cmd == "LOGIN") {
				PlayerRec p;
				if (!State.Players.TryGetValue((string)c["playerId"] ?? "", out p) || p.IsBot || p.AuthToken != (string)c["authToken"]) {
					Send(s, Error("LOGIN", "AUTH_FAILED", "unknown player or wrong auth token"));
					return;
				}
				s.PlayerId = p.Id;
				sockets[p.Id] = s;
				Send(s, PlayerView(p, "LOGGED_IN", true));
				return;
			}
			var me = State.Players[s.PlayerId];
			MatchRec m = null;
			if (c["matchId"] != null && !State.Matches.TryGetValue((string)c["matchId"], out m)) { Send(s, Error(cmd, "MATCH_NOT_FOUND", (string)c["matchId"])); return; }
			switch (cmd) {
				case "CHALLENGE": Challenge(s, me, c); break;
				case "CANCEL_CHALLENGE":
					int n = State.Challenges.RemoveAll(x => x.PlayerId == me.Id);
					Send(s, new { Event = "CHALLENGE_CANCELLED", NumCancelled = n });
					break;
				case "ANSWER":
				case "ANSWER_TIMEOUT":
					string who = cmd == "ANSWER" ? (string)c["playerId"] : (string)c["opponentId"];
					// A player answers for themself, and for the bot of their bot match (the client plays it).
					if (m == null || !m.PlayerIds.Contains(me.Id) || !m.PlayerIds.Contains(who) || (who != me.Id && !State.Players[who].IsBot)) {
						Send(s, Error(cmd, "INVALID", "not your match"));
						break;
					}
					// A repeated, late or out-of-turn answer is ignored.
					if (!Answer(m, who, (int?)c["roundNum"] ?? 0, cmd == "ANSWER" ? (int?)c["choiceNum"] ?? 0 : 0, s)) Log?.Invoke("ignored " + cmd + " of " + who);
					break;
				case "RESUME_MATCH":
					if (m == null || !m.PlayerIds.Contains(me.Id)) { Send(s, Error(cmd, "MATCH_NOT_FOUND", "no match")); break; }
					if (m.State == "FINISHED") { Send(s, ResultView(m, me.Id, true)); break; }
					// The resume also carries the latest score update, as ANSWERED does, so a round closed meanwhile closes on the client.
					var last = m.Answers.SelectMany(a => a.Value.Select(r => new { a.Key, r.Value.Time, Round = r.Key })).OrderBy(x => x.Time).LastOrDefault();
					var resumed = last == null ? new JObject() : ScoreUpdateView(m, last.Key, last.Round);
					resumed.Merge(MatchView(m, "MATCH_RESUMED"));
					Send(s, resumed);
					break;
			}
		}

		void Challenge(Sock s, PlayerRec me, JObject c)
		{
			State.Challenges.RemoveAll(x => x.PlayerId == me.Id);
			string packId = (string)c["packId"], tag = c["tags"] is JArray t && t.Count > 0 ? (string)t[0] : null;
			string botId = (string)c["opponentId"];
			if (tag == "") tag = null;
			if (packId == null) {
				var owned = State.Data.Packs.Where(d => me.OwnedPacks.Contains(d.id)).ToList();
				var pool = tag == null ? owned : owned.Where(d => d.tags.Any(x => string.Equals(x, tag, StringComparison.OrdinalIgnoreCase))).ToList();
				if (pool.Count == 0) pool = owned.Count > 0 ? owned : State.Data.Packs;
				packId = pool[Rng.Next(pool.Count)].id;
			}
			if (botId != null) { Send(s, MatchView(NewMatch(packId, false, me.Id, botId), "MATCH_STARTED")); return; }
			string key = c["packId"] != null ? "pack:" + packId : tag != null ? "tag:" + tag.ToUpperInvariant() : "any";
			var waiting = State.Challenges.FirstOrDefault(x => x.Key == key && Connected(x.PlayerId));
			if (waiting == null) {
				State.Challenges.Add(new ChallengeRec { PlayerId = me.Id, Key = key, PackId = packId });
				Send(s, new { Event = "CHALLENGE_CREATED", packId });
				return;
			}
			State.Challenges.Remove(waiting);
			var m = NewMatch(waiting.PackId, false, waiting.PlayerId, me.Id);
			var started = MatchView(m, "MATCH_STARTED");
			SendTo(waiting.PlayerId, started);
			Send(s, started);
		}

		MatchRec NewMatch(string packId, bool duel, string a, string b)
		{
			var m = new MatchRec {
				Id = "m" + Guid.NewGuid().ToString("N").Substring(0, 10), PackId = packId, IsDuel = duel, CreatorId = a,
				State = duel ? "OPENED" : "RUNNING", Created = Now(), Timestamp = Now(), TurnStarted = Now()
			};
			m.PlayerIds.Add(a);
			m.PlayerIds.Add(b);
			foreach (var id in m.PlayerIds) m.Answers[id] = new Dictionary<int, AnswerRec>();
			m.Questions = State.Data.Pack(packId).questions.OrderBy(x => Rng.Next()).Take(MatchRec.Rounds).ToList();
			State.Matches[m.Id] = m;
			return m;
		}

		/// <summary>Records one answer (choice 0 = timed out) and tells the players; false when that round isn't open for the player.</summary>
		bool Answer(MatchRec m, string playerId, int round, int choice, Sock from)
		{
			if (m.State == "FINISHED" || m.State == "DECLINED" || round < 1 || round > MatchRec.Rounds || m.Answers[playerId].ContainsKey(round)) return false;
			if (m.IsDuel && (!Ready(m, playerId) || round != m.AnsweredCount(playerId) + 1 || (m.State == "OPENED" && playerId != m.CreatorId))) return false;
			// The client answers for its bot in the round on screen, so a round the bot passed is skipped for good: it times out now.
			if (State.Players[playerId].IsBot && choice > 0) for (int r = 1; r < round; r++) if (!m.Answers[playerId].ContainsKey(r)) Answer(m, playerId, r, 0, null);
			var s = State.Data.Settings;
			var q = m.Questions[round - 1];
			bool correct = choice == 1;
			m.Answers[playerId][round] = new AnswerRec {
				ChoiceNum = choice, IsCorrect = correct, Time = Now(),
				Points = correct ? s.correctAnswerPoints[q.difficulty - 1] : choice == 0 ? s.timedOutAnswerPoints : s.incorrectAnswerPoints
			};
			m.Timestamp = m.TurnStarted = Now();
			var update = ScoreUpdateView(m, playerId, round);
			if (m.IsDuel) {
				// the answer that ends a duel is answered by the result alone (the client leaves a duel after the update of its last turn)
				if (from != null && !m.AllAnswered) Send(from, update);
			} else {
				foreach (var id in m.PlayerIds) SendTo(id, update);
			}
			if (m.AllAnswered) Finish(m, from);
			return true;
		}

		// Duel turn rule (as the client's IsDirectMatchReady): the creator opens odd rounds, the other player even rounds.
		static bool Ready(MatchRec m, string playerId)
		{
			int a = m.AnsweredCount(playerId), b = m.AnsweredCount(m.Opponent(playerId));
			bool opensNext = (a + 1) % 2 == (playerId == m.CreatorId ? 1 : 0);
			return a < MatchRec.Rounds && (b > a || (b == a && opensNext));
		}

		bool DuelTimedOut(MatchRec m, string playerId)
		{
			return m.State == "ACCEPTED" && Ready(m, playerId) && Now() - m.TurnStarted > DuelRoundTimeoutSeconds * 1000L;
		}

		object TimeoutByRest(MatchRec m, string requestorId, string playerId, int round)
		{
			if (!Known(playerId) || !m.PlayerIds.Contains(playerId) || !m.PlayerIds.Contains(requestorId ?? ""))
				return Error("ANSWERED", "INVALID", "not a player of this match");
			if (m.IsDuel) {
				// Skipping a timed-out duel turn times out all the rounds of that turn.
				if (!DuelTimedOut(m, playerId)) return Error("ANSWERED", "NOT_TIMED_OUT", "the turn hasn't timed out");
				while (Ready(m, playerId)) {
					round = m.AnsweredCount(playerId) + 1;
					Answer(m, playerId, round, 0, null);
				}
			} else if (!Answer(m, playerId, round, 0, null)) {
				return Error("ANSWERED", "INVALID", "round not open");
			}
			return ScoreUpdateView(m, playerId, round);
		}

		void Disconnected(string playerId)
		{
			State.Challenges.RemoveAll(x => x.PlayerId == playerId);
			// Only the opponent's latest live match counts (older running ones were abandoned).
			foreach (var m in State.Matches.Values.Where(x => !x.IsDuel && x.State == "RUNNING" && x.PlayerIds.Contains(playerId)).ToList()) {
				string other = m.Opponent(playerId);
				if (State.Matches.Values.Where(x => !x.IsDuel && x.PlayerIds.Contains(other)).OrderBy(x => x.Created).Last() == m)
					SendTo(other, new { Event = "OPPONENT_DISCONNECTED" });
			}
		}

		// Every half second: a round of a disconnected player, or of a bot (its client may skip one), times out once the opponent answered it long enough ago.
		void Tick()
		{
			long now = Now();
			foreach (var m in State.Matches.Values.Where(x => !x.IsDuel && x.State == "RUNNING").ToList()) {
				foreach (var id in m.PlayerIds.ToList()) {
					if (!State.Players[id].IsBot && Connected(id)) continue;
					foreach (var other in m.Answers[m.Opponent(id)].ToList())
						if (m.State == "RUNNING" && now - other.Value.Time > LiveAnswerTimeoutSeconds * 1000L) Answer(m, id, other.Key, 0, null);
				}
			}
		}

		// ---------------- results ----------------

		void Finish(MatchRec m, Sock finisher)
		{
			var s = State.Data.Settings;
			m.State = "FINISHED";
			foreach (var id in m.PlayerIds) {
				var p = State.Players[id];
				int mine = m.Score(id), theirs = m.Score(m.Opponent(id));
				string result = mine > theirs ? "WIN" : mine < theirs ? "LOSS" : "DRAW";
				var answers = Enumerable.Range(1, MatchRec.Rounds).Select(r => m.Answers[id][r]).ToList();
				var r0 = new ResultRec { Result = result, Correct = answers.Count(a => a.IsCorrect) };
				r0.Incorrect = MatchRec.Rounds - r0.Correct;
				int bonusXP = result == "WIN" ? s.victoryXPBonus : result == "DRAW" ? s.victoryXPBonus / 2 : 0;
				int bonusCoins = result == "WIN" ? s.victoryBonusCurrency : result == "DRAW" ? s.victoryBonusCurrency / 2 : 0;
				r0.XP = s.finishedMatchXP + s.xpPerCorrectAnswer * r0.Correct + bonusXP;
				r0.Coins = s.finishedMatchCurrency + bonusCoins;
				int levelBefore = PlayerLevel(p)[0];
				int packXP;
				p.PackXP.TryGetValue(m.PackId, out packXP);
				int packLevelBefore = GameData.Level(s.packLevels, packXP)[0];
				p.XP += r0.XP;
				p.PackXP[m.PackId] = packXP + r0.XP;
				r0.PackLevel = GameData.Level(s.packLevels, packXP + r0.XP);
				r0.LevelUpCoins = (PlayerLevel(p)[0] - levelBefore) * s.levelUpCoins;
				r0.PackLevelUpCoins = (r0.PackLevel[0] - packLevelBefore) * s.packLevelUpCoins;
				Credit(p, r0.Coins + r0.LevelUpCoins + r0.PackLevelUpCoins, 0);
				// stats and streaks
				p.MatchCount++;
				if (result == "WIN") p.Wins++; else if (result == "LOSS") p.Losses++; else p.Draws++;
				p.WinStreak = result == "WIN" ? p.WinStreak + 1 : 0;
				p.LongestWinStreak = Math.Max(p.LongestWinStreak, p.WinStreak);
				p.CorrectAnswers += r0.Correct;
				p.IncorrectAnswers += r0.Incorrect;
				foreach (var a in answers) {
					p.CorrectStreak = a.IsCorrect ? p.CorrectStreak + 1 : 0;
					p.LongestCorrectStreak = Math.Max(p.LongestCorrectStreak, p.CorrectStreak);
				}
				p.DaysPlayed.Add(DateTime.UtcNow.ToString("yyyy-MM-dd"));
				// leaderboard (people only)
				if (!p.IsBot) {
					var board = Board(m.PackId);
					RatingRec rr;
					if (!board.TryGetValue(id, out rr)) board[id] = rr = new RatingRec { Rating = s.ratingStart };
					rr.Rating = Math.Max(0, rr.Rating + s.rating[result]);
					if (result == "WIN") rr.Win++; else if (result == "LOSS") rr.Loss++; else rr.Draw++;
				}
				r0.NewAchievements = CheckAchievements(p, r0.Correct);
				m.Results[id] = r0;
			}
			foreach (var id in m.PlayerIds.Where(x => !State.Players[x].IsBot)) {
				var r0 = m.Results[id];
				if (Board(m.PackId).ContainsKey(id)) { r0.Rating = Board(m.PackId)[id].Rating; r0.Position = Position(m.PackId, id); }
			}
			if (!m.IsDuel) {
				foreach (var id in m.PlayerIds) SendTo(id, ResultView(m, id, true));
				return;
			}
			foreach (var id in m.PlayerIds) {
				if (finisher != null && finisher.PlayerId == id) Send(finisher, ResultView(m, id, true));
				// (won achievements show from the result's rewards, when the player opens it)
				else Notify(State.Players[id], "DirectMatchEnded", State.Players[m.Opponent(id)], m.Id);
			}
		}

		/// <summary>Awards every achievement the player now meets; returns the new ids.</summary>
		List<string> CheckAchievements(PlayerRec p, int correctInMatch)
		{
			var won = new List<string>();
			foreach (var a in State.Data.Achievements) {
				if (p.Achievements.Contains(a.id)) continue;
				int have;
				switch (a.attributeName) {
					case "level": have = PlayerLevel(p)[0]; break;
					case "matches": have = p.MatchCount; break;
					case "longest-wins": have = p.LongestWinStreak; break;
					case "longest-correct-answers": have = p.LongestCorrectStreak; break;
					case "correct-answers": have = correctInMatch; break;
					case "followees": have = p.Followees.Count; break;
					case "draw": have = p.Draws; break;
					case "loss": have = p.Losses; break;
					case "days-played": have = p.DaysPlayed.Count; break;
					case "facebook-connected": have = p.LinkedIds.ContainsKey("FACEBOOK") || p.RewardedActions.Contains("FACEBOOK_CONNECTED") ? 1 : 0; break;
					default: have = 0; break;
				}
				if (have >= a.attributeLevel) { p.Achievements.Add(a.id); won.Add(a.id); }
			}
			return won;
		}

		// ---------------- duels ----------------

		object CallOut(PlayerRec p, string opponentId, string packId)
		{
			if (!Known(opponentId) || opponentId == p.Id || State.Players[opponentId].IsBot) return Error("PLAYER_MATCH_CREATED", "INVALID", "no such opponent");
			var m = NewMatch(packId, true, p.Id, opponentId);
			Notify(State.Players[opponentId], "DirectMatchReceived", p, m.Id);
			return Ev("PLAYER_MATCH_CREATED", new { playerMatch = DirectMatchView(m) });
		}

		object DuelAction(PlayerRec p, string matchId, string action)
		{
			MatchRec m;
			if (!State.Matches.TryGetValue(matchId, out m) || !m.IsDuel || !m.PlayerIds.Contains(p.Id)) return Error("PLAYER_MATCH", "MATCH_NOT_FOUND", matchId);
			var other = State.Players[m.Opponent(p.Id)];
			bool creator = p.Id == m.CreatorId;
			switch (action) {
				case "accept":
					if (creator || m.State != "OPENED") return Error("PLAYER_MATCH_ACCEPTED", "INVALID", "duel can't be accepted now");
					m.State = "ACCEPTED";
					m.Timestamp = m.TurnStarted = Now();
					Notify(other, "DirectMatchAccepted", p, m.Id);
					return Ev("PLAYER_MATCH_ACCEPTED", new { playerMatch = DirectMatchView(m) });
				case "decline":
				case "cancel":
					if (m.State == "FINISHED" || creator != (action == "cancel")) return Error("PLAYER_MATCH_DECLINED", "INVALID", "duel can't be " + action + "ed");
					m.State = "DECLINED";
					m.Timestamp = Now();
					if (!creator) Notify(other, "DirectMatchDeclined", p, m.Id);
					return Ev("PLAYER_MATCH_DECLINED", new { playerMatch = DirectMatchView(m) });
				case "answered":
					Notify(other, "DirectMatchReceived", p, m.Id);
					return Ev("PUSH_NOTIFICATION_SENT", null);
			}
			return null;
		}

		object DuelList(PlayerRec p, bool closed, int n, long from, long through)
		{
			var list = State.Matches.Values
				.Where(m => m.IsDuel && m.PlayerIds.Contains(p.Id) && (m.State == "FINISHED" || m.State == "DECLINED") == closed && m.Timestamp >= from && m.Timestamp <= through)
				.OrderByDescending(m => m.Timestamp).Take(n).Select(DirectMatchView);
			return Ev("PLAYER_MATCH_RETRIEVED", new { List = list });
		}
	}
}
