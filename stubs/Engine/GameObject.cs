// Stand-in for the Unity engine (UnityEngine): GameObject tree, components, Behaviour.enabled, Transform/RectTransform, SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool self = true, keep;
		public string tag { get; set; } = "Untagged";
		public Transform transform { get; }

		public GameObject(string name)
		{
			this.name = name;
			// Every object gets a RectTransform here. In Unity, new GameObject(name) gets a plain
			// Transform, so a cast to RectTransform would fail there.
			transform = new RectTransform { go = this };
			components.Add(transform);
			EngineLoop.objects.Add(this);
		}

		public bool activeSelf => self;
		public bool activeInHierarchy => self && (transform.parentT is null || transform.parentT.go.activeInHierarchy);
		public void SetActive(bool value)
		{
			if (self == value || destroyed) return;
			self = value;
			SyncTree(this);
		}
		internal static void SyncTree(GameObject go)
		{
			foreach (var c in go.components.ToArray()) c.Sync();
			foreach (var child in go.transform.children.ToArray()) SyncTree(child.go);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			var c = Attach(type);
			c.Sync();
			return c;
		}
		internal Component Attach(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			list.AddRange(go.components.OfType<T>());
			foreach (var child in go.transform.children) Collect(child.go, includeInactive, list);
		}
		public T GetComponentInParent<T>()
		{
			for (var t = transform; t is not null; t = t.parentT)
				if (t.go.activeInHierarchy && t.go.components.OfType<T>().Any()) return t.go.GetComponent<T>();
			return default;
		}

		public void SendMessage(string methodName, object value = null) => Report(Deliver(this, methodName, value), methodName);
		// Only DontRequireReceiver is passed: no error without a receiver.
		public void SendMessage(string methodName, SendMessageOptions options) => Deliver(this, methodName, null);
		public void SendMessageUpwards(string methodName, object value = null)
		{
			bool any = false;
			for (var t = transform; t is not null; t = t.parentT) any |= Deliver(t.go, methodName, value);
			Report(any, methodName);
		}

		static void Report(bool delivered, string methodName)
		{
			if (!delivered) Debug.LogError($"SendMessage {methodName} has no receiver!");
		}

		// Unity calls the method on every MonoBehaviour of an active object; the overload is chosen by the argument.
		static bool Deliver(GameObject go, string name, object value)
		{
			if (go.destroyed || !go.activeInHierarchy) return false;
			bool any = false;
			foreach (var c in go.components.ToArray())
			{
				if (c is not MonoBehaviour || c.destroyed) continue;
				MethodInfo best = null;
				object[] args = null;
				int bestScore = 0;
				for (var t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name != name || m.ContainsGenericParameters) continue;
						var ps = m.GetParameters();
						int score = ps.Length == 0 ? (value == null ? 3 : 2)
							: ps.Length != 1 ? 0
							: value != null ? (ps[0].ParameterType.IsInstanceOfType(value) ? 3 : 0)
							: ps[0].HasDefaultValue ? 2 : ps[0].ParameterType.IsValueType ? 0 : 1;
						if (score <= bestScore) continue;
						bestScore = score;
						best = m;
						args = ps.Length == 0 ? Array.Empty<object>() : new[] { value ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) };
					}
				if (best == null) continue;
				any = true;
				EngineLoop.Call(c, best, args);
			}
			return any;
		}

		public static GameObject Find(string name)
		{
			var parts = name.TrimStart('/').Split('/');
			foreach (var go in EngineLoop.objects.ToArray())
			{
				if (go.name != parts[0] || !go.activeInHierarchy || (name.StartsWith("/") && go.transform.parentT is not null)) continue;
				var t = parts.Length == 1 ? go.transform : go.transform.Find(string.Join("/", parts.Skip(1)));
				if (t is not null && t.go.activeInHierarchy) return t.go;
			}
			return null;
		}
		/// <summary>
		/// Any tag, even one never defined, just gives an array here. Unity throws a UnityException
		/// for a tag that is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => EngineLoop.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		internal virtual void Sync() { }

		public T GetComponent<T>() => go.GetComponent<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);
		public void SendMessageUpwards(string methodName, object value = null) => go.SendMessageUpwards(methodName, value);
	}

	public class Behaviour : Component
	{
		internal bool on = true;
		public bool enabled
		{
			get => on;
			set { if (on == value) return; on = value; Sync(); }
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;
		public Vector3 position
		{
			// Only parents' positions are added here, while Unity also applies each parent's
			// rotation and scale. The two agree only while parents are unrotated and unscaled.
			get => parentT is null ? localPosition : parentT.position + localPosition;
			set => localPosition = parentT is null ? value : value - parentT.position;
		}
		public Transform parent { get => parentT; set => SetParent(value, true); }
		public Transform root => parentT is null ? this : parentT.root;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			var world = position;
			Attach(parent);
			if (worldPositionStays) position = world;
			GameObject.SyncTree(go);
		}
		internal void Attach(Transform parent)
		{
			parentT?.children.Remove(this);
			parentT = parent;
			parent?.children.Add(this);
		}

		public Transform Find(string name)
		{
			var t = this;
			foreach (var part in name.Split('/'))
				if ((t = t.children.FirstOrDefault(c => c.name == part)) is null) return null;
			return t;
		}

		public void SetAsFirstSibling()
		{
			// A root transform throws here because it has no parent list, while Unity reorders it
			// among the scene's roots.
			parentT.children.Remove(this);
			parentT.children.Insert(0, this);
		}
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 anchoredPosition
		{
			get => new Vector2(localPosition.x, localPosition.y);
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}
		public Rect rect => new Rect(-50, -50, 100, 100);   // Unity's default: 100 x 100, pivot in the centre
	}
}
