/*
 * Pairs each store's catalog entries with prices and custom data, and answers lookup and
 * purchasability questions. Each GameEngineStoreItem builds its prices from a currency-to-price
 * map and parses its custom data from JSON. The store finds items by ID and checks whether any
 * item passes a category filter and can be bought with virtual currency. Each item passes its
 * purchase checks to its item definition together with its own prices.
 */
using System.Collections.Generic;
using PlayFab.ClientModels;

public class GameEngineStore {

	public string storeID;

	public List<GameEngineStoreItem> storeItems;

	/// <summary>
	/// Linear scan that returns the first item whose definition ID matches; returns null when the
	/// list is unset or nothing matches.
	/// </summary>
	public GameEngineStoreItem GetStoreItem(string itemID) {

		if (storeItems == null) {
			return null;
		}

		foreach (var item in storeItems) {
			if (item.itemDefinition.itemID == itemID) {
				return item;
			}
		}
		return null;
	}

	public bool CanPurchaseAnyItemWithVirtualCurrency(string categoriesFilter = null, List<string> virtualCurrencies = null)
	{
		if (storeItems == null) {
			return false;
		}

		foreach (var item in storeItems) {
			// catagories filter
			if (!string.IsNullOrEmpty(categoriesFilter) && !GameEngineMisc.CommaSeparatedStringMatches(categoriesFilter, item.itemDefinition.itemCategory)) {
				continue;
			}
			if (item.CanPurchasableWithVirtualCurrency(virtualCurrencies)) {
				return true;
			}
			
		}
		return false;
	}

}

public class GameEngineStoreItem {

	public GameEngineItemDefinition itemDefinition;
	public GameEngineStoreItemPrices prices = new GameEngineStoreItemPrices();
	public bool visible = true;
	public GameEngineStore store;
	public Dictionary<string, object> customData;

	public GameEngineStoreItem (GameEngineStore store_, StoreItem storeItem, GameEngineItemDefinition itemDefinition_) {
		Set(store_, storeItem, itemDefinition_);
	}

	/// <summary>
	/// Can be called again to refresh an item, but customData is replaced only when the source
	/// carries non-empty custom data; otherwise the earlier dictionary stays.
	/// </summary>
	public void Set (GameEngineStore store_, StoreItem storeItem, GameEngineItemDefinition itemDefinition_) {

		store = store_;
		itemDefinition = itemDefinition_;
		prices.SetFromVirtualCurrencyPrices(storeItem.VirtualCurrencyPrices);

		if (storeItem.CustomData != null && !string.IsNullOrEmpty(storeItem.CustomData.ToString())) {
			customData = PlayFab.Json.PlayFabSimpleJson.DeserializeObject<Dictionary<string, object>>(storeItem.CustomData.ToString());
		}
		if (ReferenceEquals(customData, null)) {
			customData = new Dictionary<string, object>();
		}
		
		if (customData.ContainsKey("Visible")) {
			// bool.Parse accepts only true or false text in any case, so any other value throws.
			visible = bool.Parse(customData["Visible"].ToString());
		}
	}

	// is it at it's max level
	public virtual bool IsMaxiumumOwned() {
		// These checks hand this item's own prices to the shared definition, so one definition can
		// give different answers per store.
		return itemDefinition.IsMaxiumumOwned (prices);
	}

	public virtual bool CanPurchasableWithVirtualCurrency(List<string> virtualCurrencies = null)
	{
		return itemDefinition.CanPurchasableWithVirtualCurrency (prices: prices, virtualCurrencies: virtualCurrencies);
	}

	public virtual bool IsPurchasableWithVirtualCurrency() {
		return itemDefinition.IsPurchasableWithVirtualCurrency (prices);
	}

	public virtual bool IsPurchasableWithRealCurrency() {
		return itemDefinition.IsPurchasableWithRealCurrency (prices);
	}

	// is this item purchesable (taking into account maximum ownership, etc..)
	public virtual bool CanPurchaseItem() {
		return itemDefinition.CanPurchaseItem (prices);
	}

	// can this item have gold applied to it? (username/string change for example)
	public virtual bool IsFundable() {
		return itemDefinition.IsFundable (prices);
	}
}

[System.Serializable]
public class GameEngineStoreItemPrices {
	public bool purchaseWithVirtualCurrency = false;
	public bool purchaseWithRealCurrency = false;
	public string purchaseCurrencyID;
	public bool purchaseAble = false;
	public int purchasePrice = 0;

	public void Reset() {
		purchaseWithRealCurrency = false;
		purchaseWithVirtualCurrency = false;
		purchaseCurrencyID = string.Empty;
		purchaseAble = false;
		purchasePrice = 0;
	}

	/// <summary>
	/// A nonzero RM price takes priority and marks the item as real-currency. Otherwise each non-RM
	/// entry overwrites the fields in turn, so the last one enumerated wins; for example, {RM:0,
	/// GC:50} gives currency GC at price 50. With no usable entry nothing is written, so earlier
	/// values remain unless Reset runs first.
	/// </summary>
	public void SetFromVirtualCurrencyPrices(Dictionary<string, uint> VirtualCurrencyPrices) {

		if (VirtualCurrencyPrices.ContainsKey("RM") && (VirtualCurrencyPrices["RM"] != 0)) {
			purchaseWithVirtualCurrency = false;
			purchaseWithRealCurrency = true;
			purchaseCurrencyID = "RM";
			purchasePrice = (int)VirtualCurrencyPrices[purchaseCurrencyID];
			purchaseAble = true;
		} else if (VirtualCurrencyPrices.Count > 0) {
			foreach (var price in VirtualCurrencyPrices) {
				if (price.Key != "RM") {
					purchaseWithVirtualCurrency = true;
					purchaseWithRealCurrency = false;
					purchaseCurrencyID = price.Key;
					purchasePrice = (int)price.Value;
					purchaseAble = true;
				}
			}
		}
	}
	
	public void SetFromCatalogItem(CatalogItem catalogItem) {
		SetFromVirtualCurrencyPrices(catalogItem.VirtualCurrencyPrices);
	}
}
