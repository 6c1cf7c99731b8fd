/*
 * Drives a login menu with three panels: login, register and forgot password. Only one of them is
 * shown at a time. Each action shows the spinner and hands the entered fields to the PlayerAccount
 * singleton with a success and an error callback. Success callbacks end in OnCancel, which uses
 * the visible panel to decide between going back to the login panel and popping the menu. A single
 * error handler writes the message to all three status labels.
 */
#pragma warning disable 414
using PlayFab;
using PlayFab.ClientModels;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuLoginZendator : Menu
{
    public Text labelUserName;

    public RectTransform panelRegister;
    public RectTransform panelLogin;
    public RectTransform panelForgotPassword;

    public InputField inputLoginUserName;
    public InputField inputLoginPassword;

    public InputField inputRegisterUserName;
    public InputField inputRegisterPassword;
    public InputField inputRegisterEMail;

    public InputField inputForgotPasswordEMail;

    public Text labelStatusLogin;
    public Text labelStatusRegister;
    public Text labelStatusForgotPassword;

    public RectTransform panelLoginFacebook;
    public RectTransform panelLoginGooglePlay;
    public RectTransform panelLoginGameCenter;

    public override void Awake()
    {
        base.Awake();    
    }

    public override void OnMenuOpen()
    {
        base.OnMenuOpen();
        ShowLogin();
    }

    public override void OnMenuClosed()
    {
        base.OnMenuClosed();
    }

    public void OnBackClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        this.menuManager.BackMenu();
    }

    /// <summary>
    /// Shows the login panel and hides register and forgot password. The Google Play panel ends up
    /// visible and the Game Center panel hidden. The Facebook panel is hidden when the build lacks
    /// the Facebook SDK and is never re-shown here. The login status text is also cleared.
    /// </summary>
    public void ShowLogin()
    {
        this.panelRegister.gameObject.SetActive(false);
        this.panelForgotPassword.gameObject.SetActive(false);
        this.panelLogin.gameObject.SetActive(true);
        this.panelLoginGooglePlay.gameObject.SetActive(false);
        this.panelLoginGameCenter.gameObject.SetActive(false);

        this.panelLoginGooglePlay.gameObject.SetActive(true);

        if (!GameEngine.buildConfiguration.isFacebookSDKSupported)
        {
            this.panelLoginFacebook.gameObject.SetActive(false);
        }

        this.labelStatusLogin.text = String.Empty;
    }

    public void ShowRegister()
    {
        this.panelLogin.gameObject.SetActive(false);
        this.panelForgotPassword.gameObject.SetActive(false);
        this.panelRegister.gameObject.SetActive(true);

        this.labelStatusRegister.text = String.Empty;
    }

    public void ShowForgotPassword()
    {
        this.panelLogin.gameObject.SetActive(false);
        this.panelForgotPassword.gameObject.SetActive(true);
        this.panelRegister.gameObject.SetActive(false);

        this.labelStatusForgotPassword.text = String.Empty;
    }

    public void OnLinkZendatorID()
    {
    }

    public void OnShowRegisterPanel()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        ShowRegister();
    }

    public void OnShowLoginPanel()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        ShowLogin();
    }

    public void OnShowForgotPasswordPaneFl()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        ShowForgotPassword();
    }

    public void OnLogin()
    {
        ShowSpinner();
        // OnLoginResult runs while the login panel is still visible, so its OnCancel pops this
        // whole menu.
        GameEngineSingleton<PlayerAccount>.Instance.LoginWithZendatorID(this.inputLoginUserName.text, this.inputLoginPassword.text, OnLoginResult, OnLoginError);
    }

    public void OnRegister()
    {
        ShowSpinner();
        // OnAddZendatorIDResult runs while the register panel is visible, so its OnCancel returns
        // to the login panel instead of closing the menu.
        GameEngineSingleton<PlayerAccount>.Instance.AddZendatorID(this.inputRegisterUserName.text, this.inputRegisterPassword.text, this.inputRegisterEMail.text, OnAddZendatorIDResult, OnLoginError);
    }

    public void OnSend()
    {
        // Unlike login and register, no spinner is shown here before the request.
        GameEngineSingleton<PlayerAccount>.Instance.SendRecoveryMail(this.inputForgotPasswordEMail.text, OnSendRecoveryMailResult, OnLoginError);
    }

    /// <summary>
    /// The result of this method depends on which panel is active when it runs. From forgot
    /// password or register it goes back to login. From login it pops the menu.
    /// </summary>
    public void OnCancel()
    {
        // Drops any delayed call queued by OnSendRecoveryMailResult. Without this, cancelling by
        // hand within that second would return to login and then the delayed call would pop the
        // whole menu.
        CancelInvoke("OnCancel");
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        if (this.panelForgotPassword.gameObject.activeSelf)
        {
            ShowLogin();
        }
        else if (this.panelRegister.gameObject.activeSelf)
        {
            ShowLogin();
        }
        else
        {
            this.menuManager.PopMenu();
        }
    }

    public void OnAddZendatorIDResult(GameEnginePlayerAccountAddZendatorIDResult result)
    {
        HideSpinner();
        OnCancel();
    }

    public void OnLoginResult(GameEnginePlayerAccountLoginResult result)
    {
        HideSpinner();
        OnCancel();
    }

    public void OnSendRecoveryMailResult(GameEnginePlayerAccountSendRecoveryMailResult result)
    {
        HideSpinner();
        // After one second, OnCancel returns from the forgot password panel to login. The status
        // text set below stays readable until then.
        Invoke("OnCancel", 1f);
        this.labelStatusForgotPassword.text = "已发送恢复邮件";
    }

    /// <summary>
    /// All three status labels get the message because one handler serves every request. Only the
    /// label on the visible panel is seen.
    /// </summary>
    public void OnLoginError(GameEnginePlayerAccountError error)
    {
        HideSpinner();
        this.labelStatusLogin.text = error.errorMessage;
        this.labelStatusRegister.text = error.errorMessage;
        this.labelStatusForgotPassword.text = error.errorMessage;
    }

    public void OnLoginFacebook()
    {
        ShowSpinner();
        GameEngineSingleton<PlayerAccount>.Instance.LoginWithFacebook(OnLoginResult, OnLoginError);
    }

    public void OnLoginGooglePlay()
    {
        ShowSpinner();
        GameEngineSingleton<PlayerAccount>.Instance.LoginWithGooglePlay(OnLoginResult, OnLoginError);
    }

    public void OnLoginGameCenter()
    {
    }
}
