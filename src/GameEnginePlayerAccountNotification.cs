/*
 * Describes one server-sent notification and decides whether and where it may be shown.
 * InitNotification prepares it once and starts any image download on the PlayerAccount singleton.
 * CanShowNotification and CanShowInMessageCenter both run IsEligible and then ConfigureStore,
 * which resolves items and fills name placeholders through Replace; both cache only success, so
 * failed checks are retried on later calls. Read state is stored persistently under a per-Id key
 * written by MarkRead, and a per-session set of shown Ids lives on PlayerAccount.
 */
using System;
using System.Collections;
using FullSerializer;
using UnityEngine;

public class GameEnginePlayerAccountNotification
{
	/// <summary>
	/// Values are distinct powers of two, so each type owns one bit.
	/// </summary>
	public enum NotificationType
	{
		Notification = 1,
		Reward = 2,
		Offer = 4,
		Wheel = 8,
		News = 16,
		Challenge = 32
	}

	public string											Id;
	public NotificationType                                 Type = NotificationType.Notification;
	public string											Title;
	public string											Message;
	public string											TopHeader;
	public string											RewardCurrency;
	public int												RewardCurrencyValue;
	public string											RewardItem;
	public string											PurchaseItem;
	public string											PurchaseStoreId;
	public string											PurchaseOpenStoreId = string.Empty;
	public string											PurchaseOriginalStoreId;
	public string											PurchaseOriginalItem;
	public string											SkipItem;
	public bool												ShowOriginalPrice;
	public bool												ShowBundleContents = true;
	public bool												Test;
	public GameEngineItemDefinition							ItemDefinition;
	public GameEngineStoreItem								StoreItem;
	public GameEngineItemDefinition							ItemDefinitionOriginal;
	public GameEngineStoreItem								StoreItemOriginal;
	public string                                           OriginalPriceOverride;
	public string											ActionLabel;
	public string											Action = string.Empty;
	public string											ActionParam;
	public string											Sound;
	public string											Image;
	public string											ImageURL;
	public int												ShowAgain;
	public string											Location;
	public string                                           Platform;
	public int												MinRank;
	public string											GameVersionMin;
	public string											GameVersionMax;
	public string											AnalyticsName;
	public Texture2D										texture;
	public bool												IsTitleNews;
	public DateTime											Timestamp;
	/// <summary>
	/// Gates every Debug.Log in this class; with it false, failure reasons are silent.
	/// </summary>
	private bool											DebugNotification = false;
	public bool												MessageCenter;
	public string											MessageCenterText;
	public string											MessageCenterTitle;
	public string											MessageCenterHeader;
	/// <summary>
	/// Caches only a positive IsEligible result; a failing check is recomputed on each call.
	/// </summary>
	private bool											isEgliable;
	/// <summary>
	/// Once set, ConfigureStore returns true at once without re-resolving items or rechecking
	/// SkipItem.
	/// </summary>
	private bool											storeConfigured;



	/// <summary>
	/// Message, Title and ActionLabel must be non-null when the matching definition is set. A token
	/// whose definition is not yet resolved stays in the text until a later call resolves it and
	/// runs this again.
	/// </summary>
	private void Replace ()
	{
		if (ItemDefinition != null) {
			Message = Message.Replace ("$ITEMNAME$", ItemDefinition.itemName);
			Title = Title.Replace ("$ITEMNAME$", ItemDefinition.itemName);
			ActionLabel = ActionLabel.Replace ("$ITEMNAME$", ItemDefinition.itemName);
		} // if

		if (ItemDefinitionOriginal != null) {
			Message = Message.Replace ("$ORIGINALITEMNAME$", ItemDefinitionOriginal.itemName);
			Title = Title.Replace ("$ORIGINALITEMNAME$", ItemDefinitionOriginal.itemName);
			ActionLabel = ActionLabel.Replace ("$ORIGINALITEMNAME$", ItemDefinitionOriginal.itemName);
		} // if
	} // replace



	public bool IsEligible ()
	{
		if (isEgliable) {

			return true;
		} // if

		// An empty Platform means any platform; any other value must be exactly "Android".
		if (!string.IsNullOrEmpty (Platform) && Platform != "Android") {

			return false;
		} // if

		// System.Version compares part by part as numbers, so a minimum "1.2.0" admits "1.10.0"
		// because 10 > 2; a malformed version string makes the constructor throw.
		if (!string.IsNullOrEmpty(GameVersionMin)) {

			Version minGameVersion = new Version (GameVersionMin);
			Version currentGameVersion = new Version (GameEngine.buildConfiguration.gameVersion);

			if (currentGameVersion.CompareTo (minGameVersion) < 0) {

				return false;
			} // if
		} // if

		// The upper bound is inclusive, but omitted parts rank below zero: with GameVersionMax
		// "1.2" and current "1.2.0", the current version compares higher and is rejected.
		if (!string.IsNullOrEmpty (GameVersionMax)) {

			Version minGameVersion = new Version (GameVersionMax);
			Version currentGameVersion = new Version (GameEngine.buildConfiguration.gameVersion);

			if (minGameVersion.CompareTo (currentGameVersion) < 0) {

				return false;
			} // if
		} // if

		// MinRank 0 or below skips the rank check; otherwise the player's xp is mapped to a rank
		// through the profile's rank definition.
		if (MinRank > 0) {

			int xp = GameEngineSingleton<PlayerAccount>.Instance.userProfile.xp;
			RankInfo rankInfo = GameEngineSingleton<GameProfile>.Instance.rankDefinition.GetRankInfo (xp);

			if (rankInfo.rank < MinRank) {

				return false;
			} // if
		} // if

		isEgliable = true;

		return true;
	} // isEligible



