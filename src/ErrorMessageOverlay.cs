/*
 * Error popup that holds Title and Description text references and logs when it is shown or
 * hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class ErrorMessageOverlay : OverlayBaseController
{
    private void OnEnable()
    {
        CustomDebug.Log("Error message overlay enabled");
    }
    
    private void OnDisable()
    {
        CustomDebug.Log("Error message overlay disabled");
    }

    public Text Title;
    public Text Description;
}
