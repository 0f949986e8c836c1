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
		public static bool IsDebugBuild = true;
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;
	}

	public static class EngineLoop
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
		static readonly List<(int level, AsyncOperation op)> loads = new List<(int, AsyncOperation)>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		public static Action<int> SceneLoader;
		public static List<GameObject> RootObjects => objects.Where(g => g.transform.parentT is null).ToList();

		public static void Frame(float deltaTime)
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = deltaTime;
			Time.unscaledTime += deltaTime;
			Time.realtimeSinceStartup += deltaTime;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Input.BeginFrame();

			foreach (var (level, op) in loads.ToArray())
			{
				loads.RemoveAt(0);
				foreach (var go in RootObjects) if (!go.keep) DestroyNow(go);
				SceneLoader?.Invoke(level);
				op.done = true;
			}

			var behaviours = objects.ToArray().SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>().ToArray();
			foreach (var mb in behaviours)
				if (!mb.started && Runs(mb))
				{
					mb.started = true;
					if (Message(mb, "Start") is IEnumerator e) StartRoutine(mb, e, "Start");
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
				foreach (var d in due) DestroyNow(d.obj);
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
			Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = Time.realtimeSinceStartup = 0;
			Time.frameCount = 0;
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
		internal static object Message(MonoBehaviour mb, string name, params object[] args)
		{
			var key = (mb.GetType(), name);
			if (!messages.TryGetValue(key, out var m))
			{
				for (var t = mb.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
				messages[key] = m;
			}
			return m == null ? null : Call(mb, m, args);
		}

		// Like Unity, an exception in a message or callback is logged and the loop goes on.
		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		// ---- destruction ----
		internal static void QueueDestroy(Object obj, float delay) => doomed.Add((obj, Time.time + delay));

		internal static void DestroyNow(Object obj)
		{
			if (obj is null || obj.destroyed) return;
			switch (obj)
			{
				case GameObject go:
					var tree = go.GetComponentsInChildren<Transform>(true).Select(t => t.go).ToArray();
					var all = tree.SelectMany(g => g.components.ToArray()).ToArray();
					foreach (var mb in all.OfType<MonoBehaviour>()) Disable(mb);
					foreach (var mb in all.OfType<MonoBehaviour>()) if (mb.awoken) Message(mb, "OnDestroy");
					foreach (var c in all) c.destroyed = true;
					foreach (var g in tree) g.destroyed = true;
					go.transform.Attach(null);
					objects.RemoveAll(g => g.destroyed);
					break;
				case Transform t:
					Debug.LogError($"Can't destroy Transform component of '{t.name}'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
					break;
				case Component c:
					if (c is MonoBehaviour m)
					{
						Disable(m);
						if (m.awoken) Message(m, "OnDestroy");
					}
					c.destroyed = true;
					c.go.components.Remove(c);
					break;
				default:
					obj.destroyed = true;
					break;
			}
		}

		static void Disable(MonoBehaviour mb)
		{
			if (mb.live)
			{
				mb.live = false;
				Message(mb, "OnDisable");
			}
			StopRoutines(mb, null);
		}

		// ---- coroutines ----
		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (!owner.go.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, method = method, root = routine };
			c.stack.Push(routine);
			routines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopRoutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var c in routines)
				if (ReferenceEquals(c.owner, owner) && (which == null || which(c))) c.done = true;
		}

		static bool Ready(Coroutine c) => c.wait switch
		{
			WaitForSeconds _ => Time.time >= c.until && Time.frameCount > c.frame,
			AsyncOperation op => op.isDone,
			Coroutine other => other.done,
			WWW www => www.isDone,
			_ => Time.frameCount > c.frame,
		};

		// Runs the coroutine to its next yield; a yielded IEnumerator runs nested, at once.
		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				if (c.owner.destroyed) { c.done = true; return; }
				var e = c.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); c.done = true; return; }
				if (c.done) return;
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count > 0) continue;
					c.done = true;
					foreach (var waiter in routines.Where(w => ReferenceEquals(w.wait, c) && !w.done).ToArray()) Step(waiter);
					return;
				}
				if (e.Current is IEnumerator nested) { c.stack.Push(nested); continue; }
				c.wait = e.Current;
				c.frame = Time.frameCount;
				c.until = e.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
				return;
			}
		}
	}
}
