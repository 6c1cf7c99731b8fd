/*
 * Friends screen that rebuilds its list from the player account on every open. Each friend gets an
 * entry with a view-profile button and, for friends without a Facebook ID, a remove button, and is
 * registered as a chat friend. Rebuild is also the refresh path after adding or removing a friend,
 * connecting Facebook, or resuming the app. Gamepad navigation is rewired so Back leads down into
 * the first entry and the last entry leads down to Add. The menu listens to NetworkManager between
 * open and close so entries can refresh their online status.
 */
using UnityEngine;
using UnityEngine.UI;


using PlayFab;

//using GameEngine;

public class MenuFriends : Menu {

	public Button buttonBack;
	public Button buttonAdd;
	public Button buttonBackAddFriendPanel;
	public RectTransform panelAddFriend;
	public InputField inputUsername;
	public Text labelMessage;
	public MenuLoginZendator menuLogin;

	/// <summary>
	/// Last fetched list. It is null while a fetch is pending or after one fails, and then
	/// OnAddNewFriendSearch skips its duplicate check.
	/// </summary>
	private GameEnginePlayerAccountFriendsListResults friendsListResult = null;
	public FriendEntry prefabFriendEntry;
	public GameEngineScrollView scrollView;
	public ScrollRect scrollRect;
	public MenuPlayerProfilePopup menuProfilePopup;

	public RectTransform panelFacebook;
	public RectTransform panelFacebookInvite;
	public RectTransform panelSeperator;
	public Text textNoFriends;

	public override void Awake() {
		base.Awake();
	}

	public override void OnMenuOpened () {
		base.OnMenuOpened();
	}

	public override void OnMenuOpen() {
		base.OnMenuOpen();

		GameEngineSingleton<NetworkManager>.Instance.AddListener(this);

		labelMessage.text = string.Empty;
		panelAddFriend.gameObject.SetActive(false);

		Rebuild();
	}

	public virtual void Rebuild() {
		// Clear entry
		friendsListResult = null;
		textNoFriends.gameObject.SetActive(true);
		textNoFriends.text = "加载中...";
		GameEngineMisc.DestroyChildGameObjects(scrollRect.content.transform);		
		
		// Default navigation for an empty list; the success callback overwrites it when entries
		// exist.
		buttonBack.GetComponent<GameEngineFocusable>().SetNavigationDown(buttonAdd);
		buttonAdd.GetComponent<GameEngineFocusable>().SetNavigationUp(buttonBack);
		
		ShowSpinner();
		GameEngineSingleton<PlayerAccount>.Instance.GetFriendsList(
			(result) =>
			{
				int numFriends = 0;
				
				HideSpinner();
				foreach(GameEnginePlayerAccountFriendsListEntry friendEntry in result.entries){
					FriendEntry entry = null;
					++numFriends;
					entry = GameObject.Instantiate(prefabFriendEntry.gameObject, Vector3.zero, Quaternion.identity).GetComponent<FriendEntry>();
					entry.facebookID = friendEntry.facebookID;
					entry.playerID = friendEntry.playerID;
					entry.labelName.text = string.Empty + friendEntry.userDisplayName;
					entry.transform.SetParent(scrollRect.content, false);
					entry.chatFriend = GameEngineSingleton<NetworkManager>.Instance.AddChatFriend(entry.playerID);

					entry.UpdateProfile();
					
					entry.buttonViewProfile.onClick.AddListener(
						()=>{
							GameEngineSingleton<GameEngineAudio>.Instance.Click();
							
							// Each foreach iteration has its own friendEntry variable, so every
							// view-profile button opens its own friend's profile.
							menuProfilePopup.playerID = friendEntry.playerID;
							menuManager.PushMenu(menuProfilePopup);
						}
					);
					// Facebook-linked friends cannot be removed here; their remove button is
					// hidden.
					if(string.IsNullOrEmpty(entry.facebookID) == true)
						entry.buttonRemove.onClick.AddListener(() => {
							GameEngineSingleton<GameEngineAudio>.Instance.Click();
							
							ShowSpinner();
							GameEngineSingleton<PlayerAccount>.Instance.RemoveFriend(entry.playerID,
								() => {
									HideSpinner();
									GameEngineSingleton<NetworkManager>.Instance.RemoveChatFriend(entry.playerID);
									
									// Both success and failure rebuild the list so it matches the
									// account's current friends.
									Rebuild();
								},
								(PlayFabError error) => {
									HideSpinner();
									
									Rebuild();
								});
						});
					else
						entry.buttonRemove.gameObject.SetActive(false);

					entry.UpdateProfile();
				}
				friendsListResult = result;
				
				// With three entries, Back's down target is entry 0's view button and Add's up
				// target is entry 2's. With no entries, Add's up target is Back.
				if(scrollRect.content.childCount > 0) {
					buttonBack.GetComponent<GameEngineFocusable>().SetNavigationDown(scrollRect.content.GetChild(0).GetComponent<FriendEntry>().buttonViewProfile);
					scrollRect.content.GetChild(0).GetComponent<FriendEntry>().buttonViewProfile.GetComponent<GameEngineFocusable>().SetNavigationUp(buttonBack);
	
					buttonAdd.GetComponent<GameEngineFocusable>().SetNavigationUp(scrollRect.content.GetChild(scrollRect.content.childCount - 1).GetComponent<FriendEntry>().buttonViewProfile);
					scrollRect.content.GetChild(scrollRect.content.childCount - 1).GetComponent<FriendEntry>().buttonViewProfile.GetComponent<GameEngineFocusable>().SetNavigationDown(buttonAdd);
				}
				else {
					buttonAdd.GetComponent<GameEngineFocusable>().SetNavigationUp(buttonBack);
				}
				
				scrollView.Scroll(0);
				// With zero friends the message object stays visible with empty text; otherwise it
				// is hidden.
				if (numFriends == 0) {
					textNoFriends.text = "";
				} else {
					textNoFriends.gameObject.SetActive(false);
				}
			},
			(GameEnginePlayerAccountError error) => {
				textNoFriends.text = "";
				HideSpinner();
			}
		);
		
		// facebook panel
		if(GameEngineSingleton<PlayerAccount>.Instance.userProfile.IsFacebookAccount()) {
			panelFacebook.gameObject.SetActive(false);
			panelFacebookInvite.gameObject.SetActive(true);
			panelSeperator.gameObject.SetActive(true);
		}
		else {
			panelFacebook.gameObject.SetActive(true);
			panelSeperator.gameObject.SetActive(true);
			panelFacebookInvite.gameObject.SetActive(false);
		}
	}

