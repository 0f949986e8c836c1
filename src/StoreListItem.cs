/*
 * Shows a currency pack's price and gem amount and starts its purchase. Apply must run before Buy,
 * which uses the stored pack's ItemId.
 */
using UnityEngine;
using System;
using Soomla;
using Soomla.Store;

public class StoreListItem : MonoBehaviour 
{
	[Localized("StoreListItem/NuGems")]
	private const string NUGEMS = "NuGems";

    private VirtualCurrencyPack virtualCurrencyPack;

    public LocalizedText textGems;
    public LocalizedText textButton;

    public void Apply(VirtualCurrencyPack vcp) 
    {
        virtualCurrencyPack = vcp;
        // The cast requires the pack to use PurchaseWithMarket. Any other purchase type throws
        // InvalidCastException.
        var item = ((PurchaseWithMarket)vcp.PurchaseType).MarketItem;
        // If the store gives no price string, the price is rounded to two decimals and shown with
        // " $". For example, 0.989 becomes "0.99 $".
        this.textButton.text = item.MarketPriceAndCurrency.Equals(string.Empty) ? Math.Round(item.Price, 2) + " $" : item.MarketPriceAndCurrency;
        this.textGems.text = vcp.CurrencyAmount + " " + Localizer.Instance.Get("StoreListItem/NuGems", NUGEMS);
    }

    public void Buy() 
    {
        PaymentWrapper.BuyHardCurrency(virtualCurrencyPack.ItemId);
    }
}
