using System;
using UnityEngine;

/// <summary>
/// Asset describing one game mode: the suffix added to event names and the badge shown on event
/// nodes.
/// </summary>
[Serializable]
public class GameModeDefinition : ScriptableObject
{
	public GameMode gameMode;

	public string suffix;

	public Sprite gameModeBadge;
}
