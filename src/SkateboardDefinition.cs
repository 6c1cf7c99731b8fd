using System;
using UnityEngine;

/// <summary>
/// A skateboard: its model and the attributes that scale speed and rotation. A test board is a
/// copy of another board (originalSkateboard) that a player may try before owning the original.
/// </summary>
[Serializable]
public class SkateboardDefinition : ItemDefinition
{
	[Header("Skateboard data")]
	public int sortNo;
	public GameObject prefabSkateboard;
	public bool hover;
	public SkateboardDefinition originalSkateboard;

	[Header("Attributes")]
	public GameEngineItemAttribute attributeMaxSpeed = new GameEngineItemAttribute() { name = "MaxSpeed", value = 1.0f };
	public GameEngineItemAttribute attributeRotationAir = new GameEngineItemAttribute() { name = "RotationAir", value = 1.0f };
	public GameEngineItemAttribute attributeRotationGround = new GameEngineItemAttribute() { name = "RotationGround", value = 1.0f };

	public bool IsTestBoard()
	{
		return originalSkateboard != null;
	}

	/// <summary>
	/// A test board is no longer offered once the player owns the board it copies.
	/// </summary>
	public bool IsTestBoardWithUnlockedOriginal()
	{
		return IsTestBoard() && originalSkateboard.unlocked;
	}

	/// <summary>
	/// The catalogue attributes "MaxSpeed", "RotationAir" and "RotationGround" replace the asset's
	/// values.
	/// </summary>
	public override void ParseAttributes()
	{
		base.ParseAttributes();

		ParseAttribute("MaxSpeed", attributeMaxSpeed);
		ParseAttribute("RotationAir", attributeRotationAir);
		ParseAttribute("RotationGround", attributeRotationGround);
	}
}
