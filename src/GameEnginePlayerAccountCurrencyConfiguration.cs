/// <summary>
/// Serializable currency description: a full name, a short code, and two sprites.
/// </summary>
[System.Serializable]
public class GameEnginePlayerAccountCurrencyConfiguration
{
	public string name;
	public string shortName;
	public UnityEngine.Sprite sprite;
	public UnityEngine.Sprite spriteStack;
} // class GameEnginePlayerAccountCurrencyConfiguration
