//using GameEngine;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;
/// <summary>
/// Menu for picking a free-ride level from a snapping scroll view. Each time it opens it rebuilds
/// one node per enabled free-ride level and scrolls to the last played one. Page changes from the
/// scroll view keep the selected level and node in step. The Next button starts the game only when
/// a level is selected and unlocked, and after any entry fee has been accepted.
/// </summary>
public class MenuGameModeFreeRide : Menu
{
    public Menu                            menuGameModeSelect;
    public GameEngineSnapScrollView        scrollViewLevels;
    public Transform                       panelLevelNodes;
    public PanelLevelNode                  prefabPanelLevelNode;
    public LevelDefinition                 levelSelected = null;
    public PanelLevelNode                  levelSelectedNode = null;
    public Button                          buttonNext;
    public Menu                            menuGameSettings;
    public string                          storageKey;
    public Text                            labelHeader;
    public MenuShop                        menuItems;
    public Menu                            menuMain;
    public Dialog                          prefabDialog;
    /// <summary>
    /// Guards against starting the game twice. OnMenuOpening resets it, so a start is possible
    /// again only after the menu reopens.
    /// </summary>
    private bool                           gameStarted = false;

    public MenuGameModeFreeRide()
    {
    }

    public override void Awake()
    {
        base.Awake();
        // Subscribed once here rather than on each opening, so the handler is not added more than
        // once.
        scrollViewLevels.onPageChange += OnLevelChanged;
    }

    public override void OnMenuOpening()
    {
        base.OnMenuOpening();
        // Clears the selection before rebuilding. If no shown level matches the last played name,
        // both stay null and Next stays disabled unless a page change sets them.
        levelSelected = null;
        levelSelectedNode = null;
        gameStarted = false;
        BuildLevelNodes(this.scrollViewLevels, this.panelLevelNodes);
        VerifySelection();
    }

    /// <summary>
    /// Next is enabled only when both a level and its node are set and the node is unlocked; every
    /// other case disables it.
    /// </summary>
    private void VerifySelection()
    {
        if (this.levelSelected == null || this.levelSelectedNode == null || this.levelSelectedNode.isLocked)
        {
            this.buttonNext.interactable = false;
        }
        else
        {
            this.buttonNext.interactable = true;
        }
    }

    public void BuildLevelNodes(GameEngineSnapScrollView scrollView, Transform panelLevelNodes)
    {
        // Defaults to the first page when the last played level is not among the shown levels.
        int position = 0;

        // Removes the nodes from any earlier opening so they do not pile up.
        GameEngineMisc.DestroyChildGameObjects(panelLevelNodes);
        var levelDefinitions = GameEngineSingleton<GameProfile>.Instance.levelDefinitions;
        int rank = GameEngineSingleton<PlayerAccount>.Instance.userProfile.rank;
        int levelIndex = 0;
        string lastPlayedLevelName = GameEngineSingleton<GameProfile>.Instance.GetLastPlayedLevel();

        foreach (LevelDefinition levelDefinition in levelDefinitions)
        {
            if (!levelDefinition.disabled && levelDefinition.isFreeRideLevel)
            {
                var panelLevelNode = (GameObject.Instantiate(this.prefabPanelLevelNode)).GetComponent<PanelLevelNode>();
                panelLevelNode.gameMode = GameEngineSingleton<GameProfile>.Instance.selectedGameModeDefinition;
                panelLevelNode.eventDefinition = null;
                panelLevelNode.levelDefinition = levelDefinition;
                panelLevelNode.transform.SetParent(panelLevelNodes, false);
                // Selects the node matching the stored last played level name, using the same key
                // that SaveSelection writes.
                if (levelDefinition.levelName == lastPlayedLevelName)
                {
                    // levelIndex counts only the levels that get a node, so it lines up with the
                    // scroll view's page index. For example, if the second shown level is the last
                    // played one, it scrolls to page 1 even when skipped levels come before it.
                    position = levelIndex;
                    levelSelectedNode = panelLevelNode;
                    levelSelected = levelDefinition;
                }
                // Locked when the player's rank is below the level's free-ride unlock rank; for
                // example, rank 3 against a required rank of 5 gives a locked node.
                panelLevelNode.isLocked = rank < levelDefinition.lockRankFreeRide;
                levelIndex += 1;
            }
        }
        // Rebuilds after all nodes are parented, so the scroll view sees the full set before it
        // scrolls.
        scrollView.RebuildContent();
        scrollView.ScrollTo(position, false);
    }

    public void OnLevelChanged(int index, Transform transform)
    {
        // A null transform means there is no current page, so the selection is cleared.
        if (transform == null)
        {
            this.levelSelected = null;
            this.levelSelectedNode = null;
        }
        else
        {
            var panelLevelNode = transform.GetComponent<PanelLevelNode>();
            this.levelSelected = panelLevelNode.levelDefinition;
            this.levelSelectedNode = panelLevelNode;
            this.levelSelectedNode.Refresh();
            // Stores each page the user lands on, but SaveSelection skips locked nodes.
            SaveSelection();
        }
        VerifySelection();
    }

