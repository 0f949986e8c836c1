/*
 * Sets up a Soomla store catalog with one virtual currency and six market-bought packs of it, plus
 * a static wrapper around the store. Init registers the wrapper's handlers on StoreEvents and then
 * starts SoomlaStore with that catalog. Spending, granting and reading the currency go through
 * StoreInventory under the same currency item id. Purchase start, success, cancellation and store
 * errors become Messenger messages named after PaymentMessageType values. The static
 * SelectedCurrencyType is shared state that decides which balance IsAffordable checks by default
 * and whether Buy withdraws anything.
 */
using UnityEngine;
using Soomla.Store;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Helpshift;
using Newtonsoft.Json;


/// <summary>
/// Catalog handed to SoomlaStore.Initialize; every pack credits ITEM_ID_CURRENCY, and each pack
/// uses its market product id as its item id too.
/// </summary>
public class LanriLixStoreAssets : IStoreAssets {
	
	public const string ITEM_ID_CURRENCY = "currency";
	
	/// <summary>
	/// These ids serve both as pack item ids and as PurchaseWithMarket product ids, which is why
	/// onMarketPurchase can find the pack again from pvi.ItemId.
	/// </summary>
	public const string PRODUCT_ID_190_PACK = "tv.lanrilix.lanrilix2.hcp07";
	public const string PRODUCT_ID_600_PACK = "tv.lanrilix.lanrilix2.hcp08";
	public const string PRODUCT_ID_1100_PACK = "tv.lanrilix.lanrilix2.hcp09";
	public const string PRODUCT_ID_2300_PACK = "tv.lanrilix.lanrilix2.hcp10";
	public const string PRODUCT_ID_4700_PACK = "tv.lanrilix.lanrilix2.hcp11";
	public const string PRODUCT_ID_7300_PACK = "tv.lanrilix.lanrilix2.hcp12";
	
	/** Virtual Currencies **/
	
    public static VirtualCurrency HARD_CURRENCY = new VirtualCurrency(
	    "Currency",                               // currency item name
	    string.Empty,                            	// currency item description
	    ITEM_ID_CURRENCY			            // currency item id
    );
    
	/// <summary>
	/// The last argument gives the pack's market price as a double; the purchase message later
	/// reports the market item's Price rounded to two places.
	/// </summary>
	public static VirtualCurrencyPack PACK_190 = new VirtualCurrencyPack(
	    "190 Pack",                        // name
	    string.Empty,                   // description
	    PRODUCT_ID_190_PACK,                      // item id
	    190,                                     // number of currency units
	    ITEM_ID_CURRENCY,                        // the currency associated with this pack
	    new PurchaseWithMarket(PRODUCT_ID_190_PACK, 0.99));
    
	public static VirtualCurrencyPack PACK_600 = new VirtualCurrencyPack(
	    "600 Pack",                        // name
	    string.Empty,                   // description
	    PRODUCT_ID_600_PACK,                      // item id
	    600,                                     // number of currency units
	    ITEM_ID_CURRENCY,                        // the currency associated with this pack
	    new PurchaseWithMarket(PRODUCT_ID_600_PACK, 2.99));

	public static VirtualCurrencyPack PACK_1100 = new VirtualCurrencyPack(
	    "1100 Pack",                        // name
	    string.Empty,                   // description
	    PRODUCT_ID_1100_PACK,                      // item id
	    1100,                                     // number of currency units
	    ITEM_ID_CURRENCY,                        // the currency associated with this pack
	    new PurchaseWithMarket(PRODUCT_ID_1100_PACK, 4.99));
    
	public static VirtualCurrencyPack PACK_2300 = new VirtualCurrencyPack(
	    "2300 Pack",                        // name
	    string.Empty,                   // description
	    PRODUCT_ID_2300_PACK,                      // item id
	    2300,                                     // number of currency units
	    ITEM_ID_CURRENCY,                        // the currency associated with this pack
	    new PurchaseWithMarket(PRODUCT_ID_2300_PACK, 9.99));
    
