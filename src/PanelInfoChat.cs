/*
 * Fills a scroll list with one ChatMessage per chat of a ChatDefinition, ordered by text, and
 * titles the list with the definition's itemName. Rebuild calls Clean first, so messages from the
 * previous definition are destroyed before new ones are made, then scrolls back to the top.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class PanelInfoChat : MonoBehaviour
{
	public GameEngineScrollView scrollView;
	public ScrollRect scrollRect;
	public ChatMessage prefabChatMessage;
	public Text label;

	//======================================================================================================
	//======================================================================================================
	//======================================================================================================
	public virtual void Clean()
	{
		GameEngineMisc.DestroyChildGameObjects(scrollRect.content.transform);
	}

	//======================================================================================================
	//======================================================================================================
	//======================================================================================================
	public virtual void Rebuild(ChatDefinition item)
	{
		// Clean runs first; without it the new messages would be added below the old ones.
		Clean();

		// load all child chat items
		List<Chat> subChats = new List<Chat>(item.chats);

		// sort them alphabetically
		subChats.Sort((Chat x, Chat y) =>
		{
			// A copy is sorted, so item.chats keeps its own order; String.Compare uses the current
			// culture and puts null text before any string.
			return String.Compare(x.text, y.text);
		});


		// load
		foreach (Chat subItem in subChats)
		{
			// create an instance.
			ChatMessage newChat = null;
			{
				newChat = Instantiate(prefabChatMessage.gameObject, scrollRect.content, false).GetComponent<ChatMessage>();
				// Each row is forced to 30 units tall, whatever height the prefab has.
				newChat.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 30);
			}

			newChat.SetChat(subItem);
		}

		label.text = item.itemName;
        	// Scrolls only after all rows exist, so the list starts at its first message.
        	scrollView.Scroll(GameEngineScrollView.ScrollTo.Top, true);
	}    
}
