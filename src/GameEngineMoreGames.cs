/*
 * Holds the list of other-game entries that GameEngineMoreGamesMenu shows. An inspector
 * context-menu command sorts that list by priority.
 */
using UnityEngine;

[ExecuteInEditMode]
[Prefab]
public class GameEngineMoreGames : GameEngineSingleton<GameEngineMoreGames>
{
    public GameEngineMoreGamesDefinition[] definitions;

    [ContextMenu("Sort by Priority")]
    public void OnSort()
    {
        System.Array.Sort(definitions, SortArray);
    }
    
    /// <summary>
    /// Orders by descending priority, so priorities 1, 5, 3 become 5, 3, 1.
    /// </summary>
    public int SortArray(GameEngineMoreGamesDefinition a, GameEngineMoreGamesDefinition b)
    {
        if (a.priority == b.priority)
        {
            return 0;
        }
        
        return (a.priority <= b.priority) ? 1 : -1;
    }
}

[System.Serializable]
public class GameEngineMoreGamesDefinition
{
    public string gameName;
    public int priority;
    public PlatformSpecificString storeLink;
    public PlatformSpecificString trailerLink;
    public string description;
    public Sprite previewSprite;
}
