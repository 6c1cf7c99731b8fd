/// <summary>
/// Error subtype adding no fields; only its type sets it apart.
/// </summary>
public class GameEnginePlayerAccountErrorExecuteCloudScript : GameEnginePlayerAccountError
{

} // class GameEnginePlayerAccountErrorExecuteCloudScript
