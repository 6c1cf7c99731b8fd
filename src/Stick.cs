/*
 * Drives one skater character: it builds the chosen character model, walks or rides it on a
 * skateboard, turns a set of integer state counters into Animator triggers, switches to a ragdoll
 * on crashes and plays yell and impact sounds. Update only toggles the trail and advances sound
 * timers. FixedUpdate advances the timers and then runs either the local Player, Anim and LookAt
 * pipeline or, for a remote multiplayer skater during a match, only the board flip. LateUpdate
 * then places and rotates the body against the board and draws the shadow and arrow. The do*
 * methods clear every counter with resetStats, set one counter and pick an animation state. Anim
 * reads those counters in a fixed priority order and stops at the first one that is nonzero.
 */
using UnityEngine;
using System.Collections;

public class Stick : MonoBehaviour {

	/// <summary>
	/// Each name is used through ToString as an Animator trigger or parameter name, so renaming a
	/// value also renames the trigger it fires. The integer values matter too: the trick field
	/// stores them, and resetTriggers walks the range from 1 to End.
	/// </summary>
	public enum AnimationState {
		/// <summary>
		/// Set by Awake, Reset and EndFaint's Reset so that it matches no real state; the next
		/// SetAnimationState call is therefore never skipped as a repeat.
		/// </summary>
		Unknown = -99,

		/// <summary>
		/// Drives an integer Animator parameter rather than a trigger; SetAnimationState passes the
		/// dance number into it.
		/// </summary>
		DanceAnimation = -2,
		StandUp = -1,

		None = 0,

		Stand,
		Run,
		Walk,
		Stumble,
		ChearJump,

		SkateStandStable,
		SkateStand,
		SkateAir,
		SkatePush,
		OllieDown,
		OllieUp,
		OllieLand,
		OllieAir,
		Grind,

		TrickNosegrab,
		TrickMethod,
		TrickTailgrab,
		TrickStiffy,
		TrickPopShoveIt,
		TrickKickflip,
		TrickHardflip,
		TrickAirChrist,
		TrickAirChristEnd,
		TrickIndy,
		TrickAirwalk,
		TrickAirwalkEnd,
		TrickRocketAir,
		TrickRocketAirEnd,
		TrickBackflip,

		HardLanding,

		/// <summary>
		/// Upper bound for the loop in resetTriggers, so it must stay the last and highest value.
		/// </summary>
		End
	}

	[Header ("Assembling")]
	public Transform visualParts;
	public Transform shadow1;
	public Transform arrow;
	public Transform balanceBack;
	public Transform balanceBar;
	public Transform bodyCollider;

	public Transform cap;
	public Transform IKRightHand;
	public Transform IKLeftHand;
	/// <summary>
	/// Hat pose relative to the head, saved in CreateAnimatedCharacter and restored by ResetCap
	/// whenever the hat goes back on the head.
	/// </summary>
	public Quaternion capLocalRotation;
	public Vector3 capLocalPosition;

	public TrailRenderer trail;

	protected SpriteRenderer spriteRendererArrow;

	public Animator animator;
	public GameEngineAnimatedCharacter animatedCharacter;
	public ParticleSystem switchPlayerParticles;

	public Transform ghostFire;

	[Header ("Configuration")]
	public Game game;
	public Skateboard skateboard;

	public int KI;

	public bool isSkating = false;

	[HideInInspector]
	public bool playbackAnimatorWasEnabled = false;

	public float speed;
	public bool active;
	public bool isWatching = false;
	public bool isGirl = false;
	public bool isGhost = false;
	public bool isSad = false;

	public bool dontRun;
	public bool dontMove;
	public bool dontWalk;

	public bool rotationFixed = false;

	public Vector3 pos3d;
	public Vector3 runTo;
	public Vector2 runDir;

	public Vector3 posShadow;

	public Quaternion rotation;
	public float rot3d, rot3dnow;
	public float rot3dhead;
	public float rot3dspeed;
	public float curSpeed;
	public float lookAtWeight;

	/// <summary>
	/// The counters from here to trick are the state machine read by Anim, and resetStats zeroes
	/// all of them. A nonzero value means that activity is running, and for some counters the
	/// number is its phase.
	/// </summary>
	public int run;
	/// <summary>
	/// 0 means animated, 1 means ragdoll thrown upward with arms lifted, and 2 means ragdoll
	/// weighted down until the faint ends.
	/// </summary>
	public int faint;
	public int standup;
	public int chearJump;
	public int dance;
	public int trip;
	/// <summary>
	/// Compared against timer * 100 in Anim, so a value of 50 ends the wait once timer passes 0.5.
	/// </summary>
	public int waitMs;
	public int chear;
	/// <summary>
	/// 1 means the push has started, 2 means dust and sound have played and the animation is
	/// running out.
	/// </summary>
	public int push;
	/// <summary>
	/// 1 is the crouch (OllieDown), 2 is the pop (OllieUp), and 3 means the pop animation has
	/// finished.
	/// </summary>
	public int ollie;
	/// <summary>
	/// 1 is a normal landing and 2 is a hard landing; each phase waits for its own animation to
	/// end.
	/// </summary>
	public int land;
	/// <summary>
	/// Holds the AnimationState value of the running trick, cast to int, or its end state after
	/// doTrickEnd.
	/// </summary>
	public int trick;

	public TrickDefinition trickDef;
	public bool goofy;

	public bool boardToFeet;
	public bool boardToHand;
	public float boardToFeetYCorrection; // correct board position to feet [in meters]
	/// <summary>
	/// Eased toward boardToFeetYCorrection by 20% of the gap on each Position call, so the board
	/// height changes smoothly between tricks.
	/// </summary>
	public float boardToFeetYCorrectionNow;
	/// <summary>
	/// Rotation per flip for the current trick. A nonzero value makes AnimFlipTrickBoard spin the
	/// board mesh and stops Rotations from aligning the board to the feet.
	/// </summary>
	public Vector3 boardRotation;

	public AudioClip[] clipsYell;
	public AudioClip clipPush;
	/// <summary>
	/// Seconds since the last yell, counted up in CheckYell; no yell can start until it passes
	/// timeBeforeAllowYell.
	/// </summary>
	private float timerLastYell = 0;
	private float timeBeforeAllowYell;
	float IKstartYpos;

	public PhotonView photonView;

	/// <summary>
	/// Advanced by Game.deltaTime in FixedUpdate and reset by resetStats(true) and EndFaint. Faint,
	/// cheer jump, wait and push timing all read it, as does the 0.3 s grace period in
	/// IsAnimationRunning.
	/// </summary>
	public float timer;
	/// <summary>
	/// Measures how long the current trick has run; Anim uses it to end flips after 0.5 s and end
	/// animations at 1.35 s.
	/// </summary>
	public float timerTrick;
	public float life;

	public bool sendNewTrick;

	/// <summary>
	/// Cache of Animator.StringToHash results keyed by state name, filled on first use in getHash.
	/// </summary>
	private Hashtable animationHashes = new Hashtable();

	/// <summary>
	/// Both timers grow in Update and limit how often the body and bone impact sounds can repeat
	/// during a crash.
	/// </summary>
	private float timeSinceCollisionSound = 0f;
	private float timeSinceBoneSound = 0f;

	/// <summary>
	/// Makes sure the owner of a fainted skater sends only one turn-change request per faint; Reset
	/// allows the next one.
	/// </summary>
	private bool canRequestTurnChange = true;

	private string gizmo;
	private Vector3 scaleArrow;

	private Joypad joypad = null;

	/// <summary>
	/// Number of contacts the body collider currently has, not counting Wheel materials or, in the
	/// tutorial, Cone materials.
	/// </summary>
	public int colliding;
	public string lastCollision;
	public AnimationState animationState = AnimationState.Unknown;

	/// <summary>
	/// Set when no object named Global exists; Start, Update, FixedUpdate and LateUpdate then do
	/// nothing.
	/// </summary>
	bool invalid;
	bool allowTrails;

	/// <summary>
	/// Keeps PlayPainSound to one pain sound per Reset.
	/// </summary>
	private bool playedPain = false;

	[Header ("Audio Clips")]
	public AudioClip audioClipPain;
	public AudioClip audioClipPaingirl;
	public AudioClip[] clipsImpactBody;
	public AudioClip[] clipsImpactBone;
	
	public AudioSource audioImpactBody;
	public AudioSource audioImpactBone;

