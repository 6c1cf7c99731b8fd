/*
 * Describes a trick as a catalog item, covering animation states, board motion values, scoring
 * attributes and a use count held in game storage. When a catalog item arrives, boardRotateSpeed
 * can be overridden from the item's custom store data. ParseAttributes lets the base class parse
 * first and then fills the three point attributes by their attribute names.
 */
using System;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

[Serializable]
public class TrickDefinition : ItemDefinition
{
	#region State

	[Header("Trick data")]
	public int			trickNo;
	public string		trickName;
    public Stick.AnimationState animationState;
	public Stick.AnimationState animationStateTrickEnd;
	public float boardRotateSpeed;
	public float boardToFeetYCorrection;
    public Vector3 boardRotation;
	public bool ignoreRotationForScore;
    public Sprite joypadIcon;

    [Header("Attributes")]
    public GameEngineItemAttribute attributePoints;
    public GameEngineItemAttribute attributePointsShown;
    public GameEngineItemAttribute attributePointsPerTrickShown;  
    
    /// <summary>
    /// Stored under the item name plus "Count" and read as 0 when unset, so each distinctly named
    /// trick keeps its own tally outside this object.
    /// </summary>
    public int trickUsedCount
    {
        get { return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt(name + "Count", 0); }
        set { GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt(name + "Count", value); }
    }
    #endregion

    #region Functions

    public override void OnCatalogItemReceived(CatalogItem catalogItem)
        {
            base.OnCatalogItemReceived(catalogItem);
            
		// Which parameters are settable?
		if (itemCustomStoreData !=  null)
			{
			// The value must be stored as a string, and float.Parse reads it using the current
			// culture, for example "0.5".
			if (itemCustomStoreData.ContainsKey("boardRotateSpeed"))
                boardRotateSpeed = float.Parse((string)itemCustomStoreData["boardRotateSpeed"]);
			}
        }
	
	public override void ParseAttributes()
	{
		base.ParseAttributes();
		
		// parse all known item game attributes
		ParseAttribute("Points", attributePoints);
		ParseAttribute("PointsShown", attributePointsShown);
		ParseAttribute("PointsPerTrickShown", attributePointsPerTrickShown);
	}
    #endregion
}
