using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game's content and the player's current choices. The definition lists, colours and flags
/// come from the GameProfile prefab; the selections of the running session live here, and the
/// last played level, collection and events are kept in the storage so they survive a restart.
/// </summary>
[Prefab]
public class GameProfile : GameEngineSingleton<GameProfile>
{
	[Header("Build")]
	public bool isDebugBuild;
	public bool presentationMode;
	public bool simulateOfflineMode;

	[Header("Definitions")]
	public List<LevelDefinition> levelDefinitions = new List<LevelDefinition>();
	public List<GameModeDefinition> gameModeDefinitions = new List<GameModeDefinition>();
	public List<EventDefinition> onlineEventDefinitions = new List<EventDefinition>();
	public List<CharacterDefinition> characterDefinitions = new List<CharacterDefinition>();
	public List<SkateboardDefinition> skateboardDefinitions = new List<SkateboardDefinition>();
	public List<Chat> chatDefinitions = new List<Chat>();
	public List<GameEngineItemDefinition> rewardDefinitions = new List<GameEngineItemDefinition>();
	public RankDefinition rankDefinition;
	public CountryFlags countryFlags;
	public List<string> tips = new List<string>();

	[Header("Tricks")]
	public List<TrickDefinition> trickDefinitions = new List<TrickDefinition>();	// [0] is the grind
	public TrickDefinition trickUp;
	public TrickDefinition trickUpRight;
	public TrickDefinition trickRight;
	public TrickDefinition trickDownRight;
	public TrickDefinition trickDown;
	public TrickDefinition trickDownLeft;
	public TrickDefinition trickLeft;
	public TrickDefinition trickUpLeft;
	public TrickDefinition trickUpThenUpLeft;
	public TrickDefinition trickUpThenUpRight;
	public TrickDefinition trickDownThenDownLeft;
	public TrickDefinition trickDownThenDownRight;

	[Header("Colors")]
	public Color colorWaiting = Color.gray;
	public Color colorPlaying = Color.white;
	public Color colorDominationTeamLocal = new Color(0.2f, 0.6f, 1.0f, 1.0f);
	public Color colorDominationTeamOpponent = new Color(1.0f, 0.3f, 0.2f, 1.0f);

	// Selections of this session
	[HideInInspector] public LevelDefinition selectedLevelDefinition;
	[HideInInspector] public GameModeDefinition selectedGameModeDefinition;
	[HideInInspector] public EventConfiguration selectedEventConfiguration;
	[HideInInspector] public EventReason selectedEventReason;
	[HideInInspector] public MultiplayerResult multiplayerResult;
	[HideInInspector] public string returnToMenuAfterGame;
	[HideInInspector] public bool startedLevelScene;
	[HideInInspector] public bool refundDisconnectDisabled;

	private GameEnginePropertyList storage
	{
		get { return GameEngineSingleton<GameEngineStorage>.Instance.plist; }
	}

	#region Selection

	/// <summary>
	/// A free ride or the tutorial: the level and the mode, outside of any event.
	/// </summary>
	public void SetSelectedLevelDefinition(LevelDefinition levelDefinition, GameMode gameMode)
	{
		selectedEventConfiguration = null;
		selectedLevelDefinition = levelDefinition;
		selectedGameModeDefinition = GetGameModeDefinition(gameMode);
	}

	/// <summary>
	/// An online event: its level and mode come from the event's definition.
	/// </summary>
	public void SetSelectedEventConfiguration(EventConfiguration eventConfiguration)
	{
		selectedEventConfiguration = eventConfiguration;
		if (eventConfiguration != null && eventConfiguration.eventDefinition != null)
		{
			selectedLevelDefinition = eventConfiguration.eventDefinition.levelDefinition;
			selectedGameModeDefinition = GetGameModeDefinition(eventConfiguration.eventDefinition.eventGameMode);
		}
	}

	public string GetLastPlayedLevel()
	{
		return storage.getString("LastPlayedLevel");
	}

	public void SetLastPlayedLevel(string levelName)
	{
		storage.setString("LastPlayedLevel", levelName);
	}

	/// <summary>
	/// The name of the collection last played, or null.
	/// </summary>
	public string GetLastPlayedEventCollection()
	{
		return storage.getString("LastPlayedEventCollection");
	}

