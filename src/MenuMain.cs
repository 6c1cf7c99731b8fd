/*
 * Runs the main menu: it boots the engine singletons and music, handles connecting and logging in,
 * and routes to play, settings, more games and quit. TryLogin starts a PlayerAccount login, or
 * first disconnects when already connected and logs in again from OnNetworkDisconnected. Results
 * come back through the network listener overrides, which are active only between OnMenuOpened and
 * OnMenuClosing. Failures open a retry or play-offline dialog, or an update dialog when the
 * version is rejected. Success reaches OnVersionOk, which enables notifications. After a game,
 * OnMenuOpening can jump straight to a menu named in the profile.
 */
#pragma warning disable 648
using IgnitionNGX;
using PlayFab.ClientModels;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.iOS;
using PlayFab;
using Ads;

public class MenuMain : Menu
{
    public Dialog prefabDialog;

    public GameEngineMoreGamesMenu menuMoreGames;
    public MenuGameMode menuGameMode;
    public Background background;
    /// <summary>
    /// OnMenuOpening looks these up by GameObject name against the profile's returnToMenuAfterGame.
    /// </summary>
    public Menu[] backToMenus;

    public Button buttonPlay;
    public Button buttonAutoPlay;
    public Button buttonMoreGames;
    public Button buttonSettings;

    public bool quitDialogOpen = false;
    /// <summary>
    /// Set only when TryLogin has to disconnect first. OnNetworkDisconnected clears it and retries
    /// the login once.
    /// </summary>
    public bool loginAfterDisconnect;

    public Text labelVersion;

    private bool firstShow = true;

    public override void Awake()
    {
        // The engine and patch singletons are initialized before base.Awake, so they already exist
        // when the base menu sets itself up.
        GameEngineSingleton<GameEngine>.Initialize();
        GameEngineSingleton<GameEnginePatch>.Initialize();
        base.Awake();

        GameEngineSingleton<GameEngineAudio>.Instance.PlayBackgroundMusic();
        GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.volume = 1;

        // More games is hidden when the build does not support it, and always on Android TV.
        if (!GameEngine.buildConfiguration.moreGamesSupported || GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV())
        {
            this.buttonMoreGames.gameObject.SetActive(false);
        }

        if (GameEngineSingleton<Autoplay>.Instance.canAutoplayBeEnabled == false)
        {
            buttonAutoPlay.gameObject.SetActive(false);
        }

        GameEngineSingleton<NetworkManager>.Instance.SetChatOnlineStatus((int)ExitGames.Client.Photon.Chat.ChatUserStatus.Online, "Online");
    }

    public override void OnMenuOpening()
    {
        this.background.ShowInlay(true);

        GameEngineSingleton<NetworkManager>.Instance.SetBackgroundTimeOut(60f);

        firstShow = false;
        base.OnMenuOpening();

        var profile = GameEngineSingleton<GameProfile>.Instance;
        // A pending return target wins over the usual network reset. The matched menu is shown and
        // this menu's GameObject is deactivated.
        if (!string.IsNullOrEmpty(profile.returnToMenuAfterGame))
        {
            foreach (var backToMenu in backToMenus)
            {
                if (backToMenu.name == profile.returnToMenuAfterGame)
                {
                    profile.returnToMenuAfterGame = null;
                    menuManager.ShowMenu(backToMenu, true);
                    this.gameObject.SetActive(false);
                    break;
                }
            }

            // Cleared again after the loop, so a name that matches no entry in backToMenus is
            // dropped rather than retried on the next opening.
            profile.returnToMenuAfterGame = null;
        }
        else
        {
            GameEngineSingleton<NetworkManager>.Instance.Reset();
        }
    }

    public override void Update()
    {
        base.Update();
    }

    public override void OnMenuClosed()
    {
        base.OnMenuClosed();

        // Pairs with the subscription in OnMenuOpen so each open adds exactly one handler and each
        // close removes it.
        GameEnginePlayerAccount<PlayerAccount>.onReLoginRequired -= this.OnReLoginRequired;

        this.background.ShowInlay(false);
    }

    public override void OnMenuOpen()
    {
        base.OnMenuOpen();

        GameEnginePlayerAccount<PlayerAccount>.onReLoginRequired += this.OnReLoginRequired;
    }

    public void OnPlayerLoginWithResult(GameEnginePlayerAccountLoginResult result)
    {
    }

    public void LogLoginError(GameEnginePlayerAccountLoginResult result, DisconnectCause? cause)
    {
        if (result != null && result.IsInvalidVersion())
        {
        }
        else if (result == null && cause == null)
        {
            return;
        }
    }

