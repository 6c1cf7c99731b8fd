using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using System.Collections;
using System.Collections.Generic;

public class GameEngineMenuManager : MonoBehaviour {
	
	// Menu Handling
	[Header("Menu Handling")]
	public bool isMainMenu=false;
	public GameEngineMenu CurrentMenu;
	public GameEngineMenu intialMenu;
	public float initalMenuOpenDelayTime;
    public GameObject lastSelectedGameObject;



    // Game Loading
    [Header("Game Loading")]
	public GameObject canvasLoading;


	[Header("Common Menus")]
	public MenuNotificationPopup menuNotificationPopup;
	public MenuOfferPopup menuOfferPopup;
	public MenuRewardPopup menuRewardPopup;

    public Menu menuOptions;
    public Menu menuPlayerProfile;
    public Menu menuLeaderboard;
    public Menu menuFriends;
    public Menu menuWheel;
    public MenuShop menuItems;
    public Menu menuMain;
    public MenuMessageCenter menuMessageCenter;
    public MenuChallengeRequest menuChallengeRequest;
    public MenuLoginZendator menuLoginZendator;

    // Private
    private AsyncOperation async = null; // When assigned, load is in progress.
	
	private GameEngineMenu caller;
	private Stack popMenus;
	
	// Singleton
	public static GameEngineMenuManager menuManager;
	
	
	public virtual void Awake() {
		menuManager=this;
		
		if (canvasLoading!=null) { canvasLoading.gameObject.SetActive(false); }
	 }
	
	
	public virtual void Start() {
		// PushMenu, PopMenu and GetMenuOwner use this stack, so they must not run before Start.
		popMenus=new Stack();
        
		if (intialMenu) { ShowMenu(intialMenu, true, initalMenuOpenDelayTime); }
	}
	
	
	// =================================================================================
	// = Async Loading ===========================================================
	// =================================================================================
	public void StartGame(GameEngineMenu caller_, string sceneName) {
		caller = caller_;

		if (canvasLoading!=null) { canvasLoading.gameObject.SetActive(true); }
		
		// Reset memory utilization
		Resources.UnloadUnusedAssets();
		System.GC.Collect();

		// The caller must be a Menu, or this cast throws.
		if (((Menu)caller).menuHeader!=null) { ((Menu)caller).menuHeader.FadeOutPanel(0); }

		// Load level in coroutine
		StartCoroutine(LoadLevel(sceneName));
	}


	/// <summary>
	/// With allowSceneActivation false, progress stops at 0.9 once loading is done. The loop waits
	/// for that, then activation lets the scene switch.
	/// </summary>
	IEnumerator LoadLevel(string sceneName) {
		// Begin the async load of scene
		async = SceneManager.LoadSceneAsync(sceneName);
		// Setting allowSceneActivation to false delays loading the scene 
		// until async.allowSceneActivation is changed to true
		async.allowSceneActivation=false;
		
		// Loop until the async process says it is finished
		while (async.progress<.9f) {
			yield return null;
		}
		// Change to true now that the loading counter is done
		async.allowSceneActivation=true;
	}
	
	
	
	// =================================================================================
	// = Open Menu Methods ===========================================================
	// =================================================================================
	
