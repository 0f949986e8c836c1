// Stand-in for the Unity engine (UnityEngine): the player loop (frames, Start/Update, coroutines, Destroy, scene loads), Time, settings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineSettings
	{
		public static string PlayerPrefsFolder;
		public static Dictionary<string, string> HostMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public static SystemLanguage SystemLanguage = SystemLanguage.English;
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		internal static int frameCount;
		public static float timeScale { get; set; } = 1f;
	}

	public static class EngineLoop
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<(GameObject go, float at)> doomed = new List<(GameObject, float)>();
		static readonly List<(int level, AsyncOperation op)> loads = new List<(int, AsyncOperation)>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		public static Action<int> SceneLoader;
		public static List<GameObject> RootObjects => objects.Where(g => g.transform.parentT is null).ToList();

		public static void Frame(float deltaTime)
		{
			Time.frameCount++;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Input.BeginFrame();

			foreach (var (level, op) in loads.ToArray())
			{
				loads.RemoveAt(0);
				foreach (var go in RootObjects) if (!go.keep) DestroyNow(go);
				SceneLoader(level);
				op.isDone = true;
			}

			var behaviours = objects.ToArray().SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>().ToArray();
			foreach (var mb in behaviours)
				if (!mb.started && Runs(mb))
				{
					mb.started = true;
					Message(mb, "Start");
				}
			foreach (var mb in behaviours)
				if (mb.started && Runs(mb)) Message(mb, "Update");

			foreach (var c in routines.ToArray())
				if (!c.done && c.wait is not WaitForEndOfFrame && Ready(c)) Step(c);
			foreach (var c in routines.Where(c => !c.done && c.wait is WaitForEndOfFrame).ToArray())
				if (!c.done) Step(c);
			routines.RemoveAll(c => c.done);

			for (int pass = 0; pass < 10; pass++)
			{
				var due = doomed.Where(d => d.at <= Time.time).ToArray();
				if (due.Length == 0) break;
				doomed.RemoveAll(d => d.at <= Time.time);
				foreach (var d in due) DestroyNow(d.go);
			}
			Input.EndFrame();
		}

		static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.on && mb.awoken && mb.go.activeInHierarchy;

		public static void Reset()
		{
			foreach (var go in RootObjects) DestroyNow(go);
			objects.Clear();
			routines.Clear();
			doomed.Clear();
			loads.Clear();
			Time.time = Time.deltaTime = Time.frameCount = 0;
			Time.timeScale = 1;
			Input.EndFrame();
			PlayerPrefs.Unload();
		}

		public static void SendApplicationPause(bool paused)
		{
			foreach (var mb in objects.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>())
				Message(mb, "OnApplicationPause", paused);
		}

		internal static AsyncOperation QueueLoad(int level)
		{
			var op = new AsyncOperation();
			loads.Add((level, op));
			return op;
		}

		// ---- messages ----
		internal static void Message(MonoBehaviour mb, string name, params object[] args)
		{
			var key = (mb.GetType(), name);
			if (!messages.TryGetValue(key, out var m))
			{
				for (var t = mb.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
				messages[key] = m;
			}
			// A message declared as IEnumerator, such as an IEnumerator Start, is only invoked
			// here, so its body never runs. Unity starts such a message as a coroutine.
			if (m != null) Call(mb, m, args);
		}

		// Like Unity, an exception in a message or callback is logged and the loop goes on.
		internal static void Call(object target, MethodInfo m, object[] args)
		{
			try { m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		// ---- destruction ----
		// The game destroys only GameObjects.
		// Only objects in the tree are destroyed; a texture holds no native memory here.
		internal static void QueueDestroy(Object obj, float delay) { if (obj is GameObject go) doomed.Add((go, Time.time + delay)); }

		static void DestroyNow(GameObject go)
		{
			if (go is null || go.destroyed) return;
			var tree = go.GetComponentsInChildren<Transform>(true).Select(t => t.go).ToArray();
			var all = tree.SelectMany(g => g.components.ToArray()).ToArray();
			foreach (var mb in all.OfType<MonoBehaviour>())
			{
				if (mb.live)
				{
					mb.live = false;
					Message(mb, "OnDisable");
				}
				StopRoutines(mb, null);
			}
			foreach (var mb in all.OfType<MonoBehaviour>()) if (mb.awoken) Message(mb, "OnDestroy");
			foreach (var c in all) c.destroyed = true;
			foreach (var g in tree) g.destroyed = true;
			go.transform.Attach(null);
			objects.RemoveAll(g => g.destroyed);
		}

		// ---- coroutines ----
		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (!owner.go.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, method = method, routine = routine };
			routines.Add(c);
			Step(c);
			return c;
		}

		// method null: all of the owner's coroutines.
		internal static void StopRoutines(MonoBehaviour owner, string method)
		{
			foreach (var c in routines)
				if (ReferenceEquals(c.owner, owner) && (method == null || c.method == method)) c.done = true;
		}

		// A coroutine waits at least until the next frame; after WaitForSeconds also until its time has passed.
		static bool Ready(Coroutine c) => Time.frameCount > c.frame && Time.time >= c.until;

		// Runs the coroutine to its next yield.
		static void Step(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception ex) { Debug.LogException(ex); c.done = true; return; }
			if (!more) { c.done = true; return; }
			c.wait = c.routine.Current;
			c.frame = Time.frameCount;
			// Any other yielded value, including a Coroutine, waits only until the next frame
			// here. Unity waits for a yielded Coroutine to finish.
			c.until = c.wait is WaitForSeconds w ? Time.time + w.seconds : 0;
		}
	}
}