    /// <summary>
    /// Failures come from two places: a PlayFab login error, with result set and cause null, and a
    /// network connect failure, with result null and cause set. Both produce the same dialog with
    /// whichever details exist.
    /// </summary>
    public void OnConnectionFailed(GameEnginePlayerAccountLoginResult result, DisconnectCause? cause)
    {
        LogLoginError(result, cause);

        HideSpinner();

        // A rejected game version shows only the blocking update dialog, with no retry or offline
        // choice.
        if (result != null && result.IsInvalidVersion())
        {
            ShowInvalidVersion(GameEngineSingleton<PlayerAccount>.Instance.requiredGameVersion);
            return;
        }

        var dialog = Instantiate(this.prefabDialog.gameObject).GetComponent<Dialog>();
        dialog.labelHeader.text = "没网";
        dialog.labelButtonLeft.text = "离线玩";
        dialog.labelButtonRight.text = "重试";
        dialog.labelTitle.text = "网络太慢或者没网.";

        if (result != null || cause != null)
        {
            if (result != null && result.error != null)
            {
                // Extra details are appended on new lines, the login error in red and the
                // disconnect cause in yellow.
                dialog.labelTitle.text += "\n<color=red>" + result.error.errorMessage + "</color>";
            }

            if (cause != null)
            {
                dialog.labelTitle.text += "\n<color=yellow>" + cause.ToString() + "</color>";
            }
        }

        dialog.labelText.text = string.Empty;
        dialog.onRightButton = OnLoginTryAgain;
        dialog.onLeftButton = OnPlayOffline;
        dialog.initialSelectedGameObject = dialog.panelButtonRight;
        // Closing the dialog counts as the right button, so dismissing it retries the login.
        dialog.onCloseIsRight = true;

        // A banned account keeps the same buttons and callbacks, but the header and message texts
        // are replaced.
        if (result != null && result.error != null && result.error.playFabError.Error == PlayFabErrorCode.AccountBanned)
        {
            dialog.labelHeader.text = "你的帐户已被禁止";
            dialog.labelButtonLeft.text = "离线玩";
            dialog.labelButtonRight.text = "重试";
            dialog.labelTitle.text = "你被 <color=red>怀疑作弊，并被暂时禁止.</color> 如果你认为这是偶然发生的，请与我们联系 at <color=teal>support@game-studio.example</color>";
        }

        menuManager.PushMenu(dialog);

        if (GameEngineSingleton<Autoplay>.Instance.isAutoplayActive)
        {
            // Under autoplay, the retry button is pressed automatically after a random 2 to 4
            // second delay.
            dialog.Invoke("OnRightButtonClicked", UnityEngine.Random.Range(2f, 4f));
        }
    }

    public override void UpdateAutoplay()
    {
        base.UpdateAutoplay();
        // Each autoplay update tries to start a game. OnAutoPlayClicked proceeds only when
        // EnableAutoplay reports success.
        OnAutoPlayClicked();
    }

    public void OnConnectionSuccess()
    {
        HideSpinner();

        string recommendedVersionString = GameEngineSingleton<PlayerAccount>.Instance.recommendedGameVersion;
        Version recommendedVersion = new Version(recommendedVersionString);
        Version currentVersion = new Version(GameEngine.buildConfiguration.gameVersion);
        Debug.LogError("1111111111111");
        // Passing null is fine, because OnVersionOk does not read its dialog argument.
        OnVersionOk(null);
    }

    public void OnVersionOk(Dialog dialog)
    {
        // Turns notifications back on. TryLogin and OnReLoginRequired turn them off before a login
        // attempt.
        notificationsEnabled = true;
        GameEngineSingleton<GameEnginePushNotification>.Instance.RegisterPushNotifications();
    }

    public void TryLogin()
    {
        ShowSpinner("CONNECTING...");

        // Either connection check being true forces a disconnect first. The login itself then
        // happens in OnNetworkDisconnected through loginAfterDisconnect.
        if (GameEngineSingleton<NetworkManager>.Instance.IsConnected() || GameEngineSingleton<NetworkManager>.Instance.IsConnectedAndReady())
        {
            loginAfterDisconnect = true;
            ShowSpinner("DISCONNECTING...");
            Disconnect();
        }
        else
        {
            notificationsEnabled = false;
            // No success callback is passed. Success is handled when OnNetworkConnectedMaster
            // finds the user logged in. Only errors come back here, wrapped in a result so
            // OnConnectionFailed can show the message.
            GameEngineSingleton<PlayerAccount>.Instance.Login(null, error => OnConnectionFailed(new GameEnginePlayerAccountLoginResult { error = error }, null));
        }
    }

    public void Disconnect()
    {
        GameEngineSingleton<NetworkManager>.Instance.Disconnect();
    }

