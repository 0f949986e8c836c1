using System;
using System.Collections.Generic;

/// <summary>
/// String-keyed message bus: every handler registered for a key gets each message sent with it.
/// </summary>
public static class Messenger
{
	static readonly Dictionary<string, List<Action<object>>> handlers = new Dictionary<string, List<Action<object>>>();

	public static void RegisterForMessage(string messageType, Action<object> handler)
	{
		List<Action<object>> list;
		if (!handlers.TryGetValue(messageType, out list)) handlers[messageType] = list = new List<Action<object>>();
		list.Add(handler);
	}

	public static void TriggerMessage(string messageType, object message)
	{
		List<Action<object>> list;
		if (!handlers.TryGetValue(messageType, out list)) return;
		foreach (var handler in list.ToArray()) handler(message);
	}
}
