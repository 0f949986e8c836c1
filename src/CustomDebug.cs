using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class CustomDebug
{
    public static void Log(string message) { }
    public static void LogInfo(string message) { }
    public static void LogWarning(string message) { }
    public static void LogError(string message) { }
}
