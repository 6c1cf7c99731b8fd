/*
 * Game-specific menu manager holding the quick game reward item definition.
 */
using UnityEngine;

public class MenuManager : GameEngineMenuManager 
{
    public GameEngineItemDefinition rewardItemQuickgame;
}
