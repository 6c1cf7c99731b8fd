// Stand-in for the PlayFab SDK: the client models from D on (the A-C models come with the game in src/PlayFab/ClientModels).
using System;
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.ClientModels
{
	public enum EmailVerificationStatus { Unverified, Pending, Confirmed }
	public enum UserDataPermission { Private, Public }
	public enum CountryCode { AT, AU, BR, CA, CH, CN, DE, ES, FR, GB, IN, IT, JP, KR, MX, NL, PL, RU, SE, US }

	public class CatalogItem
	{
		public string ItemId, ItemClass, DisplayName, Description, CustomData;
		public Dictionary<string, uint> VirtualCurrencyPrices;
		public List<string> Tags;
		public CatalogItemConsumableInfo Consumable;
		public CatalogItemContainerInfo Container;
		public CatalogItemBundleInfo Bundle;
		public bool IsStackable;
	}

	public class ItemInstance
	{
		public string ItemId, ItemInstanceId, ItemClass, DisplayName, UnitCurrency;
		public uint UnitPrice;
		public DateTime? PurchaseDate, Expiration;
		public int? RemainingUses;
		public Dictionary<string, string> CustomData;
	}

	public class StoreItem
	{
		public string ItemId;
		public Dictionary<string, uint> VirtualCurrencyPrices;
		public object CustomData;
	}

	public class VirtualCurrencyRechargeTime { public int RechargeMax, SecondsToRecharge; public DateTime RechargeTime; }
	public class TradeInfo { }
	public class GenericServiceId { }

	public class UserAccountInfo
	{
		public string PlayFabId, Username;
		public DateTime Created;
		public UserTitleInfo TitleInfo;
		public UserPrivateAccountInfo PrivateInfo;
		public UserFacebookInfo FacebookInfo;
		public UserGoogleInfo GoogleInfo;
		public UserGameCenterInfo GameCenterInfo;
	}
	public class UserTitleInfo { public string DisplayName, AvatarUrl; public DateTime Created; public DateTime? FirstLogin, LastLogin; }
	public class UserPrivateAccountInfo { public string Email; }
	public class UserFacebookInfo { public string FacebookId; }
	public class UserGoogleInfo { public string GoogleId; }
	public class UserGameCenterInfo { public string GameCenterId; }

	public class UserDataRecord { public string Value; public DateTime LastUpdated; public UserDataPermission? Permission; }
	public class StatisticValue { public string StatisticName; public int Value; public uint Version; }
	public class StatisticModel { public string Name; public int Value; }
	public class LocationModel { public CountryCode? CountryCode; }
	public class PlayerProfileModel
	{
		public string PlayerId, DisplayName, AvatarUrl;
		public List<LocationModel> Locations;
		public List<StatisticModel> Statistics;
	}
	public class PlayerLeaderboardEntry { public string PlayFabId, DisplayName; public int Position, StatValue; public PlayerProfileModel Profile; }
	public class FriendInfo { public string FriendPlayFabId, TitleDisplayName, Username; public UserFacebookInfo FacebookInfo; public PlayerProfileModel Profile; }
	public class TitleNewsItem { public string NewsId, Title, Body; public DateTime Timestamp; }

	public class LogStatement
	{
		public string Level, Message;
		public override string ToString() => Level + ": " + Message;
	}
	public class ScriptExecutionError { public string Error, Message, StackTrace; }

	public class GetPlayerCombinedInfoRequestParams
	{
		public bool GetUserAccountInfo, GetUserInventory, GetUserVirtualCurrency, GetUserData, GetPlayerStatistics, GetTitleData, GetPlayerProfile;
	}
	public class GetPlayerCombinedInfoResultPayload
	{
		public UserAccountInfo AccountInfo;
		public List<ItemInstance> UserInventory;
		public Dictionary<string, int> UserVirtualCurrency;
		public Dictionary<string, VirtualCurrencyRechargeTime> UserVirtualCurrencyRechargeTimes;
		public Dictionary<string, UserDataRecord> UserData;
		public List<StatisticValue> PlayerStatistics;
		public Dictionary<string, string> TitleData;
		public PlayerProfileModel PlayerProfile;
	}

	public class LoginWithAndroidDeviceIDRequest : PlayFabRequestCommon
	{
		public string TitleId, AndroidDeviceId;
		public bool? CreateAccount;
		public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
	}
	public class LoginWithPlayFabRequest : PlayFabRequestCommon
	{
		public string TitleId, Username, Password;
		public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
	}
	public class LoginResult : PlayFabResultCommon
	{
		public string PlayFabId, SessionTicket;
		public bool NewlyCreated;
		public DateTime? LastLoginTime;
		public GetPlayerCombinedInfoResultPayload InfoResultPayload;
	}
	public class LinkAndroidDeviceIDRequest : PlayFabRequestCommon { public string AndroidDeviceId; public bool? ForceLink; }
	public class LinkAndroidDeviceIDResult : PlayFabResultCommon { }
	public class UnlinkAndroidDeviceIDRequest : PlayFabRequestCommon { public string AndroidDeviceId; }
	public class UnlinkAndroidDeviceIDResult : PlayFabResultCommon { }
	public class UpdateUserTitleDisplayNameRequest : PlayFabRequestCommon { public string DisplayName; }
	public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon { public string DisplayName; }
	public class SendAccountRecoveryEmailRequest : PlayFabRequestCommon { public string Email, TitleId; }
	public class SendAccountRecoveryEmailResult : PlayFabResultCommon { }
	public class GetPlayerCombinedInfoRequest : PlayFabRequestCommon { public string PlayFabId; public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }
	public class GetPlayerCombinedInfoResult : PlayFabResultCommon { public string PlayFabId; public GetPlayerCombinedInfoResultPayload InfoResultPayload; }
	public class UpdateUserDataRequest : PlayFabRequestCommon { public Dictionary<string, string> Data; public UserDataPermission? Permission; }
	public class UpdateUserDataResult : PlayFabResultCommon { }
	public class GetUserDataRequest : PlayFabRequestCommon { public List<string> Keys; public string PlayFabId; }
	public class GetUserDataResult : PlayFabResultCommon { public Dictionary<string, UserDataRecord> Data; }
	public class ExecuteCloudScriptRequest : PlayFabRequestCommon { public string FunctionName; public object FunctionParameter; public bool? GeneratePlayStreamEvent; }
	public class ExecuteCloudScriptResult : PlayFabResultCommon
	{
		public string FunctionName;
		public object FunctionResult;
		public List<LogStatement> Logs;
		public ScriptExecutionError Error;
	}
	public class PurchaseItemRequest : PlayFabRequestCommon { public string ItemId, VirtualCurrency, StoreId; public int Price; }
	public class PurchaseItemResult : PlayFabResultCommon { public List<ItemInstance> Items; }
	public class ValidateGooglePlayPurchaseRequest : PlayFabRequestCommon { public string ReceiptJson, Signature, CurrencyCode; public uint? PurchasePrice; }
	public class ValidateGooglePlayPurchaseResult : PlayFabResultCommon { }
	public class WriteClientPlayerEventRequest : PlayFabRequestCommon { public string EventName; public Dictionary<string, object> Body; }
	public class WriteEventResponse : PlayFabResultCommon { public string EventId; }
	public class GetUserInventoryRequest : PlayFabRequestCommon { }
	public class GetUserInventoryResult : PlayFabResultCommon
	{
		public List<ItemInstance> Inventory;
		public Dictionary<string, int> VirtualCurrency;
		public Dictionary<string, VirtualCurrencyRechargeTime> VirtualCurrencyRechargeTimes;
	}
	public class GetLeaderboardAroundPlayerRequest : PlayFabRequestCommon { public string StatisticName, PlayFabId; public int? MaxResultsCount; }
	public class GetLeaderboardAroundPlayerResult : PlayFabResultCommon { public List<PlayerLeaderboardEntry> Leaderboard; public DateTime? NextReset; public int Version; }
	public class GetLeaderboardResult : PlayFabResultCommon { public List<PlayerLeaderboardEntry> Leaderboard; public DateTime? NextReset; public int Version; }
	public class GetFriendsListRequest : PlayFabRequestCommon { public bool? IncludeFacebookFriends; }
	public class GetFriendsListResult : PlayFabResultCommon { public List<FriendInfo> Friends; }
	public class RemoveFriendRequest : PlayFabRequestCommon { public string FriendPlayFabId; }
	public class RemoveFriendResult : PlayFabResultCommon { }
	public class GetTitleNewsRequest : PlayFabRequestCommon { public int? Count; }
	public class GetTitleNewsResult : PlayFabResultCommon { public List<TitleNewsItem> News; }
	public class GetCatalogItemsRequest : PlayFabRequestCommon { }
	public class GetCatalogItemsResult : PlayFabResultCommon { public List<CatalogItem> Catalog; }
	public class GetStoreItemsRequest : PlayFabRequestCommon { public string StoreId; }
	public class GetStoreItemsResult : PlayFabResultCommon { public string StoreId; public List<StoreItem> Store; }
	public class UpdateAvatarUrlRequest : PlayFabRequestCommon { public string ImageUrl; }
	public class EmptyResponse : PlayFabResultCommon { }
}
