using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message box with up to two buttons, made from a prefab for one use and pushed with PushMenu.
/// A button runs its handler with the dialog and then pops and destroys the dialog, unless
/// dontCloseOnButtonClick is set (the handler then pops it itself). A button whose label has no
/// text is hidden. Closing with back or cancel counts as the left or right button when
/// onCloseIsLeft or onCloseIsRight is set.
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
		RunLeftButton();

		if (!dontCloseOnButtonClick) { Close(); }
	}

	public void OnRightButtonClicked()
	{
		RunRightButton();

		if (!dontCloseOnButtonClick) { Close(); }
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

	// Pops the dialog if it is still on top (a handler may have shown another menu already) and
	// destroys it.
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
