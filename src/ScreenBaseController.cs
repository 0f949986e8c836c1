using UnityEngine;

public class ScreenBaseController : ViewController
{
	/// <summary>
	/// Time.time when the ViewManager last showed this screen.
	/// </summary>
	public float ScreenEnabledTime { get; internal set; }

	public virtual void OnBackgrounded() { }
	public virtual void OnForegrounded(int? backgroundedSecs) { }
}