	void OpenMenu(GameEngineMenu menu, float overrideOpenMenuTime=-1) {
		// Schedule the menu to open after X time
		float time=menu.openDelayTime;
		
		// Overwrite the time if requested
		if (overrideOpenMenuTime!=-1) { time=overrideOpenMenuTime; }
		
		// Open it with a delay
		if (time!=0) {
			// DelayedOpenMenu opens whatever CurrentMenu is when the timer fires, not necessarily
			// this menu. An override of -1 means use the menu's own openDelayTime, and zero opens
			// in the same call.
			Invoke("DelayedOpenMenu", time);
		// Open it right away
		} else {
			menu.IsOpen=true;
		}
	}
	
	
	/// <summary>
	/// Walks the previousMenu links starting at menuChain. A null chain returns false.
	/// </summary>
	bool MenuChainContains(GameEngineMenu menuChain, GameEngineMenu menu) {
		
		GameEngineMenu cursor = menuChain;
		while (cursor!=null) {
			if (menu==cursor) { return true; }

			cursor=cursor.previousMenu;
		}

		return false;
	}
	
	
	public void ShowMenu(GameEngineMenu menu, bool setPrevious, float overrideOpenMenuTime, System.Action onMenuOpen, System.Action onMenuOpened, System.Action onMenuClose, System.Action onMenuClosed) {
		// Cancel if the same menu was requested twice
		if (CurrentMenu==menu) { return; }
		
		// Close the old CurrentMenu
		if (CurrentMenu!=null) { 
			// IsClosing is set before OnMenuClosing and IsOpen=false, so the close hooks see the
			// menu as closing. A later reopen checks this flag.
			CurrentMenu.IsClosing=true;

			CurrentMenu.OnMenuClosing();
			
			CurrentMenu.IsOpen=false;
		}

		// Cache off the last menu before we update CurrentMenu
		GameEngineMenu lastMenu=CurrentMenu;
		
		// Assign CurrentMenu to the requested menu
		CurrentMenu=menu;
		
		// Cancel if the CurrentMenu assignment was nulled somehow
		if (CurrentMenu==null) { return; }
		
		// if the CurrentMenu is still closing remove the invalid animator state before continuing
		if (CurrentMenu.IsClosing) {			
			// A menu reopened while its close is still running gets any close callbacks it has not
			// yet fired, and its Animator is rebound to its default state so the open starts
			// clean.
			UnityEngine.Animator menuAnimator = CurrentMenu.GetComponent<UnityEngine.Animator>();
			if (menuAnimator != null) {
				if (!CurrentMenu.onMenuCloseCalled) 	{ CurrentMenu._OnMenuClose(); }
				if (!CurrentMenu.onMenuClosedCalled) 	{ CurrentMenu._OnMenuClosed(); }
				menuAnimator.Rebind();
			}
		}
		
		// These replace callbacks from any earlier show. Omitted ones become null.
		CurrentMenu.onMenuOpen = onMenuOpen;
		CurrentMenu.onMenuOpened = onMenuOpened;
		CurrentMenu.onMenuClose = onMenuClose;
		CurrentMenu.onMenuClosed = onMenuClosed;
        
        CurrentMenu.gameObject.SetActive(true);
        CurrentMenu.gameObject.SetActive(true);

		// Record the previous menu
		if (setPrevious) {
			// Skip the link when going back (the last menu's previous is this one) or when this
			// menu is already in the chain, so previousMenu never forms a loop. Example: Main,
			// then Options, then Main again leaves Options.previousMenu as Main, and Main keeps
			// its own previous.
			if (lastMenu == null || lastMenu.previousMenu != CurrentMenu) {
				if (MenuChainContains(lastMenu, CurrentMenu) == false) {
					CurrentMenu.previousMenu = lastMenu;
				}
			}
		}

		// Bring to front
		CurrentMenu.gameObject.transform.SetAsLastSibling();
		
		// Setup scrollrects, and resize panels
		CurrentMenu.OnMenuOpening();
		
		// Open it (with a delay)
		OpenMenu(CurrentMenu, overrideOpenMenuTime);
	}
	
	
	public void ShowMenu(GameEngineMenu menu = null, System.Action onMenuOpen = null, System.Action onMenuOpened = null, System.Action onMenuClose = null, System.Action onMenuClosed = null) {

		ShowMenu(menu, true, -1, onMenuOpen, onMenuOpened, onMenuClose, onMenuClosed);
	}


	public void ShowMenu(GameEngineMenu menu, bool setPrevious, float overrideOpenMenuTime=-1) {

		ShowMenu(menu, setPrevious, overrideOpenMenuTime, null, null, null, null);
	}

	
	void DelayedOpenMenu() {
		CurrentMenu.IsOpen=true;
	}
	
	
	/// <summary>
	/// Needs a current menu. At the root, previousMenu is null, so ShowMenu(null) closes the
	/// current menu and leaves none.
	/// </summary>
	public void BackMenu() {
		
		ShowMenu(CurrentMenu.previousMenu, false);
	}




	// Stack based menu pushing
	public void PushMenu(GameEngineMenu menu, System.Action onMenuOpen = null, System.Action onMenuOpened = null, System.Action onMenuClose = null, System.Action onMenuClosed = null) {

		// The covered menu stays on the stack with navigation and interaction disabled until
		// PopMenu restores them.
		if (menu == null) { return; }

		if (CurrentMenu != null) {

			// Push current menu
			popMenus.Push(CurrentMenu);

			// Disable current menu navigation
			CurrentMenu.DisableNavigation();
			CurrentMenu.OnMenuPush();

            if (CurrentMenu.GetComponent<CanvasGroup>()!=null) { CurrentMenu.GetComponent<CanvasGroup>().interactable = false; }

		}

		// Cache off the last menu before we update CurrentMenu
		GameEngineMenu lastMenu = CurrentMenu;
		
		// Assign CurrentMenu to the requested menu
		CurrentMenu = menu;
		
		// Cancel if the CurrentMenu assignment was nulled somehow
		if (CurrentMenu==null) { return; }
		
		// if the CurrentMenu is still closing remove the invalid animator state before continuing
		if (CurrentMenu.IsClosing) {			
			UnityEngine.Animator menuAnimator = CurrentMenu.GetComponent<UnityEngine.Animator>();
			if (menuAnimator != null) {
                CurrentMenu.OnMenuClose();
                CurrentMenu.OnMenuClosed();

                menuAnimator.Rebind();
                CurrentMenu.IsClosing = false;
			}
		}
		
		CurrentMenu.onMenuOpen = onMenuOpen;
		CurrentMenu.onMenuOpened = onMenuOpened;
		CurrentMenu.onMenuClose = onMenuClose;
		CurrentMenu.onMenuClosed = onMenuClosed;
        
        CurrentMenu.gameObject.SetActive(true);
        CurrentMenu.gameObject.SetActive(true);

        // Pushed menus return through PopMenu, not through the previousMenu chain.
        CurrentMenu.previousMenu = null;

		// Bring to front
		CurrentMenu.gameObject.transform.SetAsLastSibling();
		
		// Setup scrollrects, and resize panels
		CurrentMenu.OnMenuOpening();
		
		// Open it (with a delay)
		OpenMenu(CurrentMenu);

		if (lastMenu!=null) {
			// The covered menu is told after the new menu has started opening.
			lastMenu.OnMenuPushed();
		}

	}
	
