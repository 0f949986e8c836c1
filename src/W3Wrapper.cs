using System;
using System.Text;
using UnityEngine;

/// <summary>
/// HTTP over WWW; each callback gets the finished WWW on the main thread (errors included).
/// </summary>
public static class W3Wrapper
{
	public static W3WrapperConfig Config { get; set; }

	/// <summary>
	/// GET of an absolute URL.
	/// </summary>
	public static void Run(string url, Action<WWW> callback) { Await(new WWW(url), callback); }

	/// <summary>
	/// GET of a path under Config's base URL, with Config's headers.
	/// </summary>
	public static void RunWithConfig(string path, Action<WWW> callback)
	{
		Await(new WWW(Config.BaseUrl + path, null, Config.Headers), callback);
	}

	/// <summary>
	/// POST of a UTF-8 JSON body to a path under Config's base URL.
	/// </summary>
	public static void RunWithConfig(string path, string postData, Action<WWW> callback)
	{
		Await(new WWW(Config.BaseUrl + path, Encoding.UTF8.GetBytes(postData), Config.Headers), callback);
	}

	static void Await(WWW www, Action<WWW> callback)
	{
		MainThreadRunner.When(() => www.isDone, () => callback(www));
	}
}