	public GameSynchronizer gameSynchronizer;
	public int skaterIndex = 0;

	
	/// <summary>
	/// The Animator and the arrow's SpriteRenderer are fetched before the Global check, so they are
	/// set even when the skater turns out invalid. photonView is looked up only in multiplayer, and
	/// a null photonView counts as single player everywhere below.
	/// </summary>
	void Awake () {
		animator = GetComponent <Animator>();
		animationState = AnimationState.Unknown;
		spriteRendererArrow = arrow.GetComponent<SpriteRenderer>();

		if ( GameEngineSingleton<NetworkManager>.Instance.IsMultiPlayer(false) ) {
			photonView = GetComponent<PhotonView>();
		}

		if ( GameObject.Find("Global") == null ) {
			invalid = true;
			return;
		}
		
		// game and joypad are used all through the class, which is why their absence marks the
		// skater as invalid.
		this.gameSynchronizer = Global.global.gameSynchronizer;
		this.game = Global.global.game;
		this.joypad = this.game.joypad;
	}
	
	void Start() {

		if ( invalid ) {
			return;
		}

		this.scaleArrow = arrow.transform.localScale;

		var gameProfile = GameEngineSingleton<GameProfile>.Instance;

		// The first element of the network instantiation data picks the character for a networked
		// skater. Otherwise -1 falls back to the stored selection in CreateAnimatedCharacter.
		int index = -1;
		if ( photonView != null ) {
			if( photonView.instantiationData != null ) {
				if( photonView.instantiationData.Length > 0 ) {
					index = (int)photonView.instantiationData [0];
				}
			}
		}
		
		CreateAnimatedCharacter( index );

		var ragdollBodyParts = this.animatedCharacter.ragdollBodyParts;
		// Each ragdoll body part gets physics and its collider switched on and a
		// CollisionForwarder added. Continuous dynamic detection lowers the chance that
		// fast-moving limbs pass through thin geometry.
		foreach ( Rigidbody rigidbody in ragdollBodyParts ) 	{
			if (rigidbody != null) {
				rigidbody.isKinematic = false;
				Collider collider = rigidbody.GetComponent<Collider>();
				if (collider != null) {
					collider.enabled = true;
					rigidbody.gameObject.AddComponent<CollisionForwarder>();
				}

				Rigidbody rigidbodyComponent = rigidbody.GetComponent<Rigidbody>();
				if (rigidbodyComponent != null) {
					rigidbodyComponent.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
				}
			}
		}

		UpdateWatchState();
	}
	
	/// <summary>
	/// A crash is the same thing as a nonzero faint phase, which is also what isPhysics reports.
	/// </summary>
	public bool HasCrashed() {
		return this.faint > 0;
	}

	/// <summary>
	/// Only networked skaters change their state here. The local player's own skater is watched
	/// while they do not have the turn, and the opponent's skater is watched while they do. For
	/// example, if the local player owns this view and hasTurn is false, isWatching becomes true.
	/// </summary>
	public void UpdateWatchState( bool switchTurn = false ) {
		if ( this.photonView == null ) {
			return;
		}

		var localPlayer = GameEngineSingleton<NetworkManager>.Instance.localPlayer;
		if ( localPlayer != null ) {
			bool localPlayerHasTurn = localPlayer.hasTurn;
			bool localPlayerIsOwner = localPlayer.id == this.photonView.ownerId;
			if ( localPlayerIsOwner) {
				isWatching = !localPlayerHasTurn;
			}
			else {
				isWatching = localPlayerHasTurn;
			}
		}
	}

	/// <summary>
	/// Setting runTo to the current position stops any walk, because Anim moves only when the
	/// distance to runTo exceeds 0.1.
	/// </summary>
	public void Reset( bool enableTrails = true) {
		this.runTo = pos3d;
		this.life = 0f;
		this.faint = 0;
		this.playedPain = false;
		// With integer arguments Random.Range excludes the maximum, so the first yell is allowed
		// after 2 seconds.
		this.timeBeforeAllowYell = UnityEngine.Random.Range(2,3);

		// Unknown matches no real state, so the next SetAnimationState is never dropped as a
		// repeat.
		this.animationState = AnimationState.Unknown;

		if ( this.animatedCharacter != null ) {
			animatedCharacter.EnableAnimation();
			this.ResetCap();
		}

		this.ResetCollision();
		this.timeSinceCollisionSound = 0f;
		this.timeSinceBoneSound = 0f;
		this.canRequestTurnChange = true;
		this.sendNewTrick = true;
		this.allowTrails = enableTrails;
		this.trail.gameObject.SetActive( this.allowTrails );
	}

	/// <summary>
	/// The tutorial always uses the first definition. An index of -1 reads the stored
	/// "SelectedAnimatedCharacter" value, and an index outside the list is logged before the
	/// lookup.
	/// </summary>
	public CharacterDefinition GetCharacterDefinition( int index = -1 ) {
		var profile = GameEngineSingleton<GameProfile>.Instance;

		if ( this.game.isTutor ) {
			return profile.characterDefinitions[0];
		}

		if ( index == -1 ) {
			index = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt( "SelectedAnimatedCharacter", 0 );
		}

		if ( index < 0 || index >= profile.characterDefinitions.Count ) {
			Debug.LogError( "Trying to set index: " + index );
		}
		
		return profile.characterDefinitions[ index ];
	}
	
	/// <summary>
	/// Does nothing on an invalid skater. Otherwise it rebuilds the model, stands it up and plays
	/// the switch particles. The score sound plays only once the intro has been skipped.
	/// </summary>
	public void SwitchToAnimatedCharacter( int index ) {
		if ( !this.invalid ) {
			CreateAnimatedCharacter( index );
			doStand();
			this.switchPlayerParticles.Play();
			if ( this.game != null ) {
				if ( this.gameSynchronizer.isIntroSkipped ) {
					AudioSource.PlayClipAtPoint( this.game.audioClipScoreAdded, Vector3.zero, 1f);
				}
			}
		}
	}

	/// <summary>
	/// Steps forward from the stored index, wrapping to 0 past the end and skipping locked
	/// characters. For example, with 5 definitions and 4 stored, it checks 0 next. The chosen index
	/// is saved before the model is rebuilt.
	/// </summary>
	public void SwitchToNextAnimatedCharacter() {
		var profile = GameEngineSingleton<GameProfile>.Instance;
		int index = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt( "SelectedAnimatedCharacter", 0 );
		var findingUnlockedCharacter = true;
		while( findingUnlockedCharacter ) {
			index++;
			if ( index >= profile.characterDefinitions.Count ) {
				index = 0;
			}
			findingUnlockedCharacter = !profile.characterDefinitions[ index ].unlocked;
		}
		
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt( "SelectedAnimatedCharacter", index );
		SwitchToAnimatedCharacter( index );
	}
	
	/// <summary>
	/// Mirror of SwitchToNextAnimatedCharacter: steps backward and wraps from 0 to Count - 1,
	/// skipping locked characters.
	/// </summary>
	public void SwitchToPrevAnimatedCharacter() {
		var profile = GameEngineSingleton<GameProfile>.Instance;
		int index = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt( "SelectedAnimatedCharacter", 0 );
		var findingUnlockedCharacter = true;
		while( findingUnlockedCharacter ) {
			index--;
			if ( index < 0 ) {
				index = profile.characterDefinitions.Count - 1;
			}
			findingUnlockedCharacter = !profile.characterDefinitions[ index ].unlocked;
		}
		
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt( "SelectedAnimatedCharacter", index );
		SwitchToAnimatedCharacter( index );
	}
	
	private void CreateAnimatedCharacter( int index = -1) {

		if ( index == -1 ) {
			index = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt( "SelectedAnimatedCharacter", 0 );
		}

		skaterIndex = index;

		// The cap holder is moved back to the root before the old model is destroyed, so it is not
		// destroyed along with the model's head. Only its children, which are the previous hat,
		// are removed.
		this.cap.parent = this.transform;
		for ( int i = 0; i< this.cap.childCount; i++ ) {
			// Destroy waits until the end of the frame, so the children stay in place while this
			// loop indexes them.
			GameObject.Destroy( this.cap.GetChild(i).gameObject );
		}

		if ( this.animatedCharacter != null ) {
			GameObject.Destroy( this.animatedCharacter.gameObject );
		}
		
		// The root Animator is switched off before the new model is built and then handed to
		// InstantiateCharacter.
		this.animator.enabled = false;
		this.animatedCharacter = this.GetCharacterDefinition( index ).prefabAnimatedCharacter.InstantiateCharacter( this.transform, null, this.transform.position, this.transform.rotation, this.GetComponent<Animator>() );
		
		// Every transform under the skater, including the new model, takes the skater's layer and
		// stops receiving shadows.
		Transform[] results = this.gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform child in results) {
			child.gameObject.layer = this.gameObject.layer;

			var meshRenderer = child.GetComponent<MeshRenderer>();
			if ( meshRenderer != null ) {
				meshRenderer.receiveShadows = false;
			}

			var skinnedMeshRenderer = child.GetComponent<SkinnedMeshRenderer>();
			if ( skinnedMeshRenderer != null ) {
				skinnedMeshRenderer.receiveShadows = false;
			}
		}
		
