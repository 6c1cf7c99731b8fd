/*
 * Simulates a skateboard on a Unity Rigidbody. Each FixedUpdate samples position and velocity,
 * raycasts for height, and derives the inAir and horizontal flags. For locally controlled boards
 * it then runs Grinding, Rotations and Velocity before Sound; remote boards only get Sound.
 * Collision and trigger callbacks keep counters keyed by physic-material name prefixes, and those
 * counters decide ground contact, ramp forces and audio. Grinding is a two-step state in
 * railingStep that AttachRail begins and ResetRail or DetachRail ends, with attach changes sent to
 * the synchronizer in multiplayer. Turning eases rot3dnow toward the target rot3d at a capped rate
 * per step.
 */
using System;
using UnityEngine;

public class Skateboard : MonoBehaviour {
	public Game game;
	public Stick skater;

	public Transform mesh; // Visuals only
	public Transform deck; //Funbox, trick and control boer

	public Transform shadow;
	public ParticleSystem dustParticles;
	public ParticleSystem railSparks;
	public ParticleSystem switchBoardParticles;
	public TrailRenderer trail;

	/// <summary>
	/// This class only adds Game.deltaTime to it each FixedUpdate; it is never reset here.
	/// </summary>
	public float timer=0; //Generic timer for low-framerate events
	public float timerSlowdown=0;
	/// <summary>
	/// Time since the last ollie. doOllie and doOllieRampUp set it to 0 and refuse to fire until it
	/// reaches 0.5. Reset sets it to 1 so an ollie is allowed at once. It only grows inside
	/// Velocity, after the early returns for not skating and for run start/end.
	/// </summary>
	public float timerOllie=0;
	/// <summary>
	/// Set to 0 by AttachRail and -1 by ResetRail. Velocity's ground-speed rebuild needs it above
	/// -0.5, so that rebuild pauses for about half a second after leaving a rail.
	/// </summary>
	public float timerGrinding=0;
	/// <summary>
	/// Zeroed on every step where neither this nor the previous step was airborne, so it measures
	/// time since the board was last settled on the ground.
	/// </summary>
	public float timerInAir=0;
	public float timerLastJumpSound=0;
	/// <summary>
	/// Counts down each step. It is armed to 0.2 during a fast fall, and while still positive on
	/// the ground it drives grind audio, sparks and landing skid marks.
	/// </summary>
	public float timerHardLanding = 0;

	/// <summary>
	/// Degrees of yaw; outside the air it is wrapped to [-180, 180] at the start of Rotations.
	/// </summary>
	public float rot3d; // Intended rotation
	/// <summary>
	/// Follows rot3d by at most rot2 per step. It is not wrapped while airborne, so it can pile up
	/// whole turns during spins.
	/// </summary>
	public float rot3dnow; // Actual rotation
	/// <summary>
	/// Read instead of rot3dnow by GetRotationSinceAirStart for remote players; it is not set in
	/// this class.
	/// </summary>
	public float rot3dnowSync;
	/// <summary>
	/// Chosen anew in Rotations each step from the air or ground speed below.
	/// </summary>
	public float rot3dspeed; // Max turn speed
	public float rot3dspeedAir; // Air turn speed
	public float rot3dspeedAirNoTrick; // Air turn speed without trick
	public float rot3dspeedGround; // Ground turn speed
	/// <summary>
	/// Smaller of the two raycast distances from FixedUpdate; 999 when neither ray hits.
	/// </summary>
	public float height;

	/// <summary>
	/// Deck roll in degrees. It grows by one scaled unit per step toward the turn side, is clamped
	/// to ±20, and relaxes back to 0 once the turn finishes.
	/// </summary>
	public float leanover;

	/// <summary>
	/// Counts open collisions per surface type, by physic-material prefix; OnCollisionExit only
	/// decrements while above zero.
	/// </summary>
	public int floorCollide;
	public int rampUpCollide;
	public int railCollide;

	/// <summary>
	/// Trigger overlap counts kept by OnTriggerEnter/OnTriggerExit; exits decrement with no floor
	/// at zero.
	/// </summary>
	public int stabalizeTrigger;
	public int groundContactTrigger;
	public int noCrashTrigger;
	public int airSpeedTrigger;
	public int cameraMoveUpTrigger;
	public int cameraMaxXTrigger;
	public int fallOffCubeTrigger;

	/// <summary>
	/// Five counters, indexed by the digit that follows the 15-character "TutorialTrigger" prefix
	/// of a material name.
	/// </summary>
	public int [] tutorTrigger;

	/// <summary>
	/// Captured on entering the first AirStabalize trigger while rising with pitch under 30
	/// degrees. Otherwise it is Vector3.zero, which Velocity treats as "no entry point".
	/// </summary>
	public Vector3 stabalizeEntryPoint;

	public Vector3 currentVelocity;
	public Vector3 lastVelocity;
	public Vector3 currentPosition;
	public Vector3 lastPosition;
	public Vector3 lastGroundPosition;

	public float currentSpeed;
	public float currentSpeedXZ;
	public float lastSpeedXZ;
	/// <summary>
	/// Horizontal speeds of the last eight steps, index 0 newest, shifted by one each FixedUpdate.
	/// </summary>
	public float[] lastSpeedsXZ;

	/// <summary>
	/// FixedUpdate divides the velocity by currentSpeed/speedLimit when the previous step's speed
	/// was above this; e.g. speed 30 gives a divisor of 1.2.
	/// </summary>
	public float speedLimit;

	public float maxSpeed;
	public float crashSpeed;
	public float pushPower;
	public float olliePower;
	public float olliePowerLow;
	public float olliePowerRampUp;
	public float ollieTorque;
	public float rampUpPower;
	public float grindingSpeed;
	public bool isGrinding {
		get {
			return attachedRail != null;
		}
	}
	/// <summary>
	/// Uses hysteresis in FixedUpdate; see the inAir assignment there.
	/// </summary>
	public bool inAir;
	public bool inAirPrev;

	public bool edgeHelp;
	/// <summary>
	/// Counts consecutive edge-help steps in Velocity; at 1 or more, no further help is given until
	/// the speed drop ends.
	/// </summary>
	public int edgeHelpTrys=0;

	/// <summary>
	/// Yaw captured in Rotations on the first airborne step; GetRotationSinceAirStart measures from
	/// it.
	/// </summary>
	public float inAirStartRot3d;

	/// <summary>
	/// True while the board's up axis is within about 53 degrees of world up (dot product above
	/// 0.6).
	/// </summary>
	public bool horizontal;
	public bool doingBackflip;

	public Rigidbody rigid;

	public GameObject colliderDeck;
	public GameObject colliderWheels;

	public RailController attachedRail;
	public RailController lastAttachedRail;
	/// <summary>
	/// 1 while approaching the rail and 2 once over it; Grinding branches on it and passes
	/// railingStep&gt;1 to NextPosition.
	/// </summary>
	public int railingStep;
	/// <summary>
	/// Velocity at attach time. During step 1 with a trick active, the horizontal velocity is held
	/// at this value.
	/// </summary>
	public Vector3 railStartVelocity;

	public SkateboardDefinition currentBoard;

	public GameObject lastTouchedRamp;

	public PhotonView photonView;
	public GameSynchronizer gameSynchronizer;

