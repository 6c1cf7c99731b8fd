using System;
using System.Collections.Generic;

/// <summary>
/// A pack of quick-chat lines, unlocked (bought or rewarded) as one item.
/// </summary>
[Serializable]
public class ChatDefinition : ItemDefinition
{
	public List<Chat> chats;
}
