/*
 * Fills a container, once, with display copies of the locked packs the player can afford, and
 * hides the container when no pack qualifies. It reads its data through the parent
 * PurchasePackTutorialController. Enabling it also sends HideWallet upward and shows the profile
 * bar.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PurchaseFirstPackController : MonoBehaviour
{
	public GameObject packContainer; // the parent gameObject containing the packs (if any are found)

	public PackDisplayController packDisplay; // the pack view template

	private List<PackDisplayController> lockedPacks; // the available locked packs to end up being displayed in the container

	private bool packListBuilt;

	void OnEnable()
	{
		// Later enables return here, so coins earned or packs bought afterwards do not rebuild the
		// list.
		if (packListBuilt) {
			return;
		}

		PreparePacks();
		SendMessageUpwards("HideWallet");
		ProfileBarController.Show();
        packListBuilt = true;
    }

	void PreparePacks()
	{
		var data = gameObject.GetComponentInParent<PurchasePackTutorialController>().Accessor.Data;

		// Packs priced 0 are skipped. With 500 soft coins and locked packs priced 0, 300 and 800,
		// only the 300 pack is kept.
		var purchasableLockedPacks = data.packs.List.FilteredByLocked().Where(p => p.SoftCurrencyPrice <= data.player.Currency.Soft && p.SoftCurrencyPrice != 0).ToList();
		if(purchasableLockedPacks.Count > 0) {
			packContainer.SetActive(true);

			lockedPacks = new List<PackDisplayController>();
			foreach(Pack pack in purchasableLockedPacks) {

				GameObject packGameObject = ObjectPool.Instantiate(packDisplay.gameObject);
				packGameObject.transform.SetParent(packContainer.transform, false);
				PackDisplayController packDisplayController = packGameObject.GetComponent<PackDisplayController>();
				packDisplayController.Pack = pack;
				packDisplayController.isTutorialPack = true;
				lockedPacks.Add(packDisplayController);
			}

		}
		else {
			packContainer.SetActive(false);
		}
	}
}
