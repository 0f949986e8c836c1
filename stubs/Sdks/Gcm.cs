// Stand-in for the Unity GCM plugin (push registration): the registration id is computed from the sender id and the device.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class GCM
{
	// "gcm-" + SHA-1 hex of the sender ids and the device (this stand-in's device is its PlayerPrefs folder).
	public static void Register(Action<string> onRegister, params string[] senderIds)
	{
		string regId = "gcm-" + Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(string.Join(",", senderIds) + "|" + EngineSettings.PlayerPrefsFolder))).ToLowerInvariant();
		Debug.Log("[GCM] Register " + string.Join(",", senderIds) + " -> " + regId);
		onRegister(regId);
	}
}