	/// <summary>
	/// Returns false as soon as a needed item is not yet available; definitions already found stay
	/// set, so a later call resumes from the missing one.
	/// </summary>
	private bool ConfigureStore ()
	{
		if (storeConfigured) {

			return true;
		} // if

		// If the player already owns an instance of SkipItem from the purchase store, the
		// notification is suppressed; a missing store or store item lets this check pass.
		if (!string.IsNullOrEmpty (SkipItem) && !string.IsNullOrEmpty (PurchaseStoreId)) {

			GameEngineStore store = GameEngineSingleton<PlayerAccount>.Instance.GetStore (PurchaseStoreId);

			if (store != null) {

				GameEngineStoreItem skipStoreItem = store.GetStoreItem (SkipItem);

				if (skipStoreItem != null) {

					GameEngineItemDefinition itemDefinition = skipStoreItem.itemDefinition;

					if (itemDefinition != null && itemDefinition.instancesCount > 0) {

						if (DebugNotification) {

							Debug.Log (string.Empty + Id + "(" + Title + "): SkipItem '" + SkipItem + "' already owned");
						} // if

						return false;
					} // if
				} // if
			} // if
		} // if

		// Resolves the purchase item only while ItemDefinition is still null; a missing store or
		// store item fails the whole configuration.
		if (ItemDefinition == null && !string.IsNullOrEmpty (PurchaseItem)) {

			GameEngineStore store = GameEngineSingleton<PlayerAccount>.Instance.GetStore (PurchaseStoreId);

			if (store == null) {

				if (DebugNotification) {

					Debug.Log (string.Empty + Id + "(" + Title + "): PurchaseStoreId '" + PurchaseStoreId + "' not (yet) available");
				} // if

				return false;
			} // if

			StoreItem = store.GetStoreItem (PurchaseItem);

			if (StoreItem == null) {

				if (DebugNotification) {

					Debug.Log (string.Empty + Id + "(" + Title + "): PurchaseItem '" + PurchaseItem + "' from PurchaseStoreId '" + PurchaseStoreId + "' not (yet) available");
				} // if

				return false;
			} // if

			ItemDefinition = StoreItem.itemDefinition;
			Replace ();
		} // if

		// The original item, which InitNotification defaults to the purchase item, resolves the
		// same way into StoreItemOriginal and ItemDefinitionOriginal.
		if (ItemDefinitionOriginal == null && !string.IsNullOrEmpty (PurchaseOriginalItem)) {

			GameEngineStore store = GameEngineSingleton<PlayerAccount>.Instance.GetStore (PurchaseOriginalStoreId);

			if (store == null) {

				if (DebugNotification) {

					Debug.Log (string.Empty + Id + "(" + Title + "): PurchaseOriginalStoreId '" + PurchaseOriginalStoreId + "' not (yet) available");
				} // if

				return false;
			} // if

			StoreItemOriginal = store.GetStoreItem (PurchaseOriginalItem);

			if (StoreItemOriginal == null) {

				if (DebugNotification) {

					Debug.Log (string.Empty + Id + "(" + Title + "): PurchaseItem '" + PurchaseOriginalItem + "' from PurchaseStoreId '" + PurchaseOriginalStoreId + "' not (yet) available");
				} // if

				return false;
			} // if

			ItemDefinitionOriginal = StoreItemOriginal.itemDefinition;
			Replace ();
		} // if

		// RewardItem is looked up through the Items singleton, and only when no purchase item has
		// already supplied ItemDefinition.
		if (ItemDefinition == null && !string.IsNullOrEmpty (RewardItem)) {

			ItemDefinition = GameEngineSingleton<Items>.Instance.GetItemDefinitionByID (RewardItem);

			if (ItemDefinition == null) {

				if (DebugNotification) {

					Debug.Log (string.Empty + Id + "(" + Title + "): RewardItem '" + RewardItem + "' not available");
				} // if

				return false;
			} // if

			Replace ();
		} // if

		storeConfigured = true;

		return true;
	} // configureStore



