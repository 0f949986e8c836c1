// Stand-in for the Branch Metrics Unity SDK (links): session parameters from Branch.StandInLinkParameters (answered in a later frame), short URLs computed from the link's fields.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

public static class Branch
{
	public delegate void BranchCallbackWithUrl(string url, string error);
	public delegate void BranchCallbackWithParams(Dictionary<string, object> parameters, string error);
	public delegate void BranchCallbackWithBranchUniversalObject(BranchUniversalObject universalObject, BranchLinkProperties linkProperties, string error);

	// Parameters of the link that opened the app (none by default); they arrive as the universal object's metadata.
	public static Dictionary<string, object> StandInLinkParameters = new Dictionary<string, object>();

	internal static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	public static void setDebug() { Debug.Log("[Branch] setDebug"); }

	public static void initSession(BranchCallbackWithBranchUniversalObject callback)
	{
		var buo = new BranchUniversalObject();
		foreach (var p in StandInLinkParameters) buo.metadata[p.Key] = Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture);
		Debug.Log("[Branch] initSession with " + buo.metadata.Count + " link parameter(s)");
		StandInDispatcher.Post(() => callback(buo, new BranchLinkProperties(), null));
	}

	public static void getShortURL(BranchUniversalObject universalObject, BranchLinkProperties linkProperties, BranchCallbackWithUrl callback)
	{
		// The URL comes back at once, inside the call, with no server request; the real SDK asks
		// Branch's servers and answers later.
		callback(ShortUrl(universalObject, linkProperties), null);
	}

	public static void shareLink(BranchUniversalObject universalObject, BranchLinkProperties linkProperties, string message, BranchCallbackWithParams callback)
	{
		string url = ShortUrl(universalObject, linkProperties);
		Debug.Log("[Branch] share sheet: " + message + " " + url);
		callback(new Dictionary<string, object> { { "sharedLink", url }, { "sharedChannel", "stand-in" } }, null);
	}

	public static void logout() { Debug.Log("[Branch] logout"); }

	// "https://branch.example/" + 11 characters of the SHA-256 of the object's and link's fields (metadata sorted by key).
	static string ShortUrl(BranchUniversalObject o, BranchLinkProperties lp)
	{
		string fields = string.Join("|", o.canonicalIdentifier, o.title, o.contentDescription, o.imageUrl,
			string.Join(",", o.metadata.OrderBy(m => m.Key, StringComparer.Ordinal).Select(m => m.Key + "=" + m.Value)),
			string.Join(",", lp.tags), lp.feature, lp.stage);
		string hash = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(fields))).Replace('+', '-').Replace('/', '_');
		return "https://branch.example/" + hash.Substring(0, 11);
	}
}

public class BranchUniversalObject
{
	public string canonicalIdentifier;
	public string title;
	public string contentDescription;
	public string imageUrl;
	public Dictionary<string, string> metadata = new Dictionary<string, string>();
	public string ToJsonString() { return JsonSerializer.Serialize(this, Branch.Json); }
}

public class BranchLinkProperties
{
	public List<string> tags = new List<string>();
	public string feature;
	public string stage;
	public string ToJsonString() { return JsonSerializer.Serialize(this, Branch.Json); }
}
