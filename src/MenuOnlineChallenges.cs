/*
 * Runs the online event menu. It lists event collections and, inside the chosen one, a snapping
 * scroll of event nodes, and it keeps the chosen collection, event and node in shared fields.
 * Choosing a page leads through OnEventSelected to JoinEventLobby. The network callback
 * OnNetworkLobbyJoined then leads to VerifySelection, which sets the Next button and the view
 * buttons. Side panels for friends, history, info and leaderboard reuse Next as a back button and
 * are dismissed by CloseViews. Starting an event goes through PrepareStartEvent, with callbacks
 * for success, too few coins and errors; a friend challenge rides along in challengeRequest.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

#pragma warning disable 1591

public class MenuOnlineChallenges : Menu
{
    /// <summary>
    /// Menu that OnBackClicked returns to.
    /// </summary>
    public Menu menuGameModeSelect;
    /// <summary>
    /// Menu handed to Relogin whenever the account needs a fresh login.
    /// </summary>
    public Menu menuMain;
    /// <summary>
    /// Shop menu opened for rewards and, on its currency view, when a start fails for lack of
    /// coins.
    /// </summary>
    public MenuShop menuItems;
    /// <summary>
    /// Opened by OnReadyToStartEvent, which then hands it the current challengeRequest.
    /// </summary>
    public MenuMatch menuMatch;
    public MenuFriends menuFriends;

    public Text menuHeaderText;

    /// <summary>
    /// Instantiated by BuildEventNodes once for each enabled event configuration, each copy
    /// becoming one page of scrollViewEvents.
    /// </summary>
    public PanelEventNode prefabEventNode;
    /// <summary>
    /// Builds the collection buttons and reports choices back through OnEventCollectionSelect;
    /// Awake gives it a reference to this menu.
    /// </summary>
    public PanelEventCollections panelEventCollections;

    /// <summary>
    /// The selected event, its node, the collection and the collection button. OnMenuOpening clears
    /// all four; OnEventCollectionSelect and OnEventSelected set them again.
    /// </summary>
    [HideInInspector]
    public EventConfiguration selectedEventConfiguration;
    [HideInInspector]
    public PanelEventNode selectedEventConfigurationNode;
    [HideInInspector]
    public EventCollection selectedEventCollection;
    [HideInInspector]
    public EventCollectionButton selectedEventCollectionButton;

    /// <summary>
    /// Paged event list; Awake subscribes OnEventSelected to its page changes.
    /// </summary>
    public GameEngineSnapScrollView scrollViewEvents;

    /// <summary>
    /// Acts as Continue, Play or Back depending on which panel is showing; VerifySelection decides
    /// its interactability and label.
    /// </summary>
    public Button buttonNext;
    public Button buttonFriends;
    public Button buttonHistory;
    public Button buttonLeaderboard;

    public Text buttonLabelNext;
    public Text labelEvent;
    public Text labelEventSmall;

    public RectTransform panelEvents;
    public Transform panelEventSelect;
    public RectTransform panelWelcome;

    public Dialog prefabDialog;

    /// <summary>
    /// Side panels hidden by CloseViews; every panel handler deactivates all of them before it
    /// activates its own.
    /// </summary>
    public RectTransform[] panelViews;
    public RectTransform panelFriends;
    public RectTransform panelHistory;
    public PanelEventInfo panelEventInfo;
    public PanelEventCollectionInfo panelEventCollectionInfo;
    public PanelLeaderboard panelLeaderboard;

    public Image imageLeaderboardBackground;
    public Image imageEventInfoBackground;
    public Image imagePlayWithFriendBackground;

    public FriendEntry prefabFriendEntry;
    public HistoryEntry prefabHistoryEntry;
    public LeaderboardEntry prefabLeaderboardEntry;

    public GameEngineScrollView scrollViewFriends;
    public ScrollRect scrollRectFriends;
    public GameEngineScrollView scrollViewHistory;
    public ScrollRect scrollRectHistory;

    /// <summary>
    /// Pending friend challenge, read through its data entry UniqueEventID. While it is set,
    /// BuildEventNodes selects the matching event and OnNetworkLobbyJoined presses Next
    /// automatically. Declining it for a locked event or for too few coins sets it back to null.
    /// </summary>
    public GameEngineChallengeRequest challengeRequest;

    public GameEngineFocusable focusableHeaderFriends;
    public GameEngineFocusable focusableHeaderHistory;
    public GameEngineFocusable focusableHeaderLeaderboard;
    public GameEngineFocusable focusableManageFriends;

    /// <summary>
    /// Buttons that open the side panels; VerifySelection shows, hides, enables and disables them
    /// together with buttonNext.
    /// </summary>
    public Button[] buttonViews;
    public Button buttonManageFriends;

    public Text textButtonManageFriends;
    public Text textNoFriendsYet;
    public Text textHistory;
    public Text textLeaderboard;
    public Text labelLeaderboardName;

    /// <summary>
    /// Made visible only when GameProfile reports a debug build (see OnMenuOpening).
    /// </summary>
    public Button[] buttonsSimulate;

    /// <summary>
    /// Stops EnableInventoryFetchForReward from scheduling a second repeating fetch; it is reset on
    /// opening and in Cleanup.
    /// </summary>
    public bool inventoryFetchEnabled;

    /// <summary>
    /// Friend picked at random during autoplay, to be challenged once the friends list has loaded;
    /// every panel opened by hand clears it.
    /// </summary>
    private FriendEntry autoPlayChallengeEntry;

    public MenuPlayerProfilePopup menuProfilePopup;

    /// <summary>
    /// Wires the collections panel and the page-change handler once. It then hides every side panel
    /// and the welcome panel, so only the event list shows at first.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        panelEventCollections.menuOnlineChallenges = this;

        scrollViewEvents.onPageChange += OnEventSelected;

        foreach (RectTransform panelView in panelViews)
        {
            panelView.gameObject.SetActive(false);
        }

        panelWelcome.gameObject.SetActive(false);
        panelEvents.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shown when no collection was played before and no challenge is pending. It hides the event
    /// list, the panels and the view buttons. VerifySelection then finds the welcome panel active,
    /// makes Next interactable and labels it CONTINUE, so the next press of Next builds the
    /// collections.
    /// </summary>
    private void ShowWelcome()
    {
        labelEvent.text = "欢迎";
        labelEventSmall.text = string.Empty;

        panelWelcome.gameObject.SetActive(true);
        panelEvents.gameObject.SetActive(false);

        foreach (RectTransform panelView in panelViews)
        {
            panelView.gameObject.SetActive(false);
        }

        foreach (Button buttonView in buttonViews)
        {
            buttonView.gameObject.SetActive(false);
        }

        VerifySelection("CONTINUE", string.Empty);
    }

    public override void OnMenuOpening()
    {
        base.OnMenuOpening();

        // Reset view, in case it's been navigated in
        selectedEventCollection = null;
        selectedEventCollectionButton = null;
        selectedEventConfiguration = null;
        selectedEventConfigurationNode = null;

        inventoryFetchEnabled = false;

        // Cleanup photon just in case its not closed properly
        GameEngineSingleton<NetworkManager>.Instance.LeaveRoom();

        // Clears any menu queued for after a game; the simulate methods set it to MenuMatchResult.
        GameEngineSingleton<GameProfile>.Instance.returnToMenuAfterGame = null;

        challengeRequest = null;

        // Each simulate button is visible only in debug builds.
        foreach (Button simulate in buttonsSimulate)
        {
            simulate.gameObject.SetActive(GameEngineSingleton<GameProfile>.Instance.isDebugBuild);
        }
    }

    /// <summary>
    /// The collections panel is told first, then the account is checked. If a relogin is needed,
    /// control goes to Relogin and no listeners are added. Otherwise the menu subscribes to network
    /// callbacks and relogin notices, which OnMenuClosing and Cleanup remove. The repeating stats
    /// poll starts in both cases.
    /// </summary>
    public override void OnMenuOpened()
    {
        base.OnMenuOpened();
        
        panelEventCollections.OnMenuOpened();

        if (SanityCheck() == false)
        {
            GameEngineSingleton<PlayerAccount>.Instance.Relogin(menuManager, menuMain);
        }
        else
        {
            GameEngineSingleton<NetworkManager>.Instance.AddListener(this);

            // A first visit with no last-played collection and no pending challenge gets the
            // welcome panel. Otherwise the collections are rebuilt, and CloseViews also refreshes
            // the button states.
            if (GameEngineSingleton<GameProfile>.Instance.GetLastPlayedEventCollection() == null && challengeRequest == null)
            {
                ShowWelcome();
            }
            else
            {
                BuildEventCollections();
                CloseViews();
            }

            GameEngineSingleton<NetworkManager>.Instance.isRevenge = false;

            // Only without a pending challenge does gamepad focus move to Next, if Next is usable,
            // and are notifications switched on.
            if (challengeRequest == null)
            {
                if (buttonNext.interactable)
                    GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = buttonNext.gameObject;

                notificationsEnabled = true;
            }

            PlayerAccount.onReLoginRequired += OnReLoginRequired;
        }

        // Refreshes the selected node's leaderboard every 2.5 seconds, first after 2.5 seconds.
        // Cleanup cancels it by name; OnReadyToStartEvent, BackToMenu and OnError cancel every
        // invoke.
        this.InvokeRepeating("UpdateEventStats", 2.5f, 2.5f);
    }

    /// <summary>
    /// Polled by InvokeRepeating. It passes false to the node's UpdateLeaderboard, whereas
    /// OnEventSelected calls it with no argument.
    /// </summary>
    public void UpdateEventStats()
    {
        if (selectedEventConfigurationNode != null)
            selectedEventConfigurationNode.UpdateLeaderboard(false);
    }

    /// <summary>
    /// Swaps the welcome panel for the event list before the rebuild; the rebuilt buttons call
    /// OnEventCollectionSelect.
    /// </summary>
    public void BuildEventCollections()
    {
        panelWelcome.gameObject.SetActive(false);
        panelEvents.gameObject.SetActive(true);

        // Rebuilds the event collections buttons
        panelEventCollections.BuildEventCollection();
    }

    /// <summary>
    /// Choosing the same unchanged collection again with no pending challenge only closes side
    /// panels and keeps the existing nodes; any other choice rebuilds the nodes. A null button
    /// clears the selection, and BuildEventNodes then leaves the list empty. Example: with A
    /// selected, choosing A again while hasChanged is false just closes views, while choosing B
    /// destroys the nodes and builds B's.
    /// </summary>
    public void OnEventCollectionSelect(EventCollectionButton eventCollectionButton)
    {
        if (eventCollectionButton != null)
        {
            bool refresh = false;
            if (selectedEventCollection != null && selectedEventCollection.Name == eventCollectionButton.eventCollection.Name &&
                !eventCollectionButton.eventCollection.hasChanged && challengeRequest == null)
            {
                refresh = true;
            }

            eventCollectionButton.Select(true);

            selectedEventCollection = eventCollectionButton.eventCollection;
            selectedEventCollectionButton = eventCollectionButton;

            // Remembered so that later openings skip the welcome panel and BuildEventNodes can
            // compare the collection name with it to restore the last event.
            GameEngineSingleton<GameProfile>.Instance.SetLastPlayedEventCollection(selectedEventCollection);

            if (refresh)
            {
                CloseViews();
                return;
            }
        }
        else
        {
            selectedEventCollectionButton = null;
            selectedEventCollection = null;
        }

        CloseViews();

        BuildEventNodes();
    }

    /// <summary>
    /// Reacts to a pending challenge. It returns early when no event configuration has the
    /// challenge's UniqueEventID. From the welcome panel it only builds the collections. Otherwise
    /// it closes side panels, shows the view buttons again and rebuilds, and BuildEventNodes then
    /// scrolls to the challenged event.
    /// </summary>
    public void ChallengeRequest()
    {
        // challengeRequest must be non-null and hold a UniqueEventID entry. The lookup only tests
        // that such an event exists, and its result is not kept.
        EventConfiguration eventConfiguration = GameEngineSingleton<PlayerAccount>.Instance.GetEventConfigurationForUniqueEventID(challengeRequest.data["UniqueEventID"].ToString());
        if (eventConfiguration == null)
            return;

        if (panelWelcome.gameObject.activeSelf)
        {
            BuildEventCollections();
            return;
        }

        // Bring back event cat view...
        CloseViews();

        foreach (Button buttonView in buttonViews)
        {
            buttonView.gameObject.SetActive(true);
        }

        BuildEventCollections();
    }

    /// <summary>
    /// True unless PlayerAccount reports that a relogin is required; used on opening and by
    /// OnReLoginRequired.
    /// </summary>
    private bool SanityCheck()
    {
        if (GameEngineSingleton<PlayerAccount>.Instance.IsReLoginRequired())
            return false;

        return true;
    }

    /// <summary>
    /// Stops both timed polls by name and drops the relogin subscription; OnMenuClosing removes the
    /// network listener separately.
    /// </summary>
    public void Cleanup()
    {
        panelEventCollections.OnMenuClose();

        this.CancelInvoke("UpdateEventStats");
        this.CancelInvoke("FetchInventoryForReward");

        inventoryFetchEnabled = false;

        PlayerAccount.onReLoginRequired -= OnReLoginRequired;
    }

    public override void OnMenuClose()
    {
        base.OnMenuClose();
        Cleanup();
    }

    public override void OnMenuClosing()
    {
        base.OnMenuClosing();

        GameEngineSingleton<NetworkManager>.Instance.RemoveListener(this);
    }

    /// <summary>
    /// Destroys the old nodes, then makes one node for each enabled configuration of the selected
    /// collection, numbered from 1. It links the prev and next arrows and picks the page to scroll
    /// to. Without a challenge, the last-played event wins. With a challenge, the node with the
    /// matching UniqueEventID wins unless it is locked, in which case the challenge is declined.
    /// Example: configurations A, B (disabled) and C become nodes A(1) and C(2); if C was last
    /// played, selectIndex is 1.
    /// </summary>
    public void BuildEventNodes()
    {
        GameEngineMisc.DestroyChildGameObjects(scrollViewEvents.content, true, true, true);

        // Stays 0, the first node, when no remembered or challenged event matches.
        int selectIndex = 0;

        // With no collection selected, the content stays empty and the labels are left unchanged.
        if (selectedEventCollection != null)
        {
            labelEvent.text = "事件";
            labelEventSmall.text = "选择";
            buttonLabelNext.text = "开始";

#pragma warning disable 219
            int playerID = GameEngineSingleton<PlayerAccount>.Instance.userProfile.rank;

            int index = 0;
#pragma warning restore 219

            PanelEventNode prevEventNode = null;
            foreach (var eventConfiguration in selectedEventCollection.EventConfigurations)
            {
                if (eventConfiguration.Disabled)
                {
                    continue;
                }

                PanelEventNode eventNode = Instantiate(prefabEventNode.gameObject).GetComponent<PanelEventNode>();
                eventNode.menuOnlineChallenges = this;

                eventNode.panelNodeIndex = index + 1;


                eventNode.eventConfiguration = eventConfiguration;
                eventNode.viewport = scrollViewEvents.GetComponent<ScrollRect>().viewport;

                eventNode.transform.SetParent(scrollViewEvents.content, false);

                eventNode.isLocked = eventConfiguration.IsLocked();

                // Track which event config we chose last time
                if (selectedEventCollection.Name == GameEngineSingleton<GameProfile>.Instance.GetLastPlayedEventCollection() &&
                    eventConfiguration.EventID == GameEngineSingleton<GameProfile>.Instance.GetLastPlayedEvent(selectedEventCollection) && challengeRequest == null)
                {
                    selectIndex = index;
                }
                else if (challengeRequest != null && eventConfiguration.UniqueEventID == (string)challengeRequest.data["UniqueEventID"])
                {
                    // Incoming challenge request... select it and enter the lobby...
                    if (eventNode.isLocked)
                    {
                        // Declining sets challengeRequest to null, so later nodes in this loop
                        // fall back to the last-played rule.
                        GameEngineSingleton<NetworkManager>.Instance.SendIgnoreChallengeRequest(challengeRequest, "Event is locked for opponent");
                        challengeRequest = null;
                    }
                    else
                    {
                        selectIndex = index;
                    }
                }

                index++;

                // Each new node starts without a next arrow and turns on its predecessor's. As a
                // result only the last node lacks a next arrow and only the first lacks a prev
                // arrow.
                eventNode.buttonNextEvent.gameObject.SetActive(false);
                if (prevEventNode != null)
                {
                    prevEventNode.buttonNextEvent.gameObject.SetActive(true);
                    eventNode.buttonPrevEvent.gameObject.SetActive(true);
                }
                else
                {
                    eventNode.buttonPrevEvent.gameObject.SetActive(false);
                }

                prevEventNode = eventNode;

                // Locked nodes get no click handler. Clicking an unlocked node acts like Next, but
                // only while Next is active and interactable.
                if (!eventNode.isLocked)
                {
                    eventNode.buttonEventNode.onClick.AddListener(
                        () =>
                        {
                            if (buttonNext.IsActive() && buttonNext.interactable)
                            {
                                OnNextClicked();
                            }
                        }
                    );
                }
            }

            // The content is rebuilt before the scroll to the chosen page.
            scrollViewEvents.RebuildContent();

            scrollViewEvents.ScrollTo(selectIndex);

        }
    }

    /// <summary>
    /// Runs on each page change. It is ignored while the menu is closed or when the page holds the
    /// node already selected. It stores the new node and configuration, saves the event as last
    /// played and marks its lobby as not joined, so VerifySelection shows a disabled JOINING...
    /// button. It then joins the event's lobby if the network is ready; otherwise
    /// OnNetworkConnectedMaster joins it later.
    /// </summary>
    public void OnEventSelected(int index, Transform selectedPage)
    {
        if (IsOpen && selectedPage != null && selectedEventConfigurationNode != selectedPage.GetComponent<PanelEventNode>())
        {
            selectedEventConfigurationNode = selectedPage.GetComponent<PanelEventNode>();

            if (selectedEventConfigurationNode != null)
            {
                // A page without a PanelEventNode leaves the node null and keeps the previous
                // configuration.
                selectedEventConfiguration = selectedPage.GetComponent<PanelEventNode>().eventConfiguration;

                selectedEventConfigurationNode.Refresh();
                selectedEventConfigurationNode.UpdateLeaderboard();
            }

            if (selectedEventConfiguration != null)
            {
                GameEngineSingleton<GameProfile>.Instance.SetLastPlayedEvent(selectedEventCollection, selectedEventConfiguration);
                selectedEventConfiguration.joinedLobby = false;
            }

            VerifySelection("PLAY", "JOINING...");

            if ((selectedEventConfiguration != null) && GameEngineSingleton<NetworkManager>.Instance.IsConnectedAndReady())
            {
                JoinEventLobby(selectedEventConfiguration);
                // Fills the player count from the current lobby statistics at once, without
                // waiting for the next statistics callback.
                OnNetworkLobbyStatisticsUpdated();
            }
        }
    }

    public void OnShowRewardsClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        menuManager.ShowMenu(menuItems);
    }

    /// <summary>
    /// The single place that sets Next's interactability, the view buttons and Next's label. Its
    /// cases are checked in order: welcome panel, incomplete selection, lobby not yet joined,
    /// locked node (label becomes LOCKED), and otherwise everything enabled except views the
    /// collection hides. Next gets ok when it ends interactable and locked otherwise. Example:
    /// ("PLAY", "JOINING...") before the lobby joins leaves a disabled JOINING... button.
    /// </summary>
    void VerifySelection(string ok, string locked)
    {
        if (buttonNext == null)
            return;

        // The view buttons are made visible first; only the welcome branch hides them again.
        foreach (Button buttonView in buttonViews)
        {
            buttonView.gameObject.SetActive(true);
        }

        if (panelWelcome.gameObject.activeSelf)
        {
            buttonNext.interactable = true;

            foreach (Button buttonView in buttonViews)
            {
                buttonView.gameObject.SetActive(false);
            }
        }
        else if (selectedEventConfiguration == null ||
                 selectedEventCollection == null ||
                 selectedEventConfigurationNode == null)
        {
            buttonNext.interactable = false;

            foreach (Button buttonView in buttonViews)
            {
                buttonView.interactable = false;
            }
        }
        else if (selectedEventConfiguration != null && selectedEventConfiguration.joinedLobby == false)
        {
            buttonNext.interactable = false;

            foreach (Button buttonView in buttonViews)
            {
                buttonView.interactable = false;
            }
        }
        else if (selectedEventConfigurationNode.isLocked)
        {
            buttonNext.interactable = false;

            foreach (Button buttonView in buttonViews)
            {
                buttonView.interactable = false;
            }

            locked = "LOCKED";
        }
        else
        {
            buttonNext.interactable = true;

            foreach (Button buttonView in buttonViews)
            {
                buttonView.interactable = true;
            }

            // These per-collection flags disable single views after the blanket enable above, so
            // they must stay after it.
            if (selectedEventCollection != null && selectedEventCollection.HideLeaderboard)
                buttonLeaderboard.interactable = false;

            if (selectedEventCollection != null && selectedEventCollection.HidePrizes)
                buttonHistory.interactable = false;

            if (selectedEventCollection != null && selectedEventCollection.HideChallenges)
                buttonFriends.interactable = false;
        }

        // Label text follows from the final interactability, including the LOCKED override set in
        // the locked branch.
        if (buttonNext.interactable)
            buttonLabelNext.text = ok;
        else
            buttonLabelNext.text = locked;
    }

    /// <summary>
    /// Hides the first active side panel it finds, restores the event labels, the event selector
    /// and the view buttons, and returns true. With no panel open it only re-verifies and returns
    /// false. OnNextClicked uses the return value to treat Next as a back button.
    /// </summary>
    public bool CloseViews()
    {
        foreach (RectTransform panelView in panelViews)
        {
            if (panelView.gameObject.activeSelf)
            {
                panelView.gameObject.SetActive(false);
                labelEvent.text = "事件";
                labelEventSmall.text = "选择";
                panelEventSelect.gameObject.SetActive(true);
                foreach (Button buttonView in buttonViews)
                {
                    buttonView.gameObject.SetActive(true);
                }
                VerifySelection("PLAY", "JOINING...");
                return true;
            }
        }

        VerifySelection("PLAY", "JOINING...");

        return false;
    }

    /// <summary>
    /// Next has three roles, checked in order: continue from the welcome panel, close an open side
    /// panel, or start the selected event.
    /// </summary>
    public void OnNextClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        if (panelWelcome.gameObject.activeSelf)
        {
            BuildEventCollections();
            return;
        }

        foreach (RectTransform panelView in panelViews)
        {
            if (CloseViews())
            {
                // There was a panel view open... we just closed it. Lets not change scenes.
                return;
            }
        }

        StartSelectedEvent();
    }


    /// <summary>
    /// Needs both a collection and a configuration. The spinner shown here is hidden by each of the
    /// three callbacks passed on.
    /// </summary>
    public void StartSelectedEvent()
    {
        if (selectedEventCollection != null && selectedEventConfiguration != null)
        {
            ShowSpinner();

            GameEngineSingleton<PlayerAccount>.Instance.PrepareStartEvent(selectedEventConfiguration, false, OnReadyToStartEvent, OnInsufficientCoins, OnError);
        }
    }

    /// <summary>
    /// Panel handlers share one pattern: hide the event selector and every panel, show one panel,
    /// set new titles and relabel Next as a back button. CloseViews undoes this.
    /// </summary>
    public void OnPlayWithFriendClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        // Navigating by hand cancels any pending autoplay challenge.
        autoPlayChallengeEntry = null;

        panelEventSelect.gameObject.SetActive(false);

        foreach (RectTransform panelView in panelViews)
        {
            panelView.gameObject.SetActive(false);
        }
        panelFriends.gameObject.SetActive(true);

        if (selectedEventConfiguration != null)
        {
            imagePlayWithFriendBackground.sprite = selectedEventConfiguration.eventDefinition.spriteLogo;
        }

        buttonLabelNext.text = "返回";
        labelEvent.text = "朋友们";
        labelEventSmall.text = string.Empty;

        // The list is fetched anew each time the panel opens.
        RebuildFriends();
    }

    /// <summary>
    /// RebuildHistory reads selectedEventConfiguration.eventDefinition, so an event must be
    /// selected before this runs.
    /// </summary>
    public void OnHistoryClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        autoPlayChallengeEntry = null;

        panelEventSelect.gameObject.SetActive(false);

        foreach (RectTransform panelView in panelViews)
        {
            panelView.gameObject.SetActive(false);
        }
        panelHistory.gameObject.SetActive(true);

        labelEvent.text = "历史";
        labelEventSmall.text = string.Empty;
        buttonLabelNext.text = "返回";

        RebuildHistory();
    }

    /// <summary>
    /// Clicking info for the collection already shown works as a toggle: OnNextClicked closes the
    /// panel.
    /// </summary>
    public void OnEventCollectionInfoClicked(EventCollection eventCollection)
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        if (panelEventCollectionInfo.gameObject.activeSelf && panelEventCollectionInfo.eventCollection == eventCollection)
        {
            OnNextClicked();
            return;
        }

        autoPlayChallengeEntry = null;

        panelEventSelect.gameObject.SetActive(false);

        foreach (RectTransform panelView in panelViews)
        {
            panelView.gameObject.SetActive(false);
        }
        panelEventCollectionInfo.gameObject.SetActive(true);
        panelEventCollectionInfo.SetEventCollection(eventCollection);

        labelEvent.text = "事件";
        labelEventSmall.text = "信息";
        buttonLabelNext.text = "返回";
    }

    /// <summary>
    /// Shows info for the current selection and refreshes its leaderboard at once;
    /// SetEventConfiguration may receive null if nothing is selected.
    /// </summary>
    public void OnEventInfoClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        autoPlayChallengeEntry = null;

        panelEventSelect.gameObject.SetActive(false);

        foreach (RectTransform panelView in panelViews)
        {
            panelView.gameObject.SetActive(false);
        }
        panelEventInfo.gameObject.SetActive(true);
        panelEventInfo.SetEventConfiguration(selectedEventConfiguration);
        panelEventInfo.UpdateLeaderboard();

        if (selectedEventConfiguration != null)
        {
            imageEventInfoBackground.sprite = selectedEventConfiguration.eventDefinition.spriteLogo;
        }

        labelEvent.text = "事件";
        labelEventSmall.text = "信息";
        buttonLabelNext.text = "返回";
    }

    /// <summary>
    /// Called with a node whose leaderboard changed. Only data for the selected event is pushed,
    /// and only to the info or leaderboard panels that are visible.
    /// </summary>
    public void LeaderboardUpdated(PanelEventNode eventNode, bool scrollToTop = true)
    {
        if (eventNode.eventConfiguration == selectedEventConfiguration)
        {
            if (panelEventInfo.gameObject.activeSelf)
            {
                panelEventInfo.UpdateLeaderboard();
            }

            if (panelLeaderboard.gameObject.activeSelf)
            {
                RebuildLeaderboard(scrollToTop);
            }
        }
    }

    /// <summary>
    /// Like the other panel handlers, but RebuildLeaderboard reads selectedEventConfiguration
    /// without a null check.
    /// </summary>
    public void OnLeaderboardClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        autoPlayChallengeEntry = null;

        panelEventSelect.gameObject.SetActive(false);

        foreach (RectTransform panelView in panelViews)
        {
            panelView.gameObject.SetActive(false);
        }
        panelLeaderboard.gameObject.SetActive(true);

        if (selectedEventConfiguration != null)
        {
            imageLeaderboardBackground.sprite = selectedEventConfiguration.eventDefinition.spriteLogo;
        }

        labelEvent.text = "分数";
        labelEventSmall.text = string.Empty;
        buttonLabelNext.text = "返回";

        RebuildLeaderboard();
    }

    /// <summary>
    /// Success callback of PrepareStartEvent, and it does nothing if the menu has closed meanwhile.
    /// While a notification is on screen it retries itself after one second, hiding the spinner
    /// each time. It then stores the selection, cancels every invoke, drops network callbacks,
    /// clears the collection's new flag and opens the match menu.
    /// </summary>
    public void OnReadyToStartEvent()
    {
        HideSpinner();

        if (IsOpen)
        {
            if (NotificationIsShown())
            {
                this.Invoke("OnReadyToStartEvent", 1.0f);
            }
            else
            {

                GameEngineSingleton<GameProfile>.Instance.SetSelectedEventConfiguration(selectedEventConfiguration);

                this.CancelInvoke();

                GameEngineSingleton<NetworkManager>.Instance.RemoveListener(this);

                selectedEventCollection.SetNew(false);
                selectedEventCollection.SetLastPlayedResetTime();

                menuManager.ShowMenu(menuMatch);

                // Passes the pending challenge, null or not, to the match menu.
                menuMatch.challengeRequest = challengeRequest;
            }
        }
    }

    /// <summary>
    /// Also ends a challenge: before the shop opens on its currency view, the other player is told
    /// the challenge is ignored and the request is dropped.
    /// </summary>
    public void OnInsufficientCoins()
    {
        HideSpinner();

        if (IsOpen)
        {
            if (challengeRequest != null)
            {
                GameEngineSingleton<NetworkManager>.Instance.SendIgnoreChallengeRequest(challengeRequest, "Insufficient coins for opponent");
                challengeRequest = null;
            }

            menuManager.ShowMenu(menuItems);
            menuItems.ShowCurrency("CN", "INSUFFICIENT COINS");
        }
    }

    public void OnBackClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        BackToMenu(menuGameModeSelect, false);
    }

    /// <summary>
    /// Cancels invokes and network callbacks before leaving. With relogin true, the menu is passed
    /// to Relogin instead of being shown directly.
    /// </summary>
    private void BackToMenu(Menu menu, bool relogin)
    {
        SaveSelection();

        this.CancelInvoke();

        GameEngineSingleton<NetworkManager>.Instance.RemoveListener(this);

        if (relogin == false)
        {
            menuManager.ShowMenu(menu);
        }
        else
        {
            GameEngineSingleton<PlayerAccount>.Instance.Relogin(menuManager, menu);
        }
    }

    public void OnOptionsClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
    }

    public void SaveSelection()
    {
    }

    /// <summary>
    /// Debug path that starts the event against a made-up opponent with EventReason.Simulate. Its
    /// success callback stores a fake result, and returnToMenuAfterGame is set to MenuMatchResult
    /// first.
    /// </summary>
    public void SimulateWin()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        GameEngineSingleton<GameProfile>.Instance.SetSelectedEventConfiguration(selectedEventConfiguration);

        GameEngineSingleton<GameProfile>.Instance.returnToMenuAfterGame = "MenuMatchResult";

        ShowSpinner();

        NetworkPlayer player = new NetworkPlayer();
        player.playFabId = "0";
        player.name = "SIMULATE_WIN_PLAYER";

        GameEngineSingleton<PlayerAccount>.Instance.StartEvent(GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration, player, EventReason.Simulate, OnReadyToStartSimulateWin, OnInsufficientCoins, OnError);
    }

    public void SimulateDraw()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        GameEngineSingleton<GameProfile>.Instance.SetSelectedEventConfiguration(selectedEventConfiguration);

        GameEngineSingleton<GameProfile>.Instance.returnToMenuAfterGame = "MenuMatchResult";

        ShowSpinner();

        NetworkPlayer player = new NetworkPlayer();
        player.playFabId = "0";
        player.name = "SIMULATE_DRAW_PLAYER";

        GameEngineSingleton<PlayerAccount>.Instance.StartEvent(GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration, player, EventReason.Simulate, OnReadyToStartSimulateDraw, OnInsufficientCoins, OnError);
    }

    /// <summary>
    /// Unlike the win and draw paths, this one drops the relogin subscription and the network
    /// listener before starting.
    /// </summary>
    public void SimulateLose()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        GameEngineSingleton<GameProfile>.Instance.SetSelectedEventConfiguration(selectedEventConfiguration);

        GameEngineSingleton<GameProfile>.Instance.returnToMenuAfterGame = "MenuMatchResult";

        ShowSpinner();

        PlayerAccount.onReLoginRequired -= OnReLoginRequired;

        GameEngineSingleton<NetworkManager>.Instance.RemoveListener(this);

        NetworkPlayer player = new NetworkPlayer();
        player.playFabId = "0";
        player.name = "SIMULATE_LOSE_PLAYER";

        GameEngineSingleton<PlayerAccount>.Instance.StartEvent(GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration, player, EventReason.Simulate, OnReadyToStartSimulateLose, OnInsufficientCoins, OnError);
    }


    /// <summary>
    /// Reloads the active scene; the simulate callbacks assign it as onMenuClosed.
    /// </summary>
    public void ReloadScene()
    {
        SceneManager.LoadScene(SceneManagerHelper.ActiveSceneName);
    }

    /// <summary>
    /// Integer Random.Range excludes its upper bound, so the first score is 5000 to 9999 and the
    /// second 0 to 3999. The first therefore always exceeds the second. ReloadScene is assigned as
    /// the close callback before ShowMenu is called with no menu.
    /// </summary>
    public void OnReadyToStartSimulateWin()
    {
        HideSpinner();

        MultiplayerResult multiplayerResult = new MultiplayerResult(MultiplayerResult.Reason.Simulate, null, null,
            UnityEngine.Random.Range(5000, 10000),
            UnityEngine.Random.Range(0, 4000));

        GameEngineSingleton<GameProfile>.Instance.multiplayerResult = multiplayerResult;

        onMenuClosed = ReloadScene;

        menuManager.ShowMenu();
    }

    public void OnReadyToStartSimulateDraw()
    {
        HideSpinner();

        // One roll of 5000 to 19999 is used for both scores, so they are always equal.
        int draw = UnityEngine.Random.Range(5000, 20000);

        MultiplayerResult multiplayerResult = new MultiplayerResult(MultiplayerResult.Reason.Simulate, null, null,
            draw,
            draw);

        GameEngineSingleton<GameProfile>.Instance.multiplayerResult = multiplayerResult;

        onMenuClosed = ReloadScene;

        menuManager.ShowMenu();
    }

    public void OnReadyToStartSimulateLose()
    {
        HideSpinner();

        // Mirror of the win case: the first score is 0 to 3999 and the second 5000 to 9999, so the
        // first is always lower.
        MultiplayerResult multiplayerResult = new MultiplayerResult(MultiplayerResult.Reason.Simulate, null, null,
            UnityEngine.Random.Range(0, 4000),
            UnityEngine.Random.Range(5000, 10000));

        GameEngineSingleton<GameProfile>.Instance.multiplayerResult = multiplayerResult;

        onMenuClosed = ReloadScene;

        menuManager.ShowMenu();
    }

    /// <summary>
    /// Acts only when the account needs a relogin; any other error just hides the spinner.
    /// </summary>
    public void OnError()
    {
        HideSpinner();

        if (GameEngineSingleton<PlayerAccount>.Instance.IsReLoginRequired())
        {
            this.CancelInvoke();

            GameEngineSingleton<PlayerAccount>.Instance.Relogin(menuManager, menuMain);
        }
    }

    /// <summary>
    /// Polls the inventory every 10 seconds, first after 10 seconds, until Cleanup cancels it; the
    /// flag keeps repeats from stacking.
    /// </summary>
    public void EnableInventoryFetchForReward()
    {
        if (!inventoryFetchEnabled)
        {
            Debug.Log("MenuOnlineChallenge: Enable Inventory fetch...");

            inventoryFetchEnabled = true;
            InvokeRepeating("FetchInventoryForReward", 10.0f, 10.0f);
        }
    }

    public void FetchInventoryForReward()
    {
        GameEngineSingleton<PlayerAccount>.Instance.UpdateUserInventory();
    }

    //==========================NETWORK MANAGER================================//
    public override void OnNetworkConnectedMaster()
    {
        // Covers an event selected before the connection was ready; its lobby is joined once the
        // master connection arrives.
        if ((selectedEventConfiguration != null) && GameEngineSingleton<NetworkManager>.Instance.IsConnectedAndReady())
        {
            JoinEventLobby(selectedEventConfiguration);
        }
    }

    public override void OnNetworkConnectFailed(DisconnectCause cause)
    {

    }

    /// <summary>
    /// Leaves any room, marks the current selection as not joined and shows JOINING... before
    /// asking for the SQL lobby named by the event's UniqueEventID. Callers pass
    /// selectedEventConfiguration. OnNetworkLobbyJoined completes the sequence.
    /// </summary>
    public void JoinEventLobby(EventConfiguration eventConfiguration)
    {
        GameEngineSingleton<NetworkManager>.Instance.LeaveRoom();

        if (selectedEventConfiguration != null)
        {
            selectedEventConfiguration.joinedLobby = false;
        }

        VerifySelection("PLAY", "JOINING...");

        GameEngineSingleton<NetworkManager>.Instance.JoinLobby(eventConfiguration.UniqueEventID, LobbyType.SqlLobby);
    }

    /// <summary>
    /// Lobby joins for an event that is no longer selected are ignored, for example after the user
    /// has scrolled on.
    /// </summary>
    public override void OnNetworkLobbyJoined(string name)
    {
        base.OnNetworkLobbyJoined(name);

        // A match sets joinedLobby, which lets VerifySelection enable Next with the label PLAY.
        if ((selectedEventConfiguration != null) && selectedEventConfiguration.UniqueEventID == name)
        {
            selectedEventConfiguration.joinedLobby = true;

            VerifySelection("PLAY", "WAITING...");

            // A pending challenge for this event is started by pressing Next automatically.
            if (challengeRequest != null && selectedEventConfiguration.UniqueEventID == (string)challengeRequest.data["UniqueEventID"])
                OnNextClicked();
        }
    }

    /// <summary>
    /// A failed random join sends the menu back into the event's lobby.
    /// </summary>
    public override void OnNetworkRoomJoinRandomFailed(int errorCode)
    {
        if (selectedEventConfiguration != null)
        {
            JoinEventLobby(selectedEventConfiguration);
        }
    }

    /// <summary>
    /// Rejoining the lobby and then leaving the room keeps this menu outside rooms.
    /// </summary>
    public override void OnNetworkRoomJoined()
    {
        if (selectedEventConfiguration != null)
        {
            JoinEventLobby(selectedEventConfiguration);
        }

        GameEngineSingleton<NetworkManager>.Instance.LeaveRoom();
    }

    public override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Random autoplay input on each call. The welcome panel has a 1 in 250 chance to continue. A
    /// joined lobby has a 5 in 100 chance to act, split evenly between Next and Back. If neither
    /// returned, there is a 1 in 200 chance to open the friends panel.
    /// </summary>
    public override void UpdateAutoplay()
    {
        base.UpdateAutoplay();

        if (this.buttonNext.gameObject.GetActive())
        {
            if (panelWelcome.gameObject.activeSelf && UnityEngine.Random.Range(0, 250) < 1)
            {
                OnNextClicked();

                return;
            }

            if (selectedEventConfiguration != null)
            {
                if (selectedEventConfiguration.joinedLobby && UnityEngine.Random.Range(0, 100) < 5)
                {
                    if (UnityEngine.Random.Range(0, 100) < 50)
                        OnNextClicked();
                    else
                        OnBackClicked();

                    return;
                }
            }
        }

        if (UnityEngine.Random.Range(0, 200) == 0)
        {
            OnPlayWithFriendClicked();
        }
    }

    /// <summary>
    /// Negative counts are raised to 0, and the singular form is used only for exactly one player.
    /// Example: -1 gives "0 players", and 1 gives "1 player".
    /// </summary>
    public override void OnNetworkLobbyStatisticsUpdated()
    {
        if (selectedEventConfigurationNode != null)
        {
            if (selectedEventConfiguration != null)
            {
                int playersOnline = GameEngineSingleton<NetworkManager>.Instance.GetPlayerCountInLobby(selectedEventConfiguration.UniqueEventID);

                if (playersOnline < 0)
                    playersOnline = 0;

                if (playersOnline == 1)
                {
                    selectedEventConfigurationNode.labelPlayers.text = System.String.Empty + playersOnline + " player";
                }
                else
                {
                    selectedEventConfigurationNode.labelPlayers.text = System.String.Empty + playersOnline + " players";
                }

                selectedEventConfigurationNode.labelRegion.text = "(" + GameEngineSingleton<NetworkManager>.Instance.GetConnectedRegion() + " Server)";
            }
        }
    }

    /// <summary>
    /// Clears the list and its navigation, then fetches friends asynchronously. The callback stops
    /// adding entries if the menu has closed, links gamepad navigation between the header, the
    /// first and last entries and the manage button, and shows empty-state text when no friend was
    /// added. A friend's challenge button sends an invitation push to an offline friend; for an
    /// online friend it prepares the event, builds a challengeRequest and starts the event.
    /// </summary>
    public void RebuildFriends()
    {
        textNoFriendsYet.gameObject.SetActive(true);
        textNoFriendsYet.text = "查找朋友...";
        buttonManageFriends.gameObject.SetActive(false);

        GameEngineMisc.DestroyChildGameObjects(scrollRectFriends.content, true, true, true);

        // Navigation falls back to these links until results arrive.
        focusableHeaderFriends.SetNavigationDown(null);
        focusableManageFriends.SetNavigationUp(buttonNext);

        ShowSpinner();

        GameEngineSingleton<PlayerAccount>.Instance.GetFriendsList(
            (GameEnginePlayerAccountFriendsListResults result) =>
            {
                int childIndex = 0;

                HideSpinner();

                foreach (GameEnginePlayerAccountFriendsListEntry entry in result.entries)
                {
                    // The menu may close while the request is in flight; entries stop being added
                    // then.
                    if (!IsOpen)
                        break;

                    // Counts the entries added; zero selects the empty-state text below.
                    childIndex++;

                    FriendEntry friendEntry = null;

                    friendEntry = Instantiate(prefabFriendEntry.gameObject, Vector3.zero, Quaternion.identity).GetComponent<FriendEntry>();
                    friendEntry.facebookID = entry.facebookID;
                    friendEntry.playerID = entry.playerID;
                    friendEntry.labelName.text = string.Empty + entry.userDisplayName;
                    friendEntry.transform.SetParent(scrollRectFriends.content, false);
                    friendEntry.chatFriend = GameEngineSingleton<NetworkManager>.Instance.AddChatFriend(friendEntry.playerID);

                    friendEntry.UpdateProfile();

                    // The lambda captures this iteration's friendEntry, so each button acts on its
                    // own friend.
                    friendEntry.buttonChallenge.onClick.AddListener(() =>
                        {
                            GameEngineSingleton<GameEngineAudio>.Instance.Click();

                            // An offline friend gets an invitation push and is marked invited,
                            // which changes the online status shown.
                            if (friendEntry.IsOnline() == false)
                            {
                                GameEngineSingleton<NetworkManager>.Instance.SendChallengeRequestInvitationPush(friendEntry.playerID);

                                friendEntry.invited = true;

                                friendEntry.UpdateOnlineStatus();

                                // For iOS, !! MAKE SURE OS Notifications Are Enabled !!
                                if (GameEngineSingleton<GameEnginePushNotification>.Instance.ArePushNotificationEnabled() == false)
                                {
                                    Dialog dialog;

                                    dialog = Instantiate(prefabDialog.gameObject).GetComponent<Dialog>();
                                    dialog.labelHeader.text = "允许通知";
                                    dialog.labelButtonRight.text = "确定";
                                    dialog.labelTitle.text = "请在设置应用程序中启用通知 FOR " + GameEngine.buildConfiguration.appName.ToUpper() + " 从而能 功能正常的邀请";
                                    dialog.labelText.text = string.Empty;

                                    dialog.onRightButton = null;
                                    dialog.initialSelectedGameObject = dialog.panelButtonRight;

                                    menuManager.PushMenu(dialog);

                                    // The dialog presses its own right button after a random 1 to
                                    // 2 seconds.
                                    dialog.Invoke("OnRightButtonClicked", UnityEngine.Random.Range(1.0f, 2.0f));
                                }
                            }
                            else if (friendEntry.chatFriend != null && friendEntry.chatFriend.onlineStatus > 0)
                            {
                                // Reached only for a chat friend whose onlineStatus is above 0. If
                                // IsOnline is true but no such chat status exists, the click does
                                // nothing past the sound.
                                ShowSpinner();

                                GameEngineSingleton<PlayerAccount>.Instance.PrepareStartEvent(selectedEventConfiguration,
                                    false,
                                    () =>
                                    {
                                        // The request carries the fee, the event ID and a room ID
                                        // made by joining the own account ID, a random 0 to 99999
                                        // and the friend's ID, plus the sender's country and rank.
                                        // sendRequest is then set to true.
                                        challengeRequest = new GameEngineChallengeRequest(friendEntry.playerID,
                                                                                          friendEntry.labelName.text,
                                                                                          friendEntry.imageProfile.sprite);

                                        challengeRequest.data.Add("Fee", selectedEventConfiguration.Fee);
                                        challengeRequest.data.Add("UniqueEventID", selectedEventConfiguration.UniqueEventID);
                                        challengeRequest.data.Add("UniqueRoomID", string.Empty + GameEngineSingleton<PlayerAccount>.Instance.userProfile.userPlayerAccountID + string.Empty + UnityEngine.Random.Range(0, 100000) + string.Empty + friendEntry.playerID);

                                        challengeRequest.data.Add("SenderCountry", GameEngineSingleton<PlayerAccount>.Instance.userProfile.userCountryCode);
                                        challengeRequest.data.Add("SenderRank", GameEngineSingleton<PlayerAccount>.Instance.userProfile.rank);

                                        challengeRequest.sendRequest = true;

                                        StartSelectedEvent();
                                    },
                                    OnInsufficientCoins, OnError);
                            }
                        }
                    );

                    // During autoplay the first friend to win a 10 percent roll is picked.
                    if (GameEngineSingleton<Autoplay>.Instance.isAutoplayActive && autoPlayChallengeEntry == null)
                    {
                        if (UnityEngine.Random.Range(0, 100) < 10)
                        {
                            autoPlayChallengeEntry = friendEntry;
                        }
                    }
                }

                // Navigation is rebuilt only while open: header to first entry and back, and last
                // entry to the manage button and back. With no entries, the header and the manage
                // button point at each other.
                if (IsOpen)
                {
                    if (scrollRectFriends.content.childCount > 0)
                    {
                        focusableHeaderFriends.SetNavigationDown(scrollRectFriends.content.GetChild(0).GetComponent<FriendEntry>().buttonChallenge.GetComponent<Selectable>());
                        scrollRectFriends.content.GetChild(0).GetComponent<FriendEntry>().buttonChallenge.GetComponent<GameEngineFocusable>().SetNavigationUp(focusableHeaderFriends.GetComponent<Selectable>());

                        focusableManageFriends.SetNavigationUp(scrollRectFriends.content.GetChild(scrollRectFriends.content.childCount - 1).GetComponent<FriendEntry>().buttonChallenge.GetComponent<Selectable>());
                        scrollRectFriends.content.GetChild(scrollRectFriends.content.childCount - 1).GetComponent<FriendEntry>().buttonChallenge.GetComponent<GameEngineFocusable>().SetNavigationDown(focusableManageFriends.GetComponent<Selectable>());
                    }
                    else
                    {
                        focusableHeaderFriends.SetNavigationDown(focusableManageFriends.GetComponent<Selectable>());
                        focusableManageFriends.SetNavigationUp(focusableHeaderFriends.GetComponent<Selectable>());
                    }

                    scrollViewFriends.Scroll(GameEngineScrollView.ScrollTo.Top, true);

                    // The autoplay pick is submitted once the list and its navigation are in
                    // place.
                    if (autoPlayChallengeEntry != null)
                    {
                        AutoPlayChallengeFriend();
                    }

                    if (childIndex == 0)
                    {
                        textNoFriendsYet.text = "在任何活动中，首先添加或邀请朋友直接挑战他们";
                        buttonManageFriends.gameObject.SetActive(true);
                        textButtonManageFriends.text = "添加朋友";
                    }
                    else
                    {
                        textNoFriendsYet.gameObject.SetActive(false);
                        buttonManageFriends.gameObject.SetActive(true);
                        textButtonManageFriends.text = "管理朋友";
                    }
                }
            },
        (GameEnginePlayerAccountError error) =>
            {
                // On failure the empty-state text and the add button are shown; textNoFriendsYet
                // is still visible from the start of the method.
                textNoFriendsYet.text = "在任何活动中，首先添加或邀请朋友直接挑战他们";
                buttonManageFriends.gameObject.SetActive(true);
                textButtonManageFriends.text = "添加朋友";

                HideSpinner();
            }
        );
    }

    /// <summary>
    /// Requires a selected configuration. The completion callback hides the spinner and the loading
    /// text and links the header's navigation with the first row when there is one.
    /// </summary>
    public void RebuildLeaderboard(bool scrollToTop = true)
    {
        ShowSpinner();

        labelLeaderboardName.text = selectedEventConfiguration.eventCollection.Name + " - " + selectedEventConfiguration.eventDefinition.eventName;
        textLeaderboard.gameObject.SetActive(true);
        textLeaderboard.text = "载入排行榜...";

        panelLeaderboard.UpdateLeaderboard(this, selectedEventConfiguration.Leaderboard, prefabLeaderboardEntry, true, scrollToTop,
                                           () =>
                                           {
                                               HideSpinner();

                                               if (panelLeaderboard.scrollRect.content.childCount > 0)
                                               {
                                                   focusableHeaderLeaderboard.GetComponent<GameEngineFocusable>().SetNavigationDown(panelLeaderboard.scrollRect.content.GetChild(0).GetComponent<Selectable>());
                                                   panelLeaderboard.scrollRect.content.GetChild(0).GetComponent<GameEngineFocusable>().SetNavigationUp(focusableHeaderLeaderboard.GetComponent<Selectable>());
                                               }

                                               textLeaderboard.gameObject.SetActive(false);
                                           }
                                          );
    }

    /// <summary>
    /// Same pattern as RebuildFriends, for the selected event's recent games. Each entry's profile
    /// button opens the profile popup for that entry's player, and the loading text is hidden only
    /// when entries were added.
    /// </summary>
    public void RebuildHistory()
    {
        textHistory.gameObject.SetActive(true);
        textHistory.text = "加载历史记录...";

        GameEngineMisc.DestroyChildGameObjects(scrollRectHistory.content, true, true, true);

        focusableHeaderHistory.SetNavigationDown(null);

        ShowSpinner();

        GameEngineSingleton<PlayerAccount>.Instance.GetEventHistory(selectedEventConfiguration.eventDefinition.eventID,
            (GameEnginePlayerAccountGetHistoryResult result) =>
            {
                int childIndex = 0;

                HideSpinner();

                // A null Games list skips the list and falls through to the empty text.
                if (result.Games != null)
                {
                    foreach (GameEnginePlayerAccountGetHistoryGame game in result.Games)
                    {
                        if (!IsOpen)
                            break;

                        childIndex++;

                        HistoryEntry historyEntry = null;
                        historyEntry = Instantiate(prefabHistoryEntry.gameObject, Vector3.zero, Quaternion.identity).GetComponent<HistoryEntry>();
                        historyEntry.avatarURL = game.Avatar;
                        historyEntry.playerID = game.ID;
                        historyEntry.labelName.text = string.Empty + game.Name;
                        historyEntry.SetResult(game.Result, game.Score, game.ScoreOp);
                        historyEntry.transform.SetParent(scrollRectHistory.content, false);

                        historyEntry.UpdateProfile();

                        // The lambda captures this iteration's historyEntry, so each button opens
                        // its own player's profile.
                        historyEntry.buttonViewProfile.onClick.AddListener(() =>
                            {
                                GameEngineSingleton<GameEngineAudio>.Instance.Click();

                                menuProfilePopup.playerID = historyEntry.playerID;
                                menuManager.PushMenu(menuProfilePopup);
                            }
                        );
                    }

                    // If the menu closed during the fetch, navigation and text updates are
                    // skipped.
                    if (!IsOpen)
                        return;

                    if (scrollRectHistory.content.childCount > 0)
                    {
                        focusableHeaderHistory.SetNavigationDown(scrollRectHistory.content.GetChild(0).GetComponent<HistoryEntry>().buttonViewProfile.GetComponent<Selectable>());
                        scrollRectHistory.content.GetChild(0).GetComponent<HistoryEntry>().buttonViewProfile.GetComponent<GameEngineFocusable>().SetNavigationUp(focusableHeaderHistory.GetComponent<Selectable>());
                    }

                    scrollViewHistory.Scroll(GameEngineScrollView.ScrollTo.Top, true);
                }

                if (childIndex == 0)
                {
                    textHistory.text = "此事件没有最近的游戏";
                }
                else
                {
                    textHistory.gameObject.SetActive(false);
                }
            },
        (GameEnginePlayerAccountError error) =>
            {
                textHistory.text = "此事件没有最近的游戏";

                HideSpinner();
            }
        );
    }

    /// <summary>
    /// Refreshes every friend row while the friends panel is visible; each child of the list
    /// content is expected to carry a FriendEntry.
    /// </summary>
    public override void OnChatOnlineStatusChanged(GameEngineChatFriend friend)
    {
        if (panelFriends.gameObject.activeSelf)
        {
            foreach (Transform child in scrollRectFriends.content)
            {
                FriendEntry friendEntry = child.GetComponent<FriendEntry>();

                friendEntry.UpdateOnlineStatus();
            }
        }
    }

    public void OnManageFriendsClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        menuManager.ShowMenu(menuFriends);
    }

    /// <summary>
    /// Sends a submit event to the chosen friend's challenge button, so the same handler runs as
    /// for a real press.
    /// </summary>
    private void AutoPlayChallengeFriend()
    {
        if ((autoPlayChallengeEntry != null) && IsInteractable() && IsOpen)
        {
            PointerEventData pointerData = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute<ISubmitHandler>(autoPlayChallengeEntry.buttonChallenge.gameObject, pointerData, ExecuteEvents.submitHandler);
        }

    }

    //==========================NOTIFICATIONS=================================//
    public void OnReLoginRequired()
    {
        // Reacts only when this menu is open, on top and still needs a relogin; it then leaves for
        // the main menu through Relogin.
        if (IsOpen && menuManager.CurrentMenu == this && SanityCheck() == false)
        {
            BackToMenu(menuMain, true);
        }
    }

    //==========================GAMEPAD=================================//
    public void SelectPrevEvent()
    {
        // Gamepad paging through the event nodes.
        scrollViewEvents.ScrollPrev();
    }

    public void SelectNextEvent()
    {
        scrollViewEvents.ScrollNext();
    }
}