	/// <summary>
	/// Set when no "Global" object exists at Awake. It blocks Start, Update, FixedUpdate and
	/// SwitchToSkateboard, since rigid and game stay unassigned.
	/// </summary>
	bool invalid = false;

	public int skateboardIndex;

	/// <summary>
	/// -1 means no board has been chosen yet; EnsureCorrctRideAudio falls back to this index when
	/// currentBoard is null.
	/// </summary>
	int switchedSkateboardIndex = -1;

	/// <summary>
	/// Gates the trail in Update; set by Reset and cleared by DisableTrails.
	/// </summary>
	bool allowTrails;

	public bool isHover; 

	float fallOffY = Defs.kFallOffY;

	/// <summary>
	/// Multiplies the push force in doPush; it is not assigned in this class.
	/// </summary>
	public float pushFactor;

	/// <summary>
	/// Taken from the latest AirSpeed trigger entered and left in place on exit; Velocity only
	/// reads it while airSpeedTrigger is above zero.
	/// </summary>
	AirSpeedTrigger airSpeedComponent;

	public AudioClip clipSkateStd;
	public AudioClip clipSkateHover;

	/// <summary>
	/// Velocity's skid logic sets their shouldMark flags through DrawSkidMarks each step for
	/// non-hover boards.
	/// </summary>
	public SkidMark skidMarkRearRight;
	public SkidMark skidMarkRearLeft;

	public void Awake() {
		// Sizes are fixed: five tutorial slots and an eight-step speed history that FixedUpdate
		// shifts by index.
		tutorTrigger = new int[5];
		lastSpeedsXZ = new float[8];
		speedLimit = 25f;

		// photonView is fetched only in multiplayer, so in single player it stays null and is
		// passed as such to GetPlayerState and HasControl.
		if (GameEngineSingleton<NetworkManager>.Instance.IsMultiPlayer (false)) {
			photonView = GetComponent<PhotonView> ();
		}

		// Returning here leaves rigid and game unassigned, so every later entry point checks
		// invalid first.
		if (GameObject.Find ("Global") == null) {
			invalid = true;
			return;
		}
		gameSynchronizer = Global.global.gameSynchronizer;

		rigid = GetComponent<Rigidbody>();
		game = Global.global.game;
	}

	void Start() {
		if (!invalid) {
			int startSkateboardIndex = -1;
			// For networked instances, element 1 of the instantiation data carries the board
			// index. Otherwise -1 makes CreateMesh fall back to the saved selection.
			if (photonView != null && photonView.instantiationData != null && photonView.instantiationData.Length > 1) {
				startSkateboardIndex = (int) photonView.instantiationData [1];
			}
			switchedSkateboardIndex = startSkateboardIndex;
			CreateMesh (startSkateboardIndex);

			// Refreshes the prepare menu once the mesh exists, so an open menu shows the board
			// just built.
			if (Global.global.hud.menuPrepare.IsOpen) {
				Global.global.hud.menuPrepare.UpdatePanelConfiguration ();
			}
		}
	}

	/// <summary>
	/// Scales base constants by the board and character attributes, e.g. attributeMaxSpeed 1.2
	/// gives maxSpeed 13 × 1.2 = 15.6. In multiplayer the ride clip is not applied here.
	/// </summary>
	public void SetAttributes(SkateboardDefinition board, CharacterDefinition character) {
		currentBoard = board;

		maxSpeed = 13.0F * board.attributeMaxSpeed.value;
		crashSpeed = 10.0F;
		pushPower = 24.0F * character.attributeAcceleration.value;
		olliePower = 500.0F * character.attributeOllieJumpHeight.value;
		olliePowerLow = 350.0F * character.attributeOllieJumpHeight.value;
		olliePowerRampUp = 200.0F * character.attributeOllieJumpHeight.value;
		ollieTorque = 50;
		rampUpPower = 30;
		grindingSpeed = 3f;
		rot3dspeedAir = 7.0F;
		rot3dspeedAirNoTrick = 8.0F * currentBoard.attributeRotationAir.value;
		rot3dspeedGround = 5.0F * board.attributeRotationGround.value;
		isHover = board.hover;
		if (!GameEngineSingleton<NetworkManager>.Instance.IsMultiPlayer (false)) {
			ApplyRideAudio (isHover);
		}
	}

	/// <summary>
	/// Swaps the clip on the shared ride source and restarts it; Sound later controls its volume
	/// and pitch.
	/// </summary>
	public void ApplyRideAudio(bool hover) {
		Global.global.game.audioSourceRide.clip = (hover) ? clipSkateHover : clipSkateStd; 
		Global.global.game.audioSourceRide.Play ();
	}

	/// <summary>
	/// Prefers currentBoard and falls back to the switched index; if neither is set, nothing
	/// changes.
	/// </summary>
	public void EnsureCorrctRideAudio() {
		if (currentBoard != null) {
			ApplyRideAudio (currentBoard.hover);
		} else if (switchedSkateboardIndex != -1) {
			SkateboardDefinition board = GetSkateboardDefinition (switchedSkateboardIndex);
			if (board != null) {
				ApplyRideAudio (board.hover);
			}
		}
	}

	/// <summary>
	/// Keeps the target yaw across a reset and sets both rot3d and rot3dnow to it, so no turn is
	/// left pending.
	/// </summary>
	public void Reset() {
		float temp = rot3d;
		Reset (Vector3.zero, 0f);
		rot3d = rot3dnow = temp;
	}

	/// <summary>
	/// A zero resetPosition means "stay where you are". Only a nonzero position teleports the board
	/// and sets yaw.
	/// </summary>
	public void Reset(Vector3 resetPosition, float rotation, bool enableTrails = true) {
		if(resetPosition != Vector3.zero) {
			transform.rotation = Quaternion.Euler(0,rotation,0);
			transform.position = resetPosition;
			rot3d = rot3dnow = rotation;
		} else if(!horizontal || rampUpCollide>0) {
			transform.rotation = Quaternion.Euler(0,(rotation == 0f) ? transform.rotation.eulerAngles.y : rotation, 0);
			transform.position = new Vector3(transform.position.x, transform.position.y+0.625f, transform.position.z);
		}

		currentSpeed = 0f;
		currentSpeedXZ = 0f;
		lastSpeedXZ = 0f;
		// Without a Rigidbody, the speeds are still zeroed but velocity, timers and trail are left
		// untouched.
		if(rigid==null) return;
		rigid.velocity=Vector3.zero;
		rigid.angularVelocity=Vector3.zero;
		timerOllie=1.0F;
		timerHardLanding=0f;
		allowTrails = enableTrails;
		trail.gameObject.SetActive (allowTrails);
	}

	/// <summary>
	/// Subtracts before casting to int, so fractions are dropped, e.g. 400.7 - 10 becomes 390.
	/// Because rot3dnow is not wrapped in air, full spins count.
	/// </summary>
	public float GetRotationSinceAirStart() {
		if(gameSynchronizer.GetPlayerState (photonView) == PlayerState.MultiplayerRemote) {
			return Mathf.Abs ((int)(rot3dnowSync - inAirStartRot3d));
		} else {
			return Mathf.Abs ((int)(rot3dnow - inAirStartRot3d));
		}
	}
		
