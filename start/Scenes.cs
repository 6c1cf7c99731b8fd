/*
 * Builds in code the objects each scene must hold, wiring the game's own components to one another
 * as an inspector would. Register ties the "Menu" scene and every level's scene name to a builder,
 * Menu or Level, and tells the input layer the cancel action's name. Both builders lean on small
 * helpers: Add makes a UI object, Menu<T> and Template make menus and clonable templates,
 * Focusable, Navigable and Back give buttons, joypad order and the back key. Objects that must be
 * fully wired before they wake are created inactive and switched on only once their fields are
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The scenes' setups: the objects each scene holds and that the code looks up, built from the
// game's own classes. What the inspector would set to engine content is left to the placeholders.
public static class Scenes
{
	/// <summary>
	/// Builders are registered by scene name; every level shares the one Level builder, so levels
	/// differ only in what Level itself picks by the scene's name.
	/// </summary>
	public static void Register()
	{
		// Naming the action in Rewired's name table lets the typed "back" command press it by the
		// name "UICancel".
		Rewired.ReInput.actionNames[(int)Defs.GameEngineInputActionID.UICancel] = "UICancel";
		EngineHost.RegisterScene("Menu", Menu);
		// The level list comes from the GameProfile resource, the same asset the menus use, so
		// every level it lists can be loaded.
		foreach (LevelDefinition level in Resources.Load<GameProfile>("GameProfile").levelDefinitions)
		{
			EngineHost.RegisterScene(level.sceneName, Level);
		}
	}

	/// <summary>
	/// Every object gets a RectTransform so it can sit in a UI layout. The active flag is set
	/// before the component is added: on an inactive object Unity holds back Awake until the object
	/// is switched on. SetParent with false keeps the local values, and a null parent leaves the
	/// object at the scene root.
	/// </summary>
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
		// Menus are made inactive so their Awake waits until the manager opens them, by which time
		// every field set below is in place.
		T menu = Add<T>(typeof(T).Name, parent, false);
		// The menu code expects a CanvasGroup on the menu's own object.
		menu.gameObject.AddComponent<CanvasGroup>();
		menu.menuHeader = header;
		// The spinner starts hidden; the menu turns it on while it waits.
		menu.panelSpinner = Add<PanelSpinner>("PanelSpinner", menu.transform, false);
		return menu;
	}

	// What a menu instantiates: an inactive template that is never awake itself.
	static T Template<T>(Transform templates) where T : Component
	{
		// The template itself is active, but its Templates parent is not, so it never wakes;
		// clones made from it start active and wake at once.
		return Add<T>(typeof(T).Name, templates);
	}

	static Transform Canvas(string name)
	{
		// Each builder calls this once, so each scene gets one canvas and one EventSystem to route
		// UI input.
		Transform canvas = Add<Canvas>(name, null).transform;
		new GameObject("EventSystem").AddComponent<EventSystem>();
		return canvas;
	}

	static Transform Templates(Transform canvas)
	{
		// Inactive, so everything under it stays asleep.
		return Add<RectTransform>("Templates", canvas, false);
	}

	// A paged scroll view over its content panel.
	static GameEngineSnapScrollView SnapScroll(Transform parent)
	{
		// A snap view has no viewport: its content is the scroll rect's direct child, unlike List
		// below.
		ScrollRect scroll = Add<ScrollRect>("ScrollView", parent);
		scroll.content = Add<RectTransform>("Content", scroll.transform);
		// Horizontal paging only.
		scroll.vertical = false;
		return scroll.gameObject.AddComponent<GameEngineSnapScrollView>();
	}

	// A mode card of the mode menu, opening its menu or starting its mode.
	static T Card<T>(string name, MenuGameMode gameMode, Menu menu) where T : MenuButtonGameMode
	{
		// The card component is added after Focusable, so its own OnClicked can be bound to the
		// button only here.
		T card = Focusable(name, gameMode.transform).gameObject.AddComponent<T>();
		card.GetComponent<Button>().onClick.AddListener(card.OnClicked);
		card.menuGameMode = gameMode;
		// A null menu means the card starts its mode itself rather than opening a menu.
		card.menu = menu;
		return card;
	}

	// A player's panel on the HUD: name, time, score, rank and speech bubble.
	static PlayerInfo Info(string name, Transform parent)
	{
		// The panel's children are made here so the HUD can reach the rank and speech bubble
		// through it.
		PlayerInfo info = Add<PlayerInfo>(name, parent);
		info.rankStatus = Add<RankStatus>("RankStatus", info.transform);
		info.speechBubble = Add<SpeechBubble>("SpeechBubble", info.transform);
		return info;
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
		// Resources.Load returns the loaded asset itself, so references set here compare equal to
		// those in the Items prefab; a missing name gives null.
		return Resources.Load<GameEngineItemDefinition>(name);
	}

	// A panel of the shop: its items are made in the content of its scroll view.
	static GameEngineShopPanel ShopPanel(string name, Transform shop)
	{
		// Panels start hidden; a shop tile opens the one it names.
		GameEngineShopPanel panel = Add<GameEngineShopPanel>(name, shop, false);
		panel.scrollView = List("ScrollView", panel.transform);
		// The scroll rect is the component on the view's own object.
		panel.scrollRect = panel.scrollView.GetComponent<ScrollRect>();
		return panel;
	}

	// A tile of the shop's overview: it opens the items of these categories of a store on a panel.
	static void ShopNode(MenuShop shop, GameEngineShopPanel panel, string storeID, string categories, string header, string headerSmall)
	{
		// The tile goes under the overview, whose shopCategoryNodes lists every ShopCategoryNode
		// child, inactive ones too; its object is named by the categories string.
		ShopCategoryNode node = Add<ShopCategoryNode>(categories, shop.shopCategoryOverview.transform);
		node.gameObject.AddComponent<Button>();
		node.gameObject.AddComponent<CanvasGroup>();
		node.shopPanel = panel;
		node.storeID = storeID;
		node.categories = categories;
		node.headerText = header;
		node.headerTextSmall = headerSmall;
	}

	// A node of the reward popup's list, animated as it is revealed.
	static T RewardNode<T>(Transform templates) where T : GameEngineRewardPopupNode
	{
		T node = Template<T>(templates);
		node.gameObject.AddComponent<Animator>();
		return node;
	}

	/// <summary>
	/// Builds the main menu scene. The dialog template comes first, as the header and several menus
	/// take it as their prefabDialog.
	/// </summary>
	static void Menu()
	{
		Transform canvas = Canvas("Canvas");
		Transform templates = Templates(canvas);
		Dialog dialog = DialogTemplate<Dialog>(templates);

		MenuManager manager = Add<MenuManager>("MenuManager", canvas);
		// Marks this manager as the one of the main menu scene.
		manager.isMainMenu = true;

		// Made inactive and switched on only at the end of this method, so its Awake sees every
		// field set here. The tag lets other code find it by tag.
		MenuHeader header = Add<MenuHeader>("MenuHeader", canvas, false);
		header.gameObject.tag = "MenuHeader";
		header.prefabDialog = dialog;
		header.rankStatus = Add<RankStatus>("RankStatus", header.transform);
		header.flareImage = Animated("Flare", header.transform);
		header.spinImage = Animated("Spin", header.transform);
		header.imageMessages = Animated("Messages", header.transform);
		header.rewardPlayedTutorial = Item("RewardPlayedTutorial");
		header.itemFreeCoinsVideo = Item("FreeCoinsVideo");
		// Empty lists rather than null, so code walking them finds nothing to do.
		header.itemsCoinOffers = new List<GameEngineItemDefinition>();
		header.itemsSpins = new List<GameEngineItemDefinition>();
		header.buttonOffer = Add<Image>("ButtonOffer", header.transform).gameObject.AddComponent<Button>();
		header.labelOfferTimeLeft = Add<Text>("labelOfferTimeLeft", header.buttonOffer.transform);
		header.panelSpinAvailable = Add<RectTransform>("PanelSpinAvailable", header.transform);
		header.labelSpinAvailable = Add<Text>("labelSpinAvailable", header.panelSpinAvailable);

		// Inactive until its named children exist, then switched on below so it wakes with them in
		// place.
		CustomerService service = Add<CustomerService>("CustomerService", canvas, false);
		foreach (string child in new[] { "btnCustomerService", "btnHide" })
		{
			Add<UnityEngine.UI.Button>(child, service.transform);
		}
		Add<RectTransform>("Tips", service.transform);
		Add<RectTransform>("imgHealthyAds", service.transform);
		service.gameObject.SetActive(true);

		// The menus with a header show the shared top bar; the match, popups and login open
		// without it.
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

		// The main menu is the one the manager opens first.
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
		// Menus that lead back to the main menu.
		main.backToMenus = new Menu[] { gameMode, freeRide, online, matchResult };
		main.buttonPlay = Focusable("buttonPlay", main.transform, main.OnPlayClicked);
		main.buttonAutoPlay = Focusable("buttonAutoPlay", main.transform, main.OnAutoPlayClicked);
		main.buttonMoreGames = Focusable("buttonMoreGames", main.transform, main.OnMoreGamesClicked);
		main.buttonSettings = Focusable("buttonSettings", main.transform, main.OnSettingsClicked);
		// Joypad order Play, AutoPlay, MoreGames, Settings; Play has the focus when the menu
		// opens.
		Navigable(main, main.buttonPlay, main.buttonAutoPlay, main.buttonMoreGames, main.buttonSettings);

		gameMode.menuMain = main;
		MenuButtonGameModeTutorial tutorial = Card<MenuButtonGameModeTutorial>("Tutorial", gameMode, null);
		// List.Find returns null when no level's scene name starts with the prefix, leaving the
		// tutorial card without a level.
		tutorial.levelDefinitionTutorial = Resources.Load<GameProfile>("GameProfile").levelDefinitions.Find(l => l.sceneName.StartsWith("Level_Tutorial"));
		MenuButtonGameMode freeRideCard = Card<MenuButtonGameMode>("FreeRide", gameMode, freeRide);
		MenuButtonGameMode onlineCard = Card<MenuButtonGameMode>("OnlineChallenges", gameMode, online);
		// This card needs a logged-in player before it opens the online menu.
		onlineCard.requiresLogin = true;
		// Four cards; tutorial and free coins act on their own, as their menu is null.
		gameMode.menuButtonGameModes = new MenuButtonGameMode[] { tutorial, freeRideCard, onlineCard, Card<MenuButtonGameModeFreeCoins>("FreeCoins", gameMode, null) };
		// Each card was built by Focusable, so each has the Button and GameEngineFocusable that
		// Navigable needs.
		Navigable(gameMode, gameMode.menuButtonGameModes.Select(card => card.GetComponent<Selectable>()).ToArray());
		gameMode.rewardPlayedTutorial = header.rewardPlayedTutorial;
		gameMode.rewardOpenedRewardsMenu = Item("RewardOpenedRewardsMenu");
		gameMode.labelFreeCoins = Add<GameEnginePlayerAccountCurrencyLabelRepresentation>("LabelFreeCoins", gameMode.transform);
		freeRide.menuGameModeSelect = gameMode;
		freeRide.scrollViewLevels = SnapScroll(freeRide.transform);
		// The levels are laid out in the snap view's content.
		freeRide.panelLevelNodes = freeRide.scrollViewLevels.GetComponent<ScrollRect>().content;
		freeRide.prefabPanelLevelNode = Template<PanelLevelNode>(templates);
		freeRide.menuMain = main;
		freeRide.menuItems = shop;
		freeRide.prefabDialog = dialog;
		freeRide.buttonNext = Focusable("buttonNext", freeRide.transform, freeRide.OnNextClicked);
		Navigable(freeRide, freeRide.buttonNext);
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
		shop.shopCategoryOverview = Add<ShopCategoryOverview>("ShopCategoryOverview", shop.transform);
		// Boards, items and rewards share one items panel; the currency store has its own.
		shop.showPanelItems = ShopPanel("ShopPanelItems", shop.transform);
		shop.shopPanelCurrency = ShopPanel("ShopPanelCurrency", shop.transform);
		// Arguments: panel, store ID, comma-separated categories, then the tile's header and small
		// header text.
		ShopNode(shop, shop.showPanelItems, "Items", "Boards", "滑板", "选择你的滑板");
		ShopNode(shop, shop.showPanelItems, "Items", "Items", "物品", "为比赛做好准备");
		// One tile may show two categories, listed with a comma.
		ShopNode(shop, shop.shopPanelCurrency, "Currency", "Coins,Cash", "硬币", "获取更多硬币");
		ShopNode(shop, shop.showPanelItems, "Rewards", "Rewards", "免费奖励", "免费赚取硬币");
		options.prefabDialog = dialog;
		options.menuGameMode = gameMode;
		profile.menuLoginZendator = login;
		profile.panelProfile = Profile(profile.transform);
		leaderboard.menuProfilePopup = profilePopup;
		friends.menuLogin = login;
		friends.menuProfilePopup = profilePopup;
		wheel.prefabDialog = dialog;
		wheel.itemPurchasePremiumSpin = Item("PremiumSpin");
		wheel.wheelOfFurtune = Add<WheelOfFortune>("WheelOfFortune", wheel.transform);
		wheel.wheelOfFurtune.menuHeader = header;
		wheel.wheelOfFurtune.menuWheel = wheel;
		// Twelve pies, all made in the loop below.
		wheel.wheelOfFurtune.wheelPies = new WheelPie[12];
		for (int i = 0; i < 12; i++)
		{
			wheel.wheelOfFurtune.wheelPies[i] = Add<WheelPie>("Pie" + i, wheel.wheelOfFurtune.transform);
		}
		// Login, register and forgotten password each have a panel with its own status label.
		login.panelLogin = Add<RectTransform>("PanelLogin", login.transform);
		login.labelStatusLogin = Add<Text>("labelStatusLogin", login.panelLogin);
		login.panelRegister = Add<RectTransform>("PanelRegister", login.transform);
		login.labelStatusRegister = Add<Text>("labelStatusRegister", login.panelRegister);
		login.panelForgotPassword = Add<RectTransform>("PanelForgotPassword", login.transform);
		login.labelStatusForgotPassword = Add<Text>("labelStatusForgotPassword", login.panelForgotPassword);
		offer.panelTime = Add<Image>("PanelTime", offer.transform).rectTransform;
		offer.panelButton = Add<Image>("PanelButton", offer.transform).rectTransform;
		// Plain and currency reward nodes have separate templates, both animated.
		reward.prefabRewardsNode = RewardNode<GameEngineRewardPopupNode>(templates);
		reward.prefabRewardsNodeCurrency = RewardNode<GameEngineRewardPopupNodeCurrency>(templates);
		// The count-up's last key: no animation plays here to take the amount up to it.
		reward.prefabRewardsNodeCurrency.factor = 1f;
		// The news list sits in the scroll view's content, reached through the scroll rect.
		messages.scrollView = List("ScrollView", messages.transform);
		messages.scrollRect = messages.scrollView.GetComponent<ScrollRect>();
		messages.buttonBack = Focusable("buttonBack", messages.transform, messages.OnBackClicked);
		// The back button has the focus when the message center opens.
		messages.initialSelectedGameObject = messages.buttonBack.gameObject;
		messages.prefabNewsEntry = Template<NewsEntry>(templates);
		// The entry's button calls the entry's own OnClicked.
		messages.prefabNewsEntry.gameObject.AddComponent<Button>().onClick.AddListener(messages.prefabNewsEntry.OnClicked);
		messages.prefabNewsEntry.gameObject.AddComponent<GameEngineFocusable>().overideStandardNavigation = true;
		// Empty lists, as no news images or sounds are set up here.
		notification.images = new List<MenuTitleNewsImages>();
		notification.sounds = new List<MenuTitleNewsSounds>();
		// The more games menu clones the first entry of its list once per game.
		moreGames.gameObject.AddComponent<AudioSource>();
		// The entries go in the snap view's content.
		moreGames.scrollRect = SnapScroll(moreGames.transform).GetComponent<ScrollRect>();
		moreGames.entriesList = moreGames.scrollRect.content;
		// The game list comes from the GameEngineMoreGames resource.
		moreGames.prefabGameEngineMoreGames = Resources.Load<GameEngineMoreGames>("GameEngineMoreGames");
		Add<GameEngineMoreGamesEntry>("Entry", moreGames.entriesList);
		challenge.menuOnlineChallenges = online;
		challenge.menuProfilePopup = profilePopup;
		challenge.rankStatus = Add<RankStatus>("RankStatus", challenge.transform);
		// The online menus need the templates and shared menus made above.
		Online(templates, header, online, match, matchResult, friends, leaderboard, profilePopup);
		// Back on the main menu asks to quit instead of leaving a menu.
		Back(main, main.OnAskQuit);
		Back(gameMode, gameMode.OnBackClicked);
		Back(freeRide, freeRide.OnBackClicked);
		Back(online, online.OnBackClicked);
		Back(match, match.OnBackClicked);
		Back(matchResult, matchResult.OnBackClicked);
		Back(shop, shop.OnBackClicked);
		Back(options, options.OnBackClicked);
		Back(profile, profile.OnBackClicked);
		Back(profilePopup, profilePopup.OnBackClicked);
		Back(leaderboard, leaderboard.OnBackClicked);
		Back(friends, friends.OnBackClicked);
		Back(wheel, wheel.OnBackClicked);
		Back(messages, messages.OnBackClicked);
		Back(notification, notification.OnBackClicked);
		Back(offer, offer.OnBackClicked);
		Back(login, login.OnBackClicked);
		// The more games menu's close action is its back action.
		Back(moreGames, moreGames.OnCloseClicked);
		// Last step: the header wakes only now, with every menu and field in place.
		header.gameObject.SetActive(true);
	}

	// A list in a scroll view: the view, its scroll rect and the rect's content.
	static GameEngineScrollView List(string name, Transform parent)
	{
		// The content sits inside the viewport, and the view's own content field points at the
		// same object as the scroll rect's.
		ScrollRect scroll = Add<ScrollRect>(name, parent);
		scroll.viewport = Add<RectTransform>("Viewport", scroll.transform);
		scroll.content = Add<RectTransform>("Content", scroll.viewport);
		GameEngineScrollView view = scroll.gameObject.AddComponent<GameEngineScrollView>();
		view.content = scroll.content;
		return view;
	}

	// A button that gamepad navigation links to its neighbours, pressing its handler.
	static Button Focusable(string name, Transform parent, UnityAction onClick = null)
	{
		// Each button gets an Image and a GameEngineFocusable with overideStandardNavigation set;
		// Navigable fills that focusable's neighbour lists.
		Button button = Add<Button>(name, parent);
		button.gameObject.AddComponent<Image>();
		button.gameObject.AddComponent<GameEngineFocusable>().overideStandardNavigation = true;
		button.onClick.AddListener(onClick);
		return button;
	}

	// Focusables a joypad goes through in this order, either way; the first that is shown has the
	// focus when the menu opens.
	static void Navigable(GameEngineMenu menu, params Selectable[] selectables)
	{
		// For [A, B, C], B gets up and left [A] and down and right [C]; C gets up and left [B, A],
		// nearest first, as Take(i) is reversed. Each selectable must carry a GameEngineFocusable.
		for (int i = 0; i < selectables.Length; i++)
		{
			GameEngineFocusable focusable = selectables[i].GetComponent<GameEngineFocusable>();
			focusable.up = focusable.left = selectables.Take(i).Reverse().ToArray();
			focusable.down = focusable.right = selectables.Skip(i + 1).ToArray();
		}
		// selectables[0] must exist: at least one selectable is needed.
		menu.initialSelectedGameObject = selectables[0].gameObject;
		menu.initialSelectables = selectables.ToList();
	}

	// The key handler on a menu (or its back button) with a back or close action: the cancel action,
	// and with it the phone's back key, calls that action.
	static void Back(Component owner, UnityAction onBack)
	{
		// onlyIfSelected is false, so cancel works wherever the focus is.
		GameEngineKeyHandler handler = owner.gameObject.AddComponent<GameEngineKeyHandler>();
		handler.onlyIfSelected = false;
		handler.actionIDs = new[] { Defs.GameEngineInputActionID.UICancel };
		// A fresh UnityEvent, so the listener has an event to join on a newly added handler.
		handler.onKeyDown = new UnityEvent();
		handler.onKeyDown.AddListener(onBack);
	}

	// A dialog's template: its left and right buttons, and back closes it.
	static T DialogTemplate<T>(Transform templates) where T : Dialog
	{
		// Every dialog template, plain or of a subclass, gets the same two buttons, left-right
		// order and back to close.
		T dialog = Template<T>(templates);
		Button left = Focusable("panelButtonLeft", dialog.transform, dialog.OnLeftButtonClicked);
		Button right = Focusable("panelButtonRight", dialog.transform, dialog.OnRightButtonClicked);
		dialog.panelButtonLeft = left.gameObject;
		dialog.panelButtonRight = right.gameObject;
		// Left has the focus when the dialog opens.
		Navigable(dialog, left, right);
		Back(dialog, dialog.OnCloseClicked);
		return dialog;
	}

	static GameEnginePlayerAccountCurrencyLabelRepresentation Currency(string name, Transform parent)
	{
		return Add<GameEnginePlayerAccountCurrencyLabelRepresentation>(name, parent);
	}

	// A player's card in the match and result menus.
	static PlayerMatchPreviewNode Preview(string name, Transform parent)
	{
		// The rank badge is a child so the card can show the player's rank.
		PlayerMatchPreviewNode node = Add<PlayerMatchPreviewNode>(name, parent);
		node.rankStatus = Add<RankStatus>("RankStatus", node.transform);
		return node;
	}

	// A player's profile panel: rank and the country flags.
	static PanelProfile Profile(Transform parent)
	{
		PanelProfile panel = Add<PanelProfile>("PanelProfile", parent);
		panel.rankStatus = Add<RankStatus>("RankStatus", panel.transform);
		// The flags come from the GameProfile resource.
		panel.countryFlags = Resources.Load<GameProfile>("GameProfile").countryFlags;
		return panel;
	}

	static LeaderboardEntry LeaderboardRow(Transform parent)
	{
		// Used both for the player's own row on the panel and for the row template under
		// Templates.
		LeaderboardEntry entry = Add<LeaderboardEntry>("LeaderboardEntry", parent);
		entry.gameObject.AddComponent<Button>();
		entry.gameObject.AddComponent<GameEngineFocusable>();
		entry.rankStatus = Add<RankStatus>("RankStatus", entry.transform);
		return entry;
	}

	static PanelLeaderboard Leaderboard(Transform parent, Transform templates, MenuPlayerProfilePopup profilePopup)
	{
		// Called once for the online menu and once for the leaderboard menu; each panel gets its
		// own row template.
		PanelLeaderboard panel = Add<PanelLeaderboard>("PanelLeaderboard", parent);
		panel.playerEntry = LeaderboardRow(panel.transform);
		panel.prefabLeaderboardEntry = LeaderboardRow(templates);
		panel.scrollView = List("ScrollView", panel.transform);
		panel.scrollRect = panel.scrollView.GetComponent<ScrollRect>();
		panel.menuProfilePopup = profilePopup;
		return panel;
	}

	// The online menus: events, match, result, friends, leaderboards.
	static void Online(Transform templates, MenuHeader header, MenuOnlineChallenges online, MenuMatch match, MenuMatchResult matchResult, MenuFriends friends, MenuLeaderboard leaderboard, MenuPlayerProfilePopup profilePopup)
	{
		// Wires the online menus; the friend and history templates are shared where two menus list
		// the same kind of entry.
		PanelEventCollections collections = Add<PanelEventCollections>("PanelEventCollections", online.transform);
		EventCollectionButton collectionButton = Template<EventCollectionButton>(templates);
		collectionButton.gameObject.AddComponent<Image>();
		collectionButton.labelLockedCurrency = Currency("LabelLockedCurrency", collectionButton.transform);
		collections.prefabEventCollectionButton = collectionButton;
		online.panelEventCollections = collections;
		online.scrollViewEvents = SnapScroll(online.transform);
		PanelEventNode node = Template<PanelEventNode>(templates);
		node.gameObject.AddComponent<CanvasGroup>();
		node.labelWatchVideoPrice = Currency("LabelWatchVideoPrice", node.transform);
		node.labelEventPrize = Currency("LabelEventPrize", node.transform);
		node.itemFreeCoinsVideo = header.itemFreeCoinsVideo;
		online.prefabEventNode = node;
		online.panelFriends = Add<RectTransform>("PanelFriends", online.transform);
		online.scrollViewFriends = List("ScrollViewFriends", online.panelFriends);
		online.scrollRectFriends = online.scrollViewFriends.GetComponent<ScrollRect>();
		online.panelHistory = Add<RectTransform>("PanelHistory", online.transform);
		online.scrollViewHistory = List("ScrollViewHistory", online.panelHistory);
		online.scrollRectHistory = online.scrollViewHistory.GetComponent<ScrollRect>();
		online.panelEventInfo = Add<PanelEventInfo>("PanelEventInfo", online.transform);
		online.panelEventInfo.labelFee = Currency("LabelFee", online.panelEventInfo.transform);
		online.panelEventInfo.labelPrize = Currency("LabelPrize", online.panelEventInfo.transform);
		online.panelEventCollectionInfo = Add<PanelEventCollectionInfo>("PanelEventCollectionInfo", online.transform);
		online.panelLeaderboard = Leaderboard(online.transform, templates, profilePopup);
		// The views the online menu switches between, in this order.
		online.panelViews = new RectTransform[] { online.panelFriends, online.panelHistory, (RectTransform)online.panelEventInfo.transform, (RectTransform)online.panelEventCollectionInfo.transform, (RectTransform)online.panelLeaderboard.transform };
		// The menu keeps the focusables, not the buttons, of these headers.
		online.focusableHeaderFriends = Focusable("HeaderFriends", online.panelFriends).GetComponent<GameEngineFocusable>();
		online.focusableManageFriends = Focusable("ManageFriends", online.panelFriends).GetComponent<GameEngineFocusable>();
		online.focusableHeaderHistory = Focusable("HeaderHistory", online.panelHistory).GetComponent<GameEngineFocusable>();
		online.focusableHeaderLeaderboard = Focusable("HeaderLeaderboard", online.panelLeaderboard.transform).GetComponent<GameEngineFocusable>();
		FriendEntry friend = Template<FriendEntry>(templates);
		friend.buttonChallenge = Focusable("buttonChallenge", friend.transform);
		friend.buttonViewProfile = Focusable("buttonViewProfile", friend.transform);
		online.prefabFriendEntry = friend;
		// Both menus clone the same friend template.
		friends.prefabFriendEntry = friend;
		HistoryEntry history = Template<HistoryEntry>(templates);
		history.buttonViewProfile = Focusable("buttonViewProfile", history.transform);
		online.prefabHistoryEntry = history;
		// The online menu clones the same row template its leaderboard panel does.
		online.prefabLeaderboardEntry = online.panelLeaderboard.prefabLeaderboardEntry;

		match.menuHeader = header;
		match.playerPreviewNodeOwn1vs1 = Preview("PreviewOwn", match.transform);
		match.playerPreviewNodeOther1vs1 = Preview("PreviewOther", match.transform);
		match.coinMoverOwn = Add<CoinMover>("CoinMoverOwn", match.transform);
		match.coinMoverOther = Add<CoinMover>("CoinMoverOther", match.transform);
		// One blank 4 by 4 sprite from a new texture, so the search pictures list is not empty.
		match.searchPics = new Sprite[] { Sprite.Create(new Texture2D(4, 4), new Rect(0f, 0f, 4f, 4f), Vector2.zero) };
		matchResult.previewOwn = Preview("PreviewOwn", matchResult.transform);
		matchResult.previewOther = Preview("PreviewOther", matchResult.transform);
		matchResult.coinMoverOwn = Add<CoinMover>("CoinMoverOwn", matchResult.transform);
		matchResult.coinMoverOther = Add<CoinMover>("CoinMoverOther", matchResult.transform);
		// The result menu has its own dialog template, of the text and image kind.
		matchResult.prefabDialog = DialogTemplate<DialogTextAndImage>(templates);

		friends.scrollView = List("ScrollView", friends.transform);
		friends.scrollRect = friends.scrollView.GetComponent<ScrollRect>();
		friends.buttonBack = Focusable("buttonBack", friends.transform, friends.OnBackClicked);
		friends.buttonAdd = Focusable("buttonAdd", friends.transform, friends.OnAddNewFriend);
		// Back has the focus when the friends menu opens.
		friends.initialSelectedGameObject = friends.buttonBack.gameObject;
		leaderboard.panelLeaderboard = Leaderboard(leaderboard.transform, templates, profilePopup);
		leaderboard.buttonBack = Focusable("buttonBack", leaderboard.transform, leaderboard.OnBackClicked);
		leaderboard.buttonTournamentDaily = Focusable("buttonTournamentDaily", leaderboard.transform, leaderboard.OnDailyTournamentClicked);
		leaderboard.buttonTournamentWeekly = Focusable("buttonTournamentWeekly", leaderboard.transform, leaderboard.OnWeeklyTournamentClicked);
		leaderboard.buttonTournamentLeague = Focusable("buttonTournamentLeague", leaderboard.transform, leaderboard.OnLeagueTournamentClicked);
		// Back has the focus when the leaderboard menu opens.
		leaderboard.initialSelectedGameObject = leaderboard.buttonBack.gameObject;
		profilePopup.panelProfile = Profile(profilePopup.transform);
	}

	/// <summary>
	/// Builds a level scene: the HUD with its menus, the Global object with Game, a camera, the
	/// recorder, a flat ground, spawn points, two starts and, on the tutorial, its steps.
	/// </summary>
	static void Level()
	{
		Transform canvas = Canvas("HUD");
		Transform templates = Templates(canvas);

		// Global holds the HUD, game, synchronizer and menu manager for the level's other code.
		Global global = new GameObject("Global").AddComponent<Global>();
		// The level uses the base menu manager, not the main menu's MenuManager.
		GameEngineMenuManager manager = Add<GameEngineMenuManager>("MenuManager", canvas);
		// The HUD lives on the canvas object itself.
		HUD hud = canvas.gameObject.AddComponent<HUD>();
		hud.prefabDialog = DialogTemplate<DialogTutor>(templates);
		hud.rewardBubblePrefab = Template<RewardBubble>(templates);
		hud.prefabChatMessage = Template<ChatMessage>(templates);
		hud.prefabChatMessage.gameObject.AddComponent<Button>();
		hud.prefabChatMessage.gameObject.AddComponent<GameEngineFocusable>();
		hud.prefabChatMessageHeader = Template<ChatMessageHeader>(templates);
		hud.prefabChatMessageHeader.gameObject.AddComponent<GameEngineFocusable>();
		hud.panelChat = Add<RectTransform>("PanelChat", canvas);
		hud.scrollViewChat = List("ScrollViewChat", hud.panelChat);
		hud.scrollRectChat = hud.scrollViewChat.GetComponent<ScrollRect>();
		// Each assignment sets the HUD field and keeps the menu in a local for the wiring below.
		MenuPrepare prepare = hud.menuPrepare = Menu<MenuPrepare>(canvas);
		MenuPause pause = hud.menuPause = Menu<MenuPause>(canvas);
		MenuSummary summary = hud.menuSummary = Menu<MenuSummary>(canvas);
		MenuSummaryMultiplayer summaryMultiplayer = hud.menuSummaryMultiplayer = Menu<MenuSummaryMultiplayer>(canvas);
		hud.menuRecord = Menu<MenuRecord>(canvas);
		hud.menuPlayerProfilePopup = Menu<MenuPlayerProfilePopup>(canvas);
		prepare.buttonStart = Focusable("buttonStart", prepare.transform, prepare.OnStartClicked);
		Navigable(prepare, prepare.buttonStart);
		pause.buttonResume = Focusable("buttonResume", pause.transform, pause.OnResumeClicked);
		pause.buttonBack = Focusable("buttonBack", pause.transform, pause.OnBackToMenuClicked);
		Navigable(pause, pause.buttonResume, pause.buttonBack);
		summary.buttonBack = Focusable("buttonBack", summary.transform, summary.OnBackToMenuClicked);
		summary.buttonRestart = Focusable("buttonRestart", summary.transform, summary.OnRestartClicked);
		Navigable(summary, summary.buttonBack, summary.buttonRestart);
		summaryMultiplayer.buttonBack = Focusable("buttonBack", summaryMultiplayer.transform, summaryMultiplayer.OnBackToMenuClicked);
		Navigable(summaryMultiplayer, summaryMultiplayer.buttonBack);
		// Back on the pause menu resumes the run.
		Back(pause, pause.OnResumeClicked);
		Back(summary, summary.OnBackToMenuClicked);
		// Hidden for the first seconds, as the button is.
		Back(summaryMultiplayer.buttonBack, summaryMultiplayer.OnBackToMenuClicked);
		Back(hud.menuRecord, hud.menuRecord.OnBackClicked);
		Back(hud.menuPlayerProfilePopup, hud.menuPlayerProfilePopup.OnBackClicked);
		// Panels for the two players, left and right.
		hud.playerInfoLeft = Info("PlayerInfoLeft", canvas);
		hud.playerInfoRight = Info("PlayerInfoRight", canvas);

		Game game = global.gameObject.AddComponent<Game>();
		// GameSynchronizer shares its object with a PhotonView, which Photon's networking uses to
		// route a component's messages.
		global.gameObject.AddComponent<PhotonView>();
		GameSynchronizer synchronizer = global.gameObject.AddComponent<GameSynchronizer>();
		global.hud = hud;
		global.game = game;
		global.gameSynchronizer = synchronizer;
		global.menuManager = manager;
		game.hud = hud;
		game.gameSynchronizer = synchronizer;
		// Joypad and messages sit on the HUD canvas.
		game.joypad = Add<Joypad>("Joypad", canvas);
		game.messages = Add<Messages>("Messages", canvas);
		Message message = Template<Message>(templates);
		message.gameObject.AddComponent<CanvasGroup>();
		message.gameObject.AddComponent<LayoutElement>();
		// The messages component takes the template's GameObject, not the component.
		game.messages.prefabMessage = message.gameObject;
		game.itemExtraTime = Item("ItemExtraTime");

		// The MainCamera tag lets Camera.main find it.
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<CameraMove>();
		game.mainCamera = camera.GetComponent<Camera>();
		// Named "Recorder", as the recorder's scene object is; it needs the game to tell whether
		// recording is on.
		new GameObject("Recorder").AddComponent<Recorder>().game = game;

		Transform level = new GameObject("Level").transform;
		GameObject ground = new GameObject("Ground");
		ground.transform.SetParent(level, false);
		// A unit box scaled to 400 by 1 by 400 and centred at y = -0.5 spans y -1 to 0, so its top
		// is the ground plane at y = 0.
		ground.transform.localScale = new Vector3(400f, 1f, 400f);
		ground.transform.position = new Vector3(0f, -0.5f, 0f);
		// The material's name "Ground" is how the board tells this surface.
		ground.AddComponent<BoxCollider>().sharedMaterial = new PhysicMaterial("Ground");
		// No spawn points are added, so GetClosestSpawnPoint gives Vector3.zero.
		Add<SpawnPointController>("SpawnPoints", level);
		// The intro's camera flight around the start, which the start button skips.
		new GameObject("CameraRotate (Lookat)").transform.SetParent(level, false);
		// For i = 1 the camera is at (0, 8, -16), for i = 2 at (0, 12, -24).
		for (int i = 1; i <= 2; i++)
		{
			Camera rotate = new GameObject("CameraRotate (" + i + ")").AddComponent<Camera>();
			rotate.transform.SetParent(level, false);
			rotate.transform.position = new Vector3(0f, 4f + 4f * i, -8f - 8f * i);
		}
		List<StartPosition> starts = new List<StartPosition>();
		// Start 0 at (0, 0.1, 0) is the first player's, start 1 at (4, 0.1, 0) is marked
		// secondPlayer; both sit 0.1 above the ground's top.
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

		// The player skater is cloned from the PlayerSkater resource.
		game.prefabPlayer = Resources.Load<PlayerSkater>("PlayerSkater");
		// Same scene name prefix as the tutorial card uses to find its level.
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.StartsWith("Level_Tutorial"))
		{
			TutorialSteps(level, canvas);
		}
	}

	// The tutorial's signs of steps 1 to 6 (step 1 with the goal at the end of its lane), the
	// finger that shows the moves and the tutor.
	static void TutorialSteps(Transform level, Transform hud)
	{
		// Steps 1 to 6, each with a glitter particle system.
		for (int i = 1; i <= 6; i++)
		{
			Transform step = new GameObject("Step" + i).transform;
			step.SetParent(level, false);
			new GameObject("Glitter").AddComponent<ParticleSystem>().transform.SetParent(step, false);
			if (i == 1)
			{
				// The step sits at the level's origin, so the trigger's box is centred at (30, 1,
				// 0) and spans 2 by 2 by 10.
				Trigger("TutorialTrigger2", step, new Vector3(30f, 1f, 0f), new Vector3(2f, 2f, 10f));
			}
		}
		// The finger is an animated image; the stickman has only an animator.
		Add<Image>("TutorFinger", hud).gameObject.AddComponent<Animator>();
		Add<Animator>("TutorStickman", hud);
	}

	// A trigger box of the level, which the board tells by its material's name.
	public static BoxCollider Trigger(string material, Transform parent, Vector3 position, Vector3 size)
	{
		// The object and its physics material share the name, and the material's name is what the
		// board reads.
		BoxCollider box = new GameObject(material).AddComponent<BoxCollider>();
		box.transform.SetParent(parent, false);
		box.transform.localPosition = position;
		box.size = size;
		// A trigger reports contacts without blocking the board.
		box.isTrigger = true;
		box.sharedMaterial = new PhysicMaterial(material);
		return box;
	}
}
