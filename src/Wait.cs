using System;
using UnityEngine;

public static class Wait
{
	/// <summary>
	/// Runs the action on the main thread once the given seconds have passed; callable from any
	/// thread.
	/// </summary>
	public static void Run(float seconds, Action action)
	{
		float due = Time.time + seconds;
		MainThreadRunner.Ensure();
		MainThreadRunner.Post(() => MainThreadRunner.When(() => Time.time >= due, action));
	}
}
