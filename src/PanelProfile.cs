/*
 * Shows one player's profile in a panel that switches between loading, not-found and profile
 * states. ShowLoading and ShowProfileNotFound only toggle panels. ShowProfile fills name, ID, rank
 * and XP bar, coins for the local user, country flag, win ratio and totals, then requests the
 * avatar from its URL and swaps it in when it arrives. currentProfile is kept for OnShareClicked,
 * which shares the profile ID only on touch builds for the local user. Update spins the loading
 * image while the loading panel is active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PanelProfile : MonoBehaviour
{
    public RectTransform        panelProfile;
    public RectTransform        panelLoading;
    public RectTransform        panelUserNotFound;
    public Text                 labelUserNotFound;
    public Image                imageSpinner;

    public Text                 labelUserName;
    public Text                 labelPlayerAccountID;
    public Text                 labelWonGames;
    public Text                 labelWonCoins;
    public Text                 labelLeague;
    public Text                 labelWonTournaments;
    public Text                 labelWonEvents;
    public Text                 labelTouchToShare;

    public RankStatus           rankStatus;
    public RectTransform        xpBarFill;
    public RectTransform        xpBarFrame;
    public Text                 labelXP;
    public Text                 labelCoins;
    public Image                imageProfilePicture;
    public CountryFlags         countryFlags;
    public Image                imageCountry;

    public PlayerAccountProfile currentProfile;

    //==============================================================================================
    //==============================================================================================
    //==============================================================================================
    public void ShowProfileNotFound()
    {
        // The message is fixed text with the app name in upper case; the profile panel is not
        // hidden here.
        panelUserNotFound.gameObject.SetActive(true);
        labelUserNotFound.text = "用户未播放 " + GameEngine.buildConfiguration.appName.ToUpper() + " .";
        panelLoading.gameObject.SetActive(false);
    }

    //==============================================================================================
    //==============================================================================================
    //==============================================================================================
    public void ShowProfile(PlayerAccountProfile profile)
    {
        // Stored for OnShareClicked, which reads it, so ShowProfile must run before sharing on a
        // touch build.
        currentProfile = profile;


        panelLoading.gameObject.SetActive(false);
        panelProfile.gameObject.SetActive(true);
        panelUserNotFound.gameObject.SetActive(false);

        labelUserName.text = profile.userDisplayName;
        labelPlayerAccountID.text = "编号: " + profile.userPlayerAccountID;
        // The profile's own sprite is shown first; the avatar downloaded below replaces it if one
        // arrives.
        imageProfilePicture.sprite = profile.userProfilePicture;

        RankInfo rankInfo = GameEngineSingleton<GameProfile>.Instance.rankDefinition.GetRankInfo(profile.xp);
        rankStatus.SetRank(rankInfo);
                
        labelLeague.text = "联盟: " + rankInfo.league.name;
        // The fill width is (frame width - 4) times the rank progress fraction; with a 204-wide
        // frame and 0.25 progress the fill is 50 wide.
        xpBarFill.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (float)((xpBarFrame.rect.width - 4) * rankInfo.xpRequiredForNextRankPercent));

        // handle local user.
        labelXP.text = String.Empty + rankInfo.xpRelativeToRank + " / " + rankInfo.xpRequiredForNextRank;
        // Coins and the share hint show only for the local user; other players' coins stay hidden.
        if (profile.isLocalUser)
        {
            labelCoins.gameObject.SetActive(true);
            labelCoins.text = profile.coins.ToString("N0");
            if (labelTouchToShare != null)
            {
                labelTouchToShare.gameObject.SetActive(true);
            }
        }
        else
        {
            labelCoins.gameObject.SetActive(false);
            if (labelTouchToShare != null)
            {
                labelTouchToShare.gameObject.SetActive(false);
            }
        }

        // Runs after the local-user branch, so on non-touch builds the hint is hidden even for the
        // local user.
        if (!GameEngine.buildConfiguration.touchSupported)
        {
            if (labelTouchToShare != null)
            {
                labelTouchToShare.gameObject.SetActive(false);
            }
        }


        // load country flag.        
        Sprite flag = countryFlags.GetFlagForCountryCode(profile.userCountryCode);
        // An unknown or missing country code yields no flag, and the image is hidden rather than
        // left stale.
        if (flag == null)
        {
            imageCountry.gameObject.SetActive(false);
        }
        else
        {
            imageCountry.gameObject.SetActive(true);
            imageCountry.sprite = flag;
        }
         

        // win loss ratio
        string winLossRatio = String.Empty + profile.winsTotal + " of " + (profile.winsTotal + profile.losesTotal);
        // 7 wins and 3 losses give "7 of 10 (70%)"; the percent is truncated, so 2 of 3 gives 66%,
        // and with no games played the text is "0 of 0" with no percentage.
        int total = profile.winsTotal + profile.losesTotal;
        if (total != 0)
        {   
            int winPercent = (int)(((float)profile.winsTotal/(float)total) * 100);
            winLossRatio += " (" + winPercent + "%)";
        }
        labelWonGames.text = winLossRatio;


        // update other stats.
        labelWonCoins.text = profile.wonCoinsTotal.ToString("N0");
        labelWonTournaments.text = String.Empty + profile.wonTournaments;
        labelWonEvents.text = String.Empty + profile.wonEvents;

        // The avatar loads asynchronously; a null result leaves the current picture in place.
        GameEnginePlayerAccount<PlayerAccount>.GetAvatarFromURL(profile.userAccountInfo.TitleInfo.AvatarUrl, 

            (Sprite result) =>
            {

                if (result != null) 
                {
                    imageProfilePicture.sprite = result;
                }
            });
            
      
    }

    //==============================================================================================
    //==============================================================================================
    //==============================================================================================
    public void ShowLoading()
    {
        panelLoading.gameObject.SetActive(true);
        panelUserNotFound.gameObject.SetActive(false);
        panelProfile.gameObject.SetActive(false);
    }

    //==============================================================================================
    //==============================================================================================
    //==============================================================================================
    public void Update()
    {
        // Rotates by -360 degrees per second around z, one full clockwise turn per second, and
        // only while loading is shown.
        if (panelLoading.gameObject.active)
        {
            imageSpinner.transform.Rotate(new Vector3(0, 0, -360f * Time.deltaTime));
        }
    }

    //==============================================================================================
    //==============================================================================================
    //==============================================================================================
    public void OnShareClicked()
    {
        // && short-circuits, so on non-touch builds currentProfile is never read.
        if (GameEngine.buildConfiguration.touchSupported && currentProfile.isLocalUser)
        {   
            GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
            // Shares the profile ID as the text, with a title built from the app name.
            GameEngineSingleton<GameEngineSharing>.Instance.ShareText("My " + GameEngine.buildConfiguration.appName + " Profile ID", currentProfile.userPlayerAccountID);
        }
    }


}
