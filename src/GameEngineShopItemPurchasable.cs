/*
 * Shop tile for items bought with real or virtual currency. SetStoreItem hides the lock panel,
 * stops any expiry timer, rebuilds the buttons, and recreates the attribute bars. UpdateButtons
 * shows either an owned marker or a purchase button, then fills the consumable button with
 * remaining uses, expiry, or a purchase hint. Expiring items tick every half second through
 * UpdateExpireTime, which rebuilds the buttons once the time has run out. The purchase paths call
 * PlayerAccount.PurchaseItem: on success they rerun SetStoreItem and notify MenuShop, and on
 * insufficient funds they pass the currency ID to the items panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameEngineShopItemPurchasable : GameEngineShopItem
{
    [Header("Purchase Button")]
    public GameEngineShopItemPurchasableButton	buttonPurchase;
    public GameEngineShopItemPurchasableButton	buttonConsumable;
    public GameEngineShopItemPurchasableButton	buttonOwn;

    /// <summary>
    /// UpdateButtons hides every entry here before deciding which buttons to show.
    /// </summary>
    public GameEngineShopItemPurchasableButton[]            buttons;

    [Header("Attributes")]
    public RectTransform                    panelAttributes;
    /// <summary>
    /// Instantiated once under panelAttributes for each attribute whose display flag is set.
    /// </summary>
    public GameEngineShopItemPanelAttribute panelAttributePrefab;

    [Header("Lock")]
    public RectTransform                    panelLocked;
    public Text                             labelLockedText;
    /// <summary>
    /// Found by name every frame in Update, and refreshed at the end of OnPurchaseClicked.
    /// </summary>
    public MenuHeader menuHeader_;

    /// <summary>
    /// CancelInvoke runs before UpdateButtons because SetExpire restarts the timer only for items
    /// that still expire; an item that no longer expires would otherwise keep ticking.
    /// </summary>
    override public void SetStoreItem(GameEngineStoreItem storeItem_)
    {
        base.SetStoreItem(storeItem_);
        if (panelLocked != null)
            panelLocked.gameObject.SetActive(false);

        CancelInvoke("UpdateExpireTime");
        UpdateButtons();
        CreateAttributes();
        UpdateFocusable();
    }

    /// <summary>
    /// Refreshes each bar under panelAttributes. It is skipped when the panel is missing or empty,
    /// or when no item is set.
    /// </summary>
    void UpdateAttributes ()
    {
        if (panelAttributes == null || panelAttributes.transform.childCount == 0 || storeItem == null)
            return;
        
        foreach (Transform child in panelAttributes.transform) 
        {
            GameEngineShopItemPanelAttribute attribute = child.GetComponent<GameEngineShopItemPanelAttribute>();
            attribute.UpdateValue();
        }
    }

    /// <summary>
    /// Destroys the existing bars first, so calling it again does not duplicate them. A null
    /// attribute list leaves the panel empty.
    /// </summary>
    public void CreateAttributes()
    {
        // Show attributes
        if (panelAttributes == null)
            return;

        GameEngineMisc.DestroyChildGameObjects(panelAttributes, true, true, true);

        if (storeItem.itemDefinition.attributes != null)
        {
            foreach (GameEngineItemAttribute attribute in storeItem.itemDefinition.attributes)
            {
                if (attribute.display == false)
                    continue;

                GameEngineShopItemPanelAttribute panelAttribute = (GameObject.Instantiate(panelAttributePrefab.gameObject, panelAttributes.transform) as GameObject).GetComponent<GameEngineShopItemPanelAttribute>();

                panelAttribute.SetAttribute(attribute, storeItem.itemDefinition);
            }
        } 
    }

    /// <summary>
    /// Order matters. The purchase button is considered only if the owned marker stayed hidden.
    /// SetUses and SetExpire may then show the consumable button. The purchase hint is used only if
    /// neither of them did; for example, an item with 3 uses left shows the uses text, not the
    /// hint.
    /// </summary>
    public void UpdateButtons()
    {
        // Remove previous state
        foreach (GameEngineShopItemPurchasableButton button in buttons)
        {
            button.gameObject.SetActive(false);
        }             

        EnableOwningButton();

        if (buttonOwn.gameObject.activeSelf == false)
            EnablePurchaseButton();

        SetUses ();
        SetExpire();

        if (buttonConsumable != null && buttonConsumable.labelHint != null)    
        {
            if (buttonConsumable.gameObject.activeSelf == false && string.IsNullOrEmpty(storeItem.itemDefinition.purchaseHint) == false)
            {
                buttonConsumable.gameObject.SetActive(true);
                buttonConsumable.labelHint.text = storeItem.itemDefinition.purchaseHint;
            }
        }
    }

    /// <summary>
    /// The owned marker needs both conditions: the item can no longer be purchased, and the maximum
    /// count is owned.
    /// </summary>
    public void EnableOwningButton ()
    {
        if (storeItem.CanPurchaseItem() == false && storeItem.IsMaxiumumOwned() == true && buttonOwn != null)
        {
            buttonOwn.gameObject.SetActive(true);
            buttonOwn.labelHint.text = "拥有";
        }
    }

    /// <summary>
    /// Starts each call by restoring full alpha and hiding the hint and price. A real-currency
    /// price wins over a virtual one. After that there are four outcomes: a purchasable item shows
    /// the button; a locked item shows the lock panel and keeps the button hidden; an unfundable
    /// item shows the button dimmed to half alpha; anything else leaves the button hidden.
    /// </summary>
    public void EnablePurchaseButton ()
    {
        if (buttonPurchase.canvasGroup != null)
            buttonPurchase.canvasGroup.alpha = 1.0f;

        if (buttonPurchase.labelHint != null)
            buttonPurchase.labelHint.gameObject.SetActive (false);

        if (buttonPurchase.price != null)
            buttonPurchase.price.gameObject.SetActive (false);

        if (storeItem.IsPurchasableWithRealCurrency() && buttonPurchase.price != null)
        {
            buttonPurchase.price.SetRealCurrencyForInApp (storeItem.itemDefinition.GetInAppItem());
            buttonPurchase.price.gameObject.SetActive (true);     
        }
        else if (storeItem.IsPurchasableWithVirtualCurrency() && buttonPurchase.price != null)
        {
            buttonPurchase.price.SetVirtualCurrency(storeItem.prices.purchaseCurrencyID, storeItem.prices.purchasePrice);
            buttonPurchase.price.gameObject.SetActive (true);     
        }

        // Only show the template if there's a price (means there's uses left)
        if (buttonPurchase.price.gameObject.activeSelf == true)
        {
            // #COUNT# is replaced with GetPurchasableCount; for example, the template "#COUNT#
            // left" with a count of 2 becomes "2 left".
            string template = storeItem.itemDefinition.consumablePurchaseCountTemplate;

            if (string.IsNullOrEmpty(template) == false)
            {
                template = template.Replace("#COUNT#", "" + storeItem.itemDefinition.GetPurchasableCount());
                buttonPurchase.labelHint.text = template;
                buttonPurchase.labelHint.gameObject.SetActive(true);
            }
        }

        if (storeItem.CanPurchaseItem() == true)
        {
            buttonPurchase.gameObject.SetActive(true);
        }
        // Lock?
        else if (IsLocked()== true)
        {
            if (panelLocked != null)
                panelLocked.gameObject.SetActive(true);
        }
        else if (storeItem.IsFundable() == false)
        {
            if (buttonPurchase.canvasGroup != null)
                buttonPurchase.canvasGroup.alpha = 0.5f;

            buttonPurchase.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The base tile is never locked; subclasses can override this to show panelLocked.
    /// </summary>
    public virtual bool IsLocked ()
    {
        return false;
    }

    /// <summary>
    /// Updates the label immediately, then cancels before restarting, so only one half-second
    /// repeat is ever scheduled from here.
    /// </summary>
    public void SetExpire()
    {
        if (storeItem.itemDefinition.ExpiresInSeconds () > 0)
        {
            UpdateExpireTime ();

            CancelInvoke("UpdateExpireTime");
            InvokeRepeating("UpdateExpireTime", 0.5f, 0.5f);
        }
    }

    /// <summary>
    /// Hides the consumable button and its price, then shows them again only if uses remain.
    /// Without a template, the label is the bare count; for example, 5 uses shows "5".
    /// </summary>
    public void SetUses()
    {       
        if (buttonConsumable == null || buttonConsumable.labelHint == null)
            return;

        buttonConsumable.gameObject.SetActive(false);
        buttonConsumable.price.gameObject.SetActive(false);

        if (storeItem.itemDefinition.RemainingUses() > 0)
        {
            buttonConsumable.gameObject.SetActive(true);

            string txt = storeItem.itemDefinition.consumableCountTemplate;

            if (string.IsNullOrEmpty(txt))
                txt = "#COUNT#";

            txt = txt.Replace("#COUNT#", "" + storeItem.itemDefinition.RemainingUses());
            buttonConsumable.labelHint.text = txt;
            buttonConsumable.labelHint.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// With time left, the label shows days (plural form above one, singular form at exactly one)
    /// plus hh:mm:ss; for example, 93784 seconds gives 1 day and 02:03:04. A non-stackable item
    /// hides the owned marker while the timer runs. Once the time reaches zero, the timer stops and
    /// UpdateButtons runs; its SetExpire call does not restart the timer because ExpiresInSeconds
    /// is no longer above zero.
    /// </summary>
    public void UpdateExpireTime()
    {
        if (buttonConsumable == null || buttonConsumable.labelHint == null)
            return;

        buttonConsumable.gameObject.SetActive(false);
        int seconds = storeItem.itemDefinition.ExpiresInSeconds ();

        if (seconds > 0)
        {
            TimeSpan ts = TimeSpan.FromSeconds(seconds);

            if (ts.Days > 1)
            {
                buttonConsumable.labelHint.text = "过期时间\n" + ts.Days.ToString() +   " 天, " + ts.Hours.ToString("00") + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");                
            }
            else if (ts.Days == 1)
            {
                buttonConsumable.labelHint.text = "过期时间\n1 Day, " + ts.Hours.ToString("00") + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
            }
            else
            {
                buttonConsumable.labelHint.text = "过期时间\n" + ts.Hours.ToString("00") + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
            }
            buttonConsumable.labelHint.gameObject.SetActive(true);

            buttonConsumable.gameObject.SetActive(true);

            if (storeItem.itemDefinition.isStackable == false)
            {
                buttonOwn.gameObject.SetActive(false);
            }
        }
        else
        {
            CancelInvoke("UpdateExpireTime");

            UpdateButtons();
        }
    }

    /// <summary>
    /// Looks up the header by object name every frame, and logs when no such object exists.
    /// </summary>
    public override void Update()
    {
        base.Update();
        if (GameObject.Find("MenuHeader"))
        {
            menuHeader_ = GameObject.Find("MenuHeader").GetComponent<MenuHeader>();
        }
        else
        {
            Debug.Log("Can't Find GameObject <MenuHeader>");
        }
    }

    public override void UpdateAllItems()
    {
        base.UpdateAllItems ();
    }

    /// <summary>
    /// Reacts only to the tile's own item ID, so results for other products leave the spinner
    /// alone.
    /// </summary>
    public void OnProductPurchaseSuccess (string productId)
    {
        if (productId == storeItem.itemDefinition.itemID)
        {
            panelItems.menu.HideSpinner();
        }
    }

    public void OnProductPurchaseFailed (string productId)
    {
        if (productId == storeItem.itemDefinition.itemID)
        {
            panelItems.menu.HideSpinner();
        }
    }

    /// <summary>
    /// A purchase starts only when all of these hold: the item is not locked, the maximum is not
    /// owned, and, for non-stackable items, no expiry time and no uses remain. For example, a
    /// non-stackable consumable with 2 uses left does nothing on click. The header refresh runs in
    /// every case, before any purchase result arrives.
    /// </summary>
    public void OnPurchaseClicked ()
    {   
        if (panelLocked != null && panelLocked.gameObject.activeSelf == true)
            return;

        if (storeItem.IsMaxiumumOwned() == false)
        {
            if (storeItem.itemDefinition.ExpiresInSeconds () <= 0 || storeItem.itemDefinition.isStackable == true)
            {
                if (storeItem.itemDefinition.RemainingUses() <= 0 || storeItem.itemDefinition.isStackable == true)
                {
                    GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
                    GameEngineSingleton<PlayerAccount>.Instance.PurchaseItem(storeItem, (GameEnginePurchaseItemResult a) =>
                        {
                            SetStoreItem(storeItem);
                            Debug.Log("StoreItem:=>" + storeItem);
                            panelItems.menu.HideSpinner();
                            (panelItems.menu as MenuShop).OnItemPurchased(this);   
                        }, 
                        (GameEnginePlayerAccountErrorPurchase error) =>
                        {
                            panelItems.menu.HideSpinner();
                            if (error.insufficientFunds == true)
                            {
                                panelItems.OnInsufficientFunds(this, storeItem.prices.purchaseCurrencyID);
                            }
                        });                
                }
            }
        }
        menuHeader_.UpdateHeader();
    }
    /// <summary>
    /// Runs the same purchase and callbacks as OnPurchaseClicked, but skips all of its lock,
    /// ownership, expiry and use checks.
    /// </summary>
    public void setSuccess()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        GameEngineSingleton<PlayerAccount>.Instance.PurchaseItem(storeItem, (GameEnginePurchaseItemResult a) =>
        {
            SetStoreItem(storeItem);
            Debug.Log("StoreItem14444444:" + storeItem);
            panelItems.menu.HideSpinner();
            (panelItems.menu as MenuShop).OnItemPurchased(this);
        },
           (GameEnginePlayerAccountErrorPurchase error) =>
           {
               panelItems.menu.HideSpinner();
               if (error.insufficientFunds == true)
               {
                   panelItems.OnInsufficientFunds(this, storeItem.prices.purchaseCurrencyID);
               }
           });
    }
    /// <summary>
    /// Buys the given item rather than the tile's own item, but the success path refreshes the tile
    /// with its own storeItem. The insufficient-funds report uses the currency of the item that was
    /// actually bought.
    /// </summary>
    override public void PurchaseOverride (GameEngineStoreItem overrideStoreItem)
    {
        base.PurchaseOverride (overrideStoreItem);

        panelItems.menu.ShowPurchasingSpinner();
        GameEngineSingleton<PlayerAccount>.Instance.PurchaseItem(overrideStoreItem, (GameEnginePurchaseItemResult a) =>
                           {
                               SetStoreItem(storeItem);
                               panelItems.menu.HideSpinner();
                               (panelItems.menu as MenuShop).OnItemPurchased(this);   
                           }, 
                           (GameEnginePlayerAccountErrorPurchase error) =>
                           {
                               panelItems.menu.HideSpinner();
                               if (error.insufficientFunds == true)
                               {
                                   panelItems.OnInsufficientFunds(this, overrideStoreItem.prices.purchaseCurrencyID);
                               }
                           });                
    }
}
