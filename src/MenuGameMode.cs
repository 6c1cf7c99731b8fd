/*
 * Game mode selection menu. On open it leaves any network room and resets networking. It also
 * clears the return-to menu, switches the background music to the standard clip and refreshes
 * every mode button. When the player is logged in but offline it connects, and it shows the coin
 * amount of a pending video reward. After opening it subscribes to network events and relogin
 * notices; RemoveCallbacks removes both on closing or before the tutorial starts. Notifications
 * are allowed only after both the tutorial and rewards-menu rewards are unlocked.
 */
using UnityEngine;
using System.Collections.Generic;

using PlayFab;
using PlayFab.ClientModels;

public class MenuGameMode : Menu {

	public Menu menuMain;
	public AudioClip audioClipStandard;
	public MenuButtonGameMode[]	menuButtonGameModes;
	
	public GameEngineItemDefinition rewardPlayedTutorial;
	public GameEngineItemDefinition rewardOpenedRewardsMenu;

	public GameEnginePlayerAccountCurrencyLabelRepresentation labelFreeCoins;

	/// <summary>
	/// True from OnMenuOpened until the next open or close.
	/// </summary>
	private bool isOpened = false;

	public override void Awake() {
		base.Awake();
	}

	public override void OnMenuOpen() {
		base.OnMenuOpen();
		isOpened = false;

		GameEngineSingleton<NetworkManager>.Instance.LeaveRoom();
		GameEngineSingleton<NetworkManager>.Instance.Reset();
		
		GameEngineSingleton<GameProfile>.Instance.returnToMenuAfterGame = null;

		// Play main menu audio
		if(GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.clip != audioClipStandard) {
			GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.clip = audioClipStandard;
			GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.Play();
		}
		
		UpdateButtons();

		if(GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn() == true && GameEngineSingleton<NetworkManager>.Instance.IsConnected() == false)
			GameEngineSingleton<NetworkManager>.Instance.Connect();
		
		VideoReward videoReward = GameEngineSingleton<PlayerAccount>.Instance.GetVideoReward();
        // Without a video reward the method returns early, leaving the coin label as it was.
        if (videoReward == null)
        {
            return;
        }

        // The label shows only for a reward without text that bundles CN coins, e.g. a bundle of
        // 50 CN shows 50; every other case hides it.
        if (string.IsNullOrEmpty(videoReward.Text))
        {
            GameEngineItemDefinition rewardDefinition = GameEngineSingleton<PlayerAccount>.Instance.GetReward(videoReward.Reward);
            if (rewardDefinition.bundledVirtualCurrencies != null && rewardDefinition.bundledVirtualCurrencies.ContainsKey("CN"))
            {
                uint rewardCoinAmount = rewardDefinition.bundledVirtualCurrencies["CN"];
                labelFreeCoins.gameObject.SetActive(true);
                labelFreeCoins.SetVirtualCurrency("CN", (int)rewardCoinAmount);
            }
            else
            {
                labelFreeCoins.gameObject.SetActive(false);
            }
        }
        else
        {
            labelFreeCoins.gameObject.SetActive(false);
        }
	}

	public override void OnMenuClose() {
		isOpened = false;
		base.OnMenuClose();
		foreach(MenuButtonGameMode menuButtonGameMode in menuButtonGameModes)
			menuButtonGameMode.OnClose();
	}

	public void UpdateButtons() {
		foreach(MenuButtonGameMode menuButtonGameMode in menuButtonGameModes)
			menuButtonGameMode.OnUpdate();
	}

	public override void Update() {
		base.Update();
	}

	public override void UpdateAutoplay() {
		base.UpdateAutoplay();

		// Acts on about 1 in 100 updates. Then 95% pick a weighted mode button and 5% go back.
		if(UnityEngine.Random.Range(0, 100) == 1)
		{
			if(UnityEngine.Random.Range(0, 100) < 95)
			{
				// Each enabled button except free coins is added autoPlayWeight times, so weights
				// 2 and 1 give chances of 2/3 and 1/3.
				List<MenuButtonGameMode> buttons = new List<MenuButtonGameMode>();
				foreach(MenuButtonGameMode button in menuButtonGameModes)
				{
					bool enable = true;
					if(!button.isEnabled)continue;
					if(button.GetType() == typeof(MenuButtonGameModeFreeCoins))
					{
						enable = false;
					}
					
					if(enable)
					{
						for(int i = 0; i < button.autoPlayWeight; ++i)
						{
							buttons.Add(button);
						}
					}
				}
				
				int randomButtonIndex = UnityEngine.Random.Range(0, buttons.Count);
				buttons[randomButtonIndex].OnClicked();
			}
			else
			{
				OnBackClicked();
			}
		}
	}

	public void OnBackClicked() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
		
		menuManager.ShowMenu(menuMain);
		CustomerService.Instance_.imgHealthyAds.SetActive(true);
	}

	public void OnOptionsClicked() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
	}

	public override void OnMenuOpened() {
		base.OnMenuOpened();
		isOpened = true;
		GameEngineSingleton<NetworkManager>.Instance.AddListener(this);
		
		// Paired with the unsubscribe in RemoveCallbacks.
		GameEnginePlayerAccount<PlayerAccount>.onReLoginRequired += OnReLoginRequired;
		
		// relogin
		if (GameEngineSingleton<PlayerAccount>.Instance.IsReLoginRequired()) {
			GameEngineSingleton<PlayerAccount>.Instance.Relogin(menuManager, menuMain);
		}

		else if (GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn() == true && rewardOpenedRewardsMenu.unlockedOrOfflineCacheUnlocked == true && rewardPlayedTutorial.unlockedOrOfflineCacheUnlocked) {
			notificationsEnabled = true;	
		}
	}

	public void RemoveCallbacks() {
		CancelInvoke();
		GameEngineSingleton<NetworkManager>.Instance.RemoveListener(this);
		GameEnginePlayerAccount<PlayerAccount>.onReLoginRequired -= OnReLoginRequired;
	}

	public void OnStartTutorial(string sceneName) {
		// Listeners are removed before the scene starts, so this menu stops reacting to network
		// and relogin events during the tutorial.
		RemoveCallbacks();
		
		GameEngineSingleton<NetworkManager>.Instance.SetChatOnlineStatus(ChatRoomm.OnlineStatus.Busy, "Playing");
		
		menuManager.StartGame(menuManager.CurrentMenu, sceneName);
	}

	public override void OnMenuClosing() {
		base.OnMenuClosing();
		RemoveCallbacks();
	}

	public override void OnNetworkRoomJoined() {
		Debug.Log("MenuGameMode::OnNetworkRoomJoined");
		
		// only for logged in users
		GameEngineSingleton<NetworkManager>.Instance.LeaveRoom();
	}

	public void OnReLoginRequired() {
		// Relogin runs only when this menu is open, on top, and the user is logged in.
		if(IsOpen == true) {
			if(menuManager.CurrentMenu == this) {
				if(GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn() == true) {
					GameEngineSingleton<PlayerAccount>.Instance.Relogin(menuManager, menuMain);
				}
			}
		}
	}

	public override bool NotificationCanShow(GameEnginePlayerAccountNotification.NotificationType notificationType) {
		if(base.NotificationCanShow(notificationType) == false) {
			return false;
		}
		// Both rewards must be unlocked, online or from the offline cache, before any notification
		// type can show here.
		if(rewardOpenedRewardsMenu.unlockedOrOfflineCacheUnlocked == false || rewardPlayedTutorial.unlockedOrOfflineCacheUnlocked == false) {
			return false;
		}
		return true;
	}
}
