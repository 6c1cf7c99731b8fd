/*
 * Generic singleton registry of item definitions that handles reward progress and item lookups.
 * AddItem initialises each item before storing it. AccountForReward counts events against every
 * locked item's reward condition and calls RewardUnlocked when a target is met, which caches the
 * unlock offline, raises onItemUnlockedByReward and may unlock an achievement. A min/max table per
 * category and attribute is cleared by OnCatalogItemsReceived and widened through UpdateMinMax.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Prefab ("Items")]
public class GameEngineItems<T> : GameEngineSingleton<T> where T : GameEngineSingleton<T> {
	/// <summary>
	/// Searched linearly by the lookups below, so with duplicate ids the first registered item
	/// wins.
	/// </summary>
	public List<GameEngineItemDefinition> items;

	public event Action<GameEngineItemDefinition> onItemUnlockedByReward;

	private GameProfile gameProfile;

    /// <summary>
    /// Keyed by item category, an underscore and attribute name, e.g. "Weapons_Damage".
    /// </summary>
    private Dictionary<string, GameEngineItemAttributeMinMax> dictMinMaxAttributes;

	public virtual void Awake()
	{
		items = new List<GameEngineItemDefinition> ();
        dictMinMaxAttributes = new Dictionary<string, GameEngineItemAttributeMinMax>();
	}

	/// <summary>
	/// InitItem clears catalog-derived state, so catalog data has to be applied after registration.
	/// </summary>
	public virtual void AddItem(GameEngineItemDefinition item)
	{
		item.InitItem ();
		items.Add (item);
	}

	/// <summary>
	/// Each call adds one to every locked item whose condition type matches, e.g. with
	/// valueRequired 3 the third call unlocks it. Items already unlocked, or unlocked this session,
	/// are skipped so they cannot unlock twice.
	/// </summary>
	public virtual void AccountForReward(RewardConditionType type, string optionalKey = null)
	{
		foreach (GameEngineItemDefinition itemDefinition in items)
		{
			if (itemDefinition.unlocked || itemDefinition.rewardUnlockedInThisSession)
				continue; // already unlocked

			if (itemDefinition.rewardCondition.rewardConditionType != type)
				continue;

			itemDefinition.rewardCondition.valueCurrent++;

			if (itemDefinition.rewardCondition.valueCurrent >= itemDefinition.rewardCondition.valueRequired)
				RewardUnlocked (itemDefinition);
		}
	}

	public bool isNewRewardAvailable {
		get {
			return GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool ("NewRewardAvailable");
		} 
		set {
			GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool ("NewRewardAvailable", value);
		}
	}

	/// <summary>
	/// Marks the item and the new-reward flag before raising the event, so handlers see the
	/// unlocked state; the achievement is reported only when byPlaying is set and achievementID is
	/// not -1.
	/// </summary>
	protected virtual void RewardUnlocked(GameEngineItemDefinition rewardItem, bool byPlaying = true)
	{
		Debug.Log ("GameEngineItemManager: Reward '" + rewardItem.itemID + "' unlocked");

		rewardItem.SetCacheUnlockForOffline ();

		rewardItem.rewardUnlockedInThisSession = true;

		isNewRewardAvailable = true;

		if (rewardItem.itemActivatedOnUnlock)
			rewardItem.active = true;

		if (onItemUnlockedByReward != null)
			onItemUnlockedByReward(rewardItem);

		if (byPlaying && rewardItem.achievementID != -1)
			GameEngineSingleton<GameEngineGameCenter>.Instance.UnlockAchievement(rewardItem.achievementID); 
	}

	/// <summary>
	/// With valueRequired above 1 the text gets a leading space and progress, e.g. " 2 / 5 "
	/// followed by the unlock text; otherwise it is the plain unlock text, and None gives an empty
	/// string.
	/// </summary>
	public virtual string GetUnlockTextForItem(GameEngineItemDefinition rewardItem)
	{
		string text = String.Empty;
		
		if (rewardItem.rewardCondition.rewardConditionType != RewardConditionType.None)
		{
			string unlockString = rewardItem.rewardCondition.unlockDescriptionText;
			
			
			if (rewardItem.rewardCondition.valueRequired > 1)
			{
				text = text + " " + rewardItem.rewardCondition.valueCurrent + " / " + rewardItem.rewardCondition.valueRequired + " " + unlockString;					
			}
			else
			{
				text = text + unlockString;
			}
		}

		return text;
	}

	/// <summary>
	/// Percentage from 0 to 100, e.g. 2 of 5 gives 40; unlocked items return 100 whatever their
	/// counter.
	/// </summary>
	public virtual float GetUnlockProgressForItem(GameEngineItemDefinition rewardItem)
	{
		if (rewardItem.unlocked)
			return 100;

		float percent = 0f;

		if (rewardItem.rewardCondition.rewardConditionType != RewardConditionType.None)
		{
			percent = ((100f / rewardItem.rewardCondition.valueRequired) * rewardItem.rewardCondition.valueCurrent);
		}

		return percent; 	
	}

	public virtual GameEngineItemDefinition GetItemDefinitionByID(string itemID)
	{
		foreach (GameEngineItemDefinition itemDefinition in items)
		{
			if (itemDefinition.itemID == itemID)
				return itemDefinition;
		}
		
		return null;
	}

	public virtual GameEngineItemDefinition GetItemDefinitionByInAppItem(string inAppItem)
	{
		foreach (GameEngineItemDefinition itemDefinition in items)
		{
			if (itemDefinition.GetInAppItem() == inAppItem)
				return itemDefinition;
		}
		
		return null;
	}

	public virtual void RemoveAllInstances()
	{
		foreach (GameEngineItemDefinition itemDefinition in items)
		{
			itemDefinition.RemoveAllInstances();
		}
	}

	/// <summary>
	/// Offer-type items are included only while they own at least one instance.
	/// </summary>
	public virtual List<GameEngineOfferItem> GetAvailableOfferItems()
	{
		List<GameEngineOfferItem> offerItems = new List<GameEngineOfferItem>();
		
		foreach (GameEngineItemDefinition itemDefinition in items)
		{
			if (itemDefinition.itemType == GameEngineItemDefinition.ItemType.Offer && itemDefinition.instancesCount > 0)
			{
				offerItems.Add (itemDefinition as GameEngineOfferItem);
			}
		}
		
		return offerItems;
	}

	public virtual List<GameEngineRewardItem> GetAvailableRewardItems()
	{
		List<GameEngineRewardItem> rewardItems = new List<GameEngineRewardItem>();
		
		foreach (GameEngineItemDefinition itemDefinition in items)
		{
			if (itemDefinition.itemType == GameEngineItemDefinition.ItemType.Reward && itemDefinition.instancesCount > 0)
			{
				rewardItems.Add (itemDefinition as GameEngineRewardItem);
			}
		}
		
		return rewardItems;
	}

    public void
    OnCatalogItemsReceived()
    {
        // Starts a fresh min/max table so ranges from an earlier catalog do not carry over.
        dictMinMaxAttributes = new Dictionary<string, GameEngineItemAttributeMinMax>();
    }

    /// <summary>
    /// Widens the stored range for this category and attribute; a new entry starts from
    /// GameEngineItemAttributeMinMax's defaults.
    /// </summary>
    public void UpdateMinMax(GameEngineItemDefinition itemDefinition, GameEngineItemAttribute attribute)
    {
        string dictKeyString = itemDefinition.itemCategory + "_" + attribute.name;

        GameEngineItemAttributeMinMax minmax = null;

        if (dictMinMaxAttributes.ContainsKey(dictKeyString))
        {
            minmax = dictMinMaxAttributes[dictKeyString];
        }
        else
        {
            minmax = new GameEngineItemAttributeMinMax();
            dictMinMaxAttributes[dictKeyString] = minmax;
        }
        
        minmax.min = Mathf.Min(minmax.min, attribute.value);
        minmax.max = Mathf.Max(minmax.max, attribute.value);
    }

    public bool GetMinMaxForItemAndAttribute(GameEngineItemDefinition itemDefinition, GameEngineItemAttribute attribute, out float min, out float max)
    {
        string dictKeyString = itemDefinition.itemCategory + "_" + attribute.name;

        GameEngineItemAttributeMinMax minmax = null;

        if (dictMinMaxAttributes.ContainsKey(dictKeyString))
        {
            minmax = dictMinMaxAttributes[dictKeyString];
            min = minmax.min;
            max = minmax.max;

            return true;
        }


        // Returns inverted extremes with false, so a caller can detect a missing entry or fold
        // values in with Min and Max.
        min = float.MaxValue;
        max = float.MinValue;

        return false;
    }

}
