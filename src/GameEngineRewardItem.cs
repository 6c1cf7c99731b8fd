/*
 * Item definition type that ignores received catalog items and adds no behaviour of its own.
 */
using PlayFab.ClientModels;
using UnityEngine;

[System.Serializable]
public class GameEngineRewardItem : GameEngineItemDefinition
{
    public override void OnCatalogItemReceived(CatalogItem catalogItem)
    {
    }
}
