/*
 * Adds no members and reuses GameEnginePlayerAccountTitleDataEventConfiguration under this name.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

public class EventConfiguration : GameEnginePlayerAccountTitleDataEventConfiguration
{
}
