using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebugPanel : MonoBehaviour
{
    public static Accessor Accessor;
    public static void WriteState(string state, bool valid) { }
}