	public void DisableTrails() {
		allowTrails = false;
		if (trail != null && trail.gameObject != null) {
			trail.gameObject.SetActive (false);
		}
	}

	public void Update() {
		if (!invalid && gameSynchronizer.GetPlayerState (photonView) != PlayerState.MultiplayerRemote) {
			// The trail shows only while allowed, skating, moving faster than 2 (current or last
			// horizontal speed), and outside playback. Remote boards are left as they are.
			trail.gameObject.SetActive (allowTrails && skater.isSkating && (currentSpeed > 2f || lastSpeedXZ > 2f) && !Game.playbackModeActive);
		}
	}

	/// <summary>
	/// Any open collision with ramp, floor or rail counts.
	/// </summary>
	public bool hasGroundContact() {
		return rampUpCollide > 0 || floorCollide > 0 || railCollide > 0;
	}

	/// <summary>
	/// Needs four or more open collisions of one kind, ramp or floor; rail contacts do not count.
	/// </summary>
	public bool hasFullGroundContact() {
		return rampUpCollide >= 4 || floorCollide >= 4;
	}

	public float GetVelocityY() {
		if (rigid != null) {
			return rigid.velocity.y;
		}
		return 0;
	}

	/// <summary>
	/// Order matters. Speeds are snapshotted before fresh values are read, the air state is derived
	/// before any handler runs, and Grinding runs before Rotations and Velocity, which is skipped
	/// while grinding because Grinding owns the velocity then.
	/// </summary>
	public void FixedUpdate() {
		if (invalid || Game.playbackModeActive) {
			return;
		}

		// A watching skater keeps only vertical motion and loses all spin.
		if (skater.isWatching) {
			rigid.velocity = new Vector3 (0, rigid.velocity.y, 0);
			rigid.angularVelocity = Vector3.zero;
		}

		timer += Game.deltaTime;
		timerSlowdown += Game.deltaTime;
		timerGrinding += Game.deltaTime;
		timerInAir += Game.deltaTime;
		timerLastJumpSound += Game.deltaTime;
		timerHardLanding -= Game.deltaTime;

		lastPosition = currentPosition;

		lastVelocity = currentVelocity;
		lastSpeedXZ = currentSpeedXZ;
		// Shifts the history one slot before storing the newest value at index 0.
		for(int i = 7; i>=1; i--) {
			lastSpeedsXZ[i] = lastSpeedsXZ[i-1];
		}
		lastSpeedsXZ[0] = lastSpeedXZ;

		// Compares the previous step's currentSpeed, since the new value is read only below.
		if(currentSpeed>speedLimit)
			rigid.velocity /= currentSpeed/speedLimit;

		currentPosition = rigid.position;
		currentVelocity = rigid.velocity;
		currentSpeed = rigid.velocity.magnitude;
		currentSpeedXZ = new Vector2(rigid.velocity.x,rigid.velocity.z).magnitude;

		// Before the start or from endRun 3 onward the speed reads as 0, which mutes ride audio
		// and leaves doPush at full strength.
		if(game.start == 0  || game.endRun >= 3 ) {
			currentSpeed = 0f;
		}

		//Wheel contact detection
		float atc = 999;
		// One ray goes straight down and one along the board's own down axis. Layer 8 and triggers
		// are ignored, and the shorter distance becomes height.
		float atb = 999;
		RaycastHit atraycastHit;
		if (Physics.Raycast (transform.position, Vector3.down, out atraycastHit, 999f, ~(1 << 8), QueryTriggerInteraction.Ignore)) {
			atc = transform.position.y - atraycastHit.point.y;
		}
		if (Physics.Raycast (transform.position, -transform.up, out atraycastHit, 999f, ~(1 << 8), QueryTriggerInteraction.Ignore)) {
			atb = (transform.position- atraycastHit.point).magnitude;
		}
		height = Mathf.Min (atc, atb);

		inAirPrev=inAir;
		// Hysteresis: a grounded board needs height above 0.3 to take off, while an airborne one
		// stays up until height drops to 0.1. Any contact counter keeps it grounded.
		inAir = !hasGroundContact() && (height > ((!inAir)?0.3f:0.1f));
		doingBackflip = (skater.trick != stateTrick.None && skater.trickDef != null && skater.trickDef.animationState == Stick.AnimationState.TrickBackflip);

		horizontal=Vector3.Dot(transform.up,Vector3.up)>0.6f;
		if(floorCollide>0 && horizontal) {
			// Only floor contacts while upright update the last ground position; ramps and rails
			// do not.
			lastGroundPosition = transform.position;
		}

		// Reset timerInAir when entering ground
		if(!inAir && !inAirPrev) {
			timerInAir =0f;
		}

		// Play landing sound if fast-falling
		if(inAir && horizontal && lastVelocity.y<-11f && lastSpeedXZ>8f) {
			// Re-armed on every airborne, upright step that falls faster than 11 with horizontal
			// speed above 8, so the 0.2 countdown starts from the last such step.
			timerHardLanding = 0.2f;
		}

		// Hoverboard animations
		if(isHover && skater.isSkating && !inAir) {
			// Bobbing runs for remote boards too, since it comes before the remote return.
			AnimHover();
		}

		// Remote boards get sound and visuals only; their motion comes from synchronization.
		if(gameSynchronizer.GetPlayerState(photonView)==PlayerState.MultiplayerRemote) {
			Sound();
			return;
		}

		if (isGrinding) {
			Grinding ();
		}

		if(skater.isSkating) {
			Rotations ();
		}

		if(!isGrinding) {
			Velocity ();
		}

		if(!isHover) {
			DrawSkidMarks ();
		}

		Sound ();
	}

	/// <summary>
	/// Tutorials always use board 0. Index -1 reads the stored "SelectedSkateboard" value.
	/// </summary>
	public SkateboardDefinition GetSkateboardDefinition(int index=-1) {
		GameProfile profile = GameEngineSingleton<GameProfile>.Instance;
		if(game.isTutor) {
			return profile.skateboardDefinitions[0];
		}
		if(index==-1) {
			index = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("SelectedSkateboard");
		}
		return profile.skateboardDefinitions[index];
	}

	/// <summary>
	/// Walks forward with wraparound until it finds an unlocked board. Test boards whose original
	/// is unlocked are passed over, because waiting stays true for them. The result is stored
	/// before the mesh is rebuilt.
	/// </summary>
	public void SwitchToNextSkateboard() {
		GameProfile profile = GameEngineSingleton<GameProfile>.Instance;
		int currentIndex = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("SelectedSkateboard");
		bool waiting = true;

		while(waiting) {
			currentIndex++;
			if(currentIndex>=profile.skateboardDefinitions.Count) {
				currentIndex = 0;
			}
			SkateboardDefinition board = profile.skateboardDefinitions[currentIndex];
			if (!board.IsTestBoardWithUnlockedOriginal ()) {
				waiting = !board.unlocked;
			}
		}

        GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("SelectedSkateboard", currentIndex);

		SwitchToSkateboard (currentIndex);
	}

