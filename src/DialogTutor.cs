using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The tutorial's step dialog: its text lines appear one after another the first time a step is
/// shown and all at once when the step is shown again. The left button (back to menu) is only
/// offered when enableBackToMenuButton is set.
/// </summary>
public class DialogTutor : Dialog
{
	public List<string> texts;
	public bool alreadyShown = false;
	public bool enableBackToMenuButton = false;

	// Seconds between two lines while they appear (real time: the game may be slowed).
	public float lineDelay = 0.4f;

	public override void OnMenuOpen()
	{
		base.OnMenuOpen();

		if (panelButtonLeft != null) { panelButtonLeft.SetActive(enableBackToMenuButton); }

		if (texts == null || texts.Count == 0 || alreadyShown)
		{
			labelText.text = texts != null ? string.Join("\n", texts.ToArray()) : string.Empty;
		}
		else
		{
			StartCoroutine(ShowLines());
		}
	}

	IEnumerator ShowLines()
	{
		labelText.text = string.Empty;

		for (int i = 0; i < texts.Count; i++)
		{
			labelText.text += (i > 0 ? "\n" : string.Empty) + texts[i];

			yield return new WaitForSecondsRealtime(lineDelay);
		}
	}
}
