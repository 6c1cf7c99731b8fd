using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene-wide holder for pause state and references, reached through Global.global.
/// </summary>
public class Global : MonoBehaviour
{
	// whether the game is paused or not
	[HideInInspector]
	public bool isPaused;

	//reference to the hud
	public HUD hud;
	
	//reference to the game
	public Game game;
	
	public GameSynchronizer gameSynchronizer;
	
    public bool playersReady;

	public GameEngineMenuManager menuManager;

	private static Global _global;
	
	//ref to self
	public static Global global
	{
		get
		{
			if (_global == null)
			{
				if (GameObject.Find("Global") == null)
				{
                    Debug.Log("GLOBAL NULL!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");       
				}
                // Falls back to the object named "Global" when no instance has registered yet.
                _global = GameObject.Find("Global").GetComponent<Global>();
			}			
			return _global;
		}
		set
		{
			_global = value;
		}
	}
	
	//time before the game was paused. save and restore
	private float savedTimeScale = 1.0f;

	//called on game start
	public void Awake()
	{
		// Registering in Awake lets later lookups skip the name search.
		global = this;

        playersReady = false;
        // Awake and Resume both mark the engine location as "Game".
        GameEngineSingleton<GameEngine>.Instance.location = "Game";
	}
	
	//Pauses the Game
	public void Pause()
	{
		//only pause the game once, not many times
		if(!isPaused)
		{
			//if we are not playing online, we can pause the game
			if(!GameEngineSingleton<NetworkManager>.Instance.IsMultiPlayer(false))
			{
				//save current time scale
				savedTimeScale = Time.timeScale;
				//sets time to 0
				Time.timeScale = 0f;
			}
			//pause the game
			isPaused = true;
		}
	}
	
	//Resumes the game back to play
	public void Resume()
	{
		//if we are paused
		if(isPaused)
		{
			//if we are not multiplayer
			if(!GameEngineSingleton<NetworkManager>.Instance.IsMultiPlayer(false))
			{
				//set the time back to what it was
				Time.timeScale = savedTimeScale;
			}
			//no more pause
			isPaused = false;

            // Only runs when resuming from a pause; calling Resume while unpaused changes nothing.
            GameEngineSingleton<GameEngine>.Instance.location = "Game";
        }
    }

	//Restarts the Game
	public void Restart()
	{
		//set the time back to normal
		Time.timeScale  = 1f;
	// restart the game
        SceneManager.LoadScene(SceneManagerHelper.ActiveSceneName);
    }
}
