/*
 * Serializable league data: rank bounds, icon, name and achievement index.
 */
using System;
using UnityEngine;

[Serializable]
public class League
{
	public int rankFrom;

	public int rankTo;

	public Sprite sprite;

	public string name;

	public int achievementIndex;
}
