/*
 * Runs the result screen after an online match. On open it reads the match result from the
 * GameProfile singleton and reports it once through FinishEvent. Update then drains the pot into
 * the receiving side's coin label over about three seconds. After the server replies, it checks
 * whether a revenge match can be funded, may offer a test skateboard for a rewarded video, and may
 * offer to double won coins through a rewarded video and a cloud script. Revenge is agreed over
 * private chat messages, and both players must ask before StartRevenge opens the match menu.
 * Shared bool flags gate the buttons, and a back or revenge action made during a server check or
 * notification is cached and replayed afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

// Classes
public class MenuMatchResult : Menu
{
	// Members
	public MenuOnlineChallenges			menuOnlineChallenges;
	public MenuGameMode					menuGameModeSelect;
	public MenuMatch					menuMatch;
	public MenuMain						menuMain;

	// UI
	public Button						buttonBack;

	/// <summary>
	/// Set by FinishEvent and cleared by either of its server callbacks. While it is set, GoToMenu
	/// does nothing and the back button stays hidden.
	/// </summary>
	private bool						finishingEvent;

	public Text							labelTotalPot;

	public PlayerMatchPreviewNode		previewOwn;
	public PlayerMatchPreviewNode		previewOther;

	/// <summary>
	/// Coins still shown in the pot. The countdown in Update lowers it by deductPot per second and
	/// clamps it at 0.
	/// </summary>
	public float						potLeft;
	/// <summary>
	/// Running count for the receiving side. On a draw it grows by half the drained amount, so each
	/// player counts up to one fee.
	/// </summary>
	public float						coins;

	public float						timeCountdown;

	public Image						speechBubbleOther;
	public Text							speechBubbleOtherText;

	/// <summary>
	/// Wins are doubled only while this item's ExpiresInSeconds is above zero.
	/// </summary>
	public GameEngineItemDefinition		itemCoinDoubler;

	public Image						imageVS;
	public Image						speechBubbleOwn;
	public Text							speechBubbleOwnText;

	/// <summary>
	/// Created from prefabDialog in DisplayBoardTestDialog. While it is open, CanShowBackButton
	/// returns false.
	/// </summary>
	DialogTextAndImage					testBoardDialog;
	public DialogTextAndImage			prefabDialog;
	/// <summary>
	/// Picked by GetTestBoard. The dialog appears only if the server result names the same item ID.
	/// </summary>
	SkateboardDefinition				offeredTestBoard;
	public AudioClip					clipTestBoard;

	bool								isDoublingCoins;


	/// <summary>
	/// Set when a pot drain ends. Nothing in this class resets it, so once set it satisfies
	/// CanShowBackButton(true) by itself.
	/// </summary>
	bool								firstCoinAnimationFinished;
	/// <summary>
	/// Seconds since the last drain ended. Update adds to it only while the countdown is off, and
	/// CanShowBackButton(true) accepts the drain as finished after 0.75 s.
	/// </summary>
	float								timeSinceCoinAnimation;

	/// <summary>
	/// Set after the doubling video completes. It hides the double button for good, and during the
	/// second drain the own label adds Prize to the count.
	/// </summary>
	bool								usedDoubleCoinsButton;

	public AudioClip					audioMessage;

	bool								revengeStarted;

	/// <summary>
	/// Drain rate per second: a third of the starting pot, so a drain takes about three seconds.
	/// For example, a Prize of 900 gives 300 per second.
	/// </summary>
	public float						deductPot;
	public float						increaseCoins;

	bool								finishedCoinAnimation;
	bool								checkingFunds;
	bool								opponentIsFriend;
	/// <summary>
	/// True for a refundable disconnect unless refunds are disabled. A refund skips the countdown
	/// and shows the fee being returned.
	/// </summary>
	bool								doRefund;
	/// <summary>
	/// Set by FinishEvent's success callback when the server confirms the offered board.
	/// CheckShowTestBoard uses it up once.
	/// </summary>
	bool								canShowTestBoard;
	bool								handlingTestBoard;
	public int							initialCoins;
	public int							wonCoins;
	public AudioClip					audioCoin;
	public bool							countdownEnabled;
	public Button						buttonRevenge;
	public Button						buttonDoubleCoins;
	bool								opponentRequestedRevenge;
	/// <summary>
	/// Seconds left before a plain chat bubble from the opponent is hidden.
	/// </summary>
	float								timeBeforeHideOpponentMessage;

	bool								requestedRevenge;
	/// <summary>
	/// Set only by the funded callback of CheckRevengeFundable. The revenge button needs it.
	/// </summary>
	bool								revengeValueable;

	public CoinMover					coinMoverOther;
	public CoinMover					coinMoverOwn;

	public int							lastRank;
	/// <summary>
	/// Set when the opponent sends the revenge-no message. TryStartRevenge then refuses to start.
	/// </summary>
	bool								opponentLeftResult;

	/// <summary>
	/// Deferred revenge start, made while funds were being checked or a notification was shown.
	/// PostFundableCheck or OnMenuPoped replays it.
	/// </summary>
	bool								cachedStartRevenge;
	/// <summary>
	/// Deferred navigation target, replayed the same way as cachedStartRevenge.
	/// </summary>
	Menu								cachedBackMenu;

	bool								coinDoubler;

	// Methods
	public MenuMatchResult()
	{
	}
	public override void Awake ()
	{
		base.Awake();

		HideAllSpeechBubbles();
	}
	/// <summary>
	/// Both calls pass show=false, so no message sound plays.
	/// </summary>
	void HideAllSpeechBubbles()
	{
		ShowSpeechBubble(true, false);
		ShowSpeechBubble(false, false);
	}
	public void ResetCoinMovers()
	{
		coinMoverOther.Reset();
		coinMoverOwn.Reset();
	}
	/// <summary>
	/// Without the flag this is true only when no notification, dialog, drain, doubling, event
	/// report or funds check is active. With the flag, the drain must also be over: first drain
	/// finished, or a drain finished more than 0.75 s ago, or this is a refund. Example: just after
	/// the first drain ends, firstCoinAnimationFinished already lets it pass.
	/// </summary>
	bool CanShowBackButton(bool checkFirstFinishedCoinAnimationDone = false)
	{
		bool result = (!NotificationIsShown() && !handlingTestBoard && !countdownEnabled && !isDoublingCoins && !finishingEvent && !checkingFunds && (testBoardDialog == null || !testBoardDialog.IsOpen));
		if(result && checkFirstFinishedCoinAnimationDone)
		{
			result = (checkFirstFinishedCoinAnimationDone && firstCoinAnimationFinished) || (finishedCoinAnimation && timeSinceCoinAnimation > 0.75f) || doRefund;
		}
		return result;
	}
	public override void OnMenuOpened()
	{
		base.OnMenuOpened();

		ResetCoinMovers();

		// The listener is removed again in OnMenuClosing and GoToMenu. A revenge message cached
		// before opening is handled before ResumeMessageQueue, so it is seen ahead of queued
		// messages.
		GameEngineSingleton<NetworkManager>.Instance.AddListener(this);

		if(GameEngineSingleton<NetworkManager>.Instance.cachedRevengeMessage != null)
		{
			HandleOpponentMessage(GameEngineSingleton<NetworkManager>.Instance.cachedRevengeMessage);
		}

		GameEngineSingleton<NetworkManager>.Instance.ResumeMessageQueue();

		// For a refund the pot shows 0 and the own label shows the fee with the refund text. A
		// single coin sound plays here because EnableCountdown does nothing for refunds.
		if(doRefund)
		{
			labelTotalPot.text = "0";
			string coinsText = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Fee.ToString("N0");
			previewOwn.labelCoins.text = "归还 " + coinsText;
			previewOther.labelCoins.text = "-";
			PlayCoinAudio();
		}
	}

	public override void OnMenuOpen ()
	{
		base.OnMenuOpen ();

		// Starting balance. The header label counts up from this value during the drain.
		initialCoins = GameEngineSingleton<PlayerAccount>.Instance.userProfile.coins;

		// doRefund must be known before the previews and winner marks below are set.
		doRefund = GameEngineSingleton<GameProfile>.Instance.multiplayerResult.refundableDisconnect && !GameEngineSingleton<GameProfile>.Instance.refundDisconnectDisabled;

		revengeStarted = false;
		opponentLeftResult = false;
		opponentIsFriend = false;

		requestedRevenge = false;
		opponentRequestedRevenge = false;

		finishedCoinAnimation = false;
		checkingFunds = false;
		finishingEvent = false;

		cachedStartRevenge = false;
		cachedBackMenu = null;

		timeSinceCoinAnimation = 0f;

		revengeValueable = false;

		isDoublingCoins = false;
		previewOwn.Set(false, true, doRefund);
		previewOther.Set(true, true, doRefund);
		HideAllSpeechBubbles();

		// Own preview is marked winner only on a non-draw win, the other only on a non-draw loss.
		// Neither is marked on a draw or a refund.
		previewOwn.Winner(!doRefund && GameEngineSingleton<GameProfile>.Instance.multiplayerResult.win && !GameEngineSingleton<GameProfile>.Instance.multiplayerResult.draw);
		previewOther.Winner(!doRefund && !GameEngineSingleton<GameProfile>.Instance.multiplayerResult.win && !GameEngineSingleton<GameProfile>.Instance.multiplayerResult.draw);

		coinDoubler = false;
		// The doubler item applies only to wins in Random or Simulate events and must not have
		// expired. It then shows and credits twice the counted coins.
		if (itemCoinDoubler.ExpiresInSeconds() > 0 && GameEngineSingleton<GameProfile>.Instance.multiplayerResult.win)
		{
			if (GameEngineSingleton<GameProfile>.Instance.selectedEventReason == EventReason.Random || GameEngineSingleton<GameProfile>.Instance.selectedEventReason == EventReason.Simulate)
			{				
				coinDoubler = true;
			}
		}

		// If the opponent is already a chat friend, the add button is hidden. Otherwise a click
		// sends a friend request, and success adds a chat friend and sets opponentIsFriend, which
		// blocks further requests.
		if(GameEngineSingleton<NetworkManager>.Instance.GetChatFriend(GameEngineSingleton<GameProfile>.Instance.multiplayerResult.oponnentPlayerID)!=null)
		{
			previewOther.buttonAddFriend.gameObject.SetActive(false);
		}else
		{
			previewOther.buttonAddFriend.gameObject.SetActive(true);
			previewOther.buttonAddFriend.onClick.AddListener(delegate {
				if(!opponentIsFriend)
				{
					previewOther.labelAddFriend.text = "添加中...";

					GameEngineSingleton<PlayerAccount>.Instance.AddFriend(GameEngineSingleton<GameProfile>.Instance.multiplayerResult.oponnentPlayerID,
						delegate ()
					{
						previewOther.labelAddFriend.text = "现在是朋友";
						GameEngineSingleton<NetworkManager>.Instance.AddChatFriend(GameEngineSingleton<GameProfile>.Instance.multiplayerResult.oponnentPlayerID);
						opponentIsFriend = true;
					},
						delegate(PlayFabError error )
					{
						previewOther.labelAddFriend.text = "失败";
					});
				}
			});
		}
		countdownEnabled = false;
		// resultHandled is set inside FinishEvent, so reopening this menu for the same result
		// neither recounts the pot nor reports it again.
		if(!GameEngineSingleton<GameProfile>.Instance.multiplayerResult.resultHandled)
		{
			buttonBack.gameObject.SetActive(false);
			// The drain starts one second later. The back button stays hidden until Update finds
			// CanShowBackButton true.
			Invoke("EnableCountdown", 1);

			// A draw returns both fees, so a fee of 100 gives a pot of 200 and each side counts to
			// 100. Otherwise the pot is the event Prize.
			if(GameEngineSingleton<GameProfile>.Instance.multiplayerResult.draw)
			{
				potLeft = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Fee * 2;
			}else
			{
				potLeft = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Prize;
			}
			
			previewOwn.labelCoins.text="0";
			previewOther.labelCoins.text="0";

			labelTotalPot.text = ((int)potLeft).ToString("N0");
			deductPot = (potLeft/3f);            

			menuHeader.FadeOutPanel(1);

			FinishEvent();
		}

		// Both buttons start hidden. UpdateRevengeButton and UpdateDoubleCoinsButton show them
		// each frame when their conditions hold.
		buttonRevenge.gameObject.SetActive(false);
		imageVS.gameObject.SetActive(true);

		usedDoubleCoinsButton = false;
		buttonDoubleCoins.gameObject.SetActive(false);
	}

	public override void OnMenuClosing ()
	{
		base.OnMenuClosing();

		GameEngineSingleton<NetworkManager>.Instance.RemoveListener(this);
	}

	public override void OnMenuClosed()
	{
		base.OnMenuClosed();

		HideAllSpeechBubbles();
	}

	public void OnBackClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

		// Stops a pending EnableCountdown and the repeating coin sound before leaving.
		CancelInvoke();

		if(GameEngineSingleton<NetworkManager>.Instance.IsConnected())
		{
			GoToMenu(menuOnlineChallenges);
		}else
		{
			GoToMenu(menuMain);
		}
	}

	/// <summary>
	/// Does nothing for refunds, so countdownEnabled stays false. Otherwise the coin sound repeats
	/// every 0.1 s until the pot empties. Coins fly to both previews on a draw, to the own preview
	/// on a win, and to the other preview on a loss.
	/// </summary>
	public void EnableCountdown()
	{
        if(!doRefund)
        {

		    countdownEnabled = true;
            InvokeRepeating("PlayCoinAudio",0,0.1f);
		    timeCountdown = 0;

		    ResetCoinMovers();

		    if(GameEngineSingleton<GameProfile>.Instance.multiplayerResult.draw)
		    {
				coinMoverOwn.Spawn(null, previewOwn.imagePreview.transform);
				coinMoverOther.Spawn(null, previewOther.imagePreview.transform);
		    }
		    else if(GameEngineSingleton<GameProfile>.Instance.multiplayerResult.win)
		    {
			    coinMoverOwn.Spawn(null, previewOwn.imagePreview.transform);
		    }
		    else
		    {
			    coinMoverOther.Spawn(null, previewOther.imagePreview.transform);
		    }
        }
	}

	/// <summary>
	/// Acts only after TryStartRevenge has set isRevenge. revengeStarted stops any later
	/// TryStartRevenge call.
	/// </summary>
	public override void StartRevenge()
	{
		if(GameEngineSingleton<NetworkManager>.Instance.isRevenge)
		{
			revengeStarted = true;
			GoToMenu(menuMatch);
		}
	}

	public override void Update()
	{
		base.Update();

		if(GameEngineSingleton<Autoplay>.Instance.isAutoplayActive)
		{
			// Picks 0 to 499. The value 1 presses back (1 in 500), and 481 to 499 press revenge
			// (19 in 500), each only when that button is showing and no server check runs.
			int value = UnityEngine.Random.Range(0,500);
			if(GameEngineSingleton<Autoplay>.Instance.IsMenuInteractable(this, true))
			{
				if(value == 1 && buttonBack.IsActive() && !checkingFunds && !finishingEvent)
				{
					OnBackClicked();
					return;
				}else
				if(value > 500-20 && buttonRevenge.IsActive() && !checkingFunds && !finishingEvent)
				{
					OnRevengeClicked();
					return;
				}
			}
		}

        // These three recompute visibility from the flags every frame, so each flag change shows
        // up on the next frame.
        CheckShowTestBoard();
        UpdateRevengeButton();
        UpdateDoubleCoinsButton();

        // Outside a drain, the back button and header fade in once CanShowBackButton passes
        // without the drain requirement.
        if(!countdownEnabled)
		{
			timeSinceCoinAnimation += Time.deltaTime;
			if(CanShowBackButton() && !buttonBack.gameObject.GetActive())
			{
                menuHeader.FadeInPanel(1);
				buttonBack.gameObject.SetActive(true);
			}
		}else
		{
			// Example: a pot of 900 drains at 300 per second, so at 60 fps each frame moves 5
			// coins, or 2.5 per side on a draw.
			potLeft -= deductPot*Time.deltaTime;
			if(GameEngineSingleton<GameProfile>.Instance.multiplayerResult.draw)
			{
				coins += (deductPot*Time.deltaTime)*0.5f;
			}else
			{
				coins += deductPot*Time.deltaTime;
			}

			if(potLeft < 0)
			{
				potLeft = 0;
			}

			int potSpendable = GameEngineSingleton<GameProfile>.Instance.multiplayerResult.draw ?
				GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Fee :
				GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Prize;

			// Per-frame float steps can overshoot or fall short of the share, so coins is clamped to
			// what this outcome can pay out (Fee on a draw, Prize otherwise) and is exactly that once
			// the pot is empty.
			if(coins > potSpendable || potLeft == 0)
			{
				coins = potSpendable;
			}
			
			// On a draw both labels show the count and the header adds it once. With the doubler
			// the header adds twice the count. After the double button, the second drain recounts
			// Prize from 0, so the label adds Prize and shows the combined total. On a loss only
			// the other label changes.
			if(GameEngineSingleton<GameProfile>.Instance.multiplayerResult.draw)
			{
				previewOwn.labelCoins.text=((int)coins).ToString("N0");
				previewOther.labelCoins.text=((int)coins).ToString("N0");
				menuHeader.SetCoinsLabel((int)(initialCoins+coins));
			}else if(GameEngineSingleton<GameProfile>.Instance.multiplayerResult.win)
			{
				if(coinDoubler)
				{
					menuHeader.SetCoinsLabel((int)(initialCoins+(coins*2)));
					previewOwn.labelCoins.text="2x " + ((int)coins).ToString("N0");
				}else
				{
					menuHeader.SetCoinsLabel((int)(initialCoins+coins));
					if(usedDoubleCoinsButton)
					{
						previewOwn.labelCoins.text=((int)coins+GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Prize).ToString("N0");
					}else
					{
						previewOwn.labelCoins.text=((int)coins).ToString("N0");
					}
				}

			}else
			{
				previewOther.labelCoins.text=((int)coins).ToString("N0");
			}

			labelTotalPot.text = ((int)potLeft).ToString("N0");

			// When the pot is empty, the sound and coin movers stop and notifications are
			// re-enabled. The timer resets so the 0.75 s rule starts now. One second later,
			// DisableCountdown shows a spinner if server work is still pending.
			if(potLeft == 0)
			{
				timeCountdown = -1;
				CancelInvoke("PlayCoinAudio");
				Invoke("DisableCountdown",1);
				coinMoverOwn.Stop();
				coinMoverOther.Stop();
                countdownEnabled = false;
                finishedCoinAnimation = true;
                firstCoinAnimationFinished = true;
                notificationsEnabled = true;
                timeSinceCoinAnimation = 0;
			}
		}

		UpdateOpponentChatMessageVisibility();
	}

	/// <summary>
	/// The timer keeps falling, so an ordinary chat bubble is hidden as soon as it is used up.
	/// Revenge yes/no bubbles and empty text are left as they are.
	/// </summary>
	void UpdateOpponentChatMessageVisibility()
	{
		timeBeforeHideOpponentMessage -= Time.deltaTime;
		if(timeBeforeHideOpponentMessage <= 0 && speechBubbleOtherText != null && speechBubbleOtherText.text != string.Empty && speechBubbleOtherText.text != Defs.kRevengeYes && speechBubbleOtherText.text != Defs.kRevengeNo)
		{
			ShowSpeechBubble(true, false);
		}
	}

	public void PlayCoinAudio()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(audioCoin, false);
	}

	/// <summary>
	/// other selects the opponent's bubble. Null text keeps the previous text. The sound depends
	/// only on show and silent, so it plays even when that bubble's objects are missing.
	/// </summary>
	void ShowSpeechBubble(bool other, bool show, string text = null, bool silent = false)
	{
		if(other && speechBubbleOther != null && speechBubbleOtherText != null)
		{
			speechBubbleOther.enabled = show;
			speechBubbleOtherText.enabled = show;
			
			if(text!=null)
			{
				speechBubbleOtherText.text = text;
			}			
		}else if(!other && speechBubbleOwn != null && speechBubbleOwnText != null)
		{
			speechBubbleOwn.enabled = show;
			speechBubbleOwnText.enabled = show;
			
			if(text!=null)
			{
				speechBubbleOwnText.text = text;
			}
		}
		
		if(show && !silent)
		{
            GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(audioMessage, false);
		}
	}

	void GoToMenu(Menu menu)
	{
		// Ignored while the event report or funds check runs. Leaving for any menu but the match
		// menu tells the opponent there will be no revenge.
		if(!checkingFunds && !finishingEvent)
		{
			if(menu!=menuMatch && GameEngineSingleton<NetworkManager>.Instance.opponentPlayer!=null)
			{
				GameEngineSingleton<NetworkManager>.Instance.SendPrivateMessage(new GameEngineChatMessage(GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.playFabId, Defs.kRevengeRequestNo));
			}

			if(checkingFunds)
			{
				cachedBackMenu = menu;

				ShowSpinner();
			}else
			if(NotificationIsShown())
			{
				// Handle notification, then go back.
				cachedBackMenu = menu;
			}else
			{
				// Timers and the chat listener stop before the switch, so no coin invokes or
				// opponent messages reach this menu after it is hidden.
				CancelInvoke();
				
				GameEngineSingleton<NetworkManager>.Instance.RemoveListener(this);
				
				menuManager.ShowMenu(menu);
			}
		}
	}

	/// <summary>
	/// The request is sent once per opening. After a random 0.25 to 0.75 s delay,
	/// InvokeDelayedOpponentRevenge shows any reply already received and tries to start.
	/// </summary>
	public void OnRevengeClicked()
	{
		if(!requestedRevenge && GameEngineSingleton<NetworkManager>.Instance.opponentPlayer!=null)
		{
			GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

			GameEngineSingleton<NetworkManager>.Instance.SendPrivateMessage(new GameEngineChatMessage(GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.playFabId, Defs.kRevengeRequestYes));
			requestedRevenge = true;
			
			ShowSpeechBubble(false, true, Defs.kRevengeYes);
			Invoke("InvokeDelayedOpponentRevenge",UnityEngine.Random.Range(0.25f,0.75f));
		}
	}

	/// <summary>
	/// Nothing happens without an available rewarded video. A completed video restarts the drain
	/// from a full Prize pot with coins at 0. The credit itself is asked of the "DoubleWonCoins"
	/// cloud script, and isDoublingCoins keeps the back button hidden until the script returns,
	/// either way.
	/// </summary>
	public void OnDoubleCoinsClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

		if(GameEngineSingleton<GameEngineAds>.Instance.IsRewardedVideoAvailable())
		{
			// Re-read so the header counts up from a balance that already holds the first payout.
			initialCoins = GameEngineSingleton<PlayerAccount>.Instance.userProfile.coins;
			
			GameEngineSingleton<GameEngineAds>.Instance.ShowRewardedVideo(this,"MatchResult",
				delegate() {
					
					// Check that the player is in the right state. Should really hope this doesn't happen but be safe
					if(!GameEngineSingleton<PlayerAccount>.Instance.ErrorOnInvalidState())
					{
					
						usedDoubleCoinsButton = true;
						
						isDoublingCoins = true;
						
						coins = 0;

						coinMoverOwn.Reset();
						
						potLeft = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Prize;
						countdownEnabled = false;
						buttonBack.gameObject.SetActive(false);
						
						Invoke("EnableCountdown", 0.1f);
						
						previewOwn.labelCoins.text="0";
						previewOther.labelCoins.text="0";
						
						labelTotalPot.text = ((int)potLeft).ToString("N0");
						deductPot = (potLeft/3f);            
						
						menuHeader.FadeOutPanel(1);

						buttonRevenge.gameObject.SetActive(false);
						imageVS.gameObject.SetActive(true);
		
						Dictionary<string, object> arguments = new Dictionary<string, object>();
						arguments.Add( "Pot", GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Prize );
						arguments.Add( "Event", GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.EventID );
						arguments.Add( "OpponentID", GameEngineSingleton<GameProfile>.Instance.multiplayerResult.oponnentPlayerID );
						
						GameEngineSingleton<PlayerAccount>.Instance.ExecuteCloudScript( "DoubleWonCoins", arguments, delegate(GameEnginePlayerAccountExecuteCloudScriptResult result, Dictionary<string, object> resultArguments)
						{
							EndDoublingCoins();
						}, delegate(GameEnginePlayerAccountErrorExecuteCloudScript error)
						{
							EndDoublingCoins();
						});
						
						
					}
					
					
				},
				null);
		}
	}

	/// <summary>
	/// If the second drain is still running, the back button is left to Update, which shows it once
	/// the drain ends.
	/// </summary>
	void EndDoublingCoins()
	{
		isDoublingCoins = false;

		if(!countdownEnabled)
		{
			HideSpinner();
			menuHeader.FadeInPanel(1);
			buttonBack.gameObject.SetActive(true);
		}


	}

	/// <summary>
	/// The opponent's known answer is shown silently, because its arrival already played the
	/// message sound or was not shown. Then a start is tried.
	/// </summary>
	void InvokeDelayedOpponentRevenge()
	{
		if(opponentLeftResult)
		{
			ShowSpeechBubble(true, true, Defs.kRevengeNo, true);
		}else if (opponentRequestedRevenge)
		{
			ShowSpeechBubble(true, true, Defs.kRevengeYes, true);
		}
		TryStartRevenge();
	}

	/// <summary>
	/// A revenge-yes marks the opponent as willing and starts if we asked too. A revenge-no marks
	/// them as gone and shows "no" only if we asked, else hides the bubble. Any other text shows as
	/// chat for 2.25 s, unless a revenge bubble is up.
	/// </summary>
	void HandleOpponentMessage(String message)
	{
		if(message==null)
		{
			return;
		}

		if(message == Defs.kRevengeRequestYes)
		{
			opponentRequestedRevenge = true;
			ShowSpeechBubble(true, true, Defs.kRevengeYes);
			if(requestedRevenge)
			{
				TryStartRevenge();
			}
		}else if(message == Defs.kRevengeRequestNo)
		{
			opponentLeftResult = true;
			if(requestedRevenge)
			{
				ShowSpeechBubble(true, true, Defs.kRevengeNo);
			}else
			{
				ShowSpeechBubble(true, false);
			}
		}else if(speechBubbleOtherText.text != null && speechBubbleOtherText.text != Defs.kRevengeYes && speechBubbleOtherText.text != Defs.kRevengeNo)
		{
			timeBeforeHideOpponentMessage = 2.25f;
			ShowSpeechBubble(true, true, message, true);
		}
	}

	/// <summary>
	/// Only messages from the current opponent are handled. Messages from anyone else go only to
	/// the base handler.
	/// </summary>
	public override void OnChatPrivateMessage(GameEngineChatMessage chatMessage)
	{
		base.OnChatPrivateMessage(chatMessage);

		if(GameEngineSingleton<NetworkManager>.Instance.opponentPlayer!=null && chatMessage.senderPlayerID == GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.playFabId)
		{
			HandleOpponentMessage(chatMessage.message);
		}
	}

	/// <summary>
	/// Starts only when the menu is open, both players asked, and the opponent has not left. During
	/// a funds check or while a notification shows, the start is cached for PostFundableCheck or
	/// OnMenuPoped. isRevenge is set first because StartRevenge checks it.
	/// </summary>
	void TryStartRevenge()
	{
		if(revengeStarted)
		{
			return;
		}

		if(checkingFunds)
		{
			cachedStartRevenge = true;
			ShowSpinner();
		}else if(IsOpen && requestedRevenge && opponentRequestedRevenge && !opponentLeftResult)
		{
			GameEngineSingleton<NetworkManager>.Instance.isRevenge = true;

			if(!NotificationIsShown())
			{
				StartRevenge();
			}else
			{
				cachedStartRevenge = true;
			}
		}
	}

	/// <summary>
	/// The revenge button and the VS image take turns: exactly one of them is active.
	/// </summary>
	void UpdateRevengeButton()
	{
		buttonRevenge.gameObject.SetActive(revengeValueable && !handlingTestBoard && !isDoublingCoins && !requestedRevenge && CanShowBackButton(true) && GameEngineSingleton<NetworkManager>.Instance.IsConnected());
		
		if(buttonRevenge.gameObject.activeSelf)
		{
			imageVS.gameObject.SetActive(false);
		}else
		{
			imageVS.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// A completed video grants the offered board. handlingTestBoard and the spinner hold back the
	/// other buttons until the reward popup closes or the grant fails.
	/// </summary>
	void WatchVideoForSkateboard(DialogTextAndImage dialog)
	{		
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

		// Show ad and give player test local version of this board when viewed to completion.
		if(GameEngineSingleton<GameEngineAds>.Instance.IsRewardedVideoAvailable())
		{
			GameEngineSingleton<GameEngineAds>.Instance.ShowRewardedVideo(this,"MatchResult",
				delegate() {

					// Give board to player
					if(offeredTestBoard != null)
					{
						handlingTestBoard = true;
						ShowSpinner();
						GameEngineSingleton<PlayerAccount>.Instance.GrantTestBoard(offeredTestBoard.itemID, 
							delegate(){
							ShowTestBoardReceivedDialog();
						},
						delegate(){
							handlingTestBoard = false;
							HideSpinner();
						});
					}else
					{
						handlingTestBoard = false;
						HideSpinner();
					}
					
				},
				null);
		}

		menuHeader.FadeInPanel(1);
	}
	
	void DeclineVideoForSkateboard(DialogTextAndImage dialog)
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

		menuHeader.FadeInPanel(1);
	}

	/// <summary>
	/// The popup's close callback clears handlingTestBoard and hides the spinner.
	/// </summary>
	void ShowTestBoardReceivedDialog()
	{		
		menuManager.PushMenu(menuManager.menuRewardPopup, null, null, null, delegate(){
			handlingTestBoard = false;
			HideSpinner();
		});

		menuManager.menuRewardPopup.labelTitle.text = "祝贺!";
		menuManager.menuRewardPopup.labelDescription.text = "Play it free for " + GameEngineSingleton<PlayerAccount>.Instance.titleData.BoardTesting.ShownTestDuration + "!";
		menuManager.menuRewardPopup.ShowPurchasedItem(offeredTestBoard);
	}

	/// <summary>
	/// Offered only on a win with no active doubler item, before any use, and when Prize does not
	/// exceed the DoubleCoinsMaxPot value in title data.
	/// </summary>
	void UpdateDoubleCoinsButton()
	{
        buttonDoubleCoins.gameObject.SetActive(
            !handlingTestBoard && 
            !requestedRevenge &&
            !coinDoubler &&
            !usedDoubleCoinsButton &&
            CanShowBackButton(true)
            && GameEngineSingleton<GameProfile>.Instance.multiplayerResult.win
			&& GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Prize <= GameEngineSingleton<PlayerAccount>.Instance.titleData.GameConfiguration.DoubleCoinsMaxPot);
	}

	/// <summary>
	/// checkingFunds stays set until one of the three callbacks runs. Only the first of them marks
	/// revenge as fundable.
	/// </summary>
	public void CheckRevengeFundable()
	{
		checkingFunds = true;

		GameEngineSingleton<PlayerAccount>.Instance.PrepareStartEvent(GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration, true,
			delegate(){
		
			// Funded
			revengeValueable=true;

			PostFundableCheck();					
					
		},
			delegate(){
		
			PostFundableCheck();
			
		},
			delegate(){
			// Error Handle				
			PostFundableCheck();
		});
	}

	/// <summary>
	/// If revenge is not funded, the opponent is told no so their side stops waiting. A cached back
	/// target takes priority over a cached revenge start.
	/// </summary>
	void PostFundableCheck()
	{
		checkingFunds = false;
		HideSpinner();
		
		if(!revengeValueable && GameEngineSingleton<NetworkManager>.Instance.IsConnected() && GameEngineSingleton<NetworkManager>.Instance.opponentPlayer!=null)
		{
			// We're not all set for revenge. Indicate this to the opponent
			GameEngineSingleton<NetworkManager>.Instance.SendPrivateMessage(new GameEngineChatMessage(GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.playFabId, Defs.kRevengeRequestNo));
		}

		if(cachedBackMenu != null)
		{
			GoToMenu(cachedBackMenu);
		}else if(cachedStartRevenge)
		{
			TryStartRevenge();
		}
	}

	/// <summary>
	/// Never offered on Android TV. The player's rank from xp must lie within MinRank to MaxRank
	/// inclusive; for example, rank 5 passes with bounds 3 and 8.
	/// </summary>
	SkateboardDefinition GetTestBoard()
	{		
		offeredTestBoard = null;

		if(!GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV() && GameEngineSingleton<PlayerAccount>.Instance.userProfile != null)
		{
			int xp = GameEngineSingleton<PlayerAccount>.Instance.userProfile.xp;
			RankInfo rankInfo = GameEngineSingleton<GameProfile>.Instance.rankDefinition.GetRankInfo(xp);
			if(GameEngineSingleton<PlayerAccount>.Instance.titleData != null && 
			   rankInfo.rank >= GameEngineSingleton<PlayerAccount>.Instance.titleData.BoardTesting.MinRank && 
			   rankInfo.rank <= GameEngineSingleton<PlayerAccount>.Instance.titleData.BoardTesting.MaxRank)
			{
				offeredTestBoard = GameEngineSingleton<GameProfile>.Instance.GetTestSkateboard(GameEngineSingleton<PlayerAccount>.Instance.titleData.BoardTesting.MaxBetterBoardIndex);
			}
		}

		return offeredTestBoard;
	}

	/// <summary>
	/// Reports the result with the refund flag and the offered board ID, or an empty string if
	/// there is none. On success the funding check starts, the leaderboard is fetched, and the
	/// board is shown only if the server returns the same ID. On failure only finishingEvent
	/// clears, so revengeValueable stays false.
	/// </summary>
	void FinishEvent()
	{
		offeredTestBoard = GetTestBoard();

		finishingEvent = true;

		string testBoardItemID = (offeredTestBoard != null ? offeredTestBoard.itemID : string.Empty);

		// mark this event result as read so it doesn't have to be handled multiple times when clicking things before countdown is done
		GameEngineSingleton<GameProfile>.Instance.multiplayerResult.resultHandled = true;
		GameEngineSingleton<PlayerAccount>.Instance.FinishedEvent(GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration, GameEngineSingleton<GameProfile>.Instance.multiplayerResult, doRefund, testBoardItemID,
			delegate()
		{
			HideSpinner();
			
			finishingEvent = false;
			CheckRevengeFundable();
			
			
			GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.FetchLeaderboard();

			Dictionary<string, object> arguments = GameEngineSingleton<PlayerAccount>.Instance.lastFinishedEvaluateResultArguments;
			if(arguments != null && arguments.ContainsKey("TestBoard"))
			{
				string testBoardVerified = (string)arguments["TestBoard"];
				if(offeredTestBoard != null && !string.IsNullOrEmpty(testBoardVerified) && testBoardVerified == offeredTestBoard.itemID)
				{
					canShowTestBoard = true;
				}
			}
		},
			delegate()
		{
			HideSpinner();
			
			finishingEvent = false;
		});
	}

	/// <summary>
	/// Waits until nothing blocks and the drain is done, then shows the dialog once.
	/// </summary>
	void CheckShowTestBoard()
	{
		if(CanShowBackButton(true) && canShowTestBoard)
		{
			canShowTestBoard = false;
			DisplayBoardTestDialog(offeredTestBoard);
		}
	}

	/// <summary>
	/// The right button, selected first, watches the video. The left button and closing the dialog
	/// both decline. The back button and header stay hidden while it is open.
	/// </summary>
	void DisplayBoardTestDialog(SkateboardDefinition testBoard)
	{
		if(testBoard != null)
		{
			testBoardDialog = (Instantiate(prefabDialog.gameObject) as GameObject).GetComponent<DialogTextAndImage>();
			testBoardDialog.onRightButton = WatchVideoForSkateboard;
			
			testBoardDialog.labelHeader.text = "免费滑板测试";
			testBoardDialog.labelText.text = "观看短视频并获取 " + testBoard.itemName + " free for " + GameEngineSingleton<PlayerAccount>.Instance.titleData.BoardTesting.ShownTestDuration + "!";
			testBoardDialog.image.sprite = testBoard.itemSprite;
			testBoardDialog.labelButtonLeft.text = GameEngineSingleton<PlayerAccount>.Instance.titleData.BoardTesting.DialogButtonNo;
			testBoardDialog.labelButtonRight.text = GameEngineSingleton<PlayerAccount>.Instance.titleData.BoardTesting.DialogButtonYes;
			testBoardDialog.onLeftButton = DeclineVideoForSkateboard;
			testBoardDialog.initialSelectedGameObject = testBoardDialog.panelButtonRight;
            testBoardDialog.onCloseIsLeft = true;
			
			GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(clipTestBoard, false);			
			
			menuHeader.FadeOutPanel(1);
			buttonBack.gameObject.SetActive(false);
			
			menuManager.PushMenu(testBoardDialog, null, null, null, null);
		}
	}

	/// <summary>
	/// Called one second after the pot empties. The spinner is hidden again by the FinishEvent and
	/// funds-check callbacks.
	/// </summary>
	public void DisableCountdown()
	{
		if(finishingEvent || checkingFunds)
		{
			ShowSpinner();
		}
	}

	/// <summary>
	/// When a notification menu closes with none left showing: if disconnected, go to game mode
	/// select. Otherwise replay a cached revenge or back target. If revenge is still unfunded, hide
	/// back and check funds again. The cachedBackMenu test relies on Unity's object-to-bool
	/// conversion.
	/// </summary>
	public override void OnMenuPoped(GameEngineMenu menu)
	{
		base.OnMenuPoped(menu);

		if(NotificationIsMenu(menu) && !NotificationIsShown())
		{
			if(!GameEngineSingleton<NetworkManager>.Instance.IsConnected())
			{
				GoToMenu(menuGameModeSelect);
			}else if(cachedStartRevenge)
			{
				TryStartRevenge();
			}else if(cachedBackMenu)
			{
				GoToMenu(cachedBackMenu);
			}else if(!revengeValueable)
			{
				buttonBack.gameObject.SetActive(false);
				menuHeader.FadeOutPanel(1);					
				CheckRevengeFundable();
			}
		}
	}
}
