/*
 * Builds a scrolling shop list from the current store's items. Awake clears the content and picks
 * the store named by initialStoreID. Rebuild then creates one node per visible item that has a
 * prefab, and adds a category header wherever an item starts a new run of a category listed in
 * categoriesList. Every node is tracked in items and, once a header exists, in that header's list
 * inside categories, which RebuildNavigation reads to wire grid focus links. Nodes report back
 * through onUpdate, OnProductPurchased and OnInsufficientFunds, and a rebuild with a store, or a
 * refresh, ends by raising onItemsChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class GameEngineShopPanel : MonoBehaviour {
	public GameEngineScrollView scrollView;
	public ScrollRect scrollRect;
	public Action<GameEngineShopItem, string> onInsufficientFunds;
	public Action onItemsChanged;

	public string initialStoreID;
	public GameEngineStore store;
	public List<GameEngineShopPanelCategory> categoriesList;
	public List<GameEngineShopItem> items;
	public List<GameEngineShopItem> focusableItems;

	/// <summary>
	/// One list per category header, in the order the headers were created; RebuildNavigation
	/// treats each list as a separate grid block with its own rows.
	/// </summary>
	public List<List<GameEngineShopItem>> categories;

	[HideInInspector]
	public Menu menu;
	[HideInInspector]
	public GameEngineMenuManager menuManager;
	

	public bool isGridLayout;
	public int gridColumns;

	/// <summary>
	/// Stagger step: each header or item node starts its fade this many seconds after the node
	/// before it.
	/// </summary>
	public float fadeNodesDelay = 0.03f;
	/// <summary>
	/// Fade duration per node; zero skips both setting alpha to 0 and the tween, so nodes appear at
	/// once.
	/// </summary>
	public float fadeNodesTime = 0.2f;
	/// <summary>
	/// Selecting a store creates no nodes; the list stays empty until Rebuild is called.
	/// </summary>
	public void Awake()
	{
		Clean ();

		SelectStore(initialStoreID);
	}

	/// <summary>
	/// A null or empty ID leaves store null, so a later Rebuild clears the content and builds
	/// nothing, without raising onItemsChanged.
	/// </summary>
	public virtual void SelectStore(string storeID)
	{
		store = null;
		
		if (!string.IsNullOrEmpty(storeID))
		{
			store = GameEngineSingleton<PlayerAccount>.Instance.GetStore(storeID);
		}
	}	

	/// <summary>
	/// Destroys the children under the scroll content and replaces the tracking lists with new
	/// empty ones, so lists handed out earlier keep their old entries.
	/// </summary>
	public virtual void Clean()
	{
		GameEngineMisc.DestroyChildGameObjects (scrollRect.content.transform, true, true, true);

		categories = new List<List<GameEngineShopItem>> ();
		items 	   = new List<GameEngineShopItem> ();
		focusableItems = new List<GameEngineShopItem> ();

	}
	

	/// <summary>
	/// filterCategories is a comma-separated set matched against each item's category; null or
	/// empty keeps every category. Store order is kept, so a header appears only where the category
	/// changes between kept items: a category split by another one in store order gets two headers
	/// and two lists.
	/// </summary>
	public virtual void Rebuild(string filterCategories)
	{
		GameEngineShopCategoryPanel currentCategory = null;
		List<GameEngineShopItem> currentCategoryItems = null;

		// Running fade delay shared by headers and items: with fadeNodesDelay 0.03 the first node
		// starts at 0, the second at 0.03 and the third at 0.06.
		float delay = 0;

		Clean ();
		
		if (store != null) 
		{
			foreach (GameEngineStoreItem storeItem in store.storeItems)
			{
				if (storeItem.itemDefinition.prefabNodeItem != null) 		//	If item does not have a valid prefab assigned, do not add it
				{
					if (string.IsNullOrEmpty(filterCategories) || GameEngineMisc.CommaSeparatedStringMatches(filterCategories, storeItem.itemDefinition.itemCategory))	//	Filter items by category
					{
						if (storeItem.itemDefinition.DisabledByFilterRules () == false && storeItem.visible) {
							string itemCategory = storeItem.itemDefinition.itemCategory;

							// Without a categoriesList no headers are made and categories stays
							// empty, so grid navigation has no blocks to link.
							if (categoriesList != null && categoriesList.Count > 0) {
							

								foreach (GameEngineShopPanelCategory category in categoriesList) {
									if (category.categoryName == itemCategory) {
										// Consecutive items of the same category share the header
										// already built.
										if (currentCategory == null || currentCategory.category.categoryName != itemCategory) {
											currentCategory = GameObject.Instantiate (category.prefabCategoryPanel.gameObject, scrollRect.content, false).GetComponent<GameEngineShopCategoryPanel> ();
											currentCategory.gameObject.SetActive (true);
											currentCategory.SetCategoryItem (category, storeItem.itemDefinition);
											 
											currentCategoryItems = new List<GameEngineShopItem> ();
											categories.Add (currentCategoryItems);


											if (fadeNodesTime != 0) {
												currentCategory.GetComponent<CanvasGroup> ().alpha = 0;
												iTween.CanvasTo (currentCategory.gameObject, iTween.Hash ("alpha", 1f, "time", fadeNodesTime, "delay", delay));
												delay += fadeNodesDelay;
											}

											// Stops at the first matching entry so one item never
											// creates two headers.
											break;
										}
									}
								}
							}

							GameEngineShopItem item = null;

							item = GameObject.Instantiate (storeItem.itemDefinition.prefabNodeItem.gameObject, scrollRect.content, false).GetComponent<GameEngineShopItem> ();

							item.name = "" + storeItem.itemDefinition.itemCategory + "_" + storeItem.itemDefinition.itemName;


							// An item whose category has no entry in categoriesList joins the list
							// of the most recent header, or no list if none has been made yet.
							if (currentCategoryItems != null) {
								currentCategoryItems.Add (item);
							}

							items.Add (item);
							item.gameObject.SetActive (true);
							item.panelItems = this;
							item.SetStoreItem (storeItem);
						
							
							// Any node's update event refreshes every node in the panel, not only
							// that node.
							item.onUpdate += UpdateItems;




							if (fadeNodesTime != 0) {
								item.GetComponent<CanvasGroup> ().alpha = 0;
								iTween.CanvasTo (item.gameObject, iTween.Hash ("alpha", 1f, "time", fadeNodesTime, "delay", delay));
								delay += fadeNodesDelay;
							}
						}
					}
				}
			}
			
			scrollView.Scroll (GameEngineScrollView.ScrollTo.Top, false);

			GameEngineSingleton<Items>.Instance.isNewRewardAvailable = false;


			OnItemsChanged();
		}

	}
	
	
	virtual public void OnItemsChanged()
	{
		if(onItemsChanged != null)
			onItemsChanged();
			
	}
	
	/// <summary>
	/// Matches nodes by reference to the given store item, so only nodes built from that exact
	/// object are updated.
	/// </summary>
	virtual public void UpdateItemActiveState(GameEngineStoreItem storeItem)
	{
		foreach (Transform item in scrollRect.content.transform) 
		{
			GameEngineShopItem shopItem = item.GetComponent<GameEngineShopItem>();
			
			if(shopItem != null && shopItem.storeItem == storeItem)
			{
				shopItem.UpdateActiveState();
			}
		}
	}
	
	/// <summary>
	/// Reapplies each node's own store item so it redraws, skipping children without a
	/// GameEngineShopItem or without item data.
	/// </summary>
	virtual public void UpdateItems()
	{
		if(scrollRect != null && scrollRect.content != null && scrollRect.content.transform != null)
		{
			foreach (Transform item in scrollRect.content.transform) 
			{
				GameEngineShopItem shopItem = item.GetComponent<GameEngineShopItem>();
				
				if(shopItem != null && shopItem.storeItem != null && shopItem.storeItem.itemDefinition != null)
				{
					shopItem.SetStoreItem(shopItem.storeItem);
				}
			}

			OnItemsChanged();
		}
	}

	//	Handle redraw after purchasing products
	virtual public void OnProductPurchased(string productId){
		// Invoke finds the method by its name, so renaming UpdateItems silently stops this
		// one-second delayed refresh.
		Invoke ("UpdateItems", 1f);
	}

	//	Handle insufficient funds
	virtual public void OnInsufficientFunds(GameEngineShopItem item, string currency){
		if (onInsufficientFunds != null) {
			onInsufficientFunds (item, currency);
		}
	}

	
	
	/// <summary>
	/// Call after Rebuild. The grid branch reads categories and needs gridColumns above zero,
	/// because the modulo and division below throw on zero.
	/// </summary>
	public void RebuildNavigation()
	{

		if (isGridLayout == false) {
			scrollView.RebuildNavigation ();
		} else {
			scrollView.RebuildFocusableNodesList ();

			for(int c=0;c<categories.Count;c++) {

				List<GameEngineShopItem> prevCategory = null;
				List<GameEngineShopItem> nextCategory = null;


				List<GameEngineShopItem> category = categories [c];

				if (c > 0) {
					prevCategory = categories [c - 1];

				}
				if (c < categories.Count - 1) {
					nextCategory = categories [c + 1];
				}

				for (int i = 0; i < category.Count; i++) {
					// Rows are gridColumns items wide; up and down move by gridColumns,
					// clamped to the first and last item of the category.
					scrollView.SetNavigationUp (category [i].transform, category [Math.Max (0, i - gridColumns)].GetFocusable (false));
					scrollView.SetNavigationDown (category [i].transform, category [Math.Min (category.Count - 1, i + gridColumns)].GetFocusable (false));

					int row = i % gridColumns;

					int rowRight = (i + 1) % gridColumns;
					// For i = 0, (i - 1) % gridColumns is -1 in C#, so row 0 never gets a left link
					// and row ends never get a right link, keeping left and right inside one row.
					int rowLeft = (i - 1) % gridColumns;
					if (rowRight > row) {
						scrollView.SetNavigationRight (category [i].transform, category [Math.Min (category.Count - 1, i + 1)].GetFocusable (false));
					}
					if (rowLeft < row) {
						scrollView.SetNavigationLeft (category [i].transform, category [Math.Max (0, i - 1)].GetFocusable (false));
					}
				}
				if (prevCategory != null) {
					for (int i = 0; i < Math.Min(category.Count, gridColumns); i++) {
						// The top row links up to the same column of the previous category's last
						// row, clamped to its last item. With four columns and 6 previous items the
						// last row starts at 4, so column 3 goes to index 5.
						scrollView.SetNavigationUp (category [i].transform, prevCategory [Math.Min ((prevCategory.Count-1) / gridColumns * gridColumns + i, prevCategory.Count-1)].GetFocusable (false));
					}
				}
				if (nextCategory != null) {
					// Walks only the last row: with four columns and 10 items it starts at 8 and stops
					// at 10, and each column links down to the same column of the next category's
					// first row, clamped to its last item.
					for (int i = (category.Count - 1) / gridColumns * gridColumns; i < Math.Min((category.Count - 1) / gridColumns * gridColumns + gridColumns, category.Count); i++) {
						scrollView.SetNavigationDown (category [i].transform, nextCategory [Math.Min (i - (category.Count - 1) / gridColumns * gridColumns, nextCategory.Count - 1)].GetFocusable (false));
					}

				}
			}

		}
	}

//  Purchase item from shop panel that displays item (avoids refresh on panel)
	public bool PurchaseItem(GameEngineStoreItem storeItem, GameEngineStoreItem storeItemOriginal)
	{
		// Returns true after handing the new store item to the first child whose item ID matches;
		// false means no node shows that item. Children without a GameEngineShopItem are skipped.
		foreach(Transform pi in scrollRect.content.transform)
		{
			GameEngineShopItem item = pi.GetComponent<GameEngineShopItem> ();
			if (item != null && item.storeItem.itemDefinition.itemID == storeItem.itemDefinition.itemID) 
			{
				item.PurchaseOverride (storeItem);
				return true;
			}
		}
		return false;
	}

}

/// <summary>
/// One header definition: items whose category equals categoryName get an instance of
/// prefabCategoryPanel placed before them.
/// </summary>
[System.Serializable]
public class GameEngineShopPanelCategory
{
	public string categoryName;
	public string categoryTitle;
	public GameEngineShopCategoryPanel prefabCategoryPanel;
}
