// Stand-in for the AppsFlyer Unity plugin (install attribution and events): every call is logged.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
	public static void setAppsFlyerKey(string key) { Log("setAppsFlyerKey", key); }
	public static void setAppID(string appId) { Log("setAppID", appId); }
	public static void setCustomerUserID(string id) { Log("setCustomerUserID", id); }
	public static void createValidateInAppListener(string aObject, string callbackMethod, string callbackFailedMethod) { Log("createValidateInAppListener", aObject, callbackMethod, callbackFailedMethod); }
	/// <summary>
	/// loadConversionData never calls the named callback methods here, unlike the real plugin,
	/// which delivers conversion data to them.
	/// </summary>
	public static void loadConversionData(string callbackObject, string callbackMethod, string callbackFailedMethod) { Log("loadConversionData", callbackObject, callbackMethod, callbackFailedMethod); }
	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		Log("trackRichEvent", eventName, string.Join(", ", eventValues.Select(v => v.Key + "=" + v.Value)));
	}

	static void Log(string method, params string[] args) { Debug.Log("[AppsFlyer] " + method + "(" + string.Join(", ", args) + ")"); }
}
