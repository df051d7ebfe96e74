// Stand-in for the Soomla Store billing plug-in: store metadata and a market that never completes a purchase.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
	/// <summary>The store's items, handed to SoomlaStore.Initialize.</summary>
	public interface IStoreAssets
	{
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
		VirtualCategory[] GetCategories();
	}

	public abstract class VirtualItem
	{
		public string Name;
		public string Description;
		public string ItemId;

		protected VirtualItem(string name, string description, string itemId)
		{
			Name = name;
			Description = description;
			ItemId = itemId;
		}
	}

	public abstract class PurchaseType
	{
	}

	/// <summary>A product of the platform's market.</summary>
	public class MarketItem
	{
		public string ProductId;
		public double Price;

		public MarketItem(string productId, double price)
		{
			ProductId = productId;
			Price = price;
		}
	}

	public class PurchaseWithMarket : PurchaseType
	{
		public MarketItem MarketItem;

		public PurchaseWithMarket(string productId, double price)
		{
			MarketItem = new MarketItem(productId, price);
		}
	}

	public abstract class PurchasableVirtualItem : VirtualItem
	{
		public PurchaseType PurchaseType;

		protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId)
		{
			PurchaseType = purchaseType;
		}
	}

	public abstract class VirtualGood : PurchasableVirtualItem
	{
		protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
		}
	}

	/// <summary>A good that can be bought any number of times.</summary>
	public class SingleUseVG : VirtualGood
	{
		public SingleUseVG(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
		}
	}

	public class VirtualCurrency : VirtualItem
	{
		public VirtualCurrency(string name, string description, string itemId)
			: base(name, description, itemId)
		{
		}
	}

	public class VirtualCurrencyPack : PurchasableVirtualItem
	{
		public int CurrencyAmount;
		public string CurrencyItemId;

		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
			CurrencyAmount = currencyAmount;
			CurrencyItemId = currencyItemId;
		}
	}

	public class VirtualCategory
	{
		public string Name;
		public List<string> GoodItemIds;

		public VirtualCategory(string name, List<string> goodItemIds)
		{
			Name = name;
			GoodItemIds = goodItemIds;
		}
	}

	public static class SoomlaStore
	{
		public static bool Initialized { get; private set; }

		/// <summary>Loads the assets into StoreInfo. A second call is refused, as in Soomla.</summary>
		public static bool Initialize(IStoreAssets storeAssets)
		{
			if (Initialized)
			{
				Debug.Log("SOOMLA/UNITY SoomlaStore is already initialized.");
				return false;
			}
			StoreInfo.SetStoreAssets(storeAssets);
			Initialized = true;
			return true;
		}

		public static void StartIabServiceInBg()
		{
			Debug.Log("SOOMLA/UNITY StartIabServiceInBg");
		}

		public static void StopIabServiceInBg()
		{
			Debug.Log("SOOMLA/UNITY StopIabServiceInBg");
		}
	}

	public static class StoreInfo
	{
		public static List<VirtualGood> Goods = new List<VirtualGood>();

		internal static void SetStoreAssets(IStoreAssets storeAssets)
		{
			Goods = new List<VirtualGood>(storeAssets.GetGoods());
		}
	}

	public static class StoreInventory
	{
		/// <summary>There is no market here: the purchase never completes and no event is raised.</summary>
		public static void BuyItem(string itemId)
		{
			BuyItem(itemId, string.Empty);
		}

		public static void BuyItem(string itemId, string payload)
		{
			Debug.Log("SOOMLA/UNITY BuyItem " + itemId + ": the purchase was not completed (no market in this build).");
		}
	}

	/// <summary>
	/// The store's events, as public delegate fields like Soomla's. Nothing here raises them; a
	/// test raises one by invoking it, e.g. StoreEvents.OnMarketPurchase(item, token, payload).
	/// </summary>
	public static class StoreEvents
	{
		public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate { };
	}
}