	public void OnAddNewFriend() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
		
		panelAddFriend.gameObject.SetActive(true);
		GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = buttonBackAddFriendPanel.gameObject;
	}

	public void OnAddNewFriendSearch() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
		
		// Check if friend already added
		if(friendsListResult != null) {
			foreach(GameEnginePlayerAccountFriendsListEntry entry in friendsListResult.entries) {
				if(entry.playerID == inputUsername.text) {
					labelMessage.text = "已经是你的朋友";
					return;
				}
			}
		}
		
		ShowSpinner();
		// On success the panel closes and the list rebuilds; on any error the panel stays open
		// with the "user not found" message.
		GameEngineSingleton<PlayerAccount>.Instance.AddFriend(inputUsername.text,
			() => {
				HideSpinner();
				
				labelMessage.text = string.Empty;
				panelAddFriend.gameObject.SetActive(false);
				
				Rebuild();
			},
			(PlayFabError a) => {
				HideSpinner();
				labelMessage.text = "找不到用户";
			});
	}

	public void OnAddNewFriendClose() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
		
		panelAddFriend.gameObject.SetActive(false);
	}

	public override void OnMenuClose() {
		base.OnMenuClose();

		GameEngineSingleton<NetworkManager>.Instance.RemoveListener(this);
	}

	public void OnBackClicked() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click(true);
		
		// Back first closes the add-friend panel if it is open, and leaves the menu only when it
		// is already closed.
		if(panelAddFriend.gameObject.activeSelf == true)
			panelAddFriend.gameObject.SetActive(false);
		else
			menuManager.BackMenu();
	}

	public override void OnChatOnlineStatusChanged(GameEngineChatFriend friend) {
		// Every entry refreshes, whichever friend's status changed.
		foreach(Transform child in scrollRect.content) {
			FriendEntry entry = child.GetComponent<FriendEntry>();
			entry.UpdateOnlineStatus();
		}
	}

	public void OnConnectFacebook() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
		
		// The third argument starts the Facebook login on the login menu; the fifth closes the
		// add-friend panel and rebuilds the list.
		menuManager.PushMenu(menuLogin,
			null,
			() => {
				menuLogin.OnLoginFacebook();
			}, 
			null,
			() => {
				if(panelAddFriend.gameObject.activeSelf == true)
					panelAddFriend.gameObject.SetActive(false);
				
				Rebuild();
			});
	}

	public void OnApplicationPause(bool pause) {
		// On resume the list rebuilds only when this menu is open.
		if(pause == false) {
			if(IsOpen == true)
				Rebuild();
		}
	}

	public void OnInviteFacebookFriends() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
		
		GameEngineSingleton<PlayerAccount>.Instance.InviteFacebookFriends();
	}
}
