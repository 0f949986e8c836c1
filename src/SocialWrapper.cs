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

	/// <summary>
	/// The SDK keeps the sign-in on the device: a player who signed in before gets the profile
	/// again.
	/// </summary>
	public static void Init()
	{
		if (!FB.IsInitialized) FB.Init();
		if (FB.IsLoggedIn) FetchProfile(profile => {
			if (profile != null) Accessor.instance.Data.player.facebookProfile = new ProfilePrototype(profile);
		});
	}

	/// <summary>
	/// Logs in, reads the profile and sends Login with it (success false when cancelled or failed).
	/// </summary>
	public static void CreateFacebookSession()
	{
		FB.LogInWithReadPermissions(new List<string> { "public_profile", "email", "user_friends" }, login => {
			if (!Succeeded(login)) {
				Send(SocialMessageType.Login, false, null);
				return;
			}
			FetchProfile(profile => Send(SocialMessageType.Login, profile != null, profile));
		});
	}

	// The Graph "/me" result dictionary (id, name); null when the query failed.
	static void FetchProfile(Action<IDictionary<string, object>> done)
	{
		FB.API("/me?fields=id,name", HttpMethod.GET, me => done(Succeeded(me) ? me.ResultDictionary : null));
	}

	/// <summary>
	/// Invitation share; keys name, caption, description, pictureUrl, link.
	/// </summary>
	public static void ShareFacebook(Dictionary<string, string> inviteStrings)
	{
		FB.FeedShare(string.Empty, ToUri(inviteStrings["link"]), inviteStrings["name"], inviteStrings["caption"], inviteStrings["description"],
			ToUri(inviteStrings["pictureUrl"]), string.Empty, ShareDone);
	}

	/// <summary>
	/// Posts the preview image of a win, pack or leaderboard as a photo with the text (and its
	/// link).
	/// </summary>
	public static void ShareFacebook(MonoBehaviour caller, string text, string imageName, Texture2D image)
	{
		CustomDebug.Log("Sharing " + imageName + " (" + image.width + "x" + image.height + "): " + text);
		var form = new WWWForm();
		form.AddBinaryData("image", image.EncodeToPNG(), imageName);
		form.AddField("message", text);
		FB.API("me/photos", HttpMethod.POST, ShareDone, form);
	}

	static void ShareDone(IResult result) { Send(SocialMessageType.ShareComplete, Succeeded(result), null); }

	static bool Succeeded(IResult result) { return result != null && !result.Cancelled && string.IsNullOrEmpty(result.Error); }

	static Uri ToUri(string url) { return string.IsNullOrEmpty(url) ? null : new Uri(url); }

	static void Send(SocialMessageType type, bool success, object profile)
	{
		Wait.Run(0f, () => Messenger.TriggerMessage(type.ToString(), new SocialMessage { success = success, profile = profile }));
	}
}
