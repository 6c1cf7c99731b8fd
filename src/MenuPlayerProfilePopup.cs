/*
 * Popup that shows another player's profile, fetched by playerID. UpdateProfile hides the
 * add-friend button and shows a loading state. The fetch callback then shows the profile, or a
 * not-found state on error. For anyone other than the local player the button reappears: disabled
 * with a friend label if they are already a chat friend, otherwise wired to send a friend request
 * and add them as a chat friend on success.
 */
using PlayFab;
using UnityEngine;
using UnityEngine.UI;

public class MenuPlayerProfilePopup : Menu
{
	public override void Awake()
	{
		base.Awake();
	}

	public override void OnMenuOpen()
	{
		base.OnMenuOpen();
		this.UpdateProfile();
	}

	public override void OnMenuClosed()
	{
		base.OnMenuClosed();
	}

	public void OnBackClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		this.menuManager.PopMenu(false);
	}

	public void UpdateProfile()
	{
		this.buttonAddAsFriend.gameObject.SetActive(false);
		this.panelProfile.ShowLoading();
		GameEngineSingleton<PlayerAccount>.Instance.GetPlayerProfile(this.playerID, delegate(PlayerAccountProfile result)
		{
			if (result != null)
			{
				this.panelProfile.ShowProfile(result);
				if (this.playerID != GameEngineSingleton<PlayerAccount>.Instance.userProfile.userPlayerAccountID)
				{
					this.buttonAddAsFriend.gameObject.SetActive(true);
					if (GameEngineSingleton<NetworkManager>.Instance.GetChatFriend(this.playerID) != null)
					{
						this.buttonAddAsFriend.interactable = false;
						this.labelAddFriends.text = "好友";
					}
					else
					{
						this.buttonAddAsFriend.interactable = true;
						this.labelAddFriends.text = "添加为好友";
						// Listeners are cleared first because each refresh adds a new one; without
						// this, one click would send several requests.
						this.buttonAddAsFriend.onClick.RemoveAllListeners();
						this.buttonAddAsFriend.onClick.AddListener(delegate()
						{
							// The label shows progress, then request sent or failed. On failure
							// the button stays interactable, so the request can be retried.
							this.labelAddFriends.text = "添加...";
							GameEngineSingleton<PlayerAccount>.Instance.AddFriend(this.playerID, delegate()
							{
								this.buttonAddAsFriend.interactable = false;
								this.labelAddFriends.text = "请求已发出";
								GameEngineSingleton<NetworkManager>.Instance.AddChatFriend(this.playerID);
							}, delegate(PlayFabError a)
							{
								this.labelAddFriends.text = "失败";
							});
						});
					}
				}
			}
		}, delegate(GameEnginePlayerAccountError a)
		{
			this.panelProfile.ShowProfileNotFound();
		});
	}

	public PanelProfile panelProfile;

	/// <summary>
	/// Must be set before the menu opens, because OnMenuOpen fetches the profile with it.
	/// </summary>
	public string playerID;

	public Button buttonAddAsFriend;

	public Text labelAddFriends;
}
