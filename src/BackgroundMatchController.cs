using UnityEngine;

/// <summary>
/// The match background: glows positive or negative on a right or wrong answer and the match
/// result, and goes back to neutral on Reset. Each type is an animator trigger of the same name.
/// </summary>
public class BackgroundMatchController : MonoBehaviour
{
	public enum AnimationType { Positive, Negative, Reset }

	public Animator animator;

	public void Animate(AnimationType type)
	{
		animator.SetTrigger(type.ToString());
	}
}
