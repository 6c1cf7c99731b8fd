/// <summary>
/// Screen video recording of the platform; this build has no recorder, so nothing is recorded
/// (the game's replay is Recorder, in the level).
/// </summary>
public class GameEngineRecord : GameEngineSingleton<GameEngineRecord>
{
}
