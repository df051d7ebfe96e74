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
		public string ItemId;

		protected VirtualItem(string name, string itemId)
		{
			Name = name;
			ItemId = itemId;
		}
	}

	public abstract class PurchaseType
	{
	}

	/// <summary>Bought from the platform's market.</summary>
	public class PurchaseWithMarket : PurchaseType
	{
		public PurchaseWithMarket(string productId, double price)
		{
		}
	}

	public abstract class PurchasableVirtualItem : VirtualItem
	{
		protected PurchasableVirtualItem(string name, string itemId)
			: base(name, itemId)
		{
		}
	}

	public abstract class VirtualGood : PurchasableVirtualItem
	{
		protected VirtualGood(string name, string itemId)
			: base(name, itemId)
		{
		}
	}

	/// <summary>A good that can be bought any number of times.</summary>
	public class SingleUseVG : VirtualGood
	{
		public SingleUseVG(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, itemId)
		{
		}
	}

	public class VirtualCurrency
	{
	}

	public class VirtualCurrencyPack
	{
	}

	public class VirtualCategory
	{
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
