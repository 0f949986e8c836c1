// The Unity player's part outside the engine: settings from arguments, the scenes, the real-time frame loop and typed commands for touches and the device.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Start must run before Frame, RunFor, RunUntil or Run. It sets the engine settings and the
/// lastFrame time that the frame timing measures from.
/// </summary>
public class GameHost
{
	/// <summary>
	/// ServerPort is public so SceneBuilder can copy it to the server settings screen. When no
	/// --cdn is given, Start also uses it to build the content address.
	/// </summary>
	public int ServerPort = 8080;
	/// <summary>
	/// SceneBuilder copies this value into the SNS component unchanged.
	/// </summary>
	public string GcmProject = "000000000000";
	public bool Quit { get; private set; }
	bool paused;

	/// <summary>
	/// cdn, fbUser and fbName stay null when their option is not given. Start replaces a null cdn
	/// with the local server address.
	/// </summary>
	readonly string prefs = "./playerprefs", cdn, fbUser, fbName, rate = "";
	readonly SystemLanguage lang = SystemLanguage.English;
	readonly float speed = 1f;
	readonly Dictionary<string, object> branch = new Dictionary<string, object>();
	readonly Stopwatch clock = Stopwatch.StartNew();
	/// <summary>
	/// lastFrame is the real time of the last frame. elapsed is the sum of game-time steps, and
	/// RunFor and RunUntil use it as their deadline clock.
	/// </summary>
	double lastFrame;
	float elapsed;

	public GameHost(string[] args)
	{
		// Arguments come in option/value pairs, so i steps by two. An option with no value throws
		// before anything reads past the end. int.Parse and float.Parse throw FormatException and
		// Enum.Parse throws ArgumentException, and Main reports both with the usage text.
		for (int i = 0; i < args.Length; i += 2)
		{
			if (i + 1 >= args.Length) throw new ArgumentException("missing value after " + args[i]);
			string v = args[i + 1];
			switch (args[i])
			{
				case "--prefs": prefs = v; break;
				case "--cdn": cdn = v; break;
				case "--server-port": ServerPort = int.Parse(v); break;
				case "--lang": lang = Enum.Parse<SystemLanguage>(v, true); break;
				case "--fb-user": fbUser = v; break;
				case "--fb-name": fbName = v; break;
				// The key is the text before the first '=' and the value is the text after it, so
				// "a=b=c" stores a → "b=c". Without '=', IndexOf returns -1, so key and value are
				// both the whole text. A repeated key overwrites the earlier one.
				case "--branch": branch[v.Split('=')[0]] = v.Substring(v.IndexOf('=') + 1); break;
				case "--rate": rate = v; break;
				// Invariant culture makes "0.5" mean a half on any system locale.
				case "--speed": speed = float.Parse(v, CultureInfo.InvariantCulture); break;
				case "--gcm-project": GcmProject = v; break;
				default: throw new ArgumentException("unknown argument " + args[i]);
			}
		}
	}

	public void Start()
	{
		// Engine and static state are reset first. That way a second Start in the same process
		// begins from the values Statics recorded on its first call.
		EngineLoop.Reset();
		Statics.Reset();
		EngineSettings.PlayerPrefsFolder = prefs;
		EngineSettings.HostMap["cdn.example"] = EngineSettings.HostMap["graph.facebook.com"] = cdn ?? "http://127.0.0.1:" + ServerPort;
		EngineSettings.SystemLanguage = lang;
		Facebook.Unity.FB.StandInUserId = fbUser;
		Facebook.Unity.FB.StandInUserName = fbName;
		// A fresh dictionary is handed over, so the game never holds this host's own copy of the
		// parameters.
		Branch.StandInLinkParameters = new Dictionary<string, object>(branch);
		Helpshift.HelpshiftSdk.StandInRateResult = rate;
		var scenes = new SceneBuilder(this);
		// Only level 1 is built on request. The splash is built directly on the next line, and
		// both use the same SceneBuilder.
		EngineLoop.SceneLoader = level => { if (level == 1) scenes.BuildGame(); };
		scenes.BuildSplash();
		// Taken after the build, so the first frame's step does not include setup time.
		lastFrame = clock.Elapsed.TotalSeconds;
	}

	// One frame about 1/30 s after the previous one; game time advances by the real time passed (at most 1/3 s) times the speed.
	public void Frame()
	{
		double due = lastFrame + 1.0 / 30, now = clock.Elapsed.TotalSeconds;
		// The loop only sleeps when it is early. A late frame runs at once and does not catch up
		// on missed frames.
		if (now < due) Thread.Sleep(TimeSpan.FromSeconds(due - now));
		// The time is read again after sleeping, because the sleep can last longer than asked.
		now = clock.Elapsed.TotalSeconds;
		// If the last frame was at 10.000 s and now is 10.010 s, the loop sleeps about 0.023 s and
		// dt is about 1/30 × speed. After a 2 s stall, dt is capped at 1/3 × speed, so game time
		// never jumps by more than that.
		float dt = (float)Math.Min(now - lastFrame, 1.0 / 3) * speed;
		lastFrame = now;
		elapsed += dt;
		EngineLoop.Frame(dt);
	}

