using UnityEngine;

/// <summary>
/// Base of screens and overlays; the ViewManager hands each its Accessor.
/// </summary>
public class ViewController : MonoBehaviour
{
	public Accessor Accessor { get; set; }

	/// <summary>
	/// Sends the sound trigger to the audio receiver on the GameManager object (an ancestor).
	/// </summary>
	public void PlaySound(string triggerName)
	{
		SendMessageUpwards("FireTrigger", triggerName);
	}
}