	public GameEngineMenu GetPreviousMenu() {

		return null;
	}

	
	/// <summary>
	/// With an empty stack, CurrentMenu ends up null. ignoreNotify skips the pop notifications but
	/// not the close.
	/// </summary>
	public void PopMenu(bool ignoreNotify = false) {
		GameEngineMenu popMenu = null;	
		if (popMenus.Count>0) {
			popMenu = popMenus.Pop() as GameEngineMenu;
		}
		
		// Close current menu
		if (popMenu!=null) {
			if (!ignoreNotify) { popMenu.OnMenuPop(CurrentMenu); }
		}
		
		if (CurrentMenu!=null) { 
			CurrentMenu.IsClosing=true;

			CurrentMenu.OnMenuClosing();
			
			CurrentMenu.IsOpen=false;
		}
		
		// Make popped menu active
		if (popMenu!=null) {
			GameEngineMenu lastMenu = CurrentMenu;
			CurrentMenu = popMenu;

            if (CurrentMenu.GetComponent<CanvasGroup>()!=null) { CurrentMenu.GetComponent<CanvasGroup>().interactable = true; }

			// Enable previous menu navigtation
			CurrentMenu.EnableNavigation();
			
			if (!ignoreNotify) { CurrentMenu.OnMenuPoped(lastMenu); }
		
		// Pop menu was null, set currentMenu to nothing
		} else {
			CurrentMenu=null;
		
		}
		
	}
	
	/// <summary>
	/// When nothing usable is selected, restore focus to the previous frame's selection if it is
	/// still selectable, or else to the menu's initial selectable. Menus covered by a push are not
	/// interactable, so they never take focus here.
	/// </summary>
	public virtual void Update()
    {
        if (GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject == null ||
            GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject.activeInHierarchy == false)
        {
            if (CurrentMenu != null && CurrentMenu._canvasGroup.interactable == true)
            {
                if (CurrentMenu.initialSelectedGameObject != null ||
                   (CurrentMenu.initialSelectables != null && CurrentMenu.initialSelectables.Count > 0))
                {

                    if (lastSelectedGameObject != null)
                    {
                        UnityEngine.UI.Selectable lastSelected = lastSelectedGameObject.GetComponent<UnityEngine.UI.Selectable>();
                        if (GameEngineFocusable.IsSelectable(lastSelected) == true)
                        {
                            GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = lastSelected.gameObject;
                        }
                        else
                        {
                            CurrentMenu.FocusInitialSelectable();
                        }
                    }
                    else
                    {
                        CurrentMenu.FocusInitialSelectable();
                    }

                }
            }
        }

        // Saved every frame, so after focus is cleared the selection from the frame before is
        // still known.
        lastSelectedGameObject = GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject;
    }

	// Event Reporting
	public static void AddMenuLocationData(Dictionary<string, object> dict) {

		if (menuManager!=null) {
			if (menuManager.CurrentMenu!=null) { 
				if (string.IsNullOrEmpty(menuManager.CurrentMenu.location)==false) { 
					dict.Add("CurrentMenu", menuManager.CurrentMenu.location); 
				}
			}
			
			GameEngineMenu owner = menuManager.GetMenuOwner();
			if (owner!=null) {
				if (string.IsNullOrEmpty(owner.location)==false) { 
					dict.Add("OwnerMenu", owner.location); 
				}
			}
		}
		
		dict.Add("Location", GameEngineSingleton<GameEngine>.Instance.location);

	}

	/// <summary>
	/// This is the menu directly under the current pushed menu, or null when nothing is pushed.
	/// </summary>
	public GameEngineMenu GetMenuOwner() {

		if (popMenus.Count > 0) {
			return popMenus.Peek() as GameEngineMenu;
		}

		return null;
	}

}