	public void RunFor(float seconds)
	{
		// a backgrounded app runs no frames: the time only passes
		if (paused) { Thread.Sleep(TimeSpan.FromSeconds(seconds / speed)); return; }
		// At least one frame runs, even for 0 or negative seconds. The loop stops on the first
		// frame that reaches the end, so it can overshoot by up to one step. While paused, neither
		// elapsed nor lastFrame moves, so the first frame after resume is capped at 1/3 s. For
		// example, "wait 10" at speed 2 sleeps 5 real seconds.
		float end = elapsed + seconds;
		do Frame(); while (elapsed < end);
	}

	public bool RunUntil(Func<bool> condition, float timeoutSeconds)
	{
		// The condition is checked before each frame, so one that is already true returns without
		// running a frame. An exception from the condition counts as false, so the check can reach
		// for objects that are not built yet. It returns false once game time passes the timeout.
		float end = elapsed + timeoutSeconds;
		for (;;)
		{
			try { if (condition()) return true; } catch (Exception) { }
			if (elapsed >= end) return false;
			Frame();
		}
	}

	public string Run(string command)
	{
		// Only the first word is split off and the rest keeps its inner spaces: "type Foo.bar
		// hello world" gives rest "Foo.bar hello world". Blank input returns an empty answer and
		// runs no frames.
		var parts = command.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0) return "";
		string rest = parts.Length > 1 ? parts[1].Trim() : "", output = "";
		try
		{
			switch (parts[0])
			{
				case "screen": output = Screen(); break;
				case "click": output = Click(rest); break;
				case "type": output = Type(rest); break;
				case "key": Input.PressKey(Enum.Parse<KeyCode>(rest, true)); break;
				// wait returns before the settle frames at the end, because RunFor has already run
				// its own frames.
				case "wait": RunFor(float.Parse(rest, CultureInfo.InvariantCulture)); return "";
				// pause sets paused after sending the message and skips the settle frames.
				case "pause": EngineLoop.SendApplicationPause(true); paused = true; return "";
				// paused is cleared before the resume message, so the five settle frames below run
				// normally.
				case "resume": paused = false; EngineLoop.SendApplicationPause(false); break;
				case "push":
					// Each space-separated key=value word becomes one entry, and a word without
					// '=' maps its whole text to itself. A repeated key makes ToDictionary throw
					// ArgumentException, which comes back as an error line.
					UTNotifications.Manager.StandInTap(rest.Split(' ', StringSplitOptions.RemoveEmptyEntries)
						.ToDictionary(kv => kv.Split('=')[0], kv => kv.Substring(kv.IndexOf('=') + 1)));
					break;
				// Main's loop reads Quit and ends the session.
				case "quit": Quit = true; return "";
				default: return "error: unknown command " + parts[0] + " (screen, click, type, key, wait, pause, resume, push, quit)";
			}
		}
		catch (Exception e)
		{
			// a command that can't be carried out: its message; an exception in game code: as Unity logs it
			output = "error: " + (e is ArgumentException || e is FormatException ? e.Message : (object)((e as TargetInvocationException)?.InnerException ?? e));
		}
		// Five frames run after every command that gets this far, errors included, so the UI has
		// reacted before the next command reads it.
		for (int i = 0; i < 5; i++) Frame();
		return output;
	}

	// The current screen and overlay, then every shown text and input under them and under the two bars ("path: text"), and disabled buttons.
	string Screen()
	{
		// The object named GameManager only exists once scene 1 has been built, so until then the
		// only answer is splash.
		var root = GameObject.Find("GameManager");
		if (root == null) return "screen: splash";
		Component screen = Current(root, "Screens"), overlay = Current(root, "Overlays");
		var sb = new StringBuilder();
		sb.AppendLine("screen: " + (screen == null ? "none" : screen.GetType().Name));
		sb.AppendLine("overlay: " + (overlay == null ? "none" : overlay.GetType().Name));
		// The two bars are searched anywhere below the root. A part that is missing gives null and
		// is skipped.
		foreach (var part in new[] { screen, overlay, root.GetComponentInChildren<ProfileBarController>(), root.GetComponentInChildren<NotificationBarController>() })
		{
			if (part == null) continue;
			sb.AppendLine("[" + part.GetType().Name + "]");
			foreach (var c in part.GetComponentsInChildren<Component>())
			{
				// An InputField reports its text even when empty. A Text is reported only when
				// enabled and non-empty. A Button is reported only when not interactable. Newlines
				// are escaped below, so each entry stays on one line.
				string text = c is InputField input ? input.text : c is Text t && t.enabled && t.text != "" ? t.text : c is Button b && !b.interactable ? "(disabled)" : null;
				if (text != null) sb.AppendLine("  " + PathOf(c.transform, part.transform) + ": " + text.Replace("\n", "\\n"));
			}
		}
		return sb.ToString().TrimEnd();
	}

	/// <summary>
	/// Returns the first active child of Screens or Overlays that carries a ViewController, in
	/// child order. It returns null when none is active.
	/// </summary>
	static Component Current(GameObject root, string views) =>
		root.transform.Find(views).Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<ViewController>()).FirstOrDefault(c => c != null);

	/// <summary>
	/// Gives the path relative to top: a Text at top/Panel/Title gives "Panel/Title", and top
	/// itself gives ".". t must lie under top.
	/// </summary>
	static string PathOf(Transform t, Transform top) => t == top ? "." : t.parent == top ? t.name : PathOf(t.parent, top) + "/" + t.name;

	// click <Component>[#n].<Method> [arg]: the method a button wired to that component calls.
	string Click(string rest)
	{
		// The spec comes before the first space and the argument after it, so
		// "DuelItem#2.OnClickPlay" calls that method on the second active DuelItem.
		var words = rest.Split(' ', 2);
		var target = Target(words[0], out string member);
		string arg = words.Length > 1 ? words[1] : null;
		// Without an argument, a method qualifies when all its parameters are optional, and the
		// one with the fewest parameters wins. So Foo() beats Foo(int x = 0), and a chosen
		// optional parameter gets its default. With an argument, the method needs exactly one
		// parameter.
		var method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
			.Where(m => m.Name == member && m.GetParameters().Length <= 1 && (arg == null ? m.GetParameters().All(p => p.IsOptional) : m.GetParameters().Length == 1))
			.OrderBy(m => m.GetParameters().Length).FirstOrDefault();
		if (method == null) return "error: " + target.GetType().Name + " has no public method " + member + (arg == null ? "()" : "(arg)");
		var ps = method.GetParameters();
		// Only the first parameter's value is built, because the filter above allows at most one
		// parameter.
		object[] values = ps.Length == 0 ? new object[0] : new[] { arg == null ? ps[0].DefaultValue : Convert(arg, ps[0].ParameterType) };
		// An exception inside the method comes back wrapped in TargetInvocationException, and
		// Run's handler unwraps it.
		method.Invoke(target, values);
		return "";
	}

	/// <summary>
	/// Strings pass through unchanged. Enum names match case-insensitively, so "escape" gives
	/// Escape. Other types convert with invariant culture. Text that cannot be converted throws,
	/// and Run reports the error.
	/// </summary>
	static object Convert(string s, Type type) =>
		type == typeof(string) ? s : type.IsEnum ? Enum.Parse(type, s, true) : System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);

	// type <Component>[#n].<field> <text>: types into that InputField; its change handlers run.
	string Type(string rest)
	{
		var words = rest.Split(' ', 2);
		var target = Target(words[0], out string member);
		// Public and non-public instance fields are both searched, so a private reference to an
		// InputField can be typed into.
		var field = target.GetType().GetField(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		if (!(field?.GetValue(target) is InputField input)) return "error: " + target.GetType().Name + "." + member + " is no InputField";
		string text = words.Length > 1 ? words[1] : "";
		// Assigning unchanged text raises no change event, so the handlers are invoked directly.
		// That way every "type" command runs them.
		if (input.text == text) input.onValueChanged.Invoke(text);
		else input.text = text; // raises onValueChanged
		return "";
	}

	// "Type#n.member": the n-th (from 1) component of that type active in the hierarchy, in tree order.
	static Component Target(string spec, out string member)
	{
		// The last dot separates the member name: "DuelItem#2.OnClickPlay" gives type DuelItem, n
		// 2 and member OnClickPlay. A missing "#n" means the first one, and a non-number after '#'
		// throws FormatException.
		int dot = spec.LastIndexOf('.');
		if (dot < 0) throw new ArgumentException("expected <Component>[#n].<member>, got " + spec);
		member = spec.Substring(dot + 1);
		var name = spec.Substring(0, dot).Split('#');
		int n = name.Length > 1 ? int.Parse(name[1]) : 1;
		// Matches the simple type name across all non-dynamic assemblies, and the first Component
		// type found wins.
		var type = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => a.GetTypes())
			.FirstOrDefault(t => t.Name == name[0] && typeof(Component).IsAssignableFrom(t)) ?? throw new ArgumentException("no component type " + name[0]);
		// Candidates are collected root by root in EngineLoop.RootObjects order.
		// GetComponentsInChildren without includeInactive skips inactive objects, so #n counts
		// only active components.
		var found = EngineLoop.RootObjects.SelectMany(r => r.GetComponentsInChildren<Component>()).Where(type.IsInstanceOfType).ToList();
		// n counts from 1. The error message reports how many active components were found.
		if (n < 1 || n > found.Count) throw new ArgumentException("no active " + name[0] + " #" + n + " (" + found.Count + " active)");
		return found[n - 1];
	}
}

