using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The menus as a player goes through them from the main menu: navigation, login problems, quit,
// the mode menu, options, the header, the message centre and its notifications, more games.
public class MenuTests
{
	static GameEngineMenuManager Manager { get { return GameEngineMenuManager.menuManager; } }

	// The main menu of a new device right after the start.
	static MenuMain Open()
	{
		TestGame.NewDataFolder();
		TestGame.Boot(0.1f);
		return (MenuMain)Manager.CurrentMenu;
	}

	// Logged in on the main menu, past what a new account's first start shows over it: the
	// welcome gift is collected, the notifications and the starter offer are closed.
	static MenuMain LoggedIn()
	{
		TestGame.NewDataFolder();
		TestGame.Boot();
		for (int i = 0; i < 5 && !(Manager.CurrentMenu is MenuMain); i++)
		{
			if (Manager.CurrentMenu is MenuRewardPopup) { Manager.menuRewardPopup.OnActionClicked(); }
			else if (Manager.CurrentMenu is MenuOfferPopup) { Manager.menuOfferPopup.OnBackClicked(); }
			else { Manager.menuNotificationPopup.OnBackClicked(); }
			EngineHost.Run(1.2f);
		}
		return (MenuMain)Manager.CurrentMenu;
	}

	// A quit ends the process on a device; the tests start the game again in this one, so the
	// singletons forget that the application quit.
	static void ForgetQuit()
	{
		foreach (Type type in typeof(GameEngine).Assembly.GetTypes())
		{
			for (Type t = type.BaseType; t != null; t = t.BaseType)
			{
				if (t.IsConstructedGenericType && !t.ContainsGenericParameters && t.GetGenericTypeDefinition() == typeof(GameEngineSingleton<>))
				{
					t.GetField("quitting", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
				}
			}
		}
	}

	static Dialog OpenDialog()
	{
		Dialog dialog = Manager.CurrentMenu as Dialog;
		Assert.True(dialog != null && dialog.IsOpen);
		return dialog;
	}

	[Fact]
	public void NewAccountGetsTheWelcomeGiftThenTheNotificationTheNewsAndTheStarterOfferOnce()
	{
		TestGame.NewDataFolder();
		TestGame.Boot();
		MenuHeader header = UnityEngine.Object.FindObjectOfType<MenuHeader>();
		MenuRewardPopup gift = Manager.CurrentMenu as MenuRewardPopup;
		Assert.NotNull(gift);
		Assert.Equal("欢迎!", gift.labelTitle.text);
		Assert.Equal("收集", gift.labelButton.text);
		Assert.Equal("500", header.labelCoins.text);

		gift.OnActionClicked();
		EngineHost.Run(1.2f);
		Assert.Equal("600", header.labelCoins.text);
		MenuNotificationPopup popup = Manager.menuNotificationPopup;
		Assert.Same(popup, Manager.CurrentMenu);
		Assert.Equal("欢迎!", popup.labelHeader.text);

		popup.OnBackClicked();
		EngineHost.Run(1.2f);
		Assert.Same(popup, Manager.CurrentMenu);
		Assert.Equal("新闻", popup.labelHeader.text);

		popup.OnBackClicked();
		EngineHost.Run(1.2f);
		MenuOfferPopup offer = Manager.menuOfferPopup;
		Assert.Same(offer, Manager.CurrentMenu);
		Assert.Equal("StarterOffer", offer.offerItem.itemID);

		offer.OnActionClicked();
		EngineHost.Run(3f);
		Assert.IsType<MenuMain>(Manager.CurrentMenu);
		Assert.Equal("600", header.labelCoins.text);
	}

	// Opened at once, before the main menu has logged in, the message centre has no news; opened
	// again once the account is in, it lists the welcome notification and the title news.
	[Fact]
	public void MessageCentreListsTheNewsAndOpensAnEntry()
	{
		TestGame.NewDataFolder();
		EngineHost.Reset();
		Scenes.Register();
		SceneManager.LoadScene("Menu");
		EngineHost.Frame();
		MenuHeader header = UnityEngine.Object.FindObjectOfType<MenuHeader>();
		MenuMessageCenter messages = Manager.menuMessageCenter;
		header.OnMessageClicked();
		EngineHost.Run(0.1f);
		Assert.True(messages.labelNoNews.gameObject.activeSelf);
		Assert.Equal(0, messages.scrollRect.content.childCount);

		messages.OnBackClicked();
		EngineHost.Run(0.5f);
		header.OnMessageClicked();
		EngineHost.Run(0.1f);
		Assert.Same(messages, Manager.CurrentMenu);
		Assert.False(messages.labelNoNews.gameObject.activeSelf);
		NewsEntry news = messages.scrollRect.content.GetChild(1).GetComponent<NewsEntry>();
		Assert.Equal("新闻", news.labelTitle.text);
		Assert.True(news.panelUnread.gameObject.activeSelf);

		news.OnClicked();
		EngineHost.Run(0.1f);
		Assert.Same(Manager.menuNotificationPopup, Manager.CurrentMenu);
		Assert.Equal("新赛季开始了!", Manager.menuNotificationPopup.labelDescription.text);
		Manager.menuNotificationPopup.OnActionClicked();
		EngineHost.Run(0.1f);
		Assert.Same(messages, Manager.CurrentMenu);
		Assert.False(news.panelUnread.gameObject.activeSelf);
	}

	// A notification the title gives with 1,500 coins shows them on its button and pays them when
	// collected (here it is put into the backend's state, then the game starts again).
	[Fact]
	public void CollectingANotificationsCoinsAddsThemToTheBalance()
	{
		LoggedIn();
		string path = Path.Combine(Application.persistentDataPath, "playfab.json");
		JObject state = JObject.Parse(File.ReadAllText(path));
		foreach (JProperty player in state["Players"])
		{
			player.Value["ReadOnlyData"]["Notifications"]["Value"] = "[{\"Id\":\"Gift\",\"Title\":\"礼物\",\"Message\":\"送给你的硬币\",\"ActionLabel\":\"收集\",\"RewardCurrency\":\"CN\",\"RewardCurrencyValue\":1500}]";
		}
		File.WriteAllText(path, state.ToString());
		TestGame.Boot();
		MenuNotificationPopup popup = (MenuNotificationPopup)Manager.CurrentMenu;
		Assert.Equal("收集 1,500", popup.labelAction.text);

		popup.OnActionClicked();
		EngineHost.Run(1f);
		Assert.Equal("2,100", UnityEngine.Object.FindObjectOfType<MenuHeader>().labelCoins.text);
	}

	[Fact]
	public void ShowBackPushAndPopLeaveNoMenuStuckUnderADialog()
	{
		MenuMain main = LoggedIn();
		MenuGameMode gameMode = main.menuGameMode;
		main.OnPlayClicked();
		EngineHost.Run(0.1f);
		Assert.Same(gameMode, Manager.CurrentMenu);
		Assert.Same(main, gameMode.previousMenu);
		Assert.False(main.gameObject.activeSelf);
		gameMode.OnBackClicked();
		EngineHost.Run(0.1f);
		Assert.Same(main, Manager.CurrentMenu);

		main.OnAskQuit();
		Dialog dialog = OpenDialog();
		Assert.False(main.IsInteractable());
		dialog.OnRightButtonClicked();
		EngineHost.Run(0.1f);
		Assert.Same(main, Manager.CurrentMenu);
		Assert.True(main.IsInteractable());

		// Offline and short of coins, free ride's dialog sends the player to the main menu.
		MenuGameModeFreeRide freeRide = (MenuGameModeFreeRide)gameMode.menuButtonGameModes[1].menu;
		main.OnPlayClicked();
		EngineHost.Run(0.1f);
		gameMode.menuButtonGameModes[1].OnClicked();
		EngineHost.Run(0.1f);
		GameEngineSingleton<PlayerAccount>.Instance.InvalidateSession();
		freeRide.OnInsufficientCoins();
		OpenDialog().OnLeftButtonClicked();
		EngineHost.Run(0.1f);
		Assert.Same(main, Manager.CurrentMenu);
		Assert.Null(Manager.GetMenuOwner());
		Assert.True(freeRide.IsInteractable());
	}

	[Fact]
	public void WithoutNetworkTheMainMenuOffersRetryAndOfflinePlay()
	{
		Environment.SetEnvironmentVariable("PHOTON_RELAY_PORT", "0");
		try
		{
			TestGame.NewDataFolder();
			TestGame.Boot();
			MenuMain main = Manager.menuMain as MenuMain;
			Dialog dialog = OpenDialog();
			Assert.Equal("没网", dialog.labelHeader.text);
			Assert.False(main.IsSpinnerActive());

			dialog.OnRightButtonClicked();
			Assert.True(main.IsSpinnerActive());
			EngineHost.Run(3f);
			dialog = OpenDialog();
			Assert.Equal("重试", dialog.labelButtonRight.text);

			dialog.OnLeftButtonClicked();
			EngineHost.Run(1f);
			Assert.Same(main, Manager.CurrentMenu);
			Assert.True(main.IsInteractable());
			Assert.False(GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn());
		}
		finally
		{
			Environment.SetEnvironmentVariable("PHOTON_RELAY_PORT", null);
		}
	}

	[Fact]
	public void QuitAsksFirstAndQuitsOnExit()
	{
		MenuMain main = Open();
		main.OnAskQuit();
		Dialog dialog = OpenDialog();
		Assert.Equal("你想退出小兵滑轮酷跑?", dialog.labelTitle.text);
		dialog.OnRightButtonClicked();
		EngineHost.Run(0.1f);
		Assert.Same(main, Manager.CurrentMenu);
		Assert.False(main.quitDialogOpen || EngineHost.QuitRequested);

		main.OnAskQuit();
		OpenDialog().OnLeftButtonClicked();
		Assert.True(EngineHost.QuitRequested);
		ForgetQuit();
	}

	// The cards open their menus; the online events' card needs an account.
	[Fact]
	public void PlayOpensTheModeMenuWhoseCardsOpenTheirMenus()
	{
		MenuMain main = Open();
		MenuGameMode gameMode = main.menuGameMode;
		main.OnPlayClicked();
		EngineHost.Run(1f);
		Assert.Same(gameMode, Manager.CurrentMenu);
		MenuButtonGameMode freeRideCard = gameMode.menuButtonGameModes[1];
		MenuButtonGameMode onlineCard = gameMode.menuButtonGameModes[2];
		foreach (bool loggedIn in new[] { true, false })
		{
			if (!loggedIn) { GameEngineSingleton<PlayerAccount>.Instance.InvalidateSession(); }
			freeRideCard.OnClicked();
			EngineHost.Run(0.2f);
			Assert.Same(freeRideCard.menu, Manager.CurrentMenu);
			((MenuGameModeFreeRide)freeRideCard.menu).OnBackClicked();
			EngineHost.Run(0.2f);
			Assert.Same(gameMode, Manager.CurrentMenu);
			Assert.Equal(loggedIn, onlineCard.isEnabled);
		}
		gameMode.OnBackClicked();
		EngineHost.Run(0.2f);
		Assert.Same(main, Manager.CurrentMenu);
	}

	[Fact]
	public void OptionsKeepQualityAndSoundAcrossARestart()
	{
		MenuMain main = Open();
		main.OnSettingsClicked();
		EngineHost.Run(0.1f);
		MenuOptions options = (MenuOptions)Manager.menuOptions;
		Assert.Same(options, Manager.CurrentMenu);
		options.OnQualityChanged((int)GameEngineQuality.QualityLevel.Low);
		options.OnAudioChanged(false);
		Assert.Equal(0f, AudioListener.volume);
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		options.OnBackClicked();
		EngineHost.Run(0.1f);
		Assert.Same(options.menuGameMode, Manager.CurrentMenu);
		Application.Quit();
		ForgetQuit();

		TestGame.Boot(0.1f);
		Assert.True(GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio);
		Assert.Equal(GameEngineQuality.QualityLevel.Low, GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevelEnum());
		options = (MenuOptions)Manager.menuOptions;
		options.OnAudioChanged(true);
		options.OnQualityChanged((int)GameEngineQuality.QualityLevel.High);
		Assert.Equal(1f, AudioListener.volume);
		Assert.Equal(2, QualitySettings.GetQualityLevel());
	}

	[Fact]
	public void TheHeadersOptionsButtonOpensTheOptions()
	{
		LoggedIn();
		UnityEngine.Object.FindObjectOfType<MenuHeader>().OnMenuOptions();
		EngineHost.Run(0.1f);
		Assert.Same(Manager.menuOptions, Manager.CurrentMenu);
		Assert.True(Manager.menuOptions.IsOpen);
	}

	[Fact]
	public void MoreGamesIsPushedOverTheMainMenuAndCloses()
	{
		MenuMain main = Open();
		Assert.True(main.buttonMoreGames.gameObject.activeSelf);
		main.OnMoreGamesClicked();
		EngineHost.Run(0.2f);
		GameEngineMoreGamesMenu moreGames = main.menuMoreGames;
		Assert.Same(moreGames, Manager.CurrentMenu);
		Assert.Equal("EXAMPLE GAME", moreGames.entriesList.GetChild(0).GetComponent<GameEngineMoreGamesEntry>().labelDescription.text);
		Assert.False(main.IsInteractable());

		moreGames.OnCloseClicked();
		EngineHost.Run(0.1f);
		Assert.Same(main, Manager.CurrentMenu);
		Assert.True(main.IsInteractable());
	}

	// With the web servers' folder the app config arrives: the install is marked free and the
	// newsfeed opens over the main menu; its image opens the feed's link, its close button comes
	// after the configured delay and closes it until the next show date.
	[Fact]
	public void WithTheWebServersTheAppConfigOpensTheNewsfeed()
	{
		Environment.SetEnvironmentVariable("WEB_SERVERS_DIR", System.IO.Path.Combine(AppContext.BaseDirectory, "WebServers"));
		Open();
		Assert.Equal("FREE", GameEngineSingleton<GameEngineStorage>.Instance.plist.getString("InstallType"));
		GameEngineNewsfeedMenu newsfeed = UnityEngine.Object.FindObjectOfType<GameEngineNewsfeedMenu>();
		Assert.Contains("OpenURL market://details?id=com.example.game", TestGame.Log(newsfeed.OnImageClicked));
		EngineHost.Run(1.5f);
		Assert.False(newsfeed.buttonCloseButton.interactable);
		EngineHost.Run(1.6f);
		Assert.True(newsfeed.buttonCloseButton.interactable && newsfeed.canvasGroupCloseButton.alpha == 1f);

		newsfeed.OnCloseClicked();
		EngineHost.Run(0.6f);
		Assert.Null(UnityEngine.Object.FindObjectOfType<GameEngineNewsfeedMenu>());
		Assert.True(GameEngineSingleton<GameEngineStorage>.Instance.plist.getDate("NewsfeedNextShownDate", DateTime.MinValue) > DateTime.Now.AddMinutes(59));
		Environment.SetEnvironmentVariable("WEB_SERVERS_DIR", null);
	}

	// From the start: back asks to quit and closes the question; a joypad's down and submit open
	// the menu of the focused button, back returns; tap picks the second of the messages.
	[Fact]
	public void BackKeyJoypadAndTapGoThroughTheMenus()
	{
		MenuMain main = LoggedIn();
		Commands commands = new Commands(TextWriter.Null);
		commands.Run("back");
		Assert.Equal("你想退出小兵滑轮酷跑?", OpenDialog().labelTitle.text);
		commands.Run("back");
		Assert.Same(main, Manager.CurrentMenu);
		commands.Run("move down");
		Assert.Contains("focus: MenuMain/buttonMoreGames", Commands.Show());
		commands.Run("submit");
		Assert.Same(main.menuMoreGames, Manager.CurrentMenu);
		commands.Run("back");
		Assert.Same(main, Manager.CurrentMenu);

		commands.Run("tap MenuHeader.OnMessageClicked");
		commands.Run("tap NewsEntry(Clone)#2/NewsEntry.OnClicked");
		Assert.Equal("新赛季开始了!", Manager.menuNotificationPopup.labelDescription.text);
	}
}
