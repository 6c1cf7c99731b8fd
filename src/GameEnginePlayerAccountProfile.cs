/*
 * Holds one player's account state as loaded from PlayFab and answers which login providers are
 * linked to it. Reset, run from the constructor, gives every collection a fresh empty instance and
 * sets the picture back to the default, so the collections start out non-null. The ID methods read
 * different sources depending on isLocalUser: the local user's linked-account info, or, for other
 * players, only a FacebookID entry in userData. The Is…Account checks build on those IDs, and
 * IsRegisteredAccount is true when any of them holds.
 */
using ExitGames.Client.Photon;
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;
using UnityEngine;

public class GameEnginePlayerAccountProfile
{
	public bool isLocalUser;

	public string userDisplayName;

	public string userPlayerAccountID;

	public Sprite userProfilePicture;

	public string userCountryCode;

	public UserAccountInfo userAccountInfo;

	public Dictionary<string, int> userVirtualCurrency;

	public Dictionary<string, VirtualCurrencyRechargeTime> userVirtualCurrencyRechargeTimes;

	public Dictionary<string, int> userStatistics;

	public Dictionary<string, string> userData;

	public List<ItemInstance> userInventory;

	public List<PlayerAccountRewards> grantedRewardItems;

	public GameEnginePlayerAccountProfile(bool _isLocalUser = false)
	{
		this.isLocalUser = _isLocalUser;
		// isLocalUser must be set before Reset runs, because Reset reads it to decide on the
		// cached-picture lookup.
		this.Reset();
	}

	public void Reset()
	{
		this.grantedRewardItems = new List<PlayerAccountRewards>();
		this.userDisplayName = string.Empty;
		// The default picture is assigned first, and only afterwards is the local user's profile
		// handed to the cached-picture lookup.
		this.userProfilePicture = GameEngineSingleton<PlayerAccount>.Instance.userDefaultProfilePicture;
		if (this.isLocalUser)
		{
			GameEngineSingleton<PlayerAccount>.Instance.GetCachedProfilePicture(this);
		}
		// An empty UserAccountInfo has no linked-provider info, so the ID methods return null
		// until real account data replaces it.
		this.userAccountInfo = new UserAccountInfo();
		this.userVirtualCurrency = new Dictionary<string, int>();
		this.userVirtualCurrencyRechargeTimes = new Dictionary<string, VirtualCurrencyRechargeTime>();
		this.userStatistics = new Dictionary<string, int>();
		this.userData = new Dictionary<string, string>();
		this.userInventory = new List<ItemInstance>();
	}

	public string FacebookID()
	{
		if (this.isLocalUser)
		{
			// A missing, empty or "0" ID counts as not linked and yields null.
			if (this.userAccountInfo != null && this.userAccountInfo.FacebookInfo != null && !string.IsNullOrEmpty(this.userAccountInfo.FacebookInfo.FacebookId) && this.userAccountInfo.FacebookInfo.FacebookId != "0")
			{
				return this.userAccountInfo.FacebookInfo.FacebookId;
			}
			return null;
		}
		else
		{
			// Other players expose only a FacebookID entry in userData, and an empty value there
			// still makes IsFacebookAccount false.
			if (this.userData != null && this.userData.ContainsKey("FacebookID"))
			{
				return this.userData["FacebookID"];
			}
			return null;
		}
	}

	public string GooglePlayID()
	{
		if (this.isLocalUser)
		{
			if (this.userAccountInfo != null && this.userAccountInfo.GoogleInfo != null && !string.IsNullOrEmpty(this.userAccountInfo.GoogleInfo.GoogleId) && this.userAccountInfo.GoogleInfo.GoogleId != "0")
			{
				return this.userAccountInfo.GoogleInfo.GoogleId;
			}
			return null;
		}
		else
		{
			// Google Play links are known only for the local user.
			return null;
		}
	}

	public string GameCenterID()
	{
		if (this.isLocalUser)
		{
			if (this.userAccountInfo != null && this.userAccountInfo.GameCenterInfo != null && !string.IsNullOrEmpty(this.userAccountInfo.GameCenterInfo.GameCenterId) && this.userAccountInfo.GameCenterInfo.GameCenterId != "0")
			{
				return this.userAccountInfo.GameCenterInfo.GameCenterId;
			}
			return null;
		}
		else
		{
			return null;
		}
	}

	public bool IsFacebookAccount()
	{
		string text = this.FacebookID();
		return !string.IsNullOrEmpty(text);
	}

	public bool IsGooglePlayAccount()
	{
		string text = this.GooglePlayID();
		return !string.IsNullOrEmpty(text);
	}

	public bool IsGameCenterAccount()
	{
		string text = this.GameCenterID();
		return !string.IsNullOrEmpty(text);
	}

	public bool IsZendatorAccount()
	{
		// A Facebook-linked account is never counted as an Zendator account, even with an email set.
		if (this.IsFacebookAccount())
		{
			return false;
		}
		// Otherwise, a non-empty email in PrivateInfo marks the account as registered this way.
		return this.userAccountInfo != null && this.userAccountInfo.PrivateInfo != null && !string.IsNullOrEmpty(this.userAccountInfo.PrivateInfo.Email);
	}

	public bool IsRegisteredAccount()
	{
		// A remote player can pass only through userData's FacebookID or an email, because the
		// Google Play and Game Center IDs are always null for them.
		return this.IsFacebookAccount() || this.IsZendatorAccount() || this.IsGooglePlayAccount() || this.IsGameCenterAccount();
	}
}
