using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hidden host object (created on first use, kept across scenes) that runs work on the main
/// thread: actions posted from any thread, and jobs polled each frame until they are ready.
/// Used by Wait, W3Wrapper and WebSocketWrapper.
/// </summary>
public class MainThreadRunner : MonoBehaviour
{
	static MainThreadRunner instance;
	static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
	readonly List<Func<bool>> ready = new List<Func<bool>>();
	readonly List<Action> jobs = new List<Action>();

	/// <summary>
	/// Main thread: creates the runner if needed (it is destroyed with the scene only by an engine
	/// reset).
	/// </summary>
	public static void Ensure() {
		if (instance == null) {
			var go = new GameObject("MainThreadRunner");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<MainThreadRunner>();
		}
	}

	/// <summary>
	/// Runs the action on the main thread during the next frame; callable from any thread.
	/// </summary>
	public static void Post(Action action)
	{
		posted.Enqueue(action);
	}

	/// <summary>
	/// Main thread: runs job in the first frame in which isReady() returns true.
	/// </summary>
	public static void When(Func<bool> isReady, Action job) {
		Ensure();
		instance.ready.Add(isReady);
		instance.jobs.Add(job);
	}

	void Update() {
		Action action;
		while (posted.TryDequeue(out action)) Run(action);
		var due = new List<Action>();
		for (int i = 0; i < jobs.Count; i++) {
			if (ready[i]()) {
				due.Add(jobs[i]);
				ready.RemoveAt(i);
				jobs.RemoveAt(i--);
			}
		}
		due.ForEach(Run);
	}

	static void Run(Action action) {
		try { action(); }
		catch (Exception e) { Debug.LogError("MainThreadRunner: " + e); }
	}
}
