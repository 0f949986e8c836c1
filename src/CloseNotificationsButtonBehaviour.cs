/*
 * Hides the animator's game object by deactivating it on entering this state.
 */
using UnityEngine;

public class CloseNotificationsButtonBehaviour : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.gameObject.SetActive(false);
    }
}
