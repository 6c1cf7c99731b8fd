/*
 * A shop entry for a buyable item that fills its info panel, decides whether a rank requirement
 * locks it, and sizes stat bars inside a frame. Both overrides read the optional
 * itemCustomStoreData dictionary on the item definition, and the base ShowInfoPanel runs before
 * the labels are filled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopItemPurchasable : GameEngineShopItemPurchasable
{
    public Text labelInfoPanelHeader;
    public Text labelInfoPanelText;

    public override void ShowInfoPanel()
    {
        base.ShowInfoPanel();

        if(labelInfoPanelHeader != null)
        {
            // The header shows the item name in upper case.
            labelInfoPanelHeader.text = storeItem.itemDefinition.itemName.ToUpper();
        }

        if(labelInfoPanelText != null)
        {
            labelInfoPanelText.text = string.Empty;

            string infoText = storeItem.itemDefinition.itemInfo;

            // An "InfoText" entry in the custom store data replaces the definition's itemInfo, and
            // a null or empty result leaves the label blank.
            if(storeItem.itemDefinition.itemCustomStoreData != null 
                && storeItem.itemDefinition.itemCustomStoreData.ContainsKey("InfoText"))
            {
                infoText = (string)storeItem.itemDefinition.itemCustomStoreData["InfoText"];
            }

            if(!string.IsNullOrEmpty(infoText))
            {
                labelInfoPanelText.text = infoText;
            }
            else
            {
                labelInfoPanelText.text = string.Empty;
            }
        }
    }

    public override bool IsLocked()
    {
        if(storeItem.itemDefinition.itemCustomStoreData != null 
            && storeItem.itemDefinition.itemCustomStoreData.ContainsKey("Rank"))
        {
            // The rank is stored as a string and parsed, so a value that is not a number throws
            // here.
            int itemRank = int.Parse((string)storeItem.itemDefinition.itemCustomStoreData["Rank"]);
            int playerRank = GameEngineSingleton<PlayerAccount>.Instance.userProfile.rank;

            // The label text is set on every call with a Rank entry, even when the item turns out
            // to be unlocked.
            labelLockedText.text = "排名 " + itemRank;

            // Locked only while the player rank is below the item rank: item 5 with player 3 is
            // locked, and player 5 is not.
            return playerRank < itemRank ? true : false;
        }

        return false;
    }

    public void UpdateGraph(float min, float max, float v, RectTransform frame, RectTransform fill)
    {
        // The values are scaled by 100, and the target range runs from 15% of the frame width
        // (truncated to int) up to the full width, so a 200-wide frame gives 30 to 200.
        float newSize = GameEngineMath.ScaleValueWithSource(v*100, min*100, max*100, (int)(frame.rect.width/100.0*15.0), frame.rect.width);
        fill.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newSize);
    }
}
