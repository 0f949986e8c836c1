/*
 * Handles one notification entry in the bar: the bar controller fills in its message, time and
 * avatar, and a tap routes to the matching screen by notification type and then closes the whole
 * bar. The meta dictionary passed to ApplyMessage is stored and read again on click.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NotificationItem : MonoBehaviour
{
	public Image avatar;
	public Text message;
	public Text time;

	private Dictionary<string, string> meta;

	[HideInInspector]
	public NotificationType type;

	[HideInInspector]
	public NotificationBarController controller;

	public void ClickNotification()
	{
		switch (type)
		{
			case NotificationType.InvitationAccepted:
			case NotificationType.NewFollower:
			case NotificationType.NewFriend:
				// These cases read meta["playerId"] or meta["matchId"], which throws
				// KeyNotFoundException if the key is absent; types not listed here only close the
				// bar.
				SendMessageUpwards("InitFetchOtherPlayerProfile", meta["playerId"]);
				break;
			case NotificationType.DirectMatchAccepted:
			case NotificationType.DirectMatchDeclined:
			case NotificationType.DirectMatchReceived:
			case NotificationType.MatchAlreadyInProgress:
				SendMessageUpwards("RefreshDuels", true);
				break;
			case NotificationType.DirectMatchEnded:
				SendMessageUpwards("InitFetchMatchResult", meta["matchId"]);
				break;
			case NotificationType.AchievementReceived:
				// The filter is set before the message so the achievements screen can open on
				// received achievements.
				PlayerAchievementsScreenController.lastFilter = AchievementFilter.Received;
				SendMessageUpwards("OpenAchievements", true);
				break;
		}
		controller.CloseAllNotificationsOrScrollToNext(true);
	}

	public void ApplyMessage(string rawText, Dictionary<string, string> meta)
	{
		this.meta = meta;
		foreach (KeyValuePair<string, string> entry in meta)
		{
			// Keys are upper-cased into placeholders, so "name" = "Player1" turns "<NAME> FOLLOWED
			// YOU" into "Player1 FOLLOWED YOU".
			rawText = rawText.Replace("<" + entry.Key.ToUpper() + ">", entry.Value);
		}
		message.text = rawText;
	}

	public void ApplyAvatar(Dictionary<string, string> meta)
	{
		string url = string.Empty;
		if (meta.TryGetValue("avatarUrl", out url))
		{
			// The flag passed is whether this is an achievement notification; the sprite arrives
			// later through the overload below.
			TextureCache.GetAsSprite(url, type == NotificationType.AchievementReceived, new TextureCache.ImageCacheCallBackSprite(ApplyAvatar));
		}
	}

	public void ApplyAvatar(Sprite sprite)
	{
		AvatarSetter.Set(avatar, sprite);
	}

	public void ApplyTime(long timestamp)
	{
		// The timestamp is read as milliseconds since 1970; an Unspecified DateTime is treated as
		// UTC by ToLocalTime, so 86400000 is 01/02 00:00 UTC shown in local time.
		DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
		dateTime = dateTime.AddMilliseconds(timestamp).ToLocalTime();
		time.text = dateTime.ToString("MM/dd HH:mm");
	}
}
