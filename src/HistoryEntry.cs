using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fills one match-history row from a result code and two scores, and loads the player's avatar
/// from avatarURL into imageProfile.
/// </summary>
public class HistoryEntry : MonoBehaviour
{
	public Color colorWin;
	public Color colorLose;
	public Color colorDraw;
	public Image imageBackground;
	public Text textResult;
	public Text labelName;
	public Image imageProfile;
	public string playerID;
	public string avatarURL;
	public Text labelScore;
	public Button buttonViewProfile;
	
	public void SetResult(int result, int score, int scoreOp)
	{
        // Always written, as "score : scoreOp", e.g. "3 : 1".
        labelScore.text = string.Empty + score + " : " + scoreOp;

        // 0 means loss, 1 draw and 2 win. Any other code leaves the background and result text as
        // they were.
        if (result == 0)
		{
			imageBackground.color = colorLose;
			textResult.text = "失败";
		}

		if (result == 1)
		{
			imageBackground.color = colorDraw;
			textResult.text = "平局";
		}

		if (result == 2)
		{
			imageBackground.color = colorWin;
			textResult.text = "胜利";
		}
	}

	public void UpdateProfile()
	{
		if (avatarURL != null)
		{
			// The avatar arrives in a callback, so the sprite is set only when a sprite came back
			// and imageProfile is still assigned.
			GameEnginePlayerAccount<PlayerAccount>.GetAvatarFromURL(avatarURL, result =>
			{
				if (result != null && imageProfile != null)
				{
					imageProfile.sprite = result;
				}
			});
		}
	}
}
