/*
 * Drives the account menus only through their click handlers and input fields, stepping engine
 * time with EngineHost.Run after each action, then checks balances, inventories, labels and the
 * current menu. xUnit builds a new instance for each test, so each test gets a new data folder and
 * boot, and Dispose resets the engine and deletes that folder. Card, OpenLogin and Register open
 * screens from the shared header, and Register builds on OpenLogin.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The account and economy jobs from the main menu: shop, wheel of fortune, offers, profile and the
// Zendator ID, each on a fresh device and account (500 coins, 20 cash, one free spin).
public class AccountTests : IDisposable
{
	/// <summary>
	/// A field initializer runs before the constructor body, so the folder exists before
	/// TestGame.Boot is called.
	/// </summary>
	readonly string folder = TestGame.NewDataFolder();
	/// <summary>
	/// Found once after the boot and used by every test to open the shop, wheel and profile.
	/// </summary>
	readonly MenuHeader header;

	public AccountTests()
	{
		TestGame.Boot();
		header = UnityEngine.Object.FindObjectOfType<MenuHeader>();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		Directory.Delete(folder, true);
	}

	static PlayerAccount Account => GameEngineSingleton<PlayerAccount>.Instance;
	static GameEngineMenu Current => GameEngineMenuManager.menuManager.CurrentMenu;
	static int Balance(string currency) => Account.userProfile.userVirtualCurrency[currency];
	static GameEngineItemDefinition Item(string id) => GameEngineSingleton<Items>.Instance.GetItemDefinitionByID(id);
	static T Find<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();

	// Opens a category of the shop, as its tile does, and gives the card of that item.
	T Card<T>(string category, string itemID) where T : GameEngineShopItem
	{
		header.OnShopClicked();
		Find<MenuShop>().ShowCategoryFor(category);
		// Half a second lets the category open before its cards are searched.
		EngineHost.Run(0.5f);
		// Single throws if no card, or more than one card, carries the item id.
		return UnityEngine.Object.FindObjectsOfType<T>().Single(c => c.storeItem.itemDefinition.itemID == itemID);
	}

	MenuLoginZendator OpenLogin()
	{
		header.OnPlayerProfileClicked();
		Find<MenuPlayerProfile>().OnLinkZendatorID();
		EngineHost.Run(0.2f);
		return Find<MenuLoginZendator>();
	}

	MenuLoginZendator Register(string name)
	{
		MenuLoginZendator login = OpenLogin();
		login.OnShowRegisterPanel();
		login.inputRegisterUserName.text = name;
		login.inputRegisterPassword.text = "secret1";
		login.inputRegisterEMail.text = name + "@example.com";
		// Returns the login menu still open, so callers can cancel it or go on to the
		// forgot-password panel.
		login.OnRegister();
		EngineHost.Run(0.5f);
		return login;
	}

	[Fact]
	public void BuyingABoardWithCoinsTakesThePriceAndPutsTheBoardInTheInventory()
	{
		ShopItemPurchasable board = Card<ShopItemPurchasable>("Boards", "Board2");
		Assert.Equal("450", board.buttonPurchase.price.labelValue.text);

		// The account starts with 500 coins and the card shows a price of 450, so the click should
		// leave 500 - 450 = 50.
		board.OnPurchaseClicked();
		EngineHost.Run(1f);
		Assert.Equal(50, Balance("CN"));
		Assert.Equal("50", header.labelCoins.text);
		Assert.Single(Item("Board2").instances);
		Assert.Equal("拥有", board.buttonOwn.labelHint.text);
		Assert.Equal("你明白了", ((MenuRewardPopup)Current).labelTitle.text);
	}

	[Fact]
	public void APurchaseShortOfCoinsIsRefusedAndTheShopShowsTheCoins()
	{
		ShopItemPurchasable board = Card<ShopItemPurchasable>("Boards", "Board4");
		// The half-transparent button marks the board as too dear, but the click below still goes
		// through and must be refused.
		Assert.Equal(0.5f, board.buttonPurchase.canvasGroup.alpha);

		board.OnPurchaseClicked();
		EngineHost.Run(1f);
		Assert.Equal(500, Balance("CN"));
		Assert.Empty(Item("Board4").instances);
		MenuShop shop = (MenuShop)Current;
		Assert.Equal("INSUFFICIENT COINS", shop.labelHeaderSmall.text);
		Assert.True(shop.shopCategoryOverview.gameObject.activeSelf);
	}

	// With the free spin given up, the spin button asks to buy a premium spin, which fails unpaid.
	[Fact]
	public void WithNoSpinLeftTheSpinButtonBuysAPremiumSpinUnpaid()
	{
		// The free spin is given up first, through back and the dialog's left button, so that
		// reopening the wheel offers a premium spin.
		header.OnWheelClicked();
		EngineHost.Run(0.5f);
		MenuWheelFortune wheel = Find<MenuWheelFortune>();
		wheel.OnBackClicked();
		((Dialog)Current).OnLeftButtonClicked();
		EngineHost.Run(1f);
		header.OnWheelClicked();
		EngineHost.Run(0.5f);
		Assert.Equal("获得高级旋转", wheel.wheelOfFurtune.labelHeader.text);

		wheel.wheelOfFurtune.PushClicked();
		// The spinner is on at once after the push, and the 15 seconds give the unpaid purchase
		// time to finish.
		Assert.True(wheel.spinnerActive);
		EngineHost.Run(15f);
		Assert.False(wheel.spinnerActive);
		Assert.Same(wheel, Current);
		Assert.Equal(0, Balance("SP"));
		Assert.Equal(500, Balance("CN"));
		Assert.False(Account.spinConfigurations.Premium.CanSpin);
	}

	[Fact]
	public void TheAddCoinsButtonOpensTheShopOverviewAndNotThePacks()
	{
		header.OnAddCoinsClicked();
		EngineHost.Run(0.5f);
		MenuShop shop = (MenuShop)Current;
		Assert.True(shop.shopCategoryOverview.gameObject.activeSelf);
		Assert.False(shop.shopPanelCurrency.gameObject.activeSelf);
		Assert.Equal("商店", shop.labelHeader.text);
	}

	[Fact]
	public void TheFreeCoinsCardGrantsItsCoinsWithoutAVideo()
	{
		Card<GameEngineShopItemOffer>("Rewards", "FreeCoinsVideo").OnButtonClicked();
		EngineHost.Run(1f);
		Assert.Equal(550, Balance("CN"));
		Assert.Equal("550", header.labelCoins.text);
		Assert.IsType<MenuRewardPopup>(Current);
	}

	[Fact]
	public void AFreeSpinPaysItsPieAndAVideoGivesAnotherSpin()
	{
		header.OnWheelClicked();
		EngineHost.Run(0.5f);
		WheelOfFortune wheel = Find<WheelOfFortune>();
		// The pie is read before the push because Target names the slice that the spin pays out.
		PlayerAccountSpinConfigurationPie pie = wheel.spinConfiguration.Pies[wheel.spinConfiguration.Target];
		wheel.PushClicked();
		EngineHost.Run(15f);
		Assert.Equal("你赢了!", ((MenuRewardPopup)Current).labelTitle.text);
		Assert.Equal(0, Balance("SF"));
		// For example, a coin pie worth 100 must give 600 coins and leave cash at 20, while a cash
		// pie leaves coins at 500.
		Assert.Equal(pie.Type == "CN" ? 500 + pie.Value : 500, Balance("CN"));
		Assert.Equal(pie.Type == "CA" ? 20 + pie.Value : 20, Balance("CA"));

		// Closes the reward popup, and then the right button of the back dialog gives the extra
		// spin.
		GameEngineMenuManager.menuManager.PopMenu();
		Find<MenuWheelFortune>().OnBackClicked();
		((Dialog)Current).OnRightButtonClicked();
		EngineHost.Run(1f);
		Assert.Equal(1, Balance("SF"));
		Assert.Equal("自由旋转", wheel.labelHeader.text);
	}

	[Fact]
	public void GivingUpTheFreeSpinUsesItAndPaysNothing()
	{
		header.OnWheelClicked();
		EngineHost.Run(0.5f);
		MenuWheelFortune wheel = Find<MenuWheelFortune>();
		wheel.OnBackClicked();
		Assert.Equal("失去你的旋转", ((Dialog)Current).labelHeader.text);

		((Dialog)Current).OnLeftButtonClicked();
		EngineHost.Run(1f);
		Assert.Equal(0, Balance("SF"));
		Assert.Equal(500, Balance("CN"));
		Assert.False(wheel.IsOpen);
	}

	[Fact]
	public void TheProfileShowsTheAccountAndSharesItsID()
	{
		header.OnPlayerProfileClicked();
		EngineHost.Run(0.5f);
		MenuPlayerProfile profile = (MenuPlayerProfile)Current;
		Assert.Equal(header.labelUserName.text, profile.panelProfile.labelUserName.text);
		Assert.Equal("编号: " + Account.userProfile.userPlayerAccountID, profile.panelProfile.labelPlayerAccountID.text);
		Assert.Equal("500", profile.panelProfile.labelCoins.text);
		Assert.True(profile.buttonLinkZendatorID.gameObject.activeSelf);
		// TestGame.Log captures the log lines written during the share call, which carry the
		// account id.
		Assert.Contains("android.content.Intent.putExtra(android.intent.extra.TEXT, " + Account.userProfile.userPlayerAccountID + ")", TestGame.Log(profile.panelProfile.OnShareClicked));
	}

	[Fact]
	public void ARegisteredZendatorIDLogsInAgainAfterLoggingOut()
	{
		// Registering links the account, then Cancel closes the login menu, and the id is kept to
		// compare after logging in again.
		Register("skater1").OnCancel();
		string id = Account.userProfile.userPlayerAccountID;
		Assert.Equal("skater1", header.labelUserName.text);
		Assert.False(Account.IsGuest());

		Find<MenuPlayerProfile>().OnUnlinkZendatorID();
		EngineHost.Run(1f);
		Assert.True(Account.IsGuest());
		// Unlinking leaves a guest account with a new id.
		Assert.NotEqual(id, Account.userProfile.userPlayerAccountID);

		MenuLoginZendator login = OpenLogin();
		login.inputLoginUserName.text = "skater1";
		login.inputLoginPassword.text = "wrong12";
		login.OnLogin();
		EngineHost.Run(0.5f);
		// The wrong password must be refused without changing the account.
		Assert.Equal("Invalid username or password", login.labelStatusLogin.text);

		login.inputLoginPassword.text = "secret1";
		login.OnLogin();
		EngineHost.Run(1f);
		// The right password restores the registered id, not the guest one made by unlinking.
		Assert.Equal(id, Account.userProfile.userPlayerAccountID);
		Assert.Equal("skater1", header.labelUserName.text);
		Assert.IsType<MenuPlayerProfile>(Current);
	}

	[Fact]
	public void ARecoveryMailGoesOnlyToTheAddressOfAnAccount()
	{
		MenuLoginZendator login = Register("skater2");
		login.OnShowForgotPasswordPaneFl();
		login.inputForgotPasswordEMail.text = "nobody@example.com";
		login.OnSend();
		EngineHost.Run(0.5f);
		// An address that belongs to no account gets an error and no mail.
		Assert.Equal("No account with this email address", login.labelStatusForgotPassword.text);

		login.inputForgotPasswordEMail.text = "skater2@example.com";
		login.OnSend();
		EngineHost.Run(0.5f);
		Assert.Equal("已发送恢复邮件", login.labelStatusForgotPassword.text);
		// The extra second gives the menu time to go back to the login panel after the mail is
		// sent.
		EngineHost.Run(1f);
		Assert.True(login.panelLogin.gameObject.activeSelf);
	}

	[Fact]
	public void GooglePlayLoginFailsWhileThePlatformSignsNoOneIn()
	{
		MenuLoginZendator login = OpenLogin();
		login.OnLoginGooglePlay();
		EngineHost.Run(0.5f);
		Assert.Equal("Google Play Games sign-in failed", login.labelStatusLogin.text);
		Assert.False(login.spinnerActive);
		// The failed platform sign-in leaves the device's account still logged in.
		Assert.True(Account.IsUserLoggedIn());
	}
}
