/*
 * Keeps the client-side model of the player's online account and routes every PlayFab request the
 * game makes: login and relogin checks, profile and statistics, economy and purchases, cloud
 * script calls, event collections, leaderboards, friends, notifications, offers, rewards and
 * stores. Requests go out through the GameEnginePlayerAccountPlayFab singleton. Their callbacks
 * write results into userProfile, titleData and the various caches, then raise the static events
 * the UI listens to. Awake builds the stores list, profile, caches, title data and currency tables
 * in an order that later steps depend on, hooks in-app purchase results and starts a relogin check
 * that runs every second. Errors pass through FormatError, which can flag an invalid session that
 * then blocks further calls via ErrorOnInvalidState, and currency balances are mirrored to local
 * plist storage so offline spending can be replayed to a cloud script on the next login.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using Stores;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Random= UnityEngine.Random;


/// <summary>
/// Abstract generic singleton base for the account object, tied to the PlayerAccount prefab by the
/// attribute. Many members read state through GameEngineSingleton&lt;PlayerAccount&gt;.Instance
/// rather than this, so the fields of this instance and the state those members read are the same
/// only when this object is that singleton. Static events belong to each closed generic type, so
/// every T has its own set of subscribers.
/// </summary>
[Prefab("PlayerAccount")]
public abstract class GameEnginePlayerAccount<T>: GameEngineSingleton<T> where T : GameEngineSingleton<T>
{   
    // The user profile, basically containing user data only when logged in
    public PlayerAccountProfile userProfile;

    // A default texture for any profile that has no profile picture
    public Sprite userDefaultProfilePicture;

    // The catalog items of the game
    public List<CatalogItem> catalogItems;

    // Whether the session of the user is valid or not, when the session is invalid all communication with playfab will fail
    public bool invalidSession = false;
    /// <summary>
    /// Set by the first ReportRelogin call and cleared by Login, so each login logs and reports at
    /// most one relogin reason.
    /// </summary>
    private bool reloginReasonReported = false;

    // Whether or not the game version is out dated
    public bool invalidGameVersion = false;

    // Time of login
    public DateTime loginTime = DateTime.MinValue;
    /// <summary>
    /// Limit on how long a login counts as fresh. IsReLoginRequired compares it with the seconds
    /// elapsed since loginTime, so with 30 a login at 10:00:00 asks for relogin from 10:00:31 on.
    /// </summary>
    public int loginSessionDurationInSeconds = 30;

    // Required game version is the XXX.XXX.XXX version of the game which is loosely backwards compatible
    public string requiredGameVersion = "0.0.0";
    // Recommended game version is the XXX.XXX.XXX version of the game with hotfixes that doesn't require user update
    public string recommendedGameVersion = "0.0.0";

    // Avatar cache for common online avatars
    public Dictionary<string, Sprite> avatarCache;

    // Currency configuration
    public GameEnginePlayerAccountCurrencyConfiguration[] currencyConfiguration;
    /// <summary>
    /// Lookup by currency shortName, built by InitializeCurrency from currencyConfiguration. A
    /// duplicate shortName makes Dictionary.Add throw during Awake.
    /// </summary>
    public Dictionary<string,GameEnginePlayerAccountCurrencyConfiguration> dictCurrencyConfiguration;
    /// <summary>
    /// Every configured currency shortName in array order.
    /// CanPurchaseAnyItemWithCashVirtualCurrency passes this list as its currency filter.
    /// </summary>
    public List<string> listPurchaseCurrencies;

    // Event information

    public List<EventCollection> eventCollections;
    /// <summary>
    /// Guard that allows only one UpdateEventCollections request at a time. Both the success
    /// callback and the failure callback clear it.
    /// </summary>
    public bool isUpdatingEventCollections = false;

    // Event dispatcher for event collection updated
    public static Action onEventCollectionsUpdated;

    // Debug : expire these events
    public List<string> DEBUG_ExpireEvents;

    // Callbacks
    public Action<GameEnginePurchaseItemResult> purchaseItemSuccess;
    /// <summary>
    /// Only one pending pair of purchase callbacks exists. SetPurchaseCallbacks overwrites both,
    /// and PerformPurchaseCallback or PerformPurchaseCallbackFailed clears both before invoking one
    /// of them, so each purchase resolves at most once.
    /// </summary>
    public Action<GameEnginePlayerAccountErrorPurchase> purchaseItemFailed;

    // Leaderboard
    public Dictionary<string, GameEnginePlayerAccountLeaderboardResults> leaderboardCache;
    /// <summary>
    /// Last known reset time per leaderboard name, filled by GetResetTime. GetResetTime treats an
    /// entry as final only while it still lies in the future.
    /// </summary>
    public Dictionary<string, DateTime> leaderboardCacheResetTime;

    // Notifications
    public List<GameEnginePlayerAccountNotification> titleNews;
    /// <summary>
    /// Created empty by GetTitleNews. UpdateNotifications appends to this list, so GetTitleNews
    /// must have run before notifications arrive from cloud scripts or read-only user data.
    /// </summary>
    public List<GameEnginePlayerAccountNotification> playerNotifications;
    /// <summary>
    /// Created on the first GetTitleNews call and kept across later calls, unlike the two
    /// notification lists, which are rebuilt each time.
    /// </summary>
    public List<string> notificationShownInSession;

    // Offers
    public List<GameEngineOfferItem> availableOffers = new List<GameEngineOfferItem>();
    /// <summary>
    /// Offer currently shown on the offer button. OnOfferSelected changes it and restarts the
    /// switch timer, and UpdateOffers clears it once it is no longer in availableOffers.
    /// </summary>
    public GameEngineOfferItem activeOffer;

    // Rewards
    public List<GameEngineRewardItem> availableRewards = new List<GameEngineRewardItem>();

    // Stores
    public List<GameEngineStore> stores;

    // Title data
    public PlayerAccountTitleData titleData;

    // Event dispatcher for account info updated
    public static event Action onAccountInfoUpdated; 

    // Event dispatcher for inventory updated
    public static event Action onInventoryUpdated; 

    // Event dispatcher for offer changed
    public static event Action onOfferChanged; 

    // Event dispatcher for offer changed
    public static event Action onOfferReceived; 

    // Event dispatcher for offer changed
    public static event Action onRewardReceived; 

    // Event dispatcher for title data received
    public static event Action onTitleDataReceived;

    // Event dispatcher for notification received
    public static event Action<GameEnginePlayerAccountNotification> onNotificationReceived;

    // Event dispatcher for virtual currency changed
    public static event Action onVirtualCurrencyChanged; 

    // Event dispatcher for items purchased
    public static event Action<GameEngineItemDefinition> onItemPurchased; 

    // Event dispatcher for player login
    public static event Action onPlayerLogin; 

    // Event dispatcher for player login with result
    public static event Action<GameEnginePlayerAccountLoginResult> onPlayerLoginWithResult;

    // Event dispatcher for rewards available for collection
    public static event Action onRewardAvailable;

    // Event dispatcher for relogin required
    public static event Action onReLoginRequired;

    /// <summary>
    /// Initialization order matters here. CreateStores runs first because InitializeTitleData calls
    /// UpdateCatalog, whose success path walks the stores list through AddStore, and catalogItems
    /// is created before any catalog callback can fill it. InitializeCurrency iterates the
    /// serialized currencyConfiguration array, and InitializeEvents hooks title data arrival so the
    /// event polling can start later.
    /// </summary>
    public virtual void Awake()
    {
        CreateStores();
        userProfile = new PlayerAccountProfile(true);
        catalogItems = new List<CatalogItem>();
        InitializeAvatarCache();
        InitializeTitleData();
        InitializeCurrency();
        InitializeLeaderboard();
        InitializeEvents();


        // Real-money purchases finish through these two handlers and not through
        // PurchaseItemWithRealCurrency, which only starts the store flow.
        GameEngineInAppPurchase.productPurchasedEvent += OnValidatePurchaseSuccess;
        GameEngineInAppPurchase.productFailedEvent += OnProductPurchaseFailed;

        // Calls LoginCheck by name at once and then every second for the life of this component.
        // The method is found by its string name, so renaming LoginCheck stops the check without a
        // compile error.
        InvokeRepeating("LoginCheck", 0, 1);


    }

    /// <summary>
    /// Both real network reachability and the GameProfile offline simulation switch can count as no
    /// connection. IsReLoginRequired uses this to ask for relogin when a logged-in player loses the
    /// network.
    /// </summary>
    public virtual bool InternetReachable()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return false;
        }

        // Lets offline behaviour be tested on a connected device through the GameProfile switch.
        if (GameEngineSingleton<GameProfile>.Instance.simulateOfflineMode)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Stamps the local clock time from which IsReLoginRequired measures the session length. Every
    /// login path calls this before SyncOfflineStorage.
    /// </summary>
    public virtual void OnPlayerLoggedIn(GameEnginePlayerAccountLoginResult loginResult)
    {
        loginTime = DateTime.Now;
    }
    
    // When account info is updated, dispatch an event for it
    public virtual void OnAccountInfoUpdated()
    {
        if (onAccountInfoUpdated != null)
        {
            onAccountInfoUpdated();
        }
    }

    // Eventhandler for inventory updates
    public virtual void OnInventoryUpdated()
    {
        if (onInventoryUpdated != null)
        {
            onInventoryUpdated();
        }
    }

    // Eventhandler for offer changes
    public virtual void OnOfferChanged()
    {
        if (onOfferChanged != null)
        {
            onOfferChanged();
        }
    }

    /// <summary>
    /// Same null-checked dispatch as the other On* wrappers. The methods are virtual, so a subclass
    /// can react before listeners are notified.
    /// </summary>
    public virtual void OnOfferRecevied()
    {
        if (onOfferReceived != null)
        {
            onOfferReceived();
        }
    }

    public virtual void OnRewardReceived()
    {
        if (onRewardReceived != null)
        {
            onRewardReceived();
        }
    }

    public virtual void OnNotificationReceived(GameEnginePlayerAccountNotification notification)
    {
        if (onNotificationReceived != null)
        {
            onNotificationReceived(notification);
        }
    }

    // Eventhandler for title data received
    public virtual void OnTitleDataReceived()
    {
        // The loaded title data runs its own processing first, so subscribers such as
        // EventsTitleDataReceived see titleData in its updated state. The title data used here is
        // always the PlayerAccount singleton's.
        if (GameEngineSingleton<PlayerAccount>.Instance.titleData != null)
        {
            GameEngineSingleton<PlayerAccount>.Instance.titleData.OnTitleDataReceived();
        }

        if (onTitleDataReceived != null)
        {
            onTitleDataReceived();
        }
    }

    public virtual void ReLoginRequired()
    {
        if (onReLoginRequired != null)
        {
            onReLoginRequired();
        }
    }

    /// <summary>
    /// Raises the parameterless login event and then the one that carries the result. Listeners
    /// that need newPlayerAccount must subscribe to onPlayerLoginWithResult.
    /// </summary>
    public virtual void OnPlayerLogin(GameEnginePlayerAccountLoginResult result)
    {
        if (onPlayerLogin != null)
        {
            onPlayerLogin();
        }

        if (onPlayerLoginWithResult != null)
        {
            onPlayerLoginWithResult(result);
        }
    }

    /// <summary>
    /// Writes a single key with the Public permission. When no one is logged in the write is
    /// dropped with no callback or error, and the local userProfile.userData is not changed here.
    /// </summary>
    public virtual void UpdatePlayerData(string key, string value)
    {
        if (GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
        {
            GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.UpdateUserData(new Dictionary<string, string>()
            {
                {key, value}
            }, "Public");
        }
    }

    /// <summary>
    /// Reads only the locally cached userData. It returns null both for a missing key and for a key
    /// stored with a null value.
    /// </summary>
    public virtual string GetPlayerData(string key)
    {
        if (userProfile.userData.ContainsKey(key))
        {
            return userProfile.userData[key];
        }

        return null;
    }

    /// <summary>
    /// Reads from the given profile, or from the local user when profile is null. It falls back to
    /// defaultValue when that statistic has never been received.
    /// </summary>
    public virtual int GetPlayerStatisticValue(string key, int defaultValue, PlayerAccountProfile profile = null)
    {
        if (profile == null)
        {
            profile = userProfile;
        }
        int value;
        if (!profile.userStatistics.TryGetValue(key, out value))
        {
            return defaultValue;
        }
        return value;
    }

    // Updates user account data
    public void UpdateAccountData(Action<GameEnginePlayerAccountUpdateAccountDataResult> _result, Action<GameEnginePlayerAccountError> _error)
    {
        // Refreshes userProfile from the server and reports success with an empty result object.
        // The avatar refresh below starts at once and does not wait for this request.
        GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.UpdateAccountInfo(userProfile, (GetPlayerCombinedInfoResult result) =>
        {
            if (_result != null)
            {
                _result(new GameEnginePlayerAccountUpdateAccountDataResult());
            }

        }, (PlayFab.PlayFabError error) =>
        {
            if (_error != null)
            {
                _error(FormatError(error));
            }
        });

        UpdateLocalUserAvatar();
    }

    /// <summary>
    /// Each argument is optional. A null inventory keeps the current one, and a null currency
    /// dictionary keeps both the balances and the recharge times. New balances are written to
    /// offline storage before listeners hear of the change, and onAccountInfoUpdated fires even
    /// when both arguments are null.
    /// </summary>
    public virtual void UpdateLocalEconomy(List<ItemInstance> _userInventory, Dictionary<string, int> _userVirtualCurrency, Dictionary<string, VirtualCurrencyRechargeTime> _userVirtualCurrencyRechargeTimes)
    {
        if (_userInventory != null)
        {
            userProfile.userInventory = _userInventory;
            OnUserInventoryChanged();
        }
        if (_userVirtualCurrency != null)
        {
            userProfile.userVirtualCurrency = _userVirtualCurrency;
            userProfile.userVirtualCurrencyRechargeTimes = _userVirtualCurrencyRechargeTimes;
            UpdateOfflineStorage();
            OnVirtualCurrencyChanged();
        }

        OnAccountInfoUpdated();
    }

    /// <summary>
    /// All overloads end in HandleError, so every formatted error is logged with the title ID
    /// removed from its message.
    /// </summary>
    public virtual GameEnginePlayerAccountError FormatError(PlayFabError _error)
    {
        GameEnginePlayerAccountError error = new GameEnginePlayerAccountError();
        return FormatError(error, _error);
    }

    public virtual GameEnginePlayerAccountError FormatError(string errorMessage)
    {
        GameEnginePlayerAccountError error = new GameEnginePlayerAccountError();
        return FormatError(error, errorMessage);
    }

    /// <summary>
    /// Builds errorMessage from the PlayFab error report plus one line per detail entry. For
    /// ErrorDetails Username: [too short, taken], the report gains a line reading too short, taken.
    /// An InvalidSessionTicket error sets invalidSession, which makes ErrorOnInvalidState refuse
    /// every later call. The method returns the object it received, so callers can cast the result
    /// back to the subclass they passed in.
    /// </summary>
    public virtual GameEnginePlayerAccountError FormatError(GameEnginePlayerAccountError error, PlayFabError _error)
    {
        string errorStr;

        errorStr = _error.GenerateErrorReport();

        if (_error.ErrorDetails != null && errorStr != null)
        {
            foreach (KeyValuePair<string, List<string>> detailList in _error.ErrorDetails)
            {
                errorStr = errorStr + "\n" + string.Join(", ", detailList.Value.ToArray());
            }
        }

        error.playFabError = _error;
        error.errorMessage = errorStr;

        if (_error.Error == PlayFabErrorCode.InvalidSessionTicket)
        {
            invalidSession = true;
        }

        HandleError(error);

        return error;
    }

    /// <summary>
    /// For plain-text errors playFabError is set to null, so this path never changes the session
    /// flag.
    /// </summary>
    public virtual GameEnginePlayerAccountError FormatError(GameEnginePlayerAccountError error, string errorMessage)
    {
        error.playFabError = null;
        error.errorMessage = errorMessage;

        HandleError(error);

        if (error.playFabError != null &&  error.playFabError.Error == PlayFabErrorCode.InvalidSessionTicket)
        {
            invalidSession = true;
        }

        return error;
    }

    /// <summary>
    /// Guard used at the top of cloud script requests. It returns true and reports through _error
    /// when no user is logged in or the session is flagged invalid, checking login first. Callers
    /// must stop when it returns true.
    /// </summary>
    public virtual bool ErrorOnInvalidState(Action<GameEnginePlayerAccountErrorExecuteCloudScript> _error)
    {
        if (!GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
        {
            if (_error != null)
            {
                _error(new GameEnginePlayerAccountErrorExecuteCloudScript{ errorMessage = "Player not logged in"} );
            }
            return true;
        }
        if (GameEngineSingleton<PlayerAccount>.Instance.IsSessionInValid())
        {
            if (_error != null)
            {
                _error(new GameEnginePlayerAccountErrorExecuteCloudScript{ errorMessage = "Invalid Session"} );
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same checks, but the message is wrapped in a generated NotAuthenticated PlayFab error and
    /// passed through FormatError, so it is also logged.
    /// </summary>
    public virtual bool ErrorOnInvalidState(Action<GameEnginePlayerAccountError> _error)
    {
        if (!GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
        {
            if (_error != null)
            {
                _error(FormatError(GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.GeneratePlayfabError("Player not logged in", PlayFabErrorCode.NotAuthenticated)));
            }
            return true;
        }
        if (GameEngineSingleton<PlayerAccount>.Instance.IsSessionInValid())
        {
            if (_error != null)
            {
                _error(FormatError(GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.GeneratePlayfabError("Invalid session", PlayFabErrorCode.NotAuthenticated)));
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Variant for callers that expect the raw PlayFab error. FormatError is skipped, so nothing is
    /// logged.
    /// </summary>
    public virtual bool ErrorOnInvalidState(Action<PlayFabError> _error)
    {
        if (!GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
        {
            if (_error != null)
            {
                _error(GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.GeneratePlayfabError("Player not logged in",PlayFabErrorCode.NotAuthenticated));
            }
            return true;
        }
        if (GameEngineSingleton<PlayerAccount>.Instance.IsSessionInValid())
        {
            if (_error != null)
            {
                _error(GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.GeneratePlayfabError("Invalid session", PlayFabErrorCode.NotAuthenticated));
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Silent variant for background work such as event polling and analytics writes, which simply
    /// skip when the account cannot reach the server.
    /// </summary>
    public virtual bool ErrorOnInvalidState()
    {
        if (!GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
        {
            return true;
        }
        if (GameEngineSingleton<PlayerAccount>.Instance.IsSessionInValid())
        {
            return true;
        }
        return false;
    }


    // Check if session is expired
    public virtual bool IsSessionInValid()
    {
        return invalidSession;
    }

    // Strips the title ID from the error message
    public virtual void HandleError(GameEnginePlayerAccountError error)
    {
        // Removes the configured title ID from the message only in its all-lowercase and
        // all-uppercase forms. With a title ID of AB12, ab12 and AB12 are removed and Ab12 stays.
        // The message is always logged afterwards.
        if (error != null && error.errorMessage != null)
        {
            if (error.errorMessage.Contains(GameEngine.buildConfiguration.titleID.ToLower()))
            {
                error.errorMessage = error.errorMessage.Replace(GameEngine.buildConfiguration.titleID.ToLower(), string.Empty);
            }
            if (error.errorMessage.Contains(GameEngine.buildConfiguration.titleID.ToUpper()))
            {
                error.errorMessage = error.errorMessage.Replace(GameEngine.buildConfiguration.titleID.ToUpper(), string.Empty);
            }
        }
        Debug.Log("GameEnginePlayerAccount: Error '" + error.errorMessage + "'");
    }

    // Get public user profile information from playfab
    public virtual void GetPlayerProfile(string playerID, Action<PlayerAccountProfile> _result, Action<GameEnginePlayerAccountError> _error)
    {

        // Builds a fresh profile with the constructor flag false, while the local profile in Awake
        // uses true. UpdateAccountInfo fills it in place, and it is handed back only on success.
        PlayerAccountProfile profile = new PlayerAccountProfile(false);
        profile.userPlayerAccountID = playerID;

        GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.UpdateAccountInfo(profile, (GetPlayerCombinedInfoResult a) =>
        {

            if (_result != null)
            {
                _result(profile);
            }

        }, (PlayFab.PlayFabError error) =>
        {
            if (_error != null)
            {
                _error(FormatError(error));
            }
        });
    }

    // Generate the JSON object as a string
    public string JSONDictionaryToJSONString(Dictionary<string, string> dict)
    {
        // Builds JSON text by hand. Keys are quoted and values are inserted verbatim, so each
        // value must already be a JSON literal, and null or empty values are dropped. For A = 1, B
        // = empty and C = [2,3] the output is {"A" : 1 , "C" : [2,3]}, and an empty dictionary
        // gives {}.
        bool first = true;
        string JSONString = "{";
        foreach (KeyValuePair<string, string> entry in dict)
        {
            if (!string.IsNullOrEmpty(entry.Value)) // no empty data allowed!
            {
                if (!first)
                {
                    JSONString += " , ";
                }
                JSONString += "\"" + entry.Key + "\" : " + entry.Value; // see playfab documentation for JSON object - Read Only Data
                first = false;
            }
        }
        return JSONString + "}";
    }

    // Initialize the sprite cache, use this wisely!
    public void InitializeAvatarCache()
    {
        // Cache of downloaded sprites keyed by URL. Entries are never removed, so every distinct
        // avatar URL fetched stays in memory for the session.
        avatarCache = new Dictionary<string, Sprite>();
    }

    // Returns the user profile avatar URL

    public string GetLocalUserAvatarURL()
    {
        // Only Facebook-linked accounts have an avatar URL that can be built. Any other account
        // gets null, and GetAvatarFromURL answers null with a null sprite.
        if (GameEngineSingleton<PlayerAccount>.Instance.userProfile.IsFacebookAccount())
        {
            return "https://graph.facebook.com/" + GameEngineSingleton<PlayerAccount>.Instance.userProfile.FacebookID() + "/picture?type=square&width=128&height=128";
        }
        return null;
    }

    // Sets the users avatar url to the playfab server
    public void SetLocalUserAvatarURL()
    {
        // Accounts without an avatar URL skip the server update. Success is ignored and failure is
        // only logged.
        string url = GetLocalUserAvatarURL();
        if (!string.IsNullOrEmpty(url))
        {
            UpdateAvatarUrlRequest req = new UpdateAvatarUrlRequest();
            req.ImageUrl = url;
            PlayFabClientAPI.UpdateAvatarUrl(req, null, (PlayFabError error) =>
            {
                Debug.LogError("SetUserAvatarURL: failed to update avatar URL");
            });
        }
    }

    // Update my current avatar
    public static IEnumerator GetAvatarFromURL_( string url, Action<Sprite> _result)
    {
        // Coroutine behind GetAvatarFromURL. It always calls _result exactly once, with null when
        // the download fails or yields no texture. The sprite covers the whole texture with its
        // pivot at the bottom-left corner. Only the first sprite stored for a URL is kept in the
        // PlayerAccount cache, so when two downloads of one URL overlap both run, but the later
        // sprite is not cached.
        Sprite sprite = null;

        // The URL is escaped here before the request, so callers pass it unescaped.
        WWW www = new WWW(Uri.EscapeUriString(url));

        // Wait for download to complete
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogWarning("GetAvatarFromURL_: failed to download '" + url + "' with " + www.error);
        } else {
            
            // assign texture
            Texture2D texture = www.texture;
            if (texture != null)
            {
                sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2());

                if (sprite != null)
                {
                    if (!GameEngineSingleton<PlayerAccount>.Instance.avatarCache.ContainsKey(url))
                    {
                        GameEngineSingleton<PlayerAccount>.Instance.avatarCache.Add(url, sprite);
                    }
                }
            }
        }
        if (_result != null)
        {
            _result(sprite);
        }
    }

    /// <summary>
    /// Answers from the cache at once when possible; an empty URL returns null at once as well.
    /// Otherwise the download runs as a coroutine on the PlayerAccount singleton, so the callback
    /// arrives on a later frame.
    /// </summary>
    public static void GetAvatarFromURL(string url, Action<Sprite> _result)
    {
        if (string.IsNullOrEmpty(url))
        { 
            if (_result != null)
            {
                _result(null);
            }
        } 
        else if (GameEngineSingleton<PlayerAccount>.Instance.avatarCache.ContainsKey(url))
        {
            if (_result != null)
            {
                _result(GameEngineSingleton<PlayerAccount>.Instance.avatarCache[url]);
            }
        }
        else 
        { 
            GameEngineSingleton<PlayerAccount>.Instance.StartCoroutine(GetAvatarFromURL_(url, _result));
        }
    }

    public void UpdateLocalUserAvatar()
    {
        // After a successful download the picture is saved to profileImage.png, the file that
        // GetCachedProfilePicture reads and LogOut deletes. Only then is the profile updated and
        // listeners told. A null sprite leaves everything unchanged.
        GameEnginePlayerAccount<PlayerAccount>.GetAvatarFromURL(GetLocalUserAvatarURL(), (Sprite sprite)=>
        {
            if (sprite != null)
            {
                GameEngineMisc.SaveTextureToFile(sprite.texture, "profileImage.png");

                userProfile.userProfilePicture = sprite;
                OnAccountInfoUpdated();
            }
        });
    }

    public static void GetUserFacebookAvatar(string facebookID, Action<Sprite> _result)
    {
            // Uses the large picture variant rather than the fixed 128-pixel square used for the
            // local user.
            GameEnginePlayerAccount<PlayerAccount>.GetAvatarFromURL("https://graph.facebook.com/" + facebookID + "/picture?type=large", _result);
    }

    public void GetCachedProfilePicture(GameEnginePlayerAccountProfile profile)
    {
        // Restores the picture saved by UpdateLocalUserAvatar so a profile can show it before any
        // download finishes. Without the file the profile is left as it is.
        Texture2D texture = GameEngineMisc.LoadTextureFromFile("profileImage.png");
        if (texture != null)
        {
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2());

            if (sprite != null)
            {
                profile.userProfilePicture = sprite;
            }
        }
    }

    // Adds the default arguments sent with every cloud script call
    public virtual Dictionary<string, object> ExecuteCloudScriptBuildArguments(Dictionary<string, object> arguments)
    {
        // Fills in the default keys without overwriting values the caller already set, and changes
        // and returns the dictionary passed in. The platform is always reported as Android,
        // whatever device the game runs on.
        if (arguments == null)
        {
            arguments = new Dictionary<string, object>();
        }
        if (!arguments.ContainsKey("Platform"))
        {
            arguments.Add("Platform", "Android");
        }

        if (!arguments.ContainsKey("GameVersion"))
        {
            arguments.Add("GameVersion", GameEngine.buildConfiguration.gameVersion.ToString());
        }

        if (!arguments.ContainsKey("IsGuest"))
        {
            arguments.Add("IsGuest", GameEngineSingleton<PlayerAccount>.Instance.IsGuest());
        }

        if (!arguments.ContainsKey("IsFacebook"))
        {
            arguments.Add("IsFacebook", GameEngineSingleton<PlayerAccount>.Instance.userProfile.IsFacebookAccount());
        }
        return arguments;

    }

    public virtual void ExecuteCloudScriptParseResultArguments( Dictionary<string, object> dictionary)
    { 
        // User inventory adda result on every script that is executed
        if (dictionary.ContainsKey("UserInventory"))
        {
            // The inventory value is serialized back to text and parsed as a
            // GetUserInventoryResult. It is then applied like any other economy update, which
            // rebuilds item instances, rewards and offers.
            GetUserInventoryResult userInventory = JsonWrapper.DeserializeObject<GetUserInventoryResult>(dictionary["UserInventory"].ToString());
            UpdateLocalEconomy(userInventory.Inventory, userInventory.VirtualCurrency, userInventory.VirtualCurrencyRechargeTimes);
        }

        // Optional user statistics that the server may send back, no need to manage these yet
        if (dictionary.ContainsKey("UserStatistics"))
        {
            List<StatisticValue> userStatistics = JsonWrapper.DeserializeObject<List<StatisticValue>>(dictionary["UserStatistics"].ToString());
            if (userStatistics != null)
            {
                foreach (StatisticValue value in userStatistics)
                {
                    // Statistics are merged by name: received values overwrite stored ones, and
                    // all others keep their previous value.
                    userProfile.userStatistics[value.StatisticName] = value.Value;
                }
            }
            GameEngineSingleton<PlayerAccount>.Instance.OnAccountInfoUpdated();
        }

        if (dictionary.ContainsKey("Notifications") && dictionary["Notifications"] != null)
        {
            // Appended to playerNotifications after removing duplicates by Id.
            UpdateNotifications(dictionary["Notifications"].ToString());
        }

    }

    public void ExecuteCloudScript(string methodName, Dictionary<string, object> arguments, Action<GameEnginePlayerAccountExecuteCloudScriptResult, Dictionary<string, object>> _result, Action<GameEnginePlayerAccountErrorExecuteCloudScript> _error)
    {
        // Untyped form. The result is a generic dictionary, which also lets
        // ExecuteCloudScriptParseResultArguments apply its shared keys.
        ExecuteCloudScript<Dictionary<string, object>>( methodName,  arguments,  _result,  _error);
    }

    public void ExecuteCloudScript<JSONObject>(string methodName, Dictionary<string, object> arguments, Action<GameEnginePlayerAccountExecuteCloudScriptResult, JSONObject> _result, Action<GameEnginePlayerAccountErrorExecuteCloudScript> _error)
    {
        // Sorts the script answer into three outcomes. A script error becomes a
        // CloudScriptAPIRequestError and goes to _error. A function result is deserialized as the
        // type parameter JSONObject, and when that is a dictionary its shared keys are applied
        // before _result runs. With no function result, _result gets the default value, which is
        // null for reference types. Transport failures go through FormatError.
        GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.ExecuteCloudScript(methodName, arguments, (ExecuteCloudScriptResult result) =>
        {

            if (result.Logs != null)
            {
                // Script log lines are written as warnings on every call, whether the script
                // succeeded or not.
                foreach (LogStatement log in result.Logs)
                {
                    Debug.LogWarning("ExecuteCloudScript ("+ methodName + "): " + log.Message);
                }
            }

            if (result.Error != null)
            {

                GameEnginePlayerAccountErrorExecuteCloudScript error = new GameEnginePlayerAccountErrorExecuteCloudScript();
                // errorMessage carries the script's error code and message for display, while
                // playFabError.ErrorMessage names the method that failed.
                error.errorMessage =  "Script Execution Error, " + result.Error.Error + " , " + result.Error.Message;
                error.playFabError = new PlayFabError();
                error.playFabError.Error = PlayFabErrorCode.CloudScriptAPIRequestError;
                error.playFabError.ErrorMessage = methodName + "(), " + result.Error.Error;

                string logStr = string.Empty;
                if (result.Logs != null)
                {
                    foreach (LogStatement log in result.Logs)
                    {
                        logStr = logStr + log.ToString() + "\n";
                    }
                }

                Debug.LogError("GameEnginePlayerAccount: '" + methodName + "' Error '"+ error.errorMessage + "'.\nStack: " + result.Error.StackTrace + "\nLogs: " + logStr);

                if (_error != null)
                {
                    _error(error);
                }
            }
            else if (result.FunctionResult != null)
            {
                string jsonResult = result.FunctionResult.ToString();
                JSONObject resultArguments = JsonWrapper.DeserializeObject<JSONObject>(jsonResult);
                
                Dictionary<string, object> dictResultArguments = resultArguments as Dictionary<string, object>;

                if (dictResultArguments != null)
                {
                    ExecuteCloudScriptParseResultArguments(dictResultArguments);    
                }

                if (_result != null)
                {
                    _result(new GameEnginePlayerAccountExecuteCloudScriptResult(),resultArguments);
                }
            }
            else if (_result != null)
            {
                _result(new GameEnginePlayerAccountExecuteCloudScriptResult(),default(JSONObject));
            }

       }, (PlayFab.PlayFabError error) =>
       {
            if (_error != null)
            {
                GameEnginePlayerAccountErrorExecuteCloudScript formattedError = new GameEnginePlayerAccountErrorExecuteCloudScript();
                // The cast holds because FormatError returns the object it received, which was
                // created as the cloud script error subclass.
                formattedError = (GameEnginePlayerAccountErrorExecuteCloudScript)FormatError(formattedError, error);
                _error(formattedError);
            }
        });
    }


    // Currency configuration
    public void InitializeCurrency()
    {
        // Rebuilt from the serialized currencyConfiguration array on every call. A duplicate
        // shortName throws from Dictionary.Add.
        listPurchaseCurrencies = new List<string>();
        dictCurrencyConfiguration = new Dictionary<string,GameEnginePlayerAccountCurrencyConfiguration>();

        foreach (GameEnginePlayerAccountCurrencyConfiguration config in currencyConfiguration)
        {
            dictCurrencyConfiguration.Add(config.shortName, config);
            listPurchaseCurrencies.Add(config.shortName);
        }
    }

    // Return the correct currency configuration
    public GameEnginePlayerAccountCurrencyConfiguration GetCurrencyConfiguration(string currencyCode)
    {
        if (dictCurrencyConfiguration.ContainsKey(currencyCode))
        {
            return dictCurrencyConfiguration[currencyCode];
        }
        return null; 
    }

    /// <summary>
    /// Returns the first configured currency, in array order, that appears among the bundle's
    /// currencies. With configuration [A, B] and a bundle holding B and A, A is returned; with no
    /// match the result is null.
    /// </summary>
    public GameEnginePlayerAccountCurrencyConfiguration GetCurrencyConfiguration(Dictionary<string,uint> bundledCurrencies)
    {
        foreach (GameEnginePlayerAccountCurrencyConfiguration config in currencyConfiguration)
        {
            if (bundledCurrencies.ContainsKey(config.shortName))
            {
                return config;
            }
        }
        return null; 
    }

    // Event handling
    public virtual void InitializeEvents()
    {
       // Subscribes to the static event of the PlayerAccount closed type, so title data raised
       // through that type restarts event polling.
       GameEnginePlayerAccount<PlayerAccount>.onTitleDataReceived += EventsTitleDataReceived; 
    }

    public virtual void EventsTitleDataReceived()
    {

        // Cancelling first keeps repeated title data from stacking several timers.
        // EventsUpdateRate serves as both the first delay and the interval, in seconds.
        CancelInvoke("PeriodicallyUpdateExpiredEventCollections");
        InvokeRepeating("PeriodicallyUpdateExpiredEventCollections",
            GameEngineSingleton<PlayerAccount>.Instance.titleData.Network.EventsUpdateRate,
            GameEngineSingleton<PlayerAccount>.Instance.titleData.Network.EventsUpdateRate);

        // Marking every stored collection as changed forces EventCollectionChanged to report a
        // change, so the fetch below always replaces titleData.EventCollections.
        DirtyAllEventCollections(true);
        UpdateEventCollections();
    }


    public virtual void PeriodicallyUpdateExpiredEventCollections()
    {
        // Skips silently when logged out or when the session is invalid. An update is requested
        // only if some collection reports HasExpired.
        if (ErrorOnInvalidState())
        {
            return;
        }
        bool needsUpdate = false;

        if (GameEngineSingleton<PlayerAccount>.Instance.titleData.EventCollections != null)
        {
            foreach (EventCollection eventCollection in GameEngineSingleton<PlayerAccount>.Instance.titleData.EventCollections)
            {
                if (eventCollection.HasExpired())
                {
                    needsUpdate = true;
                }
            }
        }
        if (needsUpdate)
        {
            UpdateEventCollections();
        }
    }

    // Event collection handling

    public virtual EventConfiguration GetEventConfigurationForUniqueEventID(string uniqueEventID)
    {
        // Linear search across all collections. It returns the first configuration with that
        // unique ID, or null when the event is not running.
        if (titleData.EventCollections != null)
        {
            foreach (EventCollection eventCollection in GameEngineSingleton<PlayerAccount>.Instance.titleData.EventCollections)
            {
                foreach (EventConfiguration eventConfiguration in eventCollection.EventConfigurations)
                {
                    if (eventConfiguration.UniqueEventID == uniqueEventID)
                    {
                        return eventConfiguration;
                    }

                }
            }
        }

        // event is not running (anymore)
        return null;
    }

    /// <summary>
    /// Returns true as soon as one collection reports HasEventCollectionExpired, and false when no
    /// collections are loaded.
    /// </summary>
    public bool HasAnyEventCollectionExpired()
    {
        if (titleData.EventCollections != null)
        {
            foreach (EventCollection eventCollection in titleData.EventCollections)
            {
                if (eventCollection.HasEventCollectionExpired())
                {
                    return true;
                }
            }

        }
        return false;
    }

    /// <summary>
    /// Makes two passes over the collections. The first links each configuration to its local
    /// definition and its owning collection, and disables configurations that the current
    /// GameProfile cannot find. The second lets expired configurations recompute their leaderboard
    /// reset time. It runs only after all links are set, so UpdateLeaderboardResetTime can use
    /// them. Disabled configurations still take part in the second pass.
    /// </summary>
    public void ParseEventCollections()
    {
        if (titleData.EventCollections != null)
        {
            foreach (EventCollection eventCollection in titleData.EventCollections)
            {
                foreach (EventConfiguration eventConfiguration in eventCollection.EventConfigurations)
                {
                    EventDefinition eventDefinition = GameEngineSingleton<GameProfile>.Instance.GetOnlineEventDefinitionWithID(eventConfiguration.EventID);

                    if (eventDefinition == null)
                    {
                        // event is not available for this game profile
                        eventConfiguration.Disabled = true;
                        continue;
                    }

                    eventConfiguration.eventDefinition = eventDefinition;
                    eventConfiguration.eventCollection = eventCollection;
                }
            }

            // initialize expired events
            foreach (EventCollection eventCollection in titleData.EventCollections)
            {
                foreach (EventConfiguration eventConfiguration in eventCollection.EventConfigurations)
                {
                    if (eventConfiguration.HasExpired())
                    {
                        eventConfiguration.UpdateLeaderboardResetTime();
                    }
                }
            }
        }
    }

    // Compares two event collects and determines their validity

    public bool EventCollectionChanged(EventCollection eventCollection)
    {
        // Decides whether an incoming collection differs from the stored ones. Any stored
        // collection still flagged hasChanged makes every comparison report a change. Otherwise
        // the stored collection with the same Name is compared on ResetNext and on whether one of
        // its event configurations has expired. A name not yet stored is flagged new through
        // SetNew and counts as a change.
        bool found = false;
        foreach (EventCollection eventCollectionExisting in titleData.EventCollections)
        {
            if (eventCollectionExisting.hasChanged)
            {
                return true;
            }
            if (eventCollection.Name == eventCollectionExisting.Name)
            { 
                found = true;

                if (eventCollection.ResetNext != eventCollectionExisting.ResetNext)
                {
                    return true;
                }

                if (eventCollection.HasEventConfigurationExpired() != eventCollectionExisting.HasEventConfigurationExpired())
                {
                    return true;
                }
            }
        }

        if (!found)
        {
            eventCollection.SetNew(true);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Caches each incoming collection's event expiry times and marks the collections that differ
    /// as hasChanged. It also reports a change when a stored collection name is missing from the
    /// incoming list. For example, stored [Weekly, Daily] and incoming [Weekly] with the same
    /// values gives true, because Daily was removed.
    /// </summary>
    public bool EventCollectionsChanged(List<EventCollection> _eventCollections)
    {
        bool changed = false;
        foreach (EventCollection eventCollection in _eventCollections)
        {
            eventCollection.SetCachedExpireTimeForEvents();
            if (EventCollectionChanged(eventCollection))
            {
                eventCollection.hasChanged = true;
                changed = true;
            }
        }

        // check if something has been removed

        foreach (EventCollection eventCollectionExisting in titleData.EventCollections)
        {
            bool found = false;
            foreach (EventCollection eventCollection in _eventCollections)
            {
                if (eventCollection.Name == eventCollectionExisting.Name)
                {
                    found = true;
                }
            }
            if (!found)
            {
                changed = true;
            }
        }

        return changed;
    }

    /// <summary>
    /// Sets the flag only on the stored collections and does nothing when none are loaded.
    /// </summary>
    public void DirtyAllEventCollections(bool dirty)
    {
        if (titleData.EventCollections != null)
        {
            foreach( EventCollection eventCollection in titleData.EventCollections)
            {
                eventCollection.hasChanged = dirty;
            }
        }
    }

    public void GetEventCollections(Action<Dictionary<string, object>> _success, Action _result)
    {
        // Runs the GetEventCollections script without arguments. The second callback is the
        // failure path, and _success receives null when the script returned no value.
        GameEngineSingleton<PlayerAccount>.Instance.ExecuteCloudScript("GetEventCollections", null,  (result, resultArguments) =>
        {
            _success(resultArguments);
       }, (GameEnginePlayerAccountErrorExecuteCloudScript a) =>
       {
            _result();
        });
    }

    public void UpdateEventCollections()
    {
        if (ErrorOnInvalidState())
        {
            return;
        }

        if (isUpdatingEventCollections)
        {
            // Already processing
            return;
        }

        // Set before the request and cleared in both callbacks, so triggers from the timer and
        // from title data that overlap do not start a second fetch.
        isUpdatingEventCollections = true;
    
        Debug.Log("GameEnginePlayerAccountEvents: Updating collections...");

        GetEventCollections((Dictionary<string, object> result) =>
        {
            isUpdatingEventCollections = false;
            if (result != null && result.ContainsKey("EventCollections"))
            {
                // The collections value is serialized back to text and parsed into typed
                // EventCollection objects.
                List<EventCollection> _eventCollection = JsonWrapper.DeserializeObject<List<EventCollection>>(result["EventCollections"].ToString());

                if (EventCollectionsChanged(_eventCollection))
                {
                    // On a change the incoming list replaces the stored one as a whole and is
                    // linked by ParseEventCollections before listeners run. Listeners can read
                    // hasChanged on each collection; the flag is cleared only after they return.
                    titleData.EventCollections = _eventCollection;
                    ParseEventCollections();

                    if (onEventCollectionsUpdated != null)
                    {
                        onEventCollectionsUpdated();
                    }  
                    DirtyAllEventCollections(false);
                }
             }
        }, () =>
       {
            isUpdatingEventCollections = false;
        });
    }

    /// <summary>
    /// Falls back to the local user when profile is null, and to 0 when no balances are loaded. A
    /// currency missing from the dictionary is seeded from its offline plist value, default 0, and
    /// stored, so reading a balance can add an entry.
    /// </summary>
    public virtual int GetVirtualCurrencyBalance(string currencyID, PlayerAccountProfile profile = null)
    {
        if (profile == null)
        {
            profile = userProfile;
        }
        if (profile.userVirtualCurrency == null)
        {
            return 0;
        }

        if (profile.userVirtualCurrency.ContainsKey(currencyID))
        {
            return profile.userVirtualCurrency[currencyID];
        }
        profile.userVirtualCurrency.Add(currencyID,GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("OfflineAccount_Currency_" + currencyID,0));

        return profile.userVirtualCurrency[currencyID];
    }

    // Is item fundable
    public virtual bool IsItemFundable(GameEngineItemDefinition item, GameEngineStoreItemPrices prices)
    { 
        // Compares the balance of the pricing currency with the price. A balance of 90 against a
        // price of 100 is not fundable; a balance of 100 is.
        int balance = GetVirtualCurrencyBalance(prices.purchaseCurrencyID, null);

        if (balance >= prices.purchasePrice)
        {
            return true;
        }
        return false;
    }

    public virtual bool IsFundable(string currency, int price)
    { 
        // Same comparison for a bare currency code and price, and it can also seed a missing
        // balance from offline storage.
        int balance = GetVirtualCurrencyBalance(currency, null);

        if (balance >= price)
        {
            return true;
        }
        return false;
    }

    public virtual void GrantItem(GameEngineItemDefinition item, Action<GameEnginePlayerAccountGrantItemResult> _result, Action<GameEnginePlayerAccountErrorExecuteCloudScript> _error)
    {
        // Stops and reports through _error when logged out or when the session is invalid.
        if (ErrorOnInvalidState(_error))
        {
            return;
        }

        // The script's result dictionary is not read here, but ExecuteCloudScript has already
        // applied any inventory or statistics it carried.
        ExecuteCloudScript("GrantItem", new Dictionary<string, object>
        {
            {"Item", item.itemID}
        }, (r1, r2) =>
        {
            if (_result != null)
            {
                _result(new GameEnginePlayerAccountGrantItemResult());
            }
        }, (error) =>
        {
            if (_error != null)
            {
                _error(error);
            }
        });
    }

    public virtual void OnItemPurchased(GameEngineItemDefinition itemDefinition)
    {   
        // Credits bundled currencies locally at once instead of waiting for a server inventory
        // refresh. A missing currency is added with the bundle amount and an existing one grows by
        // it, so 200 plus a bundle of 500 gives 700. The uint amount is cast to int, and the new
        // balances are then written to offline storage.
        if (itemDefinition._catalogItem.Bundle != null)
        {
            foreach (var currency in itemDefinition._catalogItem.Bundle.BundledVirtualCurrencies)
            {
                string currencyID = currency.Key;
                uint amount = currency.Value;

                if (!GameEngineSingleton<PlayerAccount>.Instance.userProfile.userVirtualCurrency.ContainsKey(currencyID))
                {
                    GameEngineSingleton<PlayerAccount>.Instance.userProfile.userVirtualCurrency.Add(currencyID, (int)amount);
                    Debug.Log("ItemPurchased:ADD=>" + currencyID);
                }
                else
                {
                    GameEngineSingleton<PlayerAccount>.Instance.userProfile.userVirtualCurrency[currencyID] += (int)amount;
                    Debug.Log("ItemPurchased:=>" + currencyID);
                }
            }
        }

        UpdateOfflineStorage();

        if (onItemPurchased != null)
        {
            onItemPurchased(itemDefinition);
        }
    }

    public virtual void OnVirtualCurrencyChanged()
    {
        if (onVirtualCurrencyChanged != null)
        {
            onVirtualCurrencyChanged();
        }
    }

    public virtual void OnRewardAvailable()
    {
        if (onRewardAvailable != null)
        {
            onRewardAvailable();
        }
    }

    public virtual void OnCatalogItemsReceived()
    {

        // An existing definition takes the catalog data. Otherwise a definition is created from
        // the ItemClass name through ScriptableObject.CreateInstance and registered with Items.
        // Items without an ItemClass, or whose class is not a GameEngineItemDefinition, are
        // skipped.
        foreach(CatalogItem catalogItem in GameEngineSingleton<PlayerAccount>.Instance.catalogItems)
        {
            GameEngineItemDefinition itemDefinition = GameEngineSingleton<Items>.Instance.GetItemDefinitionByID(catalogItem.ItemId);
            if (itemDefinition != null)
            {
                itemDefinition.OnCatalogItemReceived(catalogItem);
            }
            else if (!string.IsNullOrEmpty(catalogItem.ItemClass))
            {
                // Item not supported in code, so create it
                itemDefinition = ScriptableObject.CreateInstance(catalogItem.ItemClass) as GameEngineItemDefinition;
                if (itemDefinition != null)
                {
                    GameEngineSingleton<Items>.Instance.AddItem(itemDefinition);
                    itemDefinition.OnCatalogItemReceived(catalogItem);
                }

            }
        }
    }

    public virtual void SetPurchaseCallbacks(Action<GameEnginePurchaseItemResult> _result, Action<GameEnginePlayerAccountErrorPurchase> _error)
    {
        purchaseItemSuccess = _result;
        purchaseItemFailed = _error;
    }

    public virtual void PerformPurchaseCallbackFailed(GameEnginePlayerAccountError error)
    {
        // The callback is copied and both fields are cleared before it runs, so the callback can
        // start a new purchase without its own new callbacks being wiped. The cast needs the error
        // to be a GameEnginePlayerAccountErrorPurchase, which is why every purchase path formats
        // into a new instance of that type.
        Action<GameEnginePlayerAccountErrorPurchase> failed = purchaseItemFailed;
        purchaseItemSuccess = null;
        purchaseItemFailed = null;
        if (failed != null)
        {
            failed((GameEnginePlayerAccountErrorPurchase)error);
        }
    }

    public virtual void PerformPurchaseCallback(GameEnginePurchaseItemResult result)
    {
        // Success counterpart of the failure path, with the same copy-then-clear order.
        Action<GameEnginePurchaseItemResult> success = purchaseItemSuccess;
        purchaseItemSuccess = null;
        purchaseItemFailed = null;
        if (success != null)
        {
            success(result);
        }
    }

    public virtual void PurchaseItem(GameEngineStoreItem storeItem, Action<GameEnginePurchaseItemResult> _result, Action<GameEnginePlayerAccountErrorPurchase> _error)    
    {
        // Registers the callbacks first and then picks a path in order: the RewardFreeCoins item,
        // a virtual-currency price, and otherwise the real-money store.
        SetPurchaseCallbacks(_result, _error);

        if (storeItem.itemDefinition.itemID.Equals("RewardFreeCoins"))
        {
            // OfflineCoinUsage subtracts the amount, so -25 raises the balance. With the default
            // offline balance of 100 it stores 125 and records -25 as usage; SyncOfflineStorage
            // sends usage only when it is positive.
            GameEngineSingleton<PlayerAccount>.Instance.OfflineCoinUsage("CN", -25);
        }
        else if (storeItem.prices.purchaseWithVirtualCurrency)
        {
            PurchaseItemWithVirtualCurrency(storeItem.itemDefinition, storeItem.prices, storeItem);
        }
        else if (storeItem != null)
        {
            PurchaseItemWithRealCurrency(storeItem.itemDefinition, storeItem.prices, storeItem);
        }
        else
        {
            PerformPurchaseCallbackFailed(FormatError(new GameEnginePlayerAccountErrorPurchase(), "Item is not purchasable"));
        }
    }


    // Purchase item with static data, if the item is not purchasable it will require
    public virtual void PurchaseItem(GameEngineItemDefinition itemDefinition, Action<GameEnginePurchaseItemResult> _result, Action<GameEnginePlayerAccountErrorPurchase> _error)
    {
        // Same dispatch for a bare item definition, priced with its catalogPrices and with no
        // store item.
        SetPurchaseCallbacks(_result, _error);

        if (itemDefinition.itemID.Equals("RewardFreeCoins"))
        {
            GameEngineSingleton<PlayerAccount>.Instance.OfflineCoinUsage("CN", -25);
        }
        else if (itemDefinition.catalogPrices.purchaseWithVirtualCurrency)
        {
            PurchaseItemWithVirtualCurrency(itemDefinition, itemDefinition.catalogPrices, null);
        }
        else if (itemDefinition != null)
        {
            PurchaseItemWithRealCurrency(itemDefinition, itemDefinition.catalogPrices, null);
        }
        else
        {
            PerformPurchaseCallbackFailed(FormatError(new GameEnginePlayerAccountErrorPurchase(), "Item is not purchasable - no fit"));
        }
    }

    // Purchase item with virutal currency
    private void PurchaseItemWithVirtualCurrency(GameEngineItemDefinition itemDefinition, GameEngineStoreItemPrices prices, GameEngineStoreItem storeItem)
    {

        // Checks the local balance first, so a purchase that cannot be paid fails at once with
        // insufficientFunds set and no server call.
        if (!IsItemFundable(itemDefinition, prices))
        {
            GameEnginePlayerAccountErrorPurchase errorPurchase = new GameEnginePlayerAccountErrorPurchase();
            errorPurchase.insufficientFunds = true;

            PerformPurchaseCallbackFailed(FormatError(errorPurchase, "Insufficient funds"));
            return;
        }

        GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.PurchaseItem(itemDefinition, prices, storeItem, (PurchaseItemResult result) =>
        {
            // Local crediting and the success callback both depend on a success callback still
            // being registered when the server answers.
            if (purchaseItemSuccess != null)
            {
                GameEnginePurchaseItemResult purchaseResult = new GameEnginePurchaseItemResult();
                OnItemPurchased(itemDefinition);

                PerformPurchaseCallback(purchaseResult);
            }

        }, (error =>
        {
            GameEnginePlayerAccountErrorPurchase errorPurchase = new GameEnginePlayerAccountErrorPurchase();

            // Insufficient funds reported by the server are flagged the same way as the local
            // check, so callers can handle both alike.
            if (error.Error == PlayFabErrorCode.InsufficientFunds)
            {
                errorPurchase.insufficientFunds = true;
            }
            PerformPurchaseCallbackFailed(FormatError(errorPurchase , error));
        }));
    }

    // Purchase with real currency, not enought coins on the usesr
    private void PurchaseItemWithRealCurrency (GameEngineItemDefinition itemDefinition, GameEngineStoreItemPrices prices, GameEngineStoreItem storeItem)
    {
        // Records an analytics event for the attempt, with item, store item, session time and menu
        // location, before the platform store is asked.
        if ((itemDefinition != null) && (itemDefinition.itemID != null))
        {
            Dictionary<string, object> eventArguments = new Dictionary<string, object>();
            eventArguments.Add("Item", itemDefinition.itemID);
            eventArguments.Add("InAppItem", itemDefinition.GetInAppItem());
            eventArguments.Add("SessionTime", GameEngineSingleton<GameEngineStorage>.Instance.playedSecondsSession);

            GameEngineMenuManager.AddMenuLocationData(eventArguments);

            GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.WritePlayerEvent("player_realmoney_purchase_invoked", eventArguments);

        }


        string error = string.Empty;

        // PurchaseProduct only reports whether the store flow could start, and its error text
        // comes back through the ref argument. The final outcome arrives later through
        // OnValidatePurchaseSuccess or OnProductPurchaseFailed, so the success event below means
        // only that the flow started.
        if (!GameEngineSingleton<GameEngineInAppPurchase>.Instance.PurchaseProduct(itemDefinition.GetInAppItem(), ref error))
        {
            PerformPurchaseCallbackFailed(FormatError(new GameEnginePlayerAccountErrorPurchase(), "Item is not purchasable: " + error));
        }
        else
        {
            Dictionary<string, object> eventArguments = new Dictionary<string, object>();
            eventArguments.Add("InAppItem", itemDefinition.GetInAppItem());
            GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.WritePlayerEvent("player_realmoney_purchase_success", eventArguments);
        }
    }

    // Write purchase event
    public void WritePurchaseEvent(bool success, string product, string reason = null)
    {
        // Analytics only, and dropped silently when logged out or when the session is invalid.
        // Reason is left out when empty.
        if (ErrorOnInvalidState())
        {
            return;
        }

        Dictionary<string, object> eventArguments = new Dictionary<string, object>();
        eventArguments.Add("Item", product);
        if (success)
        {
            eventArguments.Add("Result", "Success");
        }
        else
        {
            eventArguments.Add("Result", "Error");
        }
        if (!string.IsNullOrEmpty(reason))
        {
            eventArguments.Add("Reason", reason);
        }
        eventArguments.Add("SessionTime", GameEngineSingleton<GameEngineStorage>.Instance.playedSecondsSession);

        GameEngineMenuManager.AddMenuLocationData(eventArguments);
        GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.WritePlayerEvent("player_realmoney_purchase_result", eventArguments);

    }

    /// <summary>
    /// Handles a completed platform purchase. The receipt is validated with the server first; only
    /// then is the purchase confirmed to the store, credited locally and reported through the
    /// pending success callback. Both the arrival and the validation write a success event, so one
    /// purchase produces two.
    /// </summary>
    public void OnValidatePurchaseSuccess(GameEngineInAppPurchaseProductResult result )
    {
        GameEnginePurchaseItemResult purchaseResult = new GameEnginePurchaseItemResult();

        GameEngineItemDefinition item = GameEngineSingleton<Items>.Instance.GetItemDefinitionByInAppItem(result.productId);
        WritePurchaseEvent(true, result.productId, "IAP Store item");

        GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.ValidateReceipt(result, () =>
        {
            WritePurchaseEvent(true, result.productId, "Validate Success");
            GameEngineSingleton<GameEngineInAppPurchase>.Instance.ConfirmPurchase(result.product, result.productId);

            OnItemPurchased(item);
            PerformPurchaseCallback(purchaseResult);

        }, (error) =>
        {
            WritePurchaseEvent(false, result.productId, "Validate failed, " + error.Error.ToString());
            // For these codes the receipt is confirmed anyway so that it is consumed; any other
            // error leaves the purchase unconfirmed. In both cases the pending failure callback
            // runs.
            if (error.Error == PlayFabErrorCode.InvalidReceipt ||
                error.Error == PlayFabErrorCode.NoMatchingCatalogItemForReceipt ||
                error.Error == PlayFabErrorCode.ReceiptAlreadyUsed ||
                error.Error == PlayFabErrorCode.ReceiptCancelled ||
                error.Error == PlayFabErrorCode.ReceiptContainsMultipleInAppItems ||
                error.Error == PlayFabErrorCode.ReceiptDoesNotContainInAppItems ||
                error.Error == PlayFabErrorCode.InvalidBundleID ||
                error.Error == PlayFabErrorCode.InvalidVirtualCurrency ||
                error.Error == PlayFabErrorCode.InvalidCurrencyCode ||
                error.Error == PlayFabErrorCode.InvalidParams)
            {
                // Typically a broken receipt, this will consume the receipt
                GameEngineSingleton<GameEngineInAppPurchase>.Instance.ConfirmPurchase(result.product, result.productId);
            }
            PerformPurchaseCallbackFailed(FormatError(new GameEnginePlayerAccountErrorPurchase(), error));
        });
    }

    // Event called when in app purchase failed or were cancelled
    public void OnProductPurchaseFailed(GameEngineInAppPurchaseProductResult result)
    {
        // The store's error text serves as both the analytics reason and the failure message, with
        // Unknown error used when it is empty.
        WritePurchaseEvent(false, result.productId, "IAP Store item, " + (!string.IsNullOrEmpty(result.error) ? result.error : "Unknown error"));
        PerformPurchaseCallbackFailed(FormatError(new GameEnginePlayerAccountErrorPurchase(), (!string.IsNullOrEmpty(result.error) ? result.error : "Unknown error")));
    }

    // Update user inventory
    public virtual void UpdateUserInventory()
    {
        GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.UpdateUserInvectory(null,null);
    }

    // Check for notifications
    public virtual void CheckForNotifications(Action updateCallback)
    {
        // Does nothing when logged out. updateCallback runs only on success and must not be null,
        // and failures are ignored.
        if (IsUserLoggedIn())
        {
            ExecuteCloudScript("CheckForNotifications", new Dictionary<string, object>(), (a,b)=>
            {
                updateCallback();
            }, (a) =>
            {

            });
        }
    }

    public virtual void OnUserInventoryChanged()
    {
        string userInventory = string.Empty;

        // Instances are cleared on every definition and rebuilt from the full inventory, and
        // inventory items without a local definition are skipped. Rewards and offers are
        // recomputed only after the instances are rebuilt.
        GameEngineSingleton<Items>.Instance.RemoveAllInstances();

        foreach (ItemInstance item in userProfile.userInventory)
        {
            GameEngineItemDefinition itemDefinition = GameEngineSingleton<Items>.Instance.GetItemDefinitionByID(item.ItemId);
            if (itemDefinition == null)
            {
                continue;
            }

            userInventory = GameEngineMisc.AddStringList(userInventory, itemDefinition.itemName);
            itemDefinition.AddInstance(item);

        }
        OnInventoryUpdated();

        UpdateRewards();
        UpdateOffers();

    }

    // Consume an item
    public virtual void ConsumeItem(GameEngineItemInstance instance, Action _result = null, Action<GameEnginePlayerAccountError> _error = null)
    {
        // PlayFab errors are formatted and logged before they reach _error; both callbacks are
        // optional.
        GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.ConsumeItem(instance, () =>
        {
            if (_result != null)
            {
                _result();
            }
        }, (error) =>
        {
            if (_error != null)
            {
                _error(FormatError(error));
            }
        });
    }

    //Optionally, can be overridden
    public virtual void RewardGrantableItem(GameEngineItemInstance itemInstance, bool reward, Action _result, Action<GameEnginePlayerAccountErrorExecuteCloudScript> _error)
    {

    }

    // Initializes leaderboard caches
    public virtual void InitializeLeaderboard()
    {
        leaderboardCache = new Dictionary<string, GameEnginePlayerAccountLeaderboardResults>();
        leaderboardCacheResetTime = new Dictionary<string, DateTime>();
    }

    // Returns a leaderboard entry from playfab result entry
    
    public virtual GameEnginePlayerAccountLeaderboardEntry BuildLeaderboardEntry(PlayerLeaderboardEntry _entry)
    {
        // Maps a PlayFab entry to the game's format. It takes the first location's country code
        // and uses Guest_ plus the player ID when there is no display name. The position is
        // one-based, so server position 0 shows as 1, and the rank comes from the first statistic
        // named XP.
        GameEnginePlayerAccountLeaderboardEntry leaderboardEntry = new  GameEnginePlayerAccountLeaderboardEntry();
        leaderboardEntry.avatarURL = _entry.Profile.AvatarUrl;

        if (_entry.Profile.Locations != null && _entry.Profile.Locations.Count > 0)
        {
            leaderboardEntry.countryCode = _entry.Profile.Locations[0].CountryCode.ToString();
        }
        leaderboardEntry.playerID = _entry.PlayFabId;
        leaderboardEntry.userDisplayName = _entry.DisplayName;

        if (string.IsNullOrEmpty(leaderboardEntry.userDisplayName))
        {
           leaderboardEntry.userDisplayName = "Guest_" +  leaderboardEntry.playerID;
        }

        leaderboardEntry.position = _entry.Position + 1; // Never list 0 :)
        leaderboardEntry.value = _entry.StatValue;

        if (_entry.Profile != null && _entry.Profile.Statistics != null)
        {
            foreach (StatisticModel statistic in _entry.Profile.Statistics)
            {
                if (statistic.Name == "XP")
                {
                    leaderboardEntry.rank = GameEngineSingleton<GameProfile>.Instance.rankDefinition.xpToRank(statistic.Value);
                    break;
                }
            }
        }
        return leaderboardEntry;
    }

    // Get the leaderboard around the player or from the top
    public virtual void GetCombinedLeaderboardEntries(string leaderboard, Action<GetLeaderboardResult,GetLeaderboardAroundPlayerResult> _result, Action<GameEnginePlayerAccountErrorExecuteCloudScript> _error)
    {
        // Fetches the top of the list and the player's own neighbourhood in one cloud script call.
        // The result is deserialized into a typed object, so the shared result keys are not
        // applied.
        if (ErrorOnInvalidState(_error))
        {
            return;
        }

        GameEngineSingleton<PlayerAccount>.Instance.ExecuteCloudScript<GameEnginePlayerAccountGetCombinedLeadeboardResult>("GetCombinedLeaderboard", new Dictionary<string, object>()
                {
                    {"StatisticName", leaderboard}
                }, (result, resultArguments) =>
                {
                    if (_result != null)
                    {
                        _result(resultArguments.Leaderboard,resultArguments.Player);
                    }
                }, (error) => // Failure
                {
                    if (_error != null)
                    {
                        _error(error);
                    }
                });
    }

    // Reset anything in the cache and updates immediately
    public virtual void ClearAndUpdateLederboard(string leaderboard)
    {
        // Drops the cached copy and starts a fresh fetch with no callbacks. Readers see the new
        // data once it is stored.
        if (leaderboardCache.ContainsKey(leaderboard))
        {
            leaderboardCache.Remove(leaderboard);
        }
        GetLeaderboardEntries(leaderboard, false, null, null);
    }

    /// <summary>
    /// A cached leaderboard is stale once it is older than LeaderboardMaxAge seconds; cached at
    /// 12:00:00 with a maximum age of 60, it expires after 12:01:00. Entries without a timestamp,
    /// and leaderboards that are not cached, never count as expired.
    /// </summary>
    private bool CacheExpired(string leaderboard)
    {
        if (leaderboardCache.ContainsKey(leaderboard))
        {
            GameEnginePlayerAccountLeaderboardResults result = leaderboardCache[leaderboard];
            if (result.timeCached != null)
            {
                if ((DateTime.UtcNow - result.timeCached.Value).TotalSeconds > GameEngineSingleton<PlayerAccount>.Instance.titleData.Network.LeaderboardMaxAge)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns what is cached, possibly stale, and starts a background refresh when it has expired.
    /// Returns null when nothing has been fetched yet.
    /// </summary>
    public virtual GameEnginePlayerAccountLeaderboardResults GetCachedLeaderboardEntries(string leaderboard)
    {
        if (leaderboardCache.ContainsKey(leaderboard))
        {
            if (CacheExpired(leaderboard))
            {
                GetLeaderboardEntries(leaderboard, false, null, null);
            }
            return leaderboardCache[leaderboard];

        }

        return null;
    }


    // Get leaderboard entries in a generic format from playfab with option to use a cached version
    public virtual void GetLeaderboardEntries(string leaderboard, bool useCachedVersion, Action<GameEnginePlayerAccountLeaderboardResults> _result, Action<GameEnginePlayerAccountError> _error)    
    {
        // With useCachedVersion and a fresh cache entry, _result runs at once and nothing is
        // requested. Otherwise the combined leaderboard is fetched, and entries with a value of 0
        // or less are left out of both the list and the player entry. The result then replaces the
        // cache entry with a new UTC timestamp before _result runs.
        GameEnginePlayerAccountLeaderboardResults results = null;

        // First see if we can return a cached version
        if (useCachedVersion && leaderboardCache.ContainsKey(leaderboard))
        {
            if (!CacheExpired(leaderboard))
            {
                results = leaderboardCache[leaderboard];
                if (_result != null)
                {
                    _result(results);
                }
                return;
            }
            // Just never return a cached version
            useCachedVersion = false;
        }

        // Do we have the results from the server?
        if (results == null)
        {
            GetCombinedLeaderboardEntries(leaderboard, (GetLeaderboardResult leaderboardResult, GetLeaderboardAroundPlayerResult playerResult) =>
            {

                results = new GameEnginePlayerAccountLeaderboardResults();
                results.entries = new List<GameEnginePlayerAccountLeaderboardEntry>();

                results.nextReset = playerResult.NextReset;


                foreach (PlayerLeaderboardEntry _entry in leaderboardResult.Leaderboard)
                {
                    if (_entry.StatValue > 0)
                    {

                        GameEnginePlayerAccountLeaderboardEntry entry = BuildLeaderboardEntry(_entry);
                        results.entries.Add(entry);
                    }
                }


                // The player entry is taken only when the around-player result holds exactly one
                // row.
                if (playerResult.Leaderboard != null && playerResult.Leaderboard.Count == 1)
                {
                    //If the user is not in the leaderboard, they don't show as a leaderboard row in results
                    PlayerLeaderboardEntry _entryPlayer = playerResult.Leaderboard[0];
                    if (_entryPlayer.StatValue > 0)
                    {
                        GameEnginePlayerAccountLeaderboardEntry entry = BuildLeaderboardEntry(_entryPlayer);
                        results.playerEntry = entry;
                    }
                }

                // Store the leader board for potential used of the cached version
                if (leaderboardCache.ContainsKey(leaderboard))
                {
                    leaderboardCache.Remove(leaderboard);
                }
                results.timeCached = DateTime.UtcNow;
                leaderboardCache.Add(leaderboard, results);

                if (_result != null)
                {
                    _result(results);
                }
            } ,( error) =>
            {
                if (_error != null)
                {
                     _error(error);
                }
            });
            // Runs on every server fetch, whatever the leaderboard result turns out to be.
            UpdateLocalUserAvatar();
        }
    }

    // Get the last time the leaderboard for this game profile was reset
    public virtual DateTime? GetCachedResetTime(string leaderboard)
    {
        if (leaderboardCacheResetTime.ContainsKey(leaderboard))
        {
            return leaderboardCacheResetTime[leaderboard];
        }
        return null;
    }


    /// <summary>
    /// A cached reset time is passed to _result at once; if it is still in the future, nothing more
    /// happens. Otherwise a fresh time is fetched and _result runs again, so callers can be called
    /// twice. A null reset time from the server is passed on but not cached.
    /// </summary>
    public virtual void GetResetTime(string leaderboard, Action<DateTime?> _result, Action<GameEnginePlayerAccountError> _error)
    {
        // First see if we can return a cached version
        if (leaderboardCacheResetTime.ContainsKey(leaderboard))
        {
            DateTime cachedResetDate = leaderboardCacheResetTime[leaderboard];
            if (_result != null)
            {
                _result(cachedResetDate);
            }

            if (cachedResetDate.CompareTo(DateTime.UtcNow) > 0)
            {
                return;
            }
        }

        if (ErrorOnInvalidState(_error))
        {
            return;
        }

        GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.GetLeaderboardResetTime(leaderboard, (DateTime? result) =>
        {
            if (result != null)
            {
                if (leaderboardCacheResetTime.ContainsKey(leaderboard))
                {
                    leaderboardCacheResetTime.Remove(leaderboard);
                }
                leaderboardCacheResetTime.Add(leaderboard, result.Value);
            }
            if (_result != null)
            {
                _result(result);
            }

        }, (error) =>
        {
            if (_error != null)
            {
                _error(FormatError(error));
            }
        });
    }

    // Get user's friends list, this is parsed as a leaderboard
    public virtual void GetFriendsList(Action<GameEnginePlayerAccountFriendsListResults> _result, Action<GameEnginePlayerAccountError> _error)
    {
        if (ErrorOnInvalidState(_error))
        {
            return;
        }

        // Each friend becomes an entry with Facebook ID, player ID and a display name that falls
        // back to Guest_ plus the ID. The list is built only when _result is set.
        GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.GetFriendsList((GetFriendsListResult result) =>
        {

            if (_result != null)
            {
                GameEnginePlayerAccountFriendsListResults results = new GameEnginePlayerAccountFriendsListResults();
                results.entries = new List<GameEnginePlayerAccountFriendsListEntry>();

                foreach (FriendInfo _entry in result.Friends)
                {

                    GameEnginePlayerAccountFriendsListEntry entry = new GameEnginePlayerAccountFriendsListEntry();

                    entry.facebookID = _entry.FacebookInfo.FacebookId;
                    entry.playerID = _entry.FriendPlayFabId;
                    entry.userDisplayName = _entry.TitleDisplayName;
                    if (string.IsNullOrEmpty(entry.userDisplayName))
                    {
                        entry.userDisplayName = "Guest_" + entry.playerID;
                    }

                    results.entries.Add(entry);
                }

                _result(results);
            }

        }, (error) =>
        {
            if (_error != null)
            {
                _error(FormatError(error));
            }
        }, true);
    }


    // Retreive the event history
    public virtual void GetEventHistory(string eventID, Action<GameEnginePlayerAccountGetHistoryResult> _result, Action<GameEnginePlayerAccountError> _error)
    {

        if (ErrorOnInvalidState(_error))
        {
            return;
        }

        // Typed cloud script call. The event ID is sent as Event, and the parsed history goes to
        // _result unchanged.
        GameEngineSingleton<PlayerAccount>.Instance.ExecuteCloudScript<GameEnginePlayerAccountGetHistoryResult>("GetEventHistory", new Dictionary<string, object>()
                {
                    {"Event", eventID}
                }, (result, resultArguments) =>
                {
                    if (_result != null)
                    {
                        _result(resultArguments);
                    }
                }, (error) => // Failure
                {
                    if (_error != null)
                    {
                        _error(error);
                    }
                });
    }

    public virtual void AddFriend(string playerMatchString, Action _result = null, Action<PlayFabError> _error = null)
    {
        // Raw PlayFab errors reach _error unformatted, both from the guard and from the request.
        if (ErrorOnInvalidState(_error))
        {
            return;
        }

        GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.AddFriend(playerMatchString, _result, _error);
    }

    public virtual void RemoveFriend(string playerID, Action _result = null, Action<PlayFabError> _error = null)
    {
        if (ErrorOnInvalidState(_error))
        {
            return;
        }

        GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.RemoveFriend(playerID, _result, _error);
    }

    public virtual void InviteFacebookFriends()
    {
    }

    // Login user
    public virtual void Login(Action<GameEnginePlayerAccountLoginResult> _result = null, Action<GameEnginePlayerAccountError> _error = null)
    {
        // Drops any existing session before the guest login and resets the relogin flag, so
        // reasons are reported again for the new session.
        GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.InvalidatePlayfabSession();

        reloginReasonReported = false;

        // Playfab's guest login
        GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.Login((LoginResult result) =>
        {
            GameEnginePlayerAccountLoginResult loginResult = new GameEnginePlayerAccountLoginResult();
            loginResult.newPlayerAccount = result.NewlyCreated;

            // After success the order is: stamp the login time, replay offline currency usage,
            // then notify the caller.
            OnPlayerLoggedIn(loginResult);

            SyncOfflineStorage();

            if (_result != null)
            {
                _result(loginResult);
            }

        }, (PlayFab.PlayFabError error) =>
        {
            if (_error != null)
            {
                _error(FormatError(error));
            }
        });
    }

    // Login user with Zendator ID
    public virtual void LoginWithZendatorID(string userName, string password, Action<GameEnginePlayerAccountLoginResult> _result = null, Action<GameEnginePlayerAccountError> _error = null)
    {
        // Both fields are checked locally, so empty input never reaches the server, and each
        // failure comes back as a plain-text error.
        if (string.IsNullOrEmpty(userName))
        {
            if (_error != null)
            {
                _error(FormatError("Please specify a username"));

            }
            return;
        }

        if (string.IsNullOrEmpty(password))
        {
            if (_error != null)
            {
                _error(FormatError("No password provided"));

            }
            return;
        }

        GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.LoginWithZendatorID(userName, password,(LoginResult result) =>
        {

            GameEnginePlayerAccountLoginResult loginResult = new GameEnginePlayerAccountLoginResult();
            loginResult.newPlayerAccount = result.NewlyCreated;

            OnPlayerLoggedIn(loginResult);

            SyncOfflineStorage();

            if (_result != null)
            {
                _result(loginResult);
            }

        }, (PlayFab.PlayFabError error) =>
        {
            if (_error != null)
            {
                _error(FormatError(error));
            }
        });
    }

    public virtual void LoginWithFacebook(Action<GameEnginePlayerAccountLoginResult> _result = null, Action<GameEnginePlayerAccountError> _error = null)
    {
        Debug.Log("GameEnginePlayerAccount: LoginWithFacebook...");

        if (!GameEngine.buildConfiguration.isFacebookSDKSupported)
        {
            if (_error != null)
            {
                _error(FormatError("Facebook SDK not supported on this platform"));

            }
            return;
        }
    }

    // Login user with Google Play
    public virtual void LoginWithGooglePlay(Action<GameEnginePlayerAccountLoginResult> _result = null, Action<GameEnginePlayerAccountError> _error = null)
    {
        Debug.Log("GameEnginePlayerAccount: LoginWithGooglePlay...");

        // The leading true is passed unchanged to the PlayFab wrapper, and success follows the
        // same steps as the guest login.
        GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.LoginWithGooglePlay(true, (LoginResult result) =>
        {
            GameEnginePlayerAccountLoginResult loginResult = new GameEnginePlayerAccountLoginResult();
            loginResult.newPlayerAccount = result.NewlyCreated;

            OnPlayerLoggedIn(loginResult);
            SyncOfflineStorage();

            if (_result != null)
            {
                _result(loginResult);
            }

        }, (PlayFab.PlayFabError error) =>
        {
            if (_error != null)
            {
                _error(FormatError(error));
            }
        });
    }

    // Update facebook information
    public virtual void UpdateFacebook()
    {
    }

    public virtual void AddZendatorID(string userName, string password, string mail, Action<GameEnginePlayerAccountAddZendatorIDResult> _result, Action<GameEnginePlayerAccountError> _error)
    {

        // Sends the username, password and mail to the PlayFab wrapper. The PlayFab result is
        // replaced by an empty result object, and errors are formatted before they reach _error.
        GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.AddZendatorID(userName, password, mail, (AddUsernamePasswordResult a) =>
        {
            if (_result != null)
            {
                _result(new GameEnginePlayerAccountAddZendatorIDResult());
            }

        }, (PlayFabError error) =>
        {
            if (_error != null)
            {
                _error(FormatError(error));
            }
        });
    }

    // Log out user
    public virtual void LogOut(Action<GameEnginePlayerAccountLogOutResult> _result, Action<GameEnginePlayerAccountError> _error)
    {
        // The saved profile picture is deleted before the server call, so it is gone whether or
        // not the unlink succeeds. On success offline storage is synced, which writes only if a
        // user still counts as logged in.
        GameEngineMisc.RemoveTexture("profileImage.png");

        GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.UnlinkDeviceID((LoginResult a) =>
        {
            SyncOfflineStorage();

            if (_result != null)
            {
                _result(new GameEnginePlayerAccountLogOutResult());
            }

        }, (PlayFab.PlayFabError error) =>
        {
            if (_error != null)
            {
                _error(FormatError(error));
            }
        });
    }

    // Is the user currently logged in
    public virtual bool IsUserLoggedIn()
    {
        return GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.IsUserLoggedIn();
    }

    /// <summary>
    /// Acts only on the first reason after each login. That reason is logged, sent as a relogin
    /// analytics event while logged in, and stored as loginReason with a Relogin_ prefix, such as
    /// Relogin_SessionExpired. Later reasons are ignored until Login clears the flag.
    /// </summary>
    public void ReportRelogin(string reason)
    {
        if (!reloginReasonReported)
        {
            reloginReasonReported = true;
            Debug.LogWarning("GameEnginePlayerAccountLogin: " + reason);
            if (GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
            {
                Dictionary<string, object> eventArguments = new Dictionary<string, object>();
                eventArguments.Add("Reason", reason);

                GameEngineMenuManager.AddMenuLocationData(eventArguments);

                GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.WritePlayerEvent("player_relogin_required", eventArguments);
            }
            GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.loginReason = "Relogin_" + reason;
        }
    }

    /// <summary>
    /// Checks, in order, an outdated game version, lost network while logged in, an invalid
    /// session, a login older than loginSessionDurationInSeconds and, when asked, a lost
    /// NetworkManager connection. Each failed check reports its reason, but returns true only when
    /// no menu spinner is active or checkOnly is set. During a spinner the method moves on to the
    /// next check and can end with false, so an operation in progress is not interrupted.
    /// </summary>
    public virtual bool IsReLoginRequired(bool photonMustBeConnected = false, bool checkOnly = false)
    {
        if (invalidGameVersion)
        {
            ReportRelogin("GameVersionChanged");
            if (!GameEngineMenu.IsAnySpinnerActive() || checkOnly)
            {
                return true;
            }
        }

        if (IsUserLoggedIn() && !InternetReachable())
        {
            ReportRelogin("InternetNotReachable");

            if (!GameEngineMenu.IsAnySpinnerActive() || checkOnly)
            {
                return true; 
            }
        }

        if (invalidSession)
        {
            ReportRelogin("SessionExpired");
            if (!GameEngineMenu.IsAnySpinnerActive() || checkOnly)
            {
                return true;
            }
        }

        if (loginTime != DateTime.MinValue)
        { 
            // Measured in local time from loginTime, so 45 seconds after login this fires with the
            // default limit of 30. loginTime stays at MinValue until the first login, which skips
            // this check.
            if ((DateTime.Now - loginTime).TotalSeconds > loginSessionDurationInSeconds && GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
            {
                ReportRelogin("LoginTimeExpired");
                if (!GameEngineMenu.IsAnySpinnerActive() || checkOnly)
                {
                    return true; 
                }
            }
        }

        if (photonMustBeConnected && !GameEngineSingleton<NetworkManager>.Instance.IsConnected())
        {
            Debug.LogWarning("GameEnginePlayerAccountLogin: Photon connection lost");

            ReportRelogin("PhotonConnectionLost");
            if (!GameEngineMenu.IsAnySpinnerActive() || checkOnly)
            {
                return true;
            }
        }
        return false;
    }

    // Send recovery mail
    public virtual void SendRecoveryMail(string mail, Action<GameEnginePlayerAccountSendRecoveryMailResult> _result, Action<GameEnginePlayerAccountError> _error)
    {

        GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.SendRecoveryMail(mail, (SendAccountRecoveryEmailResult a) =>
        {
            if (_result != null)
            {
                _result(new GameEnginePlayerAccountSendRecoveryMailResult());
            }

        }, (PlayFabError error) =>
        {
            if (_error != null)
            {
                _error(FormatError(error));
            }
        });
    }

    // Is the user in a guest mode
    public bool IsGuest()
    {
        return GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.IsGuest();
    }

    // Checks periodically whether a relogin is required
    public virtual void LoginCheck()
    {

        // Called every second by the timer from Awake and on resume. It raises onReLoginRequired
        // each time the check fails, so listeners can hear it many times.
        if (GameEngineSingleton<PlayerAccount>.Instance.IsReLoginRequired())
        {
            ReLoginRequired();
        }
    }

    // OnApplicationPause
    public virtual void OnApplicationPause(bool pause)
    {
        // Runs the check as soon as the app resumes instead of waiting for the next timer tick.
        if (!pause)
        {
            LoginCheck();
        }
    }

    // Invalidate session - this is used when the title changes login scheme
    public void InvalidateSession()
    {
        GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.InvalidatePlayfabSession();
    }

    public virtual void Relogin(GameEngineMenuManager menuManager, GameEngineMenu menu)
    {
        // Logs a relogin analytics event with the menu location while a session still exists, then
        // shows the given menu in any case.
        if (GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
        {
            Dictionary<string, object> eventArguments = new Dictionary<string, object>();

            GameEngineMenuManager.AddMenuLocationData(eventArguments);

            GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.WritePlayerEvent("player_relogin", eventArguments);

        }

        menuManager.ShowMenu(menu);
    }


    // Get title news
    public void GetTitleNews()
    {
        // Resets both notification lists on every call, then fills titleNews from the news items.
        // Each news body is parsed as notification JSON and tagged with the news ID and timestamp.
        // A plain Notification type is promoted to News, and a missing sound or header gets a
        // default. Only notifications whose InitNotification succeeds are kept, those that may
        // show now are raised at once, and failures are ignored.
        if (notificationShownInSession == null)
        {
            notificationShownInSession = new List<string>();
        }

        titleNews = new List<GameEnginePlayerAccountNotification>();
        playerNotifications = new List<GameEnginePlayerAccountNotification>();
        GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.GetTitleNews((GetTitleNewsResult result) =>
        {
            foreach (TitleNewsItem item in result.News)
            {
                GameEnginePlayerAccountNotification notification =  JsonWrapper.DeserializeObject<GameEnginePlayerAccountNotification>(item.Body);
                notification.Timestamp = item.Timestamp;
                notification.Id = item.NewsId;
                notification.IsTitleNews = true;


                if (notification.Type == GameEnginePlayerAccountNotification.NotificationType.Notification)
                {
                    notification.Type = GameEnginePlayerAccountNotification.NotificationType.News;
                }

                if (string.IsNullOrEmpty(notification.Sound))
                {
                    notification.Sound = "News";
                }

                if (string.IsNullOrEmpty(notification.TopHeader))
                {
                    // For an app named racer the header becomes RACER NEWS.
                    notification.TopHeader = GameEngine.buildConfiguration.appName.ToUpper() + " NEWS";
                }

                if (notification.InitNotification())
                {
                    titleNews.Add(notification);

                    if (notification.CanShowNotification())
                    {
                        OnNotificationReceived(notification);
                    }
                }
            }

        } , (PlayFabError error) =>
        {
        });
    }

    // DOes the notification already exist
    public bool HasNotificationWithID(string id)
    {
        // Player notifications are searched before title news. UpdateNotifications uses this to
        // skip IDs it already holds.
        if (playerNotifications != null)
        {
            foreach (GameEnginePlayerAccountNotification notification in playerNotifications)
            {
                if (notification.Id == id)
                {
                    return true;
                }
            }
        }

        if (titleNews != null)
        {
            foreach (GameEnginePlayerAccountNotification notification in titleNews)
            {
                if (notification.Id == id)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public GameEnginePlayerAccountNotification GetNotificationForTypes(GameEnginePlayerAccountNotification.NotificationType type)
    {
        if (playerNotifications != null)
        {
            foreach (GameEnginePlayerAccountNotification notification in playerNotifications)
            {
                // Type acts as a set of bit flags: a notification matches when it shares any bit
                // with the requested types and can be shown now. Player notifications win over
                // news, and the first match in list order is returned.
                if ((notification.Type & type) != 0 && notification.CanShowNotification())
                {
                    return notification;
                }
            }
        }

        if (titleNews != null)
        {
            foreach (GameEnginePlayerAccountNotification notification in titleNews)
            {
                if ((notification.Type & type) != 0 && notification.CanShowNotification())
                {
                    return notification;
                }
            }
        }
        return null;
    }

    public void UpdateNotifications(string notificatinosJSON)
    {
        // Incoming notifications are added only when their ID is new and InitNotification
        // succeeds, so repeated deliveries are not raised again. playerNotifications must already
        // exist from GetTitleNews.
        List<GameEnginePlayerAccountNotification> notifications =  JsonWrapper.DeserializeObject<List<GameEnginePlayerAccountNotification>>(notificatinosJSON);

        foreach (GameEnginePlayerAccountNotification notification in notifications)
        {
            if (!HasNotificationWithID(notification.Id) && notification.InitNotification())
            {
                playerNotifications.Add(notification);

                if (notification.CanShowNotification())
                {
                    OnNotificationReceived(notification);
                }
            }
        }
    }

    public void UpdateNotification(GameEnginePlayerAccountNotification notification)
    {
        // Raises a notification again when it may be shown; nothing is added to any list.
        if (notification.CanShowNotification())
        {
            OnNotificationReceived(notification);
        }
    }

    // Request the server to parse the notifications now
    public void GetNotifications()
    {
        // Reads the Notifications key of the read-only user data and applies it like a cloud
        // script result. Errors are ignored.
        GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.GetUserReadOnlyData(new List<string>() { "Notifications" },  (Dictionary<string, UserDataRecord> userData) =>
        {
            if (userData.ContainsKey("Notifications"))
            {

                UpdateNotifications(userData["Notifications"].Value.ToString());

            }
        }, (PlayFabError error) =>
        {
        });
    }

    public bool HasUnreadMessageCenterNotifications()
    {
        // Returns true when any notification that belongs in the message center is still unread,
        // checking player notifications first.
        if (playerNotifications != null)
        {
            foreach (GameEnginePlayerAccountNotification notification in playerNotifications)
            {
                if (!notification.IsRead() && notification.CanShowInMessageCenter())
                {
                    return true;
                }
            }
        }

        if (titleNews != null)
        {
            foreach (GameEnginePlayerAccountNotification notification in titleNews)
            {
                if (!notification.IsRead() && notification.CanShowInMessageCenter())
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool HasMessageCenterContent()
    {
        if (playerNotifications != null)
        {
            foreach (GameEnginePlayerAccountNotification notification in playerNotifications)
            {
                if (notification.CanShowInMessageCenter())
                {
                    return true;
                }
            }
        }

        if (titleNews != null)
        {
            foreach (GameEnginePlayerAccountNotification notification in titleNews)
            {
                if (notification.CanShowInMessageCenter())
                {
                    return true;
                }
            }
        }
        return false;
    }

    // Message center is the combination of notifications and notifications (from title data)
    public List<GameEnginePlayerAccountNotification> GetMessageCenterNotifications()
    {
        // Player notifications come first, then title news, each filtered by
        // CanShowInMessageCenter. The list is empty rather than null when there is nothing to
        // show.
        List<GameEnginePlayerAccountNotification> messageCenter = new List<GameEnginePlayerAccountNotification>();

        if (playerNotifications != null)
        {
            foreach (GameEnginePlayerAccountNotification notification in playerNotifications)
            {
                if (notification.CanShowInMessageCenter())
                {
                    messageCenter.Add(notification);
                }
            }
        }

        if (titleNews != null)
        {
            foreach (GameEnginePlayerAccountNotification notification in titleNews)
            {
                if (notification.CanShowInMessageCenter())
                {
                    messageCenter.Add(notification);
                }
            }

            return messageCenter;
        }
        return messageCenter;
    }

    // Offers

    public void UpdateOffers()
    {

        // Refreshes the offer list from Items and prepares each offer. If the active offer is no
        // longer listed, it is cleared and listeners are told before SelectInitialOffer picks a
        // new one; an active offer that is still listed stays active.
        bool activeOfferExistsStillExists = false;
        availableOffers = GameEngineSingleton<Items>.Instance.GetAvailableOfferItems();
        foreach (GameEngineOfferItem item in availableOffers)
        {
            if (item == activeOffer)
            {
                activeOfferExistsStillExists = true;
            }
            item.Prepare();
        }

        if (activeOffer != null && !activeOfferExistsStillExists)
        {
            // Active offer not available
            activeOffer = null;
            GameEngineSingleton<PlayerAccount>.Instance.OnOfferChanged();
        }
        SelectInitialOffer();
    }

    public int GetCountOffers(bool forOfferButton)
    {
        // Counts the offers that are eligible in the given context, where the flag tells each
        // offer whether the offer button is asking.
        int countOffers = 0;

        foreach (GameEngineOfferItem item in availableOffers)
        {
            if (item.IsEgliable(forOfferButton))
            {
                countOffers++;
            }
        }
        return countOffers;
    }

    public GameEngineOfferItem GetPopupableOffer()      
    {
        // Returns the first offer in list order that asks to pop up, or null.
        if (availableOffers == null)
        {
            return null;
        }

        foreach (GameEngineOfferItem item in availableOffers)
        {
            if (item.ShouldPopup())
            {
                return item;
            }
        }
        return null;
    }

    public void SelectInitialOffer()
    {
        if (activeOffer == null)
        {
            SelectOffer();
        }
    }

    // Offer was selected, make it the main one and update the time for autoswitch
    public void OnOfferSelected(GameEngineOfferItem offer)
    {
        // Ignored when the offer is already active. Otherwise the switch timer restarts, so the
        // next automatic rotation comes a full OfferButtonSwitchDelay after any manual or
        // automatic change.
        if (offer != activeOffer)
        {
            activeOffer = offer;
            GameEngineSingleton<PlayerAccount>.Instance.OnOfferChanged();

            CancelInvoke("SwitchActiveOffer");
            InvokeRepeating("SwitchActiveOffer",GameEngineSingleton<PlayerAccount>.Instance.titleData.Offers.OfferButtonSwitchDelay,GameEngineSingleton<PlayerAccount>.Instance.titleData.Offers.OfferButtonSwitchDelay);
        }
    }

    public void SwitchActiveOffer()
    {
        // Timer target that InvokeRepeating calls by name; it moves to the next eligible offer.
        SelectOffer();
    }

    // Select the first avilable offer
    private void SelectFirstElgiableOffer()
    {
        // Selects null when nothing is eligible, which notifies listeners only if an offer was
        // active.
        foreach (GameEngineOfferItem item in availableOffers)
        {
            if (item.IsEgliable(true))
            {
                OnOfferSelected( item);
                return;
            }
        }
        OnOfferSelected(null);
    }

    // Switch between available offers
    public void SelectOffer()
    {
        // Moves to the next eligible offer after the active one, wrapping to the first eligible.
        // With offers [A, B, C], B active and C not eligible, the loop ends and A is chosen. When
        // the active offer is the only eligible one, it is selected again, which changes nothing.
        bool iterate = false;

        if (activeOffer == null)
        {
            SelectFirstElgiableOffer();
            return;
        }

        foreach (GameEngineOfferItem item in availableOffers)
        {
            if (iterate && item.IsEgliable(true))
            {
                OnOfferSelected( item);

                return;
            }

            if (item == activeOffer )
            {
                iterate = true; ;
            }
        }


        SelectFirstElgiableOffer();
    }

    public GameEngineOfferItem GetNextOffer(GameEngineOfferItem offer_)
    {
        // Counterpart of SelectOffer that only reads, using the wider eligibility. It returns the
        // first eligible offer after offer_, wrapping to the first eligible, which can be offer_
        // itself, and null when nothing is eligible.
        bool iterate = false;

        if (offer_ == null)
        {
            foreach (GameEngineOfferItem item in availableOffers)
            {
                if (item.IsEgliable(false))
                {
                    return item;
                }
            }
        }
        else 
        {
            foreach (GameEngineOfferItem item in availableOffers)
            {
                if (iterate && item.IsEgliable(false))
                {
                    return item;
                }

                if (item == offer_ )
                {
                    iterate = true; ;
                }
            }

            foreach (GameEngineOfferItem item in availableOffers)
            {
                if (item.IsEgliable(false))
                {
                    return item;
                }
            }
        }
        return null;
    }

    // Get previous offer
    public GameEngineOfferItem GetPrevOffer(GameEngineOfferItem offer_)
    {
        // Walks the list backwards. With offer_ null the last eligible offer is returned;
        // otherwise offers after offer_ are passed over and the first eligible one before it wins.
        // With [A, B, C] and offer_ B the result is A; with offer_ A the first loop finds nothing
        // and the second wraps to C.
        bool iterate = false;

        if (availableOffers.Count > 0)
        { 
            for (int i = availableOffers.Count - 1; i >= 0 ; i--)
            {
                GameEngineOfferItem item = availableOffers[i];
                if (item == offer_ )
                {
                    iterate = true; ;
                }
                else if (item.IsEgliable(false))
                {
                    // In case offer_ isn't set, just return the last one, hence offer_ == null first
                    if (offer_ == null || iterate)
                    {
                        return item;
                    }
                }
            }

            for (int i = availableOffers.Count - 1; i >= 0 ; i--)
            {
                GameEngineOfferItem item = availableOffers[i];
                if (item.IsEgliable(false))
                {
                    return item;
                }
            }
        }
        return null;
    }

    // Save user profile forr offline storage

    public void UpdateOfflineStorage()
    {
        // Copies display name, player ID and every currency balance into the plist and saves, only
        // while logged in. These keys seed GetVirtualCurrencyBalance and the offline helpers.
        if (GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
        {
            GameEnginePlayerAccountProfile user = GameEngineSingleton<PlayerAccount>.Instance.userProfile;

            GameEngineSingleton<GameEngineStorage>.Instance.plist.setString("OfflineAccount_UserDispayName", user.userDisplayName);
            GameEngineSingleton<GameEngineStorage>.Instance.plist.setString("OfflineAccount_UserID", user.userPlayerAccountID);

            foreach (KeyValuePair<string, int> entry in user.userVirtualCurrency)
            {
                string currency = entry.Key;
                int amount = entry.Value;

                GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("OfflineAccount_Currency_" + currency, amount);
            }

            GameEngineSingleton<GameEngineStorage>.Instance.Save();
        }
    }

    public string GetOfflineUserDisplayName()
    {
        // Returns OFFLINE when no display name was stored.
        return GameEngineSingleton<GameEngineStorage>.Instance.plist.getString("OfflineAccount_UserDispayName","OFFLINE");        

    }

    public int GetOfflineCurrency(string currency)
    {
        // A currency never stored offline reads as 100.
        return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("OfflineAccount_Currency_" + currency, 100);
    }

    /// <summary>
    /// Spends amount from the offline balance when the balance covers it. With 100 stored, spending
    /// 30 stores 70, adds 30 to the usage counter for the next sync, notifies listeners and saves.
    /// Spending 130 fails and changes nothing, and a negative amount always passes and raises the
    /// balance.
    /// </summary>
    public bool OfflineCoinUsage(string currency, int amount)
    {
        int current = GetOfflineCurrency(currency);

        if (current >= amount)
        {
            current = current - amount;
            GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("OfflineAccount_Currency_" + currency, current);

            Debug.Log("CurrencyOfflineCoinUsage:=>" + currency);
            Debug.Log("OfflineCurrencyOfflineCoinUsage:=>" + current);
            GameEngineSingleton<GameEngineStorage>.Instance.plist.addInt("OfflineAccount_CurrencyUsage_" + currency, amount);
            GameEngineSingleton<PlayerAccount>.Instance.OnVirtualCurrencyChanged();

            GameEngineSingleton<GameEngineStorage>.Instance.Save();

            return true;
        }
        else
        {
            return false;
        }
    }

    // Synchronizes the offline currencies in a online cloudscript environment
    public void SyncOfflineStorage()
    {
        // Replays offline spending after login. For each currency in the profile, the recorded
        // usage is read and, when positive, sent to the AccountOffline cloud script; on success
        // that script's answer rewrites offline storage from the updated profile. Currencies
        // missing from the profile's balances are not checked, and when nothing needed syncing,
        // offline storage is rewritten directly.
        bool hasUsageToSync = false;

        if (GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
        {
            GameEnginePlayerAccountProfile user = GameEngineSingleton<PlayerAccount>.Instance.userProfile;

            foreach (KeyValuePair<string, int> entry in user.userVirtualCurrency)
            {
                string currency = entry.Key;
                int amount = entry.Value;

                int currencyUsageOffline = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("OfflineAccount_CurrencyUsage_" + currency, 0);
                if (currencyUsageOffline > 0)
                {
                    // The counter is cleared and saved before the script call, so a later sync
                    // does not send the same usage again.
                    GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("OfflineAccount_CurrencyUsage_" + currency, 0);
                    GameEngineSingleton<GameEngineStorage>.Instance.Save();
                }

                if (currencyUsageOffline > 0)
                {
                    hasUsageToSync = true;

                    string script = "AccountOffline";

                    Dictionary< string, object> arguments = new Dictionary<string, object>(){{ "Amount", currencyUsageOffline }, {"Currency", currency}};

                    ExecuteCloudScript(script, arguments, (a,b) =>
                    {
                        UpdateOfflineStorage();
                    }, (a) =>
                    {

                    });
                }
            }
        }

        if (!hasUsageToSync)
        {
            UpdateOfflineStorage();
        }

    }

    // Like a tutorial event, it is optional receiving this event
    public void WriteRewardEvent(string analytics, string playfabEvent, string rewardItem)
    { 
        // Written only when an event name is given. The item ID and menu location travel as the
        // arguments.
        if (playfabEvent != null)
        {
            
                Dictionary<string, object> eventArguments = new Dictionary<string, object>(){{ "ItemID", rewardItem }};
                GameEngineMenuManager.AddMenuLocationData(eventArguments);
                GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.WritePlayerEvent(playfabEvent, eventArguments);    
        }
    }
    // Rewards

    public void UpdateRewards()
    {
        // Recomputed after every inventory change. Listeners hear onRewardReceived whenever at
        // least one reward item is available, not only when a new one appears.
        availableRewards = GameEngineSingleton<Items>.Instance.GetAvailableRewardItems();
        if (availableRewards != null && availableRewards.Count > 0)
        { 
            GameEngineSingleton<PlayerAccount>.Instance.OnRewardReceived();
        }
    }

    /// <summary>
    /// Turns each reward instance's customData into JSON, whose values must already be JSON
    /// literals, and returns the first one that parses, linked to its instance. Parse failures are
    /// logged, reported as a player_reward_invalid event and skipped, so a broken instance does not
    /// block later ones, but it is reported again on every call.
    /// </summary>
    public GameEnginePlayerAccountReward GetPopupableReward()      
    {
        if (availableRewards == null)
        {
            return null;
        }

        foreach(GameEngineRewardItem item in availableRewards)
        {
            foreach(GameEngineItemInstance instance in item.instances)
            {
                if (instance.customData != null)
                {
                    try
                    {
                        GameEnginePlayerAccountReward reward = PlayFabSimpleJson.DeserializeObject<GameEnginePlayerAccountReward>(GameEngineSingleton<PlayerAccount>.Instance.JSONDictionaryToJSONString(instance.customData),null);
                        reward.itemInstance = instance;
                        return reward;
                    }
                    catch (Exception e)
                    {
                        if (item.instances != null && item.instances.Count > 0)
                        {
                            Debug.LogError("InvalidReward(" + e + "): " + instance.instanceId + ", data: " + item.instances[0].customData);
                        }
                        else
                        {
                            Debug.LogError("InvalidReward(" + e + "): " + instance.instanceId + ", data: no data"); 
                        }
                        WriteRewardEvent("RewardInvalid", "player_reward_invalid", instance.instanceId);
                    }
                }
            }
        }
        return null;
    }


    // Methods for managing stores

    public void CreateStores()
    {
        stores = new List<GameEngineStore>();
    }

    /// <summary>
    /// Returns the store with that ID if it exists, or creates and registers an empty one, so
    /// repeated calls never duplicate a store.
    /// </summary>
    public GameEngineStore AddStore(string storeId)
    {
        foreach (GameEngineStore store in stores)
        {
            if (store.storeID == storeId)
            {
                return store;
            }
        }

        GameEngineStore newStore = new GameEngineStore();
        newStore.storeID = storeId;
        newStore.storeItems = new List<GameEngineStoreItem>();

        stores.Add(newStore);
        return newStore;
    }

    /// <summary>
    /// Once catalog items arrive, stores are rebuilt first and catalog items are then turned into
    /// item definitions. _storeUpdated fires once per store as each store request completes.
    /// </summary>
    public void UpdateCatalog(Action success = null, Action<GameEnginePlayerAccountError> _error = null, Action<string> _storeUpdated = null)
    {
        GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.UpdateCatalogItems(() =>
        {
            UpdateStores(_storeUpdated);
            GameEngineSingleton<PlayerAccount>.Instance.OnCatalogItemsReceived();

            if (success != null)
            {
                success();
            }
        }, (error) =>
        {
            if (_error != null)
            {
                _error(FormatError(error));
            }
        });

    }

    public void UpdateStores(Action<string> _storeUpdated = null)
    {
        // Each store ID in titleData is made to exist, and its item list is replaced with an empty
        // one before the fetch, so stores stay empty while logged out. Store items without a local
        // definition are skipped with a warning, and a failed store request is only logged.
        foreach (string _storeId in GameEngineSingleton<PlayerAccount>.Instance.titleData.Stores)
        {
            GameEngineStore store = AddStore(_storeId);

            store.storeItems = new List<GameEngineStoreItem>();

            if (GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
            {
                GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.GetStore(store.storeID, (GetStoreItemsResult resultStore) =>
                    { 
                    foreach (StoreItem storeItem in resultStore.Store)
                    {

                        string itemId = storeItem.ItemId;
                        GameEngineItemDefinition itemDefiniton = GameEngineSingleton<Items>.Instance.GetItemDefinitionByID(itemId);
                        if (itemDefiniton == null)
                        {
                            Debug.LogWarning("GameEnginePlayerAccount: Store item '" + itemId + "' for store '" + store.storeID + "' not available in game client");
                            continue;
                        }

                        GameEngineStoreItem item = null;
                        item = store.GetStoreItem(itemId);
                        if (item == null)
                        {
                            item = new GameEngineStoreItem(store, storeItem, itemDefiniton);
                            store.storeItems.Add(item);
                        }
                       else 
                        {
                            item.Set(store, storeItem, itemDefiniton);

                        }
                    }

                    if (_storeUpdated != null)
                    {
                        _storeUpdated(store.storeID);
                    }


                }, (error) =>
                {
                    Debug.LogWarning("GameEnginePlayerAccount: Store '" + store.storeID + "' not available");                    
                });
            }
        }
    }

    public bool CanPurchaseAnyItemWithVirtualCurrency(List<string> storeIds = null, List<string> virtualCurrencies = null)
    {
        // A null storeIds means all stores. The currency filter is passed through to each store,
        // and the first store that can sell something ends the search.
        foreach (GameEngineStore store in stores)
        {
            if (storeIds == null || storeIds.Contains(store.storeID))
            {
                if (store.CanPurchaseAnyItemWithVirtualCurrency(null, virtualCurrencies))
                {
                    Debug.Log("purchasable in store: " + store.storeID);
                    return true;
                }
            }
        }
        return false;
    }

    public bool CanPurchaseAnyItemWithCashVirtualCurrency(List<string> storeIds = null)
    {
        // Same search limited to the configured purchase currencies.
        foreach (GameEngineStore store in stores)
        {
            if (storeIds == null || storeIds.Contains(store.storeID))
            {
                if (store.CanPurchaseAnyItemWithVirtualCurrency(null, listPurchaseCurrencies))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public GameEngineStore GetStore(string storeID)
    {
        foreach (GameEngineStore store in stores)
        {
            if (store.storeID == storeID)
            {
                return store;
            }
        }
        return null;
    }

    public virtual void InitializeTitleData()
    { 
        // Loads the bundled title data from the Resources asset named data, so titleData exists
        // before any server copy arrives, and then requests the catalog.
        string titleDataRaw = Resources.Load<TextAsset>("data").text;
        titleData = JsonWrapper.DeserializeObject<PlayerAccountTitleData>(titleDataRaw);

        GameEngineSingleton<PlayerAccount>.Instance.UpdateCatalog();
    }

    public void TitleDataReceived(Dictionary<string, string> titleData_)
    { 
        // Server title data arrives as key-value strings whose values are JSON literals. They are
        // joined into one object with empty values dropped and parsed to replace titleData as a
        // whole. OnTitleDataReceived is not raised here.
        titleData = JsonWrapper.DeserializeObject<PlayerAccountTitleData>(JSONDictionaryToJSONString(titleData_));
    }
}
