/*
 * Declares the catalogue for the Soomla store: four single-use map-slot goods, each bought through
 * the market, with no currencies, currency packs or categories.
 */
using UnityEngine;
using Soomla.Store;

public class ShopAsset : IStoreAssets {
	public const string THREE_MAP_PRODUCT_ID  	= "map_slot_3";
	public const string TEN_MAP_PRODUCT_ID 		= "map_slot_10";
	public const string FIFTY_MAP_PRODUCT_ID 	= "map_slot_50";
	public const string HUNDRED_MAP_PRODUCT_ID  = "map_slot_100";
	
	/// <summary>
	/// Arguments are name, description, item id and purchase type; each item id reuses its market
	/// product id, and the price sits in the market purchase.
	/// </summary>
	public static VirtualGood THREE_MAP_BAG = new SingleUseVG(
		"3 Map Slot", "3 Map Slot Purchase", THREE_MAP_PRODUCT_ID, new PurchaseWithMarket (THREE_MAP_PRODUCT_ID, 2.99)
	);
	
	public static VirtualGood TEN_MAP_BAG = new SingleUseVG(
		"10 Map Slot", "10 Map Slot Purchase", TEN_MAP_PRODUCT_ID,  new PurchaseWithMarket (TEN_MAP_PRODUCT_ID, 8.99)
	);
	
	public static VirtualGood FIFTY_MAP_BAG = new SingleUseVG(
		"50 Map Slot", "50 Map Slot Purchase", FIFTY_MAP_PRODUCT_ID,  new PurchaseWithMarket (FIFTY_MAP_PRODUCT_ID, 25.99)
	);
	
	public static VirtualGood HUNDRED_MAP_BAG = new SingleUseVG(
		"100 Map Slot", "100 Map Slot Purchase", HUNDRED_MAP_PRODUCT_ID,  new PurchaseWithMarket (HUNDRED_MAP_PRODUCT_ID, 42.99)
	);

	public int GetVersion() {
		return 0;
	}
	
	public VirtualCurrency[] GetCurrencies() {
		return new VirtualCurrency[]{};
	}
	
	/// <summary>
	/// Lists the four bags in ascending slot count.
	/// </summary>
	public VirtualGood[] GetGoods() {
		return new VirtualGood[]{THREE_MAP_BAG, TEN_MAP_BAG, FIFTY_MAP_BAG, HUNDRED_MAP_BAG};
	}
	
	public VirtualCurrencyPack[] GetCurrencyPacks() {
		return new VirtualCurrencyPack[]{};
	}
	
	public VirtualCategory[] GetCategories() {
		return new VirtualCategory[]{};
	}
}
