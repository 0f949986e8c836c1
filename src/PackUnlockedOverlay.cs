/*
 * Shows the unlocked-pack UI for the selected pack. The overload registers a one-shot close
 * handler first.
 */
using UnityEngine;
using UnityEngine.UI;

public class PackUnlockedOverlay : OverlayBaseController
{
	public PackOverlayUnlockedController unlockedUI;

    public void Show(OnCloseHandler onNextClose)
    {
        // The handler runs once when CloseSelf is next called.
        OnNextClose = onNextClose;
        Show();
    }
    
    public void Show()
    {
        unlockedUI.Apply(Accessor.Data.selectedPack);
        unlockedUI.gameObject.SetActive(true);
    }
}
