using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bubble in the HUD announcing a reward item unlocked during the run. The HUD shows one bubble
/// at a time; when this one is done it clears HUD.activeRewardBubble and destroys itself.
/// </summary>
public class RewardBubble : MonoBehaviour
{
	public Image image;
	public Text labelName;
	public Text labelDescription;
	public AudioClip audioClip;
	public float showTime = 3f;

	[HideInInspector] public GameEngineItemDefinition rewardItem;

	public void Show()
	{
		if (rewardItem != null)
		{
			image.sprite = rewardItem.itemSprite;
			labelName.text = rewardItem.itemName;
			labelDescription.text = rewardItem.itemDescription;
		}

		if (audioClip != null)
		{
			GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(audioClip, true);
		}

		Invoke("Done", showTime);
	}

	public void Done()
	{
		HUD hud = Global.global != null ? Global.global.hud : null;
		if (hud != null && hud.activeRewardBubble == this)
		{
			hud.activeRewardBubble = null;
		}

		Destroy(gameObject);
	}
}
