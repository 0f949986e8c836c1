/*
 * Logs when the connecting overlay is shown or hidden and has no other behavior.
 */
using UnityEngine;

public class ConnectingOverlay : OverlayBaseController 
{
    private void OnEnable()
    {
        CustomDebug.Log("Connecting overlay enabled");
    }
    
    private void OnDisable()
    {
        CustomDebug.Log("Connecting overlay disabled");
    }
}
