/*
 * Runs the in-game notification bar through static state shared by the whole app. New
 * notifications enter through the Queue setter, which merges them without duplicates and then
 * either shows a batch right away or, while a match, an end-of-match screen or an open bar is
 * active, only prefetches their avatars. Display reveals up to notificationsToShow items one by
 * one, and the close button either ends the bar or shows the next batch. A coroutine polls the
 * server every checkTimeout seconds. Start must run before any static call, because it creates the
 * queue and sets instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using Facebook.Unity;

public class NotificationBarController : MonoBehaviour
{
	public float delayBetweenNotifications = 0.3f; // seconds
	public float checkTimeout = 60.0f; // seconds
	public int notificationsToShow = 3;
	public GameObject notificationTemplate;
	public GameObject closeNotificationsButton;
	public Sprite tedPicture;

	public static long nextNotificationLastChecked = 0; // 0 means earlier than any possible notification, which are distinguished by their timestamps

	/// <summary>
	/// Guards against starting a second polling coroutine while one is waiting.
	/// </summary>
	private bool coroutineRunning = false;

	/// <summary>
	/// True while the bar is visible; new notifications are then held in the queue instead of being
	/// displayed.
	/// </summary>
	private static bool notificationBarOpen = false;

	/// <summary>
	/// True while a batch is still appearing; pressing the close button in that time closes
	/// everything.
	/// </summary>
	private static bool nextNotificationBunchInProgress = false;

	/// <summary>
	/// Must be assigned before any static method that checks screens or player data runs.
	/// </summary>
	public static Accessor Accessor;

	private static NotificationBarController instance = null;

	private static List<Notification> queue;

	public static List<Notification> Queue
	{
		get
		{
			return queue;
		}

		set
		{
			// Appends rather than replaces: a queued A plus an incoming [A', B], where A' IsEqual
			// A, leaves [A, B].
			foreach (Notification notification in value)
			{
				if (!queue.Any(n => n.IsEqual(notification)))
				{
					queue.Add(notification);
				}
			}
			// Every assignment, even of an empty list, triggers the display check.
			CheckScreenAndDisplay();
		}
	}

	static NotificationType[] showTedPictureAt = new NotificationType[] {
	};

	private static Dictionary<string, string> notificationStrings;

	public static Dictionary<string, string> NotificationStrings
	{
		get
		{
			// Built once on first use with the current Localizer strings; the keys are
			// NotificationType names plus ShowAll and NewNum.
			if (notificationStrings == null)
			{
				notificationStrings = new Dictionary<string, string>() {
					{ "ShowAll", Localizer.Instance.Get("Notification/ShowAll", "SHOW ALL NOTIFICATIONS") },
					{ "NewNum", Localizer.Instance.Get("Notification/NewNum", "<NUM> NEW NOTIFICATIONS") },
					{ NotificationType.InvitationAccepted.ToString(), Localizer.Instance.Get("Notification/Template/InvitationAccepted", "<NAME> ACCEPTED YOUR INVITATION") },
					{ NotificationType.NewFollower.ToString(), Localizer.Instance.Get("Notification/Template/NewFollower", "<NAME> FOLLOWED YOU") },
					{ NotificationType.NewFriend.ToString(), Localizer.Instance.Get("Notification/Template/NewFriend", "YOU BECAME FRIENDS WITH <NAME>! GRATS!") },
					{ NotificationType.DirectMatchAccepted.ToString(), Localizer.Instance.Get("Notification/Template/DirectMatchAccepted", "<NAME> ACCEPTED YOUR CHALLENGE") },
					{ NotificationType.DirectMatchDeclined.ToString(), Localizer.Instance.Get("Notification/Template/DirectMatchDeclined", "<NAME> DECLINED YOUR CHALLENGE") },
					{ NotificationType.DirectMatchReceived.ToString(), Localizer.Instance.Get("Notification/Template/DirectMatchReceived", "<NAME> CALLED YOU OUT!") },
					{ NotificationType.DirectMatchEnded.ToString(), Localizer.Instance.Get("Notification/Template/DirectMatchEnded", "MATCH AGAINST <NAME> IS FINISHED!") },
					{ NotificationType.WaitForOpponentTurn.ToString(), Localizer.Instance.Get("Notification/Template/WaitForOpponentTurn", "IT'S <NAME>'S TURN") },
					{ NotificationType.WaitForOpponentTurnOrSkip.ToString(), Localizer.Instance.Get("Notification/Template/WaitForOpponentTurnOrSkip", "<NAME> ISN'T ANSWERING THIS ROUND. SKIP FORWARD?") },
					{ NotificationType.WaitForInvitationResponse.ToString(), Localizer.Instance.Get("Notification/Template/WaitForInvitationResponse", "WAIT FOR <NAME> TO RESPOND OR CANCEL A CHALLENGE") },
					{ NotificationType.MatchAlreadyInProgress.ToString(), Localizer.Instance.Get("Notification/Template/MatchAlreadyInProgress", "MATCH WITH <NAME> IS ALREADY IN PROGRESS!") },
					{ NotificationType.AchievementReceived.ToString(), Localizer.Instance.Get("Notification/Template/AchievementReceived", "ACHIEVEMENT UNLOCKED: <NAME>") }
				};
			}
			return notificationStrings;
		}
	}

	public static void CheckScreenAndDisplay()
	{
		// Showing is deferred in these cases, but avatars are requested now so the later display
		// asks for URLs that have already been requested.
		if (MatchInProgress() || CurrentScreenIsIgnored() || notificationBarOpen == true)
		{
			FetchAvatars();
		}
		else
		{
			Display();
		}
	}

	private static bool MatchInProgress()
	{
		ScreenBaseController cont = Accessor.ScreenViewManager.CurrentController;
		return cont is ChallengeScreenController || cont is MatchScreenController;
	}

	// when match is over but reward screen is not closed yet
	private static bool CurrentScreenIsIgnored()
	{
		ScreenBaseController cont = Accessor.ScreenViewManager.CurrentController;
		return cont is EndMatchScreenController || cont is RewardsScreenController;
	}

	public static void FetchAvatars() {
		string url = string.Empty;
		foreach (Notification notification in Queue) {
			if (notification.Meta.TryGetValue("avatarUrl", out url)) {
				// The empty callback discards the sprite; only the request is wanted here.
				TextureCache.GetAsSprite(url, delegate (Sprite s) { });
			}
		}
	}

	public static void CheckForNotifications()
	{
		// During a match the server fetch is skipped, but the timer below is still restarted, so
		// polling continues.
		if (MatchInProgress()== false) {
			Accessor.GameService.FetchNotifications(Accessor);
		}
		StartNotificationsCoroutine();
	}

	public static void StartNotificationsCoroutine()
	{
		if (instance.coroutineRunning == false)
		{
			instance.StartCoroutine("QueueNotificationCheck");
		}
	}

	public static void ShowNotification(NotificationType type, string name, string avatarUrl = "")
	{
		var meta = new Dictionary<string, string>();
		meta["name"] = name;
		// An empty URL is left out of meta, so ApplyAvatar skips loading a picture for this item.
		if (!string.IsNullOrEmpty(avatarUrl))
		{
			meta["avatarUrl"] = avatarUrl;
		}
		var n = new Notification(type, meta);

		Queue = new List<Notification>() { n };
	}

	public static void Display() {
		// The Notification trigger fires only when the bar was closed, not for a follow-up batch.
		if (Queue.Count > 0 && notificationBarOpen == false)
		{
			instance.gameObject.SendMessageUpwards("FireTrigger", "Notification");
		}


		int notificationsShown = 0;
		for (int i = 0; i < Queue.Count; ++i) {
			Notification notification = Queue[i];
			// With three allowed and five queued, items 0 to 2 are scheduled at 0.3, 0.6 and 0.9
			// seconds, and the other two stay queued.
			if (i >= instance.notificationsToShow) {
				break;
			}
			notificationsShown = i+1;
			Wait.Run((i + 1) * instance.delayBetweenNotifications, delegate ()
			{
				// notificationBarOpen is set true below before any delayed call runs, so this
				// check only fails if the bar was closed during the delay, which cancels the item.
				if (notificationBarOpen == true)
				{
					var go = Instantiate(instance.notificationTemplate);
					go.transform.SetParent(instance.transform, false);
					var item = go.GetComponent<NotificationItem>();
					item.controller = instance;
					item.type = notification.type;
					item.ApplyMessage(NotificationStrings[notification.type.ToString()], notification.Meta);
					item.ApplyTime(notification.Timestamp);
					item.ApplyAvatar(notification.Meta);
					// Removal happens only when the item is actually created, so items cancelled
					// by a close are not counted as shown.
					Queue.Remove(notification);
				}
			});

			if (notification.type == NotificationType.NewFollower) {
				// The follower count is raised when the item is scheduled, whether or not it
				// appears later.
				Accessor.Data.player.followers++;
			}
		}
		if (notificationsShown > 0)
		{
			instance.closeNotificationsButton.SetActive(true);
			notificationBarOpen = true;
			nextNotificationBunchInProgress = true;
			// The in-progress flag clears once the last item has appeared, for example after 0.9
			// seconds for three items.
			Wait.Run(notificationsShown * instance.delayBetweenNotifications, delegate ()
			{
					nextNotificationBunchInProgress = false;
			});
		}
	}

	public static void CheckForAchievements(HasRewards modelWithRewards)
	{
		Dictionary<string, Reward> rewards;
		// Returns without change when rewards are missing or have no ACHIEVEMENTS entry.
		if (modelWithRewards.Rewards == null || !modelWithRewards.Rewards.TryGetValue("ACHIEVEMENTS", out rewards) || rewards.Count == 0)
		{
			return;
		}
		var notifications = rewards.Values.Aggregate(new List<Notification>(), delegate (List<Notification> acc, Reward achReward) {
			var ach = Accessor.Data.allAchievements.GetById(achReward.StringValue);
			// Achievement ids not found in allAchievements are skipped.
			if (ach == null) {
				return acc;
			}
			if (ach.attributeName == "level") {
				// Level titles produce no notification; only the highest level seen is kept, so
				// levels 5 then 10, or 10 then 5, both leave 10.
				if (RewardPlayerTitleScreen.chosenPlayerTitle == null || RewardPlayerTitleScreen.chosenPlayerTitle.attributeLevel < ach.attributeLevel) {
					RewardPlayerTitleScreen.chosenPlayerTitle = ach;
				}
				return acc;
			}
			Accessor.Data.player.AddAchievement(achReward.StringValue);
			var meta = new Dictionary<string, string>();
			meta.Add("name", ach.title);
			meta.Add("avatarUrl", ach.images.big);
			Notification n = new Notification(NotificationType.AchievementReceived, meta);
			// Ticks count 100-nanosecond units, so dividing by 10000 gives milliseconds.
			n.Timestamp = DateTime.Now.Ticks / 10000;
			acc.Add(n);
			return acc;
		});

		if (notifications.Count > 0)
		{
			Queue = notifications;
		}
	}

	private void FadeOut(Transform obj) {
		obj.gameObject.GetComponent<Animator>().Play("FadeOut");
	}

	public void CloseAllNotificationsOrScrollToNext()
	{
		// Pressing while a batch is still appearing closes everything. Otherwise it moves on to the
		// next batch.
		CloseAllNotificationsOrScrollToNext(nextNotificationBunchInProgress);
	}

	public void CloseAllNotificationsOrScrollToNext(bool closeAll)
	{
		// Without closeAll, children tagged CloseButton stay visible so the bar can continue to
		// the next batch.
		foreach (Transform child in transform)
		{
			if (child.gameObject.tag != "CloseButton" || closeAll)
			{
				FadeOut(child);
			}
		}
		if (closeAll)
		{
			nextNotificationBunchInProgress = false;
			notificationBarOpen = false;
			Queue.Clear();
		}
		else
		{
			if (Queue.Count > 0)
			{
				Display();
				// Display already sets this flag when it shows something; setting it again keeps
				// it true after the call.
				nextNotificationBunchInProgress = true;
			}
			else
			{
				notificationBarOpen = false;
				// The loop skipped CloseButton-tagged children, so the first child is faded here
				// as well when the queue is empty.
				FadeOut(transform.GetChild(0));
			}
		}
	}

	private void Start()
	{
		queue = new List<Notification>();
		instance = this;
	}

	IEnumerator QueueNotificationCheck()
	{
		// The flag is cleared before CheckForNotifications, which restarts this coroutine, so each
		// wait schedules the next one.
		coroutineRunning = true;
		yield return new WaitForSeconds(checkTimeout);
		coroutineRunning = false;
		CheckForNotifications();
	}
}