	/// <summary>
	/// Walks backward with wraparound to the previous unlocked board; unlike the forward search,
	/// test boards are not checked.
	/// </summary>
	public void SwitchToPrevSkateboard() {
		GameProfile profile = GameEngineSingleton<GameProfile>.Instance;
		int currentIndex = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("SelectedSkateboard");
		bool waiting = true;

		while(waiting) {
			currentIndex--;
			if(currentIndex<0) {
				currentIndex = profile.skateboardDefinitions.Count-1;
			}
			waiting = !profile.skateboardDefinitions[currentIndex].unlocked;
		}

        GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("SelectedSkateboard", currentIndex);

		SwitchToSkateboard (currentIndex);
	}

    // Boardswitch
    public void SwitchToSkateboard(int index) {
		// The score sound plays only once the intro has been skipped; particles play either way.
		if (!invalid) {
			
			CreateMesh (index);

			switchBoardParticles.Play ();
			if (gameSynchronizer.isIntroSkipped) {
				AudioSource.PlayClipAtPoint (game.audioClipScoreAdded, Vector3.zero, 1);
			}
			switchedSkateboardIndex = index;
		}
    }

	/// <summary>
	/// Object.Destroy is deferred to the end of the frame, so the child count stays stable while
	/// the loop runs.
	/// </summary>
	void CreateMesh(int index) {
		for(int i=0; i<mesh.childCount; i++) {
			Destroy(mesh.GetChild(i).gameObject);
		}
		skateboardIndex = index;
		// -1 falls back to the profile's saved board index; in tutorials GetSkateboardDefinition
		// still returns board 0.
		if(skateboardIndex==-1) {
			skateboardIndex = GameEngineSingleton<GameProfile>.Instance.GetSelectedBoardIndexSave();
		}
		GameObject skateboardObject = Instantiate( (UnityEngine.GameObject) GetSkateboardDefinition (skateboardIndex).prefabSkateboard, mesh) as GameObject;
		// Only the root of the new board takes this object's layer; its children keep the prefab's
		// layers.
		skateboardObject.layer = gameObject.layer; 

		MeshRenderer skateboardMesh = skateboardObject.GetComponent<MeshRenderer>();
		if(skateboardMesh!=null) {
			skateboardMesh.receiveShadows=false;
		}
		// Centres the new board under mesh regardless of the prefab's own transform.
		skateboardObject.transform.localPosition = Vector3.zero;
		skateboardObject.transform.localRotation =  Quaternion.Euler(0, 0, 0);
	}

	// Generic sounds
	public void Sound() {
		// Only the controlling client drives audio, even when called for remote boards.
		if(!gameSynchronizer.HasControl(photonView)) {
			return;
		}

		// Volume and pitch rise with speed, e.g. speed 10 gives volume 0.55 and pitch 1.3. The
		// ride is muted in air and below 0.05.
		float volume = 0.30f + currentSpeed*0.025f;
		game.audioSourceRide.volume=(!inAir && currentSpeed>=0.05f)?volume:0f;
		game.audioSourceRide.pitch=0.8f+currentSpeed*0.05f;

		// Grind audio and sparks run on a rail without floor contact above speed 3, or on the
		// ground during a hard-landing window.
		if((railCollide>0 && floorCollide==0 && currentSpeed>3f) || (!inAir && timerHardLanding>0f)) {
			if(!game.audioSourceGrind.isPlaying) {
				game.audioSourceGrind.Play();
			}
			game.audioSourceGrind.volume=volume;
			game.audioSourceGrind.pitch=0.8f+currentSpeed*0.05f;
			if(!railSparks.isPlaying) {
				railSparks.Play();
			}
		} else {
			game.audioSourceGrind.Stop();
			railSparks.Stop();
		}

		// Takeoff sound: within 0.2 s of an ollie or inside a stabilise zone. Inside a
		// ground-contact trigger, it also needs an ollie input.
		if(inAir && !inAirPrev && !isGrinding) {
			if(timerOllie<0.2f || stabalizeTrigger>0) {
				if(groundContactTrigger==0 || skater.ollie!=0) {
					// Play jump sound with 0.3 secs cooldown to prevent multiple jumps at a ramp
					if(timerLastJumpSound>0.3f) {
						if(!isHover) {
							Game.PlayRecordableAudioClip(game.audioClipJump,transform.position,1f);
						}
						timerLastJumpSound=0f;
					}
				}
			}
		}
		// Landing sound needs more than 0.3 s aloft, no grind and no ground-contact trigger; it
		// plays at 1.5× the ride volume. Dust is skipped on ramps.
		if(!inAir && inAirPrev && !isGrinding && groundContactTrigger == 0 && timerInAir>0.3f) {
			if(!isHover) {
				Game.PlayRecordableAudioClip(game.audioClipLand,transform.position,volume*1.5f);
			}
			if(rampUpCollide==0) {
				PlayDust();
			}
		}
	}

	public void StopRailSparks() {
		if (railSparks != null) {
			railSparks.Stop();
		}
	}

	// Some common movement functions

	public bool NearMaxSpeed() {
		// True above 90% of maxSpeed, e.g. above 11.7 when maxSpeed is 13.
		return currentSpeed>maxSpeed*0.9f;
	}

	/// <summary>
	/// The push is scaled by (maxSpeed - 0.5·speed)/maxSpeed, full at rest and half at top speed;
	/// e.g. maxSpeed 13 at speed 6.5 gives 0.75. transform.right is the travel direction that
	/// Velocity builds from rot3dnow.
	/// </summary>
	public void doPush(float multiplier=1f) {
		if(currentSpeed<maxSpeed) {
			var forcedirection = transform.right;
			rigid.AddForceAtPosition(forcedirection*pushPower*pushFactor*multiplier*((maxSpeed-currentSpeed*0.5f)/maxSpeed),transform.position);
		}
		timerSlowdown=0f;
	}

	/// <summary>
	/// Cuts velocity by 20% per call in every axis, vertical included.
	/// </summary>
	public void doBrake() {
		rigid.velocity*=0.8f;
	}

	public void doKeepSpeed() {
		if(currentSpeed<maxSpeed) {
			var forcedirection = transform.right;
			// The keep-speed push is 20% of pushPower, scaled by a factor taken from
			// Time.timeScale; no force is added at or above maxSpeed.
			var powerAdjustment = GameEngineMath.ScaleValueInvertedWithSource(Time.timeScale, 0.5f, 1f, 2f, 1f);
			rigid.AddForceAtPosition(forcedirection*pushPower*0.2f * powerAdjustment, transform.position);
		}
		timerSlowdown=0f;
	}

		/// <summary>
		/// With a 0.5 s cooldown, upward velocity × 50 (clamped to [0, maxOllie]) is moved from the
		/// upward force into a forward one. E.g. olliePower 500 and vy 4 give 300 up and 200
		/// forward. Low ollies and falling boards get all force upward.
		/// </summary>
		public void doOllie(bool lowOllie) {
		if(timerOllie<0.5f) return;

		float maxOllie = lowOllie?olliePowerLow:olliePower;
		float boost = lowOllie?0:rigid.velocity.y*50f;
		boost = Mathf.Clamp(boost, 0, maxOllie);
		float boostDirection = maxOllie-boost;
		float powerAdjustment = GameEngineMath.ScaleValueInvertedWithSource(Time.timeScale, 0.5f, 1f, 2f, 1f);
		rigid.AddForceAtPosition(Vector3.up*(boostDirection)*powerAdjustment,transform.position);
		rigid.AddForceAtPosition(transform.right*(boost)*powerAdjustment,transform.position);

		//Ollie-Ausloesung
		timerOllie=0.0f;
	}

