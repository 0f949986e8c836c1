// Stand-in for the Unity GCM plugin (push registration): the registration id is computed from the sender id and the device.
using System;
using UnityEngine;

public class GCM
{
	// "gcm-" + SHA-1 hex of the sender id and the device (this stand-in's device is its PlayerPrefs folder).
	public static void Register(Action<string> onRegister, string senderId)
	{
		string regId = "gcm-" + StandInDispatcher.Sha1(senderId + "|" + EngineSettings.PlayerPrefsFolder);
		Debug.Log("[GCM] Register " + senderId + " -> " + regId);
		onRegister(regId);
	}
}
