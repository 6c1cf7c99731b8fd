/*
 * Asset describing one event: mode, level, logo, coin prize and fee, XP rewards, ordering and rank
 * lock.
 */
using UnityEngine;

[System.Serializable]
public class EventDefinition : ScriptableObject
{
	public string eventID;
	public string eventName;
	public GameMode eventGameMode;
	public Sprite spriteLogo;

	public int prize; // In coins
	public int fee; // In coins
	public int xpLose;
	public int xpWin;
	public int sortNo;
	public Color color;
	public bool joinedLobby;
	public LevelDefinition levelDefinition;
	public int lockRank;
	/// <summary>
	/// Kept out of serialization, so it is never stored in the asset.
	/// </summary>
	[System.NonSerialized]
	public bool disabled = false;
	public string promotionText = string.Empty;
	public string promotionTime = string.Empty;
}
