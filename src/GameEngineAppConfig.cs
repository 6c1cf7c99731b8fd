/*
 * Downloads a platform-specific plist app configuration, replaces appConfig with it, and then
 * notifies storage and subscribers. Awake builds the URL from the build configuration's bucket and
 * version plus a timestamp query, then requests a download. CheckForDownload skips if there is no
 * URL, a download is running, or a successful download happened less than an hour ago; otherwise
 * it records the attempt time and starts the DownloadAppConfig coroutine. The download completes
 * asynchronously, so appConfig holds an empty list until then.
 */
using System;
using System.Collections;
using UnityEngine;

[PrefabAttribute] 
public class GameEngineAppConfig : GameEngineSingleton<GameEngineAppConfig> 
{
	public bool hasDownloaded;
	public bool isDownloading;

	public string appConfigFile;

    public GameEnginePropertyList appConfig;

	public delegate void AppConfigDownloadedDelegate();

	private static event AppConfigDownloadedDelegate _appConfigDownloadedEvent;

	public static event AppConfigDownloadedDelegate appConfigDownloadedEvent
    {
        add
        { 
            // Removing the handler before adding it means a handler subscribed twice still runs
            // once per download.
            _appConfigDownloadedEvent -= value;
            _appConfigDownloadedEvent += value; 
        }
        remove { _appConfigDownloadedEvent -= value; }
    }

	private IEnumerator DownloadAppConfig()
	{
        WWW www = new WWW(appConfigFile);
        // Waits until the request finishes, whether it succeeded or failed.
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            AppConfigDownloaded(www);
		}
        else
        {
            Debug.Log("GameEngineAppConfig: Failed to download appconfig, " + www.error);
        }
        // Cleared on both success and failure, so a later check can retry.
        isDownloading = false;
	}
	
	public void CheckForDownload(string reason)
	{
        if (appConfigFile == null || isDownloading)
        {
            return;
        }

        // The one-hour throttle applies only after a successful download. Until then, every call
        // retries once the previous attempt has ended.
        if (hasDownloaded)
        {
            DateTime lastDownloadTime = GameEngineSingleton<GameEngineStorage>.Instance.plist.getDate("AppConfigLastDownloadDate", DateTime.MinValue);
            // A missing date reads as DateTime.MinValue, which makes the elapsed time huge, so the
            // download proceeds.
            if (lastDownloadTime == DateTime.MinValue)
            {
                // Never downloaded .. some error
                lastDownloadTime = DateTime.MinValue;
                GameEngineSingleton<GameEngineStorage>.Instance.plist.setDate("AppConfigLastDownloadDate", lastDownloadTime);
            }

            // Uses local time. For example, a last download at 10:00 and a resume at 10:40 gives
            // 2400 s, which is under 3600, so the check is skipped; a resume at 11:05 downloads
            // again.
            if (DateTime.Now.Subtract(lastDownloadTime).TotalSeconds < 60 * 60 /*1 Hour*/)
            {
                Debug.Log("GameEngineAppConfig: don't downloaded appconfig, too early");
                return;
            }
        }

        isDownloading = true;
        // The time is stored when the attempt starts, not when it succeeds.
        GameEngineSingleton<GameEngineStorage>.Instance.plist.setDate("AppConfigLastDownloadDate", DateTime.Now);
        StartCoroutine("DownloadAppConfig");
    }

    void Awake()
    {
        appConfig = new GameEnginePropertyList();

        switch (GameEngineSingleton<GameEngineDevice>.Instance.platform)
        {
            case GameEngineDevice.Platform.Android:
                appConfigFile = "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + "." + GameEngineSingleton<GameEngineDevice>.Instance.platformName + ".plist";
                break;
            case GameEngineDevice.Platform.Amazon:
                appConfigFile = "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + "." + GameEngineSingleton<GameEngineDevice>.Instance.platformName + ".plist";
                break;
            case GameEngineDevice.Platform.WSA:
                appConfigFile = "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + ".windows.plist";
                break;
            case GameEngineDevice.Platform.MacOS:
                appConfigFile = "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + "." + GameEngineSingleton<GameEngineDevice>.Instance.platformName + ".plist";
                break;
            case GameEngineDevice.Platform.WebGL:
                appConfigFile = "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + ".webgl.plist";
                // WebGL returns from Awake, so its URL gets no nocache query and no download
                // starts at launch.
                return;
            case GameEngineDevice.Platform.XboxOne:
                appConfigFile = "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + ".xboxone.plist";
                break;
            default:
                appConfigFile = "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + ".plist";
                break;
        }

        // Appends seconds since 1970 as a cache-busting query. The value is fixed at Awake, so
        // every download in the session reuses it.
        appConfigFile = appConfigFile + "?nocache=" + DateTime.Now.Subtract(new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;

        CheckForDownload("App Start");
    }

	void Start()
    {
    }

	void AppConfigDownloaded(WWW www)
    {
        hasDownloaded = true;

        // The new list replaces the old one instead of merging into it.
        appConfig = new GameEnginePropertyList();
        appConfig.LoadFromString(www.text);
        
        // Storage is notified before the event subscribers.
        GameEngineSingleton<GameEngineStorage>.Instance.OnAppConfigDownloaded();
        _appConfigDownloadedEvent?.Invoke();
    }
}
