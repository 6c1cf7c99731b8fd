using System;
using UnityEngine;

/// <summary>
/// One quick-chat line: its text, sound and taunt animation, and the pack that unlocks it. The time
/// it was last used is kept in the storage, so recent lines come first.
/// </summary>
[Serializable]
public class Chat : ScriptableObject
{
	public string id;
	[Multiline]
	public string text;
	public AudioClip audioClip;
	public int animationIndex;
	public ChatDefinition itemPackDefinition;

	public DateTime lastUsed
	{
		get { return GameEngineSingleton<GameEngineStorage>.Instance.plist.getDate("ChatLastUsed_" + id, DateTime.MinValue); }
	}

	/// <summary>
	/// Records that the line was used now.
	/// </summary>
	public void Save()
	{
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setDate("ChatLastUsed_" + id, DateTime.Now);
	}
}
