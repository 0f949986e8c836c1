// Not an SDK itself: runs the stand-ins' callbacks on the main thread in a later frame, as the SDKs' own dispatchers do,
// and gives them the SHA-1 hex they derive ids from.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

class StandInDispatcher : MonoBehaviour
{
	static StandInDispatcher runner;
	readonly Queue<Action> queue = new Queue<Action>();

	internal static void Post(Action a)
	{
		if (runner == null)
		{
			var go = new GameObject("~StandInDispatcher");
			DontDestroyOnLoad(go);
			runner = go.AddComponent<StandInDispatcher>();
		}
		runner.queue.Enqueue(a);
	}

	void Update() { while (queue.Count > 0) queue.Dequeue()(); }

	internal static string Sha1(string s) => Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();
}
