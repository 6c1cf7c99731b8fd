using System;

/// <summary>
/// A store product of the build configuration, registered with the store at start.
/// </summary>
[Serializable]
public class GameEngineInAppProductDefinition
{
	public string productId;
	public bool consumable = true;
}
