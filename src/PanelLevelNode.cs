/*
 * Displays one level as a selectable node: logo, name, the level's lockRankFreeRide value and an
 * entry fee panel that is hidden when the fee is zero. Assigning levelDefinition fills these and
 * calls Refresh, whose body is empty. isLocked is forced to false whenever no user is logged in,
 * both when read and when written. Watch-video clicks are passed to an optional
 * onWatchVideoClicked action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GameEngineEnums;
using GameEngineExtensions;
using ExitGames.Client.Photon;
//using Photon;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;

//================================================================================================================================
//================================================================================================================================
//================================================================================================================================
public class PanelLevelNode : MonoBehaviour
{
    public Image                    imageLogo;
    public Text                     labelLevelName;
    public Text                     labelLockRank;
    public Text                     labelFee;
    public RectTransform            panelLocked;
    /// <summary>
    /// Set by whoever owns the node; while it is null, OnWatchVideoClicked does nothing.
    /// </summary>
    public Action                   onWatchVideoClicked;
    public RectTransform            panelFee;

    /// <summary>
    /// Hidden in the Inspector, so these are assigned from code.
    /// </summary>
    [HideInInspector]public GameModeDefinition    gameMode;
    [HideInInspector]public EventDefinition      eventDefinition;

    LevelDefinition                 levelDefinition_;
    bool                            isLocked_;

    //================================================================================================================================
    //================================================================================================================================
    //================================================================================================================================
    public LevelDefinition levelDefinition
    {
        get { return levelDefinition_; }
        // value must be non-null; when it has no logo the image keeps its current sprite.
        set  
        {
            levelDefinition_ = value;
           
            // load logo
            if (levelDefinition_.logo != null)
            {
                imageLogo.sprite = levelDefinition_.logo;
            }

            // update text
            labelLevelName.text = levelDefinition_.levelName;
            // Reads through the property getter, which returns the field just set.
            labelLockRank.text = "排名 " + levelDefinition.lockRankFreeRide;

            // The fee label is always filled, but a fee of 0 hides its panel, so "0" is never
            // visible.
            labelFee.text = String.Empty + levelDefinition.fee.ToString("N0");
            if (levelDefinition.fee == 0)
            {
                panelFee.gameObject.SetActive(false);
            }                                                
            else
            {
                panelFee.gameObject.SetActive(true);
            }                                                

            Refresh();
       }
    }

    //==============================================================================================
    //==============================================================================================
    //==============================================================================================
    public bool isLocked
    {
        get 
        { 
            // Logged-out users always read false, whatever is stored; the stored field itself is
            // not changed here.
            if (!GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
            {
                return false;
            }
            
            return isLocked_; 
        }
        set 
        { 
            // Writing while logged out stores false, so an earlier true is not restored after
            // login until the value is set again.
            if (!GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
            {
                value = false;
            }
            
            isLocked_ = value; 
            // Panel visibility follows the value that was stored, after the login check.
            panelLocked.gameObject.SetActive(isLocked_); 
        } 
    }

    //==============================================================================================
    //==============================================================================================
    //==============================================================================================
	public void TestRefreshProgress()
	{
		// Only calls Refresh, which has an empty body, so this has no visible effect.
		Refresh();
	}

    //==============================================================================================
    //==============================================================================================
    //==============================================================================================
    public void Refresh()
    {
    }

    //==============================================================================================
    //==============================================================================================
    //==============================================================================================
    public void Awake()
    {
    }
    
    //==============================================================================================
    //==============================================================================================
    //==============================================================================================
    public void OnWatchVideoClicked()
    {
        // The null check lets the button exist without a listener.
        if (onWatchVideoClicked != null)
        {
            onWatchVideoClicked();
        }
    }
}
