/*
 * Base for overlays. CloseSelf hides the current overlay through the overlay manager and then runs
 * a one-shot close handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class OverlayBaseController : ViewController
{

    public delegate void OnCloseHandler();
    public OnCloseHandler OnNextClose = null;

    public void CloseSelf()
    {
        Accessor.OverlayViewManager.HideCurrent();
        if (OnNextClose != null)
        {
            OnNextClose();
            // Cleared after the call so each registered handler fires once.
            OnNextClose = null;
        }
    }
}
