// Stand-in for UTNotifications (local/push notifications): the host reports a tapped notification with Manager.StandInTap.
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
	public class ReceivedNotification
	{
		public IDictionary<string, string> userData;
	}

	public class Manager : MonoBehaviour
	{
		public delegate void OnNotificationClickHandler(ReceivedNotification notification);
		public event OnNotificationClickHandler OnNotificationClicked;

		static Manager instance;
		bool initialized;
		readonly Queue<ReceivedNotification> tapped = new Queue<ReceivedNotification>();

		public static Manager Instance
		{
			get
			{
				if (instance == null)
				{
					var go = new GameObject("UTNotificationsManager");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<Manager>();
				}
				return instance;
			}
		}

		public bool Initialize(bool willHandleReceivedNotifications, int startId, bool incrementalId)
		{
			initialized = true;
			Debug.Log("[UTNotifications] Initialize");
			return true;
		}

		// Host `push key=value ...`: a tap on a notification carrying that user data; delivered on the next
		// frame once Initialize has run (a tap that launched the app waits for it).
		public static void StandInTap(Dictionary<string, string> userData)
		{
			Instance.tapped.Enqueue(new ReceivedNotification { userData = userData });
		}

		void Update()
		{
			while (initialized && tapped.Count > 0)
			{
				var n = tapped.Dequeue();
				Debug.Log("[UTNotifications] notification clicked");
				OnNotificationClicked?.Invoke(n);
			}
		}
	}
}
