using UnityEngine;
using UnityEngine.UI;
using ExitGames.Client.Photon;

/// <summary>
/// A game menu: opens and closes its header with it, shows a spinner while a server call runs,
/// and while open and notificationsEnabled shows what the account reports (a notification popup,
/// a server reward, an incoming challenge), asking the server for new notifications once each
/// time it opens. Every network and chat callback is a no-op here; menus that call
/// NetworkManager.AddListener override the ones they need.
/// </summary>
public class Menu : GameEngineMenu, INetworkManagerListener
{
	public MenuHeader menuHeader;
	public PanelSpinner panelSpinner;

	[HideInInspector] public bool notificationsEnabled = false;
	[HideInInspector] public bool spinnerActive = false;
	[HideInInspector] public float timeSinceOpenMenu = 0f;

	private string spinnerDefaultText;
	private float timeSinceNotificationCheck = 0f;
	private bool notificationsAsked = false;

	public override void Awake()
	{
		base.Awake();

		if (panelSpinner != null)
		{
			if (panelSpinner.labelText != null) { spinnerDefaultText = panelSpinner.labelText.text; }
			panelSpinner.gameObject.SetActive(false);
		}

		GameEnginePlayerAccount<PlayerAccount>.onNotificationReceived += OnNotificationReceived;
		GameEnginePlayerAccount<PlayerAccount>.onRewardReceived += OnRewardReceived;
	}

	public virtual void OnDestroy()
	{
		GameEnginePlayerAccount<PlayerAccount>.onNotificationReceived -= OnNotificationReceived;
		GameEnginePlayerAccount<PlayerAccount>.onRewardReceived -= OnRewardReceived;
	}

	public override void Update()
	{
		base.Update();

		if (IsOpen)
		{
			timeSinceOpenMenu += Time.unscaledDeltaTime;

			// Notifications that arrived while none could be shown are picked up here, once a
			// second.
			timeSinceNotificationCheck += Time.unscaledDeltaTime;
			if (notificationsEnabled && timeSinceNotificationCheck >= 1f)
			{
				timeSinceNotificationCheck = 0f;
				if (!notificationsAsked)
				{
					notificationsAsked = true;
					GameEngineSingleton<PlayerAccount>.Instance.CheckNotifications();
				}
				ShowPendingNotification();
			}
		}

		Autoplay autoplay = GameEngineSingleton<Autoplay>.Instance;
		if (autoplay.isAutoplayActive && autoplay.IsMenuInteractable(this) && menuManager != null && menuManager.CurrentMenu == this)
		{
			UpdateAutoplay();
		}
	}

	public override void OnMenuOpen()
	{
		base.OnMenuOpen();

		timeSinceOpenMenu = 0f;
		timeSinceNotificationCheck = 0f;
		notificationsAsked = false;

		if (menuHeader != null) { menuHeader.OnMenuOpen(); menuHeader.UpdateHeader(); }
	}

	// The main menu logs the player in when it is on screen and the account has not logged in yet
	// in this run; later logins come from the re-login checks and the connection dialog.
	public override void OnMenuOpened()
	{
		base.OnMenuOpened();

		MenuMain menuMain = this as MenuMain;
		PlayerAccount account = GameEngineSingleton<PlayerAccount>.Instance;
		if (menuMain != null && account.loginTime == System.DateTime.MinValue && !account.IsUserLoggedIn() && !spinnerActive)
		{
			menuMain.TryLogin();
		}
	}

	public override void OnMenuClose()
	{
		base.OnMenuClose();

		if (menuHeader != null) { menuHeader.OnMenuClose(); }
	}

	public virtual void StartRevenge()
	{
	}


	// =================================================================================
	// = Spinner ===========================================================
	// =================================================================================

	public void ShowSpinner(string text = null, float timeout = -1)
	{
		spinnerActive = true;

		if (panelSpinner != null)
		{
			panelSpinner.gameObject.SetActive(true);
			if (panelSpinner.labelText != null) { panelSpinner.labelText.text = text != null ? text : spinnerDefaultText; }
		}

		CancelInvoke("HideSpinner");
		if (timeout > 0) { Invoke("HideSpinner", timeout); }
	}

	public void ShowPurchasingSpinner()
	{
		ShowSpinner("正在购买...");
	}

	public void HideSpinner()
	{
		spinnerActive = false;
		CancelInvoke("HideSpinner");

		if (panelSpinner != null) { panelSpinner.gameObject.SetActive(false); }
	}

	public override bool IsSpinnerActive()
	{
		return spinnerActive;
	}


	// =================================================================================
	// = Notifications ===========================================================
	// =================================================================================

	// Only the current, open, idle menu shows notifications, and only one at a time.
	public virtual bool NotificationCanShow(GameEnginePlayerAccountNotification.NotificationType notificationType)
	{
		return notificationsEnabled && IsOpen && !IsClosing && !spinnerActive &&
			menuManager != null && menuManager.CurrentMenu == this && !NotificationIsShown();
	}

	// The menu is one that this base shows for the account (the notification popup or the
	// challenge request).
	public bool NotificationIsMenu(GameEngineMenu menu)
	{
		return menu != null && menuManager != null && (menu == menuManager.menuNotificationPopup || menu == menuManager.menuChallengeRequest);
	}

