/*
 * Fires the onKeyDown event, and optionally the attached Button's onClick and a click sound, when
 * a configured key name or input action is pressed and every enabled gate passes. Awake caches the
 * parent menu, its CanvasGroup, the Selectable and the Button. On builds without keyboard support,
 * Awake also marks the handler to watch the Escape key when UICancel is configured. Start resolves
 * the snap scroll view used by the panel gate and looks up the menu again. Update calls Check
 * every frame, and Check tests the gates in order, returning at the first one that fails.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GameEngineKeyHandler : MonoBehaviour
{
	// CHECK
	public bool			onlyIfSelected				= true;
	public bool			onlyIfInteractable			= true;
	public bool			onlyIfParentsAreInteractable;
	public bool			onlyIfMenuIsInteractable	= true;
	public bool			onlyIfMenuIsTopLevel		= true;
	public Selectable[]	onlyIfSelectablesAreInteractable;
	public RectTransform onlyIfPanelIsSelected;
	/// <summary>
	/// Found only in Start, and only when onlyIfPanelIsSelected is set, so the snap-view clause of
	/// the top-level gate is skipped otherwise.
	/// </summary>
	GameEngineSnapScrollView snapScrollView;
	Selectable              snapScrollViewSelectable;

	// ACTION
	public bool			clickSound;
	public string[]		keys;
	public Defs.GameEngineInputActionID[] actionIDs;
	public bool			invokeFromButton;
	public UnityEvent	onKeyDown;

	// REFERENCES
	GameEngineMenu			menu;
	CanvasGroup				menuCanvasGroup;
	Selectable				selectable;
	Button					button;
	GameEngineMenuManager	menuManager;

	// PRIVATE
	bool checkAndroidBackKey;

	// FUNCTIONS
	void Awake()
	{
		menuManager = GameEngineMenuManager.menuManager;

		// The menu is looked up here only when a menu manager exists, but Start looks it up again
		// regardless, so menu can be set even without a manager.
		if(menuManager != null)
		{
			menu = GetComponentInParent<GameEngineMenu>();

			if(menu != null)
				menuCanvasGroup = menu.GetComponent<CanvasGroup>();
		}

		selectable = GetComponent<Selectable>();
		button = GetComponent<Button>();

		// When a keyboard is supported, checkAndroidBackKey stays false and the Escape fallback at
		// the end of Check never runs.
		if(GameEngine.buildConfiguration.keyboardSupported == true)
			return;

		if(keys != null)
		{
			foreach(var key in keys)
			{
				if(key == "UICancel")
					checkAndroidBackKey = true;
			}
		}

		if(actionIDs != null)
		{
			foreach(var actionID in actionIDs)
			{
				if(actionID == Defs.GameEngineInputActionID.UICancel)
					checkAndroidBackKey = true;
			}
		}
	}

	void Start()
	{
		if(onlyIfPanelIsSelected != null)
		{
			snapScrollView = GetComponentInParent<GameEngineSnapScrollView>();

			if(snapScrollView != null)
				snapScrollViewSelectable = snapScrollView.GetComponent<Selectable>();
		}
		
		menu = GetComponentInParent<GameEngineMenu>();
		if(menu != null)
			menuCanvasGroup = menu.GetComponent<CanvasGroup>();
	}

	void Check()
	{
		// PERFORMANCE OPTIMIZATION:
		bool anyButtonDown = GameEngineSingleton<GameEngineInput>.Instance.IsAnyButtonDown(0);

		// Used to avoid triggering the call twice for a particular object due to requirements for
		// e.g. both keyboard escape and android back key
		bool keyFound = false;

		// PERFORMANCE OPTIMIZATION:
		if(anyButtonDown == false && checkAndroidBackKey == false)
			return;

		if(anyButtonDown == true)
		{ 
			if((onlyIfSelected == true) && (GameEngineSingleton<GameEngineInput>.Instance.IsObjectSelected(gameObject, false) == false))
				return;

			if((onlyIfInteractable == true) && (selectable != null) && (selectable.interactable == false))
				return;

			// A non-interactable menu CanvasGroup blocks the key when either menu flag is set, not
			// just onlyIfMenuIsInteractable.
			if((onlyIfMenuIsInteractable == true) || (onlyIfMenuIsTopLevel == true))
			{
				if((menuCanvasGroup != null) && (menuCanvasGroup.interactable == false))
					return;
			}

			// The snap-view clause passes only if the view's selectedTransform is
			// onlyIfPanelIsSelected, its Selectable is interactable and its object is selected.
			if(onlyIfMenuIsTopLevel == true)
			{
				// With no parent menu, the key only fires while no menu is current; a missing
				// menu manager counts as no current menu.
				if(((menu != null) && (menuManager != null) && (menuManager.CurrentMenu != menu))
				|| (GameEngineSingleton<GameEngineNewsfeed>.Instance.isShowing == true)
				|| ((menu == null) && (menuManager != null) && (menuManager.CurrentMenu != null))
				// only for snap scroll view (top snap view after menu switch)
				|| ((snapScrollView != null) && ((snapScrollView.selectedTransform != onlyIfPanelIsSelected) || (snapScrollViewSelectable.interactable == false) || (GameEngineSingleton<GameEngineInput>.Instance.IsObjectSelected(snapScrollView.gameObject, false) == false))))
					return;
			}

			if(onlyIfSelectablesAreInteractable != null)
			{	
				foreach(Selectable item in onlyIfSelectablesAreInteractable)
				{
					if(item != null)
					{
						// Null entries are skipped. An assigned Selectable that is inactive blocks
						// the key even if it is interactable.
						if(item.interactable == false || item.IsActive() == false)
							return;
					}
				}
			}

			if(onlyIfParentsAreInteractable == true)
			{
				// GetComponentsInParent also returns a CanvasGroup on this object itself, and this
				// array is fetched on every frame in which a button is down.
				CanvasGroup[] parentCanvasGroups = GetComponentsInParent<CanvasGroup>();
				foreach(CanvasGroup c in parentCanvasGroups)
				{
					if(c.interactable == false)
						return;
				}
			}

			if(onlyIfMenuIsInteractable == true && menu && menu.navigationJustEnabled)
				return;

			if(keys != null)
			{
				foreach(string key in	keys)
				{
					// Every matching key fires on its own. For example, if two listed keys are
					// down in the same frame, onKeyDown is invoked twice.
					if(GameEngineSingleton<GameEngineInput>.Instance.GetButtonDown(key, -1) == true)
					{
						keyFound = true;
						
						if(invokeFromButton == true && button != null)
							button.onClick.Invoke();
						
						onKeyDown.Invoke();
						
						if(clickSound == true)
							GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
					}
				}
			}
			if(actionIDs != null)
			{
				foreach(Defs.GameEngineInputActionID actionID in actionIDs)
				{
					if(GameEngineSingleton<GameEngineInput>.Instance.GetButtonDown(actionID, -1) == true)
					{
						keyFound = true;

						if(invokeFromButton == true && button != null)
							button.onClick.Invoke();

						onKeyDown.Invoke();

						if(clickSound == true)
							GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
					}
				}
			}
		}

		// This path runs even when no input button is down and skips all the gates above. It also
		// never invokes the Button's onClick.
		if(keyFound == false && checkAndroidBackKey == true && Input.GetKeyDown(KeyCode.Escape) == true)
		{
			onKeyDown.Invoke();
			
			if(clickSound == true)
				GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		}
	}

	void Update()
	{
		Check();
	}
}
