/*
 * Maps hard-currency packs from PaymentWrapper onto the store list items by index each time the
 * store is enabled, and links to the pack screen.
 */
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;

public class StoreScreenController : ScreenBaseController {
    public GameObject redeemButton;
    public StoreListItem[] storeItemList;

    void Start()
    {
        redeemButton.SetActive(true);
    }

    void OnEnable()
    {
		PaymentWrapper.IterateHardCurrencyPacks(
			(VirtualCurrencyPack vcp, int index) => {
				// Packs beyond the array length are only logged, and null slots get a warning
				// instead of Apply. So the array length and the item setup decide which packs
				// appear.
				if (index < storeItemList.Length) {

					CustomDebug.Log("Applying currency pack to store item "+(index+1)+" / "+storeItemList.Length + " : " + vcp.toJSONObject().ToString());
					
					if (storeItemList[index] != null) {
						storeItemList[index].Apply(vcp);
					} else {
						CustomDebug.LogWarning("No store list item at index " + index);
					}
				} else {
					CustomDebug.Log("More entries in store then in view!");
				}
			}
		);
    }

    public void ClickMorePacks()
    {
        Accessor.ScreenViewManager.Show<PackScreenController>();
    }
}
