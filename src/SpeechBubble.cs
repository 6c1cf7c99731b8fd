using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A player's speech bubble in the HUD (quick chat, "I give up!"): shows a text for some seconds.
/// </summary>
public class SpeechBubble : MonoBehaviour
{
	public RectTransform panelBubble;
	public Text labelText;

	public void Awake()
	{
		panelBubble.gameObject.SetActive(false);
	}

	public void Show(string text, float seconds = 3f)
	{
		labelText.text = text;
		panelBubble.gameObject.SetActive(true);

		CancelInvoke("Hide");
		Invoke("Hide", seconds);
	}

	public void Hide()
	{
		CancelInvoke("Hide");
		panelBubble.gameObject.SetActive(false);
	}
}
