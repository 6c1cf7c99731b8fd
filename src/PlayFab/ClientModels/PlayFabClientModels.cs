/*
 * Serializable data classes for PlayFab client calls. Request classes derive from
 * PlayFabRequestCommon and hold the fields a caller fills in. Result classes derive from
 * PlayFabResultCommon and hold the fields read back. Plain model classes such as CartItem are
 * nested inside them. No class has behaviour; every field is public and starts at its type's
 * default.
 */
using System;
using PlayFab.SharedModels;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    [Serializable]
    public class AcceptTradeRequest : PlayFab.SharedModels.PlayFabRequestCommon
    {
        public List<string> AcceptedInventoryInstanceIds;
        public string OfferingPlayerId;
        public string TradeId;
    }

    [Serializable]
    public class AcceptTradeResponse : PlayFab.SharedModels.PlayFabResultCommon
    {
        public TradeInfo Trade;
    }

    /// <summary>
    /// A plain model with no request or result base. AttributedAt is a non-nullable DateTime, so an
    /// unset value reads as DateTime.MinValue.
    /// </summary>
    [Serializable]
    public class AdCampaignAttributionModel
    {
        public DateTime AttributedAt;
        public string CampaignId;
        public string Platform;
    }

    /// <summary>
    /// The request has four alternative ways to name the friend. None is marked as required here,
    /// so which one to fill is left to the caller.
    /// </summary>
    [Serializable]
    public class AddFriendRequest : PlayFab.SharedModels.PlayFabRequestCommon
    {
        public string FriendEmail;
        public string FriendPlayFabId;
        public string FriendTitleDisplayName;
        public string FriendUsername;
    }

    [Serializable]
    public class AddFriendResult : PlayFab.SharedModels.PlayFabResultCommon
    {
        /// <summary>
        /// A bool rather than bool?, so a missing value reads as false.
        /// </summary>
        public bool Created;
    }

    [Serializable]
    public class AddGenericIDRequest : PlayFab.SharedModels.PlayFabRequestCommon
    {
        public GenericServiceId GenericId;
    }

    /// <summary>
    /// Empty result classes such as this one add no fields to PlayFabResultCommon.
    /// </summary>
    [Serializable]
    public class AddGenericIDResult : PlayFab.SharedModels.PlayFabResultCommon
    {
    }

    [Serializable]
    public class AddOrUpdateContactEmailRequest : PlayFab.SharedModels.PlayFabRequestCommon
    {
        public string EmailAddress;
    }

    [Serializable]
    public class AddOrUpdateContactEmailResult : PlayFab.SharedModels.PlayFabResultCommon
    {
    }

    [Serializable]
    public class AddSharedGroupMembersRequest : PlayFab.SharedModels.PlayFabRequestCommon
    {
        public List<string> PlayFabIds;
        public string SharedGroupId;
    }

    [Serializable]
    public class AddSharedGroupMembersResult : PlayFab.SharedModels.PlayFabResultCommon
    {
    }

    [Serializable]
    public class AddUsernamePasswordRequest : PlayFab.SharedModels.PlayFabRequestCommon
    {
        public string Email;
        public string Password;
        public string Username;
    }

    [Serializable]
    public class AddUsernamePasswordResult : PlayFab.SharedModels.PlayFabResultCommon
    {
        public string Username;
    }

    [Serializable]
    public class AddUserVirtualCurrencyRequest : PlayFab.SharedModels.PlayFabRequestCommon
    {
        /// <summary>
        /// Amount is a plain int, so a negative value can be represented; nothing in this model
        /// limits its range.
        /// </summary>
        public int Amount;
        public string VirtualCurrency;
    }

    [Serializable]
    public class AndroidDevicePushNotificationRegistrationRequest : PlayFab.SharedModels.PlayFabRequestCommon
    {
        public string ConfirmationMessage;
        public string DeviceToken;
        /// <summary>
        /// Nullable, so leaving it unset can be told apart from an explicit false.
        /// </summary>
        public bool? SendPushNotificationConfirmation;
    }

    [Serializable]
    public class AndroidDevicePushNotificationRegistrationResult : PlayFab.SharedModels.PlayFabResultCommon
    {
    }

    [Serializable]
    public class AttributeInstallRequest : PlayFab.SharedModels.PlayFabRequestCommon
    {
        public string Adid;
        public string Idfa;
    }

    [Serializable]
    public class AttributeInstallResult : PlayFab.SharedModels.PlayFabResultCommon
    {
    }

    [Serializable]
    public class CancelTradeRequest : PlayFab.SharedModels.PlayFabRequestCommon
    {
        public string TradeId;
    }

    [Serializable]
    public class CancelTradeResponse : PlayFab.SharedModels.PlayFabResultCommon
    {
        public TradeInfo Trade;
    }

    [Serializable]
    public class CartItem
    {
        public string Description;
        public string DisplayName;
        public string ItemClass;
        public string ItemId;
        public string ItemInstanceId;
        /// <summary>
        /// All three price maps use uint values, so amounts cannot be negative. Each map starts
        /// null until assigned.
        /// </summary>
        public Dictionary<string, uint> RealCurrencyPrices;
        public Dictionary<string, uint> VCAmount;
        public Dictionary<string, uint> VirtualCurrencyPrices;
    }

    [Serializable]
    public class CatalogItemBundleInfo
    {
        public List<string> BundledItems;
        public List<string> BundledResultTables;
        public Dictionary<string, uint> BundledVirtualCurrencies;
    }

    [Serializable]
    public class CatalogItemConsumableInfo
    {
        /// <summary>
        /// UsageCount and UsagePeriod are nullable uint, so null means unset rather than zero.
        /// </summary>
        public uint? UsageCount;
        public uint? UsagePeriod;
        public string UsagePeriodGroup;
    }

    [Serializable]
    public class CatalogItemContainerInfo
    {
        public List<string> ItemContents;
        public string KeyItemId;
        public List<string> ResultTableContents;
        public Dictionary<string, uint> VirtualCurrencyContents;
    }

    [Serializable]
    public class CharacterInventory
    {
        public string CharacterId;
        public List<ItemInstance> Inventory;
    }

    [Serializable]
    public class CharacterLeaderboardEntry
    {
        public string CharacterId;
        public string CharacterName;
        public string CharacterType;
        public string DisplayName;
        public string PlayFabId;
        public int Position;
        public int StatValue;
    }

    [Serializable]
    public class CharacterResult : PlayFab.SharedModels.PlayFabResultCommon
    {
        public string CharacterId;
        public string CharacterName;
        public string CharacterType;
    }

    [Serializable]
    public class CollectionFilter
    {
        /// <summary>
        /// Each filter entry wraps a string-to-string dictionary in
        /// Container_Dictionary_String_String rather than holding the dictionary directly in the
        /// list.
        /// </summary>
        public List<Container_Dictionary_String_String> Excludes;
        public List<Container_Dictionary_String_String> Includes;
    }

    [Serializable]
    public class ConfirmPurchaseRequest : PlayFab.SharedModels.PlayFabRequestCommon
    {
        public string OrderId;
    }

    [Serializable]
    public class ConfirmPurchaseResult : PlayFab.SharedModels.PlayFabResultCommon
    {
        public List<ItemInstance> Items;
        public string OrderId;
        /// <summary>
        /// A non-nullable DateTime, so it reads as DateTime.MinValue if never set.
        /// </summary>
        public DateTime PurchaseDate;
    }

    [Serializable]
    public class ConsumeItemRequest : PlayFab.SharedModels.PlayFabRequestCommon
    {
        public string CharacterId;
        /// <summary>
        /// A plain int count of uses to consume; no range check is made in this model.
        /// </summary>
        public int ConsumeCount;
        public string ItemInstanceId;
    }

    [Serializable]
    public class ConsumeItemResult : PlayFab.SharedModels.PlayFabResultCommon
    {
        public string ItemInstanceId;
        public int RemainingUses;
    }

    [Serializable]
    public class ContactEmailInfoModel
    {
        public string EmailAddress;
        public string Name;
        /// <summary>
        /// A nullable enum, so an absent status stays null instead of taking the enum's first
        /// value.
        /// </summary>
        public EmailVerificationStatus? VerificationStatus;
    }

    [Serializable]
    public class Container_Dictionary_String_String
    {
        /// <summary>
        /// Holds one dictionary so it can sit inside the Includes and Excludes lists of
        /// CollectionFilter.
        /// </summary>
        public Dictionary<string, string> Data;
    }

    [Serializable]
    public class CreateSharedGroupRequest : PlayFab.SharedModels.PlayFabRequestCommon
    {
        public string SharedGroupId;
    }

    [Serializable]
    public class CreateSharedGroupResult : PlayFab.SharedModels.PlayFabResultCommon
    {
        public string SharedGroupId;
    }

}
