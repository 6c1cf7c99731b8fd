using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One category tile of the shop overview (a Button with a CanvasGroup). MenuShop opens its panel
/// with the store and categories named here, and shows panelItemsAvailable when something in it
/// can be had now.
/// </summary>
public class ShopCategoryNode : MonoBehaviour
{
	public GameEngineShopPanel shopPanel;
	public string storeID;
	// Comma-separated item categories the panel shows.
	public string categories;
	public string headerText;
	public string headerTextSmall;
	public RectTransform panelItemsAvailable;
	// Items whose availability (e.g. a free item whose wait is over) lights the sign.
	public List<GameEngineItemDefinition> itemsForAvailableSign;
}
