/*
 * Ad front end whose show, fetch and availability methods mostly return fixed values, while
 * interstitial decisions are made by a cloud script and completions are relayed through static
 * events. ShouldShowInterstitial sends the location tag and the session and total play seconds to
 * the "ShouldShowInterstitial" cloud script, then calls at most one of its two callbacks. Rewarded
 * and offerwall completion events are one-shot: their handlers are cleared after firing. Request
 * tags fall back to the engine's current location, then to "Unknown".
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[PrefabAttribute] 
public class GameEngineAds : GameEngineSingleton<GameEngineAds> 
{
    public GameObject gameEngineBannerCanvasPrefab;
    public GameObject gameEngineInterstitialCanvasPrefab;
    public GameObject gameEngineRewardedInterstitialCanvasPrefab;
    public bool pauseOfferwall = true;

    static public event Action<bool> OnRewardedComplete;
    static public event Action<string, string, int> OnOfferwallComplete;
    static public event Action OnAdBannerChanged;
    static public event Action OnShowInterstitial;
    static public event Action OnHideInterstitial;
    static public event Action OnShowOfferwall;
    static public event Action OnHideOfferwall;
    
    private bool allowRewardedAsIntersitial;
    public string requestedTagRewarded;
    public string requestedTagInterstitial;

    public string rewardedVideoAvailabilityMessage;

    void Awake()
    {
        rewardedVideoAvailabilityMessage = null;
        requestedTagRewarded = null;
        requestedTagInterstitial = null;
        pauseOfferwall = true;

        // CheckOfferwall is polled by name every 5 seconds, starting 5 seconds after Awake.
        InvokeRepeating("CheckOfferwall", 5.0f, 5.0f);
    }
    
    public void ShouldShowInterstitial(string location, System.Action<bool> onShowInterstitial, System.Action onShouldNotShowInterstitial = null)
    {
        // A null or empty location returns without calling either callback, so a caller waiting on
        // one gets no answer.
        if (string.IsNullOrEmpty(location))
            return;
        
        // An invalid account state takes the "don't show" path without contacting the server.
        if (GameEngineSingleton<PlayerAccount>.Instance.ErrorOnInvalidState())
        {
            if (onShouldNotShowInterstitial != null)
            {
                onShouldNotShowInterstitial();
            }
            return;
        }

		Dictionary<string, object> arguments = new Dictionary<string, object>();
		arguments["Tag"] = location;
        arguments["SessionTime"] = GameEngineSingleton<GameEngineStorage>.Instance.playedSecondsSession;
        arguments["PlayTime"] = GameEngineSingleton<GameEngineStorage>.Instance.playedSeconds;

        GameEngineSingleton<PlayerAccount>.Instance.ExecuteCloudScript("ShouldShowInterstitial", arguments 
            , delegate(GameEnginePlayerAccountExecuteCloudScriptResult result, Dictionary<string, object> resultArguments)
            {
                if (resultArguments != null && resultArguments.ContainsKey("Show"))
                {
                    // Once "Show" is present, "Rewarded" must also be present and both must be
                    // boxed bools, or the lookup or cast throws inside this callback.
                    bool show = (bool)resultArguments["Show"];
                    bool rewarded = (bool)resultArguments["Rewarded"];
                    if (show)
                    {
                        if (onShowInterstitial != null)
                        {
                            onShowInterstitial((bool)rewarded);
                        }
                    }
                    else if (onShouldNotShowInterstitial != null)
                    {
                        onShouldNotShowInterstitial();
                    }
                }
                else if (onShouldNotShowInterstitial != null)
                {
                    onShouldNotShowInterstitial();
                }
            }
            , delegate(GameEnginePlayerAccountErrorExecuteCloudScript error)
            {
                if (onShouldNotShowInterstitial != null)
                {
                    onShouldNotShowInterstitial();
                }
            });
    }

    /// <summary>
    /// Rounds to the nearest unit using Mathf.Round, which rounds halves to even. For example, 5400
    /// s gives 1.5, which becomes "2 hours". 150 s gives 2.5, which becomes "2 minutes". 3599 s
    /// gives 59.98, which becomes "60 minutes". Anything below 60, including zero or negative
    /// values, yields "1 minute".
    /// </summary>
    public string GetTimeStringFor(float seconds)
    {
        if (seconds >= 3600f)
        {
            int hours = (int)Mathf.Round(seconds / 3600.0f);
            if (hours == 1)
            {
                return "1 hour";
            }
            else
            {
                return hours + " hours";
            }
        }
        else if (seconds >= 60f)
        {
            int minutes = (int)Mathf.Round(seconds / 60.0f);
            if (minutes == 1)
            {
                return "1 minute";
            }
            else
            {
                return minutes + " minutes";
            }
        }
        return "1 minute";
    }

    /// <summary>
    /// Records the tag for both request tags and returns false, meaning nothing was shown.
    /// </summary>
    public bool ShowInterstitial(string tag)
    {
        requestedTagInterstitial = tag;
        requestedTagRewarded = tag;
        return false;
    }

    public void ShowRewardedVideo(Menu menu, string requestTag, Action onFinished, Action<GameEngineAdsRewardedVideoResult, GameEnginePlayerAccountErrorExecuteCloudScript> onDone = null)
    {
        // Calls onFinished immediately, so it must not be null. onDone is never invoked.
        onFinished();
    }

    public bool IsRewardedVideoAvailable()
    {
        return true;
    }

    /// <summary>
    /// Handlers are removed after firing, so each listener must subscribe again for every rewarded
    /// ad.
    /// </summary>
    public void RewardedInterstitialComplete(bool didComplete)
    {
        if (OnRewardedComplete != null)
        {
            OnRewardedComplete(didComplete);
            OnRewardedComplete = null;
        }
    }

    public bool GetCurrentBannerDimensions(ref Rect banner)
    {
        // Resets the rect to all zeros and reports that no banner is shown.
        banner = new Rect();
        return false;
    }

    public void WillShowInterstitial()
    {
        if (OnShowInterstitial != null)
        {
            OnShowInterstitial();
        }
    }

    public void WillHideInterstitial()
    {
        if (OnHideInterstitial != null)
        {
            OnHideInterstitial();
        }
    }

    public void DidShowInterstitial()
    {
        // Only logged-in users are reported. The call passes no result or error callback.
        if (GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
        {
			Dictionary<string, object> arguments = new Dictionary<string, object>();
			arguments["Tag"] = (!string.IsNullOrEmpty(GameEngine.Instance.location) ? GameEngine.Instance.location : "Unknown");
            GameEngineSingleton<PlayerAccount>.Instance.ExecuteCloudScript("DidShowInterstitial", arguments, null, null);
        }
    }

    public void WillShowOfferwall()
    {
        if (OnShowOfferwall != null)
        {
            OnShowOfferwall();
        }
    }

    public void WillHideOfferwall()
    {
        if (OnHideOfferwall != null)
        {
            OnHideOfferwall();
        }
    }

    public void FetchRewardedVideo()
    {
    }

    public void FetchOfferwall()
    {
    }

    public bool IsOfferwallAvailable()
    {
        return false;
    }

    public bool ShowOfferwall(Action<string, string, int> action)
    {
        return false;
    }

	// Call from offerwall when reward has been given.
	public void RewardOfferwall(string currencyID, string currencyName, int amount)
	{
        if (OnOfferwallComplete != null)
        {
            OnOfferwallComplete(currencyID, currencyName, amount);
        }

		// Cleared even when nobody was subscribed, so each reward goes to the handlers registered
		// before it.
		OnOfferwallComplete = null;
	}

	public void CheckOfferwall()
	{
	}

    public string GetInterstitialRequestTag()
    {
        // Uses the requested tag if set, otherwise the engine location if set, otherwise
        // "Unknown". For example, with a null request tag and location "Shop", this returns
        // "Shop".
        return string.IsNullOrEmpty(requestedTagInterstitial) ? !string.IsNullOrEmpty(GameEngine.Instance.location) ? GameEngine.Instance.location : "Unknown" : requestedTagInterstitial;
    }

    public string GetRewardedRequestTag()
    {
        return string.IsNullOrEmpty(requestedTagRewarded) ? !string.IsNullOrEmpty(GameEngine.Instance.location) ? GameEngine.Instance.location : "Unknown" : requestedTagRewarded;
    }

    public void ForceHideBanner(bool forceHide)
    {
    }

    public void Update()
    {

    }
}
