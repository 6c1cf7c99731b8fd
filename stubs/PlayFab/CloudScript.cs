// Stand-in for the PlayFab title's cloud script: one handler per function the game calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab
{
	// The script's own data about a player (PlayFab's internal user data).
	internal class ScriptData
	{
		public int FreeTarget = -1, PremiumTarget = -1, ConsecutiveRefunds, TotalRefunds, LastWinPot;
		public string VideoSpinDay, OfferedTestBoard;
		public JObject OpenEvent;
		public List<string> CompletedOffers = new List<string>();
		public Dictionary<string, List<JObject>> History = new Dictionary<string, List<JObject>>();
	}

	internal class ScriptError : Exception { public ScriptError(string message) : base(message) { } }

	internal static class CloudScript
	{
		static readonly Dictionary<string, Func<Title, JObject, JObject>> functions = new Dictionary<string, Func<Title, JObject, JObject>>
		{
			["AccountOffline"] = AccountOffline,
			["UpdateSpins"] = (t, a) => Spins(t),
			["RewardSpin"] = RewardSpin,
			["UpdateSpinsVideoWatched"] = UpdateSpinsVideoWatched,
			["GrantItem"] = GrantItem,
			["PurchaseOffer"] = PurchaseOffer,
			["PurchasedOffer"] = (t, a) => OpenOffer(t, a, true),
			["IsOfferCompleted"] = (t, a) => new JObject { ["Completed"] = t.Me.Script.CompletedOffers.Contains((string)a["ItemId"]) },
			["PerformOffer"] = (t, a) => OpenOffer(t, a, false),
			["ConsumeReward"] = ConsumeReward,
			["CheckForNotifications"] = (t, a) => new JObject { ["Notifications"] = Notifications(t) },
			["CompleteNotification"] = CompleteNotification,
			["PrepareStartEvent"] = PrepareStartEvent,
			["StartEvent"] = StartEvent,
			["FinishedEvent"] = FinishedEvent,
			["FinishedEventEvaluate"] = FinishedEventEvaluate,
			["DoubleWonCoins"] = DoubleWonCoins,
			["GrantTestBoard"] = GrantTestBoard,
			["GetEventHistory"] = (t, a) => new JObject { ["Games"] = new JArray(t.Me.Script.History.TryGetValue((string)a["Event"] ?? "", out var games) ? games : new List<JObject>()) },
			["GetCombinedLeaderboard"] = GetCombinedLeaderboard,
			["GetEventCollections"] = (t, a) => new JObject { ["EventCollections"] = t.EventCollections() },
			["ShouldShowInterstitial"] = (t, a) => new JObject { ["Show"] = false, ["Rewarded"] = false },
			["DidShowInterstitial"] = (t, a) => new JObject(),
		};

		internal static ExecuteCloudScriptResult Execute(Title t, ExecuteCloudScriptRequest request)
		{
			var result = new ExecuteCloudScriptResult { FunctionName = request.FunctionName, Logs = new List<LogStatement>() };
			_ = t.Me;   // signed in
			if (!functions.TryGetValue(request.FunctionName ?? "", out var function))
			{
				result.Error = new ScriptExecutionError { Error = "CloudScriptNotFound", Message = "No function named " + request.FunctionName + " was found to execute" };
				return result;
			}
			try { result.FunctionResult = function(t, request.FunctionParameter as JObject ?? new JObject()); }
			catch (ScriptError e)
			{
				t.Discard = true;
				result.Error = new ScriptExecutionError { Error = "JavascriptException", Message = e.Message, StackTrace = "at handlers." + request.FunctionName };
			}
			return result;
		}

		static int Int(JObject a, string key) => (int?)a[key] ?? 0;
		static JToken Data(string key) => Title.Content.TitleData[key];

		static JObject WithInventory(Title t, JObject reply = null)
		{
			reply = reply ?? new JObject();
			reply["UserInventory"] = JObject.FromObject(t.Inventory(t.Me), Title.Serializer);
			return reply;
		}

		static JObject WithStatistics(Title t, JObject reply)
		{
			reply["UserStatistics"] = JArray.FromObject(t.Statistics(t.Me), Title.Serializer);
			return reply;
		}

		// Coins spent while the game was offline are taken from the balance.
		static JObject AccountOffline(Title t, JObject a)
		{
			int amount = Int(a, "Amount");
			if (amount > 0 && a["Currency"] != null) t.Add(t.Me, (string)a["Currency"], -amount);
			return WithInventory(t);
		}

		// The wheel: SF is the daily free spin (recharging), SP the bought premium spins; the server picks the target pie.
		static JObject Spins(Title t)
		{
			var s = t.Me.Script;
			var pies = Title.Content.SpinPies;
			if (s.FreeTarget < 0) s.FreeTarget = Title.Random(pies["Free"].Count);
			if (s.PremiumTarget < 0) s.PremiumTarget = Title.Random(pies["Premium"].Count);
			int free = t.Balance(t.Me, "SF"), premium = t.Balance(t.Me, "SP");
			bool video = free == 0 && s.VideoSpinDay != Today(t);   // offered on the wheel shown once the free spin is used
			JObject Wheel(string kind, int target, bool canSpin, bool video) => new JObject
			{
				["Target"] = target, ["Premium"] = kind == "Premium", ["CanSpin"] = canSpin, ["VideoSpinAvailable"] = video, ["cancelled"] = false, ["Pies"] = pies[kind].DeepClone()
			};
			var spins = new JObject
			{
				["Free"] = Wheel("Free", s.FreeTarget, free > 0, video),
				["Premium"] = Wheel("Premium", s.PremiumTarget, premium > 0, video)
			};
			return WithInventory(t, new JObject { ["Spins"] = spins });
		}

		static string Today(Title t) => t.Now.ToString("yyyy-MM-dd");

		// A spin is used; when rewarded, the pie the wheel was set to is paid out.
		static JObject RewardSpin(Title t, JObject a)
		{
			bool premium = (bool?)a["Premium"] ?? false;
			string kind = premium ? "Premium" : "Free", currency = premium ? "SP" : "SF";
			if (t.Balance(t.Me, currency) <= 0) throw new ScriptError("No " + kind.ToLower() + " spin available");
			Spins(t);
			var s = t.Me.Script;
			t.Add(t.Me, currency, -1);
			if ((bool?)a["Reward"] ?? false)
			{
				var pie = Title.Content.SpinPies[kind][premium ? s.PremiumTarget : s.FreeTarget];
				t.Add(t.Me, (string)pie["Type"], (int)pie["Value"]);
			}
			if (premium) s.PremiumTarget = -1; else s.FreeTarget = -1;
			return Spins(t);
		}

		// One extra free spin a day for a watched video, once the free spin is used.
		static JObject UpdateSpinsVideoWatched(Title t, JObject a)
		{
			var s = t.Me.Script;
			if (t.Balance(t.Me, "SF") == 0 && s.VideoSpinDay != Today(t))
			{
				s.VideoSpinDay = Today(t);
				t.Add(t.Me, "SF", 1);
			}
			return Spins(t);
		}

		// Free rewards (video, likes, rating): only catalog items tagged Grantable.
		static JObject GrantItem(Title t, JObject a)
		{
			var item = t.Item((string)a["Item"]);
			if (item.Tags == null || !item.Tags.Contains("Grantable")) throw new ScriptError("Item " + item.ItemId + " can not be granted");
			t.Grant(t.Me, item.ItemId);
			return WithInventory(t);
		}

		static ItemInstance OwnedOffer(Title t, JObject a) =>
			t.Me.Inventory.FirstOrDefault(i => i.ItemId == (string)a["ItemId"]) ?? throw new ScriptError("Offer " + a["ItemId"] + " is not available");

		static JObject PurchaseOffer(Title t, JObject a)
		{
			OwnedOffer(t, a);
			return new JObject { ["Result"] = true };
		}

		// Opens an offer (a container): for a bought offer the player must own its key item, the validated in-app
		// purchase; an external offer must have been completed.
		static JObject OpenOffer(Title t, JObject a, bool bought)
		{
			var offer = OwnedOffer(t, a);
			var container = t.Item(offer.ItemId).Container ?? new CatalogItemContainerInfo();
			var key = bought ? t.Me.Inventory.FirstOrDefault(i => i.ItemId == container.KeyItemId) : null;
			if (bought ? key == null : !t.Me.Script.CompletedOffers.Contains(offer.ItemId)) return new JObject { ["Result"] = false };
			t.Me.Inventory.Remove(offer);
			if (key != null) t.Me.Inventory.Remove(key);
			foreach (var currency in container.VirtualCurrencyContents ?? new Dictionary<string, uint>()) t.Add(t.Me, currency.Key, (int)currency.Value);
			foreach (string itemId in container.ItemContents ?? new List<string>()) t.Grant(t.Me, itemId);
			return WithInventory(t, new JObject { ["Result"] = true });
		}

		// A reward instance pays its currencies and items and is used up.
		static JObject ConsumeReward(Title t, JObject a)
		{
			var reward = t.Me.Inventory.FirstOrDefault(i => i.ItemInstanceId == (string)a["ItemInstanceID"]) ?? throw new ScriptError("Reward not found");
			t.Me.Inventory.Remove(reward);
			if (reward.CustomData.TryGetValue("Currency", out string currencies))
				foreach (var currency in JObject.Parse(currencies)) t.Add(t.Me, currency.Key, (int)currency.Value);
			if (reward.CustomData.TryGetValue("Items", out string items))
				foreach (var itemId in JArray.Parse(items)) t.Grant(t.Me, (string)itemId);
			return WithInventory(t);
		}

		static JArray Notifications(Title t) =>
			t.Me.ReadOnlyData.TryGetValue("Notifications", out var record) ? JArray.Parse(record.Value) : new JArray();

		// A completed notification pays its reward currency.
		static JObject CompleteNotification(Title t, JObject a)
		{
			var list = Notifications(t);
			foreach (var done in list.Where(n => (string)n["Id"] == (string)a["Id"]).ToList())
			{
				if (((bool?)a["Completed"] ?? false) && done["RewardCurrency"] != null) t.Add(t.Me, (string)done["RewardCurrency"], (int?)done["RewardCurrencyValue"] ?? 0);
				done.Remove();
			}
			t.Me.ReadOnlyData["Notifications"] = new UserDataRecord { Value = list.ToString(Formatting.None), LastUpdated = t.Now, Permission = UserDataPermission.Private };
			return WithInventory(t);
		}

		// The fee comes from the title's event configuration (a free ride names its own).
		static int Fee(Title t, JObject a) => (int?)t.EventConfiguration((string)a["UniqueEventID"])?["Fee"] ?? Int(a, "Fee");

		static JObject PrepareStartEvent(Title t, JObject a)
		{
			if (t.Balance(t.Me, (string)a["Currency"] ?? "CN") < Fee(t, a)) return new JObject { ["InsufficientFunds"] = true };
			var refunds = Data("GameConfiguration")?["DisconnectRefunds"];
			var s = t.Me.Script;
			bool noRefunds = refunds != null && (s.ConsecutiveRefunds >= (int)refunds["MaxConsecutiveRefunds"] || s.TotalRefunds >= (int)refunds["MaxTotalRefunds"]);
			return new JObject { ["DisableDisconnectRefunds"] = noRefunds };
		}

		// The fee is paid and the match is remembered, so that its end pays at most its prize.
		static JObject StartEvent(Title t, JObject a)
		{
			string currency = (string)a["Currency"] ?? "CN";
			int fee = Fee(t, a);
			if (t.Balance(t.Me, currency) < fee) return new JObject { ["InsufficientFunds"] = true };
			t.Add(t.Me, currency, -fee);
			var configuration = t.EventConfiguration((string)a["UniqueEventID"]);
			t.Me.Script.OpenEvent = new JObject
			{
				["UniqueEventID"] = a["UniqueEventID"], ["Event"] = a["Event"] ?? a["Level"], ["Currency"] = currency, ["Fee"] = fee,
				["Prize"] = (int?)configuration?["Prize"] ?? Int(a, "Prize"), ["XP"] = Math.Max((int?)configuration?["XPWin"] ?? Int(a, "XPWin"), Int(a, "XPLose"))
			};
			return WithInventory(t);
		}

		// The match's end: the pot (a win's prize, a draw's or refund's fee), XP, statistics, leaderboards and a history row.
		static JObject FinishedEvent(Title t, JObject a)
		{
			var p = t.Me;
			var s = p.Script;
			var open = s.OpenEvent;
			if (open == null || (string)open["UniqueEventID"] != (string)a["UniqueEventID"]) return WithStatistics(t, WithInventory(t));
			s.OpenEvent = null;
			int result = Int(a, "Result");
			int pot = Math.Max(0, Math.Min(Int(a, "Pot"), result == 2 ? (int)open["Prize"] : result == 1 ? (int)open["Fee"] : 0));
			// A held coin doubler pays a won random (or simulated) match twice.
			bool doubled = result == 2 && ((string)a["EventReason"] == "Random" || (string)a["EventReason"] == "Simulate") && p.Inventory.Any(i => i.ItemId == "CoinDoubler");
			t.Add(p, (string)open["Currency"], doubled ? pot * 2 : pot);
			t.AddStat(p, "XP", Math.Max(0, Math.Min(Int(a, "XP"), (int)open["XP"])));
			s.LastWinPot = 0;
			if (result == 2)
			{
				s.LastWinPot = pot;
				t.AddStat(p, "Wins", 1);
				t.AddStat(p, "WonEvents", 1);
				t.AddStat(p, "WonCoinsTotal", pot);
				t.AddStat(p, (string)t.EventConfiguration((string)a["UniqueEventID"])?["Leaderboard"], pot);
				t.AddStat(p, (string)Data("Tournaments")?["DailyTournament"]?["StatisticName"], pot);
				t.AddStat(p, (string)Data("Tournaments")?["WeeklyTournament"]?["StatisticName"], pot);
				t.AddStat(p, (string)Data("Tournaments")?["League" + (string)a["League"]]?["StatisticName"], pot);
			}
			else if (result == 0) t.AddStat(p, "Loses", 1);
			if ((bool?)a["RefundableDisconnect"] ?? false) { s.ConsecutiveRefunds++; s.TotalRefunds++; }
			else s.ConsecutiveRefunds = 0;
			string eventId = (string)open["Event"] ?? "";
			if (!s.History.ContainsKey(eventId)) s.History[eventId] = new List<JObject>();
			s.History[eventId].Insert(0, new JObject
			{
				["Name"] = a["OpponentName"], ["ID"] = a["OpponentID"], ["Country"] = a["OpponentCountry"], ["Avatar"] = a["OpponentAvatar"],
				["Result"] = result, ["Score"] = Int(a, "Score"), ["ScoreOp"] = Int(a, "ScoreOpponent")
			});
			if (s.History[eventId].Count > 20) s.History[eventId].RemoveAt(20);
			return WithStatistics(t, WithInventory(t));
		}

		// After the match: a test board the game asks to offer is confirmed when the catalog has it.
		static JObject FinishedEventEvaluate(Title t, JObject a)
		{
			var reply = WithStatistics(t, new JObject());
			string board = (string)a["TestBoard"];
			if (!string.IsNullOrEmpty(board) && Title.Content.Catalog.Any(i => i.ItemId == board))
			{
				t.Me.Script.OfferedTestBoard = board;
				reply["TestBoard"] = board;
			}
			return reply;
		}

		static JObject DoubleWonCoins(Title t, JObject a)
		{
			var s = t.Me.Script;
			int pot = Math.Min(Int(a, "Pot"), s.LastWinPot);
			if (pot <= 0 || pot > ((int?)Data("GameConfiguration")?["DoubleCoinsMaxPot"] ?? 0)) throw new ScriptError("No won coins to double");
			s.LastWinPot = 0;
			t.Add(t.Me, "CN", pot);
			return WithInventory(t);
		}

		// The offered test board, lent for a day.
		static JObject GrantTestBoard(Title t, JObject a)
		{
			var s = t.Me.Script;
			if (s.OfferedTestBoard == null || s.OfferedTestBoard != (string)a["BoardID"]) throw new ScriptError("Board " + a["BoardID"] + " was not offered");
			s.OfferedTestBoard = null;
			foreach (var instance in t.Grant(t.Me, (string)a["BoardID"])) instance.Expiration = t.Now.AddDays(1);
			return WithInventory(t);
		}

		static JObject GetCombinedLeaderboard(Title t, JObject a)
		{
			string name = (string)a["StatisticName"] ?? "";
			var top = new GetLeaderboardResult
			{
				Leaderboard = t.Ranking(name).Take(10).Select((p, i) => t.Entry(p, name, i)).ToList(), NextReset = t.NextReset(name), Version = t.Version(name)
			};
			var around = new GetLeaderboardAroundPlayerResult { Leaderboard = t.AroundPlayer(t.Me, name, 1), NextReset = t.NextReset(name), Version = t.Version(name) };
			return new JObject { ["Leaderboard"] = JObject.FromObject(top, Title.Serializer), ["Player"] = JObject.FromObject(around, Title.Serializer) };
		}
	}
}
