/*
 * Serializable name-to-asset pairs, one for sprites and one for audio clips, that can be edited in
 * the inspector.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Assertions;

[Serializable]
public class MenuTitleNewsImages
{
	public string name;
	public Sprite sprite;

}

[Serializable]
public class MenuTitleNewsSounds
{
	public string name;
	public AudioClip audioClip;
}
