using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Messenger
{
    public static void RegisterForMessage(string messageType, Action<object> handler) { }
    public static void TriggerMessage(string messageType, object message) { }
}