	public static VirtualCurrencyPack PACK_4700 = new VirtualCurrencyPack(
	    "4700 Pack",                        // name
	    string.Empty,                   // description
	    PRODUCT_ID_4700_PACK,                      // item id
	    4700,                                     // number of currency units
	    ITEM_ID_CURRENCY,                        // the currency associated with this pack
	    new PurchaseWithMarket(PRODUCT_ID_4700_PACK, 19.99));
	
	public static VirtualCurrencyPack PACK_7300 = new VirtualCurrencyPack(
	    "7300 Pack",                        // name
	    string.Empty,                   // description
	    PRODUCT_ID_7300_PACK,                      // item id
	    7300,                                     // number of currency units
	    ITEM_ID_CURRENCY,                        // the currency associated with this pack
	    new PurchaseWithMarket(PRODUCT_ID_7300_PACK, 29.99));
	
	/// <summary>
	/// Constant catalog version number reported to the store.
	/// </summary>
	public int GetVersion() {
		return 0;
	}
		
    /**
	 * @see IStoreAsset#GetCurrencies
	 */
	public VirtualCurrency[] GetCurrencies() {
		return new VirtualCurrency[]{HARD_CURRENCY};
	}

	/**
	 * @see IStoreAsset#GetCurrencyPacks
	 */
    public VirtualCurrencyPack[] GetCurrencyPacks() {
        // Listed smallest to largest, but IterateHardCurrencyPacks sorts by currency amount
        // itself, so its output does not depend on this order.
        return new VirtualCurrencyPack[] { PACK_190, PACK_600, PACK_1100, PACK_2300, PACK_4700, PACK_7300 };
    }
	
	/**
	 * @see IStoreAsset#GetGoods
	 */
	public VirtualGood[] GetGoods() {
        // The catalog has no goods, so every purchasable item here is a currency pack.
        return new VirtualGood[] { };
	}
	
	/**
	 * @see IStoreAsset#GetCategories
	 */
    public VirtualCategory[] GetCategories() {
        return new VirtualCategory[] { };
	}
}

public class PaymentWrapper
{
    private const string ANDROID_TOKEN_KEY = "purchaseToken";
    private const string IOS_TOKEN_KEY = "token";

    /// <summary>
    /// NONE used as an argument means "use SelectedCurrencyType instead"; used as the selection, it
    /// matches no case.
    /// </summary>
    public enum CurrencyType { NONE, SOFT, HARD }
    /// <summary>
    /// Starts as NONE, the enum's default, so until something sets it the default path of
    /// IsAffordable returns false and Buy withdraws nothing.
    /// </summary>
    public static CurrencyType SelectedCurrencyType { get; set; }

    /// <summary>
    /// An explicit HARD or SOFT compares only that balance with the pack's matching price; NONE
    /// falls through to whichever type is selected. Example: Hard 100, HardCurrencyPrice 150,
    /// SelectedCurrencyType HARD gives false.
    /// </summary>
    public static bool IsAffordable(Player player, Pack pack, CurrencyType currencyType = CurrencyType.NONE)
    {
        switch (currencyType)
        {
            case CurrencyType.HARD:
                return player.Currency.Hard >= pack.HardCurrencyPrice;
            case CurrencyType.SOFT:
                return player.Currency.Soft >= pack.SoftCurrencyPrice;
            default:
                return (SelectedCurrencyType == CurrencyType.HARD && player.Currency.Hard >= pack.HardCurrencyPrice) ||
                        (SelectedCurrencyType == CurrencyType.SOFT && player.Currency.Soft >= pack.SoftCurrencyPrice);
        }
    }

    public static void Buy(Pack pack)
    {
        // Only the hard balance is charged here; with SOFT selected this method changes no
        // balance.
        if(SelectedCurrencyType == CurrencyType.HARD)
        {
            WithdrawHardCurrency(pack.HardCurrencyPrice);
        }
    }

