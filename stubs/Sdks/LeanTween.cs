// Stand-in for LeanTween (tweens): move, value and alphaCanvas run over time, linearly, in a hidden runner's Update.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// There are no easing, delay or completion setters here, unlike LeanTween's chainable LTDescr.
/// </summary>
public class LTDescr
{
	internal GameObject target;
	internal float time, passed;
	internal Action<float> apply;   // called with the progress 0..1
}

public class LeanTween : MonoBehaviour
{
	static LeanTween runner;
	readonly List<LTDescr> tweens = new List<LTDescr>();

	static LTDescr Add(GameObject target, float time, Action<float> apply)
	{
		if (runner == null)
		{
			var go = new GameObject("~LeanTween");
			DontDestroyOnLoad(go);
			runner = go.AddComponent<LeanTween>();
		}
		var d = new LTDescr { target = target, time = time, apply = apply };
		runner.tweens.Add(d);
		return d;
	}

	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
	{
		return Add(gameObject, time, p => callOnUpdate(from + (to - from) * p));
	}

	public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
	{
		float from = canvasGroup.alpha;
		return Add(canvasGroup.gameObject, time, p => canvasGroup.alpha = from + (to - from) * p);
	}

	// Moves the anchored position (x, y of to).
	public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
	{
		Vector2 from = rectTrans.anchoredPosition;
		return Add(rectTrans.gameObject, time, p => rectTrans.anchoredPosition = new Vector2(from.x + (to.x - from.x) * p, from.y + (to.y - from.y) * p));
	}

	public static bool isTweening(GameObject gameObject)
	{
		return runner != null && runner.tweens.Exists(t => t.target == gameObject);
	}

	void Update()
	{
		foreach (var t in tweens.ToArray())
		{
			if (t.target == null) { tweens.Remove(t); continue; }
			t.passed += Time.deltaTime;
			float p = t.time <= 0 ? 1 : Math.Min(1, t.passed / t.time);
			t.apply(p);
			if (p >= 1) tweens.Remove(t);
		}
	}
}
