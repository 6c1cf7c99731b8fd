using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

[System.Serializable]
public class GameEngineBuildConfiguration {
    public enum ZendatorBuildTarget {
        Android,
        Amazon,
        iOS,
        MacOS,
        Windows10,
        XboxOne,
    }

    [Header("Build Target")]
    public string configurationName = "New configuration";

    public ZendatorBuildTarget buildTarget;
    public string buildDefines;

    [Header("Metadata")]
    public string appName;
    public string appDisplayName;
    public string appStoreID;
    public string appStoreURL;
    public string bundleID;
    public string bundleVersionCode;

    [Header("Version")]
    public string gameVersion = "0.0.0";
    public string gameVersionMultiplayerBase = "0.0.0";


    [Header("AppConfig")]
    public string appConfigBucket;
    public string appConfigVersion;

    [Header("Heyzap")]
    public string heyzap_AdmobApplicationIdentifier;

    [Header("Photon")]
    public bool usesPhoton;

	[Header("PlayFAB")]
	public string titleID;
	public PlayFabSharedSettings playfabSharedSettings;
	public TextAsset[] cloudscriptFiles;
	public CloudScriptVariables[] cloudscriptVariables;

    [Header("Features")]
	[SerializeField]
    bool IsMoreGamesSupported;

    [SerializeField]
    bool IsInAppSupported;

    [SerializeField]
    bool IsTouchSupported;

    [SerializeField]
    bool IsMouseSupported;

    [SerializeField]
    bool IsKeyboardSupported;

    [SerializeField]
    bool IsPatchDownloadSupported;

    [SerializeField]
    bool IsVideoSupported;

    [SerializeField]
    bool IsRatingSupported;

    [SerializeField]
    bool IsLeaderboardSupported;

    [SerializeField]
    bool IsAchievementSupported;

    [SerializeField]
    bool IsShareSupported;

    [SerializeField]
    bool IsWebBrowserSupported;

    [SerializeField]
    bool IsAudioSettingSupported;

    [SerializeField]
    bool IsCameraAccessSupported;

    [SerializeField]
    bool IsFacebookSDKSupported;

    [SerializeField]
    bool IsFacebookSDK_TVSupported;

    [SerializeField]
    bool IsPushNotificationSupported;


    public bool moreGamesSupported {
        get {
            if (GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV()) {
                return false;
            }
            else {
                return IsMoreGamesSupported;
            }
        }

        set {
            IsMoreGamesSupported = value;
        }
    }

    public bool inAppSupported {
        get {
            return IsInAppSupported;
        }

        set {
            IsInAppSupported = value;
        }
    }

    public bool touchSupported {
        get {
            if (GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV()) {
                return false;
            }
            else {
                return IsTouchSupported;
            }
        }

        set {
            IsTouchSupported = value;
        }
    }

    public bool mouseSupported {
        get {
            if (GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV()) {
                return false;
            }
            else {
                return IsMouseSupported;
            }
        }

        set {
            IsMouseSupported = value;
        }
    }

    public bool keyboardSupported {
        get {
            if (GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV()) {
                return false;
            }
            else {
                return IsKeyboardSupported;
            }
        }

        set {
            IsKeyboardSupported = value;
        }
    }

    public bool supportsPatchDownload {
        get {
            return IsPatchDownloadSupported;
        }

        set {
            IsPatchDownloadSupported = value;
        }
    }

    public bool videosSupported {
        get {
            if (GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV()) {
                return false;
            }
            else {
                return IsVideoSupported;
            }
        }

        set {
            IsVideoSupported = value;
        }
    }

    public bool ratingSupported {
        get {
            if (GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV()) {
                return false;
            }
            else {
                return IsRatingSupported;
            }
        }

        set {
            IsRatingSupported = value;
        }
    }

    public bool leaderboardsSupported {
        get {
            if (GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV()) {
                return false;
            }
            else {
                return IsLeaderboardSupported;
            }
        }

        set {
            IsLeaderboardSupported = value;
        }
    }

    public bool achievementsSupported {
        get {
            return IsAchievementSupported;
        }

        set {
            IsAchievementSupported = value;
        }
    }

    public bool isShareSupported {
        get {
            if (GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV()) {
                return false;
            }
            else {
                return IsShareSupported;
            }
        }

        set {
            IsShareSupported = value;
        }
    }

    public bool isWebBrowserSupported {
        get {
            if (GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV()) {
                return false;
            }
            else {
                return IsWebBrowserSupported;
            }
        }

        set {
            IsWebBrowserSupported = value;
        }
    }

    public bool audioSettingSupported {
        get {
            return IsAudioSettingSupported;
        }

        set {
            IsAudioSettingSupported = value;
        }
    }

