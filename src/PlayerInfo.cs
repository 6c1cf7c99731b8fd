/*
 * Scene references for one player's in-game panel: score, name, time, rank, profile and flag
 * images, and a speech bubble. teamColor is hidden from the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerInfo : MonoBehaviour {


	public Text labelScore;
	public Text labelName;
	public Text labelTime;
	public RankStatus rankStatus;
	public Image imageProfile;
	public Image connectIssue;
	public SpeechBubble speechBubble;
	public Image imageScore;
	public Image imageCountryFlag;
	[HideInInspector]
	public Color teamColor;
	

}
