using UnityEngine;
using System.Collections.Generic;
using Helpshift;

public class HelpDeskWrapper : MonoBehaviour {

    private static string API_KEY = "YOUR_HELPSHIFT_API_KEY";
    private static string DOMAIN_NAME = "YOUR_HELPSHIFT_DOMAIN";
    private static string APP_ID = "YOUR_HELPSHIFT_APP_ID";

    private static string RATE_URI_IOS = "itms-apps://itunes.apple.com/app/idYOUR_APP_STORE_ID";
    private static string RATE_URI_ANDROID = "market://details?id=tv.lanrilix.LanriLix2";

	public delegate void RatedSuccessfulHandler ();
	public static event RatedSuccessfulHandler ratedSuccessfulEvent;

    public static void Init()
    {
        Dictionary<string, string> config = new Dictionary<string, string>();
        // Helpshift calls back by message to the GameObject with this name, so
        // alertToRateAppAction only runs if this component sits on an object named "HelpDesk".
        config.Add("unityGameObject", "HelpDesk");
        HelpshiftSdk.getInstance().install(API_KEY, DOMAIN_NAME, APP_ID, config);
    }

    public static void OpenConversation(Player player) 
    {
        HelpshiftSdk hs = HelpshiftSdk.getInstance();
        // With no player, the conversation opens without a name or user identifier.
        if (player != null)
        {
            hs.setNameAndEmail(player.Name, null);
            hs.setUserIdentifier(player.Id);
        }
        hs.showConversation();
    }

    public static void Track(string key) 
    {
        HelpshiftSdk.getInstance().leaveBreadCrumb(key);
    }

    public static void RateApp() 
    {
        #if(UNITY_IOS)
        HelpshiftSdk.getInstance().showAlertToRateAppWithURL(RATE_URI_IOS);
        #else
        HelpshiftSdk.getInstance().showAlertToRateAppWithURL(RATE_URI_ANDROID);
        #endif
    }

    public static void Log(string tag, string message)
    {
        HelpshiftLog.d(tag, message);
    }

    /// <summary>
    /// Callback from Helpshift with the rate-alert result as a string; only the success result
    /// raises ratedSuccessfulEvent, and closing the alert does nothing.
    /// </summary>
    public void alertToRateAppAction(string message)
    {
        if (message == "HS_RATE_ALERT_SUCCESS")
        {
			// The event is null while nobody is subscribed.
			if (ratedSuccessfulEvent != null) {
				ratedSuccessfulEvent ();
			}
        }
        else if (message == "HS_RATE_ALERT_CLOSE") 
        {
        }
    }


}
