// Stand-in for the Unity engine (UnityEngine): MonoBehaviour lifecycle state, coroutines and yield instructions.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, live, started;

		// Awake on first activation, then OnEnable/OnDisable whenever "enabled and active in hierarchy" changes.
		internal override void Sync()
		{
			if (destroyed) return;
			if (!awoken && go.activeInHierarchy)
			{
				awoken = true;
				EngineLoop.Message(this, "Awake");
			}
			bool want = on && go.activeInHierarchy;
			if (want != live)
			{
				live = want;
				EngineLoop.Message(this, want ? "OnEnable" : "OnDisable");
			}
			if (!go.activeInHierarchy) EngineLoop.StopRoutines(this, null);
		}

		public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartRoutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = null;
			// A name with no parameterless method on the type or its bases makes this search step
			// past object to a null type and throw, where Unity only logs an error that the
			// coroutine couldn't be started.
			for (var t = GetType(); m == null; t = t.BaseType)
				m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
			return EngineLoop.StartRoutine(this, (IEnumerator)m.Invoke(this, null), methodName);
		}
		public void StopCoroutine(string methodName) => EngineLoop.StopRoutines(this, methodName);
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame { }
	public class AsyncOperation
	{
		public bool isDone { get; internal set; }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal string method;
		internal IEnumerator routine;
		internal object wait;
		internal int frame;
		internal float until;
		internal bool done;
	}
}
