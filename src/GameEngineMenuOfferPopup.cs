/*
 * Shows one offer in a popup menu. ShowOffer fills the image, button label and timer panel from a
 * GameEngineOfferItem, and for expiring offers starts a half-second check that closes the popup
 * once time runs out. OnActionClicked then takes one of two paths: an in-app chain of cloud
 * request, store purchase and cloud validation, or an external URL path that first asks the cloud
 * whether the offer is already completed. Every branch ends by popping the menu, and a reward
 * popup is pushed on success. The purchaseInProgress flag stops the expiry check from closing the
 * popup during a purchase, and the next/prev buttons cycle offers through PlayerAccount.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
  
public class GameEngineMenuOfferPopup : Menu
{
	public Text labelButton;
	public Text labelTime;
	
	public Image imageOffer;

	public RectTransform panelTime;
	public RectTransform panelButton;

	public GameEngineOfferItem offerItem;
	
	/// <summary>
	/// Set when the action button is pressed so UpdateTime does not pop the menu on expiry while a
	/// purchase is running. Only ShowOffer clears it.
	/// </summary>
	bool purchaseInProgress;
	
	public Button buttonPrev;
	public Button buttonNext;

    /// <summary>
    /// Rebinds the whole popup to offerItem_, so the next/prev buttons reuse it. The button text is
    /// the offer's template with #PRICE# replaced by the store's formatted price. For example, "BUY
    /// #PRICE#" with a price of "$0.99" gives "BUY $0.99". If there is no key item id or no
    /// matching store product, the placeholder stays in the text.
    /// </summary>
    public void ShowOffer(GameEngineOfferItem offerItem_, bool requestedFromOfferButton)
    {
        string formattedPrice = null;
        string buttonTemplate = "GET";

        // Cleared so a newly shown offer can expire normally even if an earlier action click set
        // the flag.
        purchaseInProgress = false;
        offerItem = offerItem_;

        Dictionary<string, object> args = new Dictionary<string, object>();
        GameEngineMenuManager.AddMenuLocationData(args);

        args.Add("RequestedFromOfferButton", requestedFromOfferButton);
        offerItem.OnOfferShow(args);
        
        imageOffer.sprite = offerItem.spriteImage;

        if (string.IsNullOrEmpty(offerItem._catalogItem.Container.KeyItemId) == false) {

            GameEngineInAppPurchaseProduct product = GameEngineSingleton<GameEngineInAppPurchase>.Instance.GetProductByIdentifier (offerItem._catalogItem.Container.KeyItemId);
            if (product != null) {
                formattedPrice = product.formattedPrice;
            }
        }

        // This overwrites the "GET" default, so that initial value never reaches the label.
        buttonTemplate = offerItem.stringButtonTemplate;

        if (formattedPrice != null) { buttonTemplate = buttonTemplate.Replace ("#PRICE#", formattedPrice); }

        labelButton.text = buttonTemplate;
        	
		// Copies the per-offer anchors, pivot, position and colours onto the time and button
		// panels, so each offer can place them differently.
		panelTime.anchorMin = offerItem.rectTime.anchorMin;
		panelTime.anchorMax = offerItem.rectTime.anchorMax;
		panelTime.pivot = offerItem.rectTime.pivot;
		panelTime.anchoredPosition = offerItem.rectTime.position;
		panelTime.GetComponent<Image>().color = offerItem.rectTime.colorBackground;
		labelTime.color = offerItem.rectTime.colorText;
		
		panelButton.anchorMin = offerItem.rectButton.anchorMin;
		panelButton.anchorMax = offerItem.rectButton.anchorMax;
		panelButton.pivot = offerItem.rectButton.pivot;
		panelButton.anchoredPosition = offerItem.rectButton.position;
		panelButton.GetComponent<Image>().color = offerItem.rectButton.colorBackground;
		labelButton.color = offerItem.rectButton.colorText;

    	labelTime.gameObject.SetActive(true);

		if (offerItem.Expires()==true) {
			panelTime.gameObject.SetActive(true);

			InvokeRepeating("UpdateTime",0,0.5f);
		    // Called directly as well, so the time label is filled in this frame rather than
		    // waiting for the scheduled call.
		    UpdateTime();
		} else {
			panelTime.gameObject.SetActive(false);
		}
		
		
		// Rebuilt now because the label text and anchors just changed, so the panels fit their new
		// content at once.
		LayoutRebuilder.ForceRebuildLayoutImmediate(panelButton);
		LayoutRebuilder.ForceRebuildLayoutImmediate(panelTime);
		
		
		// Count and disable next/prev accordingly
		int count = GameEngineSingleton<PlayerAccount>.Instance.GetCountOffers(false);
		// Cycling needs at least two offers. With zero or one, both buttons are hidden.
		buttonPrev.gameObject.SetActive(count > 1);
		buttonNext.gameObject.SetActive(count > 1);

	}

	/// <summary>
	/// While no purchase is in progress and ExpireTimeLeft reports no time left, this plays a click
	/// and pops the menu. Otherwise it puts timeLeft into the offer's template at #TIME#. That
	/// includes an expired offer during a purchase, which shows whatever timeLeft the offer
	/// returned.
	/// </summary>
	public void UpdateTime() {
		if (offerItem.hideTimer==true) {
	    	labelTime.gameObject.SetActive(false);
  	    } else {
		    labelTime.gameObject.SetActive(true);
		}


		string timeLeft;
		if (offerItem.ExpireTimeLeft(out timeLeft) == false && purchaseInProgress==false) {
			
            GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
            menuManager.PopMenu(false);
            labelTime.text = "到期";

		} else {

			labelTime.text = offerItem.stringTimeTemplate.Replace ("#TIME#", timeLeft);

		}
	}

	public override void OnMenuOpen() {
		base.OnMenuOpen();

	}

	public override void OnMenuOpened() {
		base.OnMenuOpened();
	}

	public override void UpdateAutoplay() {
		base.UpdateAutoplay();

		// Range(0,100) returns 0 to 99, so values 0 to 4 pass. That gives a 5 in 100 chance per
		// autoplay update of dismissing the popup as if back were pressed.
		if (UnityEngine.Random.Range(0,100)<5) {
			OnBackClicked();
		}
	}
	public override void OnMenuClosed() {
		base.OnMenuClosed();
	}

	public override void OnMenuClose() {
		// Stops the repeating expiry check so it cannot pop the menu after this popup has closed.
		CancelInvoke("UpdateTime");
		base.OnMenuClose();
	}

	public void OnBackClicked() {
		
		offerItem.OnOfferIgnored();
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

		menuManager.PopMenu(false);
	}
	
	/// <summary>
	/// Only playfabEvent is used: when it is null nothing is written, and the analytics name is
	/// never read. The entries always include the ItemID and InApp ids, so unlockInAppItem must be
	/// set. Extra entries are stored as strings, and a key repeating ItemID or InApp makes
	/// Dictionary.Add throw.
	/// </summary>
	public void WriteOfferEvent(string analytics, string playfabEvent, Dictionary<string, object> additionalEntries = null) {

		if (playfabEvent!=null) {
			Dictionary<string, object> newAdditionalEntries = new Dictionary<string,object>()
			{
				{ "ItemID" , offerItem.itemID },
				{ "InApp" , offerItem.unlockInAppItem.itemID }
			};

			if (additionalEntries!=null) {
				foreach (string thisKey in additionalEntries.Keys) {
					object value = additionalEntries[thisKey];
					// ToString requires every extra value to be non-null.
					newAdditionalEntries.Add(thisKey, value.ToString());
				}
			}

			GameEngineMenuManager.AddMenuLocationData(newAdditionalEntries);

			GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.WritePlayerEvent(playfabEvent, newAdditionalEntries);
		}
	}
	
	/// <summary>
	/// The flag is set first so the expiry check cannot close the popup while the cloud or store
	/// calls are pending. Offers that are no longer eligible simply close the popup.
	/// </summary>
	public void OnActionClicked() {
		purchaseInProgress=true;
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		
		if (offerItem.IsEgliable(false)==false) {
			menuManager.PopMenu(true);
			return;
		}

		// IAP
		if (offerItem.unlockInAppItem!=null) {

			ShowSpinner(null, -1);
			WriteOfferEvent("PurchaseRequest", "player_offer_purchasing", null);
	
			GameEngineSingleton<PlayerAccount>.Instance.ExecuteCloudScript("PurchaseOffer",
					new Dictionary<string, object>() {
						{ "ItemId", offerItem.itemID },
						{ "InAppItem", offerItem.unlockInAppItem.itemID }
					},
					(result, args) => {
								
					// PURCHASE ON STORE	
					GameEngineSingleton<PlayerAccount>.Instance.PurchaseItem(offerItem.unlockInAppItem, (itemResult) => {

						WriteOfferEvent("Purchased", "player_offer_validating", null);
						// write event requesting validate item
						
						panelSpinner.labelText.text = "正在验证购买...";
						GameEngineSingleton<PlayerAccount>.Instance.ExecuteCloudScript("PurchasedOffer",
									new Dictionary<string, object>() {
										{ "ItemId", offerItem.itemID }
									},
									(resultPurchasedOffer, resultArguments) => {

									HideSpinner();
									menuManager.PopMenu(true);
									
									// Only an explicit Result of false counts as failure, so a
									// missing key is treated as success. bool.Parse throws if the
									// value's text is neither true nor false.
									if (resultArguments.ContainsKey("Result") && 
										 bool.Parse(resultArguments["Result"].ToString()) == false) {

										WriteOfferEvent("RedeemFailed", "player_offer_validate_failed", null);
										
                    				} else {
                    				
										// item was awarded
										WriteOfferEvent("Redeemed", "player_offer_validate_success", null);
										
										
										// The reward popup is pushed after this popup was popped,
										// then given its title and the purchased item.
										menuManager.PushMenu(menuManager.menuRewardPopup, null,null,null,null);
										menuManager.menuRewardPopup.labelTitle.text = "你有新东西吗!";
										menuManager.menuRewardPopup.ShowPurchasedItem(offerItem);
												
										// Update our catalog because a new item was unlocked
										GameEngineSingleton<PlayerAccount>.Instance.SpinUpdateConfigurations(
											()=>{
											},
											(caller)=>{
											}
										);
										
									
									}
									
					}, (c)=> {
									
									WriteOfferEvent("RedeemFailed", "player_offer_validate_failed", null);
									
									HideSpinner();
									menuManager.PopMenu(true);

					});
					
						
				}, (error) => {

				
					// failed to purchased item
					
					Dictionary<string, object> failResults=null;
					// failResults stays null when the error or its message is missing, so only the
					// base entries are written.
					if (error!=null) {
						if (string.IsNullOrEmpty(error.errorMessage)==false) {
							
							string errorMessage = error.errorMessage;
							
							failResults = new Dictionary<string, object>() { 
								{ "ErrorMessage", errorMessage }	
							};
							
							if (offerItem!=null && offerItem.unlockInAppItem!=null) {
								failResults.Add("UnlockInAppItem", offerItem.unlockInAppItem);
							} else { 
								failResults.Add("UnlockInAppItem", "None");
							}
						}
					}
					WriteOfferEvent("PurchaseFailed", "player_offer_purchasing_failed", failResults);
					
					menuManager.PopMenu(true);
					HideSpinner();
				
				});
				
			}, (error)=> {

				// purchase_failed		
				WriteOfferEvent("PurchaseRequestFailed", "player_offer_purchase_request_failed", null);

				HideSpinner();
				
				menuManager.PopMenu(true);
					
			});
			
			
		// External URL
		} else if (string.IsNullOrEmpty(offerItem.actionURL)==false) { 
			// Shown before the IsOfferCompleted check, and hidden in every callback below.
			ShowSpinner(null, -1);

			Debug.Log("IsOfferCompleted");
			
			// Check to see if player already completed...
			GameEngineSingleton<PlayerAccount>.Instance.ExecuteCloudScript("IsOfferCompleted",
				new Dictionary<string, object>() {
					{ "ItemId", offerItem.itemID }
				},
				(resultCompleted, resultArgumentsCompleted) => {

				bool completed=false;
				if (resultArgumentsCompleted!=null && resultArgumentsCompleted.ContainsKey("Completed")) {
					// A direct cast, so Completed must hold a boxed bool. A missing key or null
					// arguments count as not completed.
					completed = (bool)resultArgumentsCompleted["Completed"];
				}

				// Not completed, go to URL
				if (completed==false) {

					// The popup closes right after the link opens, and no reward is given on this
					// path.
					Application.OpenURL(GameEngineSingleton<GameEngine>.Instance.MakeAffiliateLink(offerItem.actionURL));
					
					HideSpinner();
					
					menuManager.PopMenu(true);
				
				// Offer was completed by user before (just in case it was hung do it again)
				} else {
					
					Debug.Log("PerformOffer");

					// PerformOffer will check it was really completed, then will give the reward
					GameEngineSingleton<PlayerAccount>.Instance.ExecuteCloudScript("PerformOffer", new Dictionary<string, object>() {
							{ "ItemId", offerItem.itemID }
						},
						(result, args) => {
							
							bool isValid = true;
							// A missing Result counts as valid, the opposite default from the
							// Completed check above.
							if (args!=null && args.ContainsKey("Result")) {
								isValid = (bool)args["Result"];
							}
							
						Debug.Log("PerformOffer: " + isValid);
						if (isValid) {
							HideSpinner();
							
							
							menuManager.PopMenu(true);
							
							menuManager.PushMenu(menuManager.menuRewardPopup, null,null,null,null);
							menuManager.menuRewardPopup.ShowPurchasedItem(offerItem);
												
							// Update our catalog because a new item was unlocked
							GameEngineSingleton<PlayerAccount>.Instance.SpinUpdateConfigurations(
								()=>{
								},
								(caller)=>{
								}
							);
							
						// The user doesn't own what we were told they own, most likely they abused the system
						} else {
							HideSpinner();
							menuManager.PopMenu(true);
							
						}
					}, (error)=> {
						
						Debug.Log("PerformOffer: error");
				
						HideSpinner();
						
						menuManager.PopMenu(true);
					
					});
					
				}

			}, (error)=> {

				Debug.Log("IsOfferCompleted: error");

				HideSpinner();
				
				menuManager.PopMenu(true);

			});


		// Invalid offer item, dismiss	
		} else {
			menuManager.PopMenu(true);
		}
		
	}
	
	/// <summary>
	/// The offer from GetNextOffer is shown only when it differs from the current one. A null
	/// result returns without playing a click. ShowOffer receives true, so OnOfferShow gets
	/// RequestedFromOfferButton as true.
	/// </summary>
	public void OnNextOfferClicked() {
		
		GameEngineOfferItem offer=GameEngineSingleton<PlayerAccount>.Instance.GetNextOffer(offerItem);
		if (offer==null) { return; }

		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
							
		if (offer!=offerItem) { 
			ShowOffer(offer, true);
		}

	}
	
	/// <summary>
	/// Same as OnNextOfferClicked, but uses GetPrevOffer.
	/// </summary>
	public void OnPrevOfferClicked() {

		GameEngineOfferItem offer=GameEngineSingleton<PlayerAccount>.Instance.GetPrevOffer(offerItem);
		if (offer==null) { return; }
	
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
							
		if (offer!=offerItem) { 
			ShowOffer(offer, true);
		}
	}

}
