using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses inactive instances: Instantiate hands out a pooled instance with the prefab's name (or a
/// new clone), active, after ObjectPoolMessageStart; Destroy sends ObjectPoolMessageDestroy and puts
/// the object back, inactive.
/// </summary>
public static class ObjectPool
{
	static readonly List<GameObject> pooled = new List<GameObject>();

	public static GameObject Instantiate(GameObject prefab)
	{
		pooled.RemoveAll(o => o == null);
		GameObject obj = pooled.Find(o => o.name == prefab.name);
		if (obj != null) {
			pooled.Remove(obj);
		} else {
			obj = Object.Instantiate(prefab);
			obj.name = prefab.name;
		}
		obj.SetActive(true);
		obj.SendMessage("ObjectPoolMessageStart");
		return obj;
	}

	public static void Destroy(GameObject obj)
	{
		obj.SendMessage("ObjectPoolMessageDestroy", SendMessageOptions.DontRequireReceiver);
		obj.SetActive(false);
		obj.transform.SetParent(null, false);
		pooled.Add(obj);
	}

	/// <summary>
	/// Adds pre-created instances (named like their prefab) to the pool.
	/// </summary>
	public static void AddRangeToList(List<GameObject> objects)
	{
		foreach (GameObject obj in objects) {
			if (!pooled.Contains(obj)) {
				obj.SetActive(false);
				pooled.Add(obj);
			}
		}
	}
}
