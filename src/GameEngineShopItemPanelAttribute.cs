/*
 * Renders one attribute bar for an item: a label with the upper-cased attribute name, and a fill
 * whose width places the attribute's value between the minimum and maximum that Items reports for
 * that item and attribute. SetAttribute must run before UpdateValue.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameEngineShopItemPanelAttribute : MonoBehaviour
{
    public Text			label;

    public RectTransform    rectFrame;
    public RectTransform    rectFill;

    GameEngineItemAttribute				attribute_;
    GameEngineItemDefinition			itemDefinition_;

    public void SetAttribute (GameEngineItemAttribute attribute, GameEngineItemDefinition itemDefinition)
    {
        attribute_ = attribute;
        itemDefinition_ = itemDefinition;
        label.text = attribute.name.ToUpper();
    }

    /// <summary>
    /// All three values are multiplied by 100 before scaling. The target range runs from 15% of the
    /// frame width, truncated to an int, up to the full width; for a 200 px frame that is 30 to
    /// 200.
    /// </summary>
    void UpdateGraph(float min, float max, float v, RectTransform frame, RectTransform fill)
    {
        float value = GameEngineMath.ScaleValueWithSource(v * 100.0f, min * 100.0f, max * 100.0f, (int)((frame.rect.width / 100.0) * 15.0), frame.rect.width);

        fill.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, value);
    }

    public void UpdateValue ()
    {
        // Returns quietly when the bar is not set up yet, for example on a resize event that
        // arrives before SetAttribute.
        if (itemDefinition_ == null || attribute_ == null || GameEngineSingleton<Items>.Instance == null)
            return;

        float max, min;

        GameEngineSingleton<Items>.Instance.GetMinMaxForItemAndAttribute(itemDefinition_, attribute_, out min, out max);
        UpdateGraph(min, max, attribute_.value, rectFrame, rectFill);
    }
}
