using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The scenes' setups: the objects each scene holds and that the code looks up, built from the
// game's own classes. What the inspector would set to engine content is left to the placeholders.
public static class Scenes
{
	public static void Register()
	{
		EngineHost.RegisterScene("Menu", Menu);
		foreach (LevelDefinition level in Resources.Load<GameProfile>("GameProfile").levelDefinitions)
		{
			EngineHost.RegisterScene(level.sceneName, Level);
		}
	}

	static T Add<T>(string name, Transform parent, bool active = true) where T : Component
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.SetActive(active);
		go.transform.SetParent(parent, false);
		return go.AddComponent<T>();
	}

	// A menu starts closed; the manager opens it.
	static T Menu<T>(Transform parent, MenuHeader header = null) where T : Menu
	{
		T menu = Add<T>(typeof(T).Name, parent, false);
		menu.gameObject.AddComponent<CanvasGroup>();
		menu.menuHeader = header;
		menu.panelSpinner = Add<PanelSpinner>("PanelSpinner", menu.transform, false);
		return menu;
	}

	// What a menu instantiates: an inactive template that is never awake itself.
	static T Template<T>(Transform templates) where T : Component
	{
		return Add<T>(typeof(T).Name, templates);
	}

	static Transform Canvas(string name)
	{
		Transform canvas = Add<Canvas>(name, null).transform;
		new GameObject("EventSystem").AddComponent<EventSystem>();
		return canvas;
	}

	static Transform Templates(Transform canvas)
	{
		return Add<RectTransform>("Templates", canvas, false);
	}

	// A paged scroll view over its content panel.
	static GameEngineSnapScrollView SnapScroll(Transform parent)
	{
		ScrollRect scroll = Add<ScrollRect>("ScrollView", parent);
		scroll.content = Add<RectTransform>("Content", scroll.transform);
		scroll.vertical = false;
		return scroll.gameObject.AddComponent<GameEngineSnapScrollView>();
	}

	// A mode card of the mode menu, opening its menu or starting its mode.
	static T Card<T>(string name, MenuGameMode gameMode, Menu menu) where T : MenuButtonGameMode
	{
		T card = Add<T>(name, gameMode.transform);
		card.gameObject.AddComponent<Button>();
		card.menuGameMode = gameMode;
		card.menu = menu;
		return card;
	}

	// An image with an animator, as the header's animated badges are.
	static Image Animated(string name, Transform parent)
	{
		Image image = Add<Image>(name, parent);
		image.gameObject.AddComponent<Animator>();
		return image;
	}

	// An item the scene names, the same object as the one the Items prefab lists.
	static GameEngineItemDefinition Item(string name)
	{
		return Resources.Load<GameEngineItemDefinition>(name);
	}

	static void Menu()
	{
		Transform canvas = Canvas("Canvas");
		Transform templates = Templates(canvas);
		Dialog dialog = Template<Dialog>(templates);

		MenuManager manager = Add<MenuManager>("MenuManager", canvas);
		manager.isMainMenu = true;

		MenuHeader header = Add<MenuHeader>("MenuHeader", canvas, false);
		header.gameObject.tag = "MenuHeader";
		header.prefabDialog = dialog;
		header.rankStatus = Add<RankStatus>("RankStatus", header.transform);
		header.flareImage = Animated("Flare", header.transform);
		header.spinImage = Animated("Spin", header.transform);
		header.imageMessages = Animated("Messages", header.transform);
		header.rewardPlayedTutorial = Item("RewardPlayedTutorial");
		header.itemFreeCoinsVideo = Item("FreeCoinsVideo");
		header.itemsCoinOffers = new List<GameEngineItemDefinition>();
		header.itemsSpins = new List<GameEngineItemDefinition>();

		CustomerService service = Add<CustomerService>("CustomerService", canvas, false);
		foreach (string child in new[] { "btnCustomerService", "btnHide" })
		{
			Add<UnityEngine.UI.Button>(child, service.transform);
		}
		Add<RectTransform>("Tips", service.transform);
		Add<RectTransform>("imgHealthyAds", service.transform);
		service.gameObject.SetActive(true);

		MenuMain main = Menu<MenuMain>(canvas, header);
		MenuGameMode gameMode = Menu<MenuGameMode>(canvas, header);
		MenuGameModeFreeRide freeRide = Menu<MenuGameModeFreeRide>(canvas, header);
		MenuOnlineChallenges online = Menu<MenuOnlineChallenges>(canvas, header);
		MenuMatch match = Menu<MenuMatch>(canvas);
		MenuMatchResult matchResult = Menu<MenuMatchResult>(canvas, header);
		MenuShop shop = Menu<MenuShop>(canvas, header);
		MenuOptions options = Menu<MenuOptions>(canvas, header);
		MenuPlayerProfile profile = Menu<MenuPlayerProfile>(canvas, header);
		MenuPlayerProfilePopup profilePopup = Menu<MenuPlayerProfilePopup>(canvas);
		MenuLeaderboard leaderboard = Menu<MenuLeaderboard>(canvas, header);
		MenuFriends friends = Menu<MenuFriends>(canvas, header);
		MenuWheelFortune wheel = Menu<MenuWheelFortune>(canvas, header);
		MenuMessageCenter messages = Menu<MenuMessageCenter>(canvas, header);
		MenuNotificationPopup notification = Menu<MenuNotificationPopup>(canvas);
		MenuOfferPopup offer = Menu<MenuOfferPopup>(canvas);
		MenuRewardPopup reward = Menu<MenuRewardPopup>(canvas);
		MenuChallengeRequest challenge = Menu<MenuChallengeRequest>(canvas);
		MenuLoginZendator login = Menu<MenuLoginZendator>(canvas);
		GameEngineMoreGamesMenu moreGames = Menu<GameEngineMoreGamesMenu>(canvas);

		manager.intialMenu = main;
		manager.menuMain = main;
		manager.menuNotificationPopup = notification;
		manager.menuOfferPopup = offer;
		manager.menuRewardPopup = reward;
		manager.menuOptions = options;
		manager.menuPlayerProfile = profile;
		manager.menuLeaderboard = leaderboard;
		manager.menuFriends = friends;
		manager.menuWheel = wheel;
		manager.menuItems = shop;
		manager.menuMessageCenter = messages;
		manager.menuChallengeRequest = challenge;
		manager.menuLoginZendator = login;

		main.prefabDialog = dialog;
		main.menuMoreGames = moreGames;
		main.menuGameMode = gameMode;
		main.background = Add<Background>("Background", canvas);
		main.backToMenus = new Menu[] { gameMode, freeRide, online, matchResult };

		gameMode.menuMain = main;
		MenuButtonGameModeTutorial tutorial = Card<MenuButtonGameModeTutorial>("Tutorial", gameMode, null);
		tutorial.levelDefinitionTutorial = Resources.Load<GameProfile>("GameProfile").levelDefinitions.Find(l => l.sceneName.StartsWith("Level_Tutorial"));
		MenuButtonGameMode freeRideCard = Card<MenuButtonGameMode>("FreeRide", gameMode, freeRide);
		MenuButtonGameMode onlineCard = Card<MenuButtonGameMode>("OnlineChallenges", gameMode, online);
		onlineCard.requiresLogin = true;
		gameMode.menuButtonGameModes = new MenuButtonGameMode[] { tutorial, freeRideCard, onlineCard, Card<MenuButtonGameModeFreeCoins>("FreeCoins", gameMode, null) };
		gameMode.rewardPlayedTutorial = header.rewardPlayedTutorial;
		gameMode.rewardOpenedRewardsMenu = Item("RewardOpenedRewardsMenu");
		gameMode.labelFreeCoins = Add<GameEnginePlayerAccountCurrencyLabelRepresentation>("LabelFreeCoins", gameMode.transform);
		freeRide.menuGameModeSelect = gameMode;
		freeRide.scrollViewLevels = SnapScroll(freeRide.transform);
		freeRide.panelLevelNodes = freeRide.scrollViewLevels.GetComponent<ScrollRect>().content;
		freeRide.prefabPanelLevelNode = Template<PanelLevelNode>(templates);
		freeRide.menuMain = main;
		freeRide.menuItems = shop;
		freeRide.prefabDialog = dialog;
		online.menuGameModeSelect = gameMode;
		online.menuMain = main;
		online.menuItems = shop;
		online.menuMatch = match;
		online.menuFriends = friends;
		online.prefabDialog = dialog;
		online.menuProfilePopup = profilePopup;
		match.menuOnlineChallenges = online;
		match.menuGameModeSelect = gameMode;
		match.menuMatchResult = matchResult;
		match.menuMain = main;
		matchResult.menuOnlineChallenges = online;
		matchResult.menuGameModeSelect = gameMode;
		matchResult.menuMatch = match;
		matchResult.menuMain = main;
		matchResult.itemCoinDoubler = Item("CoinDoubler");
		shop.menuGameModeSelect = gameMode;
		shop.menuMain = main;
		options.prefabDialog = dialog;
		options.menuGameMode = gameMode;
		profile.menuLoginZendator = login;
		leaderboard.menuProfilePopup = profilePopup;
		friends.menuLogin = login;
		friends.menuProfilePopup = profilePopup;
		wheel.prefabDialog = dialog;
		wheel.itemPurchasePremiumSpin = Item("PremiumSpin");
		challenge.menuOnlineChallenges = online;
		challenge.menuProfilePopup = profilePopup;
		challenge.rankStatus = Add<RankStatus>("RankStatus", challenge.transform);
		header.gameObject.SetActive(true);
	}

	static void Level()
	{
		Transform canvas = Canvas("HUD");
		Transform templates = Templates(canvas);

		Global global = new GameObject("Global").AddComponent<Global>();
		GameEngineMenuManager manager = Add<GameEngineMenuManager>("MenuManager", canvas);
		HUD hud = canvas.gameObject.AddComponent<HUD>();
		hud.prefabDialog = Template<DialogTutor>(templates);
		hud.rewardBubblePrefab = Template<RewardBubble>(templates);
		hud.prefabChatMessage = Template<ChatMessage>(templates);
		hud.prefabChatMessageHeader = Template<ChatMessageHeader>(templates);
		hud.menuPrepare = Menu<MenuPrepare>(canvas);
		hud.menuPause = Menu<MenuPause>(canvas);
		hud.menuSummary = Menu<MenuSummary>(canvas);
		hud.menuSummaryMultiplayer = Menu<MenuSummaryMultiplayer>(canvas);
		hud.menuRecord = Menu<MenuRecord>(canvas);
		hud.menuPlayerProfilePopup = Menu<MenuPlayerProfilePopup>(canvas);

		Game game = global.gameObject.AddComponent<Game>();
		GameSynchronizer synchronizer = global.gameObject.AddComponent<GameSynchronizer>();
		global.hud = hud;
		global.game = game;
		global.gameSynchronizer = synchronizer;
		global.menuManager = manager;
		game.hud = hud;
		game.gameSynchronizer = synchronizer;
		game.joypad = Add<Joypad>("Joypad", canvas);
		game.messages = Add<Messages>("Messages", canvas);
		game.itemExtraTime = Item("ItemExtraTime");

		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<CameraMove>();
		new GameObject("Recorder").AddComponent<Recorder>().game = game;

		Transform level = new GameObject("Level").transform;
		GameObject ground = new GameObject("Ground");
		ground.transform.SetParent(level, false);
		ground.transform.localScale = new Vector3(400f, 1f, 400f);
		ground.transform.position = new Vector3(0f, -0.5f, 0f);
		ground.AddComponent<BoxCollider>().sharedMaterial = new PhysicMaterial("Ground");
		Add<SpawnPointController>("SpawnPoints", level);
		List<StartPosition> starts = new List<StartPosition>();
		for (int i = 0; i < 2; i++)
		{
			StartPosition start = new GameObject("StartPosition" + i).AddComponent<StartPosition>();
			start.transform.SetParent(level, false);
			start.transform.position = new Vector3(i * 4f, 0.1f, 0f);
			start.secondPlayer = i == 1;
			starts.Add(start);
		}
		game.startPositionPlayer1 = starts[0];
		game.startPositionPlayer2 = starts[1];

		PlayerSkater skater = new GameObject("PlayerSkater").AddComponent<PlayerSkater>();
		skater.gameObject.SetActive(false);
		skater.transform.SetParent(templates, false);
		skater.skater = skater.gameObject.AddComponent<Stick>();
		skater.skateboard = skater.gameObject.AddComponent<Skateboard>();
		game.prefabPlayer = skater;
	}
}