	public void SetLastPlayedEventCollection(EventCollection eventCollection)
	{
		storage.setString("LastPlayedEventCollection", eventCollection.Name);
	}

	/// <summary>
	/// The EventID last played in that collection, or null.
	/// </summary>
	public string GetLastPlayedEvent(EventCollection eventCollection)
	{
		return storage.getString("LastPlayedEvent_" + eventCollection.Name);
	}

	public void SetLastPlayedEvent(EventCollection eventCollection, EventConfiguration eventConfiguration)
	{
		storage.setString("LastPlayedEvent_" + eventCollection.Name, eventConfiguration.EventID);
	}

	/// <summary>
	/// The stored board, when it is still a board the player may ride; otherwise defaultIndex.
	/// </summary>
	public int GetSelectedBoardIndexSave(int defaultIndex = 0)
	{
		int index = storage.getInt("SelectedSkateboard", defaultIndex);
		if (index < 0 || index >= skateboardDefinitions.Count)
		{
			return defaultIndex;
		}
		SkateboardDefinition board = skateboardDefinitions[index];
		if (!board.unlocked || board.IsTestBoardWithUnlockedOriginal())
		{
			return defaultIndex;
		}
		return index;
	}

	#endregion

	#region Lookups

	public GameModeDefinition GetGameModeDefinition(GameMode gameMode)
	{
		foreach (GameModeDefinition gameModeDefinition in gameModeDefinitions)
		{
			if (gameModeDefinition.gameMode == gameMode)
			{
				return gameModeDefinition;
			}
		}
		return null;
	}

	public LevelDefinition GetLevelDefinitionByName(string levelName)
	{
		foreach (LevelDefinition levelDefinition in levelDefinitions)
		{
			if (levelDefinition.levelName == levelName)
			{
				return levelDefinition;
			}
		}
		return null;
	}

	public EventDefinition GetOnlineEventDefinitionWithID(string eventID)
	{
		foreach (EventDefinition eventDefinition in onlineEventDefinitions)
		{
			if (eventDefinition.eventID == eventID)
			{
				return eventDefinition;
			}
		}
		return null;
	}

	public TrickDefinition GetTrickDefinition(int trickNo)
	{
		foreach (TrickDefinition trickDefinition in trickDefinitions)
		{
			if (trickDefinition.trickNo == trickNo)
			{
				return trickDefinition;
			}
		}
		return null;
	}

	public Chat GetChat(string id)
	{
		foreach (Chat chat in chatDefinitions)
		{
			if (chat.id == id)
			{
				return chat;
			}
		}
		return null;
	}

	/// <summary>
	/// A test board to offer: one whose original is locked and at most maxBetterIndex places
	/// above the best board the player owns (the boards are sorted from plain to best).
	/// </summary>
	public SkateboardDefinition GetTestSkateboard(int maxBetterIndex)
	{
		int bestOwned = -1;
		for (int i = 0; i < skateboardDefinitions.Count; i++)
		{
			if (!skateboardDefinitions[i].IsTestBoard() && skateboardDefinitions[i].unlocked)
			{
				bestOwned = i;
			}
		}

		List<SkateboardDefinition> candidates = new List<SkateboardDefinition>();
		foreach (SkateboardDefinition board in skateboardDefinitions)
		{
			if (board.IsTestBoard() && !board.unlocked && !board.originalSkateboard.unlocked)
			{
				int originalIndex = skateboardDefinitions.IndexOf(board.originalSkateboard);
				if (originalIndex > bestOwned && originalIndex <= bestOwned + maxBetterIndex)
				{
					candidates.Add(board);
				}
			}
		}

		if (candidates.Count == 0)
		{
			return null;
		}
		return candidates[UnityEngine.Random.Range(0, candidates.Count)];
	}

	#endregion

	#region Sorting

	/// <summary>
	/// Orders the skaters by sortNo. The stored selection is an index into this list, so the order
	/// must be the same in every session and on both sides of a match.
	/// </summary>
	public void SortSkaters()
	{
		characterDefinitions = characterDefinitions.OrderBy(c => c.sortNo).ToList();
	}

	public void SortSkateboards()
	{
		skateboardDefinitions = skateboardDefinitions.OrderBy(s => s.sortNo).ToList();
	}

	#endregion
}
