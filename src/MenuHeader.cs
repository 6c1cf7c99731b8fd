/*
 * Drives the header bar shown over the game's menus: player name, coin and cash balances, XP bar
 * and rank, the active offer button with its countdown, badges for coin offers, spins, messages
 * and shop items, and the current tournament's reset timer. Awake subscribes to purchase,
 * app-config and player-account events, and each handler ends in UpdateHeader or OnOfferChanged;
 * OnDestroy removes the same handlers. OnMenuOpen starts two repeating timers, availability every
 * second and tournament plus offer countdown every half second, which OnMenuClose cancels, so the
 * two calls are meant to come in pairs. Update eases panel alpha while a fade flag is set and now
 * and then fires idle animations on the coin flare and spin icons. Click handlers play a click
 * sound and ask the menu manager to show or push a menu.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class MenuHeader : MonoBehaviour
{
    /// <summary>
    /// UpdateHeader reads this item: while it is not unlocked, the logged-in header tints the shop
    /// button grey.
    /// </summary>
    public GameEngineItemDefinition rewardPlayedTutorial;
    /// <summary>
    /// Update reads the two fade flags and targetAlpha every frame; while either flag is set, both
    /// the header and offers canvases ease toward targetAlpha.
    /// </summary>
    public bool shouldFadeIn = true;
    public bool shouldFadeOut;
    public bool shouldEnable = true;
    public bool shouldDisable;
    public float targetAlpha = 1F;
    public Button[] buttonsHeader;
    /// <summary>
    /// UpdateHeader tints these buttons grey when the player is logged out and white when logged
    /// in, and leaves them interactable in both cases.
    /// </summary>
    public Button[] buttonsHeaderDisabledOfflineMode;
    public Button buttonLeaderboards;
    public Button buttonHome;
    public Button buttonFriends;
    public Button buttonWheel;
    public Button buttonCoins;
    public Button buttonShop;
    public Button buttonLogo;
    public Button buttonMessages;
    public Button buttonOffer;
    public Text labelOfferTimeLeft;
    public Image imageMessages;
    public AudioClip clipMessage;
    public Image flareImage;
    public Image spinImage;
    public Dialog prefabDialog;
    public Text labelUserName;
    public RankStatus rankStatus;
    public Text labelCoins;
    public Text labelCash;
    public Image imageProfilePicture;
    public CanvasGroup canvasOffersPanel;
    public CanvasGroup canvasHeaderPanel;
    public CanvasGroup canvasHeaderPanelTop;
    public GameEngineItemDefinition itemFreeCoinsVideo;
    public RectTransform xpBarFrame;
    public RectTransform xpBarFill;
    /// <summary>
    /// When nonzero, this replaces the profile XP in UpdateXP; OnTestIncreaseXP seeds it and raises
    /// it.
    /// </summary>
    public int forceXPTest = 0;
    public RectTransform panelCoinOfferAvailable;
    public RectTransform panelSpinAvailable;
    public Text labelSpinAvailable;
    public RectTransform panelShopItemAvailable;
    public RectTransform panelMessageAvailable;
    /// <summary>
    /// UpdateAvailability shows the coin-offer badge when any of these items has availableInSeconds
    /// equal to 0.
    /// </summary>
    public List<GameEngineItemDefinition> itemsCoinOffers;
    public List<GameEngineItemDefinition> itemsSpins;
    public RectTransform panelTournaments;
    public Text labelResetTime;
    public Text labelTournamentName;
    /// <summary>
    /// Once set, this stays cached: UpdateTournaments only consults title data while it is null, so
    /// the first tournament chosen keeps being shown.
    /// </summary>
    public PlayerAccountTitleDataTournamentConfiguration activeTournament;
    public HorizontalLayoutGroup layoutCoins;
    public HorizontalLayoutGroup layoutCash;
    private PlayerAccountProfile profile;

    public void Awake()
    {
        // The engine is initialised before the subscriptions and the first refresh below, which
        // read GameEngineSingleton instances.
        GameEngineSingleton<GameEngine>.Initialize();
        GameEngineInAppPurchase.productPurchasedEvent += OnProductPurchased;
        GameEngineAppConfig.appConfigDownloadedEvent += OnAppConfigDownloaded;
        // Login, account-info updates and currency changes all route to OnPlayerLogin, so each of
        // them redraws the whole header.
        GameEnginePlayerAccount<PlayerAccount>.onPlayerLogin += OnPlayerLogin;
        GameEnginePlayerAccount<PlayerAccount>.onAccountInfoUpdated += OnPlayerLogin;
        GameEnginePlayerAccount<PlayerAccount>.onVirtualCurrencyChanged += OnPlayerLogin;
        GameEnginePlayerAccount<PlayerAccount>.onOfferChanged += OnOfferChanged;
        // An initial refresh, so the badges and the offer button match the current state before
        // any event fires.
        this.UpdateAvailability();
        this.OnOfferChanged();
    }

    /// <summary>
    /// Updates only the countdown label. With no active offer it returns and leaves the label as it
    /// was. The label is shown only when ExpireTimeLeft returns true and the offer does not set
    /// hideButtonTimer, and its text comes from ExpireTimeLeft's out parameter. UpdatePeriodically
    /// calls this every half second while the menu is open.
    /// </summary>
    public void UpdateOffer()
    {
        GameEngineOfferItem gameEngineOfferItem = GameEngineSingleton<PlayerAccount>.Instance.activeOffer;
        if (!(gameEngineOfferItem == null))
        {
            string text;
            if (gameEngineOfferItem.ExpireTimeLeft(out text) && !gameEngineOfferItem.hideButtonTimer)
            {
                this.labelOfferTimeLeft.gameObject.SetActive(true);
                this.labelOfferTimeLeft.text = text;
            }
            else
            {
                this.labelOfferTimeLeft.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Hides the offer button when there is no active offer. Otherwise it sets the offer's sprite
    /// and copies the offer's own label layout (anchors, pivot, position, text colour) onto the
    /// countdown label, so each offer places its timer over its own artwork.
    /// </summary>
    public void OnOfferChanged()
    {
        GameEngineOfferItem gameEngineOfferItem = GameEngineSingleton<PlayerAccount>.Instance.activeOffer;
        if (gameEngineOfferItem == null)
        {
            this.buttonOffer.gameObject.SetActive(false);
            return;
        }
        this.buttonOffer.gameObject.SetActive(true);
        this.buttonOffer.GetComponent<Image>().sprite = gameEngineOfferItem.spriteButtonImage;
        this.UpdateOffer();
        this.labelOfferTimeLeft.rectTransform.anchorMin = gameEngineOfferItem.rectTimeLabel.anchorMin;
        this.labelOfferTimeLeft.rectTransform.anchorMax = gameEngineOfferItem.rectTimeLabel.anchorMax;
        this.labelOfferTimeLeft.rectTransform.pivot = gameEngineOfferItem.rectTimeLabel.pivot;
        // The offer's rectTimeLabel.position is applied as an anchored position, so it is read
        // relative to the anchors set just above.
        this.labelOfferTimeLeft.rectTransform.anchoredPosition = gameEngineOfferItem.rectTimeLabel.position;
        this.labelOfferTimeLeft.color = gameEngineOfferItem.rectTimeLabel.colorText;
    }

    public void OnOfferClicked()
    {
        // The click is ignored without a sound unless an offer exists and IsEgliable(true) returns
        // true.
        if (!(GameEngineSingleton<PlayerAccount>.Instance.activeOffer == null) && GameEngineSingleton<PlayerAccount>.Instance.activeOffer.IsEgliable(true))
        {
            GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
            // The popup is pushed onto the menu stack first and then filled with the offer.
            GameEngineMenuManager.menuManager.PushMenu(GameEngineMenuManager.menuManager.menuOfferPopup, null, null, null, null);
            GameEngineMenuManager.menuManager.menuOfferPopup.ShowOffer(GameEngineSingleton<PlayerAccount>.Instance.activeOffer, true);
        }
    }

    public void OnPlayerLogin()
    {
        this.UpdateHeader();
    }

    public void OnAppConfigDownloaded()
    {
        this.UpdateHeader();
    }

    /// <summary>
    /// The name starts as the profile display name and is replaced by the offline name when nobody
    /// is logged in. "N0" formats with group separators and no decimals for the current culture,
    /// e.g. 1234567 shows as "1,234,567" under an English culture. UpdateHeader calls this and then
    /// overwrites both balance labels with offline currency values.
    /// </summary>
    public void UpdateUserData()
    {
        this.labelUserName.text = GameEngineSingleton<PlayerAccount>.Instance.userProfile.userDisplayName;
        if (!GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
        {
            this.labelUserName.text = GameEngineSingleton<PlayerAccount>.Instance.GetOfflineUserDisplayName();
        }
        this.labelCoins.text = GameEngineSingleton<PlayerAccount>.Instance.userProfile.coins.ToString("N0");
        this.labelCash.text = GameEngineSingleton<PlayerAccount>.Instance.userProfile.cash.ToString("N0");
        // The layout groups are re-laid out after the text changes, so the icons next to the
        // numbers are re-spaced for the new widths.
        this.layoutCoins.SetLayoutHorizontal();
        this.layoutCash.SetLayoutHorizontal();
        this.imageProfilePicture.sprite = GameEngineSingleton<PlayerAccount>.Instance.userProfile.userProfilePicture;
        this.UpdateXP();
    }

    public void CashBtn()
    {
        // The advert panel opens only when IsAdvCallBack returns exactly 1; each of the two
        // buttons passes its own identifier string to ShowADPanel.
        if (SingletonNoMono<SystemCaller>.Instance.IsAdvCallBack() == 1)
        {
            Debug.LogError("Cash => Successfully");
            SingletonNoMono<SystemCaller>.Instance.ShowADPanel("123");
        }
    }
    public void CoinsBtn()
    {
        if (SingletonNoMono<SystemCaller>.Instance.IsAdvCallBack() == 1)
        {
            Debug.LogError("Coins => Successfully");
            SingletonNoMono<SystemCaller>.Instance.ShowADPanel("456");
        }
    }

    // Rewards of the adverts opened by CashBtn/CoinsBtn, given when the advert has been watched.
    public void MyAddCash()
    {
        // "CA" and "CN" are the same currency codes UpdateHeader passes to GetOfflineCurrency for
        // the cash and coin labels.
        GameEngineSingleton<PlayerAccount>.Instance.OfflineCoinUsage("CA", -1000);
    }

    public void MyAddCoins()
    {
        GameEngineSingleton<PlayerAccount>.Instance.OfflineCoinUsage("CN", -25);
    }

    /// <summary>
    /// Resolves the rank for the current XP (or forceXPTest when set), shows it in rankStatus, then
    /// sizes the fill bar. The layout is rebuilt first so that xpBarFrame.rect.width reflects this
    /// frame's layout. The fill width is (frame width − 4) × the next-rank percentage: a 204-wide
    /// frame at 0.5 gives a 100-wide fill.
    /// </summary>
    public void UpdateXP()
    {
        int xp = GameEngineSingleton<PlayerAccount>.Instance.userProfile.xp;
        if (this.forceXPTest != 0)
        {
            xp = this.forceXPTest;
        }

        var rankInfo = GameEngineSingleton<GameProfile>.Instance.rankDefinition.GetRankInfo(xp);

        this.rankStatus.SetRank(rankInfo);
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
        this.xpBarFill.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (this.xpBarFrame.rect.width - 4f) * rankInfo.xpRequiredForNextRankPercent);
    }

    /// <summary>
    /// The first call seeds forceXPTest from the real XP and every call adds 25 (0x19), e.g. 1000
    /// becomes 1025, then 1050. Once it is set, the XP bar stops following the profile's XP. The
    /// refresh goes through UpdateUserData so that the labels and the bar redraw together.
    /// </summary>
    public void OnTestIncreaseXP()
    {
        if (this.forceXPTest == 0)
        {
            this.forceXPTest = GameEngineSingleton<PlayerAccount>.Instance.userProfile.xp;
        }
        this.forceXPTest += 0x19;
        this.UpdateUserData();
    }

    /// <summary>
    /// Changes only the displayed number, not any balance; SetCashLabel works the same way for
    /// cash.
    /// </summary>
    public void SetCoinsLabel(int coins)
    {
        this.labelCoins.text = coins.ToString("N0");
        this.layoutCoins.SetLayoutHorizontal();
    }

    public void SetCashLabel(int cash)
    {
        this.labelCash.text = cash.ToString("N0");
        this.layoutCash.SetLayoutHorizontal();
    }

    public void OnMenuOpen()
    {
        // ShowPanel resets both fades and shows the panels at full alpha. The immediate
        // UpdateAvailability makes the badges correct before the first repeat, one second later.
        this.ShowPanel();
        this.UpdateAvailability();
        // InvokeRepeating addresses the methods by name string, so renaming them stops the timers
        // without any compile error. A second OnMenuOpen without OnMenuClose adds a second repeat
        // of each.
        this.InvokeRepeating("UpdateAvailability", 1f, 1f);
        this.InvokeRepeating("UpdatePeriodically", 0.5f, 0.5f);
        this.UpdateTournaments();
    }

    public void OnMenuClose()
    {
        // These names must match the strings passed to InvokeRepeating in OnMenuOpen.
        this.CancelInvoke("UpdateAvailability");
        this.CancelInvoke("UpdatePeriodically");
    }

    public void UpdatePeriodically()
    {
        this.UpdateTournaments();
        this.UpdateOffer();
    }

    /// <summary>
    /// Chooses and shows the tournament countdown. While nothing is cached, the weekly tournament
    /// is taken if ShowInHeader is set, otherwise the daily one; missing title data or tournaments
    /// hides the panel. The panel is shown only when the reset time is in the future. A missing
    /// reset time hides it without updating the name.
    /// </summary>
    public void UpdateTournaments()
    {
        bool showTournament = true;
        bool resetTimeExpired = false;
        if (this.activeTournament == null)
        {
            if (GameEngineSingleton<PlayerAccount>.Instance.titleData == null || GameEngineSingleton<PlayerAccount>.Instance.titleData.Tournaments == null)
            {
                showTournament = false;
            }
            else if (GameEngineSingleton<PlayerAccount>.Instance.titleData.Tournaments.WeeklyTournament.ShowInHeader)
            {
                this.activeTournament = GameEngineSingleton<PlayerAccount>.Instance.titleData.Tournaments.WeeklyTournament;
            }
            else if (GameEngineSingleton<PlayerAccount>.Instance.titleData.Tournaments.DailyTournament.ShowInHeader)
            {
                this.activeTournament = GameEngineSingleton<PlayerAccount>.Instance.titleData.Tournaments.DailyTournament;
            }
        }
        if (this.activeTournament == null)
        {
            showTournament = false;
        }
        if (showTournament)
        {
            DateTime? resetTime = this.activeTournament.resetTime;
            if (!resetTime.HasValue)
            {
                showTournament = false;
            }
            else
            {
                // Computed before the future check; it is only used when resetTime is still ahead
                // of the current UTC time.
                TimeSpan timeSpan = resetTime.Value - DateTime.UtcNow;
                if (resetTime != null && resetTime.GetValueOrDefault() > DateTime.UtcNow)
                {
                    // Under one day the format is HH:MM:SS, e.g. 5 h 3 min 9 s gives "05:03:09";
                    // otherwise the days come first, e.g. "2d,05:03:09".
                    if (timeSpan.Days == 0)
                    {
                        this.labelResetTime.text = string.Concat(new string[]
						{
							string.Empty,
							timeSpan.Hours.ToString("D2"),
							":",
							timeSpan.Minutes.ToString("D2"),
							":",
							timeSpan.Seconds.ToString("D2"),
							string.Empty
						});
                    }
                    else
                    {
                        this.labelResetTime.text = string.Concat(new string[]
						{
							string.Empty,
							timeSpan.Days.ToString("D1"),
							"d,",
							timeSpan.Hours.ToString("D2"),
							":",
							timeSpan.Minutes.ToString("D2"),
							":",
							timeSpan.Seconds.ToString("D2"),
							string.Empty
						});
                    }
                }
                else
                {
                    resetTimeExpired = true;
                }
                // The name is set even when the time has expired; in that case the panel is hidden
                // below anyway.
                this.labelTournamentName.text = this.activeTournament.ShortName;
            }
        }
        if (showTournament && !resetTimeExpired)
        {
            this.panelTournaments.gameObject.SetActive(true);
        }
        else
        {
            this.panelTournaments.gameObject.SetActive(false);
        }
        // An expired reset time keeps the panel hidden and asks title data to recompute its reset
        // times; the next half-second tick reads activeTournament.resetTime again.
        if (resetTimeExpired)
        {
            GameEngineSingleton<PlayerAccount>.Instance.titleData.UpdateResetTimes();
        }
    }

    /// <summary>
    /// Refreshes the user data, then styles the header by login state. Both branches make the top
    /// canvas visible and interactable and set the balance labels from GetOfflineCurrency, which
    /// replaces the profile values UpdateUserData wrote. The final layout rebuild picks up the new
    /// label widths.
    /// </summary>
    public void UpdateHeader()
    {
        this.UpdateUserData();
        if (!GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
        {
            this.canvasHeaderPanelTop.interactable = true;
            this.canvasHeaderPanelTop.blocksRaycasts = true;
            this.canvasHeaderPanelTop.alpha = 1f;
            // ColorBlock is a struct, so this is a copy of the leaderboards button's colours with
            // only the normal and disabled colours changed. Each offline-mode button gets that
            // same block.
            ColorBlock colorBlock = this.buttonLeaderboards.colors;
            colorBlock.normalColor = new Color(0.57f, 0.57f, 0.57f, 1f);
            colorBlock.disabledColor = new Color(0.57f, 0.57f, 0.57f, 1f);
            Button[] array = this.buttonsHeaderDisabledOfflineMode;
            for (int i = 0; i < array.Length; i++)
            {
                Button button = array[i];
                button.interactable = true;
                button.colors = colorBlock;

            }

            this.SetCoinsLabel(GameEngineSingleton<PlayerAccount>.Instance.GetOfflineCurrency("CN"));
            this.SetCashLabel(GameEngineSingleton<PlayerAccount>.Instance.GetOfflineCurrency("CA"));
        }
        else
        {
            this.canvasHeaderPanelTop.interactable = true;
            this.canvasHeaderPanelTop.blocksRaycasts = true;
            this.canvasHeaderPanelTop.alpha = 1f;
            this.buttonLogo.interactable = true;
            this.buttonOffer.interactable = true;
            ColorBlock colors = this.buttonLeaderboards.colors;
            colors.normalColor = Color.white;
            colors.disabledColor = Color.white;
            Button[] array2 = this.buttonsHeaderDisabledOfflineMode;
            for (int j = 0; j < array2.Length; j++)
            {
                Button button2 = array2[j];
                button2.interactable = true;
                button2.colors = colors;

            }

            // Until the tutorial reward item is unlocked, the shop button stays clickable but is
            // tinted grey from its own ColorBlock.
            if (!this.rewardPlayedTutorial.unlockedOrOfflineCacheUnlocked)
            {
                colors = this.buttonShop.colors;
                colors.normalColor = new Color(0.57f, 0.57f, 0.57f, 1f);
                colors.disabledColor = new Color(0.57f, 0.57f, 0.57f, 1f);
                this.buttonShop.interactable = true;
                this.buttonShop.colors = colors;

            }
            this.SetCoinsLabel(GameEngineSingleton<PlayerAccount>.Instance.GetOfflineCurrency("CN"));
            this.SetCashLabel(GameEngineSingleton<PlayerAccount>.Instance.GetOfflineCurrency("CA"));
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(this.canvasHeaderPanelTop.GetComponent<RectTransform>());
    }

    public void OnMenuOptions()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        GameEngineMenuManager.menuManager.ShowMenu(GameEngineMenuManager.menuManager.menuOptions, null, null, null, null);
    }

    /// <summary>
    /// Each click creates a fresh copy of the dialog prefab and fills in its labels. The title gets
    /// extra text unless the app's first install type is PAID. The right button calls OnPurchase
    /// and is selected first; closing the dialog counts as the left button, so no purchase is made.
    /// </summary>
    public void OnNoAdsClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        Dialog dialog = UnityEngine.Object.Instantiate<GameObject>(prefabDialog.gameObject).GetComponent<Dialog>();
        dialog.labelHeader.text = "成为职业选手";
        dialog.labelButtonLeft.text = "不了";
        dialog.labelButtonRight.text = "确定";
        dialog.labelTitle.text = "离开解锁所有奖励";
        if (GameEngineSingleton<GameEngineStorage>.Instance.appFirstInstallType != GameEngineStorage.InstallType.PAID)
        {
            dialog.labelTitle.text += " 并永久删除所有广告";
        }
        dialog.labelText.text = string.Empty;
        dialog.onRightButton = OnPurchase;
        dialog.initialSelectedGameObject = dialog.panelButtonRight;
        dialog.onCloseIsLeft = true;
        GameEngineMenuManager.menuManager.PushMenu(dialog, null, null, null, null);
    }

    public void OnPurchase(Dialog dialog)
    {
        // The dialog argument is not used; product index 0 is requested. The header then refreshes
        // through productPurchasedEvent and OnProductPurchased.
        GameEngineSingleton<GameEngineInAppPurchase>.Instance.PurchaseProduct(0);
    }

    public void OnGameCenterClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        GameEngineMenuManager.menuManager.ShowMenu(GameEngineMenuManager.menuManager.menuLeaderboard, null, null, null, null);
    }

    public void OnDestroy()
    {
        // These events are reached through their types, so they hold the delegates after this
        // object is gone; this list has to mirror the subscriptions in Awake.
        GameEngineInAppPurchase.productPurchasedEvent -= OnProductPurchased;
        GameEngineAppConfig.appConfigDownloadedEvent -= OnAppConfigDownloaded;
        GameEnginePlayerAccount<PlayerAccount>.onPlayerLogin -= OnPlayerLogin;
        GameEnginePlayerAccount<PlayerAccount>.onAccountInfoUpdated -= OnPlayerLogin;
        GameEnginePlayerAccount<PlayerAccount>.onVirtualCurrencyChanged -= OnPlayerLogin;
        GameEnginePlayerAccount<PlayerAccount>.onOfferChanged -= OnOfferChanged;
    }

    public void OnProductPurchased(GameEngineInAppPurchaseProductResult result)
    {
        this.UpdateHeader();
    }

    public void OnPlayerProfileClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        GameEngineMenuManager.menuManager.ShowMenu(GameEngineMenuManager.menuManager.menuPlayerProfile, null, null, null, null);
    }

    public void OnWatchVideo()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        // With no current menu nothing happens. The reward callback grants itemFreeCoinsVideo to
        // the account after the video.
        Menu menu = (Menu)GameEngineMenuManager.menuManager.CurrentMenu;
        if (menu != null)
        {
            GameEngineSingleton<GameEngineAds>.Instance.ShowRewardedVideo(menu, "Header", delegate
            {
                GameEngineSingleton<PlayerAccount>.Instance.GrantItem(itemFreeCoinsVideo, null, null);
            }, null);
        }
    }

    /// <summary>
    /// The items menu is shown first and then filtered to the coin currency. OnAddCashClicked does
    /// the same with "CA", and OnCoinOfferClicked repeats this coin path.
    /// </summary>
    public void OnAddCoinsClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        GameEngineMenuManager.menuManager.ShowMenu(GameEngineMenuManager.menuManager.menuItems, null, null, null, null);
        GameEngineMenuManager.menuManager.menuItems.ShowCurrency("CN", null);
    }

    public void OnAddCashClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        GameEngineMenuManager.menuManager.ShowMenu(GameEngineMenuManager.menuManager.menuItems, null, null, null, null);
        Debug.Log("MeunShowCurrencyCA" + GameEngineMenuManager.menuManager.menuItems);
        GameEngineMenuManager.menuManager.menuItems.ShowCurrency("CA", null);
    }

    public void FadeOutPanel(float alpha = 0f)
    {
        this.targetAlpha = 1f;
    }

    public void FadeInPanel(float alpha = 1f)
    {
        this.shouldFadeIn = true;
        this.shouldFadeOut = false;
        this.targetAlpha = 1f;
        this.canvasOffersPanel.blocksRaycasts = true;
        this.canvasOffersPanel.interactable = true;
        this.canvasOffersPanel.alpha = 1f;
        this.canvasHeaderPanel.blocksRaycasts = true;
        this.canvasHeaderPanel.interactable = true;
        this.canvasHeaderPanel.alpha = 1f;
        this.buttonLogo.interactable = true;
        this.buttonOffer.interactable = true;
    }

    /// <summary>
    /// Unlike FadeInPanel, this clears both fade flags, so Update stops easing and the panels stay
    /// at the full alpha set here, with input restored.
    /// </summary>
    public void ShowPanel()
    {
        this.shouldFadeIn = false;
        this.shouldFadeOut = false;
        this.targetAlpha = 1f;
        this.canvasOffersPanel.blocksRaycasts = true;
        this.canvasOffersPanel.interactable = true;
        this.canvasOffersPanel.alpha = 1f;
        this.canvasHeaderPanel.blocksRaycasts = true;
        this.canvasHeaderPanel.interactable = true;
        this.canvasHeaderPanel.alpha = 1f;
        this.buttonLogo.interactable = true;
        this.buttonOffer.interactable = true;
    }

    public void HidePanel()
    {
    }

    /// <summary>
    /// Mathf.Lerp with t = deltaTime × 4 closes a fixed share of the remaining gap each frame: at
    /// 60 fps t ≈ 0.067, so each frame covers about 6.7% of the distance, slowing as it nears the
    /// target. If both flags are set, the lerp runs twice in one frame.
    /// </summary>
    public void Update()
    {
        if (this.shouldFadeOut)
        {
            this.canvasHeaderPanel.alpha = Mathf.Lerp(this.canvasHeaderPanel.alpha, this.targetAlpha, Time.deltaTime * 4f);
            this.canvasOffersPanel.alpha = Mathf.Lerp(this.canvasOffersPanel.alpha, this.targetAlpha, Time.deltaTime * 4f);
        }
        if (this.shouldFadeIn)
        {
            this.canvasHeaderPanel.alpha = Mathf.Lerp(this.canvasHeaderPanel.alpha, this.targetAlpha, Time.deltaTime * 4f);
            this.canvasOffersPanel.alpha = Mathf.Lerp(this.canvasOffersPanel.alpha, this.targetAlpha, Time.deltaTime * 4f);
        }
        this.CheckActivateCoinFlare();
        this.CheckActivateSpinTurn();
    }

    private void CheckActivateCoinFlare()
    {
        // Random.Range with int bounds excludes the upper bound, so this is a 1-in-400 chance per
        // frame, about once every 6.7 s on average at 60 fps.
        if (this.flareImage != null && UnityEngine.Random.Range(0, 400) == 0)
        {
            Animator component = this.flareImage.GetComponent<Animator>();
            // A flare already playing is not restarted. Each new one gets a random offset of up to
            // ±10 on x and ±3 on y and a playback speed between 1 and 1.25.
            if (!component.GetCurrentAnimatorStateInfo(0).IsName("CoinFlareAnimation"))
            {
                this.flareImage.transform.localPosition = new Vector3(UnityEngine.Random.Range(-10f, 10f), UnityEngine.Random.Range(-3f, 3f), 0f);
                component.speed = UnityEngine.Random.Range(1f, 1.25f);
                component.SetTrigger("Flare");
            }
        }
    }

    private void CheckActivateSpinTurn()
    {
        // A 1-in-1500 chance per frame, about once every 25 s on average at 60 fps, and never
        // while the spin animation is already playing.
        if (this.spinImage != null && UnityEngine.Random.Range(0, 1500) == 0)
        {
            Animator component = this.spinImage.GetComponent<Animator>();
            if (!component.GetCurrentAnimatorStateInfo(0).IsName("SpinAnimation"))
            {
                component.SetTrigger("Spin");
            }
        }
    }

    public void OnFriendsClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        GameEngineMenuManager.menuManager.ShowMenu(GameEngineMenuManager.menuManager.menuFriends, null, null, null, null);
    }

    public void OnWheelClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        GameEngineMenuManager.menuManager.ShowMenu(GameEngineMenuManager.menuManager.menuWheel, null, null, null, null);
    }

    public void OnCoinOfferClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        GameEngineMenuManager.menuManager.ShowMenu(GameEngineMenuManager.menuManager.menuItems, null, null, null, null);
        GameEngineMenuManager.menuManager.menuItems.ShowCurrency("CN", null);
    }

    /// <summary>
    /// All four badges are hidden first and only re-shown for a logged-in player, so logged-out
    /// players see none. The spin badge shows free plus premium spins, e.g. 2 + 1 gives "3".
    /// OnMenuOpen makes this run every second while the menu is open.
    /// </summary>
    public void UpdateAvailability()
    {
        this.panelShopItemAvailable.gameObject.SetActive(false);
        this.panelCoinOfferAvailable.gameObject.SetActive(false);
        this.panelSpinAvailable.gameObject.SetActive(false);
        this.panelMessageAvailable.gameObject.SetActive(false);
        if (GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
        {
            using (List<GameEngineItemDefinition>.Enumerator enumerator = this.itemsCoinOffers.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    GameEngineItemDefinition current = enumerator.Current;
                    if (current.availableInSeconds == 0)
                    {
                        this.panelCoinOfferAvailable.gameObject.SetActive(true);
                    }
                }
            }

            int premiumSpins;
            int freeSpins;
            if (GameEngineSingleton<PlayerAccount>.Instance.SpinCanSpin(out freeSpins, out premiumSpins))
            {
                this.panelSpinAvailable.gameObject.SetActive(true);
                this.labelSpinAvailable.text = string.Empty + (freeSpins + premiumSpins);
            }
            if (GameEngineSingleton<PlayerAccount>.Instance.HasUnreadMessageCenterNotifications())
            {
                this.panelMessageAvailable.gameObject.SetActive(true);
            }
            if (GameEngineSingleton<PlayerAccount>.Instance.CanPurchaseAnyItemWithCashVirtualCurrency(null))
            {
                this.panelShopItemAvailable.gameObject.SetActive(true);
            }
        }
    }

    public void OnShopClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        GameEngineMenuManager.menuManager.ShowMenu(GameEngineMenuManager.menuManager.menuItems, null, null, null, null);
        // Unlike the coin and cash buttons, this opens the items menu on its category list instead
        // of a single currency.
        GameEngineMenuManager.menuManager.menuItems.ShowCategories();
    }

    public void OnHomeClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        GameEngineMenuManager.menuManager.ShowMenu(GameEngineMenuManager.menuManager.menuMain, null, null, null, null);
    }

    public void OnMessageClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        GameEngineMenuManager.menuManager.ShowMenu(GameEngineMenuManager.menuManager.menuMessageCenter, null, null, null, null);
    }

    public void AnimateAddMessageCenter()
    {
        // The trigger starts the scale-up animation on the messages icon, and the clip plays once
        // alongside it.
        Animator component = this.imageMessages.GetComponent<Animator>();
        component.SetTrigger("ScaleUp");
        GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(this.clipMessage, false, 1f);
    }
}
