/*
 * Fills one player card either from passed values or from the last multiplayer result. Awake hides
 * the add-friend button, winner label, score panel and particles. Every Set overload ends in the
 * string-score version, which shows the name, rank, picture, an optional score and a country flag.
 * Set(bool, ...) builds the score text from the game profile's multiplayerResult. Winner shows or
 * hides the winner label and the particles together.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using PlayFab;
using PlayFab.ClientModels;

public class PlayerMatchPreviewNode : MonoBehaviour {

	public Text               labelName;
	public Image              imagePreview;
	public Text               labelWinner;
	public RankStatus         rankStatus;
	public Text               labelCoins;
	public Text               labelScore;
	public RectTransform      panelScore;
	public Image              imageCountry;
	public Button             buttonAddFriend;
	public Text               labelAddFriend;
	public ParticleSystem     particleStripes;
	
	public void Awake(){
		buttonAddFriend.gameObject.SetActive(false);
		labelWinner.gameObject.SetActive(false);
		panelScore.gameObject.SetActive(false);
		particleStripes.gameObject.SetActive(false);
	}

	public void Set(String name, int rank, Sprite profileImage, String countryCode){
		
		Set (name, rank, profileImage, countryCode, null);
		
	}
	
	public void Set(String name, int rank, Sprite profileImage, String countryCode, int score){
		
		Set (name, rank, profileImage, countryCode, score.ToString());
		
	}
	
	public void Set(String name, int rank, Sprite profileImage, String countryCode, String scoreText){
		
		labelName.text = name;
		rankStatus.SetRank (rank);
		imagePreview.sprite = profileImage;
		// A null score leaves the panel as it was, so after Awake it stays hidden; the no-score
		// overload relies on this.
		if(scoreText != null) {
			panelScore.gameObject.SetActive(true);
			labelScore.text = scoreText;
		}
		
		Sprite flag = GameEngineSingleton<GameProfile>.Instance.countryFlags.GetFlagForCountryCode(countryCode);
		// An unknown country code gives no flag, and the flag image is then hidden rather than
		// left showing an earlier sprite.
		if(flag == null){
			imageCountry.gameObject.SetActive(false);
		} else {
			imageCountry.gameObject.SetActive (true);
			imageCountry.sprite = flag;
		}
		
	}
	
	public void Set(bool opponent, bool showGiveUps = true, bool doRefund = false) {
		
		MultiplayerResult result = GameEngineSingleton<GameProfile>.Instance.multiplayerResult;

		if(opponent){
			string scoreText = string.Empty;
			// A refund shows "-" in place of any score.
			if(doRefund) {
				scoreText = "-";
			} else {
				scoreText = result.opponentScore.ToString();
				if(showGiveUps && result.reason == MultiplayerResult.Reason.GiveUpOpponent){
					scoreText += " (retired)";
				}
			}
			
			Set(result.oppponenName, result.opponentRank, result.opponentProfileImage, result.opponentCountry, scoreText);
			
			return;
		} else {
			string scoreText = string.Empty;
			if(doRefund) {
				scoreText = "-";
			} else {
				scoreText = result.score.ToString();
				// A disconnect takes precedence over retiring. With score 1200, reason GiveUpLocal
				// and disconnectedInGame set, the text is "1200 (disconnected)".
				if(showGiveUps){
					if(GameEngineSingleton<NetworkManager>.Instance.disconnectedInGame){
						scoreText += " (disconnected)";
					} else if(result.reason == MultiplayerResult.Reason.GiveUpLocal){
						scoreText += " (retired)";
					}
				}
			}
			
			Set(result.name, result.rank, result.profileImage, result.country, scoreText);
			
			return;
		}

	}

	public void Winner(bool isWinner ){
		labelWinner.gameObject.SetActive(isWinner);	
		particleStripes.gameObject.SetActive(isWinner);
	}
	
	

}
