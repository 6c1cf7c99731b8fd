using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A dialog with an image. Its button handlers take the DialogTextAndImage itself.
/// </summary>
public class DialogTextAndImage : Dialog
{
	public Image image;

	public new System.Action<DialogTextAndImage> onLeftButton;
	public new System.Action<DialogTextAndImage> onRightButton;

	protected override void RunLeftButton()
	{
		if (onLeftButton != null) { onLeftButton(this); }
	}

	protected override void RunRightButton()
	{
		if (onRightButton != null) { onRightButton(this); }
	}
}
