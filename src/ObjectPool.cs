using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class ObjectPool
{
    public static GameObject Instantiate(GameObject prefab) { throw null; }
    public static void Destroy(GameObject obj) { }
    public static void AddRangeToList(List<GameObject> objects) { }
}
