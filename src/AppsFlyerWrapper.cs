/*
 * Sets up AppsFlyer when the component starts and offers a static helper that reports one purchase
 * with its price and currency.
 */
using UnityEngine;
using System.Collections.Generic;


public class AppsFlyerWrapper : MonoBehaviour
{
    //appsflyer api key
    public string devKey = "YOUR_APPSFLYER_DEV_KEY";
    //apple app id
    public string appleAppId = "YOUR_APPLE_APP_ID";
    //package name(android)
    public string androidPackageName = "com.example.game";
    // Use this for initialization
    void Start () {
        AppsFlyer.setAppsFlyerKey (devKey);
        AppsFlyer.setAppID(androidPackageName);
        // Both calls name the receiving object "AppsFlyerTrackerCallbacks" and its success and
        // failure methods only by string, so renaming those breaks the connection.
        AppsFlyer.createValidateInAppListener ("AppsFlyerTrackerCallbacks", "onInAppBillingSuccess", "onInAppBillingFailure");
        AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks","didReceiveConversionData", "didReceiveConversionDataWithError");
    }

    /// <summary>
    /// Static, so callers need no instance of this component.
    /// </summary>
    public static void SendMonetizationEvent (float price, string currency) {
        Dictionary<string, string> eventValues = new Dictionary<string, string> ();
        eventValues.Add("af_currency", currency);
        eventValues.Add ("af_revenue", price.ToString());
        // Quantity is fixed, so each call reports a single item at the given price.
        eventValues.Add ("af_quantity", "1");
        AppsFlyer.trackRichEvent ("af_purchase", eventValues);
    }
}