		this.isGirl = this.GetCharacterDefinition( index ).isGirl;
		
		// The head is searched for the hat under each listed name, in order, and the first match
		// wins.
		Transform capTrans = this.animatedCharacter.bodyHead.transform.Find( "Cap" );
		if( capTrans == null ) {
			capTrans = this.animatedCharacter.bodyHead.transform.Find( "cap" );
		}
		if( capTrans == null ) {
			capTrans = this.animatedCharacter.bodyHead.transform.Find( "Hat" );
		}
		if( capTrans == null ) {
			capTrans = this.animatedCharacter.bodyHead.transform.Find( "hat" );
		}
		
		if( capTrans == null ) {
			capTrans = this.animatedCharacter.bodyHead.transform.Find( "PoliceHat" );	
		}
		
		// A found hat is moved under the cap holder with its original pose saved, so LooseCap can
		// detach it and ResetCap can put it back. Without a hat the holder is hidden.
		if( capTrans != null ) {
			this.cap.gameObject.SetActive(true);
			capLocalRotation = capTrans.localRotation;
			capLocalPosition = capTrans.localPosition;
			capTrans.parent = this.cap;
			capTrans.localPosition = Vector3.zero;
			capTrans.localRotation = Quaternion.Euler( 0f, 0f, 0f );
			this.ResetCap();
		} else {
			this.cap.gameObject.SetActive(false);
		}

