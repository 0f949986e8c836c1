/*
 * Destroys the animator's game object once the animator enters this state.
 */
using UnityEngine;

public class NotificationBehaviour : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Destroy(animator.gameObject);
    }
}
