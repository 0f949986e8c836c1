// Stand-in for the Facebook SDK for Unity (Facebook.Unity): sign-in, Graph "me" queries and sharing, answered from the FB.StandIn* settings.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	public enum HttpMethod { GET, POST, DELETE }

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}
	public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
	public interface IGraphResult : IResult { }
	public interface IShareResult : IResult { string PostId { get; } }

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string TokenString { get; internal set; }
		public string UserId { get; internal set; }
	}

	class StandInResult : ILoginResult, IGraphResult, IShareResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; }
		public string RawResult { get { return ResultDictionary == null ? null : JsonSerializer.Serialize(ResultDictionary); } }
		public AccessToken AccessToken { get; set; }
		public string PostId { get; set; }
	}

	public static class FB
	{
		public static string StandInUserId;
		public static string StandInUserName;
		// null: shares succeed when a user is set.
		public static bool? StandInShareSucceeds;

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		static bool HasUser { get { return !string.IsNullOrEmpty(StandInUserId) && !string.IsNullOrEmpty(StandInUserName); } }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			Debug.Log("[Facebook] Init");
			onInitComplete?.Invoke();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			var result = new StandInResult { Cancelled = !HasUser };
			if (HasUser)
			{
				AccessToken.CurrentAccessToken = new AccessToken { UserId = StandInUserId, TokenString = Hash("token:" + StandInUserId) };
				result.AccessToken = AccessToken.CurrentAccessToken;
				result.ResultDictionary = new Dictionary<string, object> { { "user_id", StandInUserId }, { "access_token", result.AccessToken.TokenString } };
			}
			Debug.Log("[Facebook] login " + (HasUser ? "as " + StandInUserId : "cancelled"));
			callback?.Invoke(result);
		}

		public static void LogOut() { AccessToken.CurrentAccessToken = null; Debug.Log("[Facebook] LogOut"); }

		// Answers "/me" (with or without ?fields=) with the user's id and name; anything else is an error.
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
		{
			var result = new StandInResult();
			if (!IsLoggedIn) result.Error = "Not logged in";
			else if (query.TrimStart('/').Split('?')[0] == "me")
				result.ResultDictionary = new Dictionary<string, object> { { "id", StandInUserId }, { "name", StandInUserName } };
			else result.Error = "Unsupported Graph query: " + query;
			Debug.Log("[Facebook] API " + method + " " + query + (result.Error != null ? ": " + result.Error : ""));
			callback?.Invoke(result);
		}

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			Share(string.Join("|", contentURL, contentTitle, contentDescription, photoURL), callback);
		}

		public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
		{
			Share(string.Join("|", toId, link, linkName, linkCaption, linkDescription, picture, mediaSource), callback);
		}

		static void Share(string content, FacebookDelegate<IShareResult> callback)
		{
			bool ok = StandInShareSucceeds ?? HasUser;
			var result = new StandInResult { Cancelled = !ok };
			if (ok)
			{
				result.PostId = StandInUserId + "_" + Hash(content).Substring(0, 16);
				result.ResultDictionary = new Dictionary<string, object> { { "postId", result.PostId } };
			}
			Debug.Log("[Facebook] share " + (ok ? "posted " + result.PostId : "cancelled") + ": " + content);
			callback?.Invoke(result);
		}

		static string Hash(string s) { return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant(); }
	}
}
