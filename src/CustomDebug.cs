/*
 * A logging facade where every level forwards to Unity's Debug, and Log and LogInfo both go to
 * Debug.Log.
 */
using UnityEngine;

public static class CustomDebug
{
	public static void Log(string message) { Debug.Log(message); }
	public static void LogInfo(string message) { Debug.Log(message); }
	public static void LogWarning(string message) { Debug.LogWarning(message); }
	public static void LogError(string message) { Debug.LogError(message); }
}
