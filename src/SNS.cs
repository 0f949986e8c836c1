/*
 * Registers the device with GCM, creates an Amazon SNS platform endpoint for the returned token
 * using Cognito-backed credentials, keeps its ARN in a static field and subscribes it to a topic.
 * Init must run first: it starts registration, picks the topic and iOS ARN by build type, and
 * installs a handler that routes tapped notifications to GameManager by their event_type. The
 * topic is assigned after RegisterDevice is called, but it is read only when the endpoint callback
 * runs. The credentials and the SNS client are created lazily, once each, and both the Cognito
 * pool and SNS use the us-east-1 region.
 */
using UnityEngine;
using Amazon.Runtime;
using Amazon;
using Amazon.SimpleNotificationService;
using Amazon.SimpleNotificationService.Model;
using System;


using UTNotifications;

using Amazon.CognitoIdentity;

public class SNS : MonoBehaviour
{
    /// <summary>
    /// Set in Init from iOSDevArn or iOSProdArn according to the build type.
    /// </summary>
    private string iOSPlatformApplicationArn;

    /// <summary>
    /// This is the Cognito Identity Pool Id.
    /// </summary>
    public string IdentityPoolId = string.Empty;

    /// <summary>
    /// This is the AndroidPlatformApplicationArn for SNS.
    /// </summary>
    public string AndroidPlatformApplicationArn = string.Empty;

    /// <summary>
    /// Init uses only the Android pair of topics, taking devAndroid in debug builds and
    /// productionAndroid otherwise.
    /// </summary>
    [Header("Topics")]
    public string productionAndroid;
    public string productionIOS;
    public string devAndroid;
    public string devIOS;

    /// <summary>
    /// This is the Development iOS Platform Application Arn
    /// </summary>
    public string iOSDevArn = string.Empty;

    /// <summary>
    /// This is the Production iOS Platform Application Arn
    /// </summary>
    public string iOSProdArn = string.Empty;


    /// <summary>
    /// This is the Project Id for Google Cloud Messaging
    /// </summary>
    public string GoogleConsoleProjectId = string.Empty;

    /// <summary>
    /// Chosen in Init, and used as the subscription target once an endpoint exists.
    /// </summary>
    private string topic = string.Empty;
    /// <summary>
    /// Static so that other code can read it; it stays null until an endpoint is created, and
    /// UnregisterDevice deletes whatever endpoint it names.
    /// </summary>
    public static string endpointArn;


    private UTNotifications.Manager notificationsManager;

    private AWSCredentials _credentials;
    private IAmazonSimpleNotificationService _snsClient;

    private RegionEndpoint _snsRegion = RegionEndpoint.USEast1;
    private RegionEndpoint _cognitoRegion = RegionEndpoint.USEast1;

    private string deviceToken;

    private int count = 0;
    public void Init()
    {
        RegisterDevice();
        
        // Debug.isDebugBuild is true in the editor and in development builds.
        if (Debug.isDebugBuild)
        {
            topic = devAndroid;
            iOSPlatformApplicationArn = iOSDevArn;
        }
        else
        {
            topic = productionAndroid;
            iOSPlatformApplicationArn = iOSProdArn;
        }

        notificationsManager = Manager.Instance;
        notificationsManager.Initialize(false, 0, false);

        // A tapped notification is acted on only when its userData carries an event_type that
        // matches one of the cases below.
        notificationsManager.OnNotificationClicked += (ReceivedNotification notification) =>
        {
            if (null == notification.userData || !notification.userData.ContainsKey("event_type"))
            {
                return;
            }
            string event_type = notification.userData["event_type"];
            // All four duel events share one callback type, and any other event_type falls through
            // without action.
            switch (event_type)
            {
                case "duel::opened":
                case "duel::answered":
                case "duel::declined":
                case "duel::finished":
                    GameManager.ScheduleActionAfterLoad(NotificationCallbackType.Duel, notification.userData);
                    break;
                case "action::invitation-accepted":
                    GameManager.ScheduleActionAfterLoad(NotificationCallbackType.Invite, notification.userData);
                    break;
            }
        };
    }

    /// <summary>
    /// This will create a new Amazon Cognito credentials or reuse the one previously look up.
    /// </summary>
    private AWSCredentials Credentials
    {
        get
        {
            if (_credentials == null)
                _credentials = new CognitoAWSCredentials(IdentityPoolId, _cognitoRegion);
            return _credentials;
        }
    }

    /// <summary>
    /// This property represents the Amazon SNS client which will be used to
    /// make AWS SNS requests.
    /// </summary>
    private IAmazonSimpleNotificationService SnsClient
    {
        get
        {
            if (_snsClient == null)
                _snsClient = new AmazonSimpleNotificationServiceClient(Credentials, _snsRegion);
            return _snsClient;
        }
    }


    private void RegisterDevice()
    {
        // With no project id nothing is registered, so no endpoint is created and no topic
        // subscription happens.
        if (string.IsNullOrEmpty(GoogleConsoleProjectId))
        {
            CustomDebug.Log("sender id is null");
            return;
        }
        GCM.Register(
            regId =>
            {
                // An empty token stops the chain before any SNS call is made.
                if (string.IsNullOrEmpty(regId))
                {
                    CustomDebug.Log("Failed to get the registration id");
                    return;
                }
                CustomDebug.Log(string.Format("Your registration Id is = {0}", regId));
                    
             
                SnsClient.CreatePlatformEndpointAsync(new CreatePlatformEndpointRequest
                {
                    Token = regId,
                    PlatformApplicationArn = AndroidPlatformApplicationArn
                }, resultObject =>
                {
                    // On failure nothing is logged, and endpointArn keeps its earlier value.
                    if (resultObject.Exception == null)
                    {
                        var response = resultObject.Response;
                        endpointArn = response.EndpointArn;
                        CustomDebug.Log(string.Format("Platform endpoint arn is = {0}", response.EndpointArn));

                        // The ARN is stored before GameManager is notified, so it is already
                        // readable when that call runs.
                        GameManager.TryToUpdatePushEndpoint();

                        // The "application" protocol delivers topic messages to the mobile
                        // endpoint, and the callback logs completion without checking the result
                        // for an exception.
                        SnsClient.SubscribeAsync(topic,
                            "application",
                            response.EndpointArn,
                            subscriptionResult =>
                            {
                                CustomDebug.Log("Subscription Complete");
                            },
                            null
                        );
                    }
                }, null);
            },
            GoogleConsoleProjectId);
    }

    private void CheckForDeviceToken()
    {
    }

    private void UnregisterDevice()
    {
        // Unsubscribe this endpoint device from the notifications topic
        if (!string.IsNullOrEmpty(endpointArn))
        {
            // Runs only when an endpoint ARN is known, and a failed delete is silently ignored.
            SnsClient.DeleteEndpointAsync(new DeleteEndpointRequest
            {
                EndpointArn = endpointArn
            }, resultObject =>
            {
                if (resultObject.Exception == null)
                {
                    CustomDebug.Log("Deleted the endpoint. You will not get any new notifications");
                }
            }, null);
        }
    }
}
