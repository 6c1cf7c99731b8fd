/*
 * Account screen that shows the local player's profile with buttons to link a Zendator ID, unlink
 * it, or link Facebook. While open it subscribes to the login and account-info events so that any
 * update repaints it, and it unsubscribes on close. Opening also requests fresh account data and
 * repaints at once. Both link actions push menuLoginZendator; the Facebook one passes callbacks
 * that start its Facebook login and later reset the Facebook button.
 */
using PlayFab;
using UnityEngine;
using UnityEngine.UI;

public class MenuPlayerProfile : Menu
{
	public override void Awake()
	{
		base.Awake();
	}

	public override void OnMenuOpen()
	{
		base.OnMenuOpen();
		GameEnginePlayerAccount<PlayerAccount>.onPlayerLogin += this.OnPlayerLogin;
		GameEnginePlayerAccount<PlayerAccount>.onAccountInfoUpdated += this.UpdateProfile;
		GameEngineSingleton<PlayerAccount>.Instance.UpdateAccountData(null, null);
		this.UpdateProfile();
	}

	public override void OnMenuClosed()
	{
		// These must mirror the subscriptions in OnMenuOpen. The events are static, so a missed
		// removal would keep this closed menu receiving them.
		GameEnginePlayerAccount<PlayerAccount>.onPlayerLogin -= this.OnPlayerLogin;
		GameEnginePlayerAccount<PlayerAccount>.onAccountInfoUpdated -= this.UpdateProfile;
		base.OnMenuClosed();
	}

	public void OnBackClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		this.menuManager.BackMenu();
	}

	public void OnPlayerLogin()
	{
		this.HideSpinner();
		this.UpdateProfile();
	}

	public void UpdateProfile()
	{
		this.panelProfile.ShowProfile(GameEngineSingleton<PlayerAccount>.Instance.userProfile);
		// Guests get the link button with Facebook hidden. Signed-in users get the unlink button,
		// and Facebook only when the build supports the SDK and the profile is not already a
		// Facebook account.
		if (GameEngineSingleton<PlayerAccount>.Instance.IsGuest())
		{
			this.buttonLinkToFacebook.gameObject.SetActive(false);
			this.buttonLinkZendatorID.gameObject.SetActive(true);
			this.buttonUnlinkZendatorID.gameObject.SetActive(false);
			this.labelHint.text = string.Empty;
		}
		else
		{
			this.buttonLinkZendatorID.gameObject.SetActive(false);
			this.buttonUnlinkZendatorID.gameObject.SetActive(true);
			this.labelHint.text = string.Empty;
			if (!GameEngine.buildConfiguration.isFacebookSDKSupported)
			{
				this.buttonLinkToFacebook.gameObject.SetActive(false);
			}
			else if (GameEngineSingleton<PlayerAccount>.Instance.userProfile.IsFacebookAccount())
			{
				this.buttonLinkToFacebook.gameObject.SetActive(false);
			}
			else
			{
				this.buttonLinkToFacebook.gameObject.SetActive(true);
			}
		}
		// Pending purchases are processed on every repaint, including repaints from the account
		// events.
		GameEngineSingleton<GameEngineInAppPurchase>.Instance.ProcessPendingPurchases();
	}

	public void OnLinkZendatorID()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		this.menuManager.PushMenu(this.menuLoginZendator, null, null, null, null);
	}

	public void OnUnlinkZendatorID()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		base.ShowSpinner(null, -1f);
		// Only the error callback hides the spinner. OnPlayerLogin also hides it when a login
		// event arrives.
		GameEngineSingleton<PlayerAccount>.Instance.LogOut(delegate(GameEnginePlayerAccountLogOutResult result)
		{
		}, delegate(GameEnginePlayerAccountError a)
		{
			this.HideSpinner();
		});
	}

	/// <summary>
	/// Returning from a pushed menu, such as the login menu, repaints the profile.
	/// </summary>
	public override void OnMenuPoped(GameEngineMenu popedMenu = null)
	{
		base.OnMenuPoped(popedMenu);
		this.UpdateProfile();
	}

	public void OnLinkToFacebook()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		this.menuManager.PushMenu(this.menuLoginZendator, null, delegate
		{
			this.menuLoginZendator.OnLoginFacebook();
		}, null, delegate
		{
			if (GameEngineSingleton<PlayerAccount>.Instance.userProfile.IsFacebookAccount())
			{
				this.buttonLinkToFacebook.gameObject.SetActive(false);
			}
			else
			{
				this.buttonLinkToFacebook.gameObject.SetActive(true);
			}
		});
	}

	public MenuLoginZendator menuLoginZendator;

	public Button buttonLinkToFacebook;

	public Button buttonLinkZendatorID;

	public Button buttonUnlinkZendatorID;

	public Text labelHint;

	public PanelProfile panelProfile;
}
