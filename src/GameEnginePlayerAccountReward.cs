/*
 * Plain data for one reward: its display texts, an ID, currency amounts keyed by code, item IDs
 * and an item instance.
 */
using PlayFab.ClientModels;
using System.Collections.Generic;

public class GameEnginePlayerAccountReward
{
	public string Title;

	public string Description;

	public string Button;

	public string Id;

	public Dictionary<string, uint> Currency;

	public List<string> Items;

	public GameEngineItemInstance itemInstance;

	public GameEnginePlayerAccountReward()
	{
	}
}
