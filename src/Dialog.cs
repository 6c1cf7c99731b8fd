using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message box with up to two buttons, made from a prefab for one use and pushed with PushMenu.
/// A button pops and destroys the dialog and then runs its handler with it, unless
/// dontCloseOnButtonClick is set (the handler then pops it itself). Popping first makes the menu
/// under the dialog current again, so a handler that shows another menu closes that one rather
/// than leaving it on the manager's push stack. A button whose label has no text is hidden.
/// Closing with back or cancel counts as the left or right button when onCloseIsLeft or
/// onCloseIsRight is set.
/// </summary>
public class Dialog : Menu
{
	public Text labelHeader;
	public Text labelTitle;
	public Text labelText;
	public Text labelButtonLeft;
	public Text labelButtonRight;

	public GameObject panelButtonLeft;
	public GameObject panelButtonRight;

	public System.Action<Dialog> onLeftButton;
	public System.Action<Dialog> onRightButton;

	public bool onCloseIsLeft = false;
	public bool onCloseIsRight = false;
	public bool dontCloseOnButtonClick = false;

	public override void OnMenuOpen()
	{
		base.OnMenuOpen();

		if (panelButtonLeft != null) { panelButtonLeft.SetActive(labelButtonLeft != null && !string.IsNullOrEmpty(labelButtonLeft.text)); }
		if (panelButtonRight != null) { panelButtonRight.SetActive(labelButtonRight != null && !string.IsNullOrEmpty(labelButtonRight.text)); }
	}

	public void OnLeftButtonClicked()
	{
		if (!dontCloseOnButtonClick) { Close(); }

		RunLeftButton();
	}

	public void OnRightButtonClicked()
	{
		if (!dontCloseOnButtonClick) { Close(); }

		RunRightButton();
	}

	// Back button or cancel key.
	public void OnCloseClicked()
	{
		if (onCloseIsLeft)
		{
			OnLeftButtonClicked();
		}
		else if (onCloseIsRight)
		{
			OnRightButtonClicked();
		}
		else
		{
			Close();
		}
	}

	protected virtual void RunLeftButton()
	{
		if (onLeftButton != null) { onLeftButton(this); }
	}

	protected virtual void RunRightButton()
	{
		if (onRightButton != null) { onRightButton(this); }
	}

	// Pops the dialog if it is still on top and destroys it (at the end of the frame, so the
	// handler still gets it).
	void Close()
	{
		CancelInvoke();

		if (IsOpen && menuManager != null && menuManager.CurrentMenu == this)
		{
			menuManager.PopMenu();
		}

		Destroy(gameObject);
	}
}
