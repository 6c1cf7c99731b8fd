using System.Collections.Generic;

/// <summary>
/// The game's item list (GameEngineItems). It holds every item definition the game profile lists
/// (tricks, characters, skateboards, chat packs, rewards) and those of the Items prefab, so the
/// catalogue, the inventory and the rewards reach them.
/// </summary>
public class Items : GameEngineItems<Items>
{
	// Items known only to the prefab, e.g. offers, coin packs, spins and consumables
	public List<GameEngineItemDefinition> itemDefinitions;

	public override void Awake()
	{
		base.Awake();

		GameProfile gameProfile = GameEngineSingleton<GameProfile>.Instance;
		AddItems(gameProfile.trickDefinitions);
		AddItems(gameProfile.characterDefinitions);
		AddItems(gameProfile.skateboardDefinitions);
		if (gameProfile.chatDefinitions != null)
		{
			foreach (Chat chat in gameProfile.chatDefinitions)
			{
				if (chat != null)
				{
					AddItemOnce(chat.itemPackDefinition);
				}
			}
		}
		AddItems(gameProfile.rewardDefinitions);
		AddItems(itemDefinitions);
	}

	private void AddItems<TItem>(IEnumerable<TItem> definitions) where TItem : GameEngineItemDefinition
	{
		if (definitions == null)
		{
			return;
		}
		foreach (TItem definition in definitions)
		{
			AddItemOnce(definition);
		}
	}

	private void AddItemOnce(GameEngineItemDefinition definition)
	{
		if (definition != null && !items.Contains(definition))
		{
			AddItem(definition);
		}
	}
}