	/// <summary>
	/// Fixed upward force that shares doOllie's cooldown and timer.
	/// </summary>
	public void doOllieRampUp() {
		if(timerOllie<0.5f) return;
		rigid.AddForceAtPosition(Vector3.up*olliePowerRampUp,transform.position);
		timerOllie=0.0f;
	}

	// Interactions with rail or rail head
	public void AttachRail(RailController rail) {
		// Re-attaching the same rail is ignored, so the timer and start velocity are not
		// overwritten mid-grind.
		if(rail==attachedRail) {
			return;
		}

		timerGrinding=0;
		railStartVelocity = rigid.velocity;
		attachedRail = rail;
		railingStep=1;

		if (GameEngineSingleton<NetworkManager>.Instance.IsMultiPlayer (false)) {
			if(gameSynchronizer.GetPlayerState(photonView)==PlayerState.MultiplayerMine) {
				gameSynchronizer.SendAttachingRail (true, transform.position);
			}
		}
	}

	/// <summary>
	/// Keeps the rail in lastAttachedRail. The -1 timer delays Velocity's ground rebuild for about
	/// 0.5 s.
	/// </summary>
	public void ResetRail() {
		lastAttachedRail = attachedRail;
		attachedRail = null;
		timerGrinding=-1;

		if (GameEngineSingleton<NetworkManager>.Instance.IsMultiPlayer (false)) {
			if(gameSynchronizer.GetPlayerState(photonView)==PlayerState.MultiplayerMine) {
				gameSynchronizer.SendAttachingRail (false, transform.position);
			}
		}
	}

	/// <summary>
	/// A side exit pops the board 5 up and shifts it ±2 across the rail by the left stick: on x for
	/// rails that are not horizontal, on z for horizontal ones. A plain exit gives a hop of 1.
	/// </summary>
	public void DetachRail(bool detachToSide) {
		if(rigid==null) {
			return;
		}
		if(attachedRail!=null) {
			if(detachToSide) {
				// Apply small X/Z velocity on manual to the side
				rigid.velocity = new Vector3(rigid.velocity.x + (attachedRail.horizontal?0f:(game.joypad.joyL.x<0f)?-2f:2f), 5, rigid.velocity.z + (attachedRail.horizontal?((game.joypad.joyL.y<0)?-2f:2f):0f));
			} else {
				rigid.velocity = new Vector3(rigid.velocity.x, 1, rigid.velocity.z);
			}
		}
		ResetRail();

		// The new target yaw follows the exit velocity, negated to match the yaw convention used
		// in Velocity.
		rot3d = -Mathf.Rad2Deg*Mathf.Atan2(rigid.velocity.z,rigid.velocity.x);
		// Aligns rot3dnow to the transform's yaw by the shortest delta, keeping its unwrapped
		// range.
		rot3dnow = rot3dnow+Mathf.DeltaAngle(rot3dnow, transform.rotation.eulerAngles.y);
	}

	/// <summary>
	/// While a remote board attaches, its colliders are disabled and it is snapped to the sent
	/// position.
	/// </summary>
	public void OpponentAttachingRail(bool attaching, Vector3 position) {
		colliderDeck.SetActive(!attaching);
		colliderWheels.SetActive(!attaching);
		transform.position = position;
	}

	public void Grinding() {
		rigid.angularVelocity=Vector3.zero;

		Vector3 startPosition = transform.position;
		// NextPosition gets the current motion plus whether step 2 is reached; the push vector
		// aims there at the current horizontal speed.
		Vector3 endPosition = attachedRail.NextPosition(transform.position, currentVelocity, currentSpeedXZ, railingStep>1);
		Vector3 pushVector = (endPosition-startPosition).normalized*currentSpeedXZ;

		if(railingStep==1) {
			// During approach, leaving the rail's reach ends the grind.
			if(!attachedRail.isNearRail(transform.position, currentVelocity)) {
				ResetRail();
				return;
			}
			// Once over the rail it advances to step 2 and sends an attaching=false message, then
			// returns without touching velocity.
			if(attachedRail.isOverRail(transform.position)) {
				railingStep++;

				if (GameEngineSingleton<NetworkManager>.Instance.IsMultiPlayer (false)) {
					if(gameSynchronizer.GetPlayerState(photonView)==PlayerState.MultiplayerMine) {
						gameSynchronizer.SendAttachingRail (false, transform.position);
					}
				}
				
				return;
			}
			if(skater.trick != stateTrick.None) {
				// With a trick active, the horizontal velocity is frozen at its attach value.
				rigid.velocity = new Vector3(railStartVelocity.x, rigid.velocity.y, railStartVelocity.z);
			} else {
				float velocityY = rigid.velocity.y;
				float railHeight = attachedRail.GetRailHeight(transform.position);
				// Upward motion is cancelled once the board is more than 0.1 above the rail.
				if(transform.position.y>railHeight+0.1f && velocityY>0) {
					velocityY=0;
				}
				if(attachedRail.horizontal) {
					// The speed along the rail's axis is at least 4 and at most 7.5 in magnitude,
					// e.g. 2.5 becomes 4 and -9 becomes -7.5.
					if(Mathf.Abs(pushVector.z)<4f) {
						pushVector.z = (pushVector.z<0)?-4f:4f;
					}
					rigid.velocity = new Vector3(rigid.velocity.x, velocityY, Mathf.Clamp(pushVector.z, -7.5F, 7.5F));
				} else {
					if(Mathf.Abs(pushVector.x)<4f) {
						pushVector.x = (pushVector.x<0)?-4f:4f;
					}
					rigid.velocity = new Vector3(Mathf.Clamp(pushVector.x, -7.5F, 7.5F), velocityY, rigid.velocity.z);
				}
			}
		} else {
			// Goofy stance is switched on both the skater and the board before sliding.
			if(skater.goofy) {
				skater.SwitchGoofy();
				SwitchGoofy();
			}

			// Without a rail collision, an extra 0.8 downward is added per step to pull the board
			// onto the rail.
			float extraDown = (railCollide>0)?0:-0.8f;
			if(attachedRail.horizontal) {
				// In step 2 the axis set from pushVector gets only a tenth of its value.
				rigid.velocity = new Vector3(rigid.velocity.x, rigid.velocity.y+extraDown, pushVector.z*0.1F);
			} else {
				rigid.velocity = new Vector3(pushVector.x*0.1F, rigid.velocity.y+extraDown, rigid.velocity.z);
			}
			// Damped by 1% per step unless falling faster than 0.05.
			if(rigid.velocity.y>=-0.05f) {
				rigid.velocity *= 0.99f;
			}
			// Yaw follows the slide direction offset by 90 degrees by stance; DeltaAngle keeps
			// rot3d continuous.
			float newRotation = -Mathf.Rad2Deg*Mathf.Atan2(rigid.velocity.z,rigid.velocity.x)+((skater.goofy)?90:-90);
			rot3d+=Mathf.DeltaAngle(rot3d,newRotation);
		}
	}

