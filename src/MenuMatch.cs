/*
 * Runs the 1-vs-1 matchmaking screen. It starts a random search, a challenge or a revenge match
 * through a MatchMaker and shows both players. Once an opponent is known, it animates both entry
 * fees into a pot while charging the fee and exchanging a "Paid" RPC with the opponent. Network
 * callbacks reach it only after the login check passes and it registers as a NetworkManager
 * listener; it unregisters when closing, on disconnect and once match properties arrive. The game
 * scene starts only when both players have paid, match properties were negotiated and the pot
 * animation has finished, in either order. If either side leaves, the fee is shown as returned,
 * refunded through FinishedEvent, or shown as deducted, depending on how far payment got.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Prime31;
using System;
using DateTime = System.DateTime;


public class MenuMatch : Menu
{
	//Menus
	public Button buttonBack = null;
	public Menu menuOnlineChallenges = null;
	public Menu menuGameModeSelect = null;
	public Menu menuMatchResult = null;
	public Menu menuMain = null;

	public AudioClip clipStart = null;
	public AudioClip audioClipChallengeRejected = null;
	
	public PlayerMatchPreviewNode playerPreviewNodeOwn1vs1;
	public PlayerMatchPreviewNode playerPreviewNodeOther1vs1;
	public Text labelPot;
	public CanvasGroup canvasGroupPot;
	public Text labelHeaderSmall;
	public Text labelHeader;
	public AudioSource audioSearch = null;
	public AudioClip audioCoin = null;
	/// <summary>
	/// Set once an opponent is known, either by revenge at open or by a remote player joining;
	/// while false in a random search, Update keeps cycling search pictures.
	/// </summary>
	bool opponentFound = false;

	public Sprite[] searchPics;
	/// <summary>
	/// Counts down in Update; ShowRandomPic resets it to 0.075 s, so a new picture appears roughly
	/// 13 times per second while searching.
	/// </summary>
	float timeBeforeNextSearchPic = 0f;

	/// <summary>
	/// Guards ReturnFee so the refund request goes out at most once per opening, since several
	/// disconnect paths can each reach ReturnFee.
	/// </summary>
	bool returnFeeInvoked = false;
	bool countdownEnabled = false;
	/// <summary>
	/// Pot animation state in coins: potSize grows from 0 to maximumPotSize (twice the fee) while
	/// coins, the stake shown on both nodes, falls from the fee to 0 at decreaseCoins per second.
	/// </summary>
	float potSize;
	float maximumPotSize;
	float coins;
	float decreaseCoins;
	/// <summary>
	/// Account balance captured when the countdown starts; the header label is computed from it so
	/// the fee appears to drain from it.
	/// </summary>
	int initialCoins;

	bool isRevenge = false;
	/// <summary>
	/// payingInvoked stays true once a fee request was sent in this opening, which
	/// OnNetworkPlayerDisconnected uses to tell a display-only refund from a real one; payingEvent
	/// is true only while that request is outstanding.
	/// </summary>
	bool payingInvoked = false;
	bool payingEvent = false;
	float timeSinceCoinAnimation = 0;
	/// <summary>
	/// Set when TryStartEvent is reached while the pot animation still runs; Update then retries
	/// the start after the animation ends.
	/// </summary>
	bool startEventAfterCountdown = false;

	bool autoPlayOpponentDisconnected = false;

	// Speech bubble text
	public Image speechBubble;
	public Text speechBubbleText;

	public CoinMover coinMoverOther;
	public CoinMover coinMoverOwn;

	public AudioClip audioMessage = null;


	public int rankRange = 0;
	public int rankRangeTryFindClosest = 10;

	public RankDefinition rankDefinition = null;
	public GameEngineChallengeRequest challengeRequest = null;
	public bool challengeRejected = false;
	/// <summary>
	/// Drive the trailing-dots animation on the waiting label during a challenge: dotTime
	/// accumulates frame time and each 0.5 s step advances dots.
	/// </summary>
	public int dots = 0;
	public float dotTime = 0;
	
	/// <summary>
	/// Seconds this menu has been open and updating; reset on each opening and reported by
	/// CheckWriteCancelEvent, which only logs after 7.5 s.
	/// </summary>
	float timeMatchMaking = 0;
	

	public DateTime timeStart;
	
	public MatchMaker matchMaker = null;

	public override void Awake()
	{
		base.Awake ();
		// Keeps the speech bubble hidden until a cancel path shows it with text.
		ShowSpeechBubble(false, null);
	}


	/// <summary>
	/// Returns false when the account needs a fresh login; OnMenuOpened then goes to the main menu
	/// through a relogin instead of starting matchmaking.
	/// </summary>
	bool SanityCheck()
	{
		bool loginRequired = GameEngineSingleton<PlayerAccount>.Instance.IsReLoginRequired(true, false);
		if (loginRequired)
			return false;

		return true;
	}

	public override void OnMenuOpen()
	{
		// A new MatchMaker is built on each opening from whatever challengeRequest is set at this
		// moment.
		matchMaker = new MatchMaker(challengeRequest);

		timeStart = DateTime.Now;
		timeMatchMaking = 0;

		base.OnMenuOpen();

		dots = 0;
		dotTime = 0f;
		
		countdownEnabled = false;
		
		payingInvoked = false;
		payingEvent = false;
		
		returnFeeInvoked = false;
		startEventAfterCountdown = false;
		timeSinceCoinAnimation = 0;

		ShowSpeechBubble(false, null);
			
		// Cleared here and set to MenuMatchResult only when TryStartEvent launches the game.
		GameEngineSingleton<GameProfile>.Instance.returnToMenuAfterGame = null;

		// In revenge the opponent is already known, so the other node is filled at once and no
		// search pictures run.
		isRevenge = GameEngineSingleton<NetworkManager>.Instance.isRevenge;

		menuHeader.ShowPanel();
		
		menuHeader.buttonHome.gameObject.SetActive(true);
		buttonBack.gameObject.SetActive(true);

		RankInfo rankInfo = GameEngineSingleton<GameProfile>.Instance.rankDefinition.GetRankInfo(GameEngineSingleton<PlayerAccount>.Instance.userProfile.xp);
		
		labelPot.text = "POT";
		
		playerPreviewNodeOwn1vs1.Set(GameEngineSingleton<PlayerAccount>.Instance.userProfile.userDisplayName,
												  rankInfo.rank,
												  GameEngineSingleton<PlayerAccount>.Instance.userProfile.userProfilePicture, 
												  GameEngineSingleton<PlayerAccount>.Instance.userProfile.userCountryCode);
		
		playerPreviewNodeOwn1vs1.labelCoins.text = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Fee.ToString("N0");

		// Hides the opponent's flag for the searching and waiting states.
		playerPreviewNodeOther1vs1.imageCountry.gameObject.SetActive(false);

		if (GameEngineSingleton<NetworkManager>.Instance.isRevenge)
		{
			isRevenge = true;
			
			opponentFound = true;
			playerPreviewNodeOther1vs1.Set(GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.name,
														  GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.rank,
														  GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.spriteProfilePicture, 
														  GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.location);
			
			playerPreviewNodeOther1vs1.labelCoins.text = playerPreviewNodeOwn1vs1.labelCoins.text;

			labelHeader.text = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.eventDefinition.eventName.ToUpper();
			labelHeaderSmall.text = "复仇";
			
			playerPreviewNodeOther1vs1.labelName.text = "等待 " + GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.name;
		}
		else
		{
			opponentFound = false;
			isRevenge = false;

			playerPreviewNodeOther1vs1.rankStatus.SetRank();
			playerPreviewNodeOther1vs1.labelCoins.text = "---";
			playerPreviewNodeOther1vs1.labelName.text = "寻找对手...";

			// Challenge
			if (challengeRequest != null)
			{
				labelHeader.text = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.eventDefinition.eventName.ToUpper();
				labelHeaderSmall.text = "挑战";
				
				playerPreviewNodeOther1vs1.labelName.text = "等待 " + challengeRequest.playerName;
				playerPreviewNodeOther1vs1.imagePreview.sprite = challengeRequest.playerProfileImage;
			}
			else
			{
				labelHeader.text = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.eventDefinition.eventName.ToUpper();
				labelHeaderSmall.text = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.eventCollection.Name;

				ShowRandomPic();
			}
		}

		// Countdown setup, e.g. a fee of 300: maximumPotSize is 600 and decreaseCoins is 100, so
		// in Update the pot rises 200 per second and each stake falls 100 per second, both
		// reaching their limit after 3 seconds.
		coins = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Fee;
		
		maximumPotSize = coins * 2;
		decreaseCoins = coins / 3f;
		potSize = 0;
		
		menuHeader.FadeOutPanel(1);

		rankRange = 0;
	}
	
	public override void OnMenuOpened()
	{
		base.OnMenuOpened();

		GameEngineSingleton<GameProfile>.Instance.returnToMenuAfterGame = null;

		autoPlayOpponentDisconnected = false;
		returnFeeInvoked = false;
		coinMoverOther.Reset();
		coinMoverOwn.Reset();

		// Clears both players' payment flags so a previous match's state can't make TrySendStart
		// treat the fee as already paid.
		if (GameEngineSingleton<NetworkManager>.Instance.localPlayer != null)
		{
			GameEngineSingleton<NetworkManager>.Instance.localPlayer.paidFee = false;
			GameEngineSingleton<NetworkManager>.Instance.localPlayer.skippedIntro = false;
		}
		if (GameEngineSingleton<NetworkManager>.Instance.opponentPlayer != null)
		{
			GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.paidFee = false;
			GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.skippedIntro = false;
		}

		
		// Without a valid login the menu never becomes a network listener, so no matchmaking
		// callbacks reach it.
		if (!SanityCheck())
		{
			ShowMenu(menuMain, true);
		}
		else
		{
			GameEngineSingleton<NetworkManager>.Instance.AddListener(this);

			if (isRevenge == true)
			{
				matchMaker.Revenge();
			}
			else
			{
				// Random opponent
				if (challengeRequest == null)
				{
					audioSearch.Play();
					matchMaker.Start();
				}
				// Challenge player
				else
				{
					matchMaker.Challenge();
				}
			}

			// Notifications stay on while waiting and are switched off in OnNetworkPlayerJoined
			// once an opponent arrives.
			notificationsEnabled = true;
		}

		// The sendRequest flag is cleared before sending, so the same request is sent only once
		// even if the menu opens again.
		if (challengeRequest != null && challengeRequest.sendRequest)
		{
			challengeRequest.sendRequest = false;
			GameEngineSingleton<NetworkManager>.Instance.SendChallengeRequest(challengeRequest);
		}
	}
	
	public override void OnMenuOpening()
	{
		base.OnMenuOpening();
		
		// Clears challenge state so a request or rejection from an earlier opening doesn't carry
		// over.
		challengeRequest = null;
		challengeRejected = false;
	}
	
	public override void OnMenuClosing()
	{
		base.OnMenuClosing();

		ShowSpeechBubble(false, null);
		// Stops network callbacks once the menu starts closing.
		GameEngineSingleton<NetworkManager>.Instance.RemoveListener(this);
	}
	
	public override void OnMenuClosed()
	{
		base.OnMenuClosed();
		
		ShowSpeechBubble(false, null);
	}
	
	/// <summary>
	/// Invoked 0.4 s after the opponent joins. It starts the pot animation and a coin sound every
	/// 0.1 s until the pot fills, snapshots the balance for the header, spawns coins from both
	/// portraits and schedules PayEvent 0.3 s later, so charging happens while the animation
	/// already runs.
	/// </summary>
	public void EnableCountdown()
	{
		countdownEnabled = true;
		
		InvokeRepeating("PlayCoinAudio", 0f, 0.1f);
		
		initialCoins = (int)GameEngineSingleton<PlayerAccount>.Instance.userProfile.coins;
		
		coinMoverOther.Reset();
		coinMoverOther.Spawn(playerPreviewNodeOther1vs1.imagePreview.transform);
		
		coinMoverOwn.Reset();
		coinMoverOwn.Spawn(playerPreviewNodeOwn1vs1.imagePreview.transform);
		
		Invoke("PayEvent", 0.3f);
	}

	public override void UpdateAutoplay()
	{
		// Autoplay waits 5 seconds after opening; then each call has a 1 in 1500 chance to press
		// back while the button is visible, otherwise a separate 1 in 1500 chance to drop the
		// connection, exercising both exit paths.
		if(timeSinceOpenMenu < 5)
			return;
		
		base.UpdateAutoplay();

		if (UnityEngine.Random.Range(0, 1500) == 1 && buttonBack.IsActive())
		{
			OnBackClicked();
		}
		else if (UnityEngine.Random.Range(0, 1500) == 1)
		{
			GameEngineSingleton<NetworkManager>.Instance.Disconnect();
		}
	}

	public override void Update()
	{
		base.Update();

		if (IsOpen == false)
			return;

		timeMatchMaking += Time.deltaTime;

		// Random search only: swaps the opponent picture whenever its timer runs out.
		if (opponentFound == false && isRevenge == false && challengeRequest == null)
		{
			timeBeforeNextSearchPic -= Time.deltaTime;
			if (timeBeforeNextSearchPic <= 0)
			{
				ShowRandomPic();
			}
		}


		// Waiting for friend..
		if (opponentFound == false && challengeRequest != null && challengeRejected == false)
		{
			dotTime += Time.deltaTime;
			if (dotTime > 0.5)
			{
				dots++;

				switch (dots)
				{
				case 1:
					playerPreviewNodeOther1vs1.labelName.text = "等待 " + challengeRequest.playerName + ".";
					break;
				case 2:
					playerPreviewNodeOther1vs1.labelName.text = "等待 " + challengeRequest.playerName + "..";
					break;
				case 3:
					playerPreviewNodeOther1vs1.labelName.text = "等待 " + challengeRequest.playerName + "...";
					break;
				case 4:
					playerPreviewNodeOther1vs1.labelName.text = "等待 " + challengeRequest.playerName;
					dots = 0;
					break;
				}
				

				dotTime = 0f;
			}
		}

		
		// Each frame moves stake into the pot; both values are clamped so frame-time overshoot
		// can't pass the limits. With fee 300 and balance 1000 the header falls from 1000 to 700
		// as coins reaches 0.
		if (countdownEnabled)
		{
			// Countdown counter
			potSize += decreaseCoins * 2f * Time.deltaTime;
			coins -= decreaseCoins * Time.deltaTime;
			
			if (potSize > maximumPotSize)
			{
				potSize = maximumPotSize;
			}
			if (coins < 0f)
			{
				coins = 0;
			}
			
			playerPreviewNodeOwn1vs1.labelCoins.text = ((int)coins).ToString("N0");
			playerPreviewNodeOther1vs1.labelCoins.text = ((int)coins).ToString("N0");
			menuHeader.SetCoinsLabel((int)(initialCoins - GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Fee + coins));
			
			labelPot.text = ((int)potSize).ToString("N0");

			// The exact equality holds because potSize was just clamped to maximumPotSize. If
			// payment is still pending at this point, a spinner covers the wait.
			if (potSize == maximumPotSize)
			{
				CancelInvoke("PlayCoinAudio");
				countdownEnabled = false;
				
				timeSinceCoinAnimation = 0;
				
				coinMoverOther.Stop();
				coinMoverOwn.Stop();

				if (payingEvent == true)
				{
					// Show spinner until payment is complete
					ShowSpinner();
				}
			}

			canvasGroupPot.alpha = Mathf.Lerp(canvasGroupPot.alpha, 1, Time.deltaTime * 2);
		}
		else if (payingEvent == false && countdownEnabled == false)
		{
			// Wait for coins to go away before starting game
			timeSinceCoinAnimation += Time.deltaTime;
			// Only reached once the pot is full; a deferred start waits until payment is no longer
			// pending and 0.75 s have passed so the coin movers can finish.
			if (startEventAfterCountdown == true && timeSinceCoinAnimation > 0.75f)
			{
				startEventAfterCountdown = false;

				TryStartEvent();
			}
		}
	}

	public void PlayCoinAudio()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(audioCoin);
	}
	
	/// <summary>
	/// Both players must exist and neither may have left; otherwise PayEvent cancels and only shows
	/// the fee as returned, because nothing was charged yet.
	/// </summary>
	bool CanPayEvent()
	{
		if (GameEngineSingleton<NetworkManager>.Instance.localPlayer == null)
			return false;
		if (GameEngineSingleton<NetworkManager>.Instance.localPlayer.leftGame == true)
			return false;

		if (GameEngineSingleton<NetworkManager>.Instance.opponentPlayer == null)
			return false;
		if (GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.leftGame == true)
			return false;

		return true;
	}

	public void PayEvent()
	{
		if (CanPayEvent())
		{
			payingInvoked = true;
			payingEvent = true;

			// Revenge takes priority over challenge; anything else counts as random. The reason is
			// stored on GameProfile and sent with the fee request.
			EventReason reason = EventReason.Random;
			if (isRevenge)
			{
				reason = EventReason.Revenge;
			}
			else if (challengeRequest != null)
			{
				reason = EventReason.Challenge;
			}
			GameEngineSingleton<GameProfile>.Instance.selectedEventReason = reason;
			
			// The success callback marks the local fee as paid and moves on to SendPaid; both
			// failure callbacks clear payingEvent and cancel with the fee shown as returned.
			GameEngineSingleton<PlayerAccount>.Instance.StartEvent(GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration,
															   GameEngineSingleton<NetworkManager>.Instance.opponentPlayer,
															   reason,
															   () => 
			{
				// Success
				payingEvent = false;

				GameEngineSingleton<NetworkManager>.Instance.localPlayer.paidFee = true;
				
				SendPaid();
			},
			() => 
			{
				// Failure
				Debug.LogError("MenuMatch: PayEvent to start event (1)");
				
				payingEvent = false;
				
				CancelBeforePaidComplete();
			},
			() => 
			{
				// Failure
				Debug.LogError("MenuMatch: PayEvent to start event (2)");

				payingEvent = false;

				CancelBeforePaidComplete();
			});
		}
		else
		{
			CancelBeforePaidComplete();
		}
	}
	
	/// <summary>
	/// Used when the fee was never charged: the refund is display-only through ShowReturnedFee,
	/// with no FinishedEvent call as in ReturnFee.
	/// </summary>
	void CancelBeforePaidComplete()
	{
		ShowSpeechBubble(true, "Sorry, had to leave!");
		
		HideSpinner();
		
		StopCoinCounter();
		
		ShowReturnedFee();
		
		EnableBack();
	}

	/// <summary>
	/// Used when the local player left after paying: the fee is shown as lost rather than returned.
	/// </summary>
	void CancelAfterPaidComplete()
	{
		ShowSpeechBubble(true, "Sorry, had to leave!");
		
		HideSpinner();
		
		StopCoinCounter();
		
		ShowDeductedFee();
		
		EnableBack();
	}

	/// <summary>
	/// True only when the local player exists, is not disconnected and hasn't left.
	/// </summary>
	bool IsLocalPlayerAlive()
	{
		if (GameEngineSingleton<NetworkManager>.Instance.localPlayer == null)
			return false;

		if (GameEngineSingleton<NetworkManager>.Instance.localPlayer.connectionState == GameEngineNetworkPlayer.ConnectionState.Disconnected)
			return false;

		if (GameEngineSingleton<NetworkManager>.Instance.localPlayer.leftGame == true)
			return false;

		return true;
	}

	/// <summary>
	/// With fee 300: both stakes show 0, the pot shows 600 and the header shows initialCoins minus
	/// 300.
	/// </summary>
	void ShowDeductedFee()
	{
		playerPreviewNodeOwn1vs1.labelCoins.text = "0";
		playerPreviewNodeOther1vs1.labelCoins.text = "0";
		labelPot.text = ((int)(GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Fee * 2)).ToString();
		menuHeader.SetCoinsLabel((int)(initialCoins - GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Fee));
	}


	/// <summary>
	/// Runs after the local fee succeeds. If the local player has gone the fee is shown as lost; if
	/// the opponent has gone it is refunded through ReturnFee; otherwise the opponent gets the Paid
	/// RPC and TrySendStart checks whether both sides have paid.
	/// </summary>
	void SendPaid()
	{
		if (GameEngineSingleton<NetworkManager>.Instance.localPlayer == null || GameEngineSingleton<NetworkManager>.Instance.localPlayer.leftGame == true)
		{
			CancelAfterPaidComplete();
			return;
		}
		
		if (GameEngineSingleton<NetworkManager>.Instance.opponentPlayer == null || GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.leftGame == true)
		{
			ShowSpeechBubble(true, "Sorry, had to leave!");
			
			StopCoinCounter();
			
			ReturnFee();
		}
		else
		{
			GameEngineSingleton<NetworkManager>.Instance.SendRPC("Paid", null, PhotonTargets.Others);

			TrySendStart();
		}
	}

	public override void OnMatchPropertiesReceived()
	{
		base.OnMatchPropertiesReceived();

		// Pauses the message queue and stops listening before starting, so this menu handles no
		// further network messages; TryStartEvent may still defer until the pot animation ends.
		GameEngineSingleton<NetworkManager>.Instance.PauseMessageQueue();
		GameEngineSingleton<NetworkManager>.Instance.RemoveListener(this);
		
		TryStartEvent();
	}
	
	public override void OnNetworkRPC(string message, object param)
	{
		// Marks the opponent's fee as paid; whichever payment arrives last lets TrySendStart begin
		// negotiation.
		if (message == "Paid")
		{
			GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.paidFee = true;
			TrySendStart();
		}
	}
	
	
	/// <summary>
	/// Called after the local payment and on the opponent's Paid RPC; negotiation starts only on a
	/// call where both paidFee flags are true.
	/// </summary>
	void TrySendStart()
	{
		// Dang it!
		if (GameEngineSingleton<NetworkManager>.Instance.localPlayer == null || GameEngineSingleton<NetworkManager>.Instance.localPlayer.leftGame == true)
		{
			CancelAfterPaidComplete();
			return;
		}

		// Dang it!
		if (GameEngineSingleton<NetworkManager>.Instance.opponentPlayer == null || GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.leftGame == true)
		{
			ShowSpeechBubble(true, "Sorry, had to leave!");
			
			StopCoinCounter();
			
			ReturnFee();
			return;
		}
		
		if (GameEngineSingleton<NetworkManager>.Instance.localPlayer.paidFee == true && GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.paidFee == true)
		{
			GameEngineSingleton<NetworkManager>.Instance.NegotiateMatchProperties();
		}
	}
	
	/// <summary>
	/// Reached from OnMatchPropertiesReceived and from Update. With both players present it starts
	/// the level at once if the pot animation is done, otherwise it sets startEventAfterCountdown
	/// for Update to retry.
	/// </summary>
	void TryStartEvent()
	{
		if (GameEngineSingleton<NetworkManager>.Instance.localPlayer == null || GameEngineSingleton<NetworkManager>.Instance.localPlayer.leftGame == true)
		{
			CancelAfterPaidComplete();
			return;
		}
		else if (GameEngineSingleton<NetworkManager>.Instance.opponentPlayer == null || GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.leftGame == true)
		{
			ShowSpeechBubble(true, "Sorry, had to leave!");
			
			StopCoinCounter();
			
			ReturnFee();
			return;
		}
		else if (countdownEnabled == false)
		{
			GameEngineSingleton<NetworkManager>.Instance.SetBackgroundTimeOut(GameEngineSingleton<PlayerAccount>.Instance.titleData.Network.PhotonBackgroundTimeout);
			GameEngineSingleton<GameProfile>.Instance.returnToMenuAfterGame = "MenuMatchResult";
			
			HideSpinner();
			
			menuManager.StartGame(menuManager.CurrentMenu, GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.eventDefinition.levelDefinition.sceneName);
		}
		else
		{
			startEventAfterCountdown = true;
		}
	}

	/// <summary>
	/// Every exit goes through here. A pending, unrejected challenge is aborted, all scheduled
	/// Invoke calls (countdown, payment, a delayed OnBackClicked) are cancelled and the room is
	/// left before the next menu or a relogin is shown.
	/// </summary>
	void ShowMenu(Menu menu, bool relogin = false)
	{
		if (challengeRequest != null && challengeRejected == false)
			GameEngineSingleton<NetworkManager>.Instance.SendAbortChallengeRequest(challengeRequest);

		coinMoverOwn.Reset();
		coinMoverOther.Reset();
		
		CancelInvoke();

		audioSearch.Stop();

		GameEngineSingleton<NetworkManager>.Instance.LeaveRoom();

		if (relogin)
		{
			GameEngineSingleton<PlayerAccount>.Instance.Relogin(menuManager, menu);
		}
		else
		{
			menuManager.ShowMenu(menu);
		}
	}

	/// <summary>
	/// Writes a cancelled-matchmaking player event only for manual random searches that lasted over
	/// 7.5 s; the match rating is rank plus the MatchMaker's equipment balance.
	/// </summary>
	void CheckWriteCancelEvent()
	{
		// Connected for 7.5 seconds and not random autoplay
		if (GameEngineSingleton<Autoplay>.Instance.isAutoplayActive == false && challengeRequest == null && timeMatchMaking > 7.5f)
		{
			var rank = GameEngineSingleton<GameProfile>.Instance.rankDefinition.xpToRank(GameEngineSingleton<PlayerAccount>.Instance.userProfile.xp);
			var rankBalance = matchMaker.GetEquipmentBalance();
			var matchRating = rank + rankBalance;

			Dictionary<string, object> eventInfo = new Dictionary<string, object>
			{
				{ "TimeWaiting", timeMatchMaking },
				{ "Rank", rank },
				{ "MatchRating", matchRating },
				{ "Event", GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.eventDefinition.eventID }

			};

			GameEngineSingleton<GameEnginePlayerAccountPlayFab>.Instance.WritePlayerEvent("player_cancelled_matchmaking", eventInfo);
		}
	}

	public void OnBackClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click();

		// When connected, a player marked as having left goes to the main menu and anyone else
		// goes back to online challenges; when not connected it is always the main menu.
		if (GameEngineSingleton<NetworkManager>.Instance.IsConnected())
		{
			CheckWriteCancelEvent();

			if (GameEngineSingleton<NetworkManager>.Instance.localPlayer != null && GameEngineSingleton<NetworkManager>.Instance.localPlayer.leftGame == true)
			{
				ShowMenu(menuMain);
			}
			else
			{
				ShowMenu(menuOnlineChallenges);
			}
			return;
		}
		else
		{
			// Show main menu if we are not connected
			ShowMenu(menuMain);
		}
	}

	public override void OnNetworkRoomJoinRandomFailed(int errorCode)
	{
		// Only error code 32760 advances the MatchMaker to its next step; other codes are ignored
		// here.
		if (errorCode == 32760)
		{
			matchMaker.Iterate();
		}
	}

	/// <summary>
	/// A failed join retries the same kind of search. A challenge whose room is gone counts as
	/// aborted.
	/// </summary>
	public override void OnNetworkRoomJoinFailed(int errorCode)
	{
		if (isRevenge)
		{
			matchMaker.Revenge();
		}
		else if (challengeRequest == null)
		{
			matchMaker.Start();
		}
		else
		{
			OnChallengeRequestAborted(challengeRequest);
		}
	}

	public override void OnNetworkPlayerJoined(NetworkPlayer player)
	{
		// Only a remote player counts as the opponent. Back is hidden from here on and comes back
		// through EnableBack or a disconnect.
		if (player.isLocal == false)
		{
			opponentFound = true;
			notificationsEnabled = false;
		
			audioSearch.Stop();
			GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(clipStart);
		
			playerPreviewNodeOther1vs1.Set(player.name, player.rank, player.spriteProfilePicture, player.location);
			playerPreviewNodeOther1vs1.labelCoins.text = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Fee.ToString("N0");

			Invoke("EnableCountdown", 0.4f);
			
			buttonBack.gameObject.SetActive(false);
		}
	}

	public override void OnNetworkDisconnected()
	{
		// Marks the local player as left so later payment checks fail. If the menu still accepts
		// input it leaves for main with a relogin; otherwise it only shows the back button again.
		if (IsOpen == false)
			return;
		
		if (GameEngineSingleton<NetworkManager>.Instance.localPlayer != null)
		{
			GameEngineSingleton<NetworkManager>.Instance.localPlayer.leftGame = true;
		}
		
		GameEngineSingleton<NetworkManager>.Instance.RemoveListener(this);
		
		if (IsInteractable() == true)
		{
			ShowMenu(menuMain, true);
		}
		else
		{
			buttonBack.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Display only: each stake back at the fee, pot at 0 and balance at the snapshot taken in
	/// EnableCountdown.
	/// </summary>
	void ShowReturnedFee()
	{
		canvasGroupPot.alpha = 1;
		playerPreviewNodeOwn1vs1.labelCoins.text = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Fee.ToString("N0");
		playerPreviewNodeOther1vs1.labelCoins.text = GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration.Fee.ToString("N0");
		labelPot.text = "0";
		
		menuHeader.SetCoinsLabel(initialCoins);
	}
	
	/// <summary>
	/// Refunds a fee already charged by reporting a MatchEnd result with zero values and
	/// resultHandled set, through FinishedEvent. The spinner covers the request and back returns on
	/// success or failure, but only success resets the displays.
	/// </summary>
	void ReturnFee()
	{
		if (returnFeeInvoked == false)
		{
			returnFeeInvoked = true;
			
			MultiplayerResult result = new MultiplayerResult(MultiplayerResult.Reason.MatchEnd, 
																GameEngineSingleton<NetworkManager>.Instance.localPlayer, 
																GameEngineSingleton<NetworkManager>.Instance.opponentPlayer,
																0, 0, false);
			result.resultHandled = true;
			
			GameEngineSingleton<GameProfile>.Instance.multiplayerResult = result;
			
			ShowSpinner();
			
			GameEngineSingleton<PlayerAccount>.Instance.FinishedEvent(GameEngineSingleton<GameProfile>.Instance.selectedEventConfiguration, 
																  GameEngineSingleton<GameProfile>.Instance.multiplayerResult, false, null, () => 
																  {
				// Success
				StopCoinCounter();
				
				ShowReturnedFee();
				
				HideSpinner();
				
				EnableBack();
			},
				() => 
			{
				// Failure
				HideSpinner();
				
				EnableBack();
			});
		}
	}

	/// <summary>
	/// Halts the pot animation and cancels every pending step of the pay sequence by name, so a
	/// cancel can't be followed by a late PayEvent or countdown.
	/// </summary>
	void StopCoinCounter()
	{
		countdownEnabled = false;
		
		coinMoverOther.Reset();
		coinMoverOwn.Reset();
		
		CancelInvoke("PlayCoinAudio");
		CancelInvoke("PayEvent");
		CancelInvoke("EnableCountdown");
		CancelInvoke("TryStartEvent");
	}
	
	void EnableBack()
	{
		buttonBack.gameObject.SetActive(true);
	}

	public override void OnNetworkPlayerDisconnected(NetworkPlayer player)
	{
		if (IsOpen == false)
			return;

		// Marks the leaver first so the leftGame checks below and in later calls see it. Before
		// payment starts the refund is display-only; after the local fee is paid, a departed
		// opponent leads to a real refund.
		player.leftGame = true;
		
		if (payingInvoked == false)
		{
			ShowSpeechBubble(true, "Sorry, had to leave!");
			
			StopCoinCounter();
			ShowReturnedFee();
			
			EnableBack();
		}
		else
		{
			if (GameEngineSingleton<NetworkManager>.Instance.localPlayer.paidFee == true) // Paid Complete
			{
				if (GameEngineSingleton<NetworkManager>.Instance.localPlayer == null || GameEngineSingleton<NetworkManager>.Instance.localPlayer.leftGame == true)
				{
					CancelAfterPaidComplete();
				}
				else if (GameEngineSingleton<NetworkManager>.Instance.opponentPlayer == null || GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.leftGame == true)
				{
					ShowSpeechBubble(true, "Sorry, had to leave!");
					
					StopCoinCounter();
					
					ReturnFee();
				}
			}
		}

		// Opponent disconnected - wait for state update
		if (player == GameEngineSingleton<NetworkManager>.Instance.opponentPlayer)
		{
			autoPlayOpponentDisconnected = true;
		}
	}

	public void ShowRandomPic()
	{
		// Random.Range with int bounds excludes the upper bound, so the index stays within
		// searchPics; the array needs at least one sprite.
		int i = UnityEngine.Random.Range(0, searchPics.Length);
		Sprite profilePicture = searchPics[i];
		
		playerPreviewNodeOther1vs1.imagePreview.sprite = profilePicture;
		
		timeBeforeNextSearchPic = 0.075f;
	}

	void ShowSpeechBubble(bool show, string text = null)
	{
		// Does nothing unless both bubble references are set. A null text keeps the previous text,
		// and showing plays the message sound.
		if (speechBubble != null && speechBubbleText != null)
		{
			speechBubble.gameObject.SetActive(show);
			speechBubbleText.enabled = show;

			if (text != null)
				speechBubbleText.text = text;

			if (show)
			{
				GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(audioMessage);
			}
		}
	}

	/// <summary>
	/// An abort is handled as a rejection whose shown reason is "Aborted".
	/// </summary>
	public override void OnChallengeRequestAborted(GameEngineChallengeRequest challengeRequest_)
	{
		base.OnChallengeRequestAborted(challengeRequest_);

		OnChallengeRequestRejected(challengeRequest_, "Aborted");
	}

	public override void OnChallengeRequestRejected(GameEngineChallengeRequest challengeRequest_, string reason)
	{
		base.OnChallengeRequestRejected(challengeRequest_, reason);

		// Only the current request (same player and uid) is handled, and only once; the label
		// shows the reason and OnBackClicked runs 2 s later.
		if (this.challengeRequest != null && this.challengeRequest.playerID == challengeRequest_.playerID && 
			this.challengeRequest.uid == challengeRequest_.uid && this.challengeRejected == false)
		{
			this.challengeRejected = true;
		
			playerPreviewNodeOther1vs1.labelName.text = reason;

			Invoke("OnBackClicked", 2);

			GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(audioClipChallengeRejected);
		}
	}

	public override void OnChatPrivateMessage(GameEngineChatMessage chatMessage)
	{
		base.OnChatPrivateMessage(chatMessage);

		// A revenge refusal from the current opponent is handled as if that opponent had
		// disconnected.
		if (GameEngineSingleton<NetworkManager>.Instance.opponentPlayer != null && 
			chatMessage.senderPlayerID == GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.playFabId &&
			chatMessage.message == Defs.kRevengeRequestNo)
		{
			OnNetworkPlayerDisconnected(GameEngineSingleton<NetworkManager>.Instance.opponentPlayer);
		}
	}
}