// Static state of the game and SDK assemblies back to what it was before the first start, so games can run one after another.
static class Statics
{
	/// <summary>
	/// snapshot is null until the first Reset. After that it holds every static field paired with
	/// the value it had then, with collections copied.
	/// </summary>
	static List<(FieldInfo field, object value)> snapshot;

	public static void Reset()
	{
		// The first call only records values. Start makes that call before any scene is built.
		if (snapshot == null)
		{
			snapshot = new List<(FieldInfo, object)>();
			foreach (var f in Fields()) snapshot.Add((f, Copy(f.GetValue(null))));
			return;
		}
		foreach (var (f, value) in snapshot)
		{
			var current = f.GetValue(null);
			// An assignable field gets a fresh copy on each restore, so the game changing that
			// collection never changes the snapshot.
			if (!f.IsInitOnly) f.SetValue(null, Copy(value));
			else if (current is IDictionary cd)
			{
				// A readonly dictionary keeps its own object, so its entries are cleared and put
				// back in place. Readonly arrays and other readonly values are left as they are.
				cd.Clear();
				foreach (DictionaryEntry e in (IDictionary)value) cd.Add(e.Key, e.Value);
			}
			else if (IsCollection(current) && !(current is Array))
			{
				// readonly: emptied and refilled in place (Add, Enqueue or Push)
				current.GetType().GetMethod("Clear", Type.EmptyTypes).Invoke(current, null);
				// The first public one-parameter Add, Enqueue or Push method found is used to
				// refill the collection.
				var add = current.GetType().GetMethods().First(m => (m.Name == "Add" || m.Name == "Enqueue" || m.Name == "Push") && m.GetParameters().Length == 1);
				foreach (var e in (IEnumerable)value) add.Invoke(current, new[] { e });
			}
		}
	}

