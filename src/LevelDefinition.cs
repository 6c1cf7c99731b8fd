/*
 * Level asset holding name, scene, start index, logo, sort order, free-ride lock and fee; disabled
 * exists only at runtime.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelDefinition : ScriptableObject
{
	public string levelName;

	public int levelStartPositionIndex;

	public string sceneName;

	public Sprite logo;

	public int sortNo;

	public int lockRankFreeRide;

	public bool isFreeRideLevel;

	public int fee;

	[NonSerialized]
	public bool disabled;
}
