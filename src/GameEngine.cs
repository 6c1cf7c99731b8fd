/*
 * Central singleton that loads the active build configuration on demand, starts the other engine
 * singletons in Awake, and polls the screen so listeners hear about size or orientation changes.
 * Both static configurations are filled together by GetBuildConfiguration, so the first read of
 * either property triggers the load. Setting location broadcasts the new value through
 * locationChangedEvent. When the app resumes from pause, the app config is asked to check for a
 * fresh download.
 */
using System;
using UnityEngine;

[PrefabAttribute]
public class GameEngine : GameEngineSingleton<GameEngine>
{
	public string affiliatePHGLinkParameter;

    public static bool isQuitting;

    private GameEngine()
    {
    }

	/// <summary>
	/// Loads lazily on first read. If no configuration is active, the field stays null, so every
	/// later read repeats the lookup, logs the error again and returns null.
	/// </summary>
	public static GameEngineBuildConfiguration buildConfiguration
    {
        get
        {
            if (_buildConfiguration == null)
            {
                GetBuildConfiguration();
			}
            return _buildConfiguration;
        }
    }

	/// <summary>
	/// Filled in the same step as buildConfiguration. It stays null whenever the build
	/// configuration is missing.
	/// </summary>
	public static GameConfiguration gameConfiguration
    {
        get
        {
            if (_gameConfiguration == null)
            {
                GetBuildConfiguration();
			}
            return _gameConfiguration;
        }
    }

	public string location
    {
        get
        {
            return _location;
        }
        set
        {
            _location = value;
            // Subscribers receive the stored value. The event fires on every assignment, even when
            // the value is unchanged.
            if (locationChangedEvent != null)
            {
                locationChangedEvent(_location);
            }
        }
    }

    void OnApplicationQuit()
    {
        isQuitting = true;
    }

	public static event Action<string> locationChangedEvent;

    private int prevScreenWidth;
    private int prevScreenHeight;
    private ScreenOrientation prevScreenOrientation;
    public static event Action screenPropertiesChanged;

    private static GameEngineBuildConfiguration _buildConfiguration;
    public static GameConfiguration _gameConfiguration;
    public string _location = string.Empty;

	void OnAppConfigDownloaded()
    {
    }

	static void GetBuildConfiguration()
    {
        if (_buildConfiguration == null)
        {
            GameEngineBuildSettings buildSettings = GameEngineBuildSettings.getPrefab();
            _buildConfiguration = buildSettings.GetActiveConfiguration();
            // This reads the field directly, so a null result does not re-enter this method
            // through the property getter.
            if (_buildConfiguration == null)
            {
                Debug.LogError("GameEngine: Build error. No configuration active or missing. Built with: '" + buildSettings.activeConfigurationName + "'");
            }
            else
            {
                // The property getter returns the field just assigned, because it is non-null at
                // this point.
                _gameConfiguration = buildConfiguration.gameConfiguration;
            }
        }
    }

    void Awake()
    {
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Loaded before any singleton starts, so singletons that read
        // GameEngine.buildConfiguration find it already filled.
        GetBuildConfiguration();

        GameEngineSingleton<GameProfile>.Initialize();
        // Empties Unity's asset bundle download cache on every launch.
        Caching.ClearCache();
        GameEngineSingleton<GameEngineAppConfig>.Initialize();
        GameEngineSingleton<GameEngineStorage>.Initialize();
        GameEngineSingleton<GameEngineQuality>.Initialize();
        GameEngineSingleton<GameEngineInAppPurchase>.Initialize();
        GameEngineSingleton<GameEngineAds>.Initialize();
        GameEngineSingleton<GameEngineGameCenter>.Initialize();
        GameEngineSingleton<GameEngineNewsfeed>.Initialize();
        GameEngineSingleton<GameEngineAudio>.Initialize();
        // The event's add accessor removes the handler before adding it, so a repeated Awake does
        // not register it twice.
        GameEngineAppConfig.appConfigDownloadedEvent += OnAppConfigDownloaded;
        GameEngineSingleton<GameEngineInput>.Initialize();
        GameEngineSingleton<GameEngineRecord>.Initialize();

        // A baseline is taken here so that the first poll does not report a change.
        prevScreenWidth = Screen.width;
        prevScreenHeight = Screen.height;
        prevScreenOrientation = Screen.orientation;
        // Polls every 0.1 seconds by method name, so renaming CheckScreenProperties stops the
        // polling without any compile error.
        InvokeRepeating("CheckScreenProperties", 0.1f, 0.1f);
    }

    public void CheckScreenProperties()
    {
        // For example, rotating from 1080x1920 to 1920x1080 changes the width, fires the event
        // once, and then stores the new values so the next poll stays quiet.
        if (Screen.width != prevScreenWidth || Screen.height != prevScreenHeight || prevScreenOrientation != Screen.orientation)
        {
            if (screenPropertiesChanged != null)
            {
                screenPropertiesChanged();
            }
            prevScreenWidth = Screen.width;
            prevScreenHeight = Screen.height;
            prevScreenOrientation = Screen.orientation;
        }
    }

    void Start()
    {
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Only a resume (pauseStatus false) triggers the check. Going into pause does nothing.
        if (!pauseStatus)
        {
            GameEngineSingleton<GameEngineAppConfig>.Instance.CheckForDownload("App Resume");
        }
    }

    /// <summary>
    /// Returns the given url unchanged and logs it.
    /// </summary>
    public string MakeAffiliateLink(string url)
    {
        string linkurl = null;
        if (linkurl == null)
        {
            linkurl = url;
        }

        Debug.Log("GameEngine: Affiliate link '" + linkurl + "'");
        return linkurl;
    }

    public static void ResetAskToRateApp()
    {
    }

    public void AskToRateApp(bool now = false)
    {
    }
}