		this.isGhost = this.GetCharacterDefinition( index ).isGhost;
		// The ghost fire is pointed at the new head and shown only for ghost characters.
		if ( this.ghostFire != null ) {
			ghostFire.GetComponent<GhostFire>().ghostHead = this.animatedCharacter.bodyHead.transform;
			ghostFire.gameObject.SetActive( this.isGhost );
		}
	}

	public Game globalGame() {
		return this.game;
	}
	
	/// <summary>
	/// A nonzero faint means the ragdoll is in control; most do* methods then refuse to change the
	/// animation.
	/// </summary>
	public bool isPhysics() {
		return this.faint != 0;
	}
	
	public void Update() {

		if ( this.invalid ) {
			return;
		}

		// The trail shows only while trails are allowed, the skater is riding and has not fainted,
		// either board speed is above 2, and playback is off.
		ShowTrail( this.allowTrails && this.isSkating && this.faint == 0 &&
		(this.skateboard.currentSpeed > 2 || this.skateboard.lastSpeedXZ>2) &&
		!Game.playbackModeActive);
		
		timeSinceCollisionSound += Time.deltaTime;
		timeSinceBoneSound += Time.deltaTime;
	}

	void ShowTrail( bool show ) {
		// SetActive is called only when the desired state differs from the current one.
		if (this.trail.gameObject.GetActive() != show) {
			this.trail.gameObject.SetActive( show );
		}
	}

	/// <summary>
	/// Does nothing during playback. Timers advance before the branch, so remote skaters keep
	/// timing too.
	/// </summary>
	public void FixedUpdate() {

		if ( this.invalid || Game.playbackModeActive ) {
			return;
		}

		this.timer += Game.deltaTime;
		this.life += Game.deltaTime;
		this.timerTrick += Game.deltaTime;

		// A remote skater during a match only works out isSkating from its faint state and whether
		// both players have finished, then replays the board flip. Everything else arrives from
		// the network.
		if ( this.gameSynchronizer.GetPlayerState(this.photonView) == PlayerState.MultiplayerRemote &&
		    gameSynchronizer.isMatchRunning ) {
			bool gameEnded = GameEngineSingleton<NetworkManager>.Instance.localPlayer.hasFinished && GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.hasFinished;
			isSkating = faint == 0 && !gameEnded;
			this.MultiplayerTrick();
			this.CheckYell();
		}
		else {
			// Local order: body collider first, then the Anim state machine, which can move pos3d
			// and runTo, then LookAt, which turns toward runTo.
			this.Player();
			this.Anim();
			this.LookAt();
			this.CheckYell();
		}
	}

	/// <summary>
	/// Also started by name through Invoke in CheckYell, so renaming it breaks the delayed second
	/// yell. It stops audioImpactBody first because yells and body impacts share that source.
	/// </summary>
	void PlayYell()
	{
		audioImpactBody.Stop();
		audioImpactBody.volume = 0.9f;
		audioImpactBody.pitch = Random.Range(0.9f, 1.1f);
		
		var randomIndex = Random.Range( 0, clipsYell.Length);
		audioImpactBody.PlayOneShot(clipsYell[randomIndex]);

		// Integer Random.Range excludes the maximum, so the next yell may come after 2 or 3
		// seconds.
		timeBeforeAllowYell = UnityEngine.Random.Range(2,4);
		timerLastYell = 0;
	}

	/// <summary>
	/// In single player, and in any multiplayer state other than the two checked, yelling is
	/// allowed. Otherwise the player whose skater this is must have the turn.
	/// </summary>
	private bool PlayerStateAllowsYell() {
		bool ret = true;
		if ( GameEngineSingleton<NetworkManager>.Instance.IsMultiPlayer(false) ) {
			switch( this.gameSynchronizer.GetPlayerState(photonView) ) {
			case PlayerState.MultiplayerMine:
				ret = GameEngineSingleton<NetworkManager>.Instance.localPlayer.hasTurn;
				break;
			case PlayerState.MultiplayerRemote:
				ret = GameEngineSingleton<NetworkManager>.Instance.opponentPlayer != null && GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.hasTurn;
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Girl and ghost characters never yell, and neither does a skater who is not riding.
	/// </summary>
	private void CheckYell()
	{
		if ( this.isGirl || this.isGhost || !this.isSkating )
		{
			return;
		}

		timerLastYell += Time.deltaTime;
		// After the cooldown each FixedUpdate has a 1 in 20 chance, because integer
		// Random.Range(0, 20) returns 0 to 19.
		if (timerLastYell > timeBeforeAllowYell && skateboard != null && UnityEngine.Random.Range(0, 20) == 1) {
			float velocityY = skateboard.GetVelocityY();
			// Big air means more than 0.2 s in the air while rising faster than 10. Long air means
			// more than 0.75 s in the air while falling slowly, between -1.5 and 0, and it also
			// needs the turn check.
			bool bigAir = skateboard.timerInAir > 0.2f && velocityY > 10.0f;
			bool longAir = skateboard.timerInAir > 0.75f && velocityY > -1.50f && velocityY < 0.0f;
			if( bigAir || ( longAir && PlayerStateAllowsYell() ) ) {
				this.PlayYell();
				// In 1 of 10 yells a second yell follows 0.3 to 0.6 s later.
				if (UnityEngine.Random.Range(0, 10) == 1) {
					this.Invoke("PlayYell", UnityEngine.Random.Range(0.3f, 0.6f));
				}
			}
		}
	}
	
	/// <summary>
	/// Runs after animation, so Position and Rotations read the bones as posed this frame. Position
	/// must come before Rotations and the shadow drawing.
	/// </summary>
	public void LateUpdate() {
		if ( this.invalid || Game.playbackModeActive ) {
			return;
		}
		this.Position();
		this.Rotations();
		this.DrawShadowsArrows();
	}
		
	/// <summary>
	/// The body collider is on only while this skater is active.
	/// </summary>
	public void Player() {
		this.SetBodyColliderActive (active);
	}

	public void Position() {

		// A board held by the feet or hand is released once no trick counter is set and the board
		// has landed, the skater has fainted, or the trick animation is over.
		if ( this.boardToFeet || this.boardToHand ) {
			if ( trick == stateTrick.None ) {
				// stop board attached to feet
				if( !this.skateboard.inAir || isPhysics() || !IsAnimationRunning (this.trickDef.animationState) ) {
					this.EndTrick();
					this.doSkateAir();
				}
			}
		}

		if ( this.isSkating ) {
			// While riding, the character root and runTo follow the deck, so Anim computes no walk
			// distance.
			this.pos3d = this.skateboard.deck.position;
			this.transform.position = this.pos3d;
			this.runTo = this.pos3d;
			boardToFeetYCorrectionNow = Mathf.Lerp(boardToFeetYCorrectionNow, boardToFeetYCorrection, 0.2f);

			if( this.boardToHand ) {
				// The board is placed 0.2 below and 0.2 behind the right hand along the mesh axes;
				// for goofy the forward offset flips sign.
				var startPosition = this.animatedCharacter.transformRightHand.position;
				this.skateboard.mesh.position = startPosition
					- skateboard.mesh.up*0.2f
					+ (!this.goofy ? -skateboard.mesh.forward*0.2f : skateboard.mesh.forward*0.2f);
			} else if( this.boardToFeet ) {
				// The board sits midway between the feet, 0.09 plus the eased trick correction
				// below them along the mesh's up axis.
				Vector3 center = Vector3.Lerp(this.animatedCharacter.transformRightFoot.position, this.animatedCharacter.transformLeftFoot.position, 0.5f);
				this.skateboard.mesh.position = center + skateboard.mesh.up * (-0.09f-boardToFeetYCorrectionNow);
			} else {
				this.transform.position = this.pos3d;
			}
		} else {
			// When standing the root sits 0.05 below pos3d. In ragdoll the pelvis drives pos3d
			// instead, so the shadow and a later stand-up use the body's real position.
			if ( !this.animatedCharacter.isRagdoll ) {
				this.transform.position = this.pos3d - new Vector3( 0f, 0.05f, 0f );
			} else {
				this.pos3d = this.animatedCharacter.bodyPelvis.position;
			}
		}
	}
	
	public void Rotations() {

		// Calculate difference between old rotation and new rotation
		while ( Mathf.Abs ( rot3dnow - rot3d ) > 180f && rot3dnow > 0 ) {
			rot3dnow -= 360f;
		}
		while ( Mathf.Abs ( rot3dnow - rot3d ) > 180f && rot3dnow < 0 ) {
			rot3dnow += 360f;
		}
		
		// How fast should we turn need to move with
		float speedMove = rot3dspeed * Game.deltaTimeFactor;
		
		// If character close to new rotation, just set them as rotation
		if ( Mathf.Abs ( rot3dnow - rot3d ) < speedMove ) {
			// With rot3dspeed 10 and a factor of 1, the gap of 20 closes by 10 per call and then
			// snaps exactly onto the target.
			rot3dnow = rot3d;
		} else { // move towards new position with our speed
			rot3dnow += rot3dnow < rot3d ? speedMove : -speedMove;
		}

		if ( this.isSkating ) {
			// ---- position of board+character on ground ------
			this.transform.rotation = skateboard.deck.rotation;
			
			if( this.boardToHand ) {
				// A hand-held board copies the hand rotation and is then flipped 180 degrees about
				// x, in the opposite direction for goofy.
				this.skateboard.mesh.rotation = this.animatedCharacter.transformRightHand.rotation;
				this.skateboard.mesh.Rotate( !this.goofy ? 180f : -180f, 0, 0 );
			} else if ( this.boardToFeet && this.boardRotation == Vector3.zero ) {
				// Only for non-flip tricks: the mesh is turned into the feet frame, eased 10%
				// toward the average foot rotation and turned back.
				this.skateboard.mesh.Rotate( this.goofy ? 90f : -90f, 0, 0 ); // default is facing "character-forward"
				this.skateboard.mesh.rotation = Quaternion.Lerp( skateboard.mesh.rotation, Quaternion.Lerp(this.animatedCharacter.transformRightFoot.rotation, this.animatedCharacter.transformLeftFoot.rotation, 0.5f), 0.1f);
				this.skateboard.mesh.Rotate( !this.goofy ? 90f : -90f, 0, 0 ); // default is facing "character-forward"
			}
		} else {
			if ( !this.animatedCharacter.isRagdoll ) {
				// The +90 offset matches doStandUp, which sets rot3d from the body yaw minus 90.
				this.transform.rotation = Quaternion.Euler( 0f, rot3dnow+90f, 0f );
			}
		}
		
		// Before the game starts, and during the first 0.5 s after it starts, pitch and roll are
		// removed so only yaw remains.
		if( this.game.start==0 || (this.game.start==1 && this.game.life<0.5f) ) {
			this.transform.rotation = Quaternion.Euler( 0f, this.transform.rotation.eulerAngles.y, 0f );
		}
	}

	public void MultiplayerTrick() {
		// Remote copies spin the board using the trick data they received, because Anim does not
		// run for them.
		if ( this.trick != stateTrick.None && this.boardRotation != Vector3.zero ) {
			this.AnimFlipTrickBoard();
		}
	}
	
	/// <summary>
	/// Mirrors the model by negating its z scale and the hat by negating its x scale. ResetCap
	/// reapplies the hat sign from goofy.
	/// </summary>
	public void SwitchGoofy() {
		this.goofy = !this.goofy;
		this.animatedCharacter.transform.localScale = new Vector3( this.animatedCharacter.transform.localScale.x, this.animatedCharacter.transform.localScale.y, -this.animatedCharacter.transform.localScale.z );
		this.cap.localScale = new Vector3( -this.cap.localScale.x, this.cap.localScale.y, this.cap.localScale.z );
	}
	
	public void LookAt() {
		// Height is ignored so the facing angle depends only on the XZ offset to runTo.
		this.runTo.y = 0f;
		var lookAtVector = new Vector3( );
		lookAtVector.Set( this.runTo.x, 0f, this.runTo.z );
		this.SetRot3d( lookAtVector );
	}
	
	public void SetRot3d( Vector3 lookAt ) {
		if ( !this.rotationFixed ) {
			// -57.29578 is -180/π, so atan2 in radians becomes a negated angle in degrees. For a
			// target straight along +z the result is -90, which Rotations turns into a yaw of 0.
			// Nothing changes while rotationFixed is set.
			this.rot3d = -57.29578f * Mathf.Atan2 ( lookAt.z-pos3d.z, lookAt.x-pos3d.x );
		}
	}

	/// <summary>
	/// Shadow and arrow are drawn only for a local skater, or for your own networked skater on your
	/// turn, and only while the board is on the ground. Every other case falls through to the final
	/// line and hides the arrow.
	/// </summary>
	public void DrawShadowsArrows() {
		PlayerState playerState = gameSynchronizer.GetPlayerState(photonView);
		if ( playerState != PlayerState.MultiplayerRemote ) {
			if ( playerState != PlayerState.MultiplayerMine || GameEngineSingleton<NetworkManager>.Instance.localPlayer.hasTurn ) {
				if ( skateboard != null ) {
					if ( !skateboard.inAir ) {
						// The shadow is laid just above ground at y 0.01 under pos3d, and
						// visualParts is moved there as well.
						this.posShadow = pos3d;
						this.posShadow.y = 0.01f;

						// The shadow sprite is shown only while this skater is not active.
						this.shadow1.gameObject.SetActive(!active);
						this.visualParts.position = posShadow;			

						var profile = GameEngineSingleton<GameProfile>.Instance;
						this.spriteRendererArrow.enabled = this.active;
						if ( joypad == null || !this.spriteRendererArrow.enabled ) {
							return;
						}
						
						float arrowRotation = 0f;
						// A moved stick while riding turns the arrow to the stick direction, using
						// the same degree conversion as SetRot3d, and shows it half-transparent
						// grey. Otherwise the arrow stays enabled but fully transparent.
						if ( joypad.joyL.x != 0f || joypad.joyL.y != 0f ) {
							if ( this.isSkating ) {
								arrowRotation = -57.29578f * Mathf.Atan2 ( joypad.joyL.y, joypad.joyL.x );
								this.arrow.rotation = Quaternion.Euler( 90f, arrowRotation, 0f );
								this.arrow.position = this.transform.position + new Vector3( 0f, 0.1f, 0f );
								this.spriteRendererArrow.color = new Color( 0.5f, 0.5f, 0.5f, 0.25f);
								return;
							}
						}
						this.spriteRendererArrow.color = new Color( 0f, 0f, 0f, 0f );
						return;
					}
				}
			}
		}
		this.spriteRendererArrow.enabled = false;
		return;
	}

	// --------- Cap....

	void LooseCap() {
		// The hat becomes a free rigid body under the root. It gets 10% of the pelvis velocity in
		// x and z, 20% in y, and a random spin of up to 10 per axis.
		this.cap.parent = this.transform; // as our "ragdoll root"
		Rigidbody rb = this.cap.GetComponent<Rigidbody>();
		rb.isKinematic = false;
		rb.velocity = new Vector3( this.animatedCharacter.bodyPelvis.velocity.x*0.1f, this.animatedCharacter.bodyPelvis.velocity.y*0.2f, this.animatedCharacter.bodyPelvis.velocity.z*0.1f);
		rb.angularVelocity = new Vector3( Random.value*10f, Random.value*10f, Random.value*10f );
		this.cap.GetComponent<BoxCollider>().enabled = true;
	}

	void ResetCap() {
		// A hat that is active is frozen, put back on the head and given its saved pose. Its x
		// scale sign follows goofy so it stays mirrored like the body.
		if ( this.cap.gameObject.activeSelf ) {
			this.cap.GetComponent<BoxCollider>().enabled = false;
			Rigidbody rb = this.cap.GetComponent<Rigidbody>();
			rb.isKinematic = true;
			this.cap.parent = this.animatedCharacter.bodyHead.transform;
			this.cap.localScale = new Vector3 ( Mathf.Abs(this.cap.localScale.x)*(this.goofy?-1:1), Mathf.Abs(this.cap.localScale.y), Mathf.Abs(this.cap.localScale.z) );
			this.cap.localRotation = this.capLocalRotation;
			this.cap.localPosition = this.capLocalPosition;
		} else {
			this.cap.gameObject.SetActive(false);
		}
	}
	// --------- bodyCollider active....

	public void OnPlayback( bool playbackMode ) {
		// Entering playback saves the Animator's enabled flag and switches it off; leaving
		// playback restores the saved flag.
		if ( playbackMode ) {
			this.playbackAnimatorWasEnabled = GetComponent<Animator>().enabled;
			GetComponent<Animator>().enabled = false;
		}
		else {
			GetComponent<Animator>().enabled = playbackAnimatorWasEnabled;
		}
	}

	public void SetBodyColliderActive( bool active ) {
		// The root rigidbody is kinematic exactly while the collider is off, and turning the
		// collider off clears the contact count.
		this.bodyCollider.gameObject.SetActive( active );
		this.GetComponent<Rigidbody>().isKinematic = !active;
		
		if ( !active ) {
			this.ResetCollision();
		}
	}
	
	public void ResetCollision() {
		this.colliding = 0;
		this.lastCollision = string.Empty;
	}
	
	private void OnCollisionEnter( Collision other ) {
		
		// Wheel contacts never count. Cone contacts are ignored in the tutorial.
		if ( other.collider.material.name.StartsWith("Wheel") ) {
			return;
		}

		if ( this.game.isTutor && other.collider.material.name.StartsWith("Cone") ) {
			return;
		}

		this.colliding += 1;
		this.lastCollision = other.collider.material.name;
	}
	
	private void OnCollisionExit( Collision other ) {
		// Applies the same filters as OnCollisionEnter so every counted enter is matched by one
		// counted exit.
		if ( !other.collider.material.name.StartsWith("Wheel") ) {
			if ( !this.game.isTutor || !other.collider.material.name.StartsWith("Cone") ) {
				this.colliding -= 1;
			}
		}

		// When the count reaches 0 or below, lastCollision is cleared along with it.
		if ( this.colliding <= 0 ) {
			this.ResetCollision();
		}
	}
	
	// --------- Animations (core) ------------------------

	private void PrepareTrick()
	{
		// Rocket air tricks leave the board where it is; every other trick attaches the board to
		// the feet.
		if ( trick != (int) AnimationState.TrickRocketAir &&
			trick != (int) AnimationState.TrickRocketAirEnd ) {
			this.EventBoardToFeet();
		}
	}

	public void EndTrick() {
		// Detaches the board and restores the mesh's local transform. The skateboard's current
		// rotation speed is taken from its air rotation speed, which doTrick sets per trick.
		this.sendNewTrick = true;
		this.boardRotation = Vector3.zero;
		this.boardToFeet = false;
		this.boardToHand = false;
		this.boardToFeetYCorrection = 0f;
		this.skateboard.mesh.localPosition = Vector3.zero;
		this.skateboard.mesh.localRotation = Quaternion.Euler( 0f, 0f, 0f );
		this.skateboard.rot3dspeed = this.skateboard.rot3dspeedAir;

		if ( this.photonView != null ) {
			if ( this.photonView.isMine ) {
				// The owner tells its network counterpart that no trick is running, sending zeros
				// for the trick values.
				this.game.localPlayerSkater.TrickDataCounterpart( 0, 0, false, false, Vector3.zero, this.game.GetActiveMessagePoints() );
			}
		}
		this.game.audioSourceScore.Stop();
	}

	void EventBoardToFeet()
	{
		// These flag setters are read by Position and Rotations on the next LateUpdate.
		this.boardToFeet = true;
	}

	void EventBoardToHand()
	{
		this.boardToHand = true;
	}

	void EventBoardToHandEnd() {
		this.boardToHand = false;
	}
	
	void OnAnimatorIK() {
		
		// Lookat
		float leanover = skateboard.leanover;
		// Head look weight rises by 0.02 per IK pass while riding on the ground, not grinding,
		// faster than 1 and horizontal, falls by 0.02 otherwise, and stays between 0 and 0.5.
		if ( skateboard.currentSpeed > 1 && skateboard.horizontal && !skateboard.inAir &&
		    !skateboard.isGrinding) {
			lookAtWeight += 0.02f;			
		} else {
			lookAtWeight -= 0.02f;
		}
		lookAtWeight = Mathf.Clamp(lookAtWeight,0f,0.5f);
		animator.SetLookAtWeight(lookAtWeight);
		
		float rot3dheadLeftRight = Mathf.DeltaAngle(rot3dhead, skateboard.rot3d);
		float constantDegrees = 10f;
		// The head yaw follows the board yaw only when the two are more than 10 degrees apart. A
		// strong lean moves it a fixed 10 degrees; otherwise it closes 10% of the gap, so a
		// 40-degree gap moves it 4.
		if ( Mathf.Abs(rot3dheadLeftRight) > constantDegrees )
		{
			if ( leanover > 1 ) {
				rot3dhead -= constantDegrees;
			} else if ( leanover < -1) {
				rot3dhead += constantDegrees;
			} else {
				rot3dhead += rot3dheadLeftRight * 0.1f;
			}
		}
		// 0.017453292 is π/180. The look target is 500 units away in the head's yaw direction, at
		// the root's height.
		Vector3 lookAt = this.transform.position + new Vector3 ( Mathf.Cos( rot3dhead * 0.017453292f ) * 500f, 0f, -Mathf.Sin( rot3dhead * 0.017453292f ) * 500f );
		animator.SetLookAtPosition ( lookAt );
	}
	
	private int getHash( string anim ) {
		int hash = 0;
		// Hashtable returns null for a missing key, which triggers hashing and caching on first
		// use.
		var state = this.animationHashes[anim];
		if ( state == null ) {
			hash = Animator.StringToHash( anim );
			animationHashes.Add( anim, hash );
		} else {
			hash = (int)state;
		}

		return hash;
	}
	
	private bool IsAnimationRunning( AnimationState state ) {
		// Uses the enum name, which is also the Animator state name.
		return IsAnimationRunning( state.ToString () );
	}
	
	private bool IsAnimationRunning( string anim, bool checkAnimationState = true ) {

		// animation transition after a grind?
		if ( checkAnimationState && !animator.IsInTransition (0) && animationState.ToString () != anim ) {
			return false;
		} 
		
		// During the first 0.3 s after timer resets, the state counts as running so the Animator
		// has time to enter it.
		if ( this.timer < 0.3f ) {
			return true;
		}
		
		return animator.GetCurrentAnimatorStateInfo( 0 ).shortNameHash == this.getHash(anim);
	}

	public bool IsTauntRunning() {
		// Looks for layer 0 states named "Taunt 1" through "Taunt 20".
		int actualHash = animator.GetCurrentAnimatorStateInfo( 0 ).shortNameHash;
		for( int i = 1; i<=20; i++ ) {
			if ( actualHash == getHash( "Taunt " + i.ToString() ) ) {
				return true;
			}
		}
		return false;
	}

	private bool CanResetAnimation( string anim ) {
		// True only once layer 0 has fully entered the named state and is not transitioning.
		return !animator.IsInTransition(0) &&
				animator.GetCurrentAnimatorStateInfo( 0 ).shortNameHash == this.getHash(anim);
	}

	private void resetTriggers() {
		if ( this.animator != null ) {
			// Clears every trigger named after the enum values from Stand up to the one before
			// End, and sets the dance parameter back to 0.
			for( int i = 1; i < (int)AnimationState.End; i++ ) {
				animator.ResetTrigger( ((AnimationState)i).ToString ());
			}
			this.animator.SetInteger( AnimationState.DanceAnimation.ToString(), 0 );
		}
	}
	
	private void SetAnimationState( AnimationState newState, int param = 0 ) {

		// Repeated requests for the same state are dropped, which is why callers such as
		// doSkatePush and the walk/run code set animationState first to force a retrigger.
		if ( this.animationState == newState || this.animator == null ) {
			return; //return when the animation is already in that state
		}
		
		this.animationState = newState;
		this.resetTriggers();
		
		switch (this.animationState) {
		case AnimationState.StandUp:
			// Param 1 chooses the back stand-up and anything else the front one. Play starts it at
			// once instead of waiting for a transition from the trigger.
			if( param == 1 ) {
				animator.SetTrigger( "StandUpBack" );
				animator.Play( "StandUpBack", 0 );
			} else  {
				animator.SetTrigger( "StandUpFront" );
				animator.Play( "StandUpFront", 0 );
			}
			break;
		case AnimationState.DanceAnimation:
			animator.SetInteger ( animationState.ToString(), param );
			break;
		default: // works for most animations
			animator.SetTrigger( animationState.ToString() );
			break;
		}
	}
	
	/// <summary>
	/// Timer is cleared before Reset, which also switches the model back to animation.
	/// </summary>
	public void EndFaint() {
		this.faint = 0;
		this.timer = 0;
		
		this.Reset();
	}
	
	private void Anim() {
		float leftFoot = this.animatedCharacter.transformLeftFoot.position.y;
		float rightFoot = this.animatedCharacter.transformRightFoot.position.y;
		// minH is the negated lowest of the feet and of the head minus 0.3, plus 0.1. For example,
		// feet at -0.2 and 0 with the head at 1.5 give a minimum of -0.2, so minH is 0.3 and the
		// states below lift pos3d by 0.15.
		float head = this.animatedCharacter.bodyHead.position.y - 0.3f;
		float[] lot = { leftFoot, rightFoot, head };
		float minH = -Mathf.Min(lot) + 0.1f;
		float deltaTimeFactor = Game.deltaTimeFactor;
		
		// Ragdoll faint...
		if ( this.faint != 0 ) {
			if ( this.faint == 1 ) {
				// In phase 1 the arms are pushed up while the pelvis rises; the first tick it
				// stops rising, the faint moves to phase 2.
				if ( this.animatedCharacter.bodyPelvis.velocity.y > 0f ) {
					this.animatedCharacter.bodyRightArm.AddForce( 0f, 100f, 0f );
					this.animatedCharacter.bodyLeftArm.AddForce( 0f, 100f, 0f );
				} else {
					this.faint = 2;
				}
			}
			if ( this.faint == 2 ) {
					// Phase 2 adds a constant downward pull on the pelvis and arms each tick so
					// the body settles.
					float force = -1000f; //-1000 = weight
					//bodyPelvis is heaviest body part
					this.animatedCharacter.bodyPelvis.AddForce( 0f, force, 0f );
					
					this.animatedCharacter.bodyRightArm.AddForce( 0f, -100f, 0f );
					this.animatedCharacter.bodyLeftArm.AddForce( 0f, -100f, 0f );
			}
			// faint animation
			if ( this.faint == 2 && this.timer > 2 ) {
				
				// After 2 s in phase 2 the faint ends for single player, outside a running match,
				// and for remote copies. The owner ends it only when the opponent has finished or
				// left or time is up, and tells its counterpart. Otherwise it asks once for a turn
				// change and stays in ragdoll.
				bool stopFainting = false;
				if( this.photonView == null ) {
					stopFainting = true;
				}
				else if ( !this.gameSynchronizer.isMatchRunning ) {
					stopFainting = true;
				}
				else if( this.photonView.isMine ) {
					if ( this.gameSynchronizer.HasOpponentFinishedOrDisconnected() || this.game.time <= 0f ) {
						stopFainting = true;
						GameEngineSingleton<NetworkManager>.Instance.localPlayer.playerSkater.EndFaintCounterpart();
					}
					else {
						if ( this.canRequestTurnChange ) {
							this.gameSynchronizer.RequestTurnChange();
							this.canRequestTurnChange = false;
						}
					}
				}
				else {
					stopFainting = true;
				}
				if ( stopFainting ) {
					this.EndFaint();
				}
			}
			return; // Ignore all animations below
		}
		
		// Hitting anything --> falling animation
		if ( this.trip > 0 ) {
			// The stumble moves on at the previous speed for one tick, then drifts at 0.05 until
			// the Stumble animation ends.
			this.pos3d.x += runDir.x * curSpeed * deltaTimeFactor;
			this.pos3d.z += runDir.y * curSpeed * deltaTimeFactor;
			this.curSpeed = 0.05f;
			
			this.pos3d.y += minH*.5f;
			if ( !IsAnimationRunning(AnimationState.Stumble) ) {
				this.trip = 0;
			}
			return; // Ignore all animations below
		}
		
		// Wait standup
		if ( this.standup != 0 ) {
			this.pos3d.y += minH * .5f;
			// Both stand-up variants are checked because SetAnimationState plays one or the other
			// depending on how the body was lying.
			if ( !IsAnimationRunning("StandUpBack", true) && !IsAnimationRunning("StandUpFront", true) ) {
				this.doStand();
			}
			return; // Ignore all animations below
		}
		
		// Jump..
		if ( this.chearJump != 0 ) {
			//go forward while this animation
			if ( this.timer <= 0.8f ) {
				this.curSpeed = 0.025f;
				this.pos3d.x += runDir.x * curSpeed * deltaTimeFactor;
				this.pos3d.z += runDir.y * curSpeed * deltaTimeFactor;
			}
			// Animation done >>> new
			else if ( !IsAnimationRunning(AnimationState.ChearJump) ) {
				this.doStand();
			}
			return; // Ignore all animations below
		}
		
		// ---- Dance animations ... ---
		if ( this.dance != 0 ) {
			this.pos3d.y += minH*.5f;
			
			// Once the dance state is reached, the integer parameter is cleared so it does not
			// start the dance again.
			if ( CanResetAnimation ("Dancing"+this.dance) ) {
				this.animator.SetInteger ( AnimationState.DanceAnimation.ToString(), 0 );
			}
			
			// Animation done >>> new
			if ( !IsAnimationRunning("Dancing"+this.dance, false) ) {
				// Dances cycle 1, 2, 3 and back to 1. doStand clears dance first so doDance
				// accepts the next one.
				int nextDance = dance + 1;
				if(nextDance >= 4) {
					nextDance = 1;
				}
				this.doStand();
				this.doDance(nextDance);
			}
			return; // Ignore all animations below
		}
		
		// Wait .. from character control
		if ( this.waitMs != 0) {
			if ( this.timer * 100f > this.waitMs ) {
				this.waitMs = 0;
			}
			return; // Ignore all animations below
		}
		
		// Pushing with the board....
		if ( this.push != 0 ) {
			// At 0.4 s into the push the dust and push sound play once; phase 2 then waits for
			// SkatePush to end.
			if ( this.push == 1 && this.timer > 0.4f ) {
				
				this.skateboard.PlayDust();
				this.game.PlayPushSound( this.clipPush );
				
				this.push = 2;
			}
			
			// Animation done
			if ( this.push == 2 && !IsAnimationRunning( AnimationState.SkatePush ) ) {
				this.push = 0;
			}
			return; // Ignore all animations below
		}
		
		if ( this.ollie != 0 ) {
			
			// Only the pop phase moves forward on its own. Phases 1 and 3 hold until another do*
			// call replaces them.
			if ( this.ollie == 2 )
			{
				// Animation done
				if( !IsAnimationRunning( AnimationState.OllieUp ) ) {
					this.ollie = 3;
				}
			}
			return; // Ignore all animations below
		}
		
		if ( this.land == 1 ) {
			
			// Animation done
			if( !IsAnimationRunning( AnimationState.OllieLand ) ) {
				this.doSkateStand( false );
			}
			return; // Ignore all animations below
		}
		
		if ( this.land == 2 ) {
			
			// Animation done
			if( !IsAnimationRunning( AnimationState.HardLanding ) ) {
				this.doSkateStand( false );
			}
			return; // Ignore all animations below
		}
		
		// Ablauf fuer Tricks ...
		if ( this.trick != stateTrick.None ) {
			
			// A flip trick spins the board every tick and ends after 0.5 s of timerTrick.
			if( this.boardRotation != Vector3.zero ) {
				this.AnimFlipTrickBoard();
				
				// do not do any rotations anymore..
				float trickTime = 0.5f;
				if ( this.timerTrick > trickTime ) {
					this.EndTrick();
					doSkateAir();
				}
			} else if ( animationState != trickDef.animationState && trickDef.animationStateTrickEnd != AnimationState.None ) {
				// Trick is playing...
				float trickTime = 0.35f;
				if ( this.timerTrick > 1f + trickTime ) {
					this.EndTrick();
					doSkateAir();
				}
			}
			return; // Ignore all animations below
		}
		
		// ----- Move forward on plane
		
		// Count XZ-Walk direction
		runDir.Set( this.runTo.x - this.pos3d.x, this.runTo.z-this.pos3d.z);
		float howmuch = runDir.magnitude;
		runDir.Normalize();
		
		// ---- Run around
		if( howmuch > 0.1f && !this.dontMove ) {
			this.pos3d.y += minH*.5f;
			float walk_factor = 0.1f;
			
			if( this.dontRun && !this.dontWalk ) {
				// The state is set to Stand when walk or run is not already playing, so
				// SetAnimationState does not drop the request as a repeat.
				if( !IsAnimationRunning(AnimationState.Walk) ) {
					this.animationState = AnimationState.Stand;
				}
				this.SetAnimationState(AnimationState.Walk);
				walk_factor = 0.07f; //siht like walking
			} else {
				if( !IsAnimationRunning(AnimationState.Run) ) {
					this.animationState = AnimationState.Stand;
				}
				this.SetAnimationState( AnimationState.Run );
			}
			
			// Speed eases toward speed * walk_factor by one fifth of the gap per tick. For
			// example, speed 1 while running takes curSpeed 0 to 0.02, then 0.036.
			this.curSpeed = (this.speed * walk_factor + this.curSpeed * 4f)/5f;
			this.pos3d.x += this.runDir.x * this.curSpeed * deltaTimeFactor;
			this.pos3d.z += this.runDir.y * this.curSpeed * deltaTimeFactor;
			// if calc is faster than runTo... just to fix quak
			if( this.curSpeed>howmuch ) {
				this.pos3d.x = this.runTo.x;
				this.pos3d.z= this.runTo.z;
			}
			this.doRun();
			return; // Ignore all animations below
		}
			
		// ---- Look around...
		
		if ( this.isSkating ) {
			if( this.game.skateboard.isGrinding ) {
				this.doGrind();
			}
			else if( this.game.skateboard.inAir ) {
				this.doSkateAir();
			} else {
				// Just after landing the stand pose is not set; the landing animations decide what
				// comes next. A speed under 1 chooses the stable stand.
				if( !this.game.skateboard.inAirPrev ) {
					bool stable = this.game.skateboard.currentSpeed < 1f; //depends on pose. stop = stable, start = not stable pose..
					this.doSkateStand( stable );
				}//else wait...
			}
		} else {
			this.doStand();
		}
		this.run = 0;
		this.curSpeed = 0f; //after running we stop..
	}
	
	public void AnimFlipTrickBoard() {
		float flipTime = 0.5f;
		// One flipTime of 0.5 s turns the board by exactly boardRotation, so an x of 360 gives one
		// full flip in half a second. Goofy reverses the direction.
		float flip = Game.deltaTime * ( 1f/flipTime ) * ( !this.goofy ? 1f : -1f );
		this.skateboard.mesh.transform.Rotate( -this.boardRotation.x * flip, 0, 0, Space.Self);
		// The y part turns around the skateboard's up axis in world space, while the x part turns
		// around the mesh's own x axis.
		this.skateboard.mesh.transform.Rotate( this.skateboard.transform.up, this.boardRotation.y * flip, Space.World);
	}
	
	public void resetStats( bool resetTimer = true ) {
		// Leaving timer alone lets doSkateStand switch poses without restarting the 0.3 s grace
		// period or other timings.
		run = faint = standup = trip = chear = dance = chearJump = waitMs = push = ollie = land = trick = 0;
		if ( resetTimer ) {
			timer = 0;
		}
	}
	
	public bool canRun() {
		// Running is allowed only while active and while no faint, stand-up, cheer jump or stumble
		// is in progress.
		return faint == 0 && standup == 0 && chearJump == 0 && trip == 0 && active;
	}
	
	public void doRun() {
		// Only the first call starts a run, so calling it every tick while moving does not reset
		// timer again.
		if ( !isPhysics() && run == 0 ) {
			resetStats();
			run = 1;
			rot3dspeed = 10f;
		}
	}
	
	public void doChear( int type ) {
		// Type 0 is the cheer jump; any other value is a dance number.
		if ( type == 0 ) {
			this.doChearJump();
		} else {
			this.doDance( type );
		}
	}
	
	public void doDance( int type ) {
		// A request is ignored while any dance is running.
		if ( dance == 0 ) {
			resetStats();
			dance = type;
			SetAnimationState(AnimationState.DanceAnimation, dance);
		}
	}
	
	public void doChearJump() {
		if ( this.chearJump == 0 && !this.isPhysics() && this.canRun() ) {
			this.resetStats();
			this.chearJump = 1;
			// Turns the facing by game.rnd(-180, 180) degrees and sets the direction toward runTo,
			// which the first 0.8 s of the jump follow in Anim.
			this.rot3d += this.game.rnd( -180, 180 );
			this.rot3dspeed = 10f;
			
			//go forward while jump
			this.runDir.Set(this.runTo.x - this.pos3d.x, this.runTo.z-this.pos3d.z );
			this.runDir.Normalize();
			SetAnimationState( AnimationState.ChearJump );
		}
	}
		
	public void doSkating() {
		// Ragdoll state makes doSkateStand do nothing, but isSkating is still set.
		this.doSkateStand( true );
		this.isSkating = true;
	}

	public void PlayPainSound() {
		// Plays only when crash sounds are allowed and no pain sound has played since the last
		// Reset.
		if ( this.CanPlayCrashSounds() && !this.playedPain ) {
			if (!this.isGirl)
				Game.PlayRecordableAudioClip ( this.audioClipPain, Vector3.zero, 1f);
			else
				Game.PlayRecordableAudioClip ( this.audioClipPaingirl, Vector3.zero, 1f);
			this.playedPain = true;
		}
	}

	public void doFaint( bool onSide = false ) {
		// Ignored while already in ragdoll, so a second crash does not restart the throw.
		if ( !this.isPhysics() ) {
			this.resetStats();
			this.faint = 1;
			this.isSkating = false;
			
			if (!this.isGirl)
				Game.PlayRecordableAudioClip ( this.audioClipPain, Vector3.zero, 1f);
			else
				Game.PlayRecordableAudioClip ( this.audioClipPaingirl, Vector3.zero, 1f);

			this.animatedCharacter.EnableRagdoll();
			// but play crash sound..

			this.timeSinceCollisionSound = 0f;
			// Starting at 1.4 s means a bone sound becomes possible 0.1 s after the crash, because
			// the threshold is 1.5 s.
			this.timeSinceBoneSound = 1.4f;
			
			// The pelvis gets the board's XZ velocity, times 1 for a side fall and times 3
			// otherwise, and an upward speed of 30 plus 3 times the board speed. A board speed of
			// 5 gives 45 up.
			if( onSide ) {
				this.animatedCharacter.bodyPelvis.velocity = new Vector3( this.skateboard.lastVelocity.x * 1f, 30f + this.skateboard.lastSpeedXZ*3f, this.skateboard.lastVelocity.z * 1f );
			} else {
				this.animatedCharacter.bodyPelvis.velocity = new Vector3( this.skateboard.lastVelocity.x * 3f, 30f + this.skateboard.lastSpeedXZ*3f, this.skateboard.lastVelocity.z * 3f );
			}

			// The hat comes off in about 75% of crashes.
			if( UnityEngine.Random.value<0.75f ) {
				this.LooseCap();
			}

			if ( this.photonView != null ) {
				if ( this.photonView.isMine ) {
					// The owner sends the pelvis velocity so the remote copy falls the same way
					// through doMultiplayerFaint.
					this.game.localPlayerSkater.FaintCounterpart( this.animatedCharacter.bodyPelvis.velocity );
				}
			}
		}
	}
	
	public void doMultiplayerFaint( Vector3 force ) {
		// Remote version of doFaint: no sounds and no hat loss, and the received velocity is
		// applied to the pelvis unchanged.
		this.resetStats();
		this.faint = 1;
		this.isSkating = false;
		this.animatedCharacter.EnableRagdoll();
		this.animatedCharacter.bodyPelvis.velocity = force;
	}
	
	public void doStandUp() {
		
		// Repeated calls during a stand-up are ignored.
		if ( standup > 0 ) {
			return;
		}
		
		this.resetStats();
		this.standup = 1;
		this.runTo = pos3d;

		//Faint by Slapped
		if ( ! this.animator.enabled ) {
			Quaternion charRotation;
			// A pelvis forward with y at or above 0 counts as lying on the back. The body then
			// faces away from the pelvis up direction, flattened to the ground; face down, it
			// faces along it.
			if ( this.animatedCharacter.bodyPelvis.transform.forward.y >= 0f ) {
				var rotationVector = -this.animatedCharacter.bodyPelvis.transform.up;
				rotationVector.y = 0f;
				charRotation = Quaternion.LookRotation( rotationVector, Vector3.up );
				this.SetAnimationState( AnimationState.StandUp, 1 ); //StandUpBack
			} else {
				var rotationVector = this.animatedCharacter.bodyPelvis.transform.up;
				rotationVector.y = 0f;
				charRotation = Quaternion.LookRotation( rotationVector, Vector3.up );
				this.SetAnimationState( AnimationState.StandUp, 0 ); //StandUpFace
			}

			this.animatedCharacter.transform.rotation = charRotation;
			this.transform.position = this.pos3d;
			// rot3d and rot3dnow are set to the body yaw minus 90 so Rotations, which adds 90,
			// keeps this facing without turning.
			this.rot3d = this.rot3dnow = charRotation.eulerAngles.y - 90f;
			
			this.animatedCharacter.EnableAnimation();
			this.ResetCollision();
		}
	}
	
	// When pushed, first trip and afterwards Faint....
	public void doTrip( bool randomType = true ) {
		// A new stumble starts only when none is running. The target is placed 2 units back
		// against the current walk direction.
		if ( this.trip <= 0 ) {
			this.resetStats();
			float randomTripType = UnityEngine.Random.value;
			if ( !randomType ) {
				randomTripType = 1f;
			}
			this.trip = 1;
			
			this.runTo = new Vector3( pos3d.x - runDir.x*2f, 0f, pos3d.z - runDir.y*2f);
			this.runDir.Set(this.runTo.x - this.pos3d.x, this.runTo.z-this.pos3d.z );
			this.runDir.Normalize();
			
			this.SetAnimationState( AnimationState.Stumble ); //works good...
		}
	}
	
	public void doStand() {
		// Leaves the board, clears every counter and timer, and turns the facing at speed 10.
		this.isSkating = false;
		this.resetStats();
		this.rot3dspeed = 10f;
		this.SetAnimationState( AnimationState.Stand );
	}
	
	public void doSkateStand( bool stable = false ) {
		if ( !this.isPhysics() ) {
			// Passing false keeps timer running across stance changes.
			this.resetStats( false );
			this.SetAnimationState( stable ? AnimationState.SkateStandStable : AnimationState.SkateStand );
		}
	}
	
	public void doSkateAir() {
		if ( !this.isPhysics() ) {
			this.resetStats();
			this.SetAnimationState( AnimationState.SkateAir );
		}
	}
	
	public void doGrind() {
		if ( !this.isPhysics() ) {
			resetStats();
			this.SetAnimationState( AnimationState.Grind );
		}
	}
	
	public void doSkatePush() {
		if ( this.push == 0 &&!this.isPhysics() ) {
			this.resetStats();
			this.push = 1;
			// Clearing the state lets the push trigger fire again even if the last state was
			// already SkatePush.
			this.animationState = AnimationState.Unknown; //for clearing setted state before -> needed by SetAnimationState
			
			this.SetAnimationState( AnimationState.SkatePush );
		}
	}
	
	public void doOllieDown() {
		// Each ollie call is guarded only against its own phase, so OllieUp can follow OllieDown
		// directly.
		if ( this.ollie != 1 && !this.isPhysics() ) {
			this.resetStats();
			this.ollie = 1;
			this.SetAnimationState( AnimationState.OllieDown );
		}
	}
	
	public void doOllieUp() {
		if ( this.ollie != 2 && !this.isPhysics() ) {
			this.resetStats();
			this.ollie = 2;
			
			this.SetAnimationState( AnimationState.OllieUp ); //ollieGround
		}
	}
	
	public void doOllieLand( bool hardLanding ) {
		if ( this.land == 0 && !this.isPhysics() ) {
			this.resetStats();
			// The land value remembers which landing animation Anim waits for.
			this.land = (hardLanding ? 2 : 1);
			
			if( hardLanding ) {
				this.SetAnimationState( AnimationState.HardLanding ); //ollieLand
			} else {
				this.SetAnimationState( AnimationState.OllieLand );
			}
		}
	}
	
	public void doOllieAir() {
		if ( !this.isPhysics() ) {
			this.resetStats();
			this.SetAnimationState( AnimationState.OllieAir );
		}
	}
	
	public void doTrick( TrickDefinition trickDefinition ) {
		if ( trickDefinition == null ) {
			return;
		}

		// Ignored for a null definition, for the trick already playing, and while in ragdoll.
		if ( trickDefinition.animationState != this.animationState && !isPhysics() ) {
			resetStats();
			if ( trick == stateTrick.None ) {
				// Reset trick timer..
				this.timerTrick = 0f;
			}
			this.trick = (int)trickDefinition.animationState;
			this.trickDef = trickDefinition;
			// EndTrick clears the previous trick's board attachment and rotation before this
			// trick's values are stored. It runs before the new board rotate speed is set.
			this.EndTrick();
			this.skateboard.rot3dspeedAir = this.trickDef.boardRotateSpeed;

			this.boardToFeetYCorrection = this.trickDef.boardToFeetYCorrection;
			this.boardRotation = trickDef.boardRotation;

			this.PrepareTrick ();

			// The jump sound plays only for tricks that flip the board.
			if( this.boardRotation != Vector3.zero ) {
				Game.PlayRecordableAudioClip ( this.game.audioClipJump, Vector3.zero, 0.5f);
			}

			this.SetAnimationState( trickDefinition.animationState );

			if ( this.photonView != null ) {
				if ( this.photonView.isMine ) {
					// The owner sends the trick number and how the board is held so the remote
					// copy can replay the spin.
					this.game.localPlayerSkater.TrickDataCounterpart( this.trick, this.trickDef.trickNo, this.boardToFeet, this.boardToHand, this.boardRotation, -66666666 );
				}
			}
		}
	}
	
	public void doTrickEnd() {
		//only do it once...
		if ( this.animationState == this.trickDef.animationState && this.trickDef.animationStateTrickEnd != AnimationState.None ) {
			resetStats();
			this.trick = (int)this.trickDef.animationStateTrickEnd;
			// Since 1 is more than 0.5, Anim's flip branch ends on its next tick; other tricks end
			// 0.35 s later.
			this.timerTrick = 1f; //do not process boardRotation anymore
			this.SetAnimationState( this.trickDef.animationStateTrickEnd );
		} else if ( this.animationState != trickDef.animationStateTrickEnd ) {
			this.doSkateAir();
		}
	}
	
	private void PlayImpactBody( float volume = 1f )
	{
		// Volume comes from the impulse mapping in OnChildCollision, and pitch varies by up to
		// 7.5% each way.
		audioImpactBody.volume = volume;
		audioImpactBody.pitch = UnityEngine.Random.Range(0.925f, 1.075f);
		
		var randomIndex = Random.Range(0, clipsImpactBody.Length);
		audioImpactBody.PlayOneShot( clipsImpactBody[randomIndex] );
		
		timeSinceCollisionSound = 0f;
	}
	
	private void PlayImpactBone( int chance )
	{
		// Integer Random.Range(1, 101) gives 1 to 100, so chance is a percentage; 10 means a one
		// in ten chance.
		if ( UnityEngine.Random.Range(1, 101) <= chance ) {
			audioImpactBone.pitch = UnityEngine.Random.Range(0.95f, 1.05f);
			AudioClip randomBoneCrush = clipsImpactBone[UnityEngine.Random.Range(0, clipsImpactBone.Length)];
			audioImpactBone.PlayOneShot( randomBoneCrush );
			
			timeSinceBoneSound = 0f;
		}
	}

	private bool CanPlayCrashSounds() {
		// In single player crash sounds always play. In multiplayer, your own skater makes them
		// only on your turn and the opponent's skater only on theirs.
		if ( !GameEngineSingleton<NetworkManager>.Instance.IsMultiPlayer(false) ) {
			return true;
		}

		if ( photonView.isMine ) {
			return GameEngineSingleton<NetworkManager>.Instance.localPlayer.hasTurn;
		}

		return GameEngineSingleton<NetworkManager>.Instance.opponentPlayer != null && GameEngineSingleton<NetworkManager>.Instance.opponentPlayer.hasTurn;
	}
	
	// OnCollision children... body hit something after a fall!!
	void OnChildCollision( Collision collision )
	{
		// Only ragdoll impacts make sound. Body sounds need an impulse above 2 and at least 0.1 s
		// since the last one; bone sounds need an impulse above 200 and at least 1.5 s since the
		// last.
		if ( this.isPhysics() && this.CanPlayCrashSounds() ) {
			float force = collision.impulse.magnitude;
			if ( timeSinceCollisionSound > 0.1f && force > 2 ) {
				// 2 = min, 10 = max
				// 0.25 = min, 0.80 = max
				float volume = GameEngineMath.ScaleValueWithSourceClamped(force, 2, 10, 0.25f, 0.8f);
				PlayImpactBody(volume);
			}
			
			if ( timeSinceBoneSound > 1.5 && force > 200 ) {
				PlayImpactBone(10);
			}
		}
	}
	
}
