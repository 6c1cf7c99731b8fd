using System;

/// <summary>
/// One entry of a catalogue item's "Filter": the platforms (comma list) it applies to and the game
/// versions (inclusive) the item is offered for.
/// </summary>
[Serializable]
public class GameEnginePlatformFilterKey
{
	public string platform;
	public string minVersion;
	public string maxVersion;
}
