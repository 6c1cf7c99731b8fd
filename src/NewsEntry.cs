using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the message center: the notification's header, title, text and picture, and a mark
/// while it is unread. Tapping the row raises onClicked.
/// </summary>
public class NewsEntry : MonoBehaviour
{
	public Action onClicked;

	public Text labelHeader;
	public Text labelTitle;
	public Text labelText;
	public Image image;
	public RectTransform panelUnread;

	[HideInInspector] public GameEnginePlayerAccountNotification notification;

	public void SetNotification(GameEnginePlayerAccountNotification notification_, MenuNotificationPopup popup)
	{
		notification = notification_;

		// The message center texts win over the popup texts.
		labelHeader.text = FirstOf(notification.MessageCenterHeader, notification.TopHeader, "通知");
		labelTitle.text = FirstOf(notification.MessageCenterTitle, notification.Title, string.Empty);
		labelText.text = FirstOf(notification.MessageCenterText, notification.Message, string.Empty);

		// Same picture order as the popup: item sprite, then a named sprite, then the download.
		Sprite sprite = notification.ItemDefinition != null ? notification.ItemDefinition.itemSprite : null;
		if (!string.IsNullOrEmpty(notification.Image) && popup != null && popup.images != null)
		{
			foreach (MenuTitleNewsImages i in popup.images)
			{
				if (i.name == notification.Image)
				{
					sprite = i.sprite;
					break;
				}
			}
		}
		if (notification.texture != null)
		{
			sprite = Sprite.Create(notification.texture, new Rect(0f, 0f, notification.texture.width, notification.texture.height), new Vector2(0.5f, 0.5f));
		}

		image.sprite = sprite;
		image.gameObject.SetActive(sprite != null);

		panelUnread.gameObject.SetActive(!notification.IsRead());
	}

	public void OnClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

		if (onClicked != null)
		{
			onClicked();
		}
	}

	static string FirstOf(string a, string b, string c)
	{
		return !string.IsNullOrEmpty(a) ? a : (!string.IsNullOrEmpty(b) ? b : c);
	}
}
