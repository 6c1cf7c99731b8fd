/*
 * A skateboard shop entry that hides the inherited description label and reruns its layout when
 * the item is set or its rect changes size.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItemSkateboard : ShopItemPurchasable
{
    public RectTransform barSpeedFrame;
    public RectTransform barSpeedFill;

    public RectTransform barGroundFrame;
    public RectTransform barGroundFill;

    public RectTransform barAirFrame;
    public RectTransform barAirFill;

    public override void SetStoreItem(GameEngineStoreItem storeItem_)
    {
        base.SetStoreItem(storeItem_);

        labelDescription.gameObject.SetActive(false);

        UpdateLayout();
    }

    /// <summary>
    /// Unity can call this before SetStoreItem, which is why UpdateLayout checks for a missing
    /// item.
    /// </summary>
    void OnRectTransformDimensionsChange()
    {  
        UpdateLayout();
    }

    void UpdateLayout()
    {
        if(storeItem == null || GameEngineSingleton<Items>.Instance == null)
        {
            return;
        }
    }


}
