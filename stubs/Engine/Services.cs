// Stand-in for the Unity engine (UnityEngine): Application, Debug, Screen, Input, Random, Mathf, Resources, PlayerPrefs, Android JNI bridge.
using System;
using System.Collections.Generic;
using System.IO;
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
	public enum KeyCode { Escape = 27 }

	public static class Application
	{
		public static bool isEditor => false;
		public static SystemLanguage systemLanguage => EngineSettings.SystemLanguage;
		/// <summary>
		/// Only logs here; Unity opens the address in the system browser.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("[Application] OpenURL " + url);
		public static AsyncOperation LoadLevelAsync(int index) => EngineLoop.QueueLoad(index);
	}

	public static class Debug
	{
		/// <summary>
		/// Always true here; in Unity it is true only in the editor and development builds.
		/// </summary>
		public static bool isDebugBuild => true;
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);
		public static void LogError(object message) => Console.WriteLine("[Error] " + message);
		public static void LogException(Exception exception) => Console.WriteLine("[Exception] " + exception);
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed sizes here; Unity reports the current screen's pixel size.
		/// </summary>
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
		public static int Range(int min, int max) => rng.Next(min, max);
	}

	public struct Mathf
	{
		public static int Min(int a, int b) => Math.Min(a, b);
		public static int Max(int a, int b) => Math.Max(a, b);
		public static float Clamp01(float v) => Math.Clamp(v, 0f, 1f);
	}

	// No assets ship here: every path loads a blank asset of that name (missing art and sound are blank placeholders).
	public static class Resources
	{
		/// <summary>
		/// Never null here; Unity returns null when no asset exists at the path.
		/// </summary>
		public static T Load<T>(string path) where T : Object, new() => new T { name = path };
	}

	// Kept in <EngineSettings.PlayerPrefsFolder>/playerprefs.json; read on first use, written on every change.
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
			public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
		}
		static Store store;
		static string FilePath => Path.Combine(EngineSettings.PlayerPrefsFolder, "playerprefs.json");
		static Store S => store ??= File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
		internal static void Unload() => store = null;

		public static string GetString(string key, string defaultValue) => S.Strings.TryGetValue(key, out var v) ? v : defaultValue;
		public static int GetInt(string key, int defaultValue) => S.Ints.TryGetValue(key, out var v) ? v : defaultValue;
		public static void SetString(string key, string value) { S.Strings[key] = value; Save(); }
		public static void SetInt(string key, int value) { S.Ints[key] = value; Save(); }
		public static void Save()
		{
			Directory.CreateDirectory(EngineSettings.PlayerPrefsFolder);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(S));
		}
	}

	// No Java runs here: every call is logged and answers the type's default.
	public class AndroidJavaObject : IDisposable
	{
		readonly string className;
		private protected AndroidJavaObject(string className) { this.className = className; }
		T Log<T>(string member, object[] args)
		{
			Debug.Log($"[AndroidJava] {className}.{member}({string.Join(", ", args)})");
			return default;
		}
		public T CallStatic<T>(string methodName, params object[] args) => Log<T>(methodName, args);
		public T GetStatic<T>(string fieldName) => Log<T>(fieldName, Array.Empty<object>());
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
	public static class AndroidJNI
	{
		public static int AttachCurrentThread() => 0;
	}
}
