// Stand-in for the Unity engine (UnityEngine): Object with Unity's null semantics, Destroy, Instantiate (deep copy), attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	public class HideInInspector : Attribute { }
	public class SerializeField : Attribute { }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		internal bool destroyed;
		string objName = "";
		public virtual string name { get => objName; set => objName = value; }

		static bool Alive(Object o) => o is not null && !o.destroyed;
		static bool Same(Object x, Object y) => x is null || y is null ? !Alive(x ?? y) : ReferenceEquals(x, y);
		public static bool operator ==(Object x, Object y) => Same(x, y);
		public static bool operator !=(Object x, Object y) => !Same(x, y);
		public static implicit operator bool(Object o) => Alive(o);
		public override bool Equals(object o) => o is Object u ? Same(this, u) : o is null && !Alive(this);
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => $"{name} ({GetType().FullName})";

		public static void Destroy(Object obj, float t = 0f) => EngineLoop.QueueDestroy(obj, t);
		/// <summary>
		/// A Component throws InvalidCastException here; Unity keeps that component's GameObject.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) => ((GameObject)target).keep = true;
		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
		/// <summary>
		/// Searches only the components of active GameObjects; Unity also finds GameObjects and
		/// other loaded Objects.
		/// </summary>
		public static T[] FindObjectsOfType<T>() where T : Object =>
			EngineLoop.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();

		public static T Instantiate<T>(T original) where T : Object
		{
			// Copies only a GameObject or a Component here; Unity also clones other Objects, such
			// as ScriptableObjects.
			var src = original as GameObject ?? (original as Component).gameObject;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var root = CopyTree(src, null, map);
			root.name = src.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
			GameObject.SyncTree(root);
			return (T)map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name) { tag = src.tag, self = src.self };
			go.transform.Attach(parent);
			map[src] = go;
			foreach (var c in src.components)
				map[c] = c is Transform ? go.transform : go.Attach(c.GetType());
			foreach (var child in src.transform.children)
				CopyTree(child.gameObject, go.transform, map);
			return go;
		}

		// Serialized state: every instance field below the engine's own base classes; events and delegates are not copied
		// (Unity copies only persistent listeners); references into the copied tree point at the copies.
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			// Rotation is not carried over here, unlike Unity.
			if (from is Transform ft) { to.transform.localPosition = ft.localPosition; to.transform.localScale = ft.localScale; }
			if (from is Behaviour fb) ((Behaviour)to).on = fb.on;
			for (var t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!typeof(Delegate).IsAssignableFrom(f.FieldType) && !typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType))
						f.SetValue(to, Remap(f.GetValue(from), map));
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			var type = v?.GetType();
			switch (v)
			{
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
				case Array a:
					var copy = (Array)a.Clone();
					if (a.Rank == 1 && !type.GetElementType().IsValueType)
						for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
					return copy;
				case IList l when type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>):
					var list = (IList)Activator.CreateInstance(type);
					foreach (var e in l) list.Add(Remap(e, map));
					return list;
				case IDictionary d when type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>):
					var dict = (IDictionary)Activator.CreateInstance(type);
					foreach (DictionaryEntry e in d) dict.Add(e.Key, Remap(e.Value, map));
					return dict;
				// Plain class instances stay shared with the original here; Unity gives the copy
				// its own serializable instances.
				default: return v;
			}
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
	}
}
