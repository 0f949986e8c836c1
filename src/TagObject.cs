/*
 * Tag filter buttons for the pack chooser. ApplyTag stores tag as the static filter and enables
 * filtering, while ViewAllPacks disables it. Both rerun the chooser's OnEnable so it rebuilds,
 * then close the enclosing overlay with a CloseSelf message.
 */
using UnityEngine;
using UnityEngine.UI;

public class TagObject : MonoBehaviour
{
    public string tag;

    public void ApplyTag()
    {
        PackChooseScreenController.currentFilter = tag;
        UpdatePacksFilter(true);
    }

    public void ViewAllPacks()
    {
        // Only the flag is cleared, and currentFilter keeps its last tag.
        UpdatePacksFilter(false);
    }

    private void UpdatePacksFilter(bool filterEnabled)
    {
        PackChooseScreenController.filteredList = filterEnabled;
        PackChooseScreenController.instance.OnEnable();
        gameObject.SendMessageUpwards("CloseSelf");
    }
}
