/*
 * Builds and runs a reward popup menu: ShowReward, ShowVirtualCurrency and ShowPurchasedItem clear
 * the list, add one node per currency or grouped item, then call SetMetadata to fill the labels.
 * Nodes are instantiated from two prefabs and parented under listContent, appearing in a staggered
 * animation or at once depending on enableAnimation. OnMenuOpening resets labels, counter and
 * animation flag before each opening. The action button consumes a shown reward through a cloud
 * script before closing, while other contents just close the popup.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameEngineRewardPopup : Menu
{
	public Image image;
	/// <summary>
	/// At most one of item and reward is set by the Show methods (ShowVirtualCurrency clears both);
	/// SetMetadata and OnActionClicked branch on which one is non-null.
	/// </summary>
	private GameEngineItemDefinition item;
	private GameEnginePlayerAccountReward reward;
	public AudioClip audioClipAnimated;
	public RectTransform listContent;
	public Sprite imageCoins;
	public Sprite imageCash;
	public Sprite imageSpin;
	public Sprite imageXP;
	public Text labelTitle;
	public Text labelHeader;
	public Text labelDescription;
	public Text labelButton;
	/// <summary>
	/// Count of nodes added since the last OnMenuOpening; it sets each new node's animation delay
	/// and is reset only there, not by the Show methods.
	/// </summary>
	private int nodeCount;

	public GameEngineRewardPopupNode prefabRewardsNode;
	public GameEngineRewardPopupNodeCurrency prefabRewardsNodeCurrency;

	public bool enableAnimation = true;

	public override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// The node builds its own label from amount and currency code, so only the sprite is set here.
	/// </summary>
	public void AddCurrencyNode(Sprite image, uint amount, string currency)
	{
		GameEngineRewardPopupNodeCurrency node = Instantiate(prefabRewardsNodeCurrency.gameObject).GetComponent<GameEngineRewardPopupNodeCurrency>();
		node.image.sprite = image;
		node.SetCurrency(amount, currency);
		AddNode(node);
	}

	public void AddXPNode(Sprite image, uint amount)
	{
		GameEngineRewardPopupNodeCurrency node = Instantiate(prefabRewardsNodeCurrency.gameObject).GetComponent<GameEngineRewardPopupNodeCurrency>();
		node.image.sprite = image;
		node.SetCurrency(amount, "XP");
		AddNode(node);
	}

	public void AddSpinNode(Sprite image, uint amount)
	{
		GameEngineRewardPopupNode node = Instantiate(prefabRewardsNode.gameObject).GetComponent<GameEngineRewardPopupNode>();
		node.image.sprite = image;
		// Label reads "1 Spin" for an amount of 1 and "3 Spins" for 3.
		node.label.text = string.Empty + amount + " Spin";
		if (amount > 1)
		{
			node.label.text += "s";
		}

		AddNode(node);
	}

	public void AddItemNode(GameEngineItemDefinition itemDefinition, int count)
	{
		GameEngineRewardPopupNode node = Instantiate(prefabRewardsNode.gameObject).GetComponent<GameEngineRewardPopupNode>();
		node.image.sprite = itemDefinition.itemSprite;
		node.label.text = itemDefinition.itemName;
		if (count > 1)
		{
			// A count of 3 for an item named X gives "3x X"; a single item shows the bare name.
			node.label.text = string.Empty + count + "x " + node.label.text;
		}

		AddNode(node);
	}

	public void AddNode(GameEngineRewardPopupNode node)
	{
		// Animated nodes start hidden and appear one after another: the node added at nodeCount n
		// waits n * 0.4 s, so the third node (nodeCount 2) starts at 0.8 s.
		if (enableAnimation)
		{
			node.Animate(nodeCount * 0.4f);
		}
		else
		{
			node.Show();
		}

		// Passing false keeps the node from holding its prefab world position, so it takes the
		// list's layout.
		node.transform.SetParent(listContent, false);

		nodeCount++;
	}

	/// <summary>
	/// Reads title, description and button from the reward's fields or, for a purchased item, from
	/// the RewardTitle, RewardDescription and RewardButton entries of its custom store data; absent
	/// values leave the text set earlier, normally the defaults from OnMenuOpening.
	/// </summary>
	public void SetMetadata()
	{
		if (reward != null)
		{
			if (reward.Title != null)
			{
				labelTitle.text = reward.Title;
			}

			if (reward.Description != null)
			{
				labelDescription.text = reward.Description;
			}

			if (reward.Button != null)
			{
				labelButton.text = reward.Button;
			}
		}
		else if (item != null)
		{
			string title;
			if (item.itemCustomStoreData.TryGetValue<string>("RewardTitle", out title))
			{
				labelTitle.text = title;
				labelTitle.gameObject.SetActive(true);
			}

			string description;
			if (item.itemCustomStoreData.TryGetValue<string>("RewardDescription", out description))
			{
				labelDescription.text = description;
				labelDescription.gameObject.SetActive(true);
			}


			string button;
			if (item.itemCustomStoreData.TryGetValue<string>("RewardButton", out button))
			{
				labelButton.text = button;
			}
		}

		// Visibility is decided by the text alone, so an empty title or description stays hidden
		// even after the store data branch activated it.
		labelDescription.gameObject.SetActive(!string.IsNullOrEmpty(labelDescription.text));
		labelTitle.gameObject.SetActive(!string.IsNullOrEmpty(labelTitle.text));
	}

	public void AddItemNodes(List<string> items)
	{
		if (items == null)
		{
			return;
		}

		// Works on a copy so the caller's list is not emptied. Each pass takes the first remaining
		// ID and removes all its copies, so ["a","b","a"] yields "2x a" then "b", in order of
		// first appearance.
		List<string> itemIDs = new List<string>(items);

		while (itemIDs.Count > 0)
		{
			string itemID = itemIDs[0];

			int count = itemIDs.RemoveAll(x => x == itemID);

			// IDs with no definition in Items are dropped without a node.
			GameEngineItemDefinition itemDefinition = Items.Instance.GetItemDefinitionByID(itemID);
			if (itemDefinition != null)
			{
				AddItemNode(itemDefinition, count);
			}
		}
	}

	public void ShowReward(GameEnginePlayerAccountReward reward_)
	{
		reward = reward_;
		item = null;

		PlayerAccount.Instance.WriteRewardEvent("RewardShow", "player_reward_show", reward.Id);

		// Clears nodes from a previous showing so contents don't pile up in the list.
		GameEngineMisc.DestroyChildGameObjects(listContent, true);

		if (reward.Currency != null)
		{
			foreach (var currency in reward.Currency)
			{
				string key = currency.Key;
				uint value = currency.Value;
				// Keys other than these four add no node.
				if (key == "CA")
				{
					AddCurrencyNode(imageCash, value, "CA");
				}

				if (key == "CN")
				{
					AddCurrencyNode(imageCoins, value, "CN");
				}

				if (key == "SP")
				{
					AddSpinNode(imageSpin, value);
				}

				if (key == "XP")
				{
					AddXPNode(imageXP, value);
				}
			}
		}

		AddItemNodes(reward.Items);

		SetMetadata();
	}

	public void ShowVirtualCurrency(string currency, uint amount)
	{
		reward = null;
		item = null;

		GameEngineMisc.DestroyChildGameObjects(listContent, true);

		if (currency == "CA")
		{
			AddCurrencyNode(imageCash, amount, "CA");
		}

		if (currency == "CN")
		{
			AddCurrencyNode(imageCoins,  amount, "CN");
		}

		if (currency == "SP")
		{
			AddSpinNode(imageSpin, amount);
		}

		if (currency == "XP")
		{
			AddXPNode(imageXP, amount);
		}

		SetMetadata();
	}

	public void ShowPurchasedItem(GameEngineItemDefinition item_)
	{
		item = item_;
		reward = null;

		PlayerAccount.Instance.WriteRewardEvent("RewardShow", "player_reward_show", item.itemID);

		GameEngineMisc.DestroyChildGameObjects(listContent, true);

		Dictionary<string, uint> bundledVirtualCurrencies = null;
		List<string> bundledItems = null;

		// Container contents win over bundle contents; an item with neither shows just itself as a
		// single item node.
		if (item.HasContainerContent())
		{
			bundledVirtualCurrencies = item._catalogItem.Container.VirtualCurrencyContents;
			bundledItems = item._catalogItem.Container.ItemContents;
		}
		else if (item.HasBundleContent())
		{
			bundledVirtualCurrencies = item._catalogItem.Bundle.BundledVirtualCurrencies;
			bundledItems = item._catalogItem.Bundle.BundledItems;
		}
		else
		{
			bundledVirtualCurrencies = null;
			bundledItems = new List<string>();
			bundledItems.Add(item.itemID);
		}

		if (bundledVirtualCurrencies != null)
		{
			foreach (var currency in bundledVirtualCurrencies)
			{
				string key = currency.Key;
				uint value = currency.Value;
				if (key == "CA")
				{
					AddCurrencyNode(imageCash, value, "CA");
				}
				if (key == "CN")
				{
					AddCurrencyNode(imageCoins, value, "CN");
				}
				if (key == "SP")
				{
					AddSpinNode(imageSpin, value);
				}
			}
		}

		AddItemNodes(bundledItems);

		SetMetadata();
	}

	public override void OnMenuOpening()
	{
		base.OnMenuOpening();

		// Resets labels before each opening so text from the previous popup doesn't carry over;
		// the button gets a fixed default label.
		labelTitle.text = string.Empty;
		labelDescription.text = string.Empty;
		labelTitle.gameObject.SetActive(false);
		labelDescription.gameObject.SetActive(false);
		labelButton.text = "完成";

		// Restarts the stagger so the first node of this opening has no delay.
		nodeCount = 0;

		enableAnimation = true;
	}

	public override void OnMenuOpen()
	{
		base.OnMenuOpen();

		// The sound plays only for animated openings.
		if (enableAnimation && audioClipAnimated != null)
		{
			GameEngineAudio.Instance.PlayOneShot(audioClipAnimated, true);
		}
	}

	public override void OnMenuOpened()
	{
		base.OnMenuOpened();
	}

	public override void OnMenuClosed()
	{
		base.OnMenuClosed();
	}

	public void OnActionClicked()
	{
		GameEngineAudio.Instance.Click();

		// A reward is consumed on the server via the ConsumeReward cloud script, keyed by its item
		// instance ID; the popup closes on success and failure alike, and only failure logs an
		// extra event. Other contents just close.
		if (reward != null)
		{
			ShowSpinner();

			PlayerAccount.Instance.WriteRewardEvent("RewardConsume", "player_reward_consume", reward.Id);
	        PlayerAccount.Instance.ExecuteCloudScript("ConsumeReward", new Dictionary<string, object>() { { "ItemInstanceID", reward.itemInstance.instanceId} }, (a, b) =>
	        {
	            HideSpinner();
	            menuManager.PopMenu();
	        }, (a) =>
	        {
	            HideSpinner();
	            menuManager.PopMenu();

	            PlayerAccount.Instance.WriteRewardEvent("RewardConsumeFailed", "player_reward_consume_failed", reward.Id);
	        });
		}
		else
		{
			menuManager.PopMenu();
		}
	}

	public override void UpdateAutoplay()
	{
		base.UpdateAutoplay();
		
		// Under autoplay, each call has a 5% chance of pressing the action button.
		if (Random.Range(0, 100) < 5)
        {
        	OnActionClicked();
        }
	}

	/// <summary>
	/// Appends a fixed 1000 cash node to whatever list is shown and refreshes the labels.
	/// </summary>
	public void AddCashCurrency()
    {
    	AddCurrencyNode(imageCash, 1000, "CA");
    	SetMetadata();
		Debug.Log("SetMetadata111SetMetadata88888888:");
    }
}
