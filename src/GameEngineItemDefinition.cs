/*
 * Models one store item as a Unity asset that combines inspector settings, data merged from a
 * PlayFab CatalogItem, and the player's owned instances. InitItem resets the runtime state and
 * creates the lists that the ownership and instance methods read. OnCatalogItemReceived then
 * overwrites prices, bundle contents, name, description, tags and custom-data hints, and sets
 * isStackable. AddInstance and ConsumeInstance keep instances, instancesCount and claimedInstances
 * in step. The purchase checks combine ownership, expiry, remaining uses and price flags with the
 * player account's funding check.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using System;
using PlayFab.Json;

/// <summary>
/// One owned copy of an item, built from a PlayFab ItemInstance by AddInstance; usageLeft is 0 when
/// the server reports no remaining uses, and expiration is null for an instance without an expiry.
/// </summary>
[System.Serializable]
public class GameEngineItemInstance
{
	public int usageLeft;
	public DateTime? expiration;
    public Dictionary<string, string> customData;
    public string instanceId;
    public GameEngineItemDefinition itemDefinition;

	/// <summary>
	/// Makes customData non-null for instances built elsewhere; AddInstance replaces it with the
	/// server's dictionary.
	/// </summary>
	public GameEngineItemInstance()
	{
        customData = new Dictionary<string, string>();
	}
}

[System.Serializable]
[CreateAssetMenu(fileName = "GameEngineItemDefinition", menuName = "Zendator/Create GameEngineItemDefinition", order = 1)]
public class GameEngineItemDefinition : ScriptableObject {
	public enum ItemType {
		AlwaysUnlocked,
		Purchasable,
		Rewardable,
		VideoWatch,
		FacebookLike,
		TwitterLike,
		RateApp,
		Spin,
        Grantable,
        FacebookAccount,
        RechargeGrantable,
        Offer,
        Reward
	}

	/// <summary>
	/// Used both for itemAvailable, which IsAvailable reads, and for itemPurchasable, which
	/// IsMaxiumumOwned and CanPurchasableWithVirtualCurrency read.
	/// </summary>
	public enum ItemAvailable {
		Always,
		OwnsInstance,
		DoesntOwnInstance,
		HasVirtualCurrency,
    DoesntOwnInstanceAndHasVirtualCurrency,
		Never,
	}

	[Header("Base Item")]
	public string		itemID;
	public string 		itemName;
	public string		itemCategory;

	public ItemType		itemType;

	public bool			itemIsCloudEnabled; // storable in cloud

	public List<string> tags;
	public string		itemInfo;

	[Header("Achivements")]	
	public int achievementID = -1; // this MUST be unique

	[Header("Analytics")]
	public string 		itemAnalyticsName;
	public string 		itemAnalyticsType;

	[Header("Item Representation")]
	[Multiline]
	public string 		itemDescription;
	public bool			showItemDescriptionInShop;		
	public Sprite 		itemSprite;
	public string 		itemSpriteText;
	public Color		itemSpriteTextColor;
	public bool			itemIsActivatable;				
	public bool			itemActivatedOnUnlock;
	public string		itemGroupTag; // for setting an approproate active/unactive group in shop display
	public Color		itemNodeColorOverride;
	public AudioClip	audioClipPurchased;

	public GameEngineShopItem		prefabNodeItem;
	
	/// <summary>
	/// Parsed from the catalog item's custom data JSON in OnCatalogItemReceived; ParseAttribute
	/// reads its "Attributes" key. It stays null until a catalog item with custom data arrives.
	/// </summary>
	public Dictionary<string,object> itemCustomStoreData;


	[Header("Shop Node Hints")]
	public string		consumableCountTemplate;
	public string		consumablePurchaseCountTemplate;
	public string 		purchaseHint;
	
	[Header("Available Definition")]
	public GameEnginePlatformFilterKey[] filter;
	public ItemAvailable		itemAvailable;
	public ItemAvailable		itemPurchasable;

	[Header("Reward Definition")]
	public RewardCondition rewardCondition;
	public bool rewardShowMessageOnUnlock;
	/// <summary>
	/// Set by the registry when a reward unlocks and cleared by InitItem, so AccountForReward stops
	/// counting an item that unlocked before any instance was loaded.
	/// </summary>
	[HideInInspector] public bool rewardUnlockedInThisSession;

	[Header("Purchase Definition")]
	public GameEngineStoreItemPrices catalogPrices;
	public Dictionary<string,uint>	bundledVirtualCurrencies;
	public List<GameEngineItemDefinition> bundledItems;
	public string inappItem;

	[Header("Offline")]
	public bool cacheUnlockForOffline;
	
	public bool omitSpinUpdate;


	/// <summary>
	/// False from InitItem until OnCatalogItemReceived finishes applying catalog data.
	/// </summary>
	[HideInInspector] public bool configurationReceived;
	/// <summary>
	/// Mirrors instances.Count after each new AddInstance, ConsumeInstance and RemoveAllInstances.
	/// </summary>
	[ReadOnly] public int instancesCount;
	[ReadOnly] public List<GameEngineItemInstance> instances;
	/// <summary>
	/// Ids of instances consumed away; AddInstance refuses these ids again for non-stackable items,
	/// so a later inventory fetch cannot restore them.
	/// </summary>
	[ReadOnly] public List<string> claimedInstances;
    [ReadOnly] public bool isStackable;

    /// <summary>
    /// The last catalog item received; it is null until then, and HasBundleContent and
    /// HasContainerContent return false while it is null.
    /// </summary>
    public CatalogItem _catalogItem;

	[HideInInspector] protected List<GameEngineItemAttribute> _attributes;

	public virtual List<GameEngineItemAttribute> attributes
	{
		get
		{
			return _attributes;
		}
		set
		{
			_attributes = value;
		}
	}


	/// <summary>
	/// True if a non-empty PlayerPrefs string is stored under itemName, if the type is
	/// AlwaysUnlocked, or if at least one instance is owned. OnCatalogItemReceived can replace
	/// itemName with the catalog display name, which changes the key that is looked up.
	/// </summary>
	public bool unlocked
	{
		get
		{
			if (!string.IsNullOrEmpty (PlayerPrefs.GetString (itemName, null)))
				return true;

			if (itemType == ItemType.AlwaysUnlocked) {
				return true;
			}
			
			if (instances != null && instances.Count > 0) {
				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// Adds the flag written by SetCacheUnlockForOffline as the final fallback, so a reward unlock
	/// still counts when no instances are loaded.
	/// </summary>
	public bool unlockedOrOfflineCacheUnlocked
	{
		get
		{
			if (!string.IsNullOrEmpty (PlayerPrefs.GetString (itemName, null)))
				return true;

			if (unlocked) {
				return unlocked;
			}

			if (itemType == ItemType.AlwaysUnlocked) {
				return true;
			}

			return GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool ("RewardOfflineCache_" + itemID);
		}
	}

	private bool active_;
	/// <summary>
	/// The setter persists the value under "ItemActive_" plus the asset's Unity object name, not
	/// itemID. The getter reads only the field, which InitItem resets to false.
	/// </summary>
	public bool active
	{
		get
		{
			return active_;
		}

		set
		{
			active_ = value;
			GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool ("ItemActive_" + name, value);
		}
	}

	public int availableInSeconds
	{
		get
		{
			return 0; // for seconds based up items like spin that cant be used until x seconds
		}
	}

	/// <summary>
	/// Acts only when cacheUnlockForOffline is set. It writes the flag that
	/// unlockedOrOfflineCacheUnlocked reads and saves storage at once, so the unlock outlives the
	/// session.
	/// </summary>
	public void SetCacheUnlockForOffline()
	{
		if (cacheUnlockForOffline) {
			Debug.Log ("GameEngineItemDefinition: Save offline unlocked for " + itemID);
			GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool ("RewardOfflineCache_" + itemID, true);
			GameEngineSingleton<GameEngineStorage>.Instance.Save ();
		}
	}

	/// <summary>
	/// Resets runtime state to defaults, including the tags, prices and bundle lists that catalog
	/// data fills later, and links rewardCondition back to this item. claimedInstances is emptied
	/// here, while RemoveAllInstances alone leaves it. ParseAttributes runs last, so overrides
	/// start from an empty attributes list.
	/// </summary>
	public void InitItem()
	{
		attributes = new List<GameEngineItemAttribute>();

		configurationReceived = false;

		if (catalogPrices == null)
			catalogPrices = new GameEngineStoreItemPrices ();

		catalogPrices.Reset ();

		if (rewardCondition == null)
			rewardCondition = new RewardCondition ();

		rewardCondition.item = this;

		rewardUnlockedInThisSession = false;

		active_ = false;

		tags = new List<string> ();

        RemoveAllInstances();
		claimedInstances = new List<string>();
		bundledVirtualCurrencies = new Dictionary<string, uint>();
		bundledItems = new List<GameEngineItemDefinition>();

		ParseAttributes ();
	}

	/// <summary>
	/// Hook for subclasses that the base leaves empty; InitItem and OnCatalogItemReceived each call
	/// it last.
	/// </summary>
	public virtual void ParseAttributes()
	{

	}

	/// <summary>
	/// Needs rewardCondition, which InitItem guarantees is non-null.
	/// </summary>
	public void Sync(int value)
	{
		rewardCondition.Sync (value);
	}

	/// <summary>
	/// Items without an id, and AlwaysUnlocked or Purchasable items, never sync. Every other type
	/// syncs only when its reward condition needs a positive value, e.g. valueRequired 5 gives true
	/// and 0 gives false.
	/// </summary>
	public bool ShouldSyncItem()
	{
		if (string.IsNullOrEmpty (itemID)) 
			return false;

		switch (itemType) {

			case ItemType.AlwaysUnlocked:
				return false;

			case ItemType.Purchasable:
				return false;

			case ItemType.Rewardable:
				break;

			default:
				break;
		}

		if (rewardCondition.valueRequired > 0)
			return true;

		return false;
	}

	/// <summary>
	/// Replaces the list instead of clearing it; claimedInstances is kept, so consumed
	/// non-stackable ids stay blocked.
	/// </summary>
	public virtual void RemoveAllInstances()
	{
		instances = new List<GameEngineItemInstance>();
		instancesCount = 0;
	}

	/// <summary>
	/// Picks the first instance in list order with uses left, or null if there is none.
	/// </summary>
	public virtual GameEngineItemInstance GetConsumableItemInstance()
	{
		// return a consumable item that isnt 0 uses left
		if (instances == null)
			return null;

		foreach (GameEngineItemInstance itemInstance in instances)
		{
			if (itemInstance.usageLeft > 0)
			{
				return itemInstance;
			}
		}
		return null;
	}

	/// <summary>
	/// A non-stackable instance is removed at once. A stackable one loses one use and is removed
	/// when it reaches zero, e.g. usageLeft 1 becomes 0, so it is dropped and its id is claimed.
	/// For stackable items the claimed id is recorded, but AddInstance consults the claimed list
	/// only for non-stackable items.
	/// </summary>
	public virtual void ConsumeInstance(GameEngineItemInstance itemInstance)
	{
		if (!isStackable) // remove entirely as it can't be consumed across multiple quantites
		{
			if (instances.Contains(itemInstance))
			{
				instances.Remove(itemInstance);
			}

			if (!claimedInstances.Contains(itemInstance.instanceId))
				claimedInstances.Add(itemInstance.instanceId);
		}
		else
		{
			 itemInstance.usageLeft--;

			if (itemInstance.usageLeft < 0) // uh oh
			{
				Debug.LogError("GameEngineItemDefinition: ConsumeInstance with negative usage left " + itemInstance.usageLeft);
				// Clamps to zero so the removal check below still treats the instance as used up.
				itemInstance.usageLeft = 0;
			}

			if (itemInstance.usageLeft == 0) // remove this as no uses available
			{
				if (instances.Contains(itemInstance))
				{
					instances.Remove(itemInstance);
				}

				if (!claimedInstances.Contains(itemInstance.instanceId))
					claimedInstances.Add(itemInstance.instanceId);
			}
		}
		// Recounted on both paths, since either may have removed an instance.
		instancesCount = instances.Count;
	}

	/// <summary>
	/// A non-stackable instance whose id is claimed is skipped. If the id is already present, only
	/// usageLeft is refreshed (0 when RemainingUses is null), and customData and expiration keep
	/// their old values. Otherwise a new instance is built that holds the server's custom data
	/// dictionary itself, and instancesCount is updated.
	/// </summary>
	public virtual void AddInstance(ItemInstance itemInstance)
	{

		// check if non stackable and claimed
		if (!isStackable && claimedInstances.Contains(itemInstance.ItemInstanceId))
		{
			Debug.LogWarning("GameEngineItemDefinition: skip already claimed item instance " + itemInstance.ItemInstanceId);
			return; //already claimed
		}

		
		foreach (GameEngineItemInstance consumableItemInstance in instances)
		{
			if (consumableItemInstance.instanceId == itemInstance.ItemInstanceId)
			{
				// already added, just update usage left
				consumableItemInstance.usageLeft = itemInstance.RemainingUses ?? 0;
				Debug.LogWarning("GameEngineItemDefinition: skip already added item instance " + itemInstance.ItemInstanceId);
				return;
			}
		}

		GameEngineItemInstance gameEngineItemInstance = new GameEngineItemInstance();

        gameEngineItemInstance.itemDefinition = this;
        gameEngineItemInstance.customData = itemInstance.CustomData;
        Debug.Log("gameEngineItemInstance2.customData:" + gameEngineItemInstance.customData);
        gameEngineItemInstance.instanceId = itemInstance.ItemInstanceId;
		gameEngineItemInstance.usageLeft = itemInstance.RemainingUses ?? 0;
		gameEngineItemInstance.expiration = itemInstance.Expiration;

		instances.Add (gameEngineItemInstance);

		instancesCount = instances.Count;
	}

	/// <summary>
	/// Bundled currencies are replaced only when the catalog supplies them, but bundledItems is
	/// always rebuilt. Ids without a registered definition are dropped, so bundled items registered
	/// later appear only after the next call. Name and description change only when the catalog
	/// values are non-empty.
	/// </summary>
	public virtual void OnCatalogItemReceived(CatalogItem catalogItem)
	{
		catalogPrices.SetFromCatalogItem (catalogItem);

		if (catalogItem.Bundle != null)
		{
			if (catalogItem.Bundle.BundledVirtualCurrencies != null)
			{
				bundledVirtualCurrencies = catalogItem.Bundle.BundledVirtualCurrencies;
			}
		}
		
		bundledItems = new List<GameEngineItemDefinition> ();
		if (catalogItem.Bundle != null)
		{
			if (catalogItem.Bundle.BundledItems != null)
			{
				foreach (string bundledItemID in catalogItem.Bundle.BundledItems)
				{
					GameEngineItemDefinition bundledItemDefinition = GameEngineSingleton<Items>.Instance.GetItemDefinitionByID (bundledItemID);
					if (bundledItemDefinition != null)
					{
						bundledItems.Add (bundledItemDefinition);
					}
				}
			}
		}
		
		if (!string.IsNullOrEmpty (catalogItem.DisplayName)) {
			itemName = catalogItem.DisplayName;
		} 

		if (!string.IsNullOrEmpty (catalogItem.Description)) {
			itemDescription = catalogItem.Description;
		} 
			
		filter = null;

		if (!string.IsNullOrEmpty (catalogItem.CustomData))
		{
			// The "Filter" value is turned back into a string with ToString and parsed again as an
			// array of filter keys. The string entries are cast directly, so each must be a JSON
			// string.
			itemCustomStoreData = PlayFabSimpleJson.DeserializeObject<Dictionary<string, object>>(catalogItem.CustomData);
			
			if (itemCustomStoreData != null && itemCustomStoreData.ContainsKey("Filter")) {
				filter = PlayFabSimpleJson.DeserializeObject<GameEnginePlatformFilterKey[]>(itemCustomStoreData["Filter"].ToString());
			}

			if (itemCustomStoreData != null && itemCustomStoreData.ContainsKey("InAppItem")) {
				inappItem = (string)itemCustomStoreData["InAppItem"];
			}


			if (itemCustomStoreData != null && itemCustomStoreData.ContainsKey("ConsumableCountTemplate")) {
				consumableCountTemplate = (string)itemCustomStoreData["ConsumableCountTemplate"];
			}

			if (itemCustomStoreData != null && itemCustomStoreData.ContainsKey("ConsumablePurchaseCountTemplate")) {
				consumablePurchaseCountTemplate = (string)itemCustomStoreData["ConsumablePurchaseCountTemplate"];
			}

			if (itemCustomStoreData != null && itemCustomStoreData.ContainsKey("PurchaseHint")) {
				purchaseHint = (string)itemCustomStoreData["PurchaseHint"];
			}
		}

		// Leaves tags non-null even when the catalog has none.
		tags = catalogItem.Tags != null ? catalogItem.Tags : new List<string>();

		isStackable = catalogItem.IsStackable;
		configurationReceived = true;

        _catalogItem = catalogItem;

		// Runs after itemCustomStoreData and _catalogItem are set, so attribute parsing sees the
		// new catalog data.
		ParseAttributes ();
	}

	/// <summary>
	/// For a bundle, returns the uses of the bundled item when every bundled id is the same, e.g.
	/// [gems, gems, gems] returns the gems item's RemainingUses. A mixed bundle, or one with only
	/// currencies, returns 0. Otherwise it sums usageLeft over all instances, e.g. 4 and 5 give 9.
	/// </summary>
	public int RemainingUses ()
	{
        int remainingUses = 0;


        // BundledItems might only contain 1 type of item, but multiple times, for e.g. 5x extra gems
        if (HasBundleContent())
        {
            if (_catalogItem.Bundle.BundledItems != null && _catalogItem.Bundle.BundledItems.Count > 0)
            {
                // we check if bundled item list contains only 1 type of item
                string firstBundledItemID = _catalogItem.Bundle.BundledItems[0];

                bool singleBundledItem = true;
                foreach (string bundledItemID in _catalogItem.Bundle.BundledItems)
                {
                    if (bundledItemID != firstBundledItemID)
                    {
                        singleBundledItem = false;
                        break;
                    }
                }

                if (singleBundledItem)
                {
                    GameEngineItemDefinition itemDefinition = GameEngineSingleton<Items>.Instance.GetItemDefinitionByID(firstBundledItemID);
                    // Requiring the inner item not to be a bundle keeps the lookup to one level
                    // deep.
                    if (itemDefinition != null && !itemDefinition.HasBundleContent())
                    {
                        return itemDefinition.RemainingUses();
                    }
                }
            }
            
            return remainingUses;
        }
        else
        {
            foreach (GameEngineItemInstance itemInstance in instances)
            {
                remainingUses += itemInstance.usageLeft;
            }
        }

		return remainingUses; // e.g. 9 diamonds
	}

	/// <summary>
	/// Stackable items never expire here; otherwise only the first instance's expiration is
	/// checked.
	/// </summary>
	public bool Expires ()
	{
		if (isStackable)
			return false;
		
		if (instances.Count > 0)
		{
			return (instances[0].expiration == null) ? false : true;
		}
		
		return false;
	}

	/// <summary>
	/// Returns -1 when there is no expiry information: the item is stackable, nothing is owned, or
	/// the first instance has no expiration. Otherwise it returns the seconds from DateTime.UtcNow
	/// to the first instance's expiry, clamped to 0 once it has passed.
	/// </summary>
	public int ExpiresInSeconds()
	{
		if (isStackable)
			return -1;

		if (instances.Count > 0)
		{
			if (instances[0].expiration == null)
				return -1;

			int secondsLeft = (int)((((DateTime)instances[0].expiration) - System.DateTime.UtcNow).TotalSeconds);
			if (secondsLeft < 0)
				secondsLeft = 0;

			return secondsLeft;
		}
		
		return -1;
	}

	/// <summary>
	/// Returns false with "00:00:00" both for no expiry and for an expired instance. Otherwise
	/// hours include whole days, e.g. 90061 seconds (1 day, 1 h, 1 min, 1 s) gives "25:01:01".
	/// Totals of 100 hours or more show three hour digits.
	/// </summary>
	public bool
	ExpireTimeLeft(out string stringTimeLeft)
	{
		int secondsLeft= ExpiresInSeconds();

		if (secondsLeft == -1)
		{
			stringTimeLeft = "00:00:00";
			return false;
		}


		if (secondsLeft == 0)
		{
			stringTimeLeft = "00:00:00";
			return false;
		}

		TimeSpan time = TimeSpan.FromSeconds(secondsLeft);
		string str = (time.Hours + (time.Days * 24)).ToString("00") + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");
		stringTimeLeft = str;
		return true;
	}

	/// <summary>
	/// Decides only on instance count: Always is true, OwnsInstance needs an instance,
	/// DoesntOwnInstance needs none, and every other setting returns false.
	/// </summary>
	public virtual bool IsAvailable(GameEngineStoreItemPrices prices = null)
	{
		if (prices == null)
			prices = catalogPrices;

		switch (itemAvailable)
		{
			case ItemAvailable.Always:
				return true;

			case ItemAvailable.OwnsInstance:
				return instances.Count > 0;

			case ItemAvailable.DoesntOwnInstance:
				return instances.Count == 0;


			default:
				return false;
		}
	}


	/// <summary>
	/// True when marked in PlayerPrefs, AlwaysUnlocked, non-stackable with an unexpired expiry, or
	/// non-stackable with uses left. It is also true when itemPurchasable is either
	/// DoesntOwnInstance variant and an instance is owned. A stackable item is blocked only by that
	/// last rule, so it can be bought again under other settings.
	/// </summary>
	public virtual bool IsMaxiumumOwned(GameEngineStoreItemPrices prices = null)
	{
		if (!string.IsNullOrEmpty (PlayerPrefs.GetString (itemName, null)))
			return true;

		if (itemType == ItemType.AlwaysUnlocked) {
			return true;
		}

		if (prices == null)
			prices = catalogPrices;

		if (ExpiresInSeconds () > 0 && !isStackable) { // checking non stackable items that expire
			return true; // for us at moment means subscription
		}

		if (RemainingUses () > 0 && !isStackable) // some items are grantable, e.g. 1000 tokens
		{
			return true;
		}

		switch (itemPurchasable)
		{
			case ItemAvailable.DoesntOwnInstance:
				if (instances.Count > 0)
					return true;
				break;
			case ItemAvailable.DoesntOwnInstanceAndHasVirtualCurrency:
				if (instances.Count > 0)
					return true;
				break;
		}
			
		return false;
	}

	/// <summary>
	/// Checks run in order: type, price flags, the optional currency list matched against
	/// purchaseCurrencyID, ownership rules, then the player account's funding check. A null list
	/// skips the currency check, while an empty list rejects every item.
	/// </summary>
	public virtual bool CanPurchasableWithVirtualCurrency(GameEngineStoreItemPrices prices = null, List<string> virtualCurrencies = null)
	{
		if (itemType == ItemType.AlwaysUnlocked)
			return false;

		if (prices == null)
			prices = catalogPrices;

		if (!prices.purchaseAble || !prices.purchaseWithVirtualCurrency)
			return false;

		if (virtualCurrencies != null)
		{
			bool foundValid = false;
			foreach (string validVirtualCurrencyID in virtualCurrencies)
			{
				if (validVirtualCurrencyID == prices.purchaseCurrencyID)
				{
					foundValid = true;
					break;
				}

			}
			if (!foundValid)
				return false;
		}

		if (itemPurchasable == ItemAvailable.DoesntOwnInstanceAndHasVirtualCurrency)
		{
			if (instances.Count > 0)
			{
				return false;
			}
		}
		
		if (IsMaxiumumOwned (prices))
			return false;

		return GameEngineSingleton<PlayerAccount>.Instance.IsItemFundable (this, prices);
	}

	/// <summary>
	/// Virtual currency pricing takes precedence; real currency pricing alone counts as fundable.
	/// </summary>
	public virtual bool IsFundable(GameEngineStoreItemPrices prices = null)
	{
		if (prices == null)
			prices = catalogPrices;

		if (prices.purchaseWithVirtualCurrency)
			return GameEngineSingleton<PlayerAccount>.Instance.IsItemFundable (this, prices);

		if (prices.purchaseWithRealCurrency)
			return true;

		return false;		
	}

	/// <summary>
	/// An item priced only in real currency passes once it is purchasable and not maximum owned.
	/// Virtual currency pricing also has to pass CanPurchasableWithVirtualCurrency and the
	/// account's funding check.
	/// </summary>
	public virtual bool CanPurchaseItem(GameEngineStoreItemPrices prices = null)
	{
		if (itemType == ItemType.AlwaysUnlocked)
			return false;

		if (prices == null)
			prices = catalogPrices;
			
		if (!prices.purchaseAble)
			return false;

		if (IsMaxiumumOwned (prices))
			return false;

		if (prices.purchaseWithVirtualCurrency)
		{
			if (!CanPurchasableWithVirtualCurrency(prices))
				return false;

			return GameEngineSingleton<PlayerAccount>.Instance.IsItemFundable (this, prices);
	    }

		return true;
	}

	/// <summary>
	/// Reads the price flags only; ownership is not considered, unlike CanPurchaseItem.
	/// </summary>
	public virtual bool IsPurchasableWithRealCurrency(GameEngineStoreItemPrices prices = null)
	{
		if (itemType == ItemType.AlwaysUnlocked)
			return false;

		if (prices == null)
			prices = catalogPrices;
		
		if (!prices.purchaseAble)
			return false;

		if (!prices.purchaseWithRealCurrency)
			return false;

		return true;
	}

	public virtual bool IsPurchasableWithVirtualCurrency(GameEngineStoreItemPrices prices = null)
	{
		if (itemType == ItemType.AlwaysUnlocked)
			return false;

		if (prices == null)
			prices = catalogPrices;
		
		if (!prices.purchaseAble)
			return false;

		if (!prices.purchaseWithVirtualCurrency)
			return false;
	
		return true;
	}

	/// <summary>
	/// Store product id taken from the "InAppItem" custom data, falling back to itemID; the
	/// registry's GetItemDefinitionByInAppItem matches on this.
	/// </summary>
	public string GetInAppItem()
	{
		if (!string.IsNullOrEmpty (inappItem))
			return inappItem;

		return this.itemID;
	}

	/// <summary>
	/// Adds the attribute to the list if it is not already there, so attributes must be non-null
	/// (InitItem). In the "Attributes" JSON, keys are attribute names, and a matching entry must
	/// hold "Value" and "Display" or the indexer throws; "Name" is optional. A failed TryParse
	/// leaves 0 or false.
	/// </summary>
	public void ParseAttribute(string attributeName, GameEngineItemAttribute attribute)
	{
		if (!attributes.Contains(attribute))
		{
			attributes.Add(attribute);
		}

		if (itemCustomStoreData != null && itemCustomStoreData.ContainsKey("Attributes")) {
			var customAttributesData = PlayFabSimpleJson.DeserializeObject<Dictionary<string, Dictionary<string, object>>>(itemCustomStoreData["Attributes"].ToString());
			foreach(KeyValuePair<string, Dictionary<string, object>> attributeKeypair in customAttributesData)
			{
				if (attributeKeypair.Key == attributeName)
				{
					float.TryParse(attributeKeypair.Value["Value"].ToString(), out attribute.value);
					bool.TryParse(attributeKeypair.Value["Display"].ToString(), out attribute.display);
					if (attributeKeypair.Value.ContainsKey("Name")) {
						attribute.name = (string)attributeKeypair.Value["Name"];
					}
				}
			}
		}

		attribute.UpdateMinMax (this);
	}

	public virtual bool HasContainerContent()
	{
		if (_catalogItem != null)
		{
			if (_catalogItem.Container != null)
			{
				if ((_catalogItem.Container.ItemContents != null && _catalogItem.Container.ItemContents.Count > 0) ||
				    (_catalogItem.Container.VirtualCurrencyContents != null && _catalogItem.Container.VirtualCurrencyContents.Count > 0))
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// A bundle with only currencies also counts as having content.
	/// </summary>
	public virtual bool HasBundleContent()
	{
		if (_catalogItem != null)
		{
			if (_catalogItem.Bundle != null)
			{
				if ((_catalogItem.Bundle.BundledItems != null && _catalogItem.Bundle.BundledItems.Count > 0) ||
				    (_catalogItem.Bundle.BundledVirtualCurrencies != null && _catalogItem.Bundle.BundledVirtualCurrencies.Count > 0))
				{
					return true;
				}
			}
		}
		
		return false;
	}

    /// <summary>
    /// Dereferences _catalogItem directly, so call it only after OnCatalogItemReceived. A
    /// consumable usage count wins; otherwise it counts bundled ids including repeats, e.g. [gems,
    /// gems, gems] gives 3; otherwise it returns 0.
    /// </summary>
    public virtual int GetPurchasableCount()
	{
		if (_catalogItem.Consumable != null)
		{
            if (_catalogItem.Consumable.UsageCount != null)
            {
                return (int)_catalogItem.Consumable.UsageCount;
            }
		}

        if (HasBundleContent())
        {
            if (_catalogItem.Bundle.BundledItems != null)
            {
                return _catalogItem.Bundle.BundledItems.Count;
            }
        }
        
		return 0; // probably unlimited
	}

	/// <summary>
	/// Only filter entries whose comma-separated platform list matches "Android" are checked. An
	/// entry disables the item when the build version is below its minVersion, above its
	/// maxVersion, or when it gives neither. For example, build 1.4 with min 1.5 is disabled, and
	/// build 1.6 with min 1.5 and max 2.0 is not. System.Version throws on strings it cannot parse.
	/// </summary>
	public virtual bool DisabledByFilterRules()
	{
		// if for given avaialbe platform, minversion is not set, returns true

		bool disabled = false;

		if (filter != null)
		{
			foreach (GameEnginePlatformFilterKey filterKey in filter)
			{
				if (!GameEngineMisc.CommaSeparatedStringMatches(filterKey.platform, "Android"))
					continue;

				if (!string.IsNullOrEmpty (filterKey.minVersion))
				{
					System.Version minVersion = new System.Version (filterKey.minVersion);
					System.Version actualVersion = new System.Version (GameEngine.buildConfiguration.gameVersion);

					if (actualVersion.CompareTo (minVersion) < 0)
					{
						// version is less than minVersion
						disabled = true;
						break;
					}
				}

				if (!string.IsNullOrEmpty (filterKey.maxVersion))
				{
					System.Version maxVersion = new System.Version (filterKey.maxVersion);
					System.Version actualVersion = new System.Version (GameEngine.buildConfiguration.gameVersion);
					if (actualVersion.CompareTo (maxVersion) > 0)
					{
						// version is greater than maxVersion
						disabled = true;
						break;
					}
				}

				if (string.IsNullOrEmpty (filterKey.minVersion) && string.IsNullOrEmpty (filterKey.maxVersion))
				{
					disabled = true; // no min or maxversion given				
					break;
				}

			}
		}
		return disabled;
	}

}
