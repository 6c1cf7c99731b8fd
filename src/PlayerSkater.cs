/*
 * Network-aware wrapper around one skater and its skateboard in a match. Awake decides whether the
 * object is the local player or the opponent and registers it with the game and with
 * NetworkManager. Character and board choices, turns, faints, trick data and air rotation are then
 * mirrored to the other client through Photon RPCs. Each sender is paired with a [PunRPC] receiver
 * of the matching name. Without a Global object the component marks itself invalid, and its update
 * and instantiate handlers do nothing.
 */
using UnityEngine;

public class PlayerSkater : MonoBehaviour {
	
	public Stick skater;
	public Skateboard skateboard;
	public StartPosition startPosition;
	public NetworkPlayer networkPlayer;
	[HideInInspector]
	public PhotonView photonView;
	private bool invalid = false;
	/// <summary>
	/// Starts far from any normal angle, so the first airborne check in FixedUpdate compares
	/// against it and sends.
	/// </summary>
	public float lastSentRotation = -10000.0f;

	public void Awake(){
		
		if(GameObject.Find("Global") == null){
			invalid = true;
			Debug.LogError("INVALID PLAYERSKATER");
			return;
		}
		
		HideChatMessage();
		
		// In single player this method does not assign photonView, so the switch methods skip
		// their RPCs.
		if(GameEngineSingleton<NetworkManager>.Instance.IsMultiPlayer(false)){
			
			photonView = GetComponent<PhotonView>();
			gameObject.name = "Skater_"+photonView.owner.NickName;
			
			if(photonView.isMine){
				Global.global.game.localPlayerSkater = this;
				networkPlayer = GameEngineSingleton<NetworkManager>.Instance.localPlayer;
				networkPlayer.playerSkater = this;
			} else {
				Global.global.game.opponentPlayerSkater = this;
				networkPlayer = GameEngineSingleton<NetworkManager>.Instance.opponentPlayer;
				networkPlayer.playerSkater = this;
				// Start slots are mirrored. When the local player is master client, the opponent
				// gets player 2's start; otherwise it gets player 1's.
				if(GameEngineSingleton<NetworkManager>.Instance.localPlayer.photonPlayer.IsMasterClient){
					startPosition = Global.global.game.startPositionPlayer2;
				} else {
					startPosition = Global.global.game.startPositionPlayer1;
				}
			}
		} else {
			Global.global.game.localPlayerSkater = this;
		}
	}
	
	private void OnPhotonInstantiate(PhotonMessageInfo info){
		if(invalid){
			return;
		}
		// Reports the owner's id so the synchronizer learns that this skater now exists.
		Global.global.gameSynchronizer.OnPlayerInstantiated(photonView.ownerId);
	}
	
	// SwitchCharacter and SwitchSkateboard need to be network messages because the player sets up the skateboard/character before instantiating the skater
	// -> the opponent wouldn't know he had to setup another skateboard/character on instantiation (eg still using the default values)
	
	public void SwitchToNextAnimatedCharacter() {

		skater.SwitchToNextAnimatedCharacter();
		
		if (photonView != null) {
			int selectedCharacterIndex = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("SelectedAnimatedCharacter", 0);
			// OthersBuffered makes Photon store the call, so players who join later still receive
			// the choice. The index sent is the one read from storage after the switch.
			photonView.RPC("OnSwitchedAnimatedCharacter", PhotonTargets.OthersBuffered, selectedCharacterIndex);
		}
	}
	
	public void SwitchToPrevAnimatedCharacter() {

		skater.SwitchToPrevAnimatedCharacter();
		
		if (photonView != null) {
			
			int selectedCharacterIndex = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("SelectedAnimatedCharacter", 0);
			photonView.RPC("OnSwitchedAnimatedCharacter", PhotonTargets.OthersBuffered, selectedCharacterIndex);
			
		}
	}
	
	[PunRPC]
	public void OnSwitchedAnimatedCharacter(int index, PhotonMessageInfo info) {
		
		skater.SwitchToAnimatedCharacter(index);

		// Refreshes the prepare menu only while it is open, so it shows the new character.
		if(Global.global.hud.menuPrepare.IsOpen) {
			Global.global.hud.menuPrepare.UpdatePanelConfiguration();
		}

	}
	
	public void SwitchToNextSkateboard() {
		skateboard.SwitchToNextSkateboard();
		
		if(photonView != null){
			int selectedSkateboardIndex = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("SelectedSkateboard", 0);
			// Uses Others rather than OthersBuffered, so Photon does not store this call for later
			// joiners.
			this.photonView.RPC("OnSwitchedSkateboard", PhotonTargets.Others, selectedSkateboardIndex);
		}
	}
	public void SwitchToPrevSkateboard() {
		skateboard.SwitchToPrevSkateboard();
		
		if(photonView != null){
			int selectedSkateboardIndex = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("SelectedSkateboard", 0);
			this.photonView.RPC("OnSwitchedSkateboard", PhotonTargets.Others, selectedSkateboardIndex);
		}
	}
	
	[PunRPC]
	public void OnSwitchedSkateboard(int index, PhotonMessageInfo info){
		skateboard.SwitchToSkateboard(index);
		
		if(Global.global.hud.menuPrepare.IsOpen) {
			Global.global.hud.menuPrepare.UpdatePanelConfiguration();
		}
	}
	
