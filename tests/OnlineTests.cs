using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

// The online jobs as players use them: the events, a paid match against a second player, giving up
// and a disconnect's refund, revenge, challenging a friend, friends, chat, the leaderboards. The
// second player of a match is a second process of the start, fed its typed commands; it hosts the
// Photon relay stand-in on a port of its own, which this player then joins.
public class OnlineTests
{
	static GameEngineMenuManager Manager { get { return GameEngineMenuManager.menuManager; } }
	static PlayerAccount Account { get { return GameEngineSingleton<PlayerAccount>.Instance; } }
	static NetworkManager Network { get { return GameEngineSingleton<NetworkManager>.Instance; } }

	// The second player's commands: from the main menu to the event's Play (the match search starts
	// once what a new account's first start shows is closed), its start button, giving up.
	const string ToEvents = "wait 3\ntap MenuMain.OnPlayClicked\nwait 0.5\ntap OnlineChallenges/MenuButtonGameMode.OnClicked\nwait 0.5\n" +
		"tap MenuOnlineChallenges.OnNextClicked\nwait 1\n";
	const string ToMatch = ToEvents + "tap MenuOnlineChallenges.OnNextClicked\n";
	const string Dismiss = "tap MenuRewardPopup.OnActionClicked\ntap MenuNotificationPopup.OnBackClicked\nwait 1.1\n";
	const string Start = "tap MenuPrepare.OnStartClicked\nwait 1\n";
	const string GiveUp = "tap HUD.OnPauseClicked\ntap MenuPause.OnBackToMenuClicked\nwait 1\n";

	static string Repeat(string commands, int times)
	{
		return string.Concat(Enumerable.Repeat(commands, times));
	}