	/// <summary>
	/// Compares the current speed with history slots 1 and 2, skipping slot 0, which equals
	/// lastSpeedXZ.
	/// </summary>
	public bool StoppedNoEdge() {
		return (currentSpeedXZ<0.1f && lastSpeedsXZ[1]<0.1f && lastSpeedsXZ[2]<0.1f);
	}

	public bool IsGoingUpHalfpipe() {
		return rampUpCollide>0 && IsGoingUpRamp();
	}

	public bool IsGoingUpRamp() {
		return currentVelocity.y > 1f && transform.rotation.eulerAngles.z > 20f;
	}

	public void Velocity() {
		// On the ground for two steps and not just off a rail, velocity is rebuilt from rot3dnow,
		// so the board always moves where it faces. Gravity gets an extra -0.1 × timeScale each
		// step.
		if(!inAir && !inAirPrev && timerGrinding>-0.5f) {
			// Local-only code
			edgeHelp = false;
			float newSpeed = currentSpeedXZ;
			float newVelocityY = rigid.velocity.y-0.1f*Time.timeScale;

			// An edge is assumed when horizontal speed more than halves in one step from above 1
			// while upright and not climbing.
			if(skater.isSkating && horizontal && currentSpeedXZ < lastSpeedXZ*0.5f && lastSpeedXZ>1f && !IsGoingUpRamp()) {
				// Edge detected and player would have been stopped
				if(StoppedNoEdge() || edgeHelpTrys>=1) {
					// Not in motion or no more tries, just let player decelerate normally
					edgeHelp = false;
				} else {
					// Try to keep velocity while moving down the edge on the last frame
					edgeHelp = true;
					// Only one try is allowed until the speed drop clears, which resets the count.
					edgeHelpTrys++;
					newSpeed = lastSpeedXZ;
					newVelocityY = 0.5f;
				}
			} else {
				edgeHelpTrys = 0;
			}
			// 0.0174532924 converts degrees to radians; the (cos, -sin) direction matches
			// transform.right for that yaw.
			rigid.velocity = new Vector3(Mathf.Cos(rot3dnow*0.0174532924F)*newSpeed, newVelocityY, (-Mathf.Sin(rot3dnow*0.0174532924F))*newSpeed);
			if(edgeHelp) {
				// Places the board one 1/60 s step past last step's position at the restored
				// velocity.
				rigid.position = lastPosition + (rigid.velocity/60f);
				currentPosition = rigid.position;
			}
		}

		// Without skating, horizontal velocity is clamped to ±5, rot3dnow tracks the actual yaw,
		// and no forces are applied.
		if(!skater.isSkating) {
			Vector3 tempVelocity=rigid.velocity;
			tempVelocity.x=Mathf.Clamp(tempVelocity.x,-5,5);
			tempVelocity.z=Mathf.Clamp(tempVelocity.z,-5,5);
			rigid.velocity=tempVelocity;
			rot3dnow=rot3dnow+Mathf.DeltaAngle(rot3dnow,transform.rotation.eulerAngles.y);

			return;
		}

		if(game.start ==0  || game.endRun >= 3) {
			return;
		}

		// Pitch folded to 0..180 degrees either way.
		float slopeAngle = Mathf.Abs(Mathf.DeltaAngle(0, transform.rotation.eulerAngles.x));

		// Pipe/Ramp force at slopes
		if(rampUpCollide>0 && currentSpeed>maxSpeed*0.5f) {
			// Climb help: force = rampUpPower - clamp((maxSpeed - speed)·5, 0, rampUpPower). E.g.
			// maxSpeed 13 and speed 10 give 15. More than five stabilise triggers add ten times
			// rampUpPower.
			if(rigid.velocity.y>1f && slopeAngle<30f) {
				// Fight gravity on slopes
				float extraForce = (stabalizeTrigger > 5)?(rampUpPower*10):0;
				float limiter = (maxSpeed-currentSpeed)*5;
				limiter = Mathf.Clamp(limiter, 0, rampUpPower);
				if(Mathf.Abs(rigid.velocity.y)<maxSpeed && !game.exitRamp) {
					rigid.AddForceAtPosition(new Vector3(0,(rampUpPower-limiter+extraForce),0),transform.position);
				}
			}
		}
		// Descending a ramp slope adds downward force plus twice the horizontal velocity.
		if(rampUpCollide>0) {
			if(rigid.velocity.y<-1f && slopeAngle<30f) {
				// Add gravity to fall faster
				// Apply even at max speed to prevent getting glued to the wall
				if(Mathf.Abs(rigid.velocity.y)<maxSpeed) {
					rigid.AddForceAtPosition(new Vector3(rigid.velocity.x*2f,-rampUpPower,rigid.velocity.z*2f),transform.position);
				}
			}
		}

		// Inside a ground-contact zone without an ollie input above half max speed, a downward
		// force is added. Below 1.2 × maxSpeed it also carries the horizontal velocity.
		if(groundContactTrigger>0 && skater.ollie==0 && currentSpeed>maxSpeed*0.5f) {
			// Emulate friction for standing wheels
			if(currentSpeed<maxSpeed*1.2f) {
				rigid.AddForceAtPosition(new Vector3(rigid.velocity.x,-rampUpPower,rigid.velocity.z),transform.position);
			} else {
				rigid.AddForceAtPosition(new Vector3(0,-rampUpPower,0),transform.position);
			}
		}

		// Torque when in Air
		timerOllie+=Game.deltaTime;

		// Everything below runs only in air.
		if(!inAir) {
			return;
		}

		// Zeroed each air step so the rotation comes from the code below, not from physics spin.
		rigid.angularVelocity=Vector3.zero;

		// Rotation for platform ramps while going off the ramp
		if(stabalizeTrigger > 0 && skater.ollie==0 && stabalizeEntryPoint!=Vector3.zero && !game.exitRamp && !horizontal && currentSpeedXZ<5f) {
			// Moves 10% per scaled step toward the entry point's x/z and stops horizontal motion,
			// skipping the rest of the air logic.
			transform.position = Vector3.Lerp(transform.position, new Vector3(stabalizeEntryPoint.x,transform.position.y,stabalizeEntryPoint.z), 0.1f*Game.deltaTimeFactor);
			rigid.velocity=new Vector3(0,rigid.velocity.y,0);
			return;
		}

		Vector3 currentRotation = transform.rotation.eulerAngles;

		//Workaround, use rigid.velocity per ollie!
		if(timerOllie<0.1f) {
			// For the first 0.1 s after an ollie, upward speed is held at least at 5.
			if(rigid.velocity.y<5) {
				rigid.velocity = new Vector3(rigid.velocity.x, 5, rigid.velocity.z);
			}
		} else if(inAir && timerOllie<0.15f && currentRotation.z<20) {
			// Roll torque applies in two windows: before 0.15 s while roll is under 20, then
			// before 0.2 s while roll is under 50.
			rigid.AddTorque(transform.forward*ollieTorque);
		} else if(inAir && timerOllie<0.2f && currentRotation.z<50) {
			rigid.AddTorque(transform.forward*ollieTorque);
		}

		// Manual if nothing was detected to be more stable
		if(timerOllie>0.3f && !doingBackflip) {
			//Reset 3d-Rotation
			if(currentRotation.x>180) currentRotation.x-=360;
			// Angles above 180 become negative so the Lerp takes the short way back to level.
			if(currentRotation.z>180) currentRotation.z-=360;
			// Yaw is taken from rot3dnow so levelling does not undo turning.
			currentRotation.y=rot3dnow;
			//Ease new camera in
			float extraForce = (height<2.5f)?0.1f:0.02f;
			// Eases 10% per scaled step below height 2.5 and 2% above it.
			transform.rotation=Quaternion.Euler(Vector3.Lerp(currentRotation, new Vector3(0, currentRotation.y, 0), extraForce*Game.deltaTimeFactor));
		}

		// Force when moving horizontaly in Air (after ramp)
		if(airSpeedTrigger > 0 && skater.ollie!=0 && timerInAir<0.5f) {
			// Shortly after takeoff from an AirSpeed zone, while rising and mainly moving along
			// one axis above 8, the velocity is steered toward the trigger's target.
			if(rigid.velocity.y>0 && airSpeedComponent!=null) {
				if(airSpeedComponent.targetVelocity.x>0.0f) {
					if(Mathf.Abs(rigid.velocity.x)>8f) {
						if(Mathf.Abs(rigid.velocity.z)<4f) {
							// Switch off easing if target velocity is nearly reached
							float speed = airSpeedComponent.targetVelocity.x;
							float targetHeight = airSpeedComponent.targetVelocity.y;
							// Easing stops once the axis speed reaches the target; height always
							// eases by 20%.
							float ease = (Mathf.Abs(rigid.velocity.x)<speed)?0.2f:0;
							// The sign of the current x is kept, and the z branch below is skipped
							// by the return.
							rigid.velocity = new Vector3(Mathf.Lerp(rigid.velocity.x, (rigid.velocity.x<0)?-speed:speed, ease),
								Mathf.Lerp(rigid.velocity.y, targetHeight, 0.2f),
								rigid.velocity.z);
							return;
						}
					}
				}
				if(airSpeedComponent.targetVelocity.z>0.0f) {
					if(Mathf.Abs(rigid.velocity.z)>8f) {
						if(Mathf.Abs(rigid.velocity.x)<4f) {
							// Switch off easing if target velocity is nearly reached
							float speed = airSpeedComponent.targetVelocity.z;
							float targetHeight = airSpeedComponent.targetVelocity.y;
							// Same rule as the x branch, applied to z.
							float ease = (Mathf.Abs(rigid.velocity.z)<speed)?0.2f:0;

							rigid.velocity = new Vector3(rigid.velocity.x,
								Mathf.Lerp(rigid.velocity.y, targetHeight, 0.2f),
								Mathf.Lerp(rigid.velocity.z, (rigid.velocity.z<0)?-speed:speed, ease));
						}
					}
				}
			}
		}

	}

