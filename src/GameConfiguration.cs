/*
 * Serializable container for game settings, holding a single boolean.
 */
using UnityEngine;

[System.Serializable]
public class GameConfiguration
{
	public bool dummy;
}