	// Frames at the clock's pace (the other player runs in real time) until done.
	static void Until(Func<bool> done, float seconds)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(seconds);
		while (!done())
		{
			Assert.True(DateTime.UtcNow < end, "timed out");
			EngineHost.Frame();
			Thread.Sleep(16);
		}
	}

	static T Current<T>() where T : GameEngineMenu
	{
		return Manager.CurrentMenu as T;
	}

	// That menu on top, opened (it fills itself the frame after).
	static T Opened<T>(float seconds) where T : GameEngineMenu
	{
		Until(() => Manager.CurrentMenu is T && Manager.CurrentMenu.IsOpen, seconds);
		EngineHost.Run(0.05f);
		return Current<T>();
	}

	// A second device running the start with these typed commands; it hosts the relay on a port
	// of its own, which this process uses from here on. The same state file is one backend.
	sealed class Opponent : IDisposable
	{
		readonly Process process;
		readonly List<string> output = new List<string>();
		readonly string port;

		public Opponent(string commands, string stateFile = null)
		{
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			port = ((IPEndPoint)free.LocalEndpoint).Port.ToString();
			free.Stop();
			ProcessStartInfo info = new ProcessStartInfo("dotnet", "Start.dll") { WorkingDirectory = AppContext.BaseDirectory, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
			info.Environment["GAME_DATA_DIR"] = Path.Combine(Path.GetTempPath(), "GameTests-" + Guid.NewGuid().ToString("N"));
			info.Environment["PHOTON_RELAY_PORT"] = port;
			info.Environment["PLAYFAB_STATE_FILE"] = stateFile ?? "";
			ManualResetEvent hosting = new ManualResetEvent(false);
			process = Process.Start(info);
			process.OutputDataReceived += (s, e) => { lock (output) { if (e.Data != null) output.Add(e.Data); } };
			process.ErrorDataReceived += (s, e) => { if (e.Data != null && e.Data.StartsWith("Photon relay stand-in: listening")) hosting.Set(); };
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
			process.StandardInput.Write(commands + "wait 120\n");
			process.StandardInput.Flush();
			Assert.True(hosting.WaitOne(30000), "the second player hosts no relay");
			Environment.SetEnvironmentVariable("PHOTON_RELAY_PORT", port);
		}

		// The text of the first "show" line of that label.
		public string Shown(string label)
		{
			lock (output) { return output.Where(l => l.Contains("/" + label + ": ")).Select(l => l.Substring(l.IndexOf(": ") + 2)).FirstOrDefault(); }
		}

		public void Dispose()
		{
			if (!process.HasExited) process.Kill();
			process.Dispose();
			Environment.SetEnvironmentVariable("PHOTON_RELAY_PORT", null);
			Environment.SetEnvironmentVariable("PLAYFAB_STATE_FILE", null);
		}
	}

	// This device logged in on the main menu, past the welcome gift, notifications and starter offer.
	static void Player()
	{
		TestGame.NewDataFolder();
		TestGame.Boot();
		Settle();
	}

	static void Settle()
	{
		for (int i = 0; i < 4; i++)
		{
			if (Manager.CurrentMenu is MenuRewardPopup) { Manager.menuRewardPopup.OnActionClicked(); }
			else if (Manager.CurrentMenu is MenuNotificationPopup) { Manager.menuNotificationPopup.OnBackClicked(); }
			else if (Manager.CurrentMenu is MenuOfferPopup) { Manager.menuOfferPopup.OnBackClicked(); }
			EngineHost.Run(1.2f);
		}
	}

	// The friends menu from the header, with that player added by name.
	static MenuFriends AddFriend(string name)
	{
		UnityEngine.Object.FindObjectOfType<MenuHeader>().OnFriendsClicked();
		EngineHost.Run(0.5f);
		MenuFriends friends = Current<MenuFriends>();
		friends.OnAddNewFriend();
		friends.inputUsername.text = name.Substring("Guest_".Length);
		friends.OnAddNewFriendSearch();
		EngineHost.Run(0.5f);
		return friends;
	}

	// Play, the online card, past the welcome panel into the first category, its lobby joined.
	static MenuOnlineChallenges Events()
	{
		UnityEngine.Object.FindObjectOfType<MenuMain>().OnPlayClicked();
		EngineHost.Frame();
		GameObject.Find("OnlineChallenges").GetComponent<MenuButtonGameMode>().OnClicked();
		EngineHost.Run(0.5f);
		MenuOnlineChallenges online = Current<MenuOnlineChallenges>();
		Assert.Equal("欢迎", online.labelEvent.text);
		online.OnNextClicked();
		Settle();
		Until(() => online.buttonNext.interactable, 5);
		return online;
	}

	// Play: the fee is checked, the match menu searches and meets the other player, both pay and the
	// event's level loads.
	static MenuMatch Match(MenuOnlineChallenges online)
	{
		online.OnNextClicked();
		MenuMatch match = Opened<MenuMatch>(5);
		Until(() => Network.opponentPlayer != null, 40);
		Assert.Equal(Network.opponentPlayer.name, match.playerPreviewNodeOther1vs1.labelName.text);
		return match;
	}

	static MenuPrepare Level()
	{
		Until(() => Manager.CurrentMenu is MenuPrepare && Global.global.game.opponentPlayerSkater != null, 20);
		return Current<MenuPrepare>();
	}

	// Pause and its back button ("离开" or "* 认输"), then the result menu.
	static MenuMatchResult Leave(string label)
	{
		HUD hud = Global.global.hud;
		hud.OnPauseClicked();
		EngineHost.Run(0.5f);
		Assert.Equal(label, hud.menuPause.labelBack.text);
		hud.menuPause.OnBackToMenuClicked();
		return Result();
	}

	// The result menu once its coins are counted (the offer of a board to test may stand over it).
	static MenuMatchResult Result()
	{
		MenuMatchResult result = Opened<MenuMatchResult>(20);
		Until(() => result.timeSinceOpenMenu > 1.5f && result.labelTotalPot.text == "0" && !result.countdownEnabled && (result.buttonBack.IsActive() || Manager.CurrentMenu is DialogTextAndImage), 10);
		return result;
	}

	[Fact]
	public void EventsShowTheirCardAndPrizeAndJoinTheLobby()
	{
		Player();
		MenuOnlineChallenges online = Events();
		PanelEventNode node = online.selectedEventConfigurationNode;
		Assert.Equal("Daily", online.selectedEventCollection.Name);
		Assert.Equal("竞技场", node.labelEventName.text);
		Assert.Equal("50", node.labelFee.text);
		Assert.Equal("100", node.labelPrize.text);
		Assert.Equal("名次任前", node.labelEventPrizeFront.text);
		Assert.Equal("500", node.labelEventPrize.labelValue.text);
		Assert.Equal("PLAY", online.buttonLabelNext.text);
		Assert.Equal("BattleArena_Daily", PhotonNetwork.lobby.Name);

		// The server forgets the session, as when its ticket expires: Play fails, and the game logs
		// in again from the main menu.
		string state = Path.Combine(Application.persistentDataPath, "playfab.json");
		File.WriteAllText(state, Regex.Replace(File.ReadAllText(state), "\"Sessions\": \\{[^}]*\\}", "\"Sessions\": {}"));
		online.OnNextClicked();
		Opened<MenuMain>(5);
		Until(() => Account.IsUserLoggedIn() && !Account.IsSessionInValid(), 10);
	}

	[Fact]
	public void TheDailyEventsReopenOnTheEventLastPlayed()
	{
		Player();
		MenuOnlineChallenges online = Events();
		// The second event, then the first, each played and left in the search: the events reopen on it.
		online.selectedEventConfigurationNode.OnNextEventClicked();
		EngineHost.Run(0.5f);
		foreach (string fee in new[] { "100", "50" })
		{
			Until(() => online.buttonNext.interactable, 5);
			online.OnNextClicked();
			Opened<MenuMatch>(5).OnBackClicked();
			Opened<MenuOnlineChallenges>(5);
			Until(() => online.buttonNext.interactable, 5);
			Assert.Equal(fee, online.selectedEventConfigurationNode.labelFee.text);
			online.selectedEventConfigurationNode.OnPrevEventClicked();
			EngineHost.Run(0.5f);
		}
		Assert.Equal("BattleArena_Daily", PhotonNetwork.lobby.Name);
	}

	[Fact]
	public void RandomMatchIsPaidAndWonWhenTheOpponentGivesUpThenTheResultOffersItsExtras()
	{
		using (new Opponent(ToMatch + Repeat(Dismiss, 5) + Repeat(Start, 6) + Repeat(GiveUp, 30)))
		{
			Player();
			int coins = Account.userProfile.coins;
			MenuMatch match = Match(Events());
			Assert.Equal("竞技场", match.labelHeader.text);
			Level().OnStartClicked();
			Assert.Equal(coins - 50, Account.userProfile.coins);
			Assert.Equal(EventReason.Random, GameEngineSingleton<GameProfile>.Instance.selectedEventReason);

			Until(() => Network.opponentPlayer.leftGame, 40);
			MenuMatchResult result = Leave("离开");
			Assert.True(GameEngineSingleton<GameProfile>.Instance.multiplayerResult.win);
			Assert.Equal("0 (retired)", result.previewOther.labelScore.text);
			Assert.Equal("100", result.previewOwn.labelCoins.text);
			Assert.Equal(coins + 50, Account.userProfile.coins);

			// A new player is offered a better board to test (the game's ads always complete at
			// once): it is lent to the account, then the won coins are doubled, once.
			Until(() => Manager.CurrentMenu is DialogTextAndImage, 5);
			Assert.Equal("免费滑板测试", Current<DialogTextAndImage>().labelHeader.text);
			Current<DialogTextAndImage>().OnRightButtonClicked();
			Until(() => Manager.CurrentMenu is MenuRewardPopup, 5);
			Assert.True(GameEngineSingleton<Items>.Instance.GetItemDefinitionByID("Board4Test").unlocked);
			Manager.menuRewardPopup.OnActionClicked();
			Until(() => result.buttonDoubleCoins.IsActive(), 5);
			result.OnDoubleCoinsClicked();
			Until(() => result.buttonBack.IsActive(), 10);
			Assert.Equal(coins + 150, Account.userProfile.coins);
			Assert.False(result.buttonDoubleCoins.IsActive());

			// The event's history lists the match.
			result.OnBackClicked();
			EngineHost.Run(0.5f);
			MenuOnlineChallenges online = Current<MenuOnlineChallenges>();
			online.OnHistoryClicked();
			Until(() => !online.textHistory.gameObject.activeSelf, 5);
			HistoryEntry row = online.scrollRectHistory.content.GetChild(0).GetComponent<HistoryEntry>();
			Assert.Equal("胜利", row.textResult.text);
			Assert.Equal(Network.opponentPlayer.name, row.labelName.text);

			// The league board lists the winner.
			UnityEngine.Object.FindObjectOfType<MenuHeader>().OnGameCenterClicked();
			EngineHost.Run(0.5f);
			Current<MenuLeaderboard>().OnLeagueTournamentClicked();
			EngineHost.Run(1f);
			Assert.Equal(Account.userProfile.userDisplayName, Current<MenuLeaderboard>().panelLeaderboard.scrollRect.content.GetChild(0).GetComponent<LeaderboardEntry>().labelName.text);
		}
	}

	[Fact]
	public void DisconnectAfterPlayingLongEnoughRefundsTheFee()
	{
		using (new Opponent(ToEvents + "tap MenuOnlineChallenges.SelectNextEvent\nwait 1\ntap MenuOnlineChallenges.OnNextClicked\n" + Repeat(Dismiss, 5) + Repeat(Start, 40)))
		{
			Player();
			int coins = Account.userProfile.coins;
			// Both play the category's second event, with its own fee.
			MenuOnlineChallenges online = Events();
			online.selectedEventConfigurationNode.OnNextEventClicked();
			EngineHost.Run(0.5f);
			Until(() => online.buttonNext.interactable, 5);
			Assert.Equal("100", online.selectedEventConfigurationNode.labelFee.text);
			Match(online);
			Level().OnStartClicked();
			Until(() => Global.global.gameSynchronizer.isMatchRunning, 15);
			EngineHost.Run(31f);
			Assert.Equal(coins - 100, Account.userProfile.coins);

			Network.Disconnect();
			MenuMatchResult result = Result();
			Assert.True(GameEngineSingleton<GameProfile>.Instance.multiplayerResult.refundableDisconnect);
			Assert.Equal("归还 100", result.previewOwn.labelCoins.text);
			Assert.Equal(coins, Account.userProfile.coins);
		}
	}

	[Fact]
	public void BothAskingForRevengeStartsARepaidMatchWithTheSameOpponent()
	{
		using (new Opponent(ToMatch + Repeat(Dismiss, 5) + Repeat(Start, 6) + Repeat(GiveUp, 6) + Repeat("tap MenuMatchResult.OnRevengeClicked\nwait 1\n", 40)))
		{
			Player();
			int coins = Account.userProfile.coins;
			Match(Events());
			Level().OnStartClicked();
			Until(() => Network.opponentPlayer.leftGame, 40);
			string opponent = Network.opponentPlayer.playFabId;
			MenuMatchResult result = Leave("离开");
			Until(() => result.speechBubbleOtherText.text == Defs.kRevengeYes, 15);

			result.OnRevengeClicked();
			Assert.Equal("复仇", Opened<MenuMatch>(5).labelHeaderSmall.text);
			Level();
			Assert.Equal(opponent, Network.opponentPlayer.playFabId);
			Assert.Equal(EventReason.Revenge, GameEngineSingleton<GameProfile>.Instance.selectedEventReason);
			Assert.Equal(coins, Account.userProfile.coins);
		}
	}

	[Fact]
	public void ChallengedFriendAcceptsAndTheChallengeIsPlayed()
	{
		string backend = Path.Combine(Path.GetTempPath(), "GameTests-" + Guid.NewGuid().ToString("N") + ".json");
		string toEvents = "tap MenuMain.OnPlayClicked\nwait 0.5\ntap OnlineChallenges/MenuButtonGameMode.OnClicked\nwait 0.5\ntap MenuOnlineChallenges.OnNextClicked\n";
		using (Opponent friend = new Opponent("wait 3\nshow\n" + toEvents + Repeat("tap MenuChallengeRequest.OnAcceptClicked\n" + Dismiss, 40), backend))
		{
			Until(() => friend.Shown("labelUserName") != null, 15);
			string name = friend.Shown("labelUserName");
			Environment.SetEnvironmentVariable("PLAYFAB_STATE_FILE", backend);
			Player();
			AddFriend(name).OnBackClicked();
			EngineHost.Run(0.5f);

			MenuOnlineChallenges online = Events();
			online.OnPlayWithFriendClicked();
			FriendEntry entry = null;
			Until(() => (entry = online.scrollRectFriends.content.GetComponentInChildren<FriendEntry>()) != null && entry.IsOnline(), 10);
			Assert.Equal(name, entry.labelName.text);
			Assert.Equal("挑战", entry.labelChallenge.text);
			entry.buttonChallenge.onClick.Invoke();
			MenuMatch match = Opened<MenuMatch>(5);
			Assert.Equal("挑战", match.labelHeaderSmall.text);
			Assert.StartsWith("等待 " + name, match.playerPreviewNodeOther1vs1.labelName.text);

			Until(() => Network.opponentPlayer != null, 30);
			Level();
			Assert.Equal(name, Network.opponentPlayer.name);
			Assert.Equal(EventReason.Challenge, GameEngineSingleton<GameProfile>.Instance.selectedEventReason);
		}
	}

	[Fact]
	public void AChallengeAcceptedAfterItsSenderLeftGoesBackToTheEvents()
	{
		Player();
		Events();
		// A friend's challenge as the chat brings it; the friend has backed out and its room is gone.
		Dictionary<string, object> data = new Dictionary<string, object> { { "UID", "1" }, { "Fee", 50 }, { "UniqueEventID", "BattleArena_Daily" }, { "UniqueRoomID", "Gone" } };
		Network.OnReceivedChallengeMessage(new GameEngineChatMessage { dictionary = new Dictionary<string, object> {
			{ "SenderPlayerID", "FRIEND" }, { "SenderPlayerName", "Friend" }, { "SenderPlayerImage", null }, { "Message", "ChallengeRequest" },
			{ "Payload", new Dictionary<string, object> { { "ChallengeData", data } } } } });
		Opened<MenuChallengeRequest>(5).OnAcceptClicked();
		MenuMatch match = Opened<MenuMatch>(10);
		Assert.Equal("挑战", match.labelHeaderSmall.text);
		Until(() => match.playerPreviewNodeOther1vs1.labelName.text == "Aborted", 5);
		Opened<MenuOnlineChallenges>(5);
	}

	[Fact]
	public void FriendsAreAddedByIdListedShownAndRemoved()
	{
		string backend = Path.Combine(Path.GetTempPath(), "GameTests-" + Guid.NewGuid().ToString("N") + ".json");
		Environment.SetEnvironmentVariable("PLAYFAB_STATE_FILE", backend);
		try
		{
			Player();
			string id = Account.userProfile.userPlayerAccountID;
			Player();
			UnityEngine.Object.FindObjectOfType<MenuHeader>().OnFriendsClicked();
			EngineHost.Run(0.5f);
			MenuFriends friends = Current<MenuFriends>();
			friends.OnAddNewFriend();
			friends.inputUsername.text = "NOBODY";
			friends.OnAddNewFriendSearch();
			EngineHost.Run(0.5f);
			Assert.Equal("找不到用户", friends.labelMessage.text);

			friends.inputUsername.text = id;
			friends.OnAddNewFriendSearch();
			EngineHost.Run(0.5f);
			FriendEntry entry = friends.scrollRect.content.GetComponentInChildren<FriendEntry>();
			Assert.Equal("Guest_" + id, entry.labelName.text);
			Assert.Equal("离线", entry.labelStatus.text);

			entry.buttonViewProfile.onClick.Invoke();
			EngineHost.Run(0.5f);
			MenuPlayerProfilePopup profile = Current<MenuPlayerProfilePopup>();
			Assert.Equal("编号: " + id, profile.panelProfile.labelPlayerAccountID.text);
			Assert.Equal("好友", profile.labelAddFriends.text);
			profile.OnBackClicked();
			EngineHost.Run(0.5f);

			entry.buttonRemove.onClick.Invoke();
			EngineHost.Run(0.5f);
			Assert.Equal(0, friends.scrollRect.content.childCount);
			profile.playerID = id;
			Manager.PushMenu(profile);
			EngineHost.Run(0.5f);
			Assert.Equal("添加为好友", profile.labelAddFriends.text);
		}
		finally
		{
			Environment.SetEnvironmentVariable("PLAYFAB_STATE_FILE", null);
		}
	}

	[Fact]
	public void ARemovedFriendMetInAMatchIsNoFriendAgain()
	{
		string backend = Path.Combine(Path.GetTempPath(), "GameTests-" + Guid.NewGuid().ToString("N") + ".json");
		using (Opponent friend = new Opponent("wait 3\nshow\nwait 12\n" + ToMatch + Repeat(Dismiss, 5) + Repeat(Start, 6) + Repeat(GiveUp, 30), backend))
		{
			Until(() => friend.Shown("labelUserName") != null, 15);
			Environment.SetEnvironmentVariable("PLAYFAB_STATE_FILE", backend);
			Player();
			// The other player added and removed before they meet: the chat no longer counts them a friend.
			MenuFriends friends = AddFriend(friend.Shown("labelUserName"));
			friends.scrollRect.content.GetComponentInChildren<FriendEntry>().buttonRemove.onClick.Invoke();
			EngineHost.Run(0.5f);
			friends.OnBackClicked();
			EngineHost.Run(0.5f);

			Match(Events());
			Level().OnStartClicked();
			Until(() => Network.opponentPlayer.leftGame, 40);
			MenuMatchResult result = Leave("离开");
			Assert.True(result.previewOther.buttonAddFriend.IsActive());

			// The opponent's profile from the event's history.
			Until(() => Manager.CurrentMenu is DialogTextAndImage, 5);
			Current<DialogTextAndImage>().OnLeftButtonClicked();
			Until(() => result.buttonBack.IsActive(), 10);
			result.OnBackClicked();
			EngineHost.Run(0.5f);
			MenuOnlineChallenges online = Current<MenuOnlineChallenges>();
			online.OnHistoryClicked();
			Until(() => !online.textHistory.gameObject.activeSelf, 5);
			online.scrollRectHistory.content.GetChild(0).GetComponent<HistoryEntry>().buttonViewProfile.onClick.Invoke();
			MenuPlayerProfilePopup profile = Opened<MenuPlayerProfilePopup>(5);
			Until(() => profile.labelAddFriends.text != "", 5);
			Assert.Equal("添加为好友", profile.labelAddFriends.text);
		}
	}

	[Fact]
	public void TauntsReachTheOpponentInTheMatchAndOnTheResult()
	{
		string taunt = "tap HUD.OnTauntClicked\ntap ChatMessage(Clone)/Button.Press\nwait 3.5\n";
		using (new Opponent(ToMatch + Repeat(Dismiss, 5) + Repeat(Start, 6) + Repeat(taunt, 20)))
		{
			Player();
			Match(Events());
			// The opponent's skater plays along in this process without an exception.
			SpeechBubble bubble = null;
			Assert.DoesNotContain("Exception: ", TestGame.Log(() =>
			{
				Level().OnStartClicked();
				bubble = Global.global.hud.playerInfoOpponent.speechBubble;
				Until(() => bubble.panelBubble.gameObject.activeSelf, 20);
			}));
			List<string> chats = GameEngineSingleton<GameProfile>.Instance.chatDefinitions.Select(c => c.text).ToList();
			Assert.Contains(bubble.labelText.text, chats);

			// Given up: lost, and the opponent's next taunt comes as a private message.
			MenuMatchResult result = Leave("* 认输");
			Assert.Equal("0 (retired)", result.previewOwn.labelScore.text);
			Until(() => result.speechBubbleOtherText.enabled && result.speechBubbleOtherText.text != "", 10);
			Assert.Contains(result.speechBubbleOtherText.text, chats);
		}
	}

	[Fact]
	public void EventInfoHistoryAndLeaderboardOpenAndPlayGoesBack()
	{
		Player();
		MenuOnlineChallenges online = Events();
		online.OnEventInfoClicked();
		Assert.Equal("竞技场", online.panelEventInfo.labelName.text);
		Assert.Equal("+50 / -10 XP", online.panelEventInfo.labelXP.text);
		Assert.Equal("1. 500\n2. 250\n3. 100\n", online.panelEventInfo.labelPrizes.text);
		Assert.Equal("返回", online.buttonLabelNext.text);
		online.OnNextClicked();
		Assert.False(online.panelEventInfo.gameObject.activeSelf);

		online.OnHistoryClicked();
		EngineHost.Run(0.5f);
		Assert.Equal("此事件没有最近的游戏", online.textHistory.text);
		online.OnNextClicked();

		online.OnLeaderboardClicked();
		EngineHost.Run(0.5f);
		Assert.Equal("Daily - 竞技场", online.labelLeaderboardName.text);
		Assert.False(online.textLeaderboard.gameObject.activeSelf);
		Assert.Equal("---", online.panelLeaderboard.playerEntry.labelRank.text);
		online.OnNextClicked();
		Assert.Equal("PLAY", online.buttonLabelNext.text);
	}

	[Fact]
	public void GlobalLeaderboardsShowTheirPrizesAndResetTime()
	{
		Player();
		UnityEngine.Object.FindObjectOfType<MenuHeader>().OnGameCenterClicked();
		EngineHost.Run(1f);
		MenuLeaderboard leaderboard = Current<MenuLeaderboard>();
		// A new player's board opens on the tournament of the rookie league.
		Assert.Equal("#1 奖励 200", leaderboard.labelRank1.text);
		Assert.StartsWith("重置为 ", leaderboard.labelResetTime.text);
		Assert.Equal("\nRookie", leaderboard.labelYourLeagueHeader.text);

		leaderboard.OnWeeklyTournamentClicked();
		EngineHost.Run(1f);
		Assert.Equal("#1 奖励 1000", leaderboard.labelRank1.text);
		leaderboard.OnDailyTournamentClicked();
		EngineHost.Run(1f);
		Assert.Equal("#1 奖励 300", leaderboard.labelRank1.text);
	}
}
