/*
 * Wraps the PlayFab client API for the player's account. Each method builds a request and sends
 * it; on success it copies the result into the PlayerAccount singleton, then calls the caller's
 * callback, and errors go straight to the given error callback. Every login path ends in OnLogin,
 * which checks the required game version from title data, fetches the catalog, then fills the
 * profile and economy and raises the login event. userLoggedIn is set only there and cleared by
 * InvalidatePlayfabSession, and WritePlayerEvent sends nothing while it is false. The device ID
 * kept in GameEngineStorage ties this device to its account.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// The account's link to PlayFab: keeps the session, makes the client calls and hands their results to
/// PlayerAccount. A login also brings the title data, the catalog, the news and the player's profile.
/// </summary>
public class GameEnginePlayerAccountPlayFab : GameEngineSingleton<GameEnginePlayerAccountPlayFab>
{
	// Why the next login happens, reported with it
	public string loginReason = "Login";

	/// <summary>
	/// Set only by OnLogin after the version check passes; while false, WritePlayerEvent drops
	/// events.
	/// </summary>
	private bool userLoggedIn = false;
	/// <summary>
	/// Recomputed on each local profile update: true when the account has no username and is not a
	/// Facebook account.
	/// </summary>
	private bool userIsGuest = true;

	public bool IsUserLoggedIn()
	{
		return userLoggedIn;
	}

	public bool IsGuest()
	{
		return userIsGuest;
	}

	public void InvalidatePlayfabSession()
	{
		userLoggedIn = false;
		// Also clears the client's stored session, so later client calls need a new login.
		PlayFabClientAPI.ForgetAllCredentials();
	}

	public PlayFabError GeneratePlayfabError(string errorMessage, PlayFabErrorCode errorCode)
	{
		PlayFabError error = new PlayFabError();
		error.Error = errorCode;
		error.ErrorMessage = errorMessage;
		return error;
	}

	// The id of this device, made once and kept in the game's storage
	private string GetDeviceID()
	{
		// Stored under PlayFabDeviceID; an empty stored value counts as missing.
		string deviceID = GameEngineSingleton<GameEngineStorage>.Instance.plist.getString("PlayFabDeviceID", string.Empty);
		if (string.IsNullOrEmpty(deviceID))
		{
			// Format "N" gives 32 hex digits without hyphens. The ID is saved at once so every
			// later call and session reuses it and so reaches the same account.
			deviceID = Guid.NewGuid().ToString("N");
			GameEngineSingleton<GameEngineStorage>.Instance.plist.setString("PlayFabDeviceID", deviceID);
			GameEngineSingleton<GameEngineStorage>.Instance.Save();
		}
		return deviceID;
	}

	private GetPlayerCombinedInfoRequestParams GetInfoRequestParameters(bool withTitleData)
	{
		GetPlayerCombinedInfoRequestParams parameters = new GetPlayerCombinedInfoRequestParams();
		// Every request asks for the account, inventory, balances, user data, statistics and
		// profile. Title data is fetched only on login, where OnLogin needs it for the version
		// check.
		parameters.GetUserAccountInfo = true;
		parameters.GetUserInventory = true;
		parameters.GetUserVirtualCurrency = true;
		parameters.GetUserData = true;
		parameters.GetPlayerStatistics = true;
		parameters.GetPlayerProfile = true;
		parameters.GetTitleData = withTitleData;
		return parameters;
	}

	#region Login

	// Guest login with the id of this device, the account is created on the first login
	public void Login(Action<LoginResult> _result, Action<PlayFabError> _error)
	{
		LoginWithAndroidDeviceIDRequest request = new LoginWithAndroidDeviceIDRequest();
		request.TitleId = GameEngine.buildConfiguration.titleID;
		request.AndroidDeviceId = GetDeviceID();
		// The first login from an unknown device ID creates a guest account; result.NewlyCreated
		// then reports this to OnLogin.
		request.CreateAccount = true;
		request.InfoRequestParameters = GetInfoRequestParameters(true);

		PlayFabClientAPI.LoginWithAndroidDeviceID(request, (LoginResult result) =>
		{
			OnLogin(result, _result, _error);
		}, _error);
	}

	public void LoginWithZendatorID(string userName, string password, Action<LoginResult> _result, Action<PlayFabError> _error)
	{
		LoginWithPlayFabRequest request = new LoginWithPlayFabRequest();
		request.TitleId = GameEngine.buildConfiguration.titleID;
		request.Username = userName;
		request.Password = password;
		request.InfoRequestParameters = GetInfoRequestParameters(true);

		PlayFabClientAPI.LoginWithPlayFab(request, (LoginResult result) =>
		{
			// From now on this device logs in to the Zendator ID
			LinkAndroidDeviceIDRequest linkRequest = new LinkAndroidDeviceIDRequest();
			linkRequest.AndroidDeviceId = GetDeviceID();
			linkRequest.ForceLink = true;
			// ForceLink moves the device ID to this account even if another account holds it.
			// Success is ignored and failure is only logged, and OnLogin below runs without
			// waiting for either.
			PlayFabClientAPI.LinkAndroidDeviceID(linkRequest, null, (PlayFabError error) =>
			{
				Debug.LogWarning("GameEnginePlayerAccountPlayFab: Linking the device failed, " + error.GenerateErrorReport());
			});

			OnLogin(result, _result, _error);
		}, _error);
	}

	// The platform signs the player in to Google Play Games first, only then the device logs in
	public void LoginWithGooglePlay(bool createAccount, Action<LoginResult> _result, Action<PlayFabError> _error)
	{
		// Login runs only after a successful sign-in. A failed sign-in becomes a NotAuthenticated
		// PlayFab error, so callers handle it like any other login error.
		Social.localUser.Authenticate((bool success) =>
		{
			if (success)
			{
				Login(_result, _error);
			}
			else if (_error != null)
			{
				_error(GeneratePlayfabError("Google Play Games sign-in failed", PlayFabErrorCode.NotAuthenticated));
			}
		});
	}

	// The device leaves the account and starts over as a new guest
	public void UnlinkDeviceID(Action<LoginResult> _result, Action<PlayFabError> _error)
	{
		UnlinkAndroidDeviceIDRequest request = new UnlinkAndroidDeviceIDRequest();
		request.AndroidDeviceId = GetDeviceID();

		// After unlinking, the session is dropped and the same device ID logs in again; since no
		// account holds it any more, CreateAccount makes a new guest.
		PlayFabClientAPI.UnlinkAndroidDeviceID(request, (UnlinkAndroidDeviceIDResult result) =>
		{
			InvalidatePlayfabSession();
			Login(_result, _error);
		}, _error);
	}

	private void OnLogin(LoginResult result, Action<LoginResult> _result, Action<PlayFabError> _error)
	{
		PlayerAccount account = GameEngineSingleton<PlayerAccount>.Instance;
		GetPlayerCombinedInfoResultPayload payload = result.InfoResultPayload;

		// The title data names the game versions that may still play
		account.TitleDataReceived(payload.TitleData);
		// Without a Version block in title data, requiredGameVersion keeps its previous value.
		// Each value goes through GameEnginePlayerAccountAppSpecificData with the current required
		// version as its fallback.
		if (account.titleData.Version != null)
		{
			account.requiredGameVersion = GameEnginePlayerAccountAppSpecificData<string>.GetValue(account.titleData.Version.MinimumRequiredGameVersion, account.requiredGameVersion);
			account.recommendedGameVersion = GameEnginePlayerAccountAppSpecificData<string>.GetValue(account.titleData.Version.RecommendedGameVersion, account.requiredGameVersion);
		}
		account.invalidGameVersion = !GameEngineMisc.IsVersionGreaterOrEqual(account.requiredGameVersion);

		// A rejected version drops the session, so no event is written and neither the success
		// callback nor OnPlayerLogin runs. The error callback gets VersionNotFound with both
		// versions in its message.
		if (account.invalidGameVersion)
		{
			InvalidatePlayfabSession();
			if (_error != null)
			{
				_error(GeneratePlayfabError("Game version " + GameEngine.buildConfiguration.gameVersion + " is outdated, " + account.requiredGameVersion + " is required", PlayFabErrorCode.VersionNotFound));
			}
			return;
		}

		userLoggedIn = true;
		account.invalidSession = false;

		// The catalog comes first, so the items of the inventory are known when it arrives
		Action finishLogin = () =>
		{
			// The profile and economy are filled before OnTitleDataReceived, and the news and
			// notification requests are started. Then come the login event and the caller's
			// callback, with OnPlayerLogin last.
			UpdateProfile(account.userProfile, payload);
			account.OnTitleDataReceived();
			account.GetTitleNews();
			account.GetNotifications();

			Dictionary<string, object> eventArguments = new Dictionary<string, object>();
			eventArguments.Add("Reason", loginReason);
			eventArguments.Add("NewlyCreated", result.NewlyCreated);
			WritePlayerEvent("player_login", eventArguments);
			// A loginReason set by a caller covers one login only; it is reset here after being
			// reported.
			loginReason = "Login";

			if (_result != null)
			{
				_result(result);
			}

			GameEnginePlayerAccountLoginResult loginResult = new GameEnginePlayerAccountLoginResult();
			loginResult.newPlayerAccount = result.NewlyCreated;
			account.OnPlayerLogin(loginResult);
		};

		// A failed catalog update still finishes the login, using whatever catalog was cached
		// before.
		account.UpdateCatalog(finishLogin, (GameEnginePlayerAccountError error) =>
		{
			finishLogin();
		});
	}

	#endregion

	#region Account

	// Fills a profile from the account info; the local player's also gets the inventory and balances
	private void UpdateProfile(PlayerAccountProfile profile, GetPlayerCombinedInfoResultPayload payload)
	{
		// Each section is applied only when the payload carries it; a missing section leaves the
		// profile's old values.
		if (payload.AccountInfo != null)
		{
			profile.userAccountInfo = payload.AccountInfo;
			profile.userPlayerAccountID = payload.AccountInfo.PlayFabId;
			profile.userDisplayName = (payload.AccountInfo.TitleInfo != null) ? payload.AccountInfo.TitleInfo.DisplayName : null;
			if (string.IsNullOrEmpty(profile.userDisplayName))
			{
				// An empty title display name becomes "Guest_" plus the PlayFab ID, e.g.
				// "Guest_1A2B3C".
				profile.userDisplayName = "Guest_" + profile.userPlayerAccountID;
			}
		}

		if (payload.PlayerProfile != null && payload.PlayerProfile.Locations != null && payload.PlayerProfile.Locations.Count > 0)
		{
			// Only the first listed location sets the country code.
			profile.userCountryCode = payload.PlayerProfile.Locations[0].CountryCode.ToString();
		}

		if (payload.PlayerStatistics != null)
		{
			// The statistics and user data maps are replaced, not merged, so entries absent from
			// this payload are dropped.
			profile.userStatistics = new Dictionary<string, int>();
			foreach (StatisticValue statistic in payload.PlayerStatistics)
			{
				profile.userStatistics[statistic.StatisticName] = statistic.Value;
			}
		}

		if (payload.UserData != null)
		{
			profile.userData = new Dictionary<string, string>();
			foreach (KeyValuePair<string, UserDataRecord> entry in payload.UserData)
			{
				profile.userData[entry.Key] = entry.Value.Value;
			}
		}

		// For the local player, the inventory and balances go to PlayerAccount.UpdateLocalEconomy;
		// another player's profile keeps only the balances.
		if (profile.isLocalUser)
		{
			userIsGuest = string.IsNullOrEmpty(profile.userAccountInfo.Username) && !profile.IsFacebookAccount();
			GameEngineSingleton<PlayerAccount>.Instance.UpdateLocalEconomy(payload.UserInventory, payload.UserVirtualCurrency, payload.UserVirtualCurrencyRechargeTimes);
		}
		else if (payload.UserVirtualCurrency != null)
		{
			profile.userVirtualCurrency = payload.UserVirtualCurrency;
		}
	}

	public void UpdateAccountInfo(PlayerAccountProfile profile, Action<GetPlayerCombinedInfoResult> _result, Action<PlayFabError> _error)
	{
		GetPlayerCombinedInfoRequest request = new GetPlayerCombinedInfoRequest();
		request.PlayFabId = profile.userPlayerAccountID;
		// No title data here; only login needs it.
		request.InfoRequestParameters = GetInfoRequestParameters(false);

		PlayFabClientAPI.GetPlayerCombinedInfo(request, (GetPlayerCombinedInfoResult result) =>
		{
			UpdateProfile(profile, result.InfoResultPayload);

			if (_result != null)
			{
				_result(result);
			}
		}, _error);
	}

	// Attaches a Zendator ID (username, password and mail) to the account; its name becomes the player's name
	public void AddZendatorID(string userName, string password, string mail, Action<AddUsernamePasswordResult> _result, Action<PlayFabError> _error)
	{
		AddUsernamePasswordRequest request = new AddUsernamePasswordRequest();
		request.Username = userName;
		request.Password = password;
		request.Email = mail;

		// Three calls run in sequence: attach the credentials, set the display name to the
		// username, then refresh the local profile. Any failure goes to _error and stops the
		// chain, and the earlier steps are already done on the server. _result gets the first
		// call's result only after the refresh.
		PlayFabClientAPI.AddUsernamePassword(request, (AddUsernamePasswordResult result) =>
		{
			UpdateUserTitleDisplayNameRequest nameRequest = new UpdateUserTitleDisplayNameRequest();
			nameRequest.DisplayName = userName;

			PlayFabClientAPI.UpdateUserTitleDisplayName(nameRequest, (UpdateUserTitleDisplayNameResult nameResult) =>
			{
				UpdateAccountInfo(GameEngineSingleton<PlayerAccount>.Instance.userProfile, (GetPlayerCombinedInfoResult infoResult) =>
				{
					if (_result != null)
					{
						_result(result);
					}
				}, _error);
			}, _error);
		}, _error);
	}

	public void SendRecoveryMail(string mail, Action<SendAccountRecoveryEmailResult> _result, Action<PlayFabError> _error)
	{
		SendAccountRecoveryEmailRequest request = new SendAccountRecoveryEmailRequest();
		request.Email = mail;
		request.TitleId = GameEngine.buildConfiguration.titleID;

		PlayFabClientAPI.SendAccountRecoveryEmail(request, _result, _error);
	}

	public void UpdateUserData(Dictionary<string, string> data, string permission)
	{
		UpdateUserDataRequest request = new UpdateUserDataRequest();
		request.Data = data;
		// The permission name must match a UserDataPermission member such as "Public"; an unknown
		// name makes Enum.Parse throw before anything is sent.
		request.Permission = (UserDataPermission)Enum.Parse(typeof(UserDataPermission), permission);

		PlayFabClientAPI.UpdateUserData(request, (UpdateUserDataResult result) =>
		{
			// The local userData copy changes only after the server accepts the write. Failures
			// are only logged and the caller is not told.
			foreach (KeyValuePair<string, string> entry in data)
			{
				GameEngineSingleton<PlayerAccount>.Instance.userProfile.userData[entry.Key] = entry.Value;
			}
		}, (PlayFabError error) =>
		{
			Debug.LogWarning("GameEnginePlayerAccountPlayFab: UpdateUserData failed, " + error.GenerateErrorReport());
		});
	}

	public void GetUserReadOnlyData(List<string> keys, Action<Dictionary<string, UserDataRecord>> _result, Action<PlayFabError> _error)
	{
		GetUserDataRequest request = new GetUserDataRequest();
		request.Keys = keys;

		PlayFabClientAPI.GetUserReadOnlyData(request, (GetUserDataResult result) =>
		{
			if (_result != null)
			{
				_result(result.Data);
			}
		}, _error);
	}

	public void WritePlayerEvent(string eventName, Dictionary<string, object> body)
	{
		// Events raised before login, or after the session is invalidated, are dropped, not
		// queued.
		if (!userLoggedIn)
		{
			return;
		}

		WriteClientPlayerEventRequest request = new WriteClientPlayerEventRequest();
		request.EventName = eventName;
		request.Body = body;

		// Success is not reported; failures are only logged.
		PlayFabClientAPI.WritePlayerEvent(request, null, (PlayFabError error) =>
		{
			Debug.LogWarning("GameEnginePlayerAccountPlayFab: Event '" + eventName + "' failed, " + error.GenerateErrorReport());
		});
	}

	#endregion

	#region Cloud script

	public void ExecuteCloudScript(string methodName, Dictionary<string, object> arguments, Action<ExecuteCloudScriptResult> _result, Action<PlayFabError> _error)
	{
		ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest();
		request.FunctionName = methodName;
		// The caller's arguments are reshaped by PlayerAccount.ExecuteCloudScriptBuildArguments
		// before sending.
		request.FunctionParameter = GameEngineSingleton<PlayerAccount>.Instance.ExecuteCloudScriptBuildArguments(arguments);
		request.GeneratePlayStreamEvent = true;

		PlayFabClientAPI.ExecuteCloudScript(request, _result, _error);
	}

	#endregion

	#region Economy

	public void UpdateCatalogItems(Action _result, Action<PlayFabError> _error)
	{
		PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest(), (GetCatalogItemsResult result) =>
		{
			// Replaces the whole cached catalog with the server's.
			GameEngineSingleton<PlayerAccount>.Instance.catalogItems = result.Catalog;

			if (_result != null)
			{
				_result();
			}
		}, _error);
	}

	public void GetStore(string storeId, Action<GetStoreItemsResult> _result, Action<PlayFabError> _error)
	{
		GetStoreItemsRequest request = new GetStoreItemsRequest();
		request.StoreId = storeId;

		PlayFabClientAPI.GetStoreItems(request, _result, _error);
	}

	// Reads the inventory and balances from the server into the local profile
	public void UpdateUserInvectory(Action _result, Action<PlayFabError> _error)
	{
		PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), (GetUserInventoryResult result) =>
		{
			// The inventory and balances replace the local ones through UpdateLocalEconomy before
			// the callback runs.
			GameEngineSingleton<PlayerAccount>.Instance.UpdateLocalEconomy(result.Inventory, result.VirtualCurrency, result.VirtualCurrencyRechargeTimes);

			if (_result != null)
			{
				_result();
			}
		}, _error);
	}

	// Purchase with a virtual currency, at the price of the store or else of the catalog
	public void PurchaseItem(GameEngineItemDefinition itemDefinition, GameEngineStoreItemPrices prices, GameEngineStoreItem storeItem, Action<PurchaseItemResult> _result, Action<PlayFabError> _error)
	{
		PurchaseItemRequest request = new PurchaseItemRequest();
		request.ItemId = itemDefinition.itemID;
		// The expected currency and price go with the request, and PlayFab refuses the purchase
		// when they don't match. StoreId stays unset without a store, so the catalog price
		// applies.
		request.VirtualCurrency = prices.purchaseCurrencyID;
		request.Price = prices.purchasePrice;
		if (storeItem != null && storeItem.store != null)
		{
			request.StoreId = storeItem.store.storeID;
		}

		PlayFabClientAPI.PurchaseItem(request, (PurchaseItemResult result) =>
		{
			// The caller is told before the inventory refresh, so local balances may still be old
			// when it runs. The refresh reports neither success nor failure.
			if (_result != null)
			{
				_result(result);
			}

			// The server took the price, its balances replace the local ones
			UpdateUserInvectory(null, null);
		}, _error);
	}

	// The store's receipt is checked by the server before the purchase counts
	public void ValidateReceipt(GameEngineInAppPurchaseProductResult productResult, Action _result, Action<PlayFabError> _error)
	{
		ValidateGooglePlayPurchaseRequest request = new ValidateGooglePlayPurchaseRequest();
		request.ReceiptJson = productResult.receipt;
		request.Signature = productResult.signature;
		request.CurrencyCode = productResult.currencyCode;
		// The price is sent in hundredths of the currency unit, e.g. 2.5 becomes 250.
		request.PurchasePrice = (uint)(productResult.price * 100);

		PlayFabClientAPI.ValidateGooglePlayPurchase(request, (ValidateGooglePlayPurchaseResult result) =>
		{
			// On success the inventory is reread and _result waits for it. A failed reread goes to
			// _error even though the receipt was accepted.
			UpdateUserInvectory(_result, _error);
		}, _error);
	}

	public void ConsumeItem(GameEngineItemInstance instance, Action _result, Action<PlayFabError> _error)
	{
		ConsumeItemRequest request = new ConsumeItemRequest();
		request.ItemInstanceId = instance.instanceId;
		request.ConsumeCount = 1;

		PlayFabClientAPI.ConsumeItem(request, (ConsumeItemResult result) =>
		{
			// The local instance is updated only after the server confirms the use.
			instance.itemDefinition.ConsumeInstance(instance);

			if (_result != null)
			{
				_result();
			}
		}, _error);
	}

	#endregion

	#region Leaderboards, friends and news

	public void GetLeaderboardResetTime(string statisticName, Action<DateTime?> _result, Action<PlayFabError> _error)
	{
		GetLeaderboardAroundPlayerRequest request = new GetLeaderboardAroundPlayerRequest();
		request.StatisticName = statisticName;
		// One entry is enough because only NextReset is read; it is null when the statistic has no
		// reset.
		request.MaxResultsCount = 1;

		PlayFabClientAPI.GetLeaderboardAroundPlayer(request, (GetLeaderboardAroundPlayerResult result) =>
		{
			if (_result != null)
			{
				_result(result.NextReset);
			}
		}, _error);
	}

	public void GetFriendsList(Action<GetFriendsListResult> _result, Action<PlayFabError> _error, bool includeFacebookFriends)
	{
		GetFriendsListRequest request = new GetFriendsListRequest();
		request.IncludeFacebookFriends = includeFacebookFriends;

		PlayFabClientAPI.GetFriendsList(request, _result, _error);
	}

	// A friend is found by PlayFab ID, or else by the name they show
	public void AddFriend(string playerMatchString, Action _result, Action<PlayFabError> _error)
	{
		AddFriendRequest request = new AddFriendRequest();
		request.FriendPlayFabId = playerMatchString;

		Action<AddFriendResult> onAdded = (AddFriendResult result) =>
		{
			if (_result != null)
			{
				_result();
			}
		};

		PlayFabClientAPI.AddFriend(request, onAdded, (PlayFabError error) =>
		{
			// Only AccountNotFound falls back to a lookup by display name, and every other error
			// is passed on. The second attempt shares onAdded, and its error goes straight to
			// _error.
			if (error.Error != PlayFabErrorCode.AccountNotFound)
			{
				if (_error != null)
				{
					_error(error);
				}
				return;
			}

			AddFriendRequest requestByName = new AddFriendRequest();
			requestByName.FriendTitleDisplayName = playerMatchString;

			PlayFabClientAPI.AddFriend(requestByName, onAdded, _error);
		});
	}

	public void RemoveFriend(string playerID, Action _result, Action<PlayFabError> _error)
	{
		RemoveFriendRequest request = new RemoveFriendRequest();
		request.FriendPlayFabId = playerID;

		PlayFabClientAPI.RemoveFriend(request, (RemoveFriendResult result) =>
		{
			if (_result != null)
			{
				_result();
			}
		}, _error);
	}

	public void GetTitleNews(Action<GetTitleNewsResult> _result, Action<PlayFabError> _error)
	{
		GetTitleNewsRequest request = new GetTitleNewsRequest();
		// At most ten news items are requested.
		request.Count = 10;

		PlayFabClientAPI.GetTitleNews(request, _result, _error);
	}

	#endregion
}
