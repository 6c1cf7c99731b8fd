/*
 * Runs the in-game heads-up display. It assigns the left and right player panels to the local
 * player and the opponent. Each frame it rewrites the local time and score labels only when their
 * values change. Other code sets the opponent's score, time and connection warning through its
 * public methods. Reward unlocks reported by Items are queued as bubbles and shown one at a time
 * from Update, and button handlers open pause, record, profile, chat and summary menus through the
 * menu manager on Global. During autoplay, Update and ShowDialog press buttons at random.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

using System;
using System.Collections.Generic;

using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

using Rewired;

public class HUD : MonoBehaviour {
    /// <summary>
    /// Cached from Global.global in Awake and used for the game clock, score, pause state, menu
    /// manager and game synchronizer.
    /// </summary>
    Global global;

    public GameObject panelTopBar;
    public GameObject panelBottomSummarySinglePlayerBar;
    public GameObject panelBottomSummaryMultiplayerBar;
    public GameObject panelBottomPrepareBar;

    public Color colorActive;
    public Color colorWaiting;

    /// <summary>
    /// Records whether the warning is currently swapped in for the opponent's time label, so
    /// ShowOpponentConnectionIssue only toggles objects when the state really changes.
    /// </summary>
    bool showingConnectIssues = false;
    /// <summary>
    /// Starts true in Awake. Once SetInvalidOpponentTime(true) clears it, requests to hide the
    /// warning are ignored, while requests to show it still act.
    /// </summary>
    bool allowConnectIssue;

    public Button buttonPause;
    public Button buttonCamera;
    public Button buttonRecord;
    public Button buttonTaunt;
    public Button buttonLocalProfile;
    public Button buttonOpponentProfile;

    // these need to be declared in editor
    public MenuPrepare menuPrepare = null;
    public MenuPause menuPause = null;
    public MenuSummary menuSummary = null;
    public MenuSummaryMultiplayer menuSummaryMultiplayer = null;
    public MenuRecord menuRecord = null;
    public MenuPlayerProfilePopup menuPlayerProfilePopup = null;

    #region Reward Bubbles
    public RewardBubble rewardBubblePrefab;
    public GameEngineItemDefinition editorTestReward;
    /// <summary>
    /// Queue of bubbles waiting to appear. ShowRewardBubble appends inactive ones, and Update takes
    /// them from the front.
    /// </summary>
    public List<RewardBubble> rewardBubbles;
    /// <summary>
    /// The bubble currently on screen. Update starts the next queued bubble only while this is
    /// null.
    /// </summary>
    public RewardBubble activeRewardBubble;
    public Transform rewardBubbleCanvas;

    public Transform swipeImage;

    /// <summary>
    /// Set to -1 in Awake, so the first Update sees a change for any non-negative time and score
    /// and writes both labels.
    /// </summary>
    int lastMin;
    int lastSec;
    int lastScore;
    #endregion

    public DialogTutor prefabDialog;

    public PlayerInfo playerInfoLeft;
    public PlayerInfo playerInfoRight;

    /// <summary>
    /// These point at the same objects as playerInfoLeft and playerInfoRight. Awake picks which
    /// side plays which role.
    /// </summary>
    public PlayerInfo playerInfoLocal;
    public PlayerInfo playerInfoOpponent;

    public bool isMultiplayerGame = false;

    public GameObject panelTurnPlay;
    public GameObject panelTurnWait;

    private bool isOpponentTurn_ = false;
    /// <summary>
    /// In single-player the local name gets the waiting colour whatever the value. In multiplayer,
    /// the side whose turn it is gets colorPlaying and the other side gets colorWaiting.
    /// </summary>
    public bool isOpponentTurn {
        get { return isOpponentTurn_; }
        set {
            isOpponentTurn_ = value;
            if (GameEngineSingleton<Autoplay>.Instance.isAutoplayActive)
                Debug.Log("HUD::ChangeTurn, isOpponentTurn: " + isOpponentTurn_);
            if (!GameEngineSingleton<NetworkManager>.Instance.IsMultiPlayer()) {
                playerInfoLocal.labelName.color = GameEngineSingleton<GameProfile>.Instance.colorWaiting;
            }
            else if (isOpponentTurn_) {
                if (playerInfoOpponent != null) playerInfoOpponent.labelName.color = GameEngineSingleton<GameProfile>.Instance.colorPlaying;
                playerInfoLocal.labelName.color = GameEngineSingleton<GameProfile>.Instance.colorWaiting;
            }
            else {
                if (playerInfoOpponent != null) playerInfoOpponent.labelName.color = GameEngineSingleton<GameProfile>.Instance.colorWaiting;
                playerInfoLocal.labelName.color = GameEngineSingleton<GameProfile>.Instance.colorPlaying;
            }
        }
    }
    
    public float opponentTime;
    /// <summary>
    /// Set by SetInvalidOpponentTime. After that, SetOpponentTime no longer changes the opponent
    /// label or opponentTime, and no code here clears it.
    /// </summary>
    bool opponentTimeLabelLocked = false;

    /// <summary>
    /// True while a dialog from ShowDialog is open, which keeps autoplay from pressing pause behind
    /// it. OnOK and OnBackToMenu clear it.
    /// </summary>
    private bool dialogActive;


    /// <summary>
    /// Runs before Start. It decides which panel shows whom, applies colours, subscribes to reward
    /// unlocks and records reward progress for this game.
    /// </summary>
    private void Awake() {
        panelTurnPlay.gameObject.SetActive(false);
        panelTurnWait.gameObject.SetActive(false);

        global = Global.global;
        
        this.lastMin = -1;
        this.lastSec = -1;
        this.lastScore = -1;

        this.allowConnectIssue = true;

        panelChat.gameObject.SetActive(false);

        this.rewardBubbles = new List<RewardBubble>();

        // Read once here. SetIsMultiplayer can overwrite it later, but the panel roles chosen
        // below stay as they are.
        isMultiplayerGame = GameEngineSingleton<NetworkManager>.Instance.IsMultiPlayer();

        // display player info if we are in multiplayer game
        if (isMultiplayerGame == false) {
            playerInfoLocal = playerInfoLeft;
            playerInfoOpponent = playerInfoRight;
            // The hidden right panel is still used as playerInfoOpponent, so opponent setters keep
            // writing to its invisible labels.
            playerInfoOpponent.gameObject.SetActive(false);
        }
        else {
            // The master client is always shown on the left. The master sees itself on the left,
            // and the other client sees itself on the right with the master on the left.
            if (GameEngineSingleton<NetworkManager>.Instance.localPlayer.photonPlayer.IsMasterClient) {
                playerInfoLocal = playerInfoLeft;
                playerInfoOpponent = playerInfoRight;
            }
            else {
                playerInfoLocal = playerInfoRight;
                playerInfoOpponent = playerInfoLeft;
            }

            playerInfoOpponent.labelScore.text = "得分：0";
        }

        // teamColor is the colour Update eases the score label back to. It defaults to the waiting
        // colour and is replaced below for two team modes.
        playerInfoLocal.teamColor = GameEngineSingleton<GameProfile>.Instance.colorWaiting;
        playerInfoOpponent.teamColor = GameEngineSingleton<GameProfile>.Instance.colorWaiting;

        if (GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration != null) {
            GameMode mode = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.eventDefinition.eventGameMode;
            if (mode == GameMode.Domination ||
                mode == GameMode.CaptureTheRamp) {
                playerInfoLocal.labelScore.color = GameEngineSingleton<GameProfile>.Instance.colorDominationTeamLocal;
                playerInfoLocal.labelTime.color = GameEngineSingleton<GameProfile>.Instance.colorDominationTeamLocal;
                playerInfoLocal.imageScore.color = GameEngineSingleton<GameProfile>.Instance.colorDominationTeamLocal;
                playerInfoLocal.teamColor = GameEngineSingleton<GameProfile>.Instance.colorDominationTeamLocal;

                playerInfoOpponent.labelScore.color = GameEngineSingleton<GameProfile>.Instance.colorDominationTeamOpponent;
                playerInfoOpponent.labelTime.color = GameEngineSingleton<GameProfile>.Instance.colorDominationTeamOpponent;
                playerInfoOpponent.imageScore.color = GameEngineSingleton<GameProfile>.Instance.colorDominationTeamOpponent;
                playerInfoOpponent.teamColor = GameEngineSingleton<GameProfile>.Instance.colorDominationTeamOpponent;
            }
        }

        playerInfoLocal.labelScore.text = "得分：0";

        // Removed only by UnregisterCallbacks, which OnBackToMenu calls before leaving the scene.
        GameEngineSingleton<Items>.Instance.onItemUnlockedByReward += OnRewardItemUnlocked;

        // A null mode definition or any non-Tutorial mode counts a game played. Only a selected
        // Tutorial mode counts a tutorial start, so each Awake records exactly one of the two.
        if (GameEngineSingleton<GameProfile>.Instance.selectedGameModeDefinition == null ||
            GameEngineSingleton<GameProfile>.Instance.selectedGameModeDefinition.gameMode != GameMode.Tutorial) {
            GameEngineSingleton<Items>.Instance.AccountForReward(RewardConditionType.GamesPlayed);
        }

        if (GameEngineSingleton<GameProfile>.Instance.selectedGameModeDefinition != null &&
            GameEngineSingleton<GameProfile>.Instance.selectedGameModeDefinition.gameMode == GameMode.Tutorial) {
            GameEngineSingleton<Items>.Instance.AccountForReward(RewardConditionType.TutorialStarted);
        }
    }
    
    /// <summary>
    /// Both panels are deactivated before one is activated. Even an already visible panel is
    /// disabled and re-enabled, so its OnEnable runs again on every call.
    /// </summary>
    public void ShowTurn() {
        if (isOpponentTurn) {
            panelTurnPlay.gameObject.SetActive(false);
            panelTurnWait.gameObject.SetActive(false);
            panelTurnWait.gameObject.SetActive(true);
        }
        else {
            panelTurnWait.gameObject.SetActive(false);
            panelTurnPlay.gameObject.SetActive(false);
            panelTurnPlay.gameObject.SetActive(true);
        }
    }
    
    public void SetIsMultiplayer(bool multi) {
        isMultiplayerGame = multi;
        // Seeds the opponent's label with the local game clock. This does nothing once the label
        // has been locked.
        SetOpponentTime((int)global.game.time); // initialize opponent timer
    }

    public void UnregisterCallbacks() {
        GameEngineSingleton<Items>.Instance.onItemUnlockedByReward -= OnRewardItemUnlocked;
    }

    public void ShowRewardBubble(GameEngineItemDefinition reward) {
        RewardBubble rewardBubble = ((GameObject)Instantiate(rewardBubblePrefab.gameObject, Vector3.zero, Quaternion.identity)).GetComponent<RewardBubble>();
        // Passing false keeps the prefab's local layout under the canvas. The bubble stays
        // inactive until Update dequeues it.
        rewardBubble.transform.SetParent(this.rewardBubbleCanvas, false);
        rewardBubble.rewardItem = reward;
        rewardBubble.gameObject.SetActive(false);
        rewardBubbles.Add(rewardBubble);
    }
    
    /// <summary>
    /// Starts the score pulse. Update shrinks the scale by one unit per second, so 1.5 takes 0.5 s
    /// to return to 1, while the colour eases from colorPlaying back to teamColor.
    /// </summary>
    public void ScoreChanged() {
        playerInfoLocal.labelScore.gameObject.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        playerInfoLocal.labelScore.color = GameEngineSingleton<GameProfile>.Instance.colorPlaying;
    }
    
    public void SetInvalidOpponentTime(bool disableConnectionIssue = false) {
        if (playerInfoOpponent != null) {
            // This runs before the optional flag below is applied, so the warning is hidden only
            // if allowConnectIssue is still true at this point.
            ShowOpponentConnectionIssue(false);
            playerInfoOpponent.labelTime.text = "时间：0:00";
        }
        // Locks the label so later SetOpponentTime calls cannot overwrite "0:00". Setting the turn
        // to false gives the playing colour to the local name.
        opponentTimeLabelLocked = true;
        isOpponentTurn = false;

        if (disableConnectionIssue) {
            allowConnectIssue = false;
        }
    }
    
    public void ShowOpponentConnectionIssue(bool show = true) {
        // Showing is always honoured. Hiding happens only while allowConnectIssue is true.
        if (show || allowConnectIssue) {
            if (show != showingConnectIssues) {
                playerInfoOpponent.connectIssue.gameObject.SetActive(show);
                playerInfoOpponent.labelTime.gameObject.SetActive(!show);
                // Any blinking from the previous state is cancelled before the new state takes
                // over.
                CancelInvoke("BlinkConnectionIssue");
                showingConnectIssues = show;
            }
            if (show == true) {
                // Blinking starts after one second and toggles the warning every second through
                // BlinkConnectionIssue until the next state change cancels it.
                InvokeRepeating("BlinkConnectionIssue", 1f, 1f);
            }
        }
    }

    void BlinkConnectionIssue() {
        playerInfoOpponent.connectIssue.gameObject.SetActive(!playerInfoOpponent.connectIssue.gameObject.GetActive());
    }
    
    public void Update() {
        #region AI code
        // Hides the taunt button whenever it is found active, checked every frame.
        if (buttonTaunt.gameObject.GetActive() == true) {
            buttonTaunt.gameObject.SetActive(false);
        }
        #endregion
        #region Timer
        Game game = global.game;
        // The cast applies before the division. For example, time 125.7 becomes 125, giving min 2
        // and sec 5, and the label reads "时间：2:05" because {1:00} pads the seconds.
        int min = (int)game.time / 60;
        int sec = (int)game.time % 60;
        if (min != this.lastMin || sec != this.lastSec) {
            Text label = playerInfoLocal.labelTime;
            label.text = "时间：" + String.Format("{0}:{1:00}", min, sec);
            this.lastMin = min;
            this.lastSec = sec;
        }
        
        Text labelScore = playerInfoLocal.labelScore;
        // The text is rebuilt only when the score differs from the last value written.
        if (game.score.Value != this.lastScore) {
            labelScore.text = "得分：" + game.score.Value.ToString();
            this.lastScore = game.score.Value;
        }
        Vector3 scale = labelScore.transform.localScale;
        // Shrinks the pulse from ScoreChanged and clamps it at exactly 1, so the check above stops
        // running afterwards.
        if (scale.x > 1f) {
            scale.x = scale.x - Time.deltaTime;
            if (scale.x < 1f) scale.x = 1f;
            labelScore.transform.localScale = new Vector3(scale.x, scale.x, scale.x);
        }
        // Lerp with Time.deltaTime * 3 moves a share of the remaining gap each frame, about 0.05
        // at 60 fps. The colour therefore approaches teamColor quickly at first and then more
        // slowly.
        labelScore.color = Color.Lerp(labelScore.color, playerInfoLocal.teamColor, Time.deltaTime * 3f);
        #endregion
        #region Bubble
        // Dequeues bubbles in arrival order, one at a time.
        if (this.rewardBubbles.Count > 0 && this.activeRewardBubble == null) {
            this.activeRewardBubble = this.rewardBubbles[0];
            this.rewardBubbles.RemoveAt(0);
            this.activeRewardBubble.gameObject.SetActive(true);
            this.activeRewardBubble.Show();
        }
        #endregion
        #region AI Realistic
        // Autoplay presses pause only while the button is visible and interactable and no tutor
        // dialog is open.
        if (    GameEngineSingleton<Autoplay>.Instance.isAutoplayActive == true &&
                buttonPause.gameObject.GetActive() == true &&
                buttonPause.IsInteractable() == true &&
                dialogActive == false) {

            // Random.Range with ints excludes the upper bound, so hitting 1 has a 1/1000 chance
            // per frame in single-player and 1/100000 in multiplayer. At 60 fps that is roughly
            // once every 17 s in single-player.
            int numberOfFrames = GameEngineSingleton<NetworkManager>.Instance.IsMultiPlayer() == false ? 1000 : 100000;
            if (UnityEngine.Random.Range(0, numberOfFrames) == 1) {
                OnPauseClicked();
            }
        }

        if (GameEngineSingleton<Autoplay>.Instance.isAutoplayActive) {
            // While the chat panel is open, each unlocked chat has a 1-in-Count chance per frame
            // of being sent. Sending closes the panel.
            if (panelChat.gameObject.activeSelf == true) {
                List<Chat> chatMessages = GameEngineSingleton<GameProfile>.Instance.chatDefinitions;
                foreach (Chat chat in chatMessages) {
                    if (chat.itemPackDefinition.unlocked == true) {
                        if (UnityEngine.Random.Range(0, chatMessages.Count) == 1) {
                            GameEngineSingleton<GameEngineAudio>.Instance.Click();
                            global.game.PerformChatMessage(chat);
                            panelChat.gameObject.SetActive(false);
                        }
                    }
                }
            }
            else if (buttonTaunt.interactable == true && buttonTaunt.IsActive() == true && UnityEngine.Random.Range(0, 500) == 1) {
                OnTauntClicked();
            }
        }
        #endregion
    }

    public void OnLeftProfileClicked() {
        // Leaves without opening anything if the popup is missing or already open, the user is not
        // logged in, or the game is paused.
        if (menuPlayerProfilePopup == null || menuPlayerProfilePopup.IsOpen == true || GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn() == false || global.isPaused) {
            return;
        }

        // The left panel shows the local player in single-player or when the local player is
        // master. Otherwise it shows the opponent, who must be the master.
        if (isMultiplayerGame == false) {
            if (GameEngineSingleton<PlayerAccount>.Instance.userProfile == null) {
                return;
            }
            menuPlayerProfilePopup.playerID = GameEngineSingleton<PlayerAccount>.Instance.userProfile.userPlayerAccountID;
        }
        else {
            if (GameEngineSingleton<NetworkManager>.Instance.localPlayer == null || GameEngineSingleton<NetworkManager>.Instance.localPlayer.photonPlayer == null) {
                return;
            }
            if (GameEngineSingleton<NetworkManager>.Instance.localPlayer.photonPlayer.IsMasterClient == true) {
                if (GameEngineSingleton<PlayerAccount>.Instance.userProfile == null) {
                    return;
                }
                menuPlayerProfilePopup.playerID = GameEngineSingleton<PlayerAccount>.Instance.userProfile.userPlayerAccountID;
            } else { // now im not a master opponent must be the master
                if (GameEngineSingleton<NetworkManager>.Instance.opponentPlayer == null) {
                    return;
                }
                menuPlayerProfilePopup.playerID = GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.playFabId;
            }
        }

        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        global.menuManager.PushMenu(menuPlayerProfilePopup);
    }

    /// <summary>
    /// Pops the top menu only when the profile popup reports itself open.
    /// </summary>
    public void HideProfile() {
        if (menuPlayerProfilePopup != null && menuPlayerProfilePopup.IsOpen == true) {
            global.menuManager.PopMenu(false);
        }
    }

    public void OnRightProfileClicked() {
        // Single-player returns at once because the right panel is hidden there.
        if (GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn() == false || global.isPaused == true || isMultiplayerGame == false) {
            return;
        }

        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        
        // The right panel is the local player on a non-master client and the opponent on the
        // master.
        if (GameEngineSingleton<NetworkManager>.Instance.localPlayer.photonPlayer.IsMasterClient == false) {
            menuPlayerProfilePopup.playerID = GameEngineSingleton<PlayerAccount>.Instance.userProfile.userPlayerAccountID;
        } else {
            if (GameEngineSingleton<NetworkManager>.Instance.opponentPlayer == null) {
                return;
            }
            menuPlayerProfilePopup.playerID = GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.playFabId;
        }
        
        global.menuManager.PushMenu(menuPlayerProfilePopup);
    }
    
    [SerializeField]
    public ChatMessage prefabChatMessage;
    public ChatMessageHeader prefabChatMessageHeader;
    public ScrollRect scrollRectChat;
    public GameEngineScrollView scrollViewChat;
    public RectTransform panelChat;

    /// <summary>
    /// Acts as a toggle. Each time the panel opens, the chat list is rebuilt from scratch.
    /// </summary>
    public void OnTauntClicked() {
        if (panelChat.gameObject.activeSelf == true) {
            panelChat.gameObject.SetActive(false);
            return;
        }
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        panelChat.gameObject.SetActive(true);

        // Brings the canvas layout up to date right after the panel is activated and before its
        // content is rebuilt.
        Canvas.ForceUpdateCanvases();
        
        GameEngineMisc.DestroyChildGameObjects(scrollRectChat.content, true);

        // Sorts a copy, so the list held by GameProfile keeps its order.
        List<Chat> sortedDefinitions = new List<Chat>(GameEngineSingleton<GameProfile>.Instance.chatDefinitions);
        // Unlocked chats come before locked ones. Within a group, the most recently used comes
        // first, and ties are ordered alphabetically by text.
        sortedDefinitions.Sort((Chat x, Chat y) => {
            if (x.itemPackDefinition.unlocked && !y.itemPackDefinition.unlocked)
                return -1;
            else if (!x.itemPackDefinition.unlocked && y.itemPackDefinition.unlocked)
                return 1;
            else {
                // Comparing y to x puts newer dates first. Unused chats carry DateTime.MinValue,
                // so they follow the used ones in their group.
                int rv = y.lastUsed.CompareTo(x.lastUsed);
                return rv == 0 ? x.text.CompareTo(y.text) : rv;
            }
        });
        // Each header appears at most once. For example, used A, unused B and locked C give
        // "最近使用", A, "可用聊天", B, "锁定的聊天", C.
        bool firstTimeHeader = true;
        bool unlockedHeader = false;
        bool lockedHeader = false;
        foreach (Chat chat in sortedDefinitions) {
            // firstTimeHeader is true only for the first entry, so the recent header appears only
            // when the top chat has been used.
            if (firstTimeHeader && chat.lastUsed != DateTime.MinValue) {
                ChatMessageHeader header = Instantiate(prefabChatMessageHeader.gameObject, scrollRectChat.content, false).GetComponent<ChatMessageHeader>();
                header.labelHeader.text = "最近使用";
            }
            else if (!unlockedHeader && chat.itemPackDefinition.unlocked && chat.lastUsed == DateTime.MinValue) {
                ChatMessageHeader header = Instantiate(prefabChatMessageHeader.gameObject, scrollRectChat.content, false).GetComponent<ChatMessageHeader>();
                header.labelHeader.text = "可用聊天";
                unlockedHeader = true;
            }
            else if (!lockedHeader && !chat.itemPackDefinition.unlocked) {
                ChatMessageHeader header = Instantiate(prefabChatMessageHeader.gameObject, scrollRectChat.content, false).GetComponent<ChatMessageHeader>();
                header.labelHeader.text = "锁定的聊天";
                lockedHeader = true;
            }

            ChatMessage dynamicButton = Instantiate(prefabChatMessage.gameObject, scrollRectChat.content, false).GetComponent<ChatMessage>();

            dynamicButton.SetChat(chat);

            // The lambda captures this iteration's chat. Clicks on locked entries do nothing, and
            // a sent chat is then saved with chat.Save().
            dynamicButton.GetComponent<Button>().onClick.AddListener(() => {
                if (chat.itemPackDefinition.unlocked) {
                    GameEngineSingleton<GameEngineAudio>.Instance.Click();
                    global.game.PerformChatMessage(chat);
                    panelChat.gameObject.SetActive(false);
                    chat.Save();
                }
            });

            firstTimeHeader = false;
        }

        if (scrollRectChat.content.childCount > 0) {
            // Turns off automatic up navigation on the first entry and down navigation on the last
            // one.
            scrollRectChat.content.GetChild(0).GetComponent<GameEngineFocusable>().upAuto = false;
            scrollRectChat.content.GetChild(scrollRectChat.content.childCount - 1).GetComponent<GameEngineFocusable>().downAuto = false;
        }

        scrollViewChat.Scroll(GameEngineScrollView.ScrollTo.Top, true);
        scrollViewChat.verticalNormalizedPosition = 1.0f;

        // Expects at least one chat definition, since GetChild(0) needs a child. The selected
        // object may be a header rather than a chat.
        GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = scrollRectChat.content.GetChild(0).gameObject;
    }
    
    // Reward item unlocked
    public void OnRewardItemUnlocked(GameEngineItemDefinition rewardItem) {
        // Only items flagged to announce their unlock queue a bubble.
        if (rewardItem.rewardShowMessageOnUnlock == true) {
            ShowRewardBubble(rewardItem);
        }
    }
    
    #region Buttons Etc
    public void ShowPauseRecordCameraButtons(bool show) {
        buttonPause.gameObject.SetActive(show);
        buttonRecord.gameObject.SetActive(show);
        buttonCamera.gameObject.SetActive(show);
    }
    
    public void Start() {
        GameEngineSingleton<GameEngine>.Initialize();

        // Both connection warnings start hidden. ShowOpponentConnectionIssue later reveals only
        // the opponent's one.
        playerInfoOpponent.connectIssue.gameObject.SetActive(false);
        playerInfoLocal.connectIssue.gameObject.SetActive(false);
    }

    public void SetOpponentScore(int score) {
        if (playerInfoOpponent != null) {
            playerInfoOpponent.labelScore.text = "得分：" + score.ToString();
        }
    }
    
    public void AddOpponentExtraTime() {
        if (playerInfoOpponent != null) {
            // Reads the time back from the label itself. For example, "时间：2:05" becomes 125
            // seconds plus Defs.kExtraTime. int.Parse throws if either part is not a number.
            string content = playerInfoOpponent.labelTime.text.Replace("时间：", "");
            string[] timeSections = content.Split(':');
            if (timeSections.Length == 2) {
                int time = int.Parse(timeSections[0]) * 60 + int.Parse(timeSections[1]) + (int)Defs.kExtraTime;
                // Goes through SetOpponentTime, so a locked label is left unchanged.
                SetOpponentTime(time);
            }
        }
    }
    
    public void SetOpponentTime(int time) {
        // For example, 125 becomes "时间：2:05". opponentTime is kept in step only while the label is
        // unlocked.
        if (opponentTimeLabelLocked == false && playerInfoOpponent != null) {
            int min = time / 60;
            int sec = time % 60;
            playerInfoOpponent.labelTime.text = "时间：" + String.Format("{0}:{1:00}", min, sec);
            opponentTime = time;
        }
    }

    public void OnPauseClicked() {
        // These guards stop repeated clicks from pausing again or pushing a second pause menu.
        if (!global.isPaused && menuPause.IsOpen == false) {
            GameEngineSingleton<GameEngineAudio>.Instance.Click();
            global.Pause();
            global.menuManager.PushMenu(menuPause);
        }
    }

    public void OnRecordClicked() {
        // The record button is ignored while the pause menu is on top. Otherwise it toggles the
        // record menu.
        if (global.menuManager.CurrentMenu == menuPause) {
            return;
        }

        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        if (global.menuManager.CurrentMenu == menuRecord) {
            // Leaving the record menu stops playback, unpauses, clears the shown menu and sets the
            // engine location back to "Game".
            menuRecord.OnPlayback(false);
            Game.SetPause(false);
            global.menuManager.ShowMenu(null, false, -1);
            GameEngineSingleton<GameEngine>.Instance.location = "Game";
        }
        else {
            ShowRecordMenu();
        }
    }

    public void ShowStartMenu() {
        global.menuManager.ShowMenu(menuPrepare, false);
    }

    public void ShowRecordMenu() {
        // Playback is switched on before the record menu is shown.
        menuRecord.OnPlayback(true);
        global.menuManager.ShowMenu(menuRecord, false);
    }

    public void OnRestartClicked() {
        global.Restart();
    }

    public bool IsSummaryOpen() {
        // Looks only at the multiplayer summary and returns false when it is not assigned, as does
        // IsMultiplayerSummaryOpen.
        return menuSummaryMultiplayer != null && menuSummaryMultiplayer.IsOpen == true;
    }

    public void OnQualityClicked() {
        GameEngineSingleton<GameEngineQuality>.Instance.NextQualityLevel();
        Debug.Log("set quality: " + GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevelName());
    }

    public void ShowSummary() {
        if (GameEngineSingleton<Autoplay>.Instance.isAutoplayActive) {
            Debug.Log("HUD::ShowSummary, IsMultiplayer: " + GameEngineSingleton<NetworkManager>.Instance.IsMultiPlayer());
        }

        if (isMultiplayerGame == true) {
            if (GameEngineSingleton<Autoplay>.Instance.isAutoplayActive) {
                Debug.Log("HUD::ShowSummary, menuSummaryMultiplayer.IsOpen: " + menuSummaryMultiplayer.IsOpen);
            }
            // Locks the opponent time before the open check, so repeated calls still freeze it.
            SetInvalidOpponentTime();
            // When the summary is already open, the early return also skips stopping the sounds
            // below.
            if (menuSummaryMultiplayer.IsOpen == true) {
                return;
            }
            global.gameSynchronizer.CancelLeaveGame();
            global.menuManager.ShowMenu(menuSummaryMultiplayer);
        }
        else {
            if (menuSummary.IsOpen == true) {
                return;
            }
            global.menuManager.ShowMenu(menuSummary);
        }

        global.game.StopAllSounds();
        global.game.StopRailCollide();
    }
    #endregion
    
    public bool IsMultiplayerSummaryOpen() {
        return menuSummaryMultiplayer != null && menuSummaryMultiplayer.IsOpen == true;
    }
    
    public void OnCameraButtonChanged() {
    }
    
    public void ShowDialogButton() {
    }
    
    private DialogTutor dialog;
    /// <summary>
    /// Each call creates a new dialog and replaces the stored one. The right button shows
    /// buttonText, the left one "返回菜单", and both route back to OnOK or OnBackToMenu.
    /// </summary>
    public void ShowDialog(string title, List<string> texts, bool alreadyShown, string buttonText="继续", bool enableBackToMenuButton = false) {

        dialog = ((GameObject)Instantiate(prefabDialog.gameObject)).GetComponent<DialogTutor>();
        dialog.labelButtonLeft.text = "返回菜单";
        dialog.labelButtonRight.text = buttonText;
        dialog.enableBackToMenuButton = enableBackToMenuButton;
        dialog.alreadyShown = alreadyShown;
        dialog.labelHeader.text = title;
        dialog.labelTitle.text = string.Empty;
        dialog.onRightButton = OnOK;
        dialog.onLeftButton = OnBackToMenu;
        dialog.texts = texts;
        global.menuManager.PushMenu(dialog);
        dialogActive = true;

        if (GameEngineSingleton<Autoplay>.Instance.isAutoplayActive == true) {
            Debug.Log("DialogTutor::OnMenuOpened");
            // Autoplay clicks one button after 0.5 to 5 seconds. Range(0, 100) < 50 covers 50 of
            // 100 values, so each button is chosen half the time.
            float time = UnityEngine.Random.Range(0.5f, 5f);
            if (UnityEngine.Random.Range(0, 100) < 50) {
                dialog.Invoke("OnLeftButtonClicked", time);
            } else {
                dialog.Invoke("OnRightButtonClicked", time);
            }
        }
    }

    public void OnBackToMenu(Dialog dialog) {
        // Time.timeScale is global and survives scene loads, so it is reset before loading Menu.
        Time.timeScale = 1.0f;
        // Drops this HUD's reward subscription and the game's delegates before the scene that
        // holds them is replaced.
        Global.global.hud.UnregisterCallbacks();
        Global.global.game.RemoveDelegates();
        dialogActive = false;
        SceneManager.LoadScene("Menu");
    }

    public void OnOK(Dialog dialog) {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        // Zeroes both sticks and calls ButtonReset for buttons 1 to 3, so input held before the
        // dialog does not carry on into play.
        global.game.joypad.joyL = Vector2.zero;
        global.game.joypad.joyR = Vector2.zero;
        global.game.joypad.ButtonReset(1, false);
        global.game.joypad.ButtonReset(2, false);
        global.game.joypad.ButtonReset(3, false);
        dialogActive = false;
    }
}
