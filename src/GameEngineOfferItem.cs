using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A time-limited offer. The player owns an instance of it (granted by the server) for as long as
/// it runs; it is bought through unlockInAppItem (the key of its catalogue container) or completed
/// at actionURL. Shown in the offer popup and on the header's offer button.
/// </summary>
[Serializable]
public class GameEngineOfferItem : GameEngineItemDefinition
{
	/// <summary>
	/// Placement and colours of a panel or label of the offer.
	/// </summary>
	[Serializable]
	public class RectDefinition
	{
		public Vector2 anchorMin;
		public Vector2 anchorMax;
		public Vector2 pivot;
		public Vector2 position;
		public Color colorBackground;
		public Color colorText;
	}

	[Header("Offer")]
	public Sprite spriteImage;
	public Sprite spriteButtonImage;

	// #PRICE# is replaced by the store price, #TIME# by the time left
	public string stringButtonTemplate = "#PRICE#";
	public string stringTimeTemplate = "#TIME#";

	public RectDefinition rectTime = new RectDefinition();
	public RectDefinition rectButton = new RectDefinition();
	public RectDefinition rectTimeLabel = new RectDefinition();

	public bool hideTimer;
	public bool hideButtonTimer;

	public bool showAsPopup;
	public bool showOnOfferButton = true;

	public GameEngineItemDefinition unlockInAppItem;
	public string actionURL;

	[NonSerialized]
	private bool shownThisSession;

	/// <summary>
	/// Called when the inventory changes: without an inspector unlock item, the key item of the
	/// catalogue container is the one to buy.
	/// </summary>
	public void Prepare()
	{
		if (unlockInAppItem == null && _catalogItem != null && _catalogItem.Container != null && !string.IsNullOrEmpty(_catalogItem.Container.KeyItemId))
		{
			unlockInAppItem = GameEngineSingleton<Items>.Instance.GetItemDefinitionByID(_catalogItem.Container.KeyItemId);
		}
	}

	/// <summary>
	/// An offer can be shown while the player holds it and it has not expired; the offer button
	/// shows only offers meant for it.
	/// </summary>
	public bool IsEgliable(bool forOfferButton)
	{
		if (instances == null || instances.Count == 0)
		{
			return false;
		}
		if (Expires() && ExpiresInSeconds() <= 0)
		{
			return false;
		}
		return !forOfferButton || showOnOfferButton;
	}

	/// <summary>
	/// A popup offer opens on its own once a session.
	/// </summary>
	public bool ShouldPopup()
	{
		return showAsPopup && !shownThisSession && IsEgliable(false);
	}

	public void OnOfferShow(Dictionary<string, object> args)
	{
		shownThisSession = true;

		Dictionary<string, object> eventArguments = new Dictionary<string, object>(args);
		eventArguments["ItemID"] = itemID;
		GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.WritePlayerEvent("player_offer_show", eventArguments);
	}

	public void OnOfferIgnored()
	{
		Dictionary<string, object> eventArguments = new Dictionary<string, object>() { { "ItemID", itemID } };
		GameEngineMenuManager.AddMenuLocationData(eventArguments);
		GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.WritePlayerEvent("player_offer_ignored", eventArguments);
	}
}
