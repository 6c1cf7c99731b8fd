using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The row of event categories in MenuOnlineChallenges: one EventCollectionButton per event
/// collection of the title data, refreshed every second (countdown, locks, badges) and rebuilt when
/// the collections are updated. It selects the category of a challenged event, else the one
/// selected before, else the last played one, else the first that is not locked.
/// </summary>
public class PanelEventCollections : MonoBehaviour
{
	public EventCollectionButton prefabEventCollectionButton;
	public RectTransform content;

	[HideInInspector] public MenuOnlineChallenges menuOnlineChallenges;

	private List<EventCollectionButton> buttons = new List<EventCollectionButton>();

	public void OnMenuOpened()
	{
		GameEnginePlayerAccount<PlayerAccount>.onEventCollectionsUpdated -= OnEventCollectionsUpdated;
		GameEnginePlayerAccount<PlayerAccount>.onEventCollectionsUpdated += OnEventCollectionsUpdated;

		CancelInvoke("UpdateEventCollections");
		InvokeRepeating("UpdateEventCollections", 1f, 1f);
	}

	public void OnMenuClose()
	{
		GameEnginePlayerAccount<PlayerAccount>.onEventCollectionsUpdated -= OnEventCollectionsUpdated;

		CancelInvoke("UpdateEventCollections");
	}

	public void OnDestroy()
	{
		GameEnginePlayerAccount<PlayerAccount>.onEventCollectionsUpdated -= OnEventCollectionsUpdated;
	}

	void OnEventCollectionsUpdated()
	{
		// Only a shown list is rebuilt (not while the welcome panel is up).
		if (gameObject.activeInHierarchy && buttons.Count > 0)
		{
			BuildEventCollection();
		}
	}

	public void BuildEventCollection()
	{
		string selectedName = null;
		foreach (EventCollectionButton button in buttons)
		{
			if (button != null && button.IsSelected())
			{
				selectedName = button.eventCollection.Name;
			}
		}

		GameEngineMisc.DestroyChildGameObjects(content, true);
		buttons.Clear();

		List<EventCollection> eventCollections = GameEngineSingleton<PlayerAccount>.Instance.titleData.EventCollections;
		if (eventCollections != null)
		{
			foreach (EventCollection eventCollection in eventCollections)
			{
				EventCollectionButton button = Instantiate(prefabEventCollectionButton.gameObject).GetComponent<EventCollectionButton>();
				button.transform.SetParent(content, false);
				button.panelEventCollections = this;
				button.SetEventCollection(eventCollection);
				buttons.Add(button);
			}
		}

		UpdateEventCollections();

		EventCollectionButton select = null;

		GameEngineChallengeRequest challengeRequest = menuOnlineChallenges.challengeRequest;
		if (challengeRequest != null && challengeRequest.data.ContainsKey("UniqueEventID"))
		{
			EventConfiguration eventConfiguration = GameEngineSingleton<PlayerAccount>.Instance.GetEventConfigurationForUniqueEventID(challengeRequest.data["UniqueEventID"].ToString());
			if (eventConfiguration != null && eventConfiguration.eventCollection != null)
			{
				select = Find(eventConfiguration.eventCollection.Name);
			}
		}

		if (select == null)
		{
			select = Find(selectedName);
		}

		if (select == null)
		{
			select = Find(GameEngineSingleton<GameProfile>.Instance.GetLastPlayedEventCollection());
		}

		if (select != null && select.IsSelectable())
		{
			OnEventCollectionSelect(select);
		}
		else
		{
			OnEventCollectionSelectFirstSelectable();
		}
	}

	EventCollectionButton Find(string name)
	{
		if (!string.IsNullOrEmpty(name))
		{
			foreach (EventCollectionButton button in buttons)
			{
				if (button.eventCollection.Name == name)
				{
					return button;
				}
			}
		}
		return null;
	}

	public void UpdateEventCollections()
	{
		foreach (EventCollectionButton button in buttons.ToArray())
		{
			if (button != null)
			{
				button.UpdateEventCollection();
			}
		}
	}

	public void OnEventCollectionSelect(EventCollectionButton eventCollectionButton)
	{
		foreach (EventCollectionButton button in buttons)
		{
			if (button != null && button != eventCollectionButton)
			{
				button.Select(false);
			}
		}

		menuOnlineChallenges.OnEventCollectionSelect(eventCollectionButton);
	}

	// The selected category got locked, or none was selected: the first free one is taken.
	public void OnEventCollectionSelectFirstSelectable()
	{
		foreach (EventCollectionButton button in buttons)
		{
			if (button != null && button.IsSelectable())
			{
				OnEventCollectionSelect(button);
				return;
			}
		}

		OnEventCollectionSelect(null);
	}
}
