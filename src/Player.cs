using System.Collections.Generic;
using Newtonsoft.Json;

public class Player
{
	public string Id { get; set; }
	public string Name { get; set; }
	public string AuthToken { get; set; }
	public Currencies Currency { get; set; }
	public Level Level { get; set; }
	public int XP { get; set; }
	public Streaks Streaks { get; set; }
	public Stats Stats { get; set; }
	public long Ctime { get; set; }
	public List<string> Achievements { get; set; }
	public string avatarURL;
	public int followers;
	public int followees;
	[JsonIgnore] public ProfilePrototype facebookProfile;
	[JsonIgnore] public ProfilePrototype gameCenterProfile;

	[JsonIgnore] public string FACEBOOK_AVATAR_URL { get { return "https://graph.facebook.com/<FACEBOOK_ID>/picture?type=large"; } }

	// XP earned inside the current level and the level's whole span.
	[JsonIgnore] public int XPToNextLevelEarned { get { return Level == null ? 0 : XP - Level.XP; } }
	[JsonIgnore] public int XPToNextLevelTotal { get { return Level == null ? 0 : Level.NextLevelXP - Level.XP; } }
	[JsonIgnore] public float XPToNextLevelFloat
	{
		get { return XPToNextLevelTotal <= 0 ? 0f : System.Math.Min(1f, System.Math.Max(0f, (float) XPToNextLevelEarned / XPToNextLevelTotal)); }
	}

	public bool HasAchievement(string achievementId)
	{
		return Achievements != null && Achievements.Contains(achievementId);
	}

	public void AddAchievement(string achievementId)
	{
		if (Achievements == null) Achievements = new List<string>();
		if (!Achievements.Contains(achievementId)) Achievements.Add(achievementId);
	}

	/// <summary>
	/// Copies fetched data into this (cached) player. Client-side data (auth token, social profiles)
	/// is kept; with overwriteWithNulls false, values the source lacks (null) keep their cached value.
	/// </summary>
	public void UpdatePlayer(Player source, bool overwriteWithNulls)
	{
		Id = Pick(source.Id, Id, overwriteWithNulls);
		Name = Pick(source.Name, Name, overwriteWithNulls);
		AuthToken = source.AuthToken ?? AuthToken;
		Currency = Pick(source.Currency, Currency, overwriteWithNulls);
		Level = Pick(source.Level, Level, overwriteWithNulls);
		Streaks = Pick(source.Streaks, Streaks, overwriteWithNulls);
		Stats = Pick(source.Stats, Stats, overwriteWithNulls);
		Achievements = Pick(source.Achievements, Achievements, overwriteWithNulls);
		avatarURL = Pick(source.avatarURL, avatarURL, overwriteWithNulls);
		XP = source.XP;
		Ctime = source.Ctime != 0 || overwriteWithNulls ? source.Ctime : Ctime;
		followers = source.followers;
		followees = source.followees;
	}

	static T Pick<T>(T fetched, T cached, bool overwriteWithNulls) where T : class
	{
		return fetched != null || overwriteWithNulls ? fetched : cached;
	}

	// The own picture: the Facebook avatar when a Facebook profile is linked, else avatarURL.
	public void GetProfilePicture(TextureCache.ImageCacheCallBackSprite callback)
	{
		string url = facebookProfile != null && !string.IsNullOrEmpty(facebookProfile.Id)
			? FACEBOOK_AVATAR_URL.Replace("<FACEBOOK_ID>", facebookProfile.Id)
			: avatarURL;
		GetOtherPlayerProfilePicture(url, callback);
	}

	// Another player's picture (their avatarURL); social profiles are only known for the own player.
	public void GetOtherPlayerProfilePicture(TextureCache.ImageCacheCallBackSprite callback)
	{
		GetOtherPlayerProfilePicture(avatarURL, callback);
	}

	// No URL: the callback gets null (the default avatar).
	public void GetOtherPlayerProfilePicture(string avatarUrl, TextureCache.ImageCacheCallBackSprite callback)
	{
		TextureCache.GetAsSprite(avatarUrl, callback);
	}
}
