using System;

/// <summary>
/// Base of the game's own item assets (tricks, characters, skateboards, chat packs); all item
/// behaviour comes from GameEngineItemDefinition.
/// </summary>
[Serializable]
public class ItemDefinition : GameEngineItemDefinition
{
}
