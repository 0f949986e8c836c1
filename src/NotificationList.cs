using System;
using System.Collections.Generic;
using UnityEngine;

public class NotificationList { public List<Notification> Notifications { get; set; } }
