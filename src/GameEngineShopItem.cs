/*
 * Displays one store item in a shop list. SetStoreItem stores the item, fills the name,
 * description and preview from its definition, activates the object, then shows up to two sales
 * badges. The info panel starts hidden and is toggled by OnInfoClicked. Several empty virtual
 * methods and onUpdate let subclasses and the owning panel add behavior.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameEngineShopItem : GameEngineFocusableSelect {
    [Header("Representation")]
    public Image imagePreview;
    public Text labelName;
    public Text labelDescription;
    public Text labelImageText;

    public Image imageBackround;

    [Header("Sales representation")]
    public Text labelSalesText;
    public RectTransform panelSalesText;

    public Text labelSalesText2;
    public RectTransform panelSalesText2;

    [Header("Usable count")]
    public Text labelUsageLeft;
    public bool showEmptyUsage;

    [Header("Item info panel")]
    public RectTransform panelInfo;

    public Button buttonForFocusNavigation;
    public Button buttonAction;
    
    [HideInInspector]public GameEngineStoreItem storeItem;
    [HideInInspector]public GameEngineShopPanel panelItems;
    public delegate void onUpdateDelegate();
    public onUpdateDelegate onUpdate;

    public virtual void Awake()
    {
        if (panelInfo!=null)
        {
            // The info panel starts closed, so the first OnInfoClicked opens it.
            panelInfo.gameObject.SetActive(false);
        }
    }

    public virtual void UpdateRepresentation()
    {
        if (imageBackround!=null)
        {
            imageBackround.color = storeItem.itemDefinition.itemNodeColorOverride;
        }
        labelName.text = storeItem.itemDefinition.itemName.ToUpper();
        labelDescription.text = storeItem.itemDefinition.itemDescription;
        // An empty description is always hidden. Otherwise the definition's
        // showItemDescriptionInShop flag decides.
        if (string.IsNullOrEmpty(labelDescription.text))
        {
            labelDescription.gameObject.SetActive(false);
        }
        else
        {
            labelDescription.gameObject.SetActive(storeItem.itemDefinition.showItemDescriptionInShop);
        }

        // Hidden first, so a reused item does not keep text from a previous item. If itemSprite is
        // null, the preview sprite keeps whatever it had.
        labelImageText.gameObject.SetActive(false);
        if (storeItem.itemDefinition.itemSprite!=null)
        {
           imagePreview.sprite = storeItem.itemDefinition.itemSprite;
            if (!string.IsNullOrEmpty(storeItem.itemDefinition.itemSpriteText))
            {
                labelImageText.text =storeItem.itemDefinition.itemSpriteText;
                labelImageText.color = storeItem.itemDefinition.itemSpriteTextColor;
                labelImageText.gameObject.SetActive(true);
            }
        }
        

	}

    public virtual void UpdateSalesText()
    {
        panelSalesText.gameObject.SetActive(false);

        string finalSalesText = string.Empty;
        if ((storeItem.itemDefinition.itemCustomStoreData != null) && (storeItem.itemDefinition.itemCustomStoreData.ContainsKey("SalesText")))
        {
            finalSalesText =storeItem.itemDefinition.itemCustomStoreData["SalesText"].ToString();
        }
        // The store item's own customData is read after the definition's data, so its SalesText
        // wins when both have one. If neither has text, the badge stays hidden.
        if ((storeItem.customData != null) && (storeItem.customData.ContainsKey("SalesText")))
        {
            finalSalesText = storeItem.customData["SalesText"].ToString();
        }

        if (!string.IsNullOrEmpty(finalSalesText))
        {
            labelSalesText.text = finalSalesText;
            panelSalesText.gameObject.SetActive(true);
        }

        
        // The second badge is optional and is only handled when its panel is assigned.
        if (panelSalesText2 != null)
        {
            finalSalesText = string.Empty;
            panelSalesText2.gameObject.SetActive(false);
            if ((storeItem.itemDefinition.itemCustomStoreData != null) && (storeItem.itemDefinition.itemCustomStoreData.ContainsKey("SalesText2")))
            {
                finalSalesText = storeItem.itemDefinition.itemCustomStoreData["SalesText2"].ToString();
            }
            if ((storeItem.customData != null) && (storeItem.customData.ContainsKey("SalesText2")))
            {
                finalSalesText = storeItem.customData["SalesText2"].ToString();
            }

            if (!string.IsNullOrEmpty(finalSalesText))
            {
                labelSalesText2.text = finalSalesText;
                panelSalesText2.gameObject.SetActive(true);
            }
        }
    }

    public virtual void SetStoreItem(GameEngineStoreItem storeItem_)
    {
        storeItem = storeItem_;
        UpdateRepresentation();
        // The object is activated after the labels are filled and before the badges are set.
        gameObject.SetActive(true);
        UpdateSalesText();
    }

    public override Selectable GetFocusable(bool ifActiveOnly=false)
    {
        if (ifActiveOnly)
        {
            if (GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject!=buttonAction) return null;
            if (GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject.activeSelf) return null;
        }
        return buttonAction;
    }

    public virtual void UpdateFocusable()
    {
        // The selection moves only when GetFocusable returns a control for the active-only check.
        Selectable selectable = GetFocusable(true);
        if (selectable != null)
        {
            GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = selectable.gameObject;
        }
    }

    public virtual void UpdateActiveState()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void UpdateAllItems()
    {
        // This notifies whoever subscribed to onUpdate. Nothing happens if no one has.
        if (onUpdate!=null)
           onUpdate();
    }

    public void OnInfoClicked()
    {
        if (panelInfo==null) return;
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        if (!panelInfo.gameObject.activeSelf)
        {
            panelInfo.gameObject.SetActive(true);
            // ShowInfoPanel runs after activation, so subclasses fill a panel that is already
            // visible.
            ShowInfoPanel();
        }
        else
        {
            panelInfo.gameObject.SetActive(false);
        }
    }

    public virtual void ShowInfoPanel()
    {
        
    }

    /// <summary>
    /// An empty hook that subclasses can override to handle buying this item differently.
    /// </summary>
    public virtual void PurchaseOverride(GameEngineStoreItem storeItem)
    {

    }
}
