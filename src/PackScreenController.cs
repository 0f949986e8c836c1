/*
 * Fills two containers with pack tiles, featured and free, from the shared data lists the first
 * time the screen is enabled, and records each shown pack id as viewed. Because packsSpawned is
 * static, later enables of any instance only ask the existing tiles to refresh. The filter buttons
 * open the buy screen with all packs, or with only the packs tagged with the filter's name.
 */
using UnityEngine;
using System.Collections.Generic;

public class PackScreenController : ScreenBaseController
{
	public GameObject packPrototype;
	public RectTransform freePacksContainer;
	public RectTransform featuredPacksContainer;
	public PackDisplayController[] packDisplayList;

	public static PackFilterType lastPackFilter = PackFilterType.ALL;

	public static bool packsSpawned = false;


	private void OnEnable()
	{

		// Once the tiles are spawned they are reused: each child of both containers gets a Refresh
		// message instead of being rebuilt.
		if(packsSpawned){
			RefreshPacks();
			return;
		}
		
		HashSet<string> viewedPacksIds = PlayerPrefsWrapper.ViewedPacksIds;

		ClearPacks(featuredPacksContainer);
		ClearPacks(freePacksContainer);

		foreach(Pack pack in Accessor.Data.FeaturedPackList) {
			SpawnPack(featuredPacksContainer, pack, viewedPacksIds);
		}

		foreach(Pack pack in Accessor.Data.FreePackList) {
			SpawnPack(freePacksContainer, pack, viewedPacksIds);
		}

		packsSpawned = true;

		// The ids added in SpawnPack are saved only after both lists have been spawned.
		PlayerPrefsWrapper.WriteViewedPacksIds();
	}

	private void RefreshPacks()
	{
		foreach(RectTransform c in featuredPacksContainer)
		{
			c.gameObject.SendMessage("Refresh");
		}
		
		foreach(RectTransform c in freePacksContainer)
		{
			c.gameObject.SendMessage("Refresh");
		}
	}
	
	private void SpawnPack(RectTransform parent, Pack pack, HashSet<string> viewedPacks) {		
		GameObject packObj = GameObject.Instantiate(packPrototype) as GameObject;
		PackDisplayController packController = packObj.GetComponent<PackDisplayController>();
		packController.Pack = pack;
		packObj.transform.SetParent(parent, false);
		
		viewedPacks.Add(pack.Id);
	}

	private void ClearPacks(Transform container) {
		int count = container.childCount;
		if (count == 0)
			return;

		for(int i = count -1; i >= 0; --i) {
			GameObject.Destroy(container.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// lastPackFilter is stored even when the list turns out empty and nothing opens.
	/// </summary>
	private void OpenBuyPackScreenWithFilter(PackFilterType filter) {
		lastPackFilter = filter;
		
		List<Pack> packList;
		switch(filter) {
		case PackFilterType.ALL:
			packList = Accessor.Data.packs.List;
			break;
		default:
			// Other filters match a tag equal to the enum name, e.g. GENRE looks for the tag
			// "GENRE".
			packList = PackListFilterExtension.FilteredByTag(Accessor.Data.packs.List, filter.ToString());
			break;
		}
		
		// Do nothing if the list is empty
		if(packList.Count == 0)
			return;
		
		Accessor.ScreenViewManager.Show<PackBuyScreenController>();
		Accessor.ScreenViewManager.GetController<PackBuyScreenController>().InitWithSpecificPackList(packList);
	}
	
	public void ClickAll()
	{
		OpenBuyPackScreenWithFilter(PackFilterType.ALL);
	}

	public void ClickArtist()
	{
		OpenBuyPackScreenWithFilter(PackFilterType.ARTIST);
	}

	public void ClickBrand()
	{
		OpenBuyPackScreenWithFilter(PackFilterType.BRAND);
	}

	public void ClickGenre()
	{
		OpenBuyPackScreenWithFilter(PackFilterType.GENRE);
	}

}
