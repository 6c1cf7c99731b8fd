// Stand-in for the PlayFab title backend: the title's state in one JSON file under the data folder, its content from PlayFab/Title.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace PlayFab
{
	/// <summary>
	/// The SDK's PlayFabException carries a PlayFabExceptionCode and is thrown to the code that
	/// made the call. This one carries a PlayFabError, and Call turns it into the error callback.
	/// </summary>
	internal class PlayFabException : Exception
	{
		public readonly PlayFabError Error;
		public PlayFabException(PlayFabErrorCode code, string message) : base(message) { Error = new PlayFabError { Error = code, ErrorMessage = message }; }
	}

	// The title's content as the title's owner set it up: catalog, stores, title data, balances, news.
	internal class TitleContent
	{
		public Dictionary<string, int> StartingBalances;
		public Dictionary<string, RechargeRule> Recharge;
		public List<string> NewPlayerItems;
		public JArray NewPlayerNotifications;
		public List<CatalogItem> Catalog;
		public Dictionary<string, List<StoreItem>> Stores;
		public Dictionary<string, JToken> TitleData;
		public Dictionary<string, string> Statistics;   // statistic name -> reset period (Hour, Day, Week, Month)
		public List<NewsEntry> News;
		public Dictionary<string, JArray> SpinPies;
	}
	internal class RechargeRule { public int Max, Seconds; }
	internal class NewsEntry { public string NewsId, Title; public DateTime Timestamp; public JToken Body; }

	internal class TitleState
	{
		public Dictionary<string, PlayerRecord> Players = new Dictionary<string, PlayerRecord>();
		public Dictionary<string, string> Sessions = new Dictionary<string, string>();
		public Dictionary<string, StatisticRecord> Statistics = new Dictionary<string, StatisticRecord>();
		public List<JObject> RecoveryMails = new List<JObject>();
	}
	internal class StatisticRecord { public int Version; public DateTime? NextReset; }

	internal class PlayerRecord
	{
		public string PlayFabId, Username, PasswordHash, Email, DisplayName, AvatarUrl;
		public DateTime Created;
		public DateTime? LastLogin;
		public CountryCode? Country;   // where the last login came from
		public List<string> Devices = new List<string>(), Friends = new List<string>();
		public Dictionary<string, int> Currency = new Dictionary<string, int>(), Stats = new Dictionary<string, int>();
		public Dictionary<string, DateTime> RechargeFrom = new Dictionary<string, DateTime>();
		public List<ItemInstance> Inventory = new List<ItemInstance>();
		public Dictionary<string, UserDataRecord> Data = new Dictionary<string, UserDataRecord>(), ReadOnlyData = new Dictionary<string, UserDataRecord>();
		public List<JObject> Events = new List<JObject>();
		public ScriptData Script = new ScriptData();
	}

	// One call's view of the title: the state read from the file, the caller's session, the clock.
	internal class Title
	{
		static TitleContent content;
		internal static TitleContent Content => content ?? (content = JsonConvert.DeserializeObject<TitleContent>(
			File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayFab", "Title.json")), PlayFabSimpleJson.Settings));
		internal static readonly JsonSerializer Serializer = JsonSerializer.Create(PlayFabSimpleJson.Settings);
		static readonly System.Random random = new System.Random();

		internal TitleState State;
		internal readonly DateTime Now = DateTime.UtcNow;
		internal bool Discard;   // a failed cloud script leaves the state as it was
		string session;
		PlayerRecord me;

		// Reads the state file under an exclusive lock, runs the call, writes the state back unless it failed.
		// PLAYFAB_STATE_FILE names the file when several devices (processes) share one title; else each data folder has its own.
		internal static T Run<T>(string session, Func<Title, T> work)
		{
			string path = Environment.GetEnvironmentVariable("PLAYFAB_STATE_FILE");
			if (string.IsNullOrEmpty(path)) path = Path.Combine(UnityEngine.Application.persistentDataPath, "playfab.json");
			for (int attempt = 0; ; attempt++)
			{
				FileStream file;
				try { file = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None); }
				catch (IOException) when (attempt < 500) { Thread.Sleep(10); continue; }
				using (file)
				{
					string text = new StreamReader(file, Encoding.UTF8, false, 4096, true).ReadToEnd();
					var title = new Title { session = session };
					title.State = text.Length == 0 ? new TitleState() : JsonConvert.DeserializeObject<TitleState>(text, PlayFabSimpleJson.Settings);
					title.RollStatistics();
					T result = work(title);
					if (!title.Discard)
					{
						byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(title.State, Formatting.Indented, PlayFabSimpleJson.Settings));
						file.SetLength(0);
						file.Write(bytes, 0, bytes.Length);
					}
					return result;
				}
			}
		}

		internal static Exception Fail(PlayFabErrorCode code, string message) => new PlayFabException(code, message);
		internal static string NewId(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes));
		internal static int Random(int max) => random.Next(max);
		internal static string Hash(string playFabId, string password) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(playFabId + ":" + password)));

		internal PlayerRecord Me
		{
			get
			{
				if (me != null) return me;
				if (session == null) throw Fail(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
				if (!State.Sessions.TryGetValue(session, out string id) || !State.Players.ContainsKey(id)) throw Fail(PlayFabErrorCode.InvalidSessionTicket, "Invalid session ticket");
				return me = Touch(State.Players[id]);
			}
		}

		internal PlayerRecord Player(string playFabId)
		{
			if (playFabId == null || !State.Players.TryGetValue(playFabId, out var p)) throw Fail(PlayFabErrorCode.AccountNotFound, "User not found");
			return Touch(p);
		}

		internal PlayerRecord Find(Func<PlayerRecord, bool> match) => State.Players.Values.FirstOrDefault(match);

		internal PlayerRecord CreatePlayer()
		{
			var p = new PlayerRecord { PlayFabId = NewId(8), Created = Now };
			foreach (var balance in Content.StartingBalances) p.Currency[balance.Key] = balance.Value;
			foreach (string itemId in Content.NewPlayerItems) Grant(p, itemId);
			p.ReadOnlyData["Notifications"] = new UserDataRecord { Value = Content.NewPlayerNotifications.ToString(Formatting.None), LastUpdated = Now, Permission = UserDataPermission.Private };
			State.Players[p.PlayFabId] = p;
			return p;
		}

		internal string StartSession(PlayerRecord p)
		{
			string ticket = p.PlayFabId + "-" + NewId(12);
			// A ticket here stays valid for as long as the state file keeps it, whereas a PlayFab
			// session ticket expires after 24 hours.
			State.Sessions[ticket] = p.PlayFabId;
			p.LastLogin = Now;
			p.Country = LoginCountry();
			me = p;
			return ticket;
		}

		// Recharges currencies and drops expired item instances, as the service does on every read.
		PlayerRecord Touch(PlayerRecord p)
		{
			foreach (var rule in Content.Recharge)
			{
				p.Currency.TryGetValue(rule.Key, out int balance);
				if (balance >= rule.Value.Max) { p.RechargeFrom.Remove(rule.Key); continue; }
				if (!p.RechargeFrom.TryGetValue(rule.Key, out DateTime from)) { p.RechargeFrom[rule.Key] = Now; continue; }
				int periods = (int)((Now - from).TotalSeconds / rule.Value.Seconds);
				if (periods <= 0) continue;
				p.Currency[rule.Key] = Math.Min(rule.Value.Max, balance + periods);
				p.RechargeFrom[rule.Key] = from.AddSeconds((double)periods * rule.Value.Seconds);
				if (p.Currency[rule.Key] >= rule.Value.Max) p.RechargeFrom.Remove(rule.Key);
			}
			p.Inventory.RemoveAll(i => i.Expiration != null && i.Expiration <= Now);
			return p;
		}

		// The service locates a login by its address; a login from this machine is placed in the machine's region, or, where
		// the system names none, in the game's home market.
		static CountryCode LoginCountry() =>
			Enum.TryParse(System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName, out CountryCode code) ? code : CountryCode.CN;

		internal int Balance(PlayerRecord p, string code) => p.Currency.TryGetValue(code ?? "", out int balance) ? balance : 0;

		internal void Add(PlayerRecord p, string code, int amount)
		{
			p.Currency[code] = Math.Max(0, Balance(p, code) + amount);
			Touch(p);
		}

		internal void AddStat(PlayerRecord p, string name, int amount)
		{
			if (string.IsNullOrEmpty(name)) return;
			p.Stats.TryGetValue(name, out int value);
			p.Stats[name] = value + amount;
		}

		internal CatalogItem Item(string itemId) => Content.Catalog.FirstOrDefault(i => i.ItemId == itemId) ?? throw Fail(PlayFabErrorCode.ItemNotFound, "Item not found: " + itemId);

		// Grants a catalog item: a bundle hands out its currencies and items, anything else becomes an instance
		// (a stackable consumable adds its uses to the instance the player already has).
		internal List<ItemInstance> Grant(PlayerRecord p, string itemId, string unitCurrency = null, uint unitPrice = 0)
		{
			var item = Item(itemId);
			var granted = new List<ItemInstance>();
			if (item.Bundle != null)
			{
				foreach (var currency in item.Bundle.BundledVirtualCurrencies ?? new Dictionary<string, uint>()) Add(p, currency.Key, (int)currency.Value);
				foreach (string bundled in item.Bundle.BundledItems ?? new List<string>()) granted.AddRange(Grant(p, bundled));
				return granted;
			}
			var uses = item.Consumable == null ? null : (int?)item.Consumable.UsageCount;
			var stack = item.IsStackable && uses != null ? p.Inventory.FirstOrDefault(i => i.ItemId == itemId) : null;
			if (stack != null)
			{
				stack.RemainingUses = (stack.RemainingUses ?? 0) + uses;
				granted.Add(stack);
				return granted;
			}
			var instance = new ItemInstance
			{
				ItemId = item.ItemId, ItemInstanceId = NewId(8), ItemClass = item.ItemClass, DisplayName = item.DisplayName,
				PurchaseDate = Now, UnitCurrency = unitCurrency, UnitPrice = unitPrice, RemainingUses = uses,
				Expiration = item.Consumable?.UsagePeriod != null ? Now.AddSeconds(item.Consumable.UsagePeriod.Value) : (DateTime?)null,
				CustomData = new Dictionary<string, string>()
			};
			// A reward's instance carries its reward (catalog custom data "Reward"), each value a raw JSON literal.
			if (!string.IsNullOrEmpty(item.CustomData) && JObject.Parse(item.CustomData)["Reward"] is JObject reward)
				foreach (var pair in reward) instance.CustomData[pair.Key] = pair.Value.ToString(Formatting.None);
			p.Inventory.Add(instance);
			granted.Add(instance);
			return granted;
		}

		internal GetUserInventoryResult Inventory(PlayerRecord p) => new GetUserInventoryResult
		{
			Inventory = p.Inventory, VirtualCurrency = p.Currency, VirtualCurrencyRechargeTimes = RechargeTimes(p)
		};

		Dictionary<string, VirtualCurrencyRechargeTime> RechargeTimes(PlayerRecord p) => Content.Recharge.ToDictionary(r => r.Key, r =>
		{
			DateTime next = p.RechargeFrom.TryGetValue(r.Key, out DateTime from) ? from.AddSeconds(r.Value.Seconds) : Now;
			return new VirtualCurrencyRechargeTime { RechargeMax = r.Value.Max, RechargeTime = next, SecondsToRecharge = Math.Max(0, (int)(next - Now).TotalSeconds) };
		});

		internal List<StatisticValue> Statistics(PlayerRecord p) => p.Stats.Select(s => new StatisticValue
		{
			StatisticName = s.Key, Value = s.Value, Version = (uint)(State.Statistics.TryGetValue(s.Key, out var r) ? r.Version : 0)
		}).ToList();

		internal PlayerProfileModel Profile(PlayerRecord p) => new PlayerProfileModel
		{
			PlayerId = p.PlayFabId, DisplayName = p.DisplayName, AvatarUrl = p.AvatarUrl,
			Locations = p.Country == null ? new List<LocationModel>() : new List<LocationModel> { new LocationModel { CountryCode = p.Country } },
			Statistics = p.Stats.Select(s => new StatisticModel { Name = s.Key, Value = s.Value }).ToList()
		};

		// The player's account info; another player sees only the public part.
		internal GetPlayerCombinedInfoResultPayload Payload(PlayerRecord p, GetPlayerCombinedInfoRequestParams ask, bool self)
		{
			ask = ask ?? new GetPlayerCombinedInfoRequestParams();
			var payload = new GetPlayerCombinedInfoResultPayload();
			if (ask.GetUserAccountInfo)
				payload.AccountInfo = new UserAccountInfo
				{
					PlayFabId = p.PlayFabId, Created = p.Created, Username = self ? p.Username : null,
					TitleInfo = new UserTitleInfo { DisplayName = p.DisplayName, AvatarUrl = p.AvatarUrl, Created = p.Created, FirstLogin = p.Created, LastLogin = p.LastLogin },
					PrivateInfo = self ? new UserPrivateAccountInfo { Email = p.Email } : null
				};
			if (ask.GetUserInventory && self) payload.UserInventory = p.Inventory;
			if (ask.GetUserVirtualCurrency) { payload.UserVirtualCurrency = p.Currency; payload.UserVirtualCurrencyRechargeTimes = RechargeTimes(p); }
			if (ask.GetUserData) payload.UserData = p.Data.Where(d => self || d.Value.Permission == UserDataPermission.Public).ToDictionary(d => d.Key, d => d.Value);
			if (ask.GetPlayerStatistics) payload.PlayerStatistics = Statistics(p);
			// The service returns title data exactly as it was stored. Here the EventCollections
			// entry is rebuilt on each request, with a ResetNext time added to each collection.
			if (ask.GetTitleData) payload.TitleData = Content.TitleData.ToDictionary(d => d.Key, d => (d.Key == "EventCollections" ? EventCollections() : d.Value).ToString(Formatting.None));
			if (ask.GetPlayerProfile) payload.PlayerProfile = Profile(p);
			return payload;
		}

		// The event collections of the title data with the time of their next reset.
		internal JArray EventCollections()
		{
			var collections = (JArray)Content.TitleData["EventCollections"].DeepClone();
			foreach (JObject collection in collections) collection["ResetNext"] = NextReset((string)collection["Reset"], Now);
			return collections;
		}

		internal JObject EventConfiguration(string uniqueEventID) => Content.TitleData["EventCollections"]
			.SelectMany(c => c["EventConfigurations"]).OfType<JObject>().FirstOrDefault(e => (string)e["UniqueEventID"] == uniqueEventID);

		// Statistics with a reset period start a new version (and empty leaderboards) when their reset time passes.
		void RollStatistics()
		{
			foreach (var statistic in Content.Statistics)
			{
				if (!State.Statistics.TryGetValue(statistic.Key, out var record))
					State.Statistics[statistic.Key] = record = new StatisticRecord { NextReset = NextReset(statistic.Value, Now) };
				if (record.NextReset == null || record.NextReset > Now) continue;
				record.Version++;
				record.NextReset = NextReset(statistic.Value, Now);
				foreach (var p in State.Players.Values) p.Stats.Remove(statistic.Key);
			}
		}

		static DateTime? NextReset(string period, DateTime now)
		{
			switch (period)
			{
				case "Hour": return new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0, DateTimeKind.Utc).AddHours(1);
				case "Day": return now.Date.AddDays(1);
				case "Week": return now.Date.AddDays(7 - ((int)now.DayOfWeek + 6) % 7);
				case "Month": return new DateTime(now.Year, now.Month, 1, 0, 0, 0, DateTimeKind.Utc).AddMonths(1);
				default: return null;
			}
		}

		internal DateTime? NextReset(string statisticName) => State.Statistics.TryGetValue(statisticName ?? "", out var r) ? r.NextReset : null;
		internal int Version(string statisticName) => State.Statistics.TryGetValue(statisticName ?? "", out var r) ? r.Version : 0;

		internal List<PlayerRecord> Ranking(string statisticName) => State.Players.Values.Where(p => p.Stats.ContainsKey(statisticName ?? ""))
			.OrderByDescending(p => p.Stats[statisticName]).ThenBy(p => p.Created).ToList();

		internal PlayerLeaderboardEntry Entry(PlayerRecord p, string statisticName, int position) => new PlayerLeaderboardEntry
		{
			PlayFabId = p.PlayFabId, DisplayName = p.DisplayName, Position = position,
			StatValue = p.Stats.TryGetValue(statisticName, out int value) ? value : 0, Profile = Profile(p)
		};

		internal List<PlayerLeaderboardEntry> AroundPlayer(PlayerRecord p, string statisticName, int count)
		{
			var ranking = Ranking(statisticName);
			if (!ranking.Contains(p)) ranking.Add(p);
			int at = ranking.IndexOf(p), start = Math.Max(0, Math.Min(at - (count - 1) / 2, ranking.Count - count));
			return ranking.Skip(start).Take(count).Select((q, i) => Entry(q, statisticName, start + i)).ToList();
		}
	}
}
