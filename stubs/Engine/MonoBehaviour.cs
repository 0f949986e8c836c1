// Stand-in for the Unity engine (UnityEngine): MonoBehaviour lifecycle state, coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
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
			bool want = !destroyed && on && go.activeInHierarchy;
			if (want != live)
			{
				live = want;
				EngineLoop.Message(this, want ? "OnEnable" : "OnDisable");
			}
			if (!go.activeInHierarchy) StopAllCoroutines();
		}

		public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartRoutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = null;
			for (var t = GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == methodName && x.ReturnType == typeof(IEnumerator) && x.GetParameters().Length == (value == null ? 0 : 1));
			if (m == null)
			{
				Debug.LogError($"Coroutine '{methodName}' couldn't be started!");
				return null;
			}
			return EngineLoop.StartRoutine(this, (IEnumerator)m.Invoke(this, value == null ? null : new[] { value }), methodName);
		}
		public void StopCoroutine(string methodName) => EngineLoop.StopRoutines(this, c => c.method == methodName);
		public void StopCoroutine(IEnumerator routine) => EngineLoop.StopRoutines(this, c => c.root == routine);
		public void StopCoroutine(Coroutine routine) => EngineLoop.StopRoutines(this, c => c == routine);
		public void StopAllCoroutines() => EngineLoop.StopRoutines(this, null);
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public class AsyncOperation : YieldInstruction
	{
		internal volatile bool done;
		public bool isDone => done;
		public float progress => done ? 1f : 0f;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string method;
		internal IEnumerator root;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int frame;
		internal float until;
		internal bool done;
	}
}
