using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one controller of the T components under root at a time (SetActive on its GameObject,
/// so OnEnable/OnDisable fire). Screens: Show pushes the screen it replaces onto the history
/// (the preload screen excepted: a screen opened from loading goes back home);
/// Back returns to the last one; showing a screen already in the history cuts the history back to
/// before it; the main menu is home and clears it. Overlays use a second instance:
/// Show replaces the open overlay, HideCurrent closes it.
/// </summary>
public class ViewManager<T> where T : ViewController
{
	public delegate void ViewChangedHandler(ViewManager<T> viewManager);
	public event ViewChangedHandler viewChangedEvent;

	readonly T[] controllers;
	readonly List<T> history = new List<T>();

	public T CurrentController { get; private set; }

	public ViewManager(Accessor accessor, Transform root)
	{
		controllers = root.GetComponentsInChildren<T>(true);
		foreach (T controller in controllers) {
			controller.Accessor = accessor;
			controller.gameObject.SetActive(false);
		}
	}

	public U GetController<U>() where U : T
	{
		foreach (T controller in controllers) {
			if (controller is U) return (U)controller;
		}
		CustomDebug.LogError("ViewManager: no " + typeof(U).Name + " under " + typeof(T).Name + " root");
		return null;
	}

	public void Show<U>() where U : T { Show(GetController<U>()); }

	public void Hide<U>() where U : T
	{
		if (CurrentController is U) HideCurrent();
	}

	public void HideCurrent()
	{
		if (CurrentController == null) return;
		T hidden = CurrentController;
		CurrentController = null;
		hidden.gameObject.SetActive(false);
		Changed();
	}

	public void Back()
	{
		if (history.Count == 0) {
			// Nothing to go back to: home.
			if (!(CurrentController is MainMenuScreenController)) Show(System.Array.Find(controllers, c => c is MainMenuScreenController));
			return;
		}
		T previous = history[history.Count - 1];
		history.RemoveAt(history.Count - 1);
		Show(previous, false);
	}

	public void ResetQueue() { history.Clear(); }

	void Show(T target, bool addToHistory = true)
	{
		if (target == null) return;
		T previous = CurrentController;
		if (addToHistory && previous != null && previous != target && !(previous is PreloadScreenController)) history.Add(previous);
		int index = history.IndexOf(target);
		if (index >= 0) history.RemoveRange(index, history.Count - index);
		if (target is MainMenuScreenController) history.Clear();

		if (previous != null) previous.gameObject.SetActive(false);
		CurrentController = target;
		var screen = target as ScreenBaseController;
		if (screen != null) screen.ScreenEnabledTime = Time.time;
		target.gameObject.SetActive(true);
		// A Show from the new controller's OnEnable has already reported its own change.
		if (CurrentController == target) Changed();
	}

	void Changed()
	{
		if (viewChangedEvent != null) viewChangedEvent(this);
	}
}
