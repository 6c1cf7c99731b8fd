using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One quick chat line in a list (the HUD's chat panel, a chat pack's contents). Locked lines are
/// shown with a lock.
/// </summary>
public class ChatMessage : MonoBehaviour
{
	public Text labelText;
	public RectTransform panelLocked;

	[HideInInspector] public Chat chat;

	public void SetChat(Chat chat_)
	{
		chat = chat_;

		labelText.text = chat.text;
		panelLocked.gameObject.SetActive(chat.itemPackDefinition != null && !chat.itemPackDefinition.unlocked);
	}
}
