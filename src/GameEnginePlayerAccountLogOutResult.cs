public class GameEnginePlayerAccountLogOutResult
{
} // class GameEnginePlayerAccountLogOutResult