	/// <summary>
	/// On the ground, rot3d is wrapped to ±180 and rot3dnow is moved by whole turns to within 180
	/// of it, so turns take the short way. In air both stay unwrapped so spins accumulate.
	/// </summary>
	public void Rotations() {

		// Angles
		if(!inAir) {
			while(rot3d>180f) rot3d-=360f;
			while(rot3d<-180f) rot3d+=360f;
			while(Mathf.Abs(rot3dnow-rot3d)>180f && rot3dnow>0f) rot3dnow-=360f;
			while(Mathf.Abs(rot3dnow-rot3d)>180f && rot3dnow<0f) rot3dnow+=360f;
		}

		// Scales the per-step angles below to the frame time.
		float deltaTimeFactor = Game.deltaTimeFactor;

		Vector3 currentRotation = transform.rotation.eulerAngles;


		// In air the turn speed depends on whether a trick is active; the yaw is recorded on
		// takeoff.
		if(inAir) {
			if(skater.trick == stateTrick.None) {
				rot3dspeed = rot3dspeedAirNoTrick;
			} else {
				rot3dspeed = rot3dspeedAir * currentBoard.attributeRotationAir.value;
			}
			if(!inAirPrev) {
				inAirStartRot3d=rot3dnow;
			}
		}

		// Rot2 approximates rot1 -> consantly speed for 360 degree
		float rot2 = rot3dspeed;
		// On the ground: rot2 = groundSpeed·(maxSpeed - 0.1·speed)/maxSpeed, e.g. 0.9× at speed
		// equal to a maxSpeed of 13.
		if(!inAir) {
			// Apply board turn speed on ground
			rot3dspeed = rot3dspeedGround;

			// Less spin at higher speeds
			rot2 = rot3dspeed*(maxSpeed-currentSpeed*0.1F)/maxSpeed;

			// But more stability in steep curves, less spin while landing trick
			if(isGrinding) {
				// Turns twice as fast while grinding and half as fast in landing state 2.
				rot2 *= 2f;
			} else if(skater.land == 2) {
				rot2 *= 0.5f;
			}
		}

		rot2 *= deltaTimeFactor;

		// Kept so the applied world rotation can be limited to this step's change.
		float backupRot3dnow = rot3dnow;

		// Rotate
		if(Mathf.Abs(rot3dnow-rot3d)>=rot2) {
			// During a backflip yaw does not advance, but the lean still does.
			if(!doingBackflip) {
				rot3dnow+=((rot3dnow<rot3d)?rot2:-rot2);
			}
			// Lean
			leanover+=((rot3dnow<rot3d)?-1:1)*deltaTimeFactor;
			// Lean tilts toward the turn by one scaled unit per step, within ±20.
			leanover=Mathf.Clamp(leanover,-20,20);
		} else {
			// Within one step of the target it snaps there, and lean decays by one scaled unit or
			// to 0.
			rot3dnow=rot3d;
			if(leanover<-deltaTimeFactor) {
				leanover+=deltaTimeFactor;
			} else if(leanover>deltaTimeFactor) {
				leanover-=deltaTimeFactor;
			} else {
				leanover=0;
			}
		}

		// In air the transform turns by this step's yaw change, and a backflip adds a roll of rot2
		// about world forward.
		if(inAir && !isGrinding) {
			rigid.maxAngularVelocity = 30f;
			transform.Rotate(Vector3.up, Mathf.Clamp(rot3dnow-backupRot3dnow,-rot2,rot2),Space.World);
			if(doingBackflip) {
				transform.Rotate(Vector3.forward, rot2,Space.World);
			}
		} else if(isGrinding) {
			if(currentRotation.x>180) currentRotation.x-=360;
			if(currentRotation.z>180) currentRotation.z-=360;
			currentRotation.y=rot3dnow;
			// On a rail, pitch and roll ease 10% toward level while yaw follows rot3dnow.
			transform.rotation=Quaternion.Euler(Vector3.Lerp(currentRotation, new Vector3(0, currentRotation.y, 0), 0.1f));
		} else if(horizontal) {
			// Upright on the ground, yaw is set exactly; tilted, it is limited to the ground turn
			// speed.
			transform.Rotate(Vector3.up, Mathf.DeltaAngle(transform.rotation.eulerAngles.y, rot3dnow),Space.World);
		} else {
			transform.Rotate(Vector3.up, Mathf.Clamp(rot3dnow-backupRot3dnow,-rot3dspeedGround,rot3dspeedGround),Space.World);
		}

		//Values to animate:
		deck.localRotation = Quaternion.Euler(leanover, deck.localRotation.eulerAngles.y, deck.localRotation.eulerAngles.z);
	}