	void OnNotificationReceived(GameEnginePlayerAccountNotification notification)
	{
		if (notification != null && menuManager != null && menuManager.menuNotificationPopup != null && NotificationCanShow(notification.Type))
		{
			ShowNotification(notification);
		}
	}

	void ShowPendingNotification()
	{
		if (menuManager == null || menuManager.menuNotificationPopup == null)
		{
			return;
		}

		if (ShowChallengeRequest())
		{
			return;
		}

		if (NotificationCanShow(GameEnginePlayerAccountNotification.NotificationType.Reward) && ShowReward())
		{
			return;
		}

		foreach (GameEnginePlayerAccountNotification.NotificationType type in System.Enum.GetValues(typeof(GameEnginePlayerAccountNotification.NotificationType)))
		{
			if (NotificationCanShow(type))
			{
				GameEnginePlayerAccountNotification notification = GameEngineSingleton<PlayerAccount>.Instance.GetNotificationForTypes(type);
				if (notification != null)
				{
					ShowNotification(notification);
					return;
				}
			}
		}

		if (NotificationCanShow(GameEnginePlayerAccountNotification.NotificationType.Offer))
		{
			ShowOffer();
		}
	}

	void ShowNotification(GameEnginePlayerAccountNotification notification)
	{
		menuManager.PushMenu(menuManager.menuNotificationPopup);
		menuManager.menuNotificationPopup.ShowNotification(notification);
	}

	// A reward item the server put in the inventory (e.g. a welcome gift) shows in the reward
	// popup, whose button consumes it.
	void OnRewardReceived()
	{
		if (NotificationCanShow(GameEnginePlayerAccountNotification.NotificationType.Reward))
		{
			ShowReward();
		}
	}

	bool ShowReward()
	{
		GameEnginePlayerAccountReward reward = GameEngineSingleton<PlayerAccount>.Instance.GetPopupableReward();
		if (reward == null || menuManager.menuRewardPopup == null)
		{
			return false;
		}

		menuManager.PushMenu(menuManager.menuRewardPopup);
		menuManager.menuRewardPopup.ShowReward(reward);
		return true;
	}

	// An offer marked to pop up opens by itself, as far as its own popup rules allow.
	void ShowOffer()
	{
		GameEngineOfferItem offer = GameEngineSingleton<PlayerAccount>.Instance.GetPopupableOffer();
		if (offer != null && menuManager.menuOfferPopup != null)
		{
			menuManager.PushMenu(menuManager.menuOfferPopup);
			menuManager.menuOfferPopup.ShowOffer(offer, false);
		}
	}


	// =================================================================================
	// = Network listener ===========================================================
	// =================================================================================

	public virtual void OnNetworkConnected()
	{
	}

	public virtual void OnNetworkConnectedMaster()
	{
	}

	public virtual void OnNetworkDisconnected()
	{
	}

	public virtual void OnNetworkConnectFailed(DisconnectCause cause)
	{
	}

	public virtual void OnNetworkLobbyJoined(string name)
	{
	}

	public virtual void OnNetworkLobbyStatisticsUpdated()
	{
	}

	public virtual void OnNetworkRoomJoinRandomFailed(int errorCode)
	{
	}

	public virtual void OnNetworkRoomJoinFailed(int errorCode)
	{
	}

	public virtual void OnNetworkRoomJoined()
	{
	}

	public virtual void OnNetworkPlayerJoined(NetworkPlayer player)
	{
	}

	public virtual void OnNetworkPlayerDisconnected(NetworkPlayer player)
	{
	}

	public virtual void OnChatGetMessages(string channelName, string[] senders, object[] messages)
	{
	}

	public virtual void OnChatPrivateMessage(GameEngineChatMessage chatMessage)
	{
	}

	public virtual void OnChatConnected()
	{
	}

	public virtual void OnChatOnlineStatusChanged(GameEngineChatFriend friend)
	{
	}

	// An incoming challenge is shown like a notification: on the current menu, when it allows it.
	// One that came while none could be shown waits in the network manager's list for the next
	// check. A request the popup refuses (answered with the reason) is dropped.
	public virtual void OnChallengeRequestReceived(GameEngineChallengeRequest challengeRequest_)
	{
		ShowChallengeRequest();
	}

	bool ShowChallengeRequest()
	{
		if (menuManager == null || menuManager.menuChallengeRequest == null || !NotificationCanShow(GameEnginePlayerAccountNotification.NotificationType.Challenge))
		{
			return false;
		}

		GameEngineChallengeRequest challengeRequest;
		while ((challengeRequest = GameEngineSingleton<NetworkManager>.Instance.GetChallengeRequest()) != null)
		{
			if (menuManager.menuChallengeRequest.SetChallengeRequest(challengeRequest))
			{
				menuManager.PushMenu(menuManager.menuChallengeRequest);
				return true;
			}
		}
		return false;
	}

	public virtual void OnChallengeRequestAborted(GameEngineChallengeRequest challengeRequest_)
	{
	}

	public virtual void OnChallengeRequestRejected(GameEngineChallengeRequest challengeRequest_, string reason)
	{
	}

	public virtual void OnMatchPropertiesReceived()
	{
	}

	public virtual void OnNetworkRPC(string message, object param)
	{
	}
}
