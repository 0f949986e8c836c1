// Stand-in for the Unity engine (UnityEngine): Application, Debug, Screen, Input, Random, Mathf, PlayerPrefs, Android JNI bridge.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32 }

	public static class Application
	{
		public static bool isEditor => false;
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static SystemLanguage systemLanguage => EngineSettings.SystemLanguage;
		public static void OpenURL(string url) => Debug.Log("[Application] OpenURL " + url);
		public static AsyncOperation LoadLevelAsync(int index) => EngineLoop.QueueLoad(index);
	}

	public static class Debug
	{
		public static bool isDebugBuild => EngineSettings.IsDebugBuild;
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);
		public static void LogError(object message) => Console.WriteLine("[Error] " + message);
		public static void LogException(Exception exception) => Console.WriteLine("[Exception] " + exception);
	}

	public static class Screen
	{
		public static int width => 1080;
		public static int height => 1920;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}
	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		/// <summary>Stand-in extra: GetKeyDown(key) is true during the next frame only.</summary>
		public static void PressKey(KeyCode key) => pressed.Add(key);
		internal static void BeginFrame() { down.UnionWith(pressed); pressed.Clear(); }
		internal static void EndFrame() => down.Clear();
	}

	public static class Random
	{
		static readonly System.Random rng = new System.Random();
		public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
		public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
		public static float value => (float)rng.NextDouble();
	}

	public struct Mathf
	{
		public const float PI = MathF.PI;
		public static int Min(int a, int b) => Math.Min(a, b);
		public static float Min(float a, float b) => Math.Min(a, b);
		public static int Max(int a, int b) => Math.Max(a, b);
		public static float Max(float a, float b) => Math.Max(a, b);
		public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
		public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static float Clamp01(float v) => Clamp(v, 0f, 1f);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static int RoundToInt(float f) => (int)Math.Round(f);
		public static int FloorToInt(float f) => (int)Math.Floor(f);
		public static int CeilToInt(float f) => (int)Math.Ceiling(f);
		public static float Abs(float f) => Math.Abs(f);
		public static int Abs(int i) => Math.Abs(i);
		public static bool Approximately(float a, float b) => Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8);
	}

	// Kept in <EngineSettings.PlayerPrefsFolder>/playerprefs.json (memory only when no folder is set); read on first use.
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
			public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
		}
		static Store store;
		static string FilePath => EngineSettings.PlayerPrefsFolder == null ? null : Path.Combine(EngineSettings.PlayerPrefsFolder, "playerprefs.json");
		static Store S => store ??= FilePath != null && File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
		internal static void Unload() => store = null;

		public static string GetString(string key, string defaultValue = "") => S.Strings.TryGetValue(key, out var v) ? v : defaultValue;
		public static int GetInt(string key, int defaultValue = 0) => S.Ints.TryGetValue(key, out var v) ? v : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => S.Floats.TryGetValue(key, out var v) ? v : defaultValue;
		public static bool HasKey(string key) => S.Strings.ContainsKey(key) || S.Ints.ContainsKey(key) || S.Floats.ContainsKey(key);
		public static void SetString(string key, string value) { Remove(key); S.Strings[key] = value; Save(); }
		public static void SetInt(string key, int value) { Remove(key); S.Ints[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Remove(key); S.Floats[key] = value; Save(); }
		public static void DeleteKey(string key) { Remove(key); Save(); }
		public static void DeleteAll() { store = new Store(); Save(); }
		static void Remove(string key) { S.Strings.Remove(key); S.Ints.Remove(key); S.Floats.Remove(key); }
		public static void Save()
		{
			if (FilePath == null) return;
			Directory.CreateDirectory(EngineSettings.PlayerPrefsFolder);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(S));
		}
	}

	// No Java runs here: every call is logged and answers the type's default.
	public class AndroidJavaObject : IDisposable
	{
		readonly string className;
		public AndroidJavaObject(string className, params object[] args) : this(className, false) => Log("new " + className, args);
		private protected AndroidJavaObject(string className, bool quiet) { this.className = className; }
		void Log(string call, object[] args) => Debug.Log($"[AndroidJava] {call}({string.Join(", ", args ?? Array.Empty<object>())})");
		public void Call(string methodName, params object[] args) => Log(className + "." + methodName, args);
		public T Call<T>(string methodName, params object[] args) { Log(className + "." + methodName, args); return default; }
		public void CallStatic(string methodName, params object[] args) => Log(className + "." + methodName, args);
		public T CallStatic<T>(string methodName, params object[] args) { Log(className + "." + methodName, args); return default; }
		public T GetStatic<T>(string fieldName) { Log(className + "." + fieldName, null); return default; }
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { }
	}
	public static class AndroidJNI
	{
		public static int AttachCurrentThread() => 0;
	}
}
