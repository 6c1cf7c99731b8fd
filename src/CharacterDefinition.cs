using System;
using UnityEngine;

/// <summary>
/// A playable skater: the animated model and the attributes that scale the board's push and ollie.
/// </summary>
[Serializable]
public class CharacterDefinition : ItemDefinition
{
	[Header("Character data")]
	public int sortNo;
	public GameEngineAnimatedCharacter prefabAnimatedCharacter;
	public bool isGirl;
	public bool isGhost;

	[Header("Attributes")]
	public GameEngineItemAttribute attributeAcceleration = new GameEngineItemAttribute() { name = "Acceleration", value = 1.0f };
	public GameEngineItemAttribute attributeOllieJumpHeight = new GameEngineItemAttribute() { name = "OllieJumpHeight", value = 1.0f };

	/// <summary>
	/// The catalogue attributes "Acceleration" and "OllieJumpHeight" replace the asset's values.
	/// </summary>
	public override void ParseAttributes()
	{
		base.ParseAttributes();

		ParseAttribute("Acceleration", attributeAcceleration);
		ParseAttribute("OllieJumpHeight", attributeOllieJumpHeight);
	}
}
