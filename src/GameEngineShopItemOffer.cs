/*
 * Drives one non-purchase offer tile in the shop: rewarded video, Facebook or Twitter likes, app
 * rating, Facebook account linking, and time-recharged grantable rewards. SetStoreItem decides
 * whether the tile is visible from the item definition and the platform, shows the button for the
 * item's type, and fills the bundled-currency label. Clicks arrive through OnButtonClicked, which
 * picks the action from whichever button is active, so SetStoreItem must have run first. Each
 * action asks PlayerAccount to grant or purchase the item, usually behind a menu spinner, and the
 * callbacks hide the spinner and, on success, report the item to MenuShop through ShowPurchase.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameEngineShopItemOffer : GameEngineShopItem
{
    /// <summary>
    /// One button per offer kind; SetStoreItem activates the one matching the item type, and
    /// OnButtonClicked relies on that active state to choose the action.
    /// </summary>
    [Header("Purchase Button")]
    public GameEngineShopItemPurchasableButton	buttonVideo;
    public GameEngineShopItemPurchasableButton	buttonLikeFacebook;
    public GameEngineShopItemPurchasableButton	buttonTwitter;
    public GameEngineShopItemPurchasableButton	buttonRate;
    public GameEngineShopItemPurchasableButton	buttonLinkFacebook;
    public GameEngineShopItemPurchasableButton	buttonGrantable;

    /// <summary>
    /// SetStoreItem deactivates each entry here before activating the typed button, so a button
    /// missing from this array can stay visible from a previously shown item.
    /// </summary>
    public GameEngineShopItemPurchasableButton[]            buttons;

    /// <summary>
    /// Shows the currencies the item bundles; it is hidden when the definition bundles none.
    /// </summary>
    public GameEnginePlayerAccountCurrencyLabelRepresentation	price;

    /// <summary>
    /// Visibility comes from a chain of SetActive calls in which the last one wins. For example, a
    /// FacebookLike item on a build without web browser support is first activated, then hidden at
    /// the browser check, and it stays hidden. A RechargeGrantable item is forced visible again
    /// further down, even if the configuration has not arrived or IsAvailable is false.
    /// </summary>
    override public void SetStoreItem(GameEngineStoreItem storeItem_)
    {
        base.SetStoreItem(storeItem_);

        // Items whose configuration has not been received yet are hidden. Later checks can only
        // hide the tile again, except for the RechargeGrantable branch.
        if (storeItem.itemDefinition.configurationReceived == false)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }

        // Like offers open a web page when clicked, so they are hidden on builds that report no
        // web browser support.
        if (storeItem.itemDefinition.itemType == GameEngineItemDefinition.ItemType.FacebookLike  ||
            storeItem.itemDefinition.itemType == GameEngineItemDefinition.ItemType.TwitterLike)
        {
            if (GameEngine.buildConfiguration.isWebBrowserSupported == false)
            {
                gameObject.SetActive(false);
            }
        }

        if (storeItem.itemDefinition.itemType == GameEngineItemDefinition.ItemType.VideoWatch || 
            storeItem.itemDefinition.itemType == GameEngineItemDefinition.ItemType.RateApp)
        {
            // Video and rating offers are hidden on Android TV devices.
            if (GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV () == true)
            {
                gameObject.SetActive(false);
            }
        }        	

        // Clears every button so that a tile reused for another item never shows two actions at
        // once.
        foreach (GameEngineShopItemPurchasableButton button in buttons)
        {
            button.gameObject.SetActive(false);
        }             

        if (storeItem.itemDefinition.IsAvailable() == false)
        {
            gameObject.SetActive(false);
        }     

        if (storeItem.itemDefinition.itemType == GameEngineItemDefinition.ItemType.VideoWatch)
        {
            buttonVideo.gameObject.SetActive(true);
        }

        if (storeItem.itemDefinition.itemType == GameEngineItemDefinition.ItemType.FacebookLike)
        {
            buttonLikeFacebook.gameObject.SetActive(true);
        }

        // The label is chosen from the login state at the time the tile is set up. OnFacebookLink
        // checks the same condition again when clicked, so the action still matches if the state
        // has changed since then.
        if (storeItem.itemDefinition.itemType == GameEngineItemDefinition.ItemType.FacebookAccount)
        {
            if (GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn() == true && GameEngineSingleton<PlayerAccount>.Instance.userProfile.IsFacebookAccount())
            {
                buttonLinkFacebook.labelHint.text = "获取";
            }
            else
            {
                buttonLinkFacebook.labelHint.text = "登录";
            }
            buttonLinkFacebook.gameObject.SetActive(true);
        }

        if (storeItem.itemDefinition.itemType == GameEngineItemDefinition.ItemType.TwitterLike)
        {
            buttonTwitter.gameObject.SetActive(true);
        }

        if (storeItem.itemDefinition.itemType == GameEngineItemDefinition.ItemType.RateApp)
        {
            buttonRate.gameObject.SetActive(true);
        }
        
        // Overrides any earlier hide, so recharge rewards are always shown. The countdown label is
        // refreshed every half second through the method name string.
        if (storeItem.itemDefinition.itemType == GameEngineItemDefinition.ItemType.RechargeGrantable)
        {            
            gameObject.SetActive(true);

            buttonGrantable.gameObject.SetActive(true);
            // Fills the label right away, so it is not blank for the first half second before the
            // repeating call starts.
            UpdateRechargeGrantable();

            InvokeRepeating("UpdateRechargeTime", 0.5f, 0.5f);
        }
                   
        // A null list and an empty list are treated the same way: the price label is hidden.
        if (storeItem.itemDefinition.bundledVirtualCurrencies == null || storeItem.itemDefinition.bundledVirtualCurrencies.Count == 0)
        {
            price.gameObject.SetActive(false);
        }
        else
        {
            price.gameObject.SetActive(true);
            price.SetVirtualCurrency(storeItem.itemDefinition.bundledVirtualCurrencies);
        }

        // Runs last so that focus is computed from the final button states.
        UpdateFocusable();
    }

    #region Grantable Item Stuff
    /// <summary>
    /// Callback passed to GrantItem. It hides the spinner the click handler showed, then reports
    /// the grant to the shop menu.
    /// </summary>
    public void OnGranted (GameEnginePlayerAccountGrantItemResult result)
    {
        panelItems.menu.HideSpinner();

        ShowPurchase();
    }

    /// <summary>
    /// On failure the spinner is only hidden; nothing is retried and no purchase is reported.
    /// </summary>
    public void OnGrantError (GameEnginePlayerAccountError error)
    {
        panelItems.menu.HideSpinner();
    }
    #endregion

    #region Recharge Grantable Item Stuff
    /// <summary>
    /// Maps availableInSeconds to the grantable button text. The value -1 gives the unavailable
    /// text, 0 gives the ready text, and any other value gives a countdown. For example, 3725
    /// seconds is shown as 01:02:05.
    /// </summary>
    public virtual void UpdateRechargeGrantable ()
    {
        int seconds = storeItem.itemDefinition.availableInSeconds;

        switch (seconds)
        {
            case -1:
                {
                    buttonGrantable.labelHint.text = "无法使用的";
                    break;
                }

            case 0:
                {  
                    buttonGrantable.labelHint.text = "完成";    
                    break;
                }

            default:
                {
                    TimeSpan ts = TimeSpan.FromSeconds(seconds);                    
                    buttonGrantable.labelHint.text = "下一个在\n" + ts.Hours.ToString("00") + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
                    break;
                }
        }               
    }

    /// <summary>
    /// Target of InvokeRepeating, which calls it by name, so renaming it silently stops the
    /// countdown.
    /// </summary>
    public virtual void UpdateRechargeTime ()
    {
        UpdateRechargeGrantable();
    }
    #endregion

    #region Click Method
    /// <summary>
    /// Acts only when the reward is ready (availableInSeconds is 0). Both callbacks call
    /// UpdateAllItems so that the tile picks up the new recharge time.
    /// </summary>
    virtual public void OnGrantableItem ()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        if (storeItem.itemDefinition.availableInSeconds == 0)
        {
            // The purchasing spinner is skipped for one specific item ID, but HideSpinner is still
            // called in both callbacks.
            if (!storeItem.itemDefinition.itemID.Equals("RewardFreeCoins"))
                panelItems.menu.ShowPurchasingSpinner();

            GameEngineSingleton<PlayerAccount>.Instance.PurchaseItem(storeItem, (GameEnginePurchaseItemResult a) =>
                {
                    UpdateAllItems();
                    panelItems.menu.HideSpinner();

                    ShowPurchase(); 
                }, 
                (GameEnginePlayerAccountErrorPurchase a) =>
                {
                    panelItems.menu.HideSpinner();
                    UpdateAllItems();   
                });
        }
    }

    /// <summary>
    /// The grant is requested only from inside the callback given to ShowRewardedVideo, so no
    /// reward is requested unless the ad layer invokes it.
    /// </summary>
    virtual public void OnWatchVideo ()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        GameEngineSingleton<GameEngineAds>.Instance.ShowRewardedVideo(panelItems.menu, "Shop", () =>
            {
                panelItems.menu.ShowSpinner(null, -1);
                GameEngineSingleton<PlayerAccount>.Instance.GrantItem(storeItem.itemDefinition, OnGranted, OnGrantError);
            }, null);
    }

    /// <summary>
    /// The grant is requested before the page opens, and the like itself is not confirmed.
    /// UpdateAllItems is scheduled by name to run 3 seconds later, regardless of whether the grant
    /// succeeds.
    /// </summary>
    public virtual void OnFacebookLike()
    {        
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        panelItems.menu.ShowSpinner(null, -1);
        Invoke ("UpdateAllItems", 3);
        GameEngineSingleton<PlayerAccount>.Instance.GrantItem(storeItem.itemDefinition, OnGranted, OnGrantError);

        Application.OpenURL("https://www.facebook.com/Zendator");
    }

    /// <summary>
    /// Same flow as OnFacebookLike, but it opens the Twitter page instead.
    /// </summary>
    public virtual void OnTwitterLike()
    {        
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        panelItems.menu.ShowSpinner(null, -1);
        Invoke ("UpdateAllItems", 3);
        GameEngineSingleton<PlayerAccount>.Instance.GrantItem(storeItem.itemDefinition, OnGranted, OnGrantError);

        Application.OpenURL("https://www.twitter.com/zendator");
    }

    /// <summary>
    /// Same grant flow as the like offers, followed by the game's rate-app prompt.
    /// </summary>
    public virtual void OnRateApp ()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        
        panelItems.menu.ShowSpinner(null, -1);
        Invoke ("UpdateAllItems", 3);
        GameEngineSingleton<PlayerAccount>.Instance.GrantItem(storeItem.itemDefinition, OnGranted, OnGrantError);

        GameEngineSingleton<GameEngine>.Instance.AskToRateApp(true);
    }

    /// <summary>
    /// A user logged in with a Facebook profile receives the grant directly. Anyone else is shown
    /// the login menu with two callbacks: one starts Facebook login on that menu, and the other
    /// refreshes all items.
    /// </summary>
    public void OnFacebookLink()
    {        
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        if (GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn() == true && GameEngineSingleton<PlayerAccount>.Instance.userProfile.IsFacebookAccount())
        {
            GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

            panelItems.menu.ShowSpinner(null, -1);
            GameEngineSingleton<PlayerAccount>.Instance.GrantItem(storeItem.itemDefinition, OnGranted, OnGrantError);
            // Runs immediately after the grant request, before the result arrives; OnGranted
            // handles the outcome.
            UpdateAllItems();
        }
        else
        {
            GameEngineMenuManager.menuManager.PushMenu(GameEngineMenuManager.menuManager.menuLoginZendator, null, (() =>
                {
                    GameEngineMenuManager.menuManager.menuLoginZendator.OnLoginFacebook();
                }), null, (() =>
                {
                    UpdateAllItems(); 
                }));
        }
    }
    #endregion

    /// <summary>
    /// Checks the buttons in a fixed order, and the first active one decides the action. The
    /// grantable button only acts when availableInSeconds is 0, so a click during the countdown
    /// does nothing.
    /// </summary>
    public void OnButtonClicked ()
    {   
        if (buttonVideo.gameObject.activeSelf)
        {
            OnWatchVideo();
        }
        else if (buttonLikeFacebook.gameObject.activeSelf)
        {
            OnFacebookLike();
        }
        else if (buttonTwitter.gameObject.activeSelf)
        {
            OnTwitterLike();
        }
        else if (buttonRate.gameObject.activeSelf)
        {
            OnRateApp();
        }
        else if (buttonLinkFacebook.gameObject.activeSelf)
        {
            OnFacebookLink();
        }
        else if (buttonGrantable.gameObject.activeSelf == true && storeItem.itemDefinition.availableInSeconds == 0)
        {
            OnGrantableItem();
        }
    }

    /// <summary>
    /// Casts the owning menu to MenuShop, so this tile must sit in a shop menu.
    /// </summary>
    public void ShowPurchase ()
    {
        (panelItems.menu as MenuShop).OnItemPurchased(this);
    }
}
