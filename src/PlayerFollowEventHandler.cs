/*
 * Callback that receives a Followship, a UnityEngine GameObject and an isFollow bool.
 */
using UnityEngine;

public delegate void PlayerFollowEventHandler(Followship followship, GameObject callerObject, bool isFollow);
