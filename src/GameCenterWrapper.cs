using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameCenterWrapper
{
    public enum GameCenterMessageType { Authenticate }
    public struct GameCenterMessage
    {
        public object user;   // type unconstrained: null-checked and passed to new ProfilePrototype(...)
    }
    public static void Init() { }
    public static void ShowLeaderboardUI(string leaderboardId, UnityEngine.SocialPlatforms.TimeScope timeScope) { }
}
