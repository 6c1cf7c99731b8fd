// Stand-in for the PlayFab SDK: PlayFabClientAPI, answering from the title stand-in on a later frame of the player loop.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

namespace PlayFab
{
	public static class PlayFabClientAPI
	{
		static string session;
		static readonly Queue<(int frame, Action call)> pending = new Queue<(int, Action)>();
		static PlayFabHttp http;

		public static void ForgetAllCredentials() => session = null;

		// Logins

		public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(request, resultCallback, errorCallback, (t, r) =>
			{
				if (string.IsNullOrEmpty(r.AndroidDeviceId)) throw Title.Fail(PlayFabErrorCode.InvalidParams, "AndroidDeviceId is required");
				var p = t.Find(q => q.Devices.Contains(r.AndroidDeviceId));
				bool created = p == null;
				if (created && r.CreateAccount != true) throw Title.Fail(PlayFabErrorCode.AccountNotFound, "User not found");
				if (created) (p = t.CreatePlayer()).Devices.Add(r.AndroidDeviceId);
				return Login(t, p, created, r.InfoRequestParameters);
			});

		public static void LoginWithPlayFab(LoginWithPlayFabRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(request, resultCallback, errorCallback, (t, r) =>
			{
				var p = t.Find(q => q.Username != null && string.Equals(q.Username, r.Username, StringComparison.OrdinalIgnoreCase))
					?? throw Title.Fail(PlayFabErrorCode.AccountNotFound, "User not found");
				if (p.PasswordHash != Title.Hash(p.PlayFabId, r.Password ?? "")) throw Title.Fail(PlayFabErrorCode.InvalidUsernameOrPassword, "Invalid username or password");
				return Login(t, p, false, r.InfoRequestParameters);
			});

		static LoginResult Login(Title t, PlayerRecord p, bool created, GetPlayerCombinedInfoRequestParams ask)
		{
			var last = p.LastLogin;
			return new LoginResult { PlayFabId = p.PlayFabId, SessionTicket = t.StartSession(p), NewlyCreated = created, LastLoginTime = last, InfoResultPayload = t.Payload(p, ask, true) };
		}

		public static void LinkAndroidDeviceID(LinkAndroidDeviceIDRequest request, Action<LinkAndroidDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(request, resultCallback, errorCallback, (t, r) =>
			{
				var owner = t.Find(q => q.Devices.Contains(r.AndroidDeviceId ?? ""));
				if (owner != null && owner != t.Me && r.ForceLink != true) throw Title.Fail(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "This device is already linked to another account");
				if (owner != null) owner.Devices.Remove(r.AndroidDeviceId);
				t.Me.Devices.Add(r.AndroidDeviceId);
				return new LinkAndroidDeviceIDResult();
			});

		public static void UnlinkAndroidDeviceID(UnlinkAndroidDeviceIDRequest request, Action<UnlinkAndroidDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(request, resultCallback, errorCallback, (t, r) =>
			{
				if (!t.Me.Devices.Remove(r.AndroidDeviceId ?? "")) throw Title.Fail(PlayFabErrorCode.AccountNotLinked, "This device is not linked to the account");
				return new UnlinkAndroidDeviceIDResult();
			});

		// Account

		public static void AddUsernamePassword(AddUsernamePasswordRequest request, Action<AddUsernamePasswordResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(request, resultCallback, errorCallback, (t, r) =>
			{
				var p = t.Me;
				if (p.Username != null) throw Title.Fail(PlayFabErrorCode.AccountAlreadyLinked, "The account already has a username");
				if (r.Username == null || r.Username.Length < 3 || r.Username.Length > 20 || !r.Username.All(char.IsLetterOrDigit))
					throw Title.Fail(PlayFabErrorCode.InvalidUsername, "Username must be 3 to 20 letters or digits");
				if (r.Password == null || r.Password.Length < 6 || r.Password.Length > 100) throw Title.Fail(PlayFabErrorCode.InvalidPassword, "Password must be 6 to 100 characters");
				if (!ValidEmail(r.Email)) throw Title.Fail(PlayFabErrorCode.InvalidEmailAddress, "Invalid email address");
				if (t.Find(q => string.Equals(q.Username, r.Username, StringComparison.OrdinalIgnoreCase)) != null) throw Title.Fail(PlayFabErrorCode.UsernameNotAvailable, "Username not available");
				if (t.Find(q => string.Equals(q.Email, r.Email, StringComparison.OrdinalIgnoreCase)) != null) throw Title.Fail(PlayFabErrorCode.EmailAddressNotAvailable, "Email address not available");
				p.Username = r.Username;
				p.Email = r.Email;
				p.PasswordHash = Title.Hash(p.PlayFabId, r.Password);
				return new AddUsernamePasswordResult { Username = r.Username };
			});

		static bool ValidEmail(string mail) => mail != null && mail.IndexOf('@') > 0 && mail.LastIndexOf('.') > mail.IndexOf('@') + 1 && !mail.EndsWith(".") && !mail.Contains(" ");

		public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(request, resultCallback, errorCallback, (t, r) =>
			{
				if (r.DisplayName == null || r.DisplayName.Length < 3 || r.DisplayName.Length > 25) throw Title.Fail(PlayFabErrorCode.InvalidParams, "Display name must be 3 to 25 characters");
				t.Me.DisplayName = r.DisplayName;
				return new UpdateUserTitleDisplayNameResult { DisplayName = r.DisplayName };
			});

		// The mail goes out from the title's service, recorded in the title's state; an unknown address is an error.
		public static void SendAccountRecoveryEmail(SendAccountRecoveryEmailRequest request, Action<SendAccountRecoveryEmailResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(request, resultCallback, errorCallback, (t, r) =>
			{
				if (!ValidEmail(r.Email)) throw Title.Fail(PlayFabErrorCode.InvalidEmailAddress, "Invalid email address");
				var p = t.Find(q => string.Equals(q.Email, r.Email, StringComparison.OrdinalIgnoreCase)) ?? throw Title.Fail(PlayFabErrorCode.AccountNotFound, "No account with this email address");
				t.State.RecoveryMails.Add(new Newtonsoft.Json.Linq.JObject { ["To"] = r.Email, ["PlayFabId"] = p.PlayFabId, ["Sent"] = t.Now });
				return new SendAccountRecoveryEmailResult();
			});

		public static void GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request, Action<GetPlayerCombinedInfoResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(request, resultCallback, errorCallback, (t, r) =>
			{
				var p = string.IsNullOrEmpty(r.PlayFabId) ? t.Me : t.Player(r.PlayFabId);
				return new GetPlayerCombinedInfoResult { PlayFabId = p.PlayFabId, InfoResultPayload = t.Payload(p, r.InfoRequestParameters, p == t.Me) };
			});

		public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(request, resultCallback, errorCallback, (t, r) =>
			{
				foreach (var pair in r.Data ?? new Dictionary<string, string>())
					if (pair.Value == null) t.Me.Data.Remove(pair.Key);
					else t.Me.Data[pair.Key] = new UserDataRecord { Value = pair.Value, LastUpdated = t.Now, Permission = r.Permission ?? UserDataPermission.Private };
				return new UpdateUserDataResult();
			});

		public static void GetUserReadOnlyData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(request, resultCallback, errorCallback, (t, r) =>
			{
				var p = string.IsNullOrEmpty(r.PlayFabId) ? t.Me : t.Player(r.PlayFabId);
				return new GetUserDataResult { Data = p.ReadOnlyData.Where(d => (r.Keys == null || r.Keys.Contains(d.Key)) && (p == t.Me || d.Value.Permission == UserDataPermission.Public)).ToDictionary(d => d.Key, d => d.Value) };
			});

		public static void UpdateAvatarUrl(UpdateAvatarUrlRequest request, Action<EmptyResponse> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(request, resultCallback, errorCallback, (t, r) => { t.Me.AvatarUrl = r.ImageUrl; return new EmptyResponse(); });

		public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback, Action<PlayFabError> errorCallback)
		{
			// Only plain values travel; anything else is sent as its text.
			if (request.Body != null) request.Body = request.Body.ToDictionary(b => b.Key, b => b.Value == null || b.Value is string || b.Value.GetType().IsPrimitive ? b.Value : b.Value.ToString());
			Call(request, resultCallback, errorCallback, (t, r) =>
			{
				string id = Title.NewId(8);
				t.Me.Events.Add(new Newtonsoft.Json.Linq.JObject { ["EventId"] = id, ["EventName"] = r.EventName, ["Timestamp"] = t.Now, ["Body"] = Newtonsoft.Json.Linq.JObject.FromObject(r.Body ?? new Dictionary<string, object>(), Title.Serializer) });
				// PlayFab sends written events on to PlayStream. Here they are kept in the
				// caller's own player record, and only the latest 100 remain.
				if (t.Me.Events.Count > 100) t.Me.Events.RemoveAt(0);
				return new WriteEventResponse { EventId = id };
			});
		}

		// Cloud script

		public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(request, resultCallback, errorCallback, CloudScript.Execute);

		// Economy

		public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(request, resultCallback, errorCallback, (t, r) => { _ = t.Me; return new GetCatalogItemsResult { Catalog = Title.Content.Catalog }; });

		public static void GetStoreItems(GetStoreItemsRequest request, Action<GetStoreItemsResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(request, resultCallback, errorCallback, (t, r) =>
			{
				_ = t.Me;
				if (r.StoreId == null || !Title.Content.Stores.TryGetValue(r.StoreId, out var store)) throw Title.Fail(PlayFabErrorCode.StoreNotFound, "Store not found: " + r.StoreId);
				return new GetStoreItemsResult { StoreId = r.StoreId, Store = store };
			});

		public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(request, resultCallback, errorCallback, (t, r) => t.Inventory(t.Me));

		// Pays the price of the store (or else the catalog) in the named virtual currency.
		public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(request, resultCallback, errorCallback, (t, r) =>
			{
				var p = t.Me;
				var item = t.Item(r.ItemId);
				var prices = item.VirtualCurrencyPrices;
				if (!string.IsNullOrEmpty(r.StoreId))
				{
					if (!Title.Content.Stores.TryGetValue(r.StoreId, out var store)) throw Title.Fail(PlayFabErrorCode.StoreNotFound, "Store not found: " + r.StoreId);
					prices = (store.FirstOrDefault(s => s.ItemId == r.ItemId) ?? throw Title.Fail(PlayFabErrorCode.ItemNotFound, "Item not in store: " + r.ItemId)).VirtualCurrencyPrices;
				}
				if (r.VirtualCurrency == null || r.VirtualCurrency == "RM" || prices == null || !prices.TryGetValue(r.VirtualCurrency, out uint price))
					throw Title.Fail(PlayFabErrorCode.WrongVirtualCurrency, "Item can not be bought with " + r.VirtualCurrency);
				if (r.Price != price) throw Title.Fail(PlayFabErrorCode.WrongPrice, "Price is " + price + " " + r.VirtualCurrency);
				if (t.Balance(p, r.VirtualCurrency) < price) throw Title.Fail(PlayFabErrorCode.InsufficientFunds, "Insufficient funds");
				t.Add(p, r.VirtualCurrency, -(int)price);
				return new PurchaseItemResult { Items = t.Grant(p, r.ItemId, r.VirtualCurrency, price) };
			});

		// No store billing reaches this machine, so no receipt is valid.
		public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call<ValidateGooglePlayPurchaseRequest, ValidateGooglePlayPurchaseResult>(request, resultCallback, errorCallback, (t, r) =>
			{
				_ = t.Me;
				throw Title.Fail(PlayFabErrorCode.InvalidReceipt, "Receipt is not valid: no purchase was paid");
			});

		public static void ConsumeItem(ConsumeItemRequest request, Action<ConsumeItemResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(request, resultCallback, errorCallback, (t, r) =>
			{
				var instance = t.Me.Inventory.FirstOrDefault(i => i.ItemInstanceId == r.ItemInstanceId) ?? throw Title.Fail(PlayFabErrorCode.ItemNotFound, "Item instance not found");
				int count = Math.Max(1, r.ConsumeCount);
				if (instance.RemainingUses == null || instance.RemainingUses < count) throw Title.Fail(PlayFabErrorCode.NoUsesRemaining, "No uses remaining");
				instance.RemainingUses -= count;
				if (instance.RemainingUses == 0) t.Me.Inventory.Remove(instance);
				return new ConsumeItemResult { ItemInstanceId = instance.ItemInstanceId, RemainingUses = instance.RemainingUses.Value };
			});

		// Leaderboards, friends, news

		public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(request, resultCallback, errorCallback, (t, r) =>
			{
				var p = string.IsNullOrEmpty(r.PlayFabId) ? t.Me : t.Player(r.PlayFabId);
				return new GetLeaderboardAroundPlayerResult
				{
					Leaderboard = t.AroundPlayer(p, r.StatisticName ?? "", Math.Max(1, r.MaxResultsCount ?? 10)), NextReset = t.NextReset(r.StatisticName), Version = t.Version(r.StatisticName)
				};
			});

		// A friend without Facebook comes with an empty FacebookInfo (no id): the game reads FacebookInfo.FacebookId of every
		// friend and offers Remove exactly for those without an id.
		public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(request, resultCallback, errorCallback, (t, r) => new GetFriendsListResult
			{
				Friends = t.Me.Friends.Where(id => t.State.Players.ContainsKey(id)).Select(id => t.Player(id))
					.Select(f => new FriendInfo { FriendPlayFabId = f.PlayFabId, TitleDisplayName = f.DisplayName, Username = f.Username, FacebookInfo = new UserFacebookInfo(), Profile = t.Profile(f) }).ToList()
			});

		public static void AddFriend(AddFriendRequest request, Action<AddFriendResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(request, resultCallback, errorCallback, (t, r) =>
			{
				var friend = t.Find(q =>
					(r.FriendPlayFabId != null && q.PlayFabId == r.FriendPlayFabId) ||
					(r.FriendTitleDisplayName != null && string.Equals(q.DisplayName, r.FriendTitleDisplayName, StringComparison.OrdinalIgnoreCase)) ||
					(r.FriendUsername != null && string.Equals(q.Username, r.FriendUsername, StringComparison.OrdinalIgnoreCase)) ||
					(r.FriendEmail != null && string.Equals(q.Email, r.FriendEmail, StringComparison.OrdinalIgnoreCase)));
				if (friend == null || friend == t.Me) throw Title.Fail(PlayFabErrorCode.AccountNotFound, "User not found");
				if (t.Me.Friends.Contains(friend.PlayFabId)) throw Title.Fail(PlayFabErrorCode.UsersAlreadyFriends, "Users are already friends");
				t.Me.Friends.Add(friend.PlayFabId);
				return new AddFriendResult { Created = true };
			});

		public static void RemoveFriend(RemoveFriendRequest request, Action<RemoveFriendResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(request, resultCallback, errorCallback, (t, r) => { t.Me.Friends.Remove(r.FriendPlayFabId ?? ""); return new RemoveFriendResult(); });

		public static void GetTitleNews(GetTitleNewsRequest request, Action<GetTitleNewsResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(request, resultCallback, errorCallback, (t, r) =>
			{
				_ = t.Me;
				return new GetTitleNewsResult
				{
					News = Title.Content.News.OrderByDescending(n => n.Timestamp).Take(r.Count ?? 10)
						.Select(n => new TitleNewsItem { NewsId = n.NewsId, Title = n.Title, Timestamp = n.Timestamp, Body = n.Body.ToString(Formatting.None) }).ToList()
				};
			});

		// The call travels as JSON with the session of the moment, runs on the title stand-in on a later frame, and its
		// answer travels back as JSON.
		static void Call<TRequest, TResult>(TRequest request, Action<TResult> resultCallback, Action<PlayFabError> errorCallback, Func<Title, TRequest, TResult> work)
		{
			var wire = Clone(request);
			// The PlayFab SDK throws at once from the calling method when no client is logged in.
			// Here the call is queued anyway, and a call that reads the current player gets a
			// missing or stale ticket back later through errorCallback, as NotAuthenticated or
			// InvalidSessionTicket.
			string ticket = session;
			if (http == null)
			{
				// First call, or the engine was reset (a new start): a fresh player loop object and no session.
				pending.Clear();
				session = ticket = null;
				var go = new GameObject("PlayFabHttp");
				UnityEngine.Object.DontDestroyOnLoad(go);
				http = go.AddComponent<PlayFabHttp>();
			}
			pending.Enqueue((Time.frameCount, () =>
			{
				TResult result;
				try { result = Clone(Title.Run(ticket, t => work(t, wire))); }
				catch (PlayFabException e)
				{
					if (errorCallback != null) errorCallback(e.Error);
					return;
				}
				if (result is LoginResult login) session = login.SessionTicket;
				if (resultCallback != null) resultCallback(result);
			}));
		}

		static T Clone<T>(T value) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value, PlayFabSimpleJson.Settings), PlayFabSimpleJson.Settings);

		internal static void RunPending()
		{
			int frame = Time.frameCount;
			while (pending.Count > 0 && pending.Peek().frame < frame)
			{
				var call = pending.Dequeue().call;
				try { call(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}
	}

	// Answers the calls on the player loop, as the SDK's own PlayFabHttp object does.
	internal class PlayFabHttp : MonoBehaviour
	{
		void Update() => PlayFabClientAPI.RunPending();
	}
}
