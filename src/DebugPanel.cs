using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug builds' overlay: the last state-machine transitions (invalid ones marked) and a button to
/// the developer screen selector.
/// </summary>
public class DebugPanel : MonoBehaviour
{
	public static Accessor Accessor;

	public Text stateLog;

	private const int MAX_LINES = 12;
	private static List<string> lines = new List<string>();
	private static DebugPanel instance;

	void OnEnable()
	{
		instance = this;
		Refresh();
	}

	public static void WriteState(string state, bool valid)
	{
		lines.Add(valid ? state : state + " (invalid)");
		if (lines.Count > MAX_LINES) lines.RemoveAt(0);
		if (instance != null) instance.Refresh();
	}

	public void OnClickDevSelector()
	{
		Accessor.ScreenViewManager.Show<DevSelectorController>();
	}

	private void Refresh()
	{
		stateLog.text = string.Join("\n", lines);
	}
}
