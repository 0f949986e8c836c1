/// <summary>
/// Callback signature that receives a NotificationList and returns nothing.
/// </summary>
public delegate void NotificationListHandler(NotificationList notifications);
