// Stand-in for the Facebook SDK for Unity (Facebook.Unity): sign-in (kept on the device beside the PlayerPrefs), the Graph "/me" query, photo posts and sharing, answered from the FB.StandIn* settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	public enum HttpMethod { GET, POST }

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}
	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { }
	public interface IShareResult : IResult { }

	class StandInResult : ILoginResult, IGraphResult, IShareResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; }
	}

	public static class FB
	{
		public static string StandInUserId;
		public static string StandInUserName;

		public static bool IsInitialized { get; private set; }

		// Sign-in and shares succeed only when both settings are set; otherwise they are cancelled.
		static bool HasUser => !string.IsNullOrEmpty(StandInUserId) && !string.IsNullOrEmpty(StandInUserName);
		static string SessionFile => Path.Combine(EngineSettings.PlayerPrefsFolder, "facebook-session");

		// A user who signed in on this device before, still the device's user.
		public static bool IsLoggedIn => HasUser && File.Exists(SessionFile) && File.ReadAllText(SessionFile) == StandInUserId;

		public static void Init()
		{
			IsInitialized = true;
			Debug.Log("[Facebook] Init");
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			Debug.Log("[Facebook] login " + (HasUser ? "as " + StandInUserId : "cancelled"));
			if (HasUser)
			{
				Directory.CreateDirectory(EngineSettings.PlayerPrefsFolder);
				File.WriteAllText(SessionFile, StandInUserId);
			}
			callback(new StandInResult { Cancelled = !HasUser });
		}

		// The game asks only for "/me" (the user's id and name) and posts only photos (an image and a message).
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData = null)
		{
			Debug.Log("[Facebook] API " + method + " " + query);
			if (formData == null)
			{
				callback(new StandInResult { ResultDictionary = new Dictionary<string, object> { { "id", StandInUserId }, { "name", StandInUserName } } });
				return;
			}
			var image = formData.fields.First(f => f.fileName != null);
			var picture = new Texture2D(0, 0);
			picture.LoadImage(image.data);
			string message = Encoding.UTF8.GetString(formData.fields.First(f => f.name == "message").data);
			callback(Share("photo " + image.fileName + " (" + picture.width + "x" + picture.height + " PNG, " + image.data.Length + " bytes): " + message));
		}

		public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
		{
			callback(Share(string.Join("|", toId, link, linkName, linkCaption, linkDescription, picture, mediaSource)));
		}

		static StandInResult Share(string content)
		{
			Debug.Log("[Facebook] share " + (HasUser ? "posted" : "cancelled") + ": " + content);
			return new StandInResult { Cancelled = !HasUser };
		}
	}
}
