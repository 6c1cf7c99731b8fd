/*
 * Forwards Unity's resize callback to the linked attribute bar so that its fill is recomputed for
 * the new width.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameEngineShopItemPanelAttributeFill : MonoBehaviour
{
    public GameEngineShopItemPanelAttribute attribute;

    public void OnRectTransformDimensionsChange()
    {
        attribute.UpdateValue();
    }
}
