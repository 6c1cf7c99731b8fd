using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base of every menu the GameEngineMenuManager shows. Setting IsOpen opens or closes the menu:
/// opening activates the object at once and runs OnMenuOpen on the next frame and OnMenuOpened on
/// the frame after (where the open animation would end), so a caller can still fill the menu in
/// the statements that follow ShowMenu or PushMenu. Closing runs OnMenuClose and OnMenuClosed at
/// once and deactivates the object.
/// </summary>
public class GameEngineMenu : MonoBehaviour
{
	[Header("Menu")]
	public float openDelayTime = 0f;
	// Written to GameEngine.location on open, when set.
	public string location;

	[Header("Navigation")]
	public GameObject initialSelectedGameObject;
	public List<Selectable> initialSelectables;

	[HideInInspector] public GameEngineMenu previousMenu;
	[HideInInspector] public CanvasGroup _canvasGroup;
	[HideInInspector] public GameEngineMenuManager menuManager;
	[HideInInspector] public bool navigationJustEnabled;

	public System.Action onMenuOpen;
	public System.Action onMenuOpened;
	public System.Action onMenuClose;
	public System.Action onMenuClosed;

	[HideInInspector] public bool onMenuCloseCalled;
	[HideInInspector] public bool onMenuClosedCalled;

	private bool isOpen = false;
	private Coroutine opening = null;
	private GameObject selectedBeforePush = null;

	public bool IsClosing { get; set; }

	public bool IsOpen
	{
		get { return isOpen; }
		set
		{
			if (value)
			{
				// A second open of an open menu is ignored, e.g. the manager opening the menu
				// that a nested ShowMenu from OnMenuOpening already opened.
				if (isOpen) { return; }

				isOpen = true;
				IsClosing = false;
				onMenuCloseCalled = false;
				onMenuClosedCalled = false;

				if (menuManager == null) { menuManager = GameEngineMenuManager.menuManager; }

				gameObject.SetActive(true);

				if (!string.IsNullOrEmpty(location))
				{
					GameEngineSingleton<GameEngine>.Instance.location = location;
				}

				opening = StartCoroutine(Opening());
			}
			else
			{
				isOpen = false;

				if (opening != null)
				{
					StopCoroutine(opening);
					opening = null;
				}

				if (!onMenuCloseCalled) { _OnMenuClose(); }
				if (!onMenuClosedCalled) { _OnMenuClosed(); }
			}
		}
	}

	IEnumerator Opening()
	{
		yield return null;

		OnMenuOpen();
		if (onMenuOpen != null) { onMenuOpen(); }

		yield return null;

		opening = null;
		OnMenuOpened();
		if (onMenuOpened != null) { onMenuOpened(); }
	}


	// =================================================================================
	// = Lifecycle ===========================================================
	// =================================================================================

	public virtual void Awake()
	{
		_canvasGroup = GetComponent<CanvasGroup>();
		if (_canvasGroup == null) { _canvasGroup = gameObject.AddComponent<CanvasGroup>(); }

		if (menuManager == null) { menuManager = GameEngineMenuManager.menuManager; }
	}

	public virtual void Start()
	{
		if (menuManager == null) { menuManager = GameEngineMenuManager.menuManager; }
	}

	public virtual void Update()
	{
	}

	public virtual void LateUpdate()
	{
		// The flag holds for the frame in which navigation came back, so the key that closed the
		// menu on top does not also trigger this menu's key handlers.
		navigationJustEnabled = false;
	}

	public virtual void UpdateAutoplay()
	{
	}

	// Called by the manager before the menu opens (also before an open delay).
	public virtual void OnMenuOpening()
	{
	}

	public virtual void OnMenuOpen()
	{
	}

	public virtual void OnMenuOpened()
	{
	}

	// Called by the manager before IsOpen is set to false.
	public virtual void OnMenuClosing()
	{
	}

	public virtual void OnMenuClose()
	{
	}

	public virtual void OnMenuClosed()
	{
	}

	// Another menu is pushed on top of this one.
	public virtual void OnMenuPush()
	{
	}

	public virtual void OnMenuPushed()
	{
	}

	// The menu on top of this one is about to be popped.
	public virtual void OnMenuPop(GameEngineMenu top)
	{
	}

	// The menu on top of this one was popped; this menu is current again.
	public virtual void OnMenuPoped(GameEngineMenu popped = null)
	{
	}

	public void _OnMenuClose()
	{
		onMenuCloseCalled = true;

		OnMenuClose();
		if (onMenuClose != null) { onMenuClose(); }
	}

	public void _OnMenuClosed()
	{
		onMenuClosedCalled = true;

		OnMenuClosed();
		IsClosing = false;

		gameObject.SetActive(false);

		// Last, so the action may open this menu again.
		if (onMenuClosed != null) { onMenuClosed(); }
	}


	// =================================================================================
	// = Navigation ===========================================================
	// =================================================================================

	// The focus leaves this menu, so that the manager's Update gives it to the menu pushed on top.
	public void DisableNavigation()
	{
		selectedBeforePush = GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject;
		GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = null;
		navigationJustEnabled = false;
	}

	public void EnableNavigation()
	{
		navigationJustEnabled = true;

		// Focus goes back to where it was; with nothing to restore the manager's Update focuses the
		// initial selectable.
		if (selectedBeforePush != null && selectedBeforePush.activeInHierarchy)
		{
			GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = selectedBeforePush;
		}
		selectedBeforePush = null;
	}

	public void FocusInitialSelectable()
	{
		if (initialSelectedGameObject != null && initialSelectedGameObject.activeInHierarchy)
		{
			GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = initialSelectedGameObject;
			return;
		}

		if (initialSelectables != null)
		{
			foreach (Selectable selectable in initialSelectables)
			{
				if (selectable != null && GameEngineFocusable.IsSelectable(selectable))
				{
					GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = selectable.gameObject;
					return;
				}
			}
		}
	}

	public void RemoveInitialSelectable(Selectable selectable)
	{
		if (selectable != null && initialSelectables != null)
		{
			initialSelectables.Remove(selectable);
		}
	}

	public bool IsInteractable()
	{
		return _canvasGroup == null || _canvasGroup.interactable;
	}


	// =================================================================================
	// = Spinner and notifications ===========================================================
	// =================================================================================

	public virtual bool IsSpinnerActive()
	{
		return false;
	}

	// Any open menu waiting on a spinner (a server call in progress).
	public static bool IsAnySpinnerActive()
	{
		foreach (Object menu in FindObjectsOfType(typeof(GameEngineMenu)))
		{
			if (((GameEngineMenu)menu).IsSpinnerActive()) { return true; }
		}
		return false;
	}

	// A notification popup or an incoming challenge is on screen.
	public bool NotificationIsShown()
	{
		if (menuManager == null) { return false; }

		return (menuManager.menuNotificationPopup != null && menuManager.menuNotificationPopup.IsOpen) ||
			(menuManager.menuChallengeRequest != null && menuManager.menuChallengeRequest.IsOpen);
	}
}