    /// <summary>
    /// Both the check and Buy go by SelectedCurrencyType, so the balance tested is the one charged;
    /// returns false without touching any balance when unaffordable.
    /// </summary>
    public static bool BuyIfAffordable(Player player, Pack pack) {
        if (IsAffordable(player, pack))
        {
            Buy(pack);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Listeners subscribe by the ToString name of these members, e.g. "HardCurrencyPurchase".
    /// </summary>
    public enum PaymentMessageType
    {
        HardCurrencyPurchase,
        HardCurrencyWait
    }

    /// <summary>
    /// Payload of purchase messages; failure and wait messages fill at most success, leaving
    /// strings null, numbers zero and pvi null.
    /// </summary>
    public struct HardCurrencyPurchaseMessage
    {
        public bool success;
        public int currencyAmount;
        public double price;
        public string token;
        public PurchasableVirtualItem pvi;
        public string receipt;
        public string receiptBase64;
        public string signature;
        public string currencyPrice;
    }

    /// <summary>
    /// Handlers are attached before SoomlaStore.Initialize runs; calling Init twice adds each
    /// handler again, so every event would then be handled twice.
    /// </summary>
    public static void Init()
    {
        StoreEvents.OnSoomlaStoreInitialized += onSoomlaStoreInitialized;

        StoreEvents.OnCurrencyBalanceChanged += onCurrencyBalanceChanged;
        StoreEvents.OnMarketPurchaseStarted += onMarketPurchaseStarted;
        StoreEvents.OnMarketPurchase += onMarketPurchase;
        StoreEvents.OnMarketPurchaseCancelled += onMarketPurchaseCancelled;
        StoreEvents.OnMarketRefund += onMarketRefund;
        StoreEvents.OnMarketItemsRefreshStarted += onMarketItemsRefreshStarted;
        StoreEvents.OnMarketItemsRefreshFinished += onMarketItemsRefreshFinished;
        StoreEvents.OnRestoreTransactionsStarted += onRestoreTransactionsStarted;
        StoreEvents.OnRestoreTransactionsFinished += onRestoreTransactionsFinished;
        StoreEvents.OnItemPurchaseStarted += onItemPurchaseStarted;
        StoreEvents.OnItemPurchased += onItemPurchased;

        StoreEvents.OnBillingNotSupported += onBillingNotSupported;
        StoreEvents.OnUnexpectedStoreError += onUnexpectedStoreError;

        SoomlaStore.Initialize(new LanriLixStoreAssets());
    }

	public static void Destroy()
	{
		CustomDebug.Log("Implement Me");
	}

    public static void BuyHardCurrency(string currencyItemId)
    {
        StoreInventory.BuyItem(currencyItemId);
    }

    public static void GiveAwayHardCurrency(int amount)
    {
        StoreInventory.GiveItem(LanriLixStoreAssets.ITEM_ID_CURRENCY, amount);
    }

    public static void WithdrawHardCurrency(int amount)
    {
        StoreInventory.TakeItem(LanriLixStoreAssets.ITEM_ID_CURRENCY, amount);
    }

    /// <summary>
    /// Read from StoreInventory on each access, not cached.
    /// </summary>
    public static int BalanceOfHardCurrency { get { return StoreInventory.GetItemBalance(LanriLixStoreAssets.ITEM_ID_CURRENCY); } }

    public delegate void HardCurrencyPackIterator(VirtualCurrencyPack vcp, int index);

    /// <summary>
    /// Calls the iterator once per pack in ascending CurrencyAmount order with a zero-based index;
    /// with this catalog the 190 pack gets 0 and the 7300 pack gets 5.
    /// </summary>
    public static void IterateHardCurrencyPacks(HardCurrencyPackIterator cpi)
    {
        int i = 0;
        foreach (VirtualCurrencyPack vcp in StoreInfo.CurrencyPacks.OrderBy(cp => cp.CurrencyAmount))
        {
            cpi(vcp, i);
            i++;
        }
    }

    /*
     * Event Handlers
     */

    public static void onSoomlaStoreInitialized()
    {

    }

    public static void onCurrencyBalanceChanged(VirtualCurrency virtualCurrency, int balance, int amountAdded)
    {
    }

    public static void onMarketPurchaseStarted(PurchasableVirtualItem pvi)
    {
        // Sent with an empty payload; it only signals that a market purchase has begun.
        Messenger.TriggerMessage(PaymentMessageType.HardCurrencyWait.ToString(), new HardCurrencyPurchaseMessage());
    }

    public static void onMarketPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
    {
        CustomDebug.LogInfo("Item purchased: " + pvi.toJSONObject().ToString());
        // Only the keys of extra are logged, not their values; a null extra is written as null.
        CustomDebug.LogInfo("Purchase info: " + JsonConvert.SerializeObject(extra == null ? null : extra.Keys));

        // The iOS key is checked first, then the Android key; a null or empty extra, or one with
        // neither key, yields "UNKNOWN".
        String token = extra == null || extra.Count == 0 ? "UNKNOWN" : (
            extra.ContainsKey(IOS_TOKEN_KEY) ? extra[IOS_TOKEN_KEY] : (
                extra.ContainsKey(ANDROID_TOKEN_KEY) ? extra[ANDROID_TOKEN_KEY] : "UNKNOWN")
            );

        // Relies on the purchased item being a VirtualCurrencyPack bought with PurchaseWithMarket,
        // as every pack in this catalog is. Price is rounded to two decimals, e.g. 4.989 becomes
        // 4.99. Receipt fields missing from extra become empty strings.
        var message = new HardCurrencyPurchaseMessage
        {
            success = true,
            currencyAmount = (StoreInfo.GetItemByItemId(pvi.ItemId) as VirtualCurrencyPack).CurrencyAmount,
            price = Math.Round((pvi.PurchaseType as PurchaseWithMarket).MarketItem.Price, 2),
            token = token,
            pvi = pvi,
            receipt = extra != null && extra.ContainsKey("originalJson") ? extra["originalJson"] : string.Empty,
            signature = extra != null && extra.ContainsKey("signature") ? extra["signature"] : string.Empty,
            currencyPrice = FormattedPrice(pvi),
            receiptBase64 = extra != null && extra.ContainsKey("receiptBase64") ? extra["receiptBase64"] : string.Empty
        };

        // The purchase message goes out before the Helpshift breadcrumb is recorded.
        Messenger.TriggerMessage(PaymentMessageType.HardCurrencyPurchase.ToString(), message);

        HelpDeskWrapper.Track("PURCHASE: " + pvi.ItemId);
    }

    public static void onMarketPurchaseCancelled(PurchasableVirtualItem pvi)
    {
        // A cancel uses the same message name as a success, so listeners tell them apart by
        // success alone.
        var message = new HardCurrencyPurchaseMessage
        {
            success = false
        };

        Messenger.TriggerMessage(PaymentMessageType.HardCurrencyPurchase.ToString(), message);
    }

    public static void onMarketRefund(PurchasableVirtualItem pvi)
    {

    }

    public static void onMarketItemsRefreshStarted()
    {

    }

    public static void onMarketItemsRefreshFinished(List<MarketItem> items)
    {

    }

    public static void onRestoreTransactionsStarted()
    {

    }

    public static void onRestoreTransactionsFinished(bool success)
    {

    }

    public static void onItemPurchaseStarted(PurchasableVirtualItem pvi)
    {

    }

    public static void onItemPurchased(PurchasableVirtualItem pvi, string payload)
    {
    }

    public static void onBillingNotSupported()
    {

    }

    public static void onUnexpectedStoreError(int errorCode)
    {
        // A store error is reported to listeners as a failed purchase, then its code is logged
        // through HelpDeskWrapper.
        var message = new HardCurrencyPurchaseMessage
        {
            success = false
        };

        Messenger.TriggerMessage(PaymentMessageType.HardCurrencyPurchase.ToString(), message);


        HelpDeskWrapper.Log("ERROR", errorCode.ToString());
    }

    /*
     * LOCALIZED PRICING
     */
    public static string CurrencyCode(PurchasableVirtualItem pvi)
    {
        // Like the other pricing helpers, expects an item bought with PurchaseWithMarket.
        return (pvi.PurchaseType as PurchaseWithMarket).MarketItem.MarketCurrencyCode;
    }

    public static string FormattedPrice(PurchasableVirtualItem pvi)
    {
        // Localized price string with currency from the market item; onMarketPurchase fills
        // currencyPrice from this.
        return (pvi.PurchaseType as PurchaseWithMarket).MarketItem.MarketPriceAndCurrency;
    }

    public static double Price(PurchasableVirtualItem pvi)
    {
        // Same two-decimal rounding that onMarketPurchase applies to the message's price.
        return Math.Round((pvi.PurchaseType as PurchaseWithMarket).MarketItem.Price, 2);
    }
}
