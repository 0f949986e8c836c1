// Stand-in for the Helpshift Unity SDK (help desk): calls are logged, the conversation and rate URL recorded; the rate alert answers HelpshiftSdk.StandInRateResult.
using System.Collections.Generic;
using UnityEngine;

namespace Helpshift
{
	public class HelpshiftSdk
	{
		// What the rate alert answers ("HS_RATE_ALERT_SUCCESS", "HS_RATE_ALERT_CLOSE", ...); "" = the alert is never answered.
		public static string StandInRateResult = "";
		// Recorded for tests.
		public static Dictionary<string, string> LastConversationConfig;
		public static string LastRateUrl;

		static HelpshiftSdk instance;
		string receiver, userName, userIdentifier;

		public static HelpshiftSdk getInstance() { return instance ?? (instance = new HelpshiftSdk()); }

		public void install(string apiKey, string domainName, string appId, Dictionary<string, string> config)
		{
			receiver = config["unityGameObject"];
			Debug.Log("[Helpshift] install " + domainName + " " + appId);
		}

		public void setNameAndEmail(string userName, string email) { this.userName = userName; Debug.Log("[Helpshift] setNameAndEmail " + userName + " " + email); }

		public void setUserIdentifier(string identifier) { userIdentifier = identifier; Debug.Log("[Helpshift] setUserIdentifier " + identifier); }

		public void showConversation()
		{
			LastConversationConfig = new Dictionary<string, string> { { "name", userName }, { "userIdentifier", userIdentifier } };
			Debug.Log("[Helpshift] showConversation for " + userName + " (" + userIdentifier + ")");
		}

		public void leaveBreadCrumb(string breadCrumb) { Debug.Log("[Helpshift] leaveBreadCrumb " + breadCrumb); }

		// The plugin answers by UnitySendMessage to the object named by install's "unityGameObject".
		public void showAlertToRateAppWithURL(string url)
		{
			LastRateUrl = url;
			Debug.Log("[Helpshift] showAlertToRateAppWithURL " + url + (StandInRateResult == "" ? "" : " -> " + StandInRateResult));
			if (StandInRateResult != "") GameObject.Find(receiver).SendMessage("alertToRateAppAction", StandInRateResult);
		}
	}

	public class HelpshiftLog
	{
		public static int d(string tag, string log) { Debug.Log("[Helpshift] d " + tag + ": " + log); return 0; }
	}
}
