/*
 * Serializable named attribute value whose UpdateMinMax hands itself and its item to the Items
 * singleton for range tracking.
 */
using System;

[Serializable]
public class GameEngineItemAttribute
{
    public string							name;
    public float							value;
    public bool								display;

    public void UpdateMinMax				(GameEngineItemDefinition item)
    {
        GameEngineSingleton<Items>.Instance.UpdateMinMax(item, this);
    }
}

public class GameEngineItemAttributeMinMax
{
    public float						min = float.MaxValue;
    public float						max = -float.MaxValue;
}