    public override void OnNetworkConnectFailed(DisconnectCause cuase)
    {
        base.OnNetworkConnectFailed(cuase);
        OnConnectionFailed(null, cuase);
    }

    public override void OnNetworkConnectedMaster()
    {
        base.OnNetworkConnectedMaster();

        // Connecting to the master server alone is not success. The user must also be logged in
        // before the success path runs.
        if (GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
        {
            OnConnectionSuccess();
        }
    }

    public override void OnNetworkDisconnected()
    {
        base.OnNetworkDisconnected();

        if (loginAfterDisconnect)
        {
            loginAfterDisconnect = false;
            TryLogin();
        }
    }

    public void OnLoginTryAgain(Dialog dialog)
    {
        TryLogin();
    }

    public void OnPlayOffline(Dialog dialog)
    {
        // Playing offline only invalidates the PlayFab session. The dialog's own handling closes
        // it, and no further navigation happens here.
        GameEngineSingleton<PlayerAccount>.Instance.InvalidateSession();
    }

    public void ShowInvalidVersion(string requiredVersion)
    {
        Dialog dialog = Instantiate(this.prefabDialog.gameObject).GetComponent<Dialog>();
        dialog.labelHeader.text = "新版本可用";
        dialog.labelButtonRight.text = "更新";
        dialog.labelTitle.text = "请从商店中下载最新版 '" + requiredVersion + "' .";
        dialog.labelText.text = string.Empty;
        dialog.onRightButton = OnDownloadNewVersion;
        dialog.initialSelectedGameObject = dialog.panelButtonRight;
        // The update dialog stays open after its button is pressed, so it cannot be dismissed that
        // way.
        dialog.dontCloseOnButtonClick = true;
        this.menuManager.PushMenu(dialog);
    }

    public override void OnMenuOpened()
    {
        base.OnMenuOpened();
        // Network callbacks reach this menu only while it is registered. The listener is removed
        // again in OnMenuClosing.
        GameEngineSingleton<NetworkManager>.Instance.AddListener(this);
    }

    public override void OnMenuClosing()
    {
        base.OnMenuClosing();
        GameEngineSingleton<NetworkManager>.Instance.RemoveListener(this);
    }

    public void OnDownloadNewVersion(Dialog dialog)
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        string url = GameEngine.buildConfiguration.appStoreURL;

        // A null or empty store URL makes the update button do nothing apart from the click.
        if (url != null && url != String.Empty)
        {
            if (Application.isEditor && url.Contains("market://"))
            {
                // Fix for alternative markets in the Editor
                url = url.Replace("market://", "https://play.google.com/store/apps/");
            }

            // The URL passes through the engine's affiliate link builder before it is opened.
            Application.OpenURL(GameEngineSingleton<GameEngine>.Instance.MakeAffiliateLink(url));
        }
    }

    public void OnMoreGamesClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        this.menuManager.PushMenu(this.menuMoreGames);
    }

    public void OnSettingsClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        menuManager.ShowMenu(menuManager.menuOptions);

        Debug.Log("设置按钮按下");
        // Entering settings also hides the health ads image held by the CustomerService instance.
        CustomerService.Instance_.imgHealthyAds.SetActive(false);
    }

    public void OnPlayClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        menuManager.ShowMenu(menuGameMode, true);
    }

    public void OnBackClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
    }

    public void OnAskQuit()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        Dialog dialog = Instantiate(this.prefabDialog.gameObject).GetComponent<Dialog>();
        dialog.labelTitle.text = "你想退出小兵滑轮酷跑?";
        dialog.labelText.text = "你想关闭小兵滑轮酷跑?";
        dialog.labelButtonLeft.text = "退出";
        dialog.onLeftButton = this.OnQuit;
        dialog.labelButtonRight.text = "返回";
        dialog.onRightButton = this.OnQuitCancel;
        dialog.initialSelectedGameObject = dialog.panelButtonRight;
        // Stays true while the quit dialog is up. Both of its buttons clear it.
        this.quitDialogOpen = true;
        this.menuManager.PushMenu(dialog);
    }

    public void OnQuit(Dialog dialog)
    {
        this.quitDialogOpen = false;
        Application.Quit();
    }

    public void OnQuitCancel(Dialog dialog)
    {
        this.quitDialogOpen = false;
    }

    public void OnAutoPlayClicked()
    {
        if (GameEngineSingleton<Autoplay>.Instance.EnableAutoplay())
        {
            OnPlayClicked();
        }
    }

    public void OnReLoginRequired()
    {
        // Logs in again only when this menu is open, is the current top menu, and a user is
        // already logged in.
        if (this.IsOpen == true && menuManager.CurrentMenu == this && GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
        {
            notificationsEnabled = false;
            TryLogin();
        }
    }
}
