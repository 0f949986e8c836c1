// Stand-in for the Facebook SDK for Unity (Facebook.Unity): sign-in, the Graph "/me" query and sharing, answered from the FB.StandIn* settings.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	public enum HttpMethod { GET }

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

		public static void Init()
		{
			IsInitialized = true;
			Debug.Log("[Facebook] Init");
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			Debug.Log("[Facebook] login " + (HasUser ? "as " + StandInUserId : "cancelled"));
			callback(new StandInResult { Cancelled = !HasUser });
		}

		// The game asks only for "/me": the user's id and name.
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			Debug.Log("[Facebook] API " + method + " " + query);
			callback(new StandInResult { ResultDictionary = new Dictionary<string, object> { { "id", StandInUserId }, { "name", StandInUserName } } });
		}

		public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback)
		{
			Share(string.Join("|", contentURL, contentTitle, contentDescription, photoURL), callback);
		}

		public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
		{
			Share(string.Join("|", toId, link, linkName, linkCaption, linkDescription, picture, mediaSource), callback);
		}

		static void Share(string content, FacebookDelegate<IShareResult> callback)
		{
			Debug.Log("[Facebook] share " + (HasUser ? "posted" : "cancelled") + ": " + content);
			callback(new StandInResult { Cancelled = !HasUser });
		}
	}
}
