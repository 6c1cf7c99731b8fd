/*
 * Runs the shop menu. The shop has a category overview of nodes, each of which opens a shop panel,
 * and two shared panels for currency and items. Awake gives both shared panels this menu, its
 * manager and callbacks for insufficient funds and item changes. Clicking a node goes to
 * ShowCategoryFromNode, and ShowCategoryFor and ShowCurrency find a node by category name; all
 * three begin with HideAll. Account-update and relogin handlers are attached once the menu has
 * opened and removed during closing, and both panels are cleaned after it has closed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MenuShop : Menu
{
	public ShopCategoryOverview shopCategoryOverview;

	public GameEngineShopPanel shopPanelCurrency;
	public GameEngineShopPanel showPanelItems;
	public Menu menuGameModeSelect;
	public Menu menuMain;
	public Text labelHeader, labelHeaderSmall;
	public Button buttonBack;

	public GameEngineShopCategoryPanel prefabCategoryItem;


	public float fadeNodesDelay = 0.03f;
	public float fadeNodesTime = 0.2f;

	public override void Awake ()
	{
		base.Awake ();

		shopPanelCurrency.menuManager = menuManager;
		shopPanelCurrency.menu = this;
		shopPanelCurrency.onInsufficientFunds = OnInsufficientFunds;
		shopPanelCurrency.onItemsChanged = OnItemsCoinsChanged;

		showPanelItems.menuManager = menuManager;
		showPanelItems.menu = this;
		showPanelItems.onInsufficientFunds = OnInsufficientFunds;
		showPanelItems.onItemsChanged = OnItemsChanged;

		// Each node's Button gets a listener that plays a click and opens that node. In C# 5 and
		// later, foreach gives a fresh node variable on each pass, so each lambda keeps its own
		// node.
		foreach (ShopCategoryNode node in shopCategoryOverview.shopCategoryNodes)
		{
			var nodeButton = node.gameObject.GetComponent<Button>();
			nodeButton.onClick.AddListener (delegate() {
				GameEngineSingleton<GameEngineAudio>.Instance.Click();
				ShowCategoryFromNode(node);
			});
		}
	}

	/// <summary>
	/// Deactivates every active node panel except the one named ShopPanelCurrency, which is set
	/// active again. Nodes with no shopPanel are skipped. After that, if the currency panel is
	/// showing, it is hidden and the overview is shown; otherwise the overview is hidden.
	/// </summary>
	public void HideAll()
	{
		foreach (ShopCategoryNode node in shopCategoryOverview.shopCategoryNodes)
		{
			if (node.shopPanel != null)
			{
				if (node.shopPanel.gameObject.activeSelf)
				{
					if (node.shopPanel.gameObject.name == "ShopPanelCurrency")
					{
						node.shopPanel.gameObject.SetActive(true);
					}
					else
					{
						node.shopPanel.gameObject.SetActive(false);
					}
				}
			}
		}

		if (shopPanelCurrency.gameObject.GetActive())
		{
			shopPanelCurrency.gameObject.SetActive(false);
			shopCategoryOverview.gameObject.SetActive(true);
		}
		else
		{
			shopCategoryOverview.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the overview with fixed headers, then handles each node that has an availability
	/// panel. The panel is switched off first, so it is shown again only if this visit finds
	/// something available.
	/// </summary>
	public void ShowCategories()
	{
		float accumFadeDelay = 0f;

		HideAll();
		shopCategoryOverview.gameObject.SetActive(true);
		labelHeader.text = "商店";
		labelHeaderSmall.text = "选择您的类别";

		foreach (ShopCategoryNode node in shopCategoryOverview.shopCategoryNodes)
		{
			if (node.panelItemsAvailable != null)
			{
				node.panelItemsAvailable.gameObject.SetActive(false);

				// The alpha is set to 0 first so that the iTween fade to 1 runs over fadeNodesTime
				// after fadeNodesDelay. When fadeNodesTime is 0, the node keeps its current alpha
				// and is not tweened.
				if (fadeNodesTime != 0)
				{
					node.gameObject.GetComponent<CanvasGroup>().alpha = 0.0f;
					iTween.CanvasTo(node.gameObject, iTween.Hash("alpha", 1.0f, "time", fadeNodesTime, "delay", fadeNodesDelay));

					accumFadeDelay += fadeNodesDelay;
				}

				// The sign shows if the account can buy any item in this node's store with cash
				// virtual currency. It also shows if any listed item has availableInSeconds equal
				// to 0, and the loop stops at the first such item.
				var items = new List<string>(); items.Add(node.storeID);
				if (GameEngineSingleton<PlayerAccount>.Instance.CanPurchaseAnyItemWithCashVirtualCurrency(items))
				{
					node.panelItemsAvailable.gameObject.SetActive(true);
				}

				if (node.itemsForAvailableSign != null)
				{
					foreach (var item in node.itemsForAvailableSign)
					{
						if (item.availableInSeconds == 0)
						{
							node.panelItemsAvailable.gameObject.SetActive(true);
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Expects a non-null node.shopPanel, because its name is read without a check. The panel named
	/// ShopPanelCurrency is hidden and the overview kept. Any other panel is shown, takes the
	/// node's header texts, selects the node's store and is rebuilt from the node's categories.
	/// </summary>
	public void ShowCategoryFromNode(ShopCategoryNode node)
	{
		HideAll();
		if (node.shopPanel.gameObject.name == "ShopPanelCurrency" || node.shopPanel.gameObject.name == "ShopPanelCurrency") 
		{
			node.shopPanel.gameObject.SetActive (false);
			shopCategoryOverview.gameObject.SetActive(true);
			Debug.Log ("Close:=>ShowCategroyFromNode111111111111");
		} 
		else 
		{


			node.shopPanel.gameObject.SetActive (true);
			labelHeader.text = node.headerText;
			labelHeaderSmall.text = node.headerTextSmall;

			node.shopPanel.SelectStore (node.storeID);
			node.shopPanel.Rebuild (node.categories);

			Debug.Log ("Close:=>ShowCategroyFromNode222222222222222222222");
		}
	}

	/// <summary>
	/// Opens the first node whose comma-separated categories match the given name. If no node
	/// matches, whatever HideAll left in place stays.
	/// </summary>
	public void ShowCategoryFor(string category)
	{
		HideAll();

		foreach (ShopCategoryNode node in shopCategoryOverview.shopCategoryNodes)
		{

			if (GameEngineMisc.CommaSeparatedStringMatches(node.categories, category))
			{
				ShowCategoryFromNode(node);
				break;
			}
		}
	}

	/// <summary>
	/// Currency code CN opens Coins and CA opens Cash; any other code only runs HideAll. A non-null
	/// subHeaderText is written after the category has set its own small header, so it replaces
	/// that header.
	/// </summary>
	public void ShowCurrency(string currency, string subHeaderText = null)
	{
		HideAll ();

		if (currency == "CN")
		{
			ShowCategoryFor("Coins");
		}
		else if (currency == "CA")
		{
			ShowCategoryFor("Cash");
		}

		if (subHeaderText != null)
		{
			labelHeaderSmall.text = subHeaderText;
		}
	}

	/// <summary>
	/// Rebuilding the overview on opening means every visit starts at the category list.
	/// </summary>
	public override void OnMenuOpening()
	{
		base.OnMenuOpening ();
		ShowCategories ();
	}

	public override void OnMenuOpen()
	{

		GameEngineSingleton<Items>.Instance.AccountForReward(RewardConditionType.OpenedRewardMenu);

		base.OnMenuOpen ();


	}

	/// <summary>
	/// Only the account-update handler is removed here; the relogin handler is removed in
	/// OnMenuClosing.
	/// </summary>
	public override void OnMenuClose()
	{
		PlayerAccount.onAccountInfoUpdated -= OnAccountInfoUpdated;

		base.OnMenuClose ();
	}

	public override void OnMenuClosed()
	{
		showPanelItems.Clean ();
		shopPanelCurrency.Clean ();

		base.OnMenuClosed ();
	}


	public override void OnMenuClosing()
	{
		base.OnMenuClosing();
		PlayerAccount.onReLoginRequired -= OnReLoginRequired;
	}
	/// <summary>
	/// A relogin starts only while this menu is open, is the manager's current menu and has no
	/// spinner showing. A relogin event that arrives behind another menu or during a pending call
	/// is ignored.
	/// </summary>
	public void OnReLoginRequired()
	{
		if (IsOpen == true && menuManager.CurrentMenu == this && spinnerActive == false)
		{
			GameEngineSingleton<PlayerAccount>.Instance.Relogin (menuManager, menuMain);
		}
	}

	public override void OnMenuOpened()
	{
		base.OnMenuOpened ();

		PlayerAccount.onAccountInfoUpdated += OnAccountInfoUpdated;
		PlayerAccount.onReLoginRequired += OnReLoginRequired;
	}

	public override void UpdateAutoplay()
	{
		base.UpdateAutoplay ();

		// Random.Range(0, 100) returns 0 to 99, so each autoplay update has a 5 in 100 chance of
		// pressing back.
		if (Random.Range (0, 100) < 5)
		{
			OnBackClicked ();
		}
	}

	/// <summary>
	/// Both panels refresh their items, whichever one is on screen.
	/// </summary>
	public void OnAccountInfoUpdated()
	{
		showPanelItems.UpdateItems ();
		shopPanelCurrency.UpdateItems ();
	}

	public void OnBackClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click();

		// Back from the overview leaves the menu; back from any category returns to the overview.
		if (shopCategoryOverview.gameObject.activeSelf)
		{
			menuManager.BackMenu();
		}
		else
		{
			ShowCategories ();
		}
	}

	public void OnInsufficientFunds(GameEngineShopItem item, string currency)
	{
		ShowCurrency(currency, "INSUFFICIENT COINS");
	}

	public void SimulateReward(int type)
	{
	}

	/// <summary>
	/// Runs only while the items panel is active and enabled. After navigation is rebuilt, down
	/// leads to the back button. The first Mathf.Min(4, count) entries of the first category
	/// navigate up to the back button; with 6 entries, only indices 0 to 3 are linked.
	/// </summary>
	public void OnItemsChanged()
	{
		if (!showPanelItems.isActiveAndEnabled)
			return;

		showPanelItems.RebuildNavigation ();

		showPanelItems.scrollView.SetNavigationDown(buttonBack.transform, 0);
		if (showPanelItems.categories.Count > 0)
		{
			for (int i = 0; i < Mathf.Min(4, showPanelItems.categories[0].Count); i++) 
			{
				showPanelItems.scrollView.SetNavigationUp(showPanelItems.categories[0][i].transform, buttonBack);
			}
		}
	}

	/// <summary>
	/// Same wiring as OnItemsChanged for the currency panel: down leads to back, and up from index
	/// 0 leads to back.
	/// </summary>
	public void OnItemsCoinsChanged()
	{
		if (!shopPanelCurrency.isActiveAndEnabled)
			return;

		shopPanelCurrency.RebuildNavigation ();

		shopPanelCurrency.scrollView.SetNavigationDown(buttonBack.transform, 0);
		shopPanelCurrency.scrollView.SetNavigationUp(0, buttonBack);
	}

	/// <summary>
	/// Pushes the reward popup, then sets one title and description for items in category Coins or
	/// Cash and another for every other category. Animation is turned off before ShowPurchasedItem
	/// displays the definition.
	/// </summary>
	public void OnItemPurchased(GameEngineShopItem item)
	{
		menuManager.PushMenu (menuManager.menuRewardPopup);
		switch (item.storeItem.itemDefinition.itemCategory)
		{
		case "Coins":
		case "Cash":
			menuManager.menuRewardPopup.labelTitle.text = "平衡皮条客!";
			menuManager.menuRewardPopup.labelDescription.text = "现在让我们在商品店买些很棒的东西!";
			break;
		
		default:
			menuManager.menuRewardPopup.labelTitle.text = "你明白了";
			menuManager.menuRewardPopup.labelDescription.text = "让我们摇滚接下来的战斗!";
			break;
		}

		menuManager.menuRewardPopup.enableAnimation = false;
		menuManager.menuRewardPopup.ShowPurchasedItem (item.storeItem.itemDefinition);
	}
}