    public override void OnMenuOpened()
    {
        base.OnMenuOpened();
        if (GameEngineSingleton<PlayerAccount>.Instance.IsReLoginRequired())
        {
            GameEngineSingleton<PlayerAccount>.Instance.Relogin(this.menuManager, this.menuMain);
        }
        this.notificationsEnabled = true;
    }

    public override void UpdateAutoplay()
    {
        base.UpdateAutoplay();
        // Random.Range with ints excludes the upper bound, so each call has a 1 in 75 chance of
        // going back. Only when that misses does it try a 1 in 100 chance of pressing Next.
        if (UnityEngine.Random.Range(0, 75) == 1)
        {
            OnBackClicked();
        }
        else if (UnityEngine.Random.Range(0, 100) == 1)
        {
            OnNextClicked();
        }
    }

    public void OnNextClicked()
    {
        // Checks the selection again, not just the button state, since autoplay can call this
        // directly.
        if (GameEngineSingleton<Autoplay>.Instance.IsMenuInteractable(this, true) && !(this.levelSelectedNode == null) && !(this.levelSelected == null) && this.buttonNext.interactable)
        {
            GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
            SaveSelection();
            // A free level (fee 0 or less) starts at once. Otherwise the coin call must return
            // true, or the insufficient-coins path runs.
            if (
                this.levelSelected.fee > 0
                && !GameEngineSingleton<PlayerAccount>.Instance.OfflineCoinUsage("CN", this.levelSelected.fee)
            )
            {
                OnInsufficientCoins();
            }
            else
            {
                OnReadyToStartEvent();
            }
        }
    }
    public void OnReadyToStartEvent()
    {
        HideSpinner();
        if (!this.gameStarted)
        {
            this.gameStarted = true;
            GameEngineSingleton<NetworkManager>.Instance.Reset();
            GameEngineSingleton<GameProfile>.Instance.SetSelectedLevelDefinition(this.levelSelected, GameMode.Training);
            // Stores this menu's name so the game can come back here when it ends.
            GameEngineSingleton<GameProfile>.Instance.returnToMenuAfterGame = this.name;
            GameEngineSingleton<NetworkManager>.Instance.SetChatOnlineStatus(ChatRoomm.OnlineStatus.Busy, "Playing");
            menuManager.StartGame(menuManager.CurrentMenu, this.levelSelected.sceneName);
        }
    }

    public void OnInsufficientCoins()
    {
        HideSpinner();
        // Players who are not logged in get a dialog whose left button, or close, leads to the
        // main menu. Logged-in players are sent to the shop showing the currency.
        if (!GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
        {
            Dialog dialog = GameObject.Instantiate(prefabDialog).GetComponent<Dialog>();
            dialog.labelHeader.text = "资金不足";
            dialog.labelButtonLeft.text = "线上游戏";
            dialog.labelTitle.text = "请上网领取免费硬币";
            dialog.labelText.text = string.Empty;
            dialog.onLeftButton = OnPlayOnline;
            dialog.initialSelectedGameObject = dialog.panelButtonLeft;
            dialog.onCloseIsLeft = true;
            menuManager.PushMenu(dialog, null);
        }
        else
        {
            menuManager.ShowMenu(menuItems);
            menuItems.ShowCurrency("CN", "INSUFFICIENT COINS");
        }
    }

    public void OnPlayOnline(Dialog dialog)
    {
        menuManager.ShowMenu(menuMain);
    }

    public void OnError()
    {
        HideSpinner();
        if (GameEngineSingleton<PlayerAccount>.Instance.IsReLoginRequired())
        {
            GameEngineSingleton<PlayerAccount>.Instance.Relogin(this.menuManager, this.menuMain);
        }
    }

    public void OnBackClicked()
    {
        if (GameEngineSingleton<Autoplay>.Instance.IsMenuInteractable(this, true))
        {
            SaveSelection();
            GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
            this.menuManager.ShowMenu(this.menuGameModeSelect);
        }
    }

    public void OnOptionsClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
    }

    public void SaveSelection()
    {
        // Saves when there is no node or the node is unlocked, so a locked level never becomes the
        // stored last played level.
        if (!(this.levelSelectedNode != null) || !this.levelSelectedNode.isLocked)
        {
            if (this.levelSelected != null)
            {
                GameEngineSingleton<GameProfile>.Instance.SetLastPlayedLevel(this.levelSelected.levelName);
            }
        }
    }

    public void OnApplicationPause(bool pause)
    {
        // Runs only on resume while this menu is open and current, and only if the user is logged
        // in and needs to log in again.
        if (!pause && this.IsOpen && this.menuManager.CurrentMenu == this && GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn() && GameEngineSingleton<PlayerAccount>.Instance.IsReLoginRequired())
        {
            GameEngineSingleton<PlayerAccount>.Instance.Relogin(this.menuManager, this.menuMain);
        }
    }


}
