/*
 * A trick entry that fills a trick info panel in place of the base one.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItemTrick : ShopItemPurchasable
{
    public override void ShowInfoPanel()
    {
        // The base ShowInfoPanel is not called, the cast needs a TrickDefinition, and panelInfo
        // must carry a PanelInfoTrick.
        panelInfo.GetComponent<PanelInfoTrick>().Rebuild((TrickDefinition)storeItem.itemDefinition);
    }
}
