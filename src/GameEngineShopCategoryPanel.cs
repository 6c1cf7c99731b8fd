/*
 * Shows one shop category: it stores the category, tints the panel's Image with the item's node
 * color and writes the category title into the first child Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameEngineShopCategoryPanel : MonoBehaviour {
    public GameEngineShopPanelCategory category;

    public void SetCategoryItem(GameEngineShopPanelCategory categoryItem,GameEngineItemDefinition item)
    {
        category = categoryItem;
        GetComponent<Image>().color = item.itemNodeColorOverride;
        GetComponentInChildren<Text>().text = categoryItem.categoryTitle;
    }
}