	/// <summary>
	/// Checks run in order: eligibility, location, once per session, image loaded, store setup,
	/// then stored read time; the first failure returns false.
	/// </summary>
	public bool CanShowNotification ()
	{
		if (!IsEligible ()) {

			if (DebugNotification) {

				Debug.Log (string.Empty + Id + "(" + Title + "): Not eligible");
			} // if

			return false;
		} // if

		if (!string.IsNullOrEmpty (Location) && !GameEngineMisc.CommaSeparatedStringMatches (Location, GameEngineSingleton<GameEngine>.Instance.location)) {

			return false;
		} // if

		if (GameEngineSingleton<PlayerAccount>.Instance.notificationShownInSession.Contains (Id)) {

			if (DebugNotification) {

				Debug.Log (string.Empty + Id + "(" + Title + "): Already shown in session");
			} // if

			return false;
		} // if

		// With an ImageURL set, the notification waits until LoadNewsImage sets texture, and stays
		// hidden if that download fails.
		if (!string.IsNullOrEmpty (ImageURL) && texture == null) {

			if (DebugNotification) {

				Debug.Log (string.Empty + Id + "(" + Title + "): Image not yet loaded");
			} // if

			return false;
		} // if

		if (!ConfigureStore ()) {

			return false;
		} // if

		DateTime date = GameEngineSingleton<GameEngineStorage>.Instance.plist.getDate ("NotificationRead_" + Id, DateTime.MinValue);

		if (date != DateTime.MinValue) {

			if (ShowAgain == 0) {

				if (DebugNotification) {

					Debug.Log (string.Empty + Id + "(" + Title + "): Already shown, showAgain is 0");
				} // if

				return false;
			} // if

			// ShowAgain is a cooldown in seconds: read at 10:00 with ShowAgain 3600, at 10:30 the
			// elapsed 1800 is not above 3600, so it stays hidden until after 11:00.
			if ((DateTime.Now - date).TotalSeconds <= ShowAgain) {

				return false;
			} // if
		} // if

		return true;
	} // canShowNotification



	/// <summary>
	/// Needs the MessageCenter flag plus eligibility and store setup, but ignores location,
	/// session, image and read state.
	/// </summary>
	public bool CanShowInMessageCenter ()
	{
		if (!MessageCenter) {

			return false;
		} // if

		if (!IsEligible ()) {

			if (DebugNotification) {

				Debug.Log (string.Empty + Id + "(" + Title + "): Not eligible");
			} // if

			return false;
		} // if

		if (!ConfigureStore ()) {

			return false;
		} // if

		return true;
	} // canShowInMessageCenter



	public bool IsRead ()
	{
		DateTime date = GameEngineSingleton<GameEngineStorage>.Instance.plist.getDate ("NotificationRead_" + Id, DateTime.MinValue);

		if (date == DateTime.MinValue) {

			return false;
		} // if

		return true;
	} // isRead



	/// <summary>
	/// Saves storage at once so the read time persists; CanShowNotification and IsRead read the
	/// same key.
	/// </summary>
	public void MarkRead ()
	{
		GameEngineSingleton<PlayerAccount>.Instance.notificationShownInSession.Add (Id);
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setDate ("NotificationRead_" + Id, DateTime.Now);
		GameEngineSingleton<GameEngineStorage>.Instance.Save ();
	} // markRead



	/// <summary>
	/// Only notifications that are not title news report completion; both callbacks are empty, so
	/// the result and errors are ignored.
	/// </summary>
	public void MarkComplete (bool completed)
	{
		if (!IsTitleNews) {

			GameEngineSingleton<PlayerAccount>.Instance.ExecuteCloudScript (
				"CompleteNotification",
				new System.Collections.Generic.Dictionary<string, object> () { { "Id", Id }, { "Completed", completed } },
				(result, data) => {
				}, 
				(error) => {
				});
		} // if
	} // markComplete



	/// <summary>
	/// On a download error it logs and leaves texture null; on success it stores the texture and
	/// passes this notification to UpdateNotification.
	/// </summary>
	public IEnumerator LoadNewsImage ()
	{
		WWW www = new WWW (ImageURL);

		yield return www;

		if (!string.IsNullOrEmpty (www.error)) {

			Debug.LogWarning ("LoadNewsImage: failed to download '" + ImageURL + "' with " + www.error);
			yield break; // return
		} // if

		texture = www.texture;

		GameEngineSingleton<PlayerAccount>.Instance.UpdateNotification (this);
	} // loadNewsImage



	/// <summary>
	/// Test notifications return false before any image download. The download runs on the
	/// PlayerAccount singleton because this plain class cannot start coroutines itself.
	/// </summary>
	public bool InitNotification ()
	{
		if (string.IsNullOrEmpty (PurchaseOriginalItem) && !string.IsNullOrEmpty (PurchaseItem)) {

			PurchaseOriginalItem = PurchaseItem;
		} // if

		if (string.IsNullOrEmpty (PurchaseOriginalStoreId) && !string.IsNullOrEmpty (PurchaseStoreId)) {

			PurchaseOriginalStoreId = PurchaseStoreId;
		} // if

		if (Test) {

			return false;
		} // if

		if (!string.IsNullOrEmpty (ImageURL)) {

			GameEngineSingleton<PlayerAccount>.Instance.StartCoroutine (LoadNewsImage ());
		} // if

		return true;
	} // initNotification
} // class GameEnginePlayerAccountNotification
