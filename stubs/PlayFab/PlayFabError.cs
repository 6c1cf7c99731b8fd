// Stand-in for the PlayFab SDK: PlayFabError, PlayFabErrorCode, PlayFabSharedSettings and the shared model bases.
using System.Collections.Generic;

namespace PlayFab
{
	public enum PlayFabErrorCode
	{
		Success, InvalidParams, AccountNotFound, AccountBanned, InvalidUsernameOrPassword, InvalidEmailAddress,
		EmailAddressNotAvailable, InvalidUsername, InvalidPassword, UsernameNotAvailable, AccountAlreadyLinked,
		LinkedAccountAlreadyClaimed, AccountNotLinked, InvalidReceipt, ReceiptAlreadyUsed, ReceiptCancelled, ItemNotFound,
		InvalidVirtualCurrency, InsufficientFunds, NotAuthenticated, InvalidSessionTicket, StoreNotFound, NoUsesRemaining,
		UsersAlreadyFriends, CloudScriptAPIRequestError, NoMatchingCatalogItemForReceipt, ReceiptContainsMultipleInAppItems,
		ReceiptDoesNotContainInAppItems, InvalidBundleID, InvalidCurrencyCode, VersionNotFound, WrongPrice, WrongVirtualCurrency
	}

	public class PlayFabError
	{
		public PlayFabErrorCode Error;
		public string ErrorMessage;
		public Dictionary<string, List<string>> ErrorDetails;

		public string GenerateErrorReport() => ErrorMessage ?? Error.ToString();
	}
}

// The build configuration's PlayFab settings asset (outside any namespace, as in the SDK).
public class PlayFabSharedSettings : UnityEngine.ScriptableObject { }

namespace PlayFab.SharedModels
{
	public class PlayFabRequestCommon { }
	public class PlayFabResultCommon { }
}
