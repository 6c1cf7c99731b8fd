/*
 * Popup for an incoming challenge that lets the player ignore or accept it. SetChallengeRequest
 * checks the challenged event against the local event configuration. When the event cannot be
 * played it sends an ignore with a reason; otherwise it stores the request and fills the labels
 * and images, which the button handlers later read. While open, the menu listens to
 * NetworkManager. An abort matching the stored request pops the top menu, and OnMenuPoped keeps
 * popping while this popup is still open after that abort.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuChallengeRequest : Menu {

	public RankStatus rankStatus;
	public Image imageCountry;
	public Button buttonIgnore;
	public Button buttonAccept;
	public Text labelName;
	public Text labelPrice;
	public Text labelEvent;
	public Image imageProfile;
	public Image imageEvent;
	public MenuOnlineChallenges menuOnlineChallenges;

	private GameEngineChallengeRequest challengeRequest;
	public MenuPlayerProfilePopup menuProfilePopup;

	/// <summary>
	/// Set on the first matching abort so a repeated abort notice pops only once; cleared on every
	/// opening.
	/// </summary>
	[HideInInspector] public bool challengeAborted = false;

	public AudioClip audioChallengeReceived;

	public override void OnMenuOpening() {
		base.OnMenuOpening();
		challengeAborted = false;
	}

	public override void OnMenuOpened() {
		base.OnMenuOpened();
		GameEngineSingleton<NetworkManager>.Instance.AddListener(this);

		GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(audioChallengeReceived, true);
	}

	public override void OnMenuClosing() {
		base.OnMenuClosing();
		GameEngineSingleton<NetworkManager>.Instance.RemoveListener(this);
	}

	/// <summary>
	/// Returns false after sending an ignore when the event ID is unknown ("Event expired"), or
	/// when the event, its collection or a disabled collection blocks it. Returns true once the
	/// request is stored and the UI filled. Data must hold UniqueEventID and Fee; SenderRank and
	/// SenderCountry are optional.
	/// </summary>
	public bool SetChallengeRequest(GameEngineChallengeRequest request) {
		EventConfiguration eventConfiguration = GameEngineSingleton<PlayerAccount>.Instance.GetEventConfigurationForUniqueEventID(request.data["UniqueEventID"].ToString());
		
		if(eventConfiguration != null) {
			// Event selected is locked for sender
			if(eventConfiguration.IsLocked()) {
				GameEngineSingleton<NetworkManager>.Instance.SendIgnoreChallengeRequest(request, "Event is locked for opponent");
				return false;
			}
			// Tournament selected is locked for sender
			else if(eventConfiguration.eventCollection.IsLocked()) {
				GameEngineSingleton<NetworkManager>.Instance.SendIgnoreChallengeRequest(request, 
					"Event is locked for opponent"
				);
				return false;
			}
			// Tournament selected is disabled (maintenance) for sender
			else if(eventConfiguration.eventCollection.IsDisabled()) {
				GameEngineSingleton<NetworkManager>.Instance.SendIgnoreChallengeRequest(request, "Event is not available for opponent");
				return false;
			}
			imageEvent.sprite = eventConfiguration.eventDefinition.spriteLogo;
			// The event label is the event ID plus, when the game mode defines a suffix, a space
			// and that suffix, e.g. ID 12 with suffix "X" gives "12 X".
			labelEvent.text = string.Empty + eventConfiguration.EventID;
			GameModeDefinition modeDefinition = GameEngineSingleton<GameProfile>.Instance.GetGameModeDefinition(eventConfiguration.eventDefinition.eventGameMode);
			if(string.IsNullOrEmpty(modeDefinition.suffix) == false) {
				labelEvent.text += ' ' + modeDefinition.suffix;
			}
		}
		else {
			GameEngineSingleton<NetworkManager>.Instance.SendIgnoreChallengeRequest(request, "Event expired");
			return false;
		}

		challengeRequest = request;
		labelName.text = string.Empty + request.playerName;

		// Rank and flag start hidden so a request without SenderRank or SenderCountry does not
		// keep the previous sender's values visible.
		rankStatus.gameObject.SetActive(false);
		imageCountry.gameObject.SetActive(false);

		if(request.data.ContainsKey("SenderRank"))
		{
			rankStatus.gameObject.SetActive(true);
			rankStatus.SetRank(int.Parse(request.data["SenderRank"].ToString()));
		}
		if (request.data.ContainsKey("SenderCountry"))
		{
			imageCountry.gameObject.SetActive(true);
			imageCountry.sprite = GameEngineSingleton<GameProfile>.Instance.countryFlags.GetFlagForCountryCode(request.data["SenderCountry"].ToString());
		}
		

		// Fee is cast to int and shown with group separators in the current culture, e.g. 15000
		// becomes "15,000" under English formatting.
		labelPrice.text =  string.Empty + ((int)request.data["Fee"]).ToString("N0");
		imageProfile.sprite = request.playerProfileImage;

		return true;
	}
	
	public override void OnChallengeRequestAborted(GameEngineChallengeRequest challengeRequest_) {
		base.OnChallengeRequestAborted(challengeRequest_);

		// Requires both player ID and uid to match, so an abort for another challenge from the
		// same player leaves this popup open.
		if(challengeRequest != null && challengeRequest.playerID == challengeRequest_.playerID && challengeRequest.uid == challengeRequest_.uid) {
			if(challengeAborted == false) {
				challengeAborted = true;
				menuManager.PopMenu();
			}
		}
	}

	/// <summary>
	/// Called when a menu is popped; if this popup is still open after an abort, it pops again
	/// until it is gone.
	/// </summary>
	public override void OnMenuPoped(GameEngineMenu menu) {
		if(IsOpen == true) {
			if(challengeAborted == true) {
				menuManager.PopMenu();
			}
		}
	}

	public void OnIgnoreClicked() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

		GameEngineSingleton<NetworkManager>.Instance.SendIgnoreChallengeRequest(challengeRequest, "Rejected");
		menuManager.PopMenu();
	}

	public void OnAcceptClicked() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

		// Popping first makes CurrentMenu show what lay underneath. If that is the challenges
		// menu, it gets the request and starts the challenge at once. Otherwise that menu is shown
		// and only handed the request.
		menuManager.PopMenu();
		if(menuManager.CurrentMenu == menuOnlineChallenges) {
			menuOnlineChallenges.challengeRequest = challengeRequest;
			menuOnlineChallenges.ChallengeRequest();
		}
		else {
			menuManager.ShowMenu(menuOnlineChallenges);
			menuOnlineChallenges.challengeRequest = challengeRequest;
		}
	}
	
	public void OnPlayerProfileClicked() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		menuProfilePopup.playerID = challengeRequest.playerID;		
		menuManager.PushMenu(menuProfilePopup);
	}

	public override void UpdateAutoplay() {
		base.UpdateAutoplay();
		// Ignores with a 5% chance per update. Otherwise a second, independent roll accepts, for
		// about 4.75% in total (0.95 × 0.05).
		if(UnityEngine.Random.Range(0, 100) < 5) {
			OnIgnoreClicked();
		}
		else if(UnityEngine.Random.Range(0, 100) < 5) {
			OnAcceptClicked();
		}
	}
}
