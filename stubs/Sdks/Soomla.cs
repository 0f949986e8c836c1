// Stand-in for the Soomla Store SDK (billing): catalogue from IStoreAssets, balances, store events; market purchases answer unpaid unless a test paid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace Soomla
{
	public class JSONObject
	{
		public Dictionary<string, object> fields = new Dictionary<string, object>();
		public override string ToString() { return JsonSerializer.Serialize(fields); }
	}
}

namespace Soomla.Store
{
	public interface IStoreAssets
	{
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualCurrencyPack[] GetCurrencyPacks();
	}

	public abstract class VirtualItem
	{
		public string Name;
		public string Description;
		public string ItemId;

		public JSONObject toJSONObject()
		{
			return new JSONObject { fields = { { "name", Name }, { "description", Description }, { "itemId", ItemId } } };
		}
	}

	public class VirtualCurrency : VirtualItem
	{
		public VirtualCurrency(string name, string description, string itemId) { Name = name; Description = description; ItemId = itemId; }
	}

	public abstract class PurchasableVirtualItem : VirtualItem
	{
		public PurchaseType PurchaseType;
	}

	public class VirtualCurrencyPack : PurchasableVirtualItem
	{
		public int CurrencyAmount;
		public string CurrencyItemId;

		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
		{
			Name = name; Description = description; ItemId = itemId; CurrencyAmount = currencyAmount; CurrencyItemId = currencyItemId; PurchaseType = purchaseType;
		}
	}

	public abstract class VirtualGood : PurchasableVirtualItem { }

	public class VirtualCategory { }

	public abstract class PurchaseType { }

	public class PurchaseWithMarket : PurchaseType
	{
		public MarketItem MarketItem;
		public PurchaseWithMarket(string productId, double price) { MarketItem = new MarketItem { ProductId = productId, Price = price }; }
	}

	public class MarketItem
	{
		public string ProductId;
		public double Price;
		// Filled by the market refresh that follows SoomlaStore.Initialize.
		public string MarketPriceAndCurrency = string.Empty;
		public string MarketCurrencyCode = string.Empty;
	}

	public class StoreEvents
	{
		public static Action OnSoomlaStoreInitialized;
		public static Action<VirtualCurrency, int, int> OnCurrencyBalanceChanged;
		public static Action<PurchasableVirtualItem> OnMarketPurchaseStarted;
		public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
		public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;
		public static Action<PurchasableVirtualItem> OnMarketRefund;
		public static Action OnMarketItemsRefreshStarted;
		public static Action<List<MarketItem>> OnMarketItemsRefreshFinished;
		public static Action OnRestoreTransactionsStarted;
		public static Action<bool> OnRestoreTransactionsFinished;
		public static Action<PurchasableVirtualItem> OnItemPurchaseStarted;
		public static Action<PurchasableVirtualItem, string> OnItemPurchased;
		public static Action OnBillingNotSupported;
		public static Action<int> OnUnexpectedStoreError;
	}

	public class SoomlaStore
	{
		static bool payNext;
		static int orders;

		public static bool Initialize(IStoreAssets storeAssets)
		{
			StoreInfo.SetStoreAssets(storeAssets);
			Debug.Log("[Soomla] store initialized, version " + storeAssets.GetVersion());
			StoreEvents.OnSoomlaStoreInitialized?.Invoke();
			// The market refresh runs inside Initialize and prices every pack in US dollars from
			// its catalogue price, where Soomla asks the store for localized prices and reports
			// them later.
			StoreEvents.OnMarketItemsRefreshStarted?.Invoke();
			var items = new List<MarketItem>();
			foreach (var pack in StoreInfo.CurrencyPacks)
			{
				var item = ((PurchaseWithMarket)pack.PurchaseType).MarketItem;
				item.MarketPriceAndCurrency = "$" + item.Price.ToString("0.00", CultureInfo.InvariantCulture);
				item.MarketCurrencyCode = "USD";
				items.Add(item);
			}
			StoreEvents.OnMarketItemsRefreshFinished?.Invoke(items);
			return true;
		}

