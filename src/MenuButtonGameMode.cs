using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A mode card on the mode menu (MenuGameMode). A plain card opens its menu (free ride, online
/// events); subclasses start their mode themselves. OnUpdate, run each time the mode menu opens,
/// enables the card again; a card that needs a logged in player is disabled without one.
/// </summary>
public class MenuButtonGameMode : MonoBehaviour
{
	public MenuGameMode menuGameMode;
	public Menu menu;
	public bool requiresLogin = false;
	public int autoPlayWeight = 1;

	[HideInInspector] public bool isEnabled = true;
	[HideInInspector] public GameProfile gameProfile;

	public virtual void Start()
	{
		gameProfile = GameEngineSingleton<GameProfile>.Instance;

		if (menuGameMode == null)
		{
			menuGameMode = GetComponentInParent<MenuGameMode>();
		}
	}

	public virtual void OnClicked()
	{
		if (!isEnabled)
		{
			return;
		}

		if (menu != null)
		{
			GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
			menuGameMode.menuManager.ShowMenu(menu);
		}
	}

	public virtual void OnUpdate()
	{
		EnableItem(true);

		if (requiresLogin && GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn() == false)
		{
			DisableItem();
		}
	}

	// The mode menu closes.
	public void OnClose()
	{
		CancelInvoke();
	}

	public void DisableItem()
	{
		EnableItem(false);
	}

	void EnableItem(bool enable)
	{
		isEnabled = enable;

		Button button = GetComponent<Button>();
		if (button != null)
		{
			button.interactable = enable;
		}
	}
}
