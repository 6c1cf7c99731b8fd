/// <summary>
/// Base ad adapter whose virtual members do nothing: every bool method returns false and every void
/// method is empty. Any real showing, fetching or availability behavior comes only from a subclass
/// that overrides these members.
/// </summary>
public class GameEngineAdsAdapter
{
    public virtual bool ShowInterstitial()
    {
        return false;
    }

    public virtual bool ShowRewardedVideo()
    {
        return false;
    }

    public virtual void ShowBanner(bool showOnTop = true, bool forceReload = false)
    {
    }

    public virtual void HideBanner(bool destroy = false)
    {
    }

    public virtual bool IsRewardedVideAvailable()
    {
        return false;
    }

    public virtual void FetchRewardedVideo()
    {
    }

    public virtual void FetchOfferwall()
    {
    }

    public virtual bool IsOfferwallAvailable()
    {
        return false;
    }

    public virtual bool ShowOfferwall(string location)
    {
        return false;
    }

    public virtual void CheckOfferwall(string currency)
    {
    }

    public virtual void Update()
    {
    }
}
