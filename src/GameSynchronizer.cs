/*
 * Keeps a two-player networked match in step over one Photon view. Local actions go out through
 * the Send methods as RPCs, and the matching PunRPC handlers apply the opponent's state to the
 * HUD, the game and the NetworkManager players. The master client decides the shared moments:
 * match start, countdown and turn changes. Ready, intro-skip, finished and left flags on both
 * NetworkPlayer objects feed TryCreateResult, which stores a single MultiplayerResult in
 * GameProfile, and LeaveGame, which runs at most once and returns to the menu. Registered
 * listeners get start, countdown, leave and taunt-sound callbacks, and an Update watchdog flags an
 * opponent who goes silent.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameSynchronizer : Photon.PunBehaviour, INetworkManagerListener, IGameEngineNetworkManagerListener
{
    /// <summary>
    /// Set only by OnStartMatch. It changes how the watchdog in Update counts, blocks turn changes
    /// before the match, and decides whether taunts lower the background music.
    /// </summary>
    public bool isMatchRunning;
    public bool isIntroSkipped;

    /// <summary>
    /// Starts very large so the first chat message counts as long after the previous one. It is
    /// increased every frame and reset on each send attempt.
    /// </summary>
    private float timeSinceLastChatMessageSend = 10000f;

    /// <summary>
    /// Each callback loop walks a copy of this list, so a listener may add or remove listeners
    /// while it is being called without breaking the loop.
    /// </summary>
    public List<IGameSynchronizerListener> listeners = new List<IGameSynchronizerListener>();

    public NetworkManager networkManager;

    /// <summary>
    /// The last chat actually sent. It is used for the repeat penalty and for resending by private
    /// message when the opponent drops.
    /// </summary>
    private Chat lastChatSent;

    /// <summary>
    /// Turns true once LeaveGame has started. That blocks a second leave and stops CancelLeaveGame
    /// from cancelling anything.
    /// </summary>
    private bool leavingGame;

    /// <summary>
    /// Read by the parameterless LeaveGame. It starts false, so a direct LeaveGame() call notifies
    /// the room only if an earlier LeaveGame(delay, true) set this flag.
    /// </summary>
    private bool notifyOthersOnLeave;

    private bool showedOpponentLeave;

    /// <summary>
    /// Seconds since the last heartbeat or play-time message. It is set to -10000 after a warning
    /// so the warning is not raised again until a message resets it.
    /// </summary>
    private float timeSinceOpponentPlayTime;

    /// <summary>
    /// Chat spam score. A message is sent only while the score, after this attempt's update, is
    /// below 15.
    /// </summary>
    private int messageSpamPoints;
    
    public void Awake()
    {
        PhotonView photonView = GetComponent<PhotonView>();        
        // RPCs are routed by view ID, so both clients must give this object the same fixed ID to
        // reach each other's handlers.
        photonView.viewID = 998;

        networkManager = GameEngineSingleton<NetworkManager>.Instance;

        // The listener is registered only in multiplayer. OnDestroy removes it in every mode.
        if (GameEngineSingleton<NetworkManager>.Instance.IsMultiPlayer())
        {
            networkManager.AddListener(this);
        }

        // Clears any earlier match result, so the null checks in TryCreateResult build a fresh one
        // for this match.
        GameEngineSingleton<GameProfile>.Instance.multiplayerResult = null;
    }

    private void Update()
    {
        timeSinceLastChatMessageSend += Time.deltaTime;

        // The watchdog starts only after the local player has skipped the intro. It then runs
        // before the match starts, and during the match only while the opponent holds the turn.
        if (networkManager.IsMultiPlayer() && networkManager.localPlayer.skippedIntro)
        {
            if (networkManager.opponentPlayer != null && !networkManager.opponentPlayer.hasFinished)
            {
                if (isMatchRunning == false ||
                    (isMatchRunning == true && networkManager.opponentPlayer.hasTurn == true))
                {
                    timeSinceOpponentPlayTime += Time.deltaTime;

                    // Example: with no heartbeat for just over 3 seconds, the warning shows. The
                    // counter then sits near -10000 until OnHeartbeat or SetPlayTime sets it back
                    // to 0.
                    if (timeSinceOpponentPlayTime > 3.0f)
                    {
                        Global.global.hud.ShowOpponentConnectionIssue(true);
                        timeSinceOpponentPlayTime = -10000f;
                    }
                }
            }
        }
    }

    public void OnDestroy()
    {
        networkManager.RemoveListener(this);
    }
    
    /// <summary>
    /// Decides whether the view's owner may act now. A null view or owner ID 0 returns true.
    /// Otherwise it returns the owner's hasTurn, and true when no player matches the ID.
    /// </summary>
    public bool HasControl(PhotonView photonView)
    {
        if (photonView == null || photonView.ownerId == 0)
        {
            return true;
        }

        var player = networkManager.GetPlayer(photonView.ownerId);

        return player?.hasTurn ?? true;
    }
    
    public void SendHeartbeat()
    {
        this.photonView.RPC("OnHeartbeat", PhotonTargets.Others);
    }

    [PunRPC]
    public void OnHeartbeat(PhotonMessageInfo info)
    {
        timeSinceOpponentPlayTime = 0.0f;
        Global.global.hud.ShowOpponentConnectionIssue(false);
    }

    public void PlayerReady()
    {
        // AllBuffered also runs the handler on the sender, and later arrivals in the room still
        // receive the call, so both clients end up seeing both ready flags.
        this.photonView.RPC("OnPlayerReady", PhotonTargets.AllBuffered);
    }

    [PunRPC]
    public void OnPlayerReady(PhotonMessageInfo info)
    {
        NetworkPlayer player = GameEngineSingleton<NetworkManager>.Instance.GetPlayer(info.sender.ID);
        player.isReady = true;

        // Only the master starts the match. Whichever ready call reaches it second finds both
        // flags set and broadcasts a buffered OnStartMatch.
        if (PhotonNetwork.player.IsMasterClient)
        {
            if (networkManager.localPlayer.isReady && networkManager.opponentPlayer.isReady)
            {
                this.photonView.RPC("OnStartMatch", PhotonTargets.AllBuffered);
            }
        }
    }

    [PunRPC]
    public void OnStartMatch(PhotonMessageInfo info)
    {
        Global.global.hud.HideProfile();
        isMatchRunning = true;

        var savedList = new List<IGameSynchronizerListener>(listeners);

        foreach (IGameSynchronizerListener listener in savedList)
        {
            listener.OnStartMatch();
        }
    }

    [PunRPC]
    public void OnLeaveGame(PhotonMessageInfo info)
    {
        NetworkPlayer player = GameEngineSingleton<NetworkManager>.Instance.GetPlayer(info.sender.ID);
        PlayerLeftGame(player);
    }

    /// <summary>
    /// Handles a player leaving from any source: an RPC, a disconnect or the local network
    /// dropping. localDisconnected is true only when the local connection dropped, and is passed on
    /// to the refund check in TryCreateResult.
    /// </summary>
    public void PlayerLeftGame(NetworkPlayer player, bool localDisconnected = false)
    {
        // The previous flag is saved before it is set, so the revenge check below can tell a first
        // leave from a repeated one.
        bool playerLeftGame = player.leftGame;

        player.leftGame = true;

        // This runs after the flag is set, so the result reflects this leave. If no result exists
        // yet, an opponent leave gives GiveUpOpponent and a local leave gives GiveUpLocal.
        TryCreateResult(localDisconnected);

        if (player.isOpponent == true && showedOpponentLeave == false)
        {
            // The give-up bubble shows once, and only while at least one side has not finished.
            if (networkManager.localPlayer.hasFinished == false || networkManager.opponentPlayer.hasFinished == false)
            {
                Global.global.hud.playerInfoOpponent.speechBubble.Show("I give up!", 3);
                showedOpponentLeave = true;
            }
        }

        if (player == networkManager.opponentPlayer)
        {
            // If the local player has finished, the game leaves after 1.5 seconds without
            // notifying anyone, unless the multiplayer summary is already on screen.
            if (networkManager.localPlayer.hasFinished)
            {
                if (!Global.global.hud.IsMultiplayerSummaryOpen())
                {
                    this.LeaveGame(1.5f, false);
                }
            }
            else if (networkManager.localPlayer.hasTurn == false)
            {
                if (CanChangeTurn() == true)
                {
                    OnChangeTurn();
                }
                else
                {
                    this.LeaveGame(1.5f, false);
                }
            }

            // Only the first leave of an opponent who dropped by disconnection before finishing
            // sets the cached revenge answer to the "no" value.
            if (playerLeftGame == false && player.hasFinished == false && player.connectionState == GameEngineNetworkPlayer.ConnectionState.Disconnected)
            {
                GameEngineSingleton<NetworkManager>.Instance.cachedRevengeMessage = Defs.kRevengeRequestNo;
            }

            Global.global.hud.SetInvalidOpponentTime(false);
        }
        else
        {
            // Any player other than the opponent, such as the local player after a disconnect,
            // leaves at once.
            LeaveGame();
        }
    }

    public void CancelLeaveGame()
    {
        // Once leaving has started, the pending leave is kept.
        if (leavingGame == false)
        {
            CancelInvoke("LeaveGame");
        }
    }

    public void LeaveGame(float delay, bool notifyOthers = true)
    {
        notifyOthersOnLeave = notifyOthers;

        // With a zero delay the leave runs at once. Otherwise the parameterless LeaveGame is
        // scheduled by name and can still be cancelled through CancelLeaveGame.
        if (delay == 0)
        {
            LeaveGame();
        }
        else
        {
            Invoke("LeaveGame", delay);
        }
    }

    public void LeaveGame()
    {
        // This guard makes the whole leave sequence run only once, even when it is reached through
        // several paths such as a scheduled Invoke and a direct call.
        if (leavingGame == false)
        {
            if (notifyOthersOnLeave == true)
            {
                // OthersBuffered keeps the leave notice in the room for the other client, which
                // then runs OnLeaveGame and PlayerLeftGame for this player.
                this.photonView.RPC("OnLeaveGame", PhotonTargets.OthersBuffered);
            }
                
            leavingGame = true;

            var savedList = new List<IGameSynchronizerListener>(listeners);

            foreach (IGameSynchronizerListener listener in savedList)
            {
                listener.OnLeaveGame();
            }

            // The local player is marked as having left before TryCreateResult. That yields
            // GiveUpLocal, unless both players finished or the opponent left first.
            networkManager.localPlayer.leftGame = true;

            TryCreateResult();

            if (GameEngineSingleton<NetworkManager>.Instance.IsConnected() == true)
            {
                networkManager.RemoveRPCs(networkManager.localPlayer);
            }

            // The message queue is paused before leaving the room and loading the Menu scene, so
            // no further match messages are handled during the switch.
            networkManager.PauseMessageQueue();
            networkManager.LeaveRoom();
            UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
        }
    }

    public PlayerState GetPlayerState(PhotonView photonView)
    {
        if (photonView == null)
        {
            return PlayerState.SinglePlayer;
        }

        // Without a view the state is always SinglePlayer. Outside multiplayer every view also
        // counts as single player.
        if (GameEngineSingleton<NetworkManager>.Instance.IsMultiPlayer())
        {
            if (photonView.isMine)
            {
                return PlayerState.MultiplayerMine;
            }
            else
            {
                return PlayerState.MultiplayerRemote;
            }
        }
        else
        {
            return PlayerState.SinglePlayer;
        }
    }

    public bool HasOpponentFinishedOrDisconnected()
    {
        return networkManager.opponentPlayer.hasFinished == true ||
            networkManager.opponentPlayer.leftGame == true ||
            networkManager.opponentPlayer.connectionState == GameEngineNetworkPlayer.ConnectionState.Disconnected;
    }

    /// <summary>
    /// A turn change is refused before the match starts, when the local holder's opponent is
    /// already finished or gone, when the local player is disconnected or has left, and when both
    /// have finished.
    /// </summary>
    private bool CanChangeTurn()
    {
        if (isMatchRunning == false)
        {
            return false;
        }

        if (networkManager.localPlayer.hasTurn == true && HasOpponentFinishedOrDisconnected() == true)
        {
            return false;
        }

        if (networkManager.localPlayer.connectionState == GameEngineNetworkPlayer.ConnectionState.Disconnected ||
            networkManager.localPlayer.leftGame == true)
        {
            return false;
        }


        if (networkManager.localPlayer.hasFinished == true && networkManager.opponentPlayer.hasFinished == true)
        {
            return false;
        }

        return true;
    }

    public void RequestTurnChange()
    {
        if (networkManager.IsMultiPlayer())
        {
            // Only the current turn holder may ask. The request goes through the server to every
            // client, and only the master acts on it.
            if (CanChangeTurn() == true && networkManager.localPlayer.hasTurn == true)
            {                
                this.photonView.RPC("OnRequestTurnChange", PhotonTargets.AllViaServer);
            }
        }
    }

    public void ActivateGameTimer(bool activate)
    {
        if (Global.global != null && Global.global.game != null)
        {
            Global.global.game.timerActive = activate;
        }
    }

    [PunRPC]
    public void OnRequestTurnChange(PhotonMessageInfo info)
    {       
        // The master checks that the sender really holds the turn, pauses its own timer, then
        // broadcasts via the server so every client flips turns in the same order.
        if (PhotonNetwork.player.IsMasterClient == true)
        {
            NetworkPlayer player = GameEngineSingleton<NetworkManager>.Instance.GetPlayer(info.sender.ID);

            if (player != null && player.hasTurn == true)
            {                
                ActivateGameTimer(false);                
                this.photonView.RPC("OnChangeTurn", PhotonTargets.AllViaServer);
            }
        }
    }

    [PunRPC]
    public void OnChangeTurn(PhotonMessageInfo info)
    {        
        OnChangeTurn();
    }

    public void OnChangeTurn()
    {
        // Both skaters flip their turn flags and the game resets for the new turn. The timer is
        // switched back on even when the change is refused, which undoes the master's pause.
        if (CanChangeTurn() == true)
        {
            networkManager.localPlayer.playerSkater.ChangeTurn();
            networkManager.opponentPlayer.playerSkater.ChangeTurn();
            Global.global.game.ResetForChangeTurn();
        }

        ActivateGameTimer(true);
    }

    public void SendExtraTime()
    {
        // Buffered, so the opponent still gets the extra time if it joins the room after this
        // call.
        this.photonView.RPC("OnExtraTime", PhotonTargets.OthersBuffered);
    }

    [PunRPC]
    public void OnExtraTime(PhotonMessageInfo info)
    {
        Global.global.hud.AddOpponentExtraTime();
    }

    public void SendMultiplier(int index)
    {
        this.photonView.RPC("OnMultiplier", PhotonTargets.OthersBuffered, index);
    }

    [PunRPC]
    public void OnMultiplier(int index, PhotonMessageInfo info)
    {
        Global.global.game.ActivateMultiplier(index, true);
    }

    public void SendChatMessage(Chat chat)
    {
        // Example: a message 1 second after the last one adds the
        // ScaleValueInvertedWithSourceClamped amount over the 0 to 3 second window with bounds 5
        // and 1. Repeating the previous chat adds one more point.
        if (timeSinceLastChatMessageSend <= 3f)
        {
            messageSpamPoints += (int)GameEngineMath.ScaleValueInvertedWithSourceClamped(timeSinceLastChatMessageSend, 0f, 3f, 5, 1);
            if (chat == lastChatSent)
            {
                messageSpamPoints += 1;
            }
        }
        else
        {
            // After a quiet gap the score drops by the truncated gap times 1.25. For example, 8
            // seconds subtracts 10 points, floored at 0. The first message after the 10000-second
            // start always resets the score to 0.
            messageSpamPoints -= (int)(timeSinceLastChatMessageSend * 1.25f);
            if (messageSpamPoints < 0) messageSpamPoints = 0;
        }

        // The timer resets on every call, even when the message is then blocked or is null. Fast
        // retries therefore keep raising the score.
        timeSinceLastChatMessageSend = 0f;

        if (chat != null && messageSpamPoints < 15)
        {
            if (networkManager.IsConnected())
            {
                this.photonView.RPC("OnChatMessage", PhotonTargets.Others, chat.text, chat.id);
            }

            // If the opponent has already left the room, a non-empty text is also sent as a
            // private message to the opponent's playFabId.
            if (networkManager.opponentPlayer != null && networkManager.opponentPlayer.leftGame == true && chat.text != null && chat.text != string.Empty)
            {
                GameEngineSingleton<NetworkManager>.Instance.SendPrivateMessage(new GameEngineChatMessage(networkManager.opponentPlayer.playFabId, chat.text));
            }

            lastChatSent = chat;

            if (chat.audioClip != null)
            {
                LowerVolumeOnChatMessage(chat.audioClip);
            }
        }
    }

    [PunRPC]
    public void OnChatMessage(string text, string chatId, PhotonMessageInfo info)
    {
        if (text != null)
        {
            Global.global.hud.playerInfoOpponent.speechBubble.Show(text, 3);
        }
        // The chat is looked up by ID on the receiving side. Without a clip of its own it falls
        // back to the game's generic message sound, and an unknown ID plays no sound.
        Chat chat = GameEngineSingleton<GameProfile>.Instance.GetChat(chatId);
        if (chat != null)
        {
            AudioClip clip = chat.audioClip;

            if (clip == null)
            {
                clip = Global.global.game.audioClipMessage;
            }

            GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(clip, false, 1f);

            LowerVolumeOnChatMessage(clip);
        }
    }

    /// <summary>
    /// Every listener is asked through OnTauntSound, with no early exit. If any returns true, the
    /// background music is left alone.
    /// </summary>
    private void LowerVolumeOnChatMessage(AudioClip clip)
    {
        if (clip != null)
        {
            var savedList = new List<IGameSynchronizerListener>(listeners);

            bool handled = false;

            foreach (IGameSynchronizerListener listener in savedList)
            {
                if (listener.OnTauntSound(clip) == true)
                {
                    handled = true;
                }
            }

            // Background music is lowered only during a running match, and is scheduled to recover
            // after the clip's length. Dance music is always lowered and reset to 1 after the same
            // length.
            if (isMatchRunning == true)
            {
                if (handled == false)
                {
                    GameEngineSingleton<GameEngineAudio>.Instance.SetBackGroundMusicVolume(Defs.kBackgroundTauntVolume);
                    Invoke("RecoverBackgroundVolume", clip.length);
                }
            }

            Global.global.game.SetDanceMusicVolume(Defs.kBackgroundTauntVolume);
            Invoke("RecoverDanceVolume", clip.length);
        }
    }

    public void RecoverBackgroundVolume()
    {
        // The volume is only raised, never lowered. The target is the summary volume when the
        // summary is open, and the normal background volume otherwise.
        float currentBackGroundMusicVolume = GameEngineSingleton<GameEngineAudio>.Instance.GetBackGroundMusicVolume();

        float requiredVolume = Global.global.hud.IsSummaryOpen() == false ? Defs.kBackgroundVolume : Defs.kBackgroundSummaryVolume;

        if (currentBackGroundMusicVolume < requiredVolume)
        {
            GameEngineSingleton<GameEngineAudio>.Instance.SetBackGroundMusicVolume(requiredVolume, 0.1f);
        }
    }

    public void RecoverDanceVolume()
    {
        Global.global.game.SetDanceMusicVolume(1);
    }

    public void SendSkipIntro()
    {
        // The local flag is set before the RPC, so TryStartCountdown on this client sees its own
        // skip at once.
        GameEngineSingleton<NetworkManager>.Instance.localPlayer.skippedIntro = true;
        this.photonView.RPC("OnSkipIntro", PhotonTargets.OthersBuffered);

        TryStartCountdown();
    }

    [PunRPC]
    public void OnSkipIntro(PhotonMessageInfo info)
    {
        GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.skippedIntro = true;

        TryStartCountdown();
    }

    private void TryStartCountdown()
    {
        // Only the master starts the countdown, once both flags are set. Whichever skip, local or
        // remote, arrives second triggers it.
        if (GameEngineSingleton<NetworkManager>.Instance.localPlayer.photonPlayer.IsMasterClient == true &&
            GameEngineSingleton<NetworkManager>.Instance.localPlayer.skippedIntro == true &&
            GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.skippedIntro == true)
        {
            SendStartCountdown();
        }
    }
    
    private void SendStartCountdown()
    {
        // Sent via the server to all clients, so both sides, the master included, start the
        // countdown from the same message.
        this.photonView.RPC("OnStartCountdown", PhotonTargets.AllViaServer);
    }

    [PunRPC]
    public void OnStartCountdown(PhotonMessageInfo info)
    {
        var savedList = new List<IGameSynchronizerListener>(listeners);

        foreach (IGameSynchronizerListener listener in savedList)
        {
            listener.OnStartCountdown();
        }
    }

    public void SendPlayTime(int time)
    {
        this.photonView.RPC("SetPlayTime", PhotonTargets.Others, time);
    }

    [PunRPC]
    public void SetPlayTime(int time, PhotonMessageInfo info)
    {        
        Global.global.hud.SetOpponentTime(time);
        // Each play-time update also counts as a sign of life. It resets the watchdog and hides
        // the connection warning.
        timeSinceOpponentPlayTime = 0.0f;
        Global.global.hud.ShowOpponentConnectionIssue(false);

        // A time of zero or less means the opponent ran out. The horn plays and the opponent's
        // timeOver flag is set.
        if (time <= 0)
        {
            Global.global.game.PlayOpponentTimeOutHorn();            

            if (GameEngineSingleton<NetworkManager>.Instance.opponentPlayer != null)
            {
                GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.timeOver = true;
            }
        }
    }

    /// <summary>
    /// Linear search of the profile's trick definitions. Returns the first entry with a matching
    /// trickNo, or null when none matches.
    /// </summary>
    private TrickDefinition GetTrickDefinition(int trickNo)
    {
        foreach (TrickDefinition trickDefinition in GameEngineSingleton<GameProfile>.Instance.trickDefinitions)
        {
            if (trickDefinition.trickNo == trickNo)
            {
                return trickDefinition;
            }
        }

        return null;
    }

    public void SendStartOpponentLog(float boardRotationAirStart, float rot3dNow)
    {
        this.photonView.RPC("OnStartOpponentLog", PhotonTargets.Others, boardRotationAirStart, rot3dNow);
    }

    [PunRPC]
    public void OnStartOpponentLog(float boardRotationAirStart, float rot3dNow, PhotonMessageInfo info)
    {
        GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.playerSkater.skateboard.inAirStartRot3d = boardRotationAirStart;
        GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.playerSkater.skateboard.rot3dnowSync = rot3dNow;
        Global.global.game.showOpponentMessages = true;
    }

    public void SendTrickTextAllTricksEnd(int trickScore, int submessageScore, int overallScore, 
        bool nullMessages, int bonusCount, int variationBonus)
    {
        // Only the turn holder reports the result of its trick sequence.
        if (networkManager.localPlayer.hasTurn == true)
        {
            this.photonView.RPC("SetTrickTextAllTricksEnd", PhotonTargets.Others, trickScore, submessageScore, overallScore, 
                nullMessages, bonusCount, variationBonus);
        }
    }

    [PunRPC]
    public void SetTrickTextAllTricksEnd(int trickScore, int submessageScore, int overallScore,
        bool nullMessages, int bonusCount, int variationBonus, PhotonMessageInfo info)
    {        
        Game game = Global.global.game;
        game.TrickTextAllTricksEnd(trickScore, submessageScore);

        // In take-over mode the overall score from the message is neither shown nor stored for the
        // opponent.
        if (game.IsTakeOverMode() == false)
        {
            game.SetOpponentScore(overallScore);
            networkManager.opponentPlayer.score.Value = overallScore;
        }

        if (variationBonus != 0)
        {
            game.VariationBonusText(bonusCount, variationBonus);
        }

        if (nullMessages == true)
        {
            game.SetMessagesNull();            
        }

        game.showOpponentMessages = false;
    }

    public void SendTrickTextSingleTrickEnd(int rotationSinceAirStart, int messagePoints, int submessagePoints)
    {
        this.photonView.RPC("SetTrickTextSingleTrickEnd", PhotonTargets.Others, rotationSinceAirStart, messagePoints, submessagePoints);
    }

    [PunRPC]
    public void SetTrickTextSingleTrickEnd(int rotationSinceAirStart, int messagePoints, int submessagePoints, PhotonMessageInfo info)
    {        
        Game game = Global.global.game;
        game.showOpponentMessages = false;
        game.TrickTextSingleTrickEnd(rotationSinceAirStart, messagePoints, submessagePoints);
    }

    public void SendTrickTextAllTricksFailed(bool nullMessages, int submessagePoints, bool playPain = false)
    {
        // This is sent only in multiplayer and only by the turn holder. playPain makes the
        // receiver play the opponent skater's pain sound.
        if (networkManager.IsMultiPlayer() == true && networkManager.localPlayer.hasTurn == true)
        {
            this.photonView.RPC("SetTrickTextAllTricksFailed", PhotonTargets.Others, nullMessages, submessagePoints, playPain);
        }
    }

    [PunRPC]
    public void SetTrickTextAllTricksFailed(bool nullMessages, int submessagePoints, bool playPain, PhotonMessageInfo info)
    {        
        Game game = Global.global.game;
        game.TrickTextAllTricksFailed(submessagePoints);
        game.showOpponentMessages = false;

        if (nullMessages == true)
        {
            game.SetMessagesNull();
        }

        if (playPain == true)
        {
            // Each link in the chain is checked before the pain sound plays, so a missing skater
            // skips the sound.
            if (networkManager.opponentPlayer != null &&
                networkManager.opponentPlayer.playerSkater != null &&
                networkManager.opponentPlayer.playerSkater.skater != null)
            {
                networkManager.opponentPlayer.playerSkater.skater.PlayPainSound();
            }
        }
    }

    public void SendGrindTextUpdate(int messagePoints)
    {
        this.photonView.RPC("SetGrindTextUpdate", PhotonTargets.Others, messagePoints);
    }

    [PunRPC]
    public void SetGrindTextUpdate(int messagePoints, PhotonMessageInfo info)
    {
        Game game = Global.global.game;
        game.GrindTextUpdate(messagePoints);
    }

    public void SendAttachingRail(bool attaching, Vector3 position)
    {
        this.photonView.RPC("SetAttachingRail", PhotonTargets.Others, attaching, position);
    }

    [PunRPC]
    public void SetAttachingRail(bool attaching, Vector3 position, PhotonMessageInfo info)
    {
        Game game = Global.global.game;

        if (game.opponentPlayerSkater != null && game.opponentPlayerSkater.skateboard != null)
        {
            game.opponentPlayerSkater.skateboard.OpponentAttachingRail(attaching, position);
        }
    }

    public void SendDomination(string rampName, int rampScore, bool takeOver)
    {
        this.photonView.RPC("SetDomination", PhotonTargets.Others, rampName, rampScore, takeOver);
    }

    [PunRPC]
    public void SetDomination(string rampName, int rampScore, bool takeOver, PhotonMessageInfo info)
    {
        Game game = Global.global.game;
        game.DominationByOpponent(rampName, rampScore, takeOver);
    }

    /// <summary>
    /// Marks the result as a refundable disconnect only in this case: the local connection dropped
    /// and the result is a local give-up loss, not a draw. The opponent must also still be
    /// connected in the match, the user logged in, and game.life at least the configured minimum
    /// seconds.
    /// </summary>
    private void CheckRefundable(bool localDisconnected)
    {
        if (localDisconnected == true)
        {
            if (GameEngineSingleton<GameProfile>.Instance.multiplayerResult != null && 
                networkManager.opponentPlayer.leftGame != true &&
                networkManager.opponentPlayer.connectionState == GameEngineNetworkPlayer.ConnectionState.Connected &&
                GameEngineSingleton<GameProfile>.Instance.multiplayerResult.win == false &&
                GameEngineSingleton<GameProfile>.Instance.multiplayerResult.draw == false &&
                GameEngineSingleton<GameProfile>.Instance.multiplayerResult.reason == MultiplayerResult.Reason.GiveUpLocal &&
                GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn() == true &&
                Global.global.game.life >= GameEngineSingleton<PlayerAccount>.Instance.titleData.GameConfiguration.DisconnectRefunds.MinSecondsPlayed)
            {
                GameEngineSingleton<GameProfile>.Instance.multiplayerResult.refundableDisconnect = true;
            }
        }
    }

    /// <summary>
    /// Builds the match result at most once and returns whether the match is over for this client.
    /// The checks run in order. Both finished gives MatchEnd, even if someone left. Only the
    /// opponent left gives GiveUpOpponent. Only the local player left gives GiveUpLocal. Both left
    /// gives MatchEnd. Otherwise it returns false.
    /// </summary>
    public bool TryCreateResult(bool localDisconnected = false)
    {
        if (networkManager.localPlayer.hasFinished == true && networkManager.opponentPlayer.hasFinished == true)
        {
            if (GameEngineSingleton<GameProfile>.Instance.multiplayerResult == null)
            {
                MultiplayerResult result = new MultiplayerResult(MultiplayerResult.Reason.MatchEnd, networkManager.localPlayer, networkManager.opponentPlayer, 
                    Global.global.game.score.Value, 
                    networkManager.opponentPlayer.score.Value);
                GameEngineSingleton<GameProfile>.Instance.multiplayerResult = result;
            }

            return true;
        }
        else if (networkManager.localPlayer.leftGame == false && networkManager.opponentPlayer.leftGame == true)
        {            
            if (GameEngineSingleton<GameProfile>.Instance.multiplayerResult == null)
            {
                MultiplayerResult result = new MultiplayerResult(MultiplayerResult.Reason.GiveUpOpponent, networkManager.localPlayer, networkManager.opponentPlayer,
                    Global.global.game.score.Value, 
                    networkManager.opponentPlayer.score.Value);
                GameEngineSingleton<GameProfile>.Instance.multiplayerResult = result;
            }

            return true;
        }
        else if (networkManager.opponentPlayer.leftGame == false && networkManager.localPlayer.leftGame == true)
        {
            if (GameEngineSingleton<GameProfile>.Instance.multiplayerResult == null)
            {
                MultiplayerResult result = new MultiplayerResult(MultiplayerResult.Reason.GiveUpLocal, networkManager.localPlayer, networkManager.opponentPlayer,
                    Global.global.game.score.Value,
                    networkManager.opponentPlayer.score.Value);
                GameEngineSingleton<GameProfile>.Instance.multiplayerResult = result;
            }

            // The refund check runs only in the local give-up case, and on every call, so a result
            // created earlier can still be flagged here.
            CheckRefundable(localDisconnected);

            return true;
        }
        else if (networkManager.localPlayer.leftGame == true && networkManager.opponentPlayer.leftGame == true)
        {
            if (GameEngineSingleton<GameProfile>.Instance.multiplayerResult == null)
            {
                MultiplayerResult result = new MultiplayerResult(MultiplayerResult.Reason.MatchEnd, networkManager.localPlayer, networkManager.opponentPlayer,
                    Global.global.game.score.Value,
                    networkManager.opponentPlayer.score.Value);
                GameEngineSingleton<GameProfile>.Instance.multiplayerResult = result;
            }

            return true;
        }

        return false;
    }

    public void TryShowSummary()
    {
        // The summary shows only once TryCreateResult reports the match as over, either because
        // both finished or because someone left.
        if (TryCreateResult() == true)
        {
            Global.global.hud.ShowSummary();
        }
    }

    public void SendFinalScore(int score)
    {
        // Local state is set before the RPC, so the TryShowSummary call below sees this player as
        // finished.
        GameEngineSingleton<NetworkManager>.Instance.localPlayer.score.Value = score;
        GameEngineSingleton<NetworkManager>.Instance.localPlayer.hasFinished = true;
        // Buffered, so the opponent still learns the final score if it handles the call late.
        this.photonView.RPC("OnFinalScore", PhotonTargets.OthersBuffered, score);
        TryShowSummary();
    }

    [PunRPC]
    public void OnFinalScore(int score, PhotonMessageInfo info)
    {
        NetworkPlayer player = GameEngineSingleton<NetworkManager>.Instance.GetPlayer(info.sender.ID);

        if (player != null)
        {
            player.score.Value = score;
            player.hasFinished = true;

            if (player.isOpponent == true)
            {
                Global.global.hud.SetOpponentScore(score);
            }
        }

        // The multiplier is reset on every final-score message, whichever player sent it.
        Global.global.game.ResetMultiplier();

        TryShowSummary();
    }

    public void AssignOpponents()
    {
        networkManager.localPlayer.playerSkater.SetTurn(true);
        networkManager.opponentPlayer.playerSkater.SetTurn(false);
    }

    public void OnPlayerInstantiated(int id)
    {
        NetworkPlayer player = networkManager.GetPlayer(id);

        if (player != null)
        {
            player.instantiated = true;            
        }

        // Only the master waits for both players to be instantiated. It then gives its own skater
        // the turn, not the opponent's, and broadcasts a buffered all-created call.
        if (PhotonNetwork.player.IsMasterClient == true)
        {
            if (networkManager.localPlayer.instantiated == true && networkManager.opponentPlayer.instantiated == true)
            {
                AssignOpponents();

                this.photonView.RPC("OnAllPlayersCreated", PhotonTargets.AllBufferedViaServer);
            }
        }
    }

    [PunRPC]
    public void OnAllPlayersCreated(PhotonMessageInfo info)
    {
    }

    public void SimulateWin(bool notifyOther = true)
    {
        // Random.Range with ints leaves out the upper bound, so the local score is 5000 to 9999
        // and the opponent's 1000 to 3999. Simulation mirrors this with the opposite RPC.
        MultiplayerResult result = new MultiplayerResult(MultiplayerResult.Reason.Simulate, networkManager.localPlayer, networkManager.opponentPlayer, 
            Random.Range(5000, 10000),
            Random.Range(1000, 4000));

        // The receiver calls the mirror method with notifyOther false, so the two clients do not
        // bounce the simulation back and forth.
        if (notifyOther == true)
        {
            this.photonView.RPC("SetSimulateLoose", PhotonTargets.Others);
        }        

        // The result is stored before LeaveGame, so TryCreateResult keeps this simulated result
        // instead of building one.
        GameEngineSingleton<GameProfile>.Instance.multiplayerResult = result;

        LeaveGame();
    }

    public void SimulateLoose(bool notifyOther = true)
    {
        MultiplayerResult result = new MultiplayerResult(MultiplayerResult.Reason.Simulate, networkManager.localPlayer, networkManager.opponentPlayer,
            Random.Range(1000, 4000),
            Random.Range(5000, 10000));

        if (notifyOther == true)
        {
            this.photonView.RPC("SetSimulateWin", PhotonTargets.Others);
        }

        GameEngineSingleton<GameProfile>.Instance.multiplayerResult = result;

        LeaveGame();
    }

    [PunRPC]
    public void SetSimulateWin(PhotonMessageInfo info)
    {
        SimulateWin(false);
    }

    [PunRPC]
    public void SetSimulateLoose(PhotonMessageInfo info)
    {
        SimulateLoose(false);
    }

    /// <summary>
    /// This and the other empty interface callbacks below have no effect here.
    /// </summary>
    public void OnNetworkConnected()
    {
        
    }

    public void OnNetworkConnectedMaster()
    {
    }

    private bool HaveBothFinished()
    {
        return (networkManager.localPlayer.hasFinished == true && networkManager.opponentPlayer.hasFinished == true);
    }

    /// <summary>
    /// An unexpected drop is reported only while no result exists and the local player has not left
    /// yet. The local player is then treated as leaving with localDisconnected set, which allows
    /// the refund check.
    /// </summary>
    public void OnNetworkDisconnected()
    {
        if (GameEngineSingleton<NetworkManager>.Instance.localPlayer != null)
        {
            if (GameEngineSingleton<GameProfile>.Instance.multiplayerResult == null && GameEngineSingleton<NetworkManager>.Instance.localPlayer.leftGame == false)
            {
                GameEngineSingleton<NetworkManager>.Instance.disconnectedInGame = true;
                ReportDisconnect();
            }

            PlayerLeftGame(GameEngineSingleton<NetworkManager>.Instance.localPlayer, true);
        }        
    }

    private void ReportDisconnect()
    {
        // Collects the disconnect cause, the event name when one is selected, and each existing
        // player's score, turn, time left and finished state, then writes them as a
        // player_disconnected event.
        Dictionary<string, object> dictionary = new Dictionary<string, object>();

        dictionary.Add("Cause", GameEngineSingleton<NetworkManager>.Instance.lastDisconnectCause.ToString());

        if (GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration != null)
        {
            dictionary.Add("Event", GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.eventDefinition.name);
        }

        if (networkManager.localPlayer != null)
        {
            dictionary.Add("Score", networkManager.localPlayer.score.Value);
            dictionary.Add("HasTurn", networkManager.localPlayer.hasTurn);
            dictionary.Add("TimeLeft", Global.global.game.time);
            dictionary.Add("Finished", networkManager.localPlayer.hasFinished);

        }

        if (networkManager.opponentPlayer != null)
        {
            dictionary.Add("ScoreOpponent", networkManager.opponentPlayer.score.Value);
            dictionary.Add("HasTurnOpponent", networkManager.opponentPlayer.hasTurn);
            dictionary.Add("TimeLeftOpponent", Global.global.hud.opponentTime);
            dictionary.Add("FinishedOpponent", networkManager.opponentPlayer.hasFinished);
        }       

        GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.WritePlayerEvent("player_disconnected", dictionary);
    }

    public void OnNetworkConnectFailed(DisconnectCause cause)
    {
        
    }

    public void OnNetworkLobbyJoined(string name)
    {
        
    }

    public void OnNetworkLobbyStatisticsUpdated()
    {
        
    }

    public void OnNetworkRoomJoinRandomFailed(int errorCode)
    {
        
    }

    public void OnNetworkRoomJoinFailed(int errorCode)
    {
        
    }

    public void OnNetworkRoomJoined()
    {
        
    }

    public void OnNetworkPlayerJoined(NetworkPlayer player)
    {
        
    }

    /// <summary>
    /// The resend window is 1.5 seconds after the last send, and only a non-empty text is resent.
    /// The leave is then handled like any other.
    /// </summary>
    public void OnNetworkPlayerDisconnected(NetworkPlayer player)
    {
        if (player.isOpponent == true && GameEngineSingleton<NetworkManager>.Instance.opponentPlayer != null)
        {
            // Opponent disconnected right after sending a message, try to resend mesage with playfab private
            if (timeSinceLastChatMessageSend < 1.5f && lastChatSent != null && lastChatSent.text != null && lastChatSent.text != string.Empty)
            {
                GameEngineSingleton<NetworkManager>.Instance.SendPrivateMessage(new GameEngineChatMessage(GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.playFabId, lastChatSent.text));
            }
        }

        PlayerLeftGame(player);
    }

    public virtual void OnChatGetMessages(string channelName, string[] senders, object[] messages)
    {
    }

    public virtual void OnChatPrivateMessage(GameEngineChatMessage chatMessage)
    {
        // Only private messages from the current opponent's playFabId are kept, and each one
        // replaces the cached revenge message.
        if (GameEngineSingleton<NetworkManager>.Instance.opponentPlayer != null && 
            chatMessage.senderPlayerID == GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.playFabId)
        {
            GameEngineSingleton<NetworkManager>.Instance.cachedRevengeMessage = chatMessage.message;
        }
    }

    public virtual void OnChatConnected()
    {
    }

    public virtual void OnChatOnlineStatusChanged(GameEngineChatFriend friend)
    {
    }

    public virtual void OnChallengeRequestReceived(GameEngineChallengeRequest challengeRequest_)
    {
    }

    public virtual void OnChallengeRequestAborted(GameEngineChallengeRequest challengeRequest_)
    {
    }

    public virtual void OnChallengeRequestRejected(GameEngineChallengeRequest challengeRequest_, string reason)
    {
    }

    public virtual void OnNetworkRPC(string message, object param)
    {
    }

    public virtual void OnMatchPropertiesReceived()
    {
    }
}
