using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules under the jobs: trick scoring (combo, variation bonus, grind falloff), the free-ride
// fee, reward unlocking, ranks from XP and the outcome of a match.
public class RulesTests
{
	static GameEngineMenuManager Manager { get { return GameEngineMenuManager.menuManager; } }
	static Game Game { get { return Global.global.game; } }
	static GameProfile Profile { get { return GameEngineSingleton<GameProfile>.Instance; } }
	static TrickDefinition Trick(string name) { return Profile.trickDefinitions.Single(t => t.trickName == name); }
	static Message Shown(string text) { return UnityEngine.Object.FindObjectsOfType<Message>().Single(m => m.text.Contains(text)); }

	static void Boot()
	{
		TestGame.NewDataFolder();
		TestGame.Boot();
	}

	// The free-ride level, started; the board stands still.
	static void Ride()
	{
		Boot();
		UnityEngine.Object.FindObjectOfType<MenuMain>().OnPlayClicked();
		EngineHost.Frame();
		GameObject.Find("FreeRide").GetComponent<MenuButtonGameMode>().OnClicked();
		EngineHost.Frame();
		((MenuGameModeFreeRide)Manager.CurrentMenu).OnNextClicked();
		EngineHost.Run(2f);
		((MenuPrepare)Manager.CurrentMenu).OnStartClicked();
		EngineHost.Frame();
	}

	static void Hold(string trick, int frames)
	{
		Game.skater.trickDef = Trick(trick);
		for (int i = 0; i < frames; i++) { Game.TrickTextUpdate(); }
	}

	// Holding one trick adds to its message; a second trick makes a combo whose total counts
	// times the number of tricks when the tricks end. A single trick keeps its points.
	[Fact]
	public void AComboCountsItsTricksTimesTheirNumber()
	{
		Ride();
		Hold("Kickflip", 30);
		Assert.Contains("KICKFLIP", Assert.Single(UnityEngine.Object.FindObjectsOfType<Message>()).text);
		Hold("Pop Shove-It", 30);
		Message combo = Shown("完美衔接  2 x");
		int sum = Shown("KICKFLIP").points + Shown("POP SHOVE-IT").points;
		Assert.Equal(sum, combo.points);
		Game.TrickTextAllTricksEnd();
		Assert.Equal("完美衔接 ", combo.text);
		Assert.Equal(2 * sum, combo.points);

		Game.SetMessagesNull();
		Hold("Hardflip", 30);
		Message single = Shown("HARDFLIP");
		int points = single.points;
		Game.TrickTextAllTricksEnd();
		Assert.Equal(points, single.points);
	}

	// 10% plus 5% a trick for a run of distinct tricks; a repeat pays nothing and starts the run
	// again from itself; one trick held through a whole jump pays nothing.
	[Fact]
	public void VariationBonusPaysDistinctTricksOnly()
	{
		Ride();
		int count = 0;
		Func<string, bool, int> jump = (trick, combo) =>
		{
			Game.AddTrickToVariationList(Trick(trick), combo);
			return Game.CalcVarationBonus(1000, out count);
		};
		Assert.Equal(0, jump("Kickflip", false));
		Assert.Equal(200, jump("Hardflip", false));
		Assert.Equal(250, jump("Backflip", false));
		Assert.Equal(2, count);
		Assert.Equal(0, jump("Kickflip", false));
		Assert.Equal(200, jump("Hardflip", false));

		Game.AddTrickToVariationList(Trick("Nosegrab"), false);
		Game.AddTrickToVariationList(Trick("Nosegrab"), true);
		Assert.Equal(0, jump("Nosegrab", true));
	}

	// A grind earns the grind trick's points twice a second, so that about a second on a rail
	// passes the tutorial's 300, falling off after 0.75 s to 21.5% on a long rail.
	[Fact]
	public void AGrindsPointsFallOffOnALongRail()
	{
		Ride();
		Func<int, int> grind = frames =>
		{
			for (int i = 0; i < frames; i++) { Game.GrindTextUpdate(); }
			return Shown("GRIND").points;
		};
		Assert.Equal(200f, Trick("Grind").attributePoints.value);
		Assert.Equal(270, grind(45));
		Assert.True(grind(15) > 300);
		int total = grind(15);
		Assert.True(total < 450);
		Assert.Equal(total + 60, grind(60));
	}

