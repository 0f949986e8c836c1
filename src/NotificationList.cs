/*
 * Wraps a list of notifications; ToString shows only its count, and 0 when the list is null.
 */
using System.Collections.Generic;

public class NotificationList
{
	public List<Notification> Notifications { get; set; }

	public override string ToString() { return "NotificationList(" + (Notifications == null ? 0 : Notifications.Count) + ")"; }
}
