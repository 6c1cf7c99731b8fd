/*
 * Fills a reusable popup from one player-account notification and runs its action.
 * ShowNotification marks the notification read and resets every optional panel. It then lays out
 * the title, message, action label with price or reward, struck-through original price, bundle
 * contents, image and sound, and each later step can override the image or label an earlier one
 * set. The stored notification is shared state: OnBackClicked and PerformAction both act on the
 * one last passed to ShowNotification, so it must be shown before either is used.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections.Generic;

public class MenuNotificationPopup : Menu
{
	public Text				labelAction;
	public Text				labelTopHeader;
	public Text				labelHeader;
	public Text				labelDescription;
	
	public Image			imageCoins;
	public Image			imageCash;

	public List<MenuTitleNewsImages> images;
	public List<MenuTitleNewsSounds> sounds;
	public Image			image;
	public RectTransform	panelCollect;
	
	public GameEnginePlayerAccountNotification notification;
	
	public RectTransform	panelActionDesc;
	public Text				labelActionDesc;
	public Image			imageActionDescCoins;
	public Image			imageActionDescCash;
	public Image			imageActionDescStrikeThrough;

	public RectTransform	panelBundle;
	public Text				labelBundle;
	public Image			imageBundleCoins;
	public Image			imageBundleCash;
	public VerticalLayoutGroup layoutContent;
	/// <summary>
	/// Copy of the designer padding; ShowNotification zeroes the top and bottom of the live
	/// padding, and this keeps the values to restore.
	/// </summary>
	private RectOffset			layoutContentRectOffset;
					
	public override void Awake ()
	{
		base.Awake ();
		RectOffset padding = layoutContent.padding;
		// RectOffset is a class, so a new instance is built here; keeping the reference itself
		// would see the zeroed values.
		layoutContentRectOffset = new RectOffset (padding.left, padding.right, padding.top, padding.bottom);
	}

	public void ShowNotification (GameEnginePlayerAccountNotification notification_)
	{
		notification = notification_;
		notification.MarkRead ();
		
		// The popup is reused, so every optional part is hidden before this notification decides
		// what to show.
		panelBundle.gameObject.SetActive (false);
		panelActionDesc.gameObject.SetActive (false);
		imageActionDescStrikeThrough.gameObject.SetActive (false);
		imageActionDescCash.gameObject.SetActive (false);
		imageActionDescCoins.gameObject.SetActive (false);
		
		labelTopHeader.text = "通知";
		if (!string.IsNullOrEmpty (notification.TopHeader)) {
			labelTopHeader.text = notification.TopHeader;
		}
		
		labelHeader.text = notification.Title;
		
		// An empty title hides its label and drops the top padding so no blank gap remains; a
		// later notification that has a title restores the padding.
		if (string.IsNullOrEmpty (labelHeader.text)) {
			labelHeader.gameObject.SetActive (false);
			layoutContent.padding.top = 0;
		} else {
			labelHeader.gameObject.SetActive (true);
			layoutContent.padding.top = layoutContentRectOffset.top;
		}
		
		labelDescription.text = notification.Message;
		
		if (string.IsNullOrEmpty (labelDescription.text)) {
			labelDescription.gameObject.SetActive (false);
			layoutContent.padding.bottom = 0;
		} else {
			labelDescription.gameObject.SetActive (true);
			layoutContent.padding.bottom = layoutContentRectOffset.bottom;
		}
		
		labelAction.text = notification.ActionLabel;
		
		image.gameObject.SetActive (false);
		if (notification.ItemDefinition != null) {
			image.sprite = notification.ItemDefinition.itemSprite;
			image.gameObject.SetActive (true);
		}
		
		imageCoins.gameObject.SetActive (false);
		imageCash.gameObject.SetActive (false);

		// A reward shows its amount after the action label, with its currency icon. N0 adds group
		// separators and no decimals, so 1500 becomes 1,500 in an English culture.
		if (!string.IsNullOrEmpty (notification.RewardCurrency) && notification.RewardCurrency == "CN") {
			labelAction.text = notification.ActionLabel + " " + notification.RewardCurrencyValue.ToString ("N0");
			imageCoins.gameObject.SetActive (true);
		}

		if (!string.IsNullOrEmpty (notification.RewardCurrency) && notification.RewardCurrency == "CA") {
			labelAction.text = notification.ActionLabel + " " + notification.RewardCurrencyValue.ToString ("N0");
			imageCash.gameObject.SetActive (true);
		}

		// A store item's price replaces any reward amount and icon set above; a zero price keeps
		// only the plain action label.
		if (notification.StoreItem != null) {
			imageCoins.gameObject.SetActive (false);
			imageCash.gameObject.SetActive (false);
			
			if (notification.StoreItem.prices.purchaseCurrencyID == "CN" && notification.StoreItem.prices.purchasePrice > 0) {
				labelAction.text = notification.ActionLabel + " " + notification.StoreItem.prices.purchasePrice.ToString ("N0");
				imageCoins.gameObject.SetActive (true);
			} else if (notification.StoreItem.prices.purchaseCurrencyID == "CA" && notification.StoreItem.prices.purchasePrice > 0) {
				labelAction.text = notification.ActionLabel + " " + notification.StoreItem.prices.purchasePrice.ToString ("N0");
				imageCash.gameObject.SetActive (true);
			} else if (notification.StoreItem.prices.purchaseWithRealCurrency && notification.StoreItem.prices.purchasePrice > 0) {
				// Real-money items show the store's formatted price, looked up by the item ID; if
				// no product is found, the label keeps its earlier text.
				GameEngineInAppPurchaseProduct product = GameEngineSingleton<GameEngineInAppPurchase>.Instance.GetProductByIdentifier (notification.StoreItem.itemDefinition.itemID);
				if (product != null) {
					labelAction.text = notification.ActionLabel + " " + product.formattedPrice;
				}
			} else {
				labelAction.text = notification.ActionLabel;
			}
			image.gameObject.SetActive (true);
			image.sprite = notification.StoreItem.itemDefinition.itemSprite;
			
			if (notification.ShowOriginalPrice) {
				if (!string.IsNullOrEmpty (notification.OriginalPriceOverride)) {
					// Override text must be an integer, one space and a currency ID. For example,
					// "250 CA" shows 250 struck through with imageActionDescCash; any other shape
					// shows no old price.
					string[] parts = notification.OriginalPriceOverride.Split (new char[]{' '});

					if (parts.Length == 2) {
						int price = 0;
						string currency = parts [1];

						if (int.TryParse (parts [0], out price)) {
							if (currency == "CA" || currency == "CN") {
								ShowOldPrice (price.ToString (), currency);
							}
						}
					}
				} else if (notification.StoreItemOriginal != null) {
					// Without an override, the original store item supplies the struck-through
					// price. For real-money items the store's formatted price replaces that text,
					// or the label is hidden when no product is found.
					ShowOldPrice (notification.StoreItemOriginal.prices.purchasePrice.ToString ("N0"), notification.StoreItemOriginal.prices.purchaseCurrencyID);
					
					if (notification.StoreItemOriginal.prices.purchaseWithRealCurrency) {
						GameEngineInAppPurchaseProduct product = GameEngineSingleton<GameEngineInAppPurchase>.Instance.GetProductByIdentifier (notification.StoreItemOriginal.itemDefinition.itemID);
						
						if (product != null) {
							labelActionDesc.text = product.formattedPrice;
						} else {
							labelActionDesc.gameObject.SetActive (false);
						}
					}

					image.gameObject.SetActive (true);
					image.sprite = notification.StoreItemOriginal.itemDefinition.itemSprite;
				}
			}
			
			if (notification.ShowBundleContents) {
				imageBundleCoins.gameObject.SetActive (false);
				imageBundleCash.gameObject.SetActive (false);
				
				// Bundle contents come from the original item when present, otherwise from the
				// current one; only one currency is shown, with CA checked before CN.
				GameEngineStoreItem storeItem = notification.StoreItemOriginal;
				
				if (storeItem == null) {
					storeItem = notification.StoreItem;
				}
				
				if (storeItem != null) {
					if (storeItem.itemDefinition.bundledVirtualCurrencies != null) {
						if (storeItem.itemDefinition.bundledVirtualCurrencies.Count > 0) {
							panelBundle.gameObject.SetActive (true);
							if (storeItem.itemDefinition.bundledVirtualCurrencies.ContainsKey ("CA")) {
								labelBundle.text = storeItem.itemDefinition.bundledVirtualCurrencies ["CA"].ToString ("N0");
								imageBundleCash.gameObject.SetActive (true);
							} else if (storeItem.itemDefinition.bundledVirtualCurrencies.ContainsKey ("CN")) {
								labelBundle.text = storeItem.itemDefinition.bundledVirtualCurrencies ["CN"].ToString ("N0");
								imageBundleCoins.gameObject.SetActive (true);
							}
						}
					}
				}
			}
		}
		
		// A named image from the images list, matched on the first equal name, overrides any item
		// sprite set above.
		if (!string.IsNullOrEmpty (notification.Image)) {
			foreach (MenuTitleNewsImages i in images) {
				if (i.name == notification.Image) {
					image.sprite = i.sprite;
					image.gameObject.SetActive (true);
					break;
				}
			}
		}
		
		// A downloaded texture wins over all other images; the sprite spans the whole texture with
		// a centred pivot.
		if (notification.texture != null) {
			// If the texture is not a Texture2D, the cast gives null and the width access throws;
			// the catch leaves the earlier sprite in place.
			try {
				Texture2D texture;
				texture = notification.texture as Texture2D;
				image.sprite = Sprite.Create (notification.texture, new Rect (0.0f, 0.0f, texture.width, texture.height), new Vector2 (0.5f, 0.5f));	
			} catch (Exception) {
			}
			
			if (image.sprite != null) {
				image.gameObject.SetActive (true);
			}
		}
		
		// Only the first sound whose name matches is played, once.
		if (!string.IsNullOrEmpty (notification.Sound)) {
			foreach (MenuTitleNewsSounds i in sounds) {
				if (i.name == notification.Sound) {
					GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot (i.audioClip, true, 1f);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Shows a struck-through previous price with the icon for its currency; a currency other than
	/// CN or CA gets no icon.
	/// </summary>
	private void ShowOldPrice (string price, string currency)
	{
		panelActionDesc.gameObject.SetActive (true);
		labelActionDesc.text = price;
		
		if (currency == "CN") {
			imageActionDescCoins.gameObject.SetActive (true);
		} else if (currency == "CA") {
			imageActionDescCash.gameObject.SetActive (true);
		}
		
		imageActionDescStrikeThrough.gameObject.SetActive (true);
	}

	public override void OnMenuOpen ()
	{
		base.OnMenuOpen ();
	}

	public override void OnMenuOpened ()
	{
		base.OnMenuOpened ();
	}

	public override void UpdateAutoplay ()
	{
		base.UpdateAutoplay ();

		// Random.Range with int bounds excludes 100, so only 0 and 1 pass, giving a 2 in 100
		// chance per autoplay update to dismiss.
		if (UnityEngine.Random.Range (0, 100) < 2) {
			OnBackClicked ();
		}
	}

	public override void OnMenuClosed ()
	{
		base.OnMenuClosed ();
	}

	public void OnBackClicked ()
	{
		// Reward notifications are not dismissed by back: it runs their action as the action
		// button does, but without the click sound.
		if (notification.Type == GameEnginePlayerAccountNotification.NotificationType.Reward) {
			PerformAction ();
		} else {
			// Notifications kept in the message center animate the header's message-center button,
			// which is found by its MenuHeader tag and only when active.
			if (notification.CanShowInMessageCenter ()) {
				GameObject headerObject = GameObject.FindGameObjectWithTag ("MenuHeader");
				
				if (headerObject != null) {
					if (headerObject.activeSelf) {
						MenuHeader header = headerObject.GetComponent<MenuHeader> ();
						
						if (header != null) {
							header.AnimateAddMessageCenter ();
						}
					}
				}
			}
			
			GameEngineSingleton<GameEngineAudio>.Instance.Click (false);
			// Dismissal passes false to MarkComplete, while PerformAction passes true.
			notification.MarkComplete (false);
			menuManager.PopMenu ();
		}
	}

	public void PerformAction ()
	{
		// Dispatches on the action string. Store actions pop this popup and open menuItems on a
		// section; an unrecognised action just completes and pops.
		if (notification.Action == "StoreCoin") {
			menuManager.PopMenu (true);
			menuManager.ShowMenu (menuManager.menuItems);
			menuManager.menuItems.ShowCurrency ("CN");
			notification.MarkComplete (true);
		} else if (notification.Action == "StoreCash") {
			menuManager.PopMenu (true);
			menuManager.ShowMenu (menuManager.menuItems);
			menuManager.menuItems.ShowCurrency ("CA");
			notification.MarkComplete (true);
		} else if (notification.Action == "StoreItems") { 
			menuManager.PopMenu (true);
			menuManager.ShowMenu (menuManager.menuItems);
			menuManager.menuItems.ShowCategories ();
			notification.MarkComplete (true);
		} else if (notification.Action == "OpenURL") {
			// The action parameter passes through MakeAffiliateLink before opening, and the popup
			// then closes.
			Application.OpenURL (GameEngineSingleton<GameEngine>.Instance.MakeAffiliateLink (notification.ActionParam));
			menuManager.PopMenu ();
			notification.MarkComplete (true);
		} else if (notification.Action == "WatchVideo") {
			// Popping and completion wait for the video's completion delegate. If the notification
			// has no reward item and its store item is free, that item is then purchased behind a
			// spinner, which is hidden on success or error.
			GameEngineSingleton<GameEngineAds>.Instance.ShowRewardedVideo(this, "MenuNotification", delegate() {
				menuManager.PopMenu(true);
				notification.MarkComplete(true);
				if (notification.RewardItem == null) {
					if (notification.StoreItem != null) {
						if (notification.StoreItem.prices.purchasePrice == 0) {
							ShowPurchasingSpinner();
							GameEngineSingleton<PlayerAccount>.Instance.PurchaseItem(notification.StoreItem, delegate(GameEnginePurchaseItemResult result) {
								HideSpinner();
							}, delegate(GameEnginePlayerAccountErrorPurchase error) {
								HideSpinner();
							});
						}
					}
				}
			}, null);
		} else if (notification.Action == "LoginUser") {
			menuManager.PopMenu (true);
			menuManager.PushMenu (menuManager.menuLoginZendator);
			notification.MarkComplete (true);
		} else if (notification.Action == "LinkToFacebook") {
			menuManager.PopMenu (true);
			// The pushed login menu gets a delegate that calls its OnLoginFacebook.
			menuManager.PushMenu (menuManager.menuLoginZendator, null, delegate() {
				menuManager.menuLoginZendator.OnLoginFacebook();
			}, null, delegate() {
			});
			notification.MarkComplete (true);
		} else {
			notification.MarkComplete (true);
			menuManager.PopMenu ();
		}
	}

	/// <summary>
	/// Plays the click sound first, then runs the same dispatch that back runs on a reward
	/// notification.
	/// </summary>
	public void OnActionClicked ()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click (false);
		PerformAction ();
	}
}