	public void SetTurn(bool turn, bool silent = false){
		
		if(skater.HasCrashed()){
			skater.EndFaint();
		}

		// hadTurn is captured before the overwrite so the owner can tell a real turn end from a
		// repeated false. Only the owner records round timing, and a new turn also clears the
		// opponent connection warning.
		bool hadTurn = networkPlayer.hasTurn;
		networkPlayer.hasTurn = turn;
		
		if(photonView.isMine){
			if(turn){
				Global.global.game.SetRoundStartTime();
                Global.global.hud.ShowOpponentConnectionIssue(false);
            } else if(hadTurn){
				Global.global.game.UpdateRoundOffsetTime();
			}
		}

		// With silent set, the change is applied only locally; ChangeTurn uses this to flip the
		// turn without sending OnSetTurn.
		if(!silent) {
			photonView.RPC("OnSetTurn", PhotonTargets.Others, turn);
		}
		
		skater.UpdateWatchState(false);
		UpdateEnvironment();

		if(skateboard != null) {
			skateboard.StopRailSparks();
		}
	}
	
	private void UpdateEnvironment(){
		// Multipliers and the HUD's opponent-turn flag follow only the non-opponent player's turn;
		// the opponent's skater leaves them alone.
		if(networkPlayer != null && !networkPlayer.isOpponent){
			Global.global.game.ApplyTurnToMultipliers(networkPlayer.hasTurn);
			Global.global.hud.isOpponentTurn = !networkPlayer.hasTurn;
		}
		if(networkPlayer.hasTurn && skateboard != null) {
			skateboard.EnsureCorrctRideAudio();
		}
	}
	
	[PunRPC]
	public void OnSetTurn(bool turn, PhotonMessageInfo info){
		networkPlayer.hasTurn = turn;
		UpdateEnvironment();
	}
	
	public void ChangeTurn(){
		SetTurn (!networkPlayer.hasTurn, true);
	}

	public void FaintCounterpart(Vector3 force){
		photonView.RPC("OnFaint", PhotonTargets.Others, force);
	}
	
	[PunRPC]
	public void OnFaint(Vector3 force){
		skater.doMultiplayerFaint(force);
	}

	public void EndFaintCounterpart(){
		photonView.RPC("OnEndFaint", PhotonTargets.Others);
	}
	
	[PunRPC]
	public void OnEndFaint(){
		skater.EndFaint();
	}
	
	/// <summary>
	/// -66666666 marks "no points message"; OnTrickData skips SetActiveMessagePoints when it
	/// receives this value.
	/// </summary>
	public void TrickDataCounterpart( int trick, int trickDefNr, bool boardToFeet, bool boardToHand, Vector3 boardRotation, int messagePoints = -66666666){
		photonView.RPC("OnTrickData", PhotonTargets.Others, trick, trickDefNr, boardToFeet, boardToHand, boardRotation, messagePoints);
	}
	
	[PunRPC]
	public void OnTrickData(int trick, int trickDefNr, bool boardToFeet, bool boardToHand, Vector3 boardRotation, int messagePoints){
		skater.trick = trick;
		skater.boardToFeet = boardToFeet;
		skater.boardToHand = boardToHand;
		skater.boardRotation = boardRotation;
		// stateTrick.None ends the trick; any other trick looks up its definition by number.
		if(trick == stateTrick.None){
			skater.EndTrick();
		} else {
			skater.trickDef = GameEngineSingleton<GameProfile>.Instance.GetTrickDefinition(trickDefNr);
		}
		if(messagePoints != -66666666){
			Global.global.game.SetActiveMessagePoints(messagePoints);
		}
	}
	

	public void HideChatMessage() {
		// Cancels a pending Invoke of this same method, so a hide that was already scheduled is
		// dropped.
		CancelInvoke ("HideChatMessage");
	}

	
	public void FixedUpdate() {

		if(invalid) {
			return;
		}

		if(Game.playbackModeActive) {
			return;
		}

		// Rotation is sent only while this client owns the board, has the turn and is airborne. It
		// is also sent only after the angle moves more than 25 from the last sent value: last 10,
		// now 40 gives 30, so it sends and stores 40.
		if(
			Mathf.Abs(skateboard.rot3dnow - lastSentRotation) > 25 && 
			GameEngineSingleton<NetworkManager>.Instance.GetPlayerState(skateboard.photonView) == PlayerState.MultiplayerMine &&
			GameEngineSingleton<NetworkManager>.Instance.localPlayer.hasTurn &&
			skateboard.inAir
		) {
			RotationCounterPart(skateboard.rot3dnow);
			lastSentRotation = skateboard.rot3dnow;
		}
	}

	public void RotationCounterPart(float rotation) {
		
		// The air-start rotation is sent along so the receiver sets both values together.
		photonView.RPC ("OnRotation", PhotonTargets.Others, rotation, skateboard.inAirStartRot3d );

	}
	[PunRPC]
	public void OnRotation( float rotation, float rotAirStart ){
		skateboard.rot3dnow = rotation;
		skateboard.inAirStartRot3d = rotAirStart;
	}

    
}
