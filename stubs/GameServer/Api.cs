// Stand-in for the game server and CDN: the REST endpoints under /lanrilix2/v2 (called with the state lock held).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		object Api(string method, string[] seg, NameValueCollection q, JObject body)
		{
			bool post = method == "POST";
			string s0 = seg[0], s1 = seg.Length > 1 ? seg[1] : null, s2 = seg.Length > 2 ? seg[2] : null;
			switch (s0) {
				case "sessions": return post ? CreateSession(body) : null;
				case "achievements": return Ev("GET_ACHIEVEMENTS", new { achievementsList = State.Data.Achievements.Select(AchievementView) });
				case "actions":
					return Ev("ACTIONS_RETRIEVED", new { Actions = State.Data.Actions.Select(a => new { Action = a.action, Rewards = Items(a.soft, a.hard, null) }) });
				case "iap": return post ? Iap(body) : null;
				case "leaderboard":
					if (seg.Length == 3) return Known(s2) ? Ev("GET_PLAYER_LEADERBOARDS", LeaderboardEntry(s1, s2)) : NotFound("GET_PLAYER_LEADERBOARDS");
					return Leaderboard(s1, Int(q["n"], 10));
				case "match":
					MatchRec m;
					if (!State.Matches.TryGetValue(s1, out m)) return Error("MATCH", "MATCH_NOT_FOUND", "no match " + s1);
					if (s2 == "timeout") return TimeoutByRest(m, (string)body["playerId"], (string)body["opponentId"], (int?)body["roundNum"] ?? 0);
					return m.State == "FINISHED" && m.Results.ContainsKey(q["playerId"] ?? "") ? ResultView(m, q["playerId"], true) : MatchView(m, "MATCH_RETRIEVED");
				case "player": break;
				default: return null;
			}
			if (s1 == "by-name") {
				var byName = State.PlayerByName(s2 ?? "");
				return byName == null || byName.IsBot ? new JObject { ["Event"] = "ERROR", ["ErrorType"] = "PLAYER_NAME_NOT_FOUND", ["Message"] = s2 } : PlayerView(byName, "GET_PLAYER");
			}
			PlayerRec p;
			if (!State.Players.TryGetValue(s1 ?? "", out p)) return NotFound("GET_PLAYER");
			string sub = s2 ?? "";
			switch (sub) {
				case "": return post ? UpdatePlayer(p, body) : PlayerView(p, "GET_PLAYER");
				case "packs": return Ev("GET_PACKS", new { List = State.Data.Packs.Select(d => PackView(d, p)) });
				case "notifications":
					long from = Long(q["from"]);
					return Ev("PLAYER_NOTIFICATIONS_RETRIEVED", new { Notifications = p.Notifications.Where(n => n.Timestamp >= from).Select(n => new { type = n.Type, n.Meta, n.Timestamp }) });
				case "followers":
				case "followees":
					bool followers = sub == "followers", friends = string.Equals(q["friends"], "true", StringComparison.OrdinalIgnoreCase);
					var ids = followers ? State.Followers(p.Id) : p.Followees.Where(f => !friends || State.Friends(p.Id, f)).ToList();
					var list = ids.Select(id => State.Players[id]).OrderBy(x => x.Name, StringComparer.OrdinalIgnoreCase).ToList();
					if (q["order"] == "DESC") list.Reverse();
					return Ev(followers ? "FOLLOWERS_RETRIEVED" : "FOLLOWEES_RETRIEVED",
						new { List = list.Take(Int(q["n"], 100)).Select(x => FollowItem(x, followers ? "followerId" : "followeeId", followers, p.Id)) });
				case "followship": return seg.Length > 3 ? Follow(p, seg[3], false) : Follow(p, (string)body["followee"], true);
				case "verify-followees":
					return Ev("FOLLOWEES_VERIFIED", new { verifiedDict = (q.GetValues("ids[]") ?? new string[0]).ToDictionary(id => id, id => p.Followees.Contains(id)) });
				case "events": return Ev("EVENT_REPORTED", null);
				case "unlockPack": return UnlockPack(p, (string)body["packId"], (string)body["currencyType"]);
				case "push-endpoints":
					string endpoint = (string)body["endpoint"];
					if (!p.PushEndpoints.Any(e => e.Endpoint == endpoint)) p.PushEndpoints.Add(new PushEndpoint { Platform = (string)body["platform"], Endpoint = endpoint });
					return Ev("PUSH_ENDPOINT_ADDED", null);
				case "action": return ReportAction(p, (string)body["action"], (string)body["referrer"]);
				case "redeemPromoCode": return RedeemPromoCode(p, ((string)body["code"] ?? "").ToUpperInvariant());
				case "depositCurrency":
					int amount = (int?)body["Amount"] ?? 0;
					bool hard = (string)body["CurrencyType"] == "HARD";
					if (hard) p.Hard += amount; else p.Soft += amount;
					return Ev("DEPOSIT_CURRENCY", new { p.Soft, p.Hard });
				case "call-out": return CallOut(p, (string)body["opponent"], (string)body["pack"]);
				case "matches":
					if (seg.Length > 4) return DuelAction(p, seg[3], seg[4]);
					return DuelList(p, q["status"] == "CLOSED", Int(q["n"], 100), Long(q["from"]), q["through"] == null ? long.MaxValue : Long(q["through"]));
			}
			return null;
		}

		static int Int(string s, int def) { int v; return int.TryParse(s, out v) ? v : def; }
		static long Long(string s) { long v; return long.TryParse(s, out v) ? v : 0; }
		bool Known(string playerId) { return playerId != null && State.Players.ContainsKey(playerId); }
		static JObject NotFound(string command) { return Error(command, "PLAYER_NOT_FOUND", "no such player"); }

		// ---------------- accounts ----------------

		object CreateSession(JObject body)
		{
			Version v, lowest;
			if (Version.TryParse((string)body["appVersion"] ?? "", out v) && Version.TryParse(State.LowestAppVersion, out lowest) && v < lowest)
				return Error("CREATE_SESSION", "UNSUPPORTED_APP_VERSION", "lowest accepted version is " + State.LowestAppVersion);
			var linked = new Dictionary<string, string>();
			foreach (var l in (body["linkedIds"] as JObject ?? new JObject()).Properties())
				if (!string.IsNullOrEmpty((string)l.Value)) linked[l.Name.Replace("_", "").ToUpperInvariant()] = (string)l.Value;
			string value;
			var byLink = State.Players.Values.FirstOrDefault(x => !x.IsBot && linked.Any(l => x.LinkedIds.TryGetValue(l.Key, out value) && value == l.Value));
			string id = (string)body["playerId"], token = (string)body["authToken"];
			PlayerRec p;
			if (!string.IsNullOrEmpty(id)) {
				if (!State.Players.TryGetValue(id, out p) || p.IsBot || p.AuthToken != token)
					return Error("CREATE_SESSION", "AUTH_FAILED", "unknown player or wrong auth token");
				p = byLink ?? p;   // a linked id that belongs to another account recovers that account
			} else {
				p = byLink ?? NewPlayer();
			}
			foreach (var l in linked) p.LinkedIds[l.Key] = l.Value;
			return PlayerView(p, "CREATE_SESSION", true);
		}

		PlayerRec NewPlayer()
		{
			var s = State.Data.Settings;
			string name;
			do name = "FAN" + Rng.Next(1000, 10000); while (State.PlayerByName(name) != null);
			var p = new PlayerRec {
				Id = "p" + Guid.NewGuid().ToString("N").Substring(0, 10), AuthToken = Guid.NewGuid().ToString("N"), Name = name,
				Soft = s.startSoft, Hard = s.startHard, Ctime = Now()
			};
			foreach (var d in State.Data.Packs.Where(d => d.free)) p.OwnedPacks.Add(d.id);
			State.Players[p.Id] = p;
			CheckAchievements(p, 0);
			return p;
		}

		object UpdatePlayer(PlayerRec p, JObject body)
		{
			string alias = (string)body["playerAlias"];
			if (alias != null) {
				alias = alias.Trim();
				if (alias.Length == 0 || alias.Length > 20 || !Regex.IsMatch(alias, @"^[\p{L}\p{N} _.\-]+$"))
					return Error("UPDATE_PLAYER", "INVALID", "invalid name");
				var other = State.PlayerByName(alias);
				if (other != null && other != p) return Error("UPDATE_PLAYER", "NOT_UNIQUE", "name taken");
				p.Name = alias.ToUpperInvariant();   // names are upper case, as the find-player screen types them
			}
			if (body["avatarUrl"] != null) p.AvatarUrl = (string)body["avatarUrl"];
			return PlayerView(p, "UPDATE_PLAYER");
		}

		// ---------------- social ----------------

		object Follow(PlayerRec p, string followeeId, bool follow)
		{
			string ev = follow ? "PLAYER_FOLLOWED" : "PLAYER_UNFOLLOWED";
			if (!Known(followeeId) || followeeId == p.Id) return Error(ev, "INVALID", "cannot follow " + followeeId);
			var rewards = new JObject();
			if (follow) {
				AddFollow(p, State.Players[followeeId]);
				var won = CheckAchievements(p, 0);
				if (won.Count > 0) rewards["ACHIEVEMENTS"] = AchievementRewards(won);
			} else {
				p.Followees.Remove(followeeId);
			}
			return Ev(ev, new { followshipItem = new { followerId = p.Id, followeeId, Rewards = rewards } });
		}

		void AddFollow(PlayerRec p, PlayerRec followee)
		{
			if (!p.Followees.Add(followee.Id)) return;
			Notify(followee, "NewFollower", p, null);
			if (State.Friends(p.Id, followee.Id)) {
				Notify(followee, "NewFriend", p, null);
				Notify(p, "NewFriend", followee, null);
			}
		}

		void Notify(PlayerRec to, string type, PlayerRec about, string matchId)
		{
			if (to.IsBot) return;
			var meta = new Dictionary<string, string> { ["name"] = about.Name, ["playerId"] = about.Id };
			if (about.AvatarUrl != null) meta["avatarUrl"] = about.AvatarUrl;
			if (matchId != null) meta["matchId"] = matchId;
			to.Notifications.Add(new NotificationRec { Type = type, Meta = meta, Timestamp = Now() });
		}

		object Leaderboard(string packId, int n)
		{
			var board = Board(packId);
			var now = DateTime.UtcNow;
			var top = board.OrderByDescending(e => e.Value.Rating).ThenBy(e => State.Players[e.Key].Name).Take(n).Select(e => LeaderboardEntry(packId, e.Key));
			return Ev("GET_LEADERBOARDS", new { List = top, seasonMonth = now.ToString("MMMM", System.Globalization.CultureInfo.InvariantCulture).ToUpperInvariant(), seasonYear = now.Year });
		}

		Dictionary<string, RatingRec> Board(string packId)
		{
			Dictionary<string, RatingRec> b;
			if (!State.Ratings.TryGetValue(packId, out b)) State.Ratings[packId] = b = new Dictionary<string, RatingRec>();
			return b;
		}

		int Position(string packId, string playerId)
		{
			var b = Board(packId);
			return 1 + b.Values.Count(r => r.Rating > b[playerId].Rating);
		}

		// ---------------- currencies and rewards ----------------

		object UnlockPack(PlayerRec p, string packId, string currency)
		{
			var d = State.Data.Pack(packId);
			if (!p.OwnedPacks.Contains(packId)) {
				bool hard = currency == "HARD" || (currency != "SOFT" && p.Soft < d.soft);
				if (hard) p.Hard -= d.hard; else p.Soft -= d.soft;
				p.OwnedPacks.Add(packId);
			}
			return Ev("UNLOCK_PACK", new { PackId = packId, Currency = new { p.Soft, p.Hard } });
		}

		object ReportAction(PlayerRec p, string action, string referrer)
		{
			var a = State.Data.Actions.FirstOrDefault(x => x.action == action);
			if (a == null) return Error("PLAYER_REWARDED", "UNKNOWN_ACTION", "no action " + action);
			var rewards = new JObject();
			if (!(a.once && p.RewardedActions.Contains(action))) {
				p.RewardedActions.Add(action);
				Credit(p, a.soft, a.hard);
				if (a.soft != 0 || a.hard != 0) rewards[action] = Items(a.soft, a.hard, null);
				PlayerRec r;
				if (action == "INVITATION_ACCEPTED" && referrer != null && referrer != p.Id && State.Players.TryGetValue(referrer, out r)) {
					Credit(r, a.soft, a.hard);
					Notify(r, "InvitationAccepted", p, null);
					AddFollow(p, r);
				}
			}
			var won = CheckAchievements(p, 0);
			// the client shows the last group's rewards: the action's go after the achievements
			if (won.Count > 0) rewards.AddFirst(new JProperty("ACHIEVEMENTS", AchievementRewards(won)));
			return Ev("PLAYER_REWARDED", new { Player = PlayerView(p, null), Rewards = rewards });
		}

		static void Credit(PlayerRec p, int soft, int hard)
		{
			p.Soft += soft; p.Hard += hard; p.SoftGained += soft; p.HardGained += hard;
		}

		object RedeemPromoCode(PlayerRec p, string code)
		{
			var c = State.Data.PromoCodes.FirstOrDefault(x => x.code == code);
			if (c == null || p.RedeemedCodes.Contains(code))
				return Ev("ERROR", new { Id = code, CampaignName = c?.campaign, ErrorMessage = c == null ? "INVALID_CODE" : "ALREADY_REDEEMED", ErrorType = "INVALID_CODE" });
			p.RedeemedCodes.Add(code);
			Credit(p, c.soft, c.hard);
			if (c.pack != null) p.OwnedPacks.Add(c.pack);
			return Ev("REDEEM_PROMO_CODE", new { Id = code, CampaignName = c.campaign, ErrorMessage = (string)null, Player = PlayerView(p, null), Rewards = new { PROMO = Items(c.soft, c.hard, c.pack) } });
		}

		object Iap(JObject body)
		{
			PlayerRec p;
			if (!State.Players.TryGetValue((string)body["playerId"] ?? "", out p)) return NotFound("IAP");
			Credit(p, 0, State.Data.Settings.iapProducts[(string)JObject.Parse((string)body["receipt"])["productId"]]);
			return Ev("IAP_REPORTED", new { p.Soft, p.Hard });
		}
	}
}