	// A fee the offline balance cannot pay is refused: nothing is taken, the level does not
	// start, the shop shows the coins.
	[Fact]
	public void AFreeRideFeeTheBalanceCannotPayIsRefused()
	{
		Boot();
		GameEnginePropertyList plist = GameEngineSingleton<GameEngineStorage>.Instance.plist;
		UnityEngine.Object.FindObjectOfType<MenuMain>().OnPlayClicked();
		EngineHost.Frame();
		GameObject.Find("FreeRide").GetComponent<MenuButtonGameMode>().OnClicked();
		EngineHost.Frame();
		plist.setInt("OfflineAccount_Currency_CN", 5);
		((MenuGameModeFreeRide)Manager.CurrentMenu).OnNextClicked();
		EngineHost.Run(1f);
		Assert.Equal(5, plist.getInt("OfflineAccount_Currency_CN"));
		Assert.Equal(0, plist.getInt("OfflineAccount_CurrencyUsage_CN"));
		MenuShop shop = (MenuShop)Manager.CurrentMenu;
		Assert.Equal("INSUFFICIENT COINS", shop.labelHeaderSmall.text);
	}

	// A reward unlocks on the first event of its own kind only, once, and stays unlocked on the
	// device after a restart.
	[Fact]
	public void ARewardUnlocksOnceOnItsOwnEventAndStaysUnlocked()
	{
		Boot();
		Items items = GameEngineSingleton<Items>.Instance;
		GameEngineItemDefinition shopReward = items.GetItemDefinitionByID("RewardOpenedRewardsMenu");
		GameEngineItemDefinition tutorialReward = items.GetItemDefinitionByID("RewardPlayedTutorial");
		Assert.False(shopReward.unlockedOrOfflineCacheUnlocked);
		int unlocks = 0;
		items.onItemUnlockedByReward += item => unlocks++;
		MenuHeader header = UnityEngine.Object.FindObjectOfType<MenuHeader>();
		header.OnShopClicked();
		EngineHost.Run(0.5f);
		header.OnHomeClicked();
		EngineHost.Run(0.5f);
		header.OnShopClicked();
		EngineHost.Run(0.5f);
		Assert.Equal(1, unlocks);
		Assert.True(shopReward.unlockedOrOfflineCacheUnlocked && items.isNewRewardAvailable);
		Assert.False(tutorialReward.unlockedOrOfflineCacheUnlocked);

		TestGame.Boot();
		Assert.True(GameEngineSingleton<Items>.Instance.GetItemDefinitionByID("RewardOpenedRewardsMenu").unlockedOrOfflineCacheUnlocked);
	}

	// The title data's XP steps give the rank; the leagues span ranks; the top rank is full.
	[Fact]
	public void RankAndLeagueFollowTheXPSteps()
	{
		Boot();
		RankDefinition ranks = Profile.rankDefinition;
		Func<int, string> rank = xp =>
		{
			RankInfo info = ranks.GetRankInfo(xp);
			return info.rank + " " + info.league.name + " " + info.xpRelativeToRank + "/" + info.xpRequiredForNextRank;
		};
		Assert.Equal("1 Rookie 99/100", rank(99));
		Assert.Equal("4 Talented 0/400", rank(600));
		Assert.Equal("10 Skilled 5499/0", rank(9999));
		Assert.Equal(0.99f, ranks.GetRankInfo(99).xpRequiredForNextRankPercent, 3);
		Assert.Equal(1f, ranks.GetRankInfo(9999).xpRequiredForNextRankPercent);
	}

	// A higher score wins, an equal one draws; a give-up decides whatever the scores.
	[Fact]
	public void AMatchIsWonByScoreOrByTheOthersGivingUp()
	{
		Boot();
		Func<MultiplayerResult.Reason, int, int, string> result = (reason, local, opponent) =>
		{
			MultiplayerResult r = new MultiplayerResult(reason, null, null, local, opponent);
			return r.win ? "win" : r.draw ? "draw" : "lose";
		};
		Assert.Equal("win", result(MultiplayerResult.Reason.Simulate, 12, 10));
		Assert.Equal("draw", result(MultiplayerResult.Reason.Simulate, 10, 10));
		Assert.Equal("lose", result(MultiplayerResult.Reason.GiveUpLocal, 20, 10));
		Assert.Equal("win", result(MultiplayerResult.Reason.GiveUpOpponent, 10, 20));
	}
}
