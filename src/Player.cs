using System;
using System.Collections.Generic;
using UnityEngine;

public class Player
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string AuthToken { get; set; }
    public Currencies Currency { get; set; }
    public Level Level { get; set; }
    public int XP { get; set; }
    public int XPToNextLevelEarned { get { throw null; } }
    public int XPToNextLevelTotal { get { throw null; } }
    public float XPToNextLevelFloat { get { throw null; } }
    public Streaks Streaks { get; set; }
    public Stats Stats { get; set; }
    public long Ctime { get; set; }
    public List<string> Achievements { get; set; }
    public string avatarURL;
    public int followers;
    public int followees;
    public ProfilePrototype facebookProfile;
    public ProfilePrototype gameCenterProfile;
    public string FACEBOOK_AVATAR_URL { get { throw null; } }   // read through an instance -> not a const
    public bool HasAchievement(string achievementId) { throw null; }
    public void AddAchievement(string achievementId) { }
    public void UpdatePlayer(Player source, bool flag) { }
    public void GetProfilePicture(TextureCache.ImageCacheCallBackSprite callback) { }
    public void GetOtherPlayerProfilePicture(TextureCache.ImageCacheCallBackSprite callback) { }
    public void GetOtherPlayerProfilePicture(string avatarUrl, TextureCache.ImageCacheCallBackSprite callback) { }
}
