using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SocialWrapper
{
    public enum SocialMessageType { Login, ShareComplete }
    public struct SocialMessage
    {
        public bool success;
        public object profile;   // type unconstrained: only passed to new ProfilePrototype(...)
    }
    public static void Init() { }
    public static void CreateFacebookSession() { }
    public static void ShareFacebook(Dictionary<string, string> inviteStrings) { }
    public static void ShareFacebook(MonoBehaviour caller, string text, string imageName, Texture2D image) { }
}