	public void PlayDust() {
		dustParticles.transform.position = transform.position;
		dustParticles.Play();
	}

	/// <summary>
	/// Left marks at lean below -2 or above 15, right marks above 2 or below -15, so a strong lean
	/// marks both. Both need full contact and speed above 5; a hard landing in land state 2 marks
	/// both regardless.
	/// </summary>
	private void DrawSkidMarks() {
		bool landingSkid = (skater.land == 2 && timerHardLanding>0);
		skidMarkRearLeft.shouldMark = (hasFullGroundContact() && currentSpeed>5f && ((leanover<-2)||(leanover>15)) || landingSkid);
		skidMarkRearRight.shouldMark = (hasFullGroundContact() && currentSpeed>5f && ((leanover>2)||(leanover<-15)) || landingSkid);
	}

	private void AnimHover() {
		float antigrav=0;
		if(skater.trick==stateTrick.None) {
			// Bobbing of 0.05 at 6 rad/s, about a 1.05 s cycle, paused during tricks; the deck
			// sits 0.1 above the mesh.
			antigrav = Mathf.Sin(Time.timeSinceLevelLoad*6.0f)*0.05f;
		}
		mesh.localPosition=new Vector3(mesh.localPosition.x, antigrav, mesh.localPosition.z);
		deck.localPosition=new Vector3(deck.localPosition.x, antigrav+0.1f, deck.localPosition.z);
	}

	/// <summary>
	/// Negating both x and z scale equals half a turn of the mesh about its local Y.
	/// </summary>
	public void SwitchGoofy() {
		// Switch rotation
		rot3d += 180;
		rot3dnow += 180;
		transform.Rotate(0,180,0);
		// Switch mesh scale
		mesh.localScale = new Vector3(-mesh.localScale.x, mesh.localScale.y, -mesh.localScale.z);
	}

	// Events from collider and trigger
	void OnCollisionEnter(Collision other) {
		// Prefixes are checked in order, so a name matching several counts only once, e.g.
		// "GroundCar" counts as floor.
		if(other.collider.material.name.StartsWith("RampUp")) {
			rampUpCollide++;

		} else if(other.collider.material.name.StartsWith("Ground") || other.collider.material.name.StartsWith("Default")) {
			floorCollide++;

		} else if(other.collider.material.name.StartsWith("Rail")) {
			railCollide++;
		}

		// Shaky objects
		if (other.collider.material.name.StartsWith("GroundCar") && other.transform.parent.GetComponent<Car>() != null) {
			// A car surface also shakes the parent Car component, on top of the floor count.
			other.transform.parent.GetComponent<Car>().Shake();
		}
	}

	/// <summary>
	/// Uses the same prefix order as OnCollisionEnter, and decrements only counters above zero.
	/// </summary>
	void OnCollisionExit(Collision other) {
		if(rampUpCollide>0 && other.collider.material.name.StartsWith("RampUp")) {
			rampUpCollide--;
		}
		else if(floorCollide>0 && (other.collider.material.name.StartsWith("Ground") || other.collider.material.name.StartsWith("Default"))) {
			floorCollide--;
		} else if(railCollide>0 && other.collider.material.name.StartsWith("Rail")) {
			railCollide--;
		}
	}

	/// <summary>
	/// Off when inside a FallOffCube trigger, or when below the fall height, falling faster than
	/// the limit and airborne long enough, all from Defs.
	/// </summary>
	public bool IsOffCube()
	{
		return fallOffCubeTrigger > 0 || (rigid.position.y < Defs.kFallOffY && rigid.velocity.y < Defs.kFallOffSpeedY && timerInAir > Defs.kFallOffAirTime);
	}

	void OnTriggerEnter(Collider other) {
		if (other.material.name.StartsWith ("AirStabalize")) {
			// The entry point is taken only on the first overlapping stabilise trigger.
			if(stabalizeTrigger==0) {
				Vector3 currentRotation = transform.rotation.eulerAngles;
				float newRotation = Mathf.Abs(Mathf.DeltaAngle(0,currentRotation.x));
				if(rigid.velocity.y>0.1f && newRotation<30f) {
					stabalizeEntryPoint = transform.position;
				} else {
					stabalizeEntryPoint = Vector3.zero;
				}
			}
			stabalizeTrigger++;
		} else if (other.material.name.StartsWith ("FallOffCube")) {
			fallOffCubeTrigger++;
		} else if (other.material.name.StartsWith ("GroundContact")) {
			groundContactTrigger++;
		} else if (other.material.name.StartsWith ("NoCrash")) {
			noCrashTrigger++;
		} else if (other.material.name.StartsWith ("CameraMoveUp")) {
			cameraMoveUpTrigger++;
		} else if (other.material.name.StartsWith ("CameraMaxX")) {
			cameraMaxXTrigger++;
		} else if (other.material.name.StartsWith ("AirSpeed")) {
			airSpeedTrigger++;
			// Keeps the trigger's AirSpeedTrigger component for Velocity to read.
			airSpeedComponent = other.transform.GetComponent<AirSpeedTrigger>();
		}

		if (game.isTutor && other.material.name.StartsWith ("TutorialTrigger")) {
			// Reads the single character right after the 15-character prefix as the slot index.
			int tutorTriggerIndex = int.Parse (other.material.name.Substring (15, 1));
			tutorTrigger [tutorTriggerIndex]++;
		}
		// Remote players never activate multipliers here, even while skating.
		bool skating = skater.isSkating;
		if(GameEngineSingleton<NetworkManager>.Instance.IsMultiPlayer(false)) {
			if(gameSynchronizer.GetPlayerState(photonView)==PlayerState.MultiplayerRemote) {
				skating = false;
			}
		}

		if(skating && other.material.name.StartsWith("Multiplier") && other.transform.GetComponent<Multiplier>()!=null) {
			Multiplier mult = other.transform.GetComponent<Multiplier>();
			game.ActivateMultiplier(mult);
		}
	}

	/// <summary>
	/// Mirrors OnTriggerEnter's prefixes; airSpeedComponent is kept.
	/// </summary>
	void OnTriggerExit(Collider other) {
		if (other.material.name.StartsWith ("AirStabalize")) {
			stabalizeTrigger--;
		} else if (other.material.name.StartsWith ("FallOffCube")) {
			fallOffCubeTrigger--;
		} else if (other.material.name.StartsWith ("GroundContact")) {
			groundContactTrigger--;
		} else if (other.material.name.StartsWith ("NoCrash")) {
			noCrashTrigger--;
		} else if (other.material.name.StartsWith ("CameraMoveUp")) {
			cameraMoveUpTrigger--;
		} else if (other.material.name.StartsWith ("CameraMaxX")) {
			cameraMaxXTrigger--;
		} else if (other.material.name.StartsWith ("AirSpeed")) {
			airSpeedTrigger--;
		}

		if (game.isTutor && other.material.name.StartsWith ("TutorialTrigger")) {
			int tutorTriggerIndex = int.Parse (other.material.name.Substring (15, 1));
			tutorTrigger [tutorTriggerIndex]--;
		}

		// Records the parent object of a touched DominationTrigger.
		if(other.material.name.StartsWith("DominationTrigger")) {
			lastTouchedRamp = other.gameObject.transform.parent.gameObject;
		}
	}
}
