/*
 * Wraps Unity's EventSystem selection, the legacy Input mouse and touch data, and Rewired player
 * input behind one singleton. Rewired setup is lazy: RewiredIsReady, called from Awake, Update and
 * every Rewired-backed query, builds the player array on its first successful call, hooks connect
 * and disconnect events, applies the build configuration's mouse and keyboard limits, and raises
 * onControllerConfigure. A scene load clears the cached players and the initialized flag, so the
 * next query rebuilds them. Most button queries accept playerId -1 to OR the result across all
 * players.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Rewired;
using System.Collections;
using System.Collections.Generic;

[Prefab]
public class GameEngineInput : GameEngineSingleton<GameEngineInput>
{
    /// <summary>
    /// When true, RewiredIsReady reports false, so every Rewired-backed query returns its default
    /// (0, false or null) and players are never set up.
    /// </summary>
    public bool							forceDisabledRewiredControllers = false;

    /// <summary>
    /// Set once RewiredIsReady has built the player array and hooked events; cleared by
    /// OnSceneWasLoaded to force a rebuild on the next query.
    /// </summary>
    private bool						rewiredInitialized = false;

    /// <summary>
    /// Raised after all players are re-initialized for a Rewired connect event; being static,
    /// listeners can subscribe without holding the instance.
    /// </summary>
    public static System.Action			onControllerConnected;
    public static System.Action			onControllerDisconnected;
    public static System.Action			onControllerConfigure;

    /// <summary>
    /// Cached Rewired players indexed by player id, sized from ReInput.players.playerCount when
    /// initialization ran.
    /// </summary>
    private Player[]					players = null;
    private int							playersCount = 0;

	/// <summary>
	/// Selection seen on the previous Update, used to tell a new selection from one that persists.
	/// </summary>
	private GameObject					lastSelectedGameObject = null;
    /// <summary>
    /// Holds a newly selected object for exactly one frame after the selection changes, then
    /// returns to null.
    /// </summary>
    public GameObject				    justSelectedGameObject = null;

    public bool							forceKeyboardMapEnabledInEditor;
    public bool							forceMouseMapEnabledInEditor;

    /// <summary>
    /// Reads null when there is no current EventSystem; assigning selects at once through Select.
    /// </summary>
    public GameObject					selectedGameObject
    {
        get
        {
            if (EventSystem.current != null)
            {
                return EventSystem.current.currentSelectedGameObject;
            }
            else
            {
                return null;
            }
        }
        set
        {
            Select(value, false);
        }
    }

    public Touch[]						touches
    {
        get
        {
            return Input.touches;
        }
    }

    public Vector2						mousePosition
    {
        get
        {
            return Input.mousePosition;
        }
    }

    public int							touchCount
    {
        get
        {
            return Input.touchCount;
        }
    }

    /// <summary>
    /// Starts from the build configuration but is forced off on Android TV devices.
    /// </summary>
    public bool							hasTouch
    {
        get
        {
            bool hasTouch = GameEngine.buildConfiguration.touchSupported;
            if (GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV())
            {
                hasTouch = false;
            }
            return hasTouch;
        }
    }
    public bool							hasMouse
    {
        get
        {
            return GameEngine.buildConfiguration.mouseSupported;
        }
    }
    public bool							hasKeyboard
    {
        get
        {
            return GameEngine.buildConfiguration.keyboardSupported;
        }
    }

    /// <summary>
    /// Registered in Awake; clearing the flag makes the next RewiredIsReady call allocate a fresh
    /// array and run full initialization again.
    /// </summary>
    public void							OnSceneWasLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
		for (int i = 0; i < playersCount; ++i)
		{
			players[i] = null;
		}
        rewiredInitialized = false;
    }

    /// <summary>
    /// Returns false when forced off or when Rewired is not ready yet, so callers fall back to
    /// defaults and retry on their next call.
    /// </summary>
    private bool						RewiredIsReady()
    {
        if (forceDisabledRewiredControllers)
        {
            return false;
        }

		if (!ReInput.isReady)
		{
			return false;
		}

        if (!rewiredInitialized)
        {
			playersCount = ReInput.players.playerCount;

			players = new Player[playersCount];

			// Removing before adding keeps one subscription per handler even when initialization
			// runs again after a scene load.
			ReInput.ControllerConnectedEvent -= OnControllerConnected;
			ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
			ReInput.ControllerConnectedEvent += OnControllerConnected;
			ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;

			// Set before InitializeAllPlayers and the configure callback, so a listener that calls
			// back into a query does not trigger initialization a second time.
			rewiredInitialized = true;

			InitializeAllPlayers();
			OnControllerConfigure();
        }

        return true;
    }

	/// <summary>
	/// Fetches the Rewired player only when not cached, then disables mouse or keyboard maps the
	/// build does not support; this runs again on each connect and disconnect, reapplying the
	/// limits. playerId must be below the array length.
	/// </summary>
	private void						InitializePlayer(int playerId)
	{
		if (players[playerId] == null)
		{
			players[playerId] = ReInput.players.GetPlayer(playerId);
		}
		if (players[playerId] != null)
		{
			if (!GameEngine.buildConfiguration.mouseSupported)
			{
				players[playerId].controllers.maps.SetAllMapsEnabled(false, ControllerType.Mouse);
			}
			if (!GameEngine.buildConfiguration.keyboardSupported)
			{
				players[playerId].controllers.maps.SetAllMapsEnabled(false, ControllerType.Keyboard);
			}
		}
	}

	private void						InitializeAllPlayers()
	{
		for (int i = 0; i < ReInput.players.playerCount; ++i)
		{
			InitializePlayer(i);
		}
	}

    /// <summary>
    /// Re-runs player initialization before notifying listeners, so they see players with the map
    /// limits already applied.
    /// </summary>
    private void						OnControllerConnected(ControllerStatusChangedEventArgs args)
    {
		InitializeAllPlayers();
        if (onControllerConnected != null)
        {
            onControllerConnected();
        }
    }

    private void						OnControllerDisconnected(ControllerStatusChangedEventArgs args)
    {
        Debug.Log("GameEngineInput: Controller disconnected");
		InitializeAllPlayers();
        if (onControllerDisconnected != null)
        {
            onControllerDisconnected();
        }
    }

    private void						OnControllerConfigure()
    {
        if (onControllerConfigure != null)
        {
            onControllerConfigure();
        }
    }

    /// <summary>
    /// If Rewired is not ready yet, initialization is retried by the RewiredIsReady call in later
    /// queries and in Update.
    /// </summary>
    public void							Awake()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneWasLoaded;

        RewiredIsReady();
    }

    // Singleton initialization check
    public bool							IsReady()
    {
        return RewiredIsReady();
    }

    /// <summary>
    /// With nextFrame true the change is deferred one frame through DoSelect; otherwise it happens
    /// immediately.
    /// </summary>
    public void							Select(GameObject gameObject, bool nextFrame = false)
    {
        if (nextFrame)
        {
            StartCoroutine(DoSelect(gameObject));
        }
        else
        {
            SelectObject_(gameObject);
        }
    }

	/// <summary>
	/// Clearing first means choosing the already selected object still delivers a fresh select to
	/// it, since EventSystem ignores setting the current selection again.
	/// </summary>
	private void						SelectObject_(GameObject gameObject)
	{
		EventSystem.current.SetSelectedGameObject(null);
		EventSystem.current.SetSelectedGameObject(gameObject);
	}

    /// <summary>
    /// Selects the first candidate that is non-null, active in the hierarchy, and either has no
    /// Button or an interactable one; for (null, inactiveButton, okButton) it selects okButton.
    /// When none qualify the selection is left unchanged.
    /// </summary>
    public void                         SelectObject(params GameObject[] objects)
    {
        for (int i = 0; i < objects.Length; ++i)
        {
            if (objects[i] != null && objects[i].activeInHierarchy && (objects[i].GetComponent<Button>() == null || objects[i].GetComponent<Button>().interactable == true))
            {
                SelectObject_(objects[i]);
                return;
            }
        }
    }

    /// <summary>
    /// With includeChildren the check also passes when the selection is a descendant of
    /// gameObject's transform.
    /// </summary>
    public bool							IsObjectSelected(GameObject gameObject, bool includeChildren = false)
    {
        if (EventSystem.current.currentSelectedGameObject == null)
        {
            return false;
        }
        if (!includeChildren)
        {
            if (EventSystem.current.currentSelectedGameObject == gameObject)
            {
                return true;
            }
        }
        else
        {
            if (EventSystem.current.currentSelectedGameObject == gameObject || EventSystem.current.currentSelectedGameObject.transform.IsChildOf(gameObject.transform))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Waits one frame, then clears and sets the selection the same way SelectObject_ does.
    /// </summary>
    IEnumerator							DoSelect(GameObject gameObject)
    {
        yield return null;
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(gameObject);
        yield return null;
    }

    public void							SendNavigationEvents(bool send)
    {
        EventSystem.current.sendNavigationEvents = send;
    }

    /// <summary>
    /// Counts only Rewired joysticks; keyboard and mouse never make this true.
    /// </summary>
    public bool							IsControllerConnected()
    {
        if (!RewiredIsReady())
        {
            return false;
        }

        if (ReInput.controllers == null || ReInput.controllers.joystickCount <= 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public int							ConnectedControllersCount()
    {
        if (!IsControllerConnected())
        {
            return 0;
        }
        return ReInput.controllers.joystickCount;
    }

    /// <summary>
    /// Stays 0 until Rewired first initializes.
    /// </summary>
    public int							PlayersCount()
    {
		return playersCount;
    }

    /// <summary>
    /// An index at or above playersCount returns false.
    /// </summary>
    public bool							PlayerHasControllerAssigned(int playerIndex)
    {
        if (!RewiredIsReady())
        {
            return false;
        }
		if (playerIndex >= playersCount)
		{
			return false;
		}
		return players[playerIndex].controllers.joystickCount > 0;
    }

    public bool							IsKeyboardConnected()
    {
 		return false;
    }

    /// <summary>
    /// Returns the first joystick name Rewired reports, or null when there is none.
    /// </summary>
    public string						GetControllerName()
    {
        if (!IsControllerConnected())
        {
            return null;
        }
		string[] partialNames = ReInput.controllers.GetJoystickNames();
        if (partialNames == null)
        {
            return null;
        }
        if (partialNames.Length == 0)
        {
            return null;
        }
        return partialNames[0];
    }

    /// <summary>
    /// Trace: the frame A becomes selected, A differs from both the just-selected value (null) and
    /// last frame's selection, so justSelectedGameObject becomes A; next frame A equals it, so it
    /// resets to null; later frames leave it null because A matches lastSelectedGameObject.
    /// </summary>
    public void							Update()
    {
        if (selectedGameObject != justSelectedGameObject)
        {
            if (selectedGameObject != lastSelectedGameObject)
            {
                justSelectedGameObject = selectedGameObject;
            }
        }
        else
        {
            justSelectedGameObject = null;
        }
        lastSelectedGameObject = selectedGameObject;
        // The result is discarded; the call runs RewiredIsReady every frame so setup happens as
        // soon as Rewired is ready.
        IsControllerConnected();
    }
    // Input Functions

    public bool							GetMouseButton(int button)
    {
        return Input.GetMouseButton(button);
    }

    public bool							GetMouseButtonUp(int button)
    {
        return Input.GetMouseButtonUp(button);
    }

    public bool							GetMouseButtonDown(int button)
    {
        return Input.GetMouseButtonDown(button);
    }

    /// <summary>
    /// Returns 0 when Rewired is not ready or playerId is outside 0..playersCount-1; -1 is not
    /// treated as all players here.
    /// </summary>
    public float						GetAxis(string axis, int playerId = 0)
    {
        if (!RewiredIsReady())
        {
            return 0.0f;
        }
        if (playerId >= 0 && playerId < playersCount)
        {
            return players[playerId].GetAxis(axis);
        }
        return 0.0f;
    }

    /// <summary>
    /// playerId -1 ORs GetAnyButtonDown over every player; any other value queries that player
    /// alone.
    /// </summary>
    public bool							IsAnyButtonDown(int playerId = 0)
    {
        bool anyButtonDown = false;
        if (!RewiredIsReady())
        {
            return false;
        }
        if (playerId == -1)
        {
			for (int i = 0; i < playersCount; ++i)
			{
                anyButtonDown |= players[i].GetAnyButtonDown();
			}
        }
        else
        {
            anyButtonDown = players[playerId].GetAnyButtonDown();
        }
        return anyButtonDown;
    }

    /// <summary>
    /// Same pattern as IsAnyButtonDown: -1 is true if any player holds the button.
    /// </summary>
    public bool							GetButton(string button, int playerId = 0)
    {
        if (!RewiredIsReady())
        {
            return false;
        }
        bool a = false;
        if (playerId == -1)
		{
			for (int i = 0; i < playersCount; ++i)
			{
                a |= players[i].GetButton(button);
			}
        }
        else
        {
			a = players[playerId].GetButton(button);
        }
        return a;
    }

    public bool							GetButtonUp(string button, int playerId = 0)
    {
		UnityEngine.Debug.Log ("GetButtonUp");
        if (!RewiredIsReady())
        {
            return false;
        }
		bool a = false;
		if (playerId == -1)
		{
			for (int i = 0; i < playersCount; ++i)
			{
				a |= players[i].GetButtonUp(button);
			}
		}
		else
		{
			a = players[playerId].GetButtonUp(button);
		}
		return a;

    }

    public bool							GetButtonDown(string button, int playerId = 0)
    {
        if (!RewiredIsReady())
        {
            return false;
        }
		bool a = false;
		if (playerId == -1)
		{
			for (int i = 0; i < playersCount; ++i)
			{
				a |= players[i].GetButtonDown(button);
			}
		}
		else
		{
			a = players[playerId].GetButtonDown(button);
		}
		return a;
    }

    /// <summary>
    /// The enum value is cast to int and used as the Rewired action id.
    /// </summary>
    public bool							GetButtonDown(Defs.GameEngineInputActionID actionID, int playerId = 0)
    {
		UnityEngine.Debug.Log("GetButtonDown");
		if (!RewiredIsReady())
		{
			return false;
		}
		bool a = false;
		if (playerId == -1)
		{
			for (int i = 0; i < playersCount; ++i)
			{
				a |= players[i].GetButtonDown((int)actionID);
			}
		}
		else
		{
			a = players[playerId].GetButtonDown((int)actionID);
		}
		return a;
	}

    /// <summary>
    /// Rewired's negative button is the negative side of an axis action; -1 again ORs across
    /// players.
    /// </summary>
    public bool							GetNegativeButton(string button, int playerId = 0)
    {
		UnityEngine.Debug.Log("GetNegativeButton");
        if (!RewiredIsReady())
        {
            return false;
        }
		bool a = false;
		if (playerId == -1)
		{
			for (int i = 0; i < playersCount; ++i)
			{
				a |= players[i].GetNegativeButton(button);
			}
		}
		else
		{
			a = players[playerId].GetNegativeButton(button);
		}
		return a;
    }

    public bool							GetNegativeButtonUp(string button, int playerId = 0)
    {
		UnityEngine.Debug.Log("GetNegativeButtonUp");
        if (!RewiredIsReady())
        {
            return false;
        }
		bool a = false;
		if (playerId == -1)
		{
			for (int i = 0; i < playersCount; ++i)
			{
				a |= players[i].GetNegativeButtonUp(button);
			}
		}
		else
		{
			a = players[playerId].GetNegativeButtonUp(button);
		}
		return a;
    }

    public bool							GetNegativeButtonDown(string button, int playerId = 0)
    {
		UnityEngine.Debug.Log("GetNegativeButtonDown");
        if (!RewiredIsReady()) 
        {
            return false;
        }
		bool a = false;
		if (playerId == -1)
		{
			for (int i = 0; i < playersCount; ++i)
			{
				a |= players[i].GetNegativeButtonDown(button);
			}
		}
		else
		{
			a = players[playerId].GetNegativeButtonDown(button);
		}
		return a;
    }

	/// <summary>
	/// Passes category 0 and the given layoutId to Rewired for joystick maps.
	/// </summary>
	public void							EnableLayoutForJoystick(int categoryId, int layoutId, bool enable, int playerId = 0)
	{
        if (!RewiredIsReady())
        {
            return;
        }
		players[playerId].controllers.maps.SetMapsEnabled(enable, ControllerType.Joystick, 0, layoutId);
	}

	/// <summary>
	/// Defaults to all players; otherwise toggles the named map category for one player.
	/// </summary>
	public void							SetCategoryActive(string category, bool active, int playerId = -1)
	{
        if (!RewiredIsReady())
        {
            return;
        }
		if (playerId == -1)
		{
			for (int i = 0; i < playersCount; ++i)
			{
				players[i].controllers.maps.SetMapsEnabled(active, category);
			}
		}
		else
		{
			players[playerId].controllers.maps.SetMapsEnabled(active, category);
		}
	}
}