		// Tests only: the next market purchase is paid instead of cancelled.
		public static void StandInPayNextPurchase() { payNext = true; }

		internal static void BuyWithMarket(PurchasableVirtualItem pvi, string payload)
		{
			var market = ((PurchaseWithMarket)pvi.PurchaseType).MarketItem;
			StoreEvents.OnItemPurchaseStarted?.Invoke(pvi);
			StoreEvents.OnMarketPurchaseStarted?.Invoke(pvi);
			if (!payNext)
			{
				Debug.Log("[Soomla] market purchase of " + market.ProductId + " not paid: cancelled");
				StoreEvents.OnMarketPurchaseCancelled?.Invoke(pvi);
				return;
			}
			payNext = false;
			string orderId = "GPA.STAND-IN-" + (++orders).ToString("D4");
			string token = StandInDispatcher.Sha1(market.ProductId + "|" + orderId);
			string originalJson = JsonSerializer.Serialize(new Dictionary<string, string> { { "productId", market.ProductId }, { "orderId", orderId }, { "purchaseToken", token } });
			// The signature is a SHA-256 of the JSON, not the store's RSA signature, so it would
			// pass no real receipt check.
			var extra = new Dictionary<string, string>
			{
				{ "originalJson", originalJson },
				{ "signature", Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes("stand-in-billing:" + originalJson))) }
			};
			Debug.Log("[Soomla] market purchase of " + market.ProductId + " paid, order " + orderId);
			StoreEvents.OnMarketPurchase?.Invoke(pvi, payload, extra);
			var pack = (VirtualCurrencyPack)pvi;
			StoreInventory.GiveItem(pack.CurrencyItemId, pack.CurrencyAmount);
			StoreEvents.OnItemPurchased?.Invoke(pvi, payload);
		}
	}

	public class StoreInventory
	{
		/// <summary>
		/// Balances live only in memory for the process, unlike Soomla, which keeps them in its
		/// local storage across launches.
		/// </summary>
		static readonly Dictionary<string, int> balances = new Dictionary<string, int>();

		// The game buys only currency packs, all sold on the market.
		public static void BuyItem(string itemId) { SoomlaStore.BuyWithMarket((PurchasableVirtualItem)StoreInfo.GetItemByItemId(itemId), ""); }

		public static void GiveItem(string itemId, int amount) { Change(itemId, amount); }

		public static void TakeItem(string itemId, int amount) { Change(itemId, -amount); }

		public static int GetItemBalance(string itemId) => balances.GetValueOrDefault(itemId);

		// Only the currency's balance changes.
		static void Change(string itemId, int amount)
		{
			int balance = balances[itemId] = Math.Max(0, GetItemBalance(itemId) + amount);
			StoreEvents.OnCurrencyBalanceChanged?.Invoke((VirtualCurrency)StoreInfo.GetItemByItemId(itemId), balance, amount);
		}
	}

	public class StoreInfo
	{
		public static List<VirtualCurrencyPack> CurrencyPacks = new List<VirtualCurrencyPack>();
		static readonly Dictionary<string, VirtualItem> items = new Dictionary<string, VirtualItem>();

		internal static void SetStoreAssets(IStoreAssets assets)
		{
			CurrencyPacks = new List<VirtualCurrencyPack>(assets.GetCurrencyPacks());
			items.Clear();
			foreach (var c in assets.GetCurrencies()) items[c.ItemId] = c;
			foreach (var p in CurrencyPacks) items[p.ItemId] = p;
		}

		/// <summary>
		/// An unknown id throws KeyNotFoundException here, where Soomla throws its
		/// VirtualItemNotFoundException.
		/// </summary>
		public static VirtualItem GetItemByItemId(string itemId) => items[itemId];
	}
}
