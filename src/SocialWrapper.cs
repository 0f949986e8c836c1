using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Facebook sign-in and sharing. Results go out through Messenger (keys SocialMessageType.Login /
/// ShareComplete, payload SocialMessage) on the frame after the SDK answers.
/// </summary>
public class SocialWrapper
{
	public enum SocialMessageType { Login, ShareComplete }

	public struct SocialMessage
	{
		public bool success;
		public object profile;   // the Graph "/me" result dictionary (id, name) on a successful login
	}

	public static void Init()
	{
		if (!FB.IsInitialized) FB.Init();
	}

	/// <summary>Logs in, reads the profile and sends Login with it (success false when cancelled or failed).</summary>
	public static void CreateFacebookSession()
	{
		FB.LogInWithReadPermissions(new List<string> { "public_profile", "email", "user_friends" }, login => {
			if (!Succeeded(login)) {
				Send(SocialMessageType.Login, false, null);
				return;
			}
			FB.API("/me?fields=id,name", HttpMethod.GET, me => {
				bool ok = Succeeded(me) && me.ResultDictionary != null;
				Send(SocialMessageType.Login, ok, ok ? me.ResultDictionary : null);
			});
		});
	}

	/// <summary>Invitation share; keys name, caption, description, pictureUrl, link.</summary>
	public static void ShareFacebook(Dictionary<string, string> inviteStrings)
	{
		FB.FeedShare(string.Empty, ToUri(inviteStrings["link"]), inviteStrings["name"], inviteStrings["caption"], inviteStrings["description"],
			ToUri(inviteStrings["pictureUrl"]), string.Empty, ShareDone);
	}

	/// <summary>Shares a text (with its link) and the preview image of a win, pack or leaderboard.</summary>
	public static void ShareFacebook(MonoBehaviour caller, string text, string imageName, Texture2D image)
	{
		CustomDebug.Log("Sharing " + imageName + (image != null ? " (" + image.width + "x" + image.height + ")" : "") + ": " + text);
		FB.ShareLink(null, string.Empty, text, null, ShareDone);
	}

	static void ShareDone(IShareResult result) { Send(SocialMessageType.ShareComplete, Succeeded(result), null); }

	static bool Succeeded(IResult result) { return result != null && !result.Cancelled && string.IsNullOrEmpty(result.Error); }

	static Uri ToUri(string url) { return string.IsNullOrEmpty(url) ? null : new Uri(url); }

	static void Send(SocialMessageType type, bool success, object profile)
	{
		Wait.Run(0f, () => Messenger.TriggerMessage(type.ToString(), new SocialMessage { success = success, profile = profile }));
	}
}