    public bool cameraAccessSupported {
        get {
            return IsCameraAccessSupported;
        }

        set {
            IsCameraAccessSupported = value;
        }
    }

    public bool isFacebookSDKSupported {
        get {
            if (GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV()) {
                /* first check if we have a configuration override to enable it for android tv, we need this for legacy support */
                if (GameEngineSingleton<PlayerAccount>.Instance.titleData != null && GameEngineSingleton<PlayerAccount>.Instance.titleData.GameConfiguration != null && GameEngineSingleton<PlayerAccount>.Instance.titleData.GameConfiguration.ForceFacebookSDKAndroidTVEnable) {
                    return true;
                }
                /* check if we have a configuration override to disable it for android tv, we need this for legacy support */
                if (GameEngineSingleton<PlayerAccount>.Instance.titleData != null && GameEngineSingleton<PlayerAccount>.Instance.titleData.GameConfiguration != null && GameEngineSingleton<PlayerAccount>.Instance.titleData.GameConfiguration.ForceFacebookSDKAndroidTVDisable) {
                    return false;
                }
                /* else we use the normal configuration */
                return IsFacebookSDK_TVSupported;
            }
            else {
                /* first check if we have a configuration override to enable it */
                if (GameEngineSingleton<PlayerAccount>.Instance.titleData != null && GameEngineSingleton<PlayerAccount>.Instance.titleData.GameConfiguration != null && GameEngineSingleton<PlayerAccount>.Instance.titleData.GameConfiguration.ForceFacebookSDKEnable) {
                    return true;
                }
                /* check if we have a configuration override to disable it */
                if (GameEngineSingleton<PlayerAccount>.Instance.titleData != null && GameEngineSingleton<PlayerAccount>.Instance.titleData.GameConfiguration != null && GameEngineSingleton<PlayerAccount>.Instance.titleData.GameConfiguration.ForceFacebookSDKDisable) {
                    return false;
                }
                /* else we use the normal configuration */
                return IsFacebookSDKSupported;
            }
        }
    }
        
    public bool isPushNotificationSupported {
        get {
            return IsPushNotificationSupported;
        }
    }

    [HeaderAttribute("In App Products")]
    public GameEngineInAppProductDefinition[] inAppProducts;

    [Header("Libraries")]
    public bool includeAdColony;
    public bool includeAdmob;
    public bool includeAppLovin;
    public bool includeLeadbolt;
    public bool includeChartboost;
    public bool includeFyberExchange;
    public bool includeFacebook;
    public bool includeFacebookAudienceNetwork;
    public bool includeIronSource;
    public bool includeUnityAds;
    public bool includeVungle;

    [Header("Game Center")]
    public string[] leaderboards;
    public string[] achievements;

    [Header("Game specific")]
    public GameConfiguration gameConfiguration;

    [Header("References")]
    public string unityID;
    public string facebookInviteURL;
    public string facebookInvitePreviewURL;
    public string facebookID;

    [HideInInspector]
    public string amazon_gameCircleApiKey;
    [HideInInspector]
    public string android_googleLicenseKey;
    [HideInInspector]
    public string android_googlePlayServicesId;
    [HideInInspector]
    public string android_googlePlayWebClientID;
    [HideInInspector]
    public string android_apiConsoleProjectID;
    [HideInInspector]
    public string macos_appStoreCategory;
    [HideInInspector]
    public bool macos_signApplication;

    [HideInInspector]
    public string xboxone_titleId;
    [HideInInspector]
    public string xboxone_scId;
    [HideInInspector]
    public string xboxone_sandboxId;
    [HideInInspector]
    public string xboxone_presenceId;

    public bool HasFriendSupport = true;


    public void Copy(GameEngineBuildConfiguration from) {
        configurationName = from.configurationName;

        buildTarget = from.buildTarget;

        appName = from.appName;
        appDisplayName = from.appDisplayName;
        appStoreID = from.appStoreID;
        appStoreURL = from.appStoreURL;
        bundleID = from.bundleID;
        gameVersion = from.gameVersion;
        gameVersionMultiplayerBase = from.gameVersionMultiplayerBase;

        appConfigBucket = from.appConfigBucket;
        appConfigVersion = from.appConfigVersion;

        moreGamesSupported = from.moreGamesSupported;
        inAppSupported = from.inAppSupported;
        touchSupported = from.touchSupported;
        mouseSupported = from.mouseSupported;
        keyboardSupported = from.keyboardSupported;
        supportsPatchDownload = from.supportsPatchDownload;
        videosSupported = from.videosSupported;
        ratingSupported = from.ratingSupported;
        leaderboardsSupported = from.leaderboardsSupported;
        achievementsSupported = from.achievementsSupported;

        bundleVersionCode = from.bundleVersionCode;

        unityID = from.unityID;
    }



}
