/*
 * Shows a list of pack items and lets subclasses sort or filter it by tab. OnShow stores the
 * source list and builds one display item per pack under containerList. ApplyFilter runs the
 * chosen filter over that source into filteredPacks, rebuilds the items from it, either at once or
 * partway into the container's animation, and slides filterMarker under the chosen tab. OnHide
 * destroys the items, while lastFilter and lastTabNumber keep the last choice so subclasses can
 * restore it.
 */
using System.Collections.Generic;
using UnityEngine;

public class PackBaseScreenController : ScreenBaseController {

    public GameObject containerList;

    public PackDisplayController packDisplayController;

	public float halfFadeLength = 0.25f;
    protected Filters lastFilter;
	/// <summary>
	/// -1 means no tab has been chosen yet; otherwise it holds the tab index last passed as
	/// markerX.
	/// </summary>
	protected float lastTabNumber = -1;
	
	public RectTransform filterMarker;

	public enum Filters
	{
		Default,
		AToZ,
		MostPlayed,
		Levels,
		Newest,
		Featured,
		Unlocked,
		Price
	}

	protected List<Pack> packList;
	protected List<Pack> filteredPacks;

    private List<PackDisplayController> packDisplayList = new List<PackDisplayController> ();

    protected void OnShow(List<Pack> packs) {
        packList = packs;
        FillItemList(packList, ref packDisplayList, containerList.transform);
    }

    protected void OnHide() {
        CleanUpPackList(ref packDisplayList);
    }

	private void Fill(List<Pack> list){
        FillItemList(list, ref packDisplayList, containerList.transform);
	}

	private void GetItemsByFilter(Filters filter)
	{
		// Recorded before the switch, so even Default becomes the remembered filter.
		lastFilter = filter;
		switch (filter)
		{
            case Filters.AToZ:
			    {
				    filteredPacks = packList.FilteredByName();
				    break;
			    }
            case Filters.MostPlayed:
			    {
				    filteredPacks = packList.FilteredByXP();
				    break;
			    }
            case Filters.Levels:
			    {
				    filteredPacks = packList.FilteredByLevelNumber();
				    break;
			    }
            case Filters.Newest:
			    {
				    filteredPacks = packList.FilteredByReleaseDate();
				    break;
			    }
            case Filters.Featured:
			    {
				    filteredPacks = Accessor.Data.packlists.FeaturedPacksFromList(packList);
				    break;
			    }
            case Filters.Unlocked:
			    {
				    filteredPacks = packList.FilteredByUnlocked();
				    break;
			    }
			case Filters.Price:
				{
					filteredPacks = packList.FilteredByPrice();
					break;
				}
			// Default leaves filteredPacks as it was, so the list from the previous filter is
			// shown again.
			default:
				break;
		}
	}

	protected void ApplyFilter(Filters filter, float markerX)
	{
        // This overload always skips the animation and refills at once.
        ApplyFilter(filter, markerX, true);
	}

    protected void ApplyFilter(Filters filter, float markerX, bool ignoreFade)
	{
		lastTabNumber = markerX;
		GetItemsByFilter(filter);

        if (ignoreFade)
        {
            Fill(filteredPacks);
        } 
        else
        {
            containerList.GetComponent<Animation>().Play();
			// The items are rebuilt halfFadeLength seconds after the animation starts, 0.25 s by
			// default, not when it ends.
			Wait.Run(halfFadeLength, () => {
				Fill(filteredPacks);
			});
		}
        // The marker's x is the tab index times its own width, e.g. tab 2 with a 120-wide marker
        // moves to x 240 over 0.15 seconds; y is kept.
        LeanTween.move(filterMarker, new Vector3(markerX * filterMarker.rect.width, filterMarker.anchoredPosition.y, 0), 0.15f);
	}

    // just deletes and create a new item list in case it is needed
    private void FillItemList(List<Pack> packList, ref List<PackDisplayController> ctrlList, Transform parent)
    {
        // if I already have an item list in this screen
        if (ctrlList.Count > 0)
            CleanUpPackList(ref ctrlList);
        
        parent.gameObject.SetActive(true);

        // creates a new item list
        ctrlList = new List<PackDisplayController>();
        // ctrlList is passed by ref, so the new list built here replaces the caller's field; items
        // follow the order of packList.
        for (int i = 0; i < packList.Count; i++)
        {
            GameObject newItem = ObjectPool.Instantiate(packDisplayController.gameObject);
            newItem.transform.SetParent(parent, false);
            PackDisplayController itemController = newItem.GetComponent<PackDisplayController>();
            itemController.Pack = packList[i];

            // Add item to controller list
            ctrlList.Add(itemController);
        }
    }

    // checks if item list has any items and destroy it all
    private void CleanUpPackList(ref List<PackDisplayController> list)
    {
        // A null or empty list is left alone; otherwise each item's object goes to
        // ObjectPool.Destroy and the list is emptied for refilling.
        if (list != null && list.Count > 0)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                ObjectPool.Destroy(list[i].gameObject);
            }
            list.Clear();   
        }
    }
}