	static IEnumerable<FieldInfo> Fields()
	{
		var assemblies = new[] { typeof(GameManager).Assembly, typeof(Branch).Assembly };
		// Open generic types are skipped, and so are types whose names contain '<'.
		var types = assemblies.SelectMany(a => a.GetTypes()).Where(t => !t.ContainsGenericParameters && !t.Name.Contains('<')).ToList();
		// Constructed generic base classes from the two assemblies are added. GetTypes lists only
		// definitions, and each constructed type has its own static fields. Distinct keeps one
		// entry per construction.
		types.AddRange(types.SelectMany(Bases).Where(t => t.IsConstructedGenericType && assemblies.Contains(t.Assembly)).Distinct().ToList());
		foreach (var t in types)
		{
			// Static constructors run before any field is read, so the snapshot holds initialized
			// values.
			RuntimeHelpers.RunClassConstructor(t.TypeHandle);
			// DeclaredOnly keeps inherited statics from being listed twice. Const fields are
			// skipped because they cannot be set.
			foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral) yield return f;
		}
	}

	static IEnumerable<Type> Bases(Type t)
	{
		for (t = t.BaseType; t != null; t = t.BaseType) yield return t;
	}

	/// <summary>
	/// Counts as a collection if it implements non-generic ICollection, or is a generic type
	/// implementing ICollection&lt;T&gt; (for example HashSet&lt;T&gt;). A null value is no
	/// collection.
	/// </summary>
	static bool IsCollection(object v) => v is ICollection || (v?.GetType().IsGenericType == true && v.GetType().GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>)));

	// Collections are copied (a fresh one each restore); everything else is kept as it was.
	static object Copy(object v) =>
		v is Array a ? a.Clone() : IsCollection(v) ? CopyCollection(v) : v;

	static object CopyCollection(object v)
	{
		var type = v.GetType();
		// The comparer is read from types that expose one, such as Dictionary, so a copied
		// dictionary compares keys the same way.
		var comparer = type.GetProperty("Comparer")?.GetValue(v);
		try
		{
			// A non-dictionary is rebuilt through a constructor that takes the original, such as
			// List<T>(IEnumerable<T>). A type without one throws MissingMethodException, and the
			// original object is returned, still shared with the game.
			if (!(v is IDictionary d)) return Activator.CreateInstance(type, v);
			var copy = (IDictionary)(comparer != null ? Activator.CreateInstance(type, comparer) : Activator.CreateInstance(type));
			foreach (DictionaryEntry e in d) copy.Add(e.Key, e.Value);
			return copy;
		}
		catch (MissingMethodException) { return v; }
	}
}
