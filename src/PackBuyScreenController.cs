/*
 * Buy screen that puts four tabs (A to Z, price, newest and unlocked) on top of the base pack
 * list, restores the last tab when shown and clears the items when hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class PackBuyScreenController : PackBaseScreenController {

	/// <summary>
	/// Each value's ordinal is its tab position for the marker: AToZ 0, Price 1, Newest 2, Unlocked
	/// 3.
	/// </summary>
	private enum FilterPosition
	{
		AToZ,
		Price,
		Newest,
		Unlocked
	}

    void OnEnable() {
        // Until a filter has been chosen there is nothing to restore; InitWithSpecificPackList
        // fills the list then.
        if (lastFilter != Filters.Default) {
            RestoreLastTab();
		}
	}

    void OnDisable() {
        OnHide();
    }

	public void RestoreLastTab(){
        // The first time, this falls back to Newest at position 2.
        ApplyFilter(lastFilter == Filters.Default ? Filters.Newest : lastFilter, lastTabNumber == -1 ? (int)FilterPosition.Newest : lastTabNumber, true);
	}

    public void InitWithSpecificPackList(List<Pack> list) {
        OnShow(list);
        RestoreLastTab();
    }

    public void ClickFilterAtoZ() {
        ClickFilterAtoZ(false);
    }
    public void ClickFilterAtoZ(bool ignoreFade) {
        ApplyFilter(Filters.AToZ, (int)FilterPosition.AToZ, ignoreFade);
    }

    public void ClickFilterFeatured() {
        ClickFilterFeatured(false);
    }
    public void ClickFilterFeatured(bool ignoreFade) {
    }

    public void ClickFilterPrice() {
        ClickFilterPrice(false);
    }
    public void ClickFilterPrice(bool ignoreFade) {
        ApplyFilter(Filters.Price, (int)FilterPosition.Price, ignoreFade);
    }

    public void ClickFilterNewest() {
        ClickFilterNewest(false);
    }
    public void ClickFilterNewest(bool ignoreFade) {
		ApplyFilter(Filters.Newest, (int)FilterPosition.Newest, ignoreFade);
    }

    public void ClickFilterUnlocked() {
        ClickFilterUnlocked(false);
    }
    public void ClickFilterUnlocked(bool ignoreFade) {
		ApplyFilter(Filters.Unlocked, (int)FilterPosition.Unlocked, ignoreFade);
    }
}
