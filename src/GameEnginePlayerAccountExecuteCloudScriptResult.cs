/// <summary>
/// Empty result type with no fields; it carries no data.
/// </summary>
public class GameEnginePlayerAccountExecuteCloudScriptResult
{

} // class GameEnginePlayerAccountExecuteCloudScriptResult
