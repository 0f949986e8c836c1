using System;
using System.Collections.Generic;
using UnityEngine;

public class Notification
{
    public Notification(NotificationType type, Dictionary<string, string> meta) { }
    public NotificationType type;
    public Dictionary<string, string> Meta { get; set; }
    public long Timestamp { get; set; }
    public bool IsEqual(Notification other) { throw null; }
}
