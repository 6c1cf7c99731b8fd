using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A menu's spinner overlay (Menu.ShowSpinner): a turning image and a text.
/// </summary>
public class PanelSpinner : MonoBehaviour
{
	public Text labelText;
	public RectTransform imageSpinner;

	public void Update()
	{
		// Half a turn a second, also while the game is paused.
		imageSpinner.Rotate(new Vector3(0f, 0f, -180f * Time.unscaledDeltaTime));
	}
}
