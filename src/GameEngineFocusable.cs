/*
 * Focus behaviour for a UI Selectable. Awake gathers the texts, images and objects to highlight.
 * Select, reached through OnSelect or OnEnable, sets isSelected, and UpdateSelectedState applies
 * the focus look only while a controller or keyboard is connected. OnDeselect and OnDisable clear
 * the selection. Directional moves can follow per-direction lists of targets, with Unity's own
 * search as a fallback. Focus moves by writing GameEngineInput.Instance.selectedGameObject.
 * OnDestroy removes the Selectable from a parent GameEngineMenu.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;


public class GameEngineFocusable : MonoBehaviour, ISelectHandler, IDeselectHandler, IUpdateSelectedHandler, IMoveHandler
{


    [Header("Focus Navigation")]
    [HideInInspector]
    public bool disableNavigation;
    /// <summary>
    /// When set, Awake gives the Selectable Explicit navigation with no targets, so the built-in
    /// moves find nothing and OnMove decides where focus goes.
    /// </summary>
    public bool overideStandardNavigation;
    /// <summary>
    /// Lets IsSelectable accept this object even while its Selectable is not interactable.
    /// </summary>
    public bool selectableIfNotInteractable;
    /// <summary>
    /// Each array is tried in order. The first entry that passes IsSelectable receives focus.
    /// </summary>
    public Selectable[] up;
    public Selectable[] down;
    public Selectable[] left;
    public Selectable[] right;
    /// <summary>
    /// The auto flags fall back to Selectable.FindSelectable when no entry in that direction's
    /// array qualifies.
    /// </summary>
    public bool upAuto;
    public bool downAuto;
    public bool leftAuto;
    public bool rightAuto;
    
    /// <summary>
    /// Cached in Awake. OnDestroy uses it to leave the parent menu.
    /// </summary>
    Selectable selectable;

    [Header("Focus Text")]
    public bool highlightText = true;
	/// <summary>
	/// When this is empty and highlightText is on, Awake collects this object's own Text or,
	/// failing that, the Texts under it.
	/// </summary>
	public Text[] highlightTextObjects;

    [Header("Focus Image")]
    public bool highlightImage = false;
    public Image[] highlightImageObjects;

    [Header("Focus Activatable")]
    public bool activateFocusObject = false;
    /// <summary>
    /// When this is empty and activateFocusObject is on, Awake uses a direct child named "Focus".
    /// </summary>
    public GameObject[] activableObjects;


    [Header("Colors")]
    public Color colorNormal = Defs.kGameEngineFocusDefaultColorNormal;
	public Color colorFocus = Defs.kGameEngineFocusDefaultColorFocus;

    [Header("Flash")]
    public bool flashFocusText = true;
    public bool flashFocusImage = true;
    public bool flashFocusObject = true;

    public float flashMin = 0.3f;
    public float flashSpeed = 6f;
    public float flashMultiplier = 0.3f;

    
	public bool isSelected = false;
    [HideInInspector]
    public UnityEngine.UI.Navigation.Mode savedNavigation;

	/// <summary>
	/// Invoked from Select only when a controller or keyboard is connected.
	/// </summary>
	public UnityEvent onSelect;

    /// <summary>
    /// Built in Awake. Each list can stay null when nothing is found, which is why
    /// UpdateSelectedState checks for null.
    /// </summary>
    List<Text> listTextObjects;
    List<Image> listImageObjects;
    List<GameObject> listGameObjects;


    /// <summary>
    /// Reset to 1 in Select and advanced by the frame time each Update while selected.
    /// </summary>
    float flashTime;

    // Use this for initialization
    public void Awake()
    {
        selectable = GetComponent<Selectable>();

        if (overideStandardNavigation)
        {
            // A new Explicit Navigation has no select targets, so Unity's own arrow navigation
            // stops here.
            Navigation nav = new Navigation();
            nav.mode = Navigation.Mode.Explicit;
            selectable.navigation = nav;
        }

        //Setup Text Color
        if (highlightText && highlightTextObjects.Length == 0)
        {
            Text text = GetComponent<Text>();
            if (text != null)
            {
                if (listTextObjects == null)
                {
                    listTextObjects = new List<Text>();
                }
                listTextObjects.Add(text);
            }
            else
            {
                // By default this search skips inactive children.
                Text[] childtexts = GetComponentsInChildren<Text>();
                if (childtexts != null && childtexts.Length > 0)
                {
                    if (listTextObjects == null)
                    {
                        listTextObjects = new List<Text>();
                    }
                    foreach(Text childText in childtexts)
                    {
                        listTextObjects.Add(childText);
                    }
                }
            }
        }
        else
        {
            listTextObjects = new List<Text>();
            foreach(Text text in highlightTextObjects)
            {
                listTextObjects.Add(text);
            }
        }

        //Setup Image Color
        if (highlightImage && highlightImageObjects.Length == 0)
        {
            Image image = GetComponent<Image>();
            if (image != null)
            {
                if (listImageObjects == null)
                {
                    listImageObjects = new List<Image>();
                }
                listImageObjects.Add(image);
            }
            else
            {
                Image[] childImages = GetComponentsInChildren<Image>();
                if (childImages != null && childImages.Length > 0)
                {
                    if (listImageObjects == null)
                    {
                        listImageObjects = new List<Image>();
                    }
                    foreach(Image childImage in childImages)
                    {
                        listImageObjects.Add(childImage);
                    }
                }
            }
        }
        else
        {
            listImageObjects = new List<Image>();
            foreach(Image image in highlightImageObjects)
            {
                listImageObjects.Add(image);
            }
        }
   
        //Setup Focus Object
        if (activateFocusObject && activableObjects.Length == 0)
        {
            Transform focusTransform = transform.Find("Focus");
            if (focusTransform != null)
            {
                listGameObjects = new List<GameObject>();
                listGameObjects.Add(focusTransform.gameObject);
            }
        }
        else
        {
            listGameObjects = new List<GameObject>();
            foreach(GameObject gameObject in activableObjects)
            {
                listGameObjects.Add(gameObject);
            }
        }

    }
  

    public void OnEnable()
    {
        // If the input system already points at this object but the flag is not set, the full
        // Select runs, including onSelect. Otherwise only the visuals are reapplied to match
        // isSelected.
        if (!isSelected && GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject == gameObject)
        {
            Select ();
        }
        else
        {
            UpdateSelectedState();
        }
    }
    public void OnDisable()
    {
        // Clearing the flag means that re-enabling starts unselected unless the input system still
        // targets this object.
        isSelected = false;
        UpdateSelectedState();
    }
    
    public void OnSelect(BaseEventData eventData)
    {
        Select ();
    }

    public void Select()
    {
        // With neither a controller nor a keyboard connected, isSelected, onSelect and flashTime
        // are left unchanged, and only the visuals below are refreshed.
        if (GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected() || GameEngineSingleton<GameEngineInput>.Instance.IsKeyboardConnected())
        {
            isSelected = true;
            
            onSelect.Invoke ();
            
            flashTime = 1f;

            Flash();
        }

        UpdateSelectedState ();
    }



    public void OnUpdateSelected(BaseEventData eventData)
    {
        
    }

    /// <summary>
    /// There are three outcomes. Selected with a controller or keyboard shows the focus look.
    /// Selected with neither connected shows the normal look but keeps isSelected. Unselected shows
    /// the normal look. Destroyed entries compare equal to null and are skipped.
    /// </summary>
    void UpdateSelectedState()
	{
		if (isSelected)
		{
            if (GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected() || GameEngineSingleton<GameEngineInput>.Instance.IsKeyboardConnected())
            {
                if (listGameObjects != null)
                {
                    foreach(GameObject gameObject in listGameObjects)
                    {
                        if (gameObject != null)
                        {
                            gameObject.SetActive(true);
                        }
                    }
                }
                if (listTextObjects != null)
                {
                    foreach(Text text in listTextObjects)
                    {
                        if (text != null)
                        {
                            text.color = colorFocus;
                        }
                    }
                }
                if (listImageObjects != null)
                {
                    foreach(Image image in listImageObjects)
                    {
                        if (image != null)
                        {
                            image.color = colorFocus;
                        }
                    }
                }
            }
            else
            {
                if (listGameObjects != null)
                {
                    foreach(GameObject gameObject in listGameObjects)
                    {
                        if (gameObject != null)
                        {
                            gameObject.SetActive(false);
                        }
                    }
                }
                if (listTextObjects != null)
                {
                    foreach(Text text in listTextObjects)
                    {
                        if (text != null)
                        {
                            text.color = colorNormal;
                        }
                    }
                }
                if (listImageObjects != null)
                {
                    foreach(Image image in listImageObjects)
                    {
                        if (image != null)
                        {
                            image.color = colorNormal;
                        }
                    }
                }
            }
		}
		else
		{
            if (listGameObjects != null)
            {
                foreach(GameObject gameObject in listGameObjects)
                {
                    if (gameObject != null)
                    {
                        gameObject.SetActive(false);
                    }
                }
            }
            if (listTextObjects != null)
            {
                foreach(Text text in listTextObjects)
                {
                    if (text != null)
                    {
                        text.color = colorNormal;
                    }
                }
            }
            if (listImageObjects != null)
            {
                foreach(Image image in listImageObjects)
                {
                    if (image != null)
                    {
                        image.color = colorNormal;
                    }
                }
            }
		}
	}

    public void OnDeselect(BaseEventData eventData)
    {
        // While the game is quitting the flag and visuals are left alone, so objects being torn
        // down are not touched.
        if (!GameEngine.isQuitting)
        {
            isSelected = false;

            UpdateSelectedState();
        }

    }

    public void Flash()
    {
    }

    // Update is called once per frame
    public void Update()
    {
        // Only the selected focusable advances its timer and calls Flash.
        if (isSelected)
        {
            flashTime += Time.deltaTime;
            Flash();
        }
    }

    /// <summary>
    /// Sends a submit event to the button through EventSystem.current, the same handler a submit
    /// input would reach.
    /// </summary>
    public void InvokeButtonClick(Button button)
    {
        ExecuteEvents.Execute(button.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.submitHandler);
    }


    /// <summary>
    /// Focus is moved through GameEngineInput rather than by calling the Selectable directly.
    /// </summary>
    void FocusSelectable(Selectable selectable)
    {
        GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = selectable.gameObject;
    }

    /// <summary>
    /// Returns the first target that qualifies. It returns null for a null or empty array or when
    /// no entry qualifies, and OnMove reads that null as the cue to use the auto fallback.
    /// </summary>
    public Selectable FocusNextSelectable(Selectable[] selectables)
    {
        if (selectables != null && selectables.Length > 0)
        {
            foreach(Selectable selectable in selectables)
            {
                if (IsSelectable(selectable))
                {
                    FocusSelectable(selectable);
                    return selectable;
                }
            }
        }
        return null;
    }


    /// <summary>
    /// Uses Unity's directional search from this object's Selectable. A result that fails
    /// IsSelectable is ignored and focus stays where it is.
    /// </summary>
    public void FocusAutoSelectable(Vector3 direction)
    {
        Selectable selectable = GetComponent<Selectable> ();
        if (selectable != null)
        {
            selectable = selectable.FindSelectable (direction);
            if (selectable != null && IsSelectable(selectable))
            {
                FocusSelectable(selectable);
            }
        }
    }

    /// <summary>
    /// Requires the object to be active in the hierarchy, and then either interactable or carrying
    /// a GameEngineFocusable with selectableIfNotInteractable set.
    /// </summary>
    public static bool IsSelectable(Selectable selectable)
    {
        if (selectable == null)
        {
            return false;
        }
        
        if (selectable.gameObject.activeInHierarchy)
        {
            if (selectable.IsInteractable())
            {
                return true;
            }
            GameEngineFocusable focusable = selectable.GetComponent<GameEngineFocusable>();
            if (focusable != null && focusable.selectableIfNotInteractable)
            {
                return true;
            }
            return false;
        }
        return false;
    }

    public void OnMove(AxisEventData eventData)
    {
        // With navigation disabled, every move event is ignored here.
        if (this.disableNavigation)
        {
            return;
        }

        switch (eventData.moveDir)
        {
		case MoveDirection.Right:
                // The arrays are read only when overideStandardNavigation is on, because && stops
                // early. For example, with right = [A, B], A inactive and B interactable, focus
                // goes to B. If neither qualifies and rightAuto is set, the search runs toward
                // Vector3.right.
                if (overideStandardNavigation && FocusNextSelectable(right) == null && rightAuto)
                {
                    FocusAutoSelectable (Vector3.right);
                }
            break;

		case MoveDirection.Up:
                if (overideStandardNavigation && FocusNextSelectable (up) == null && upAuto)
                {
                    FocusAutoSelectable (Vector3.up);
                }
            break;

		case MoveDirection.Left:
                if (overideStandardNavigation && FocusNextSelectable(left) == null && leftAuto)
                {
                    FocusAutoSelectable (Vector3.left);
                }
            break;

		case MoveDirection.Down:
                if (overideStandardNavigation && FocusNextSelectable (down) == null && downAuto)
                {
                    FocusAutoSelectable (Vector3.down);
                }
            break;
        }
    }

    void OnDestroy()
    {
        // A Selectable that was never cached means Awake did not run, so there is nothing to
        // remove from the menu.
        if (selectable != null)
        {
            GameEngineMenu menu = GetComponentInParent<GameEngineMenu>();
            if (menu != null)
                menu.RemoveInitialSelectable(selectable);
        }
    }


    /// <summary>
    /// Replaces the list with a single target. Passing null clears it, so FocusNextSelectable
    /// returns null and upAuto can apply.
    /// </summary>
    public void SetNavigationUp(Selectable next)
    {
        if (next == null)
        {
            this.up = null;
            return;
        }
      
        this.up = new Selectable[1];
        this.up[0] = next;
    }
    
    /// <summary>
    /// Same rule as SetNavigationUp, for the down list.
    /// </summary>
    public void SetNavigationDown(Selectable next)
    {
        if (next == null)
        {
            this.down = null;
            return;
        }
      
        this.down = new Selectable[1];
        this.down[0] = next;
    }
    
    /// <summary>
    /// Same rule as SetNavigationUp, for the left list.
    /// </summary>
    public void SetNavigationLeft(Selectable next)
    {
        if (next == null)
        {
            this.left = null;
            return;
        }
      
        this.left = new Selectable[1];
        this.left[0] = next;
    }
    
    /// <summary>
    /// Same rule as SetNavigationUp, for the right list.
    /// </summary>
    public void SetNavigationRight(Selectable next)
    {
        if (next == null)
        {
            this.right = null;
            return;
        }
      
        this.right = new Selectable[1];
        this.right[0] = next;
    }
}
