using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One friend in a friends list: name, picture and online state, with challenge, profile and
/// remove buttons wired by the list. An offline friend can be invited once.
/// </summary>
public class FriendEntry : MonoBehaviour
{
	public string playerID;
	public string facebookID;

	public Text labelName;
	public Text labelStatus;
	public Image imageProfile;
	public Image imageOnline;

	public Button buttonChallenge;
	public Text labelChallenge;
	public Button buttonViewProfile;
	public Button buttonRemove;

	[HideInInspector] public GameEngineChatFriend chatFriend;
	[HideInInspector] public bool invited = false;

	public bool IsOnline()
	{
		return chatFriend != null && chatFriend.onlineStatus > 0;
	}

	public void UpdateProfile()
	{
		if (!string.IsNullOrEmpty(facebookID))
		{
			GameEnginePlayerAccount<PlayerAccount>.GetUserFacebookAvatar(facebookID, (Sprite sprite) =>
			{
				// The row may be gone when the picture arrives.
				if (sprite != null && imageProfile != null)
				{
					imageProfile.sprite = sprite;
				}
			});
		}

		UpdateOnlineStatus();
	}

	public void UpdateOnlineStatus()
	{
		bool online = IsOnline();

		imageOnline.gameObject.SetActive(online);
		labelStatus.text = online ? "在线" : (invited ? "已邀请" : "离线");
		labelChallenge.text = online ? "挑战" : "邀请";

		// An invitation is sent once; the friend can be challenged when online.
		buttonChallenge.interactable = online || !invited;
	}
}
