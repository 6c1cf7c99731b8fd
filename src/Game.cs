/*
 * Runs one skateboarding round as a Unity component. Start picks tutorial or timed mode, spawns
 * the local skater either locally or through the network, and sets up the camera, audio and
 * ramp-takeover visuals. On each physics step, updateSkater turns the two sticks into board
 * steering and a JoyDirection history, then hands off to the grinding, in-air or on-ground
 * routine, which picks tricks and grows on-screen Messages. TricksEndSuccess commits points and
 * TrickTextAllTricksFailed drops them; both share currentMessage, comboCount, multiplier and the
 * trick lists. Update starts the round, runs the clock and steps endRun, and gameSynchronizer
 * mirrors events to the opponent.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// One instance drives a level scene. recorder and playbackModeActive are static, so other
/// components can reach them without holding a reference to this object.
/// </summary>
public class Game : MonoBehaviour
{
	/// <summary>
	/// The order matters: value = (int)(angle / 45) in updateSkater, so the eight directions run
	/// around the stick in 45° sectors starting at Down. Center (8) means the stick is at rest and
	/// lies outside every 8-entry table indexed by direction.
	/// </summary>
	public enum JoyDirection
	{
		Down,
		DownLeft,
		Left,
		UpLeft,
		Up,
		UpRight,
		Right,
		DownRight,
		Center
	}

	private Global global;
	private GameProfile pp;
	public static Recorder recorder = null;
	public HUD hud = null;
	public Stick skater = null;
	public Skateboard skateboard = null;
	public ParticleSystem glitter = null;
	public Transform textWinner = null;
	public Transform textYouLost = null;
	public Transform textDraw = null;
	public Transform pokal = null;

	public float time;
	public int start;
	public int end; // 0 = no end, > 0 = end
	public int endRun; // 0 = run, 1 = stop, 2 = wait for stop, 3 = summary
	/// <summary>
	/// -1 means no intro or intro skipped; 0 means the orbiting intro camera is running. Start sets
	/// 0 only when the look-at object exists, and gameStarters will not begin the round until this
	/// is -1.
	/// </summary>
	public int intro;

	/// <summary>
	/// timer is reset whenever a stage starts and drives the intro orbit and the endRun delays.
	/// timerReset only grows while the board moves faster than 6 on XZ without collision, and the
	/// crash tests need it above 1. life counts from round start, and recording waits for 0.5 of
	/// it.
	/// </summary>
	public float timer,
				 timerReset,
				 timerSound,
				 timerTrickSelect,
				 life,
				 nextPush;
	
	public bool isTutor = false;
	public GameMode gameMode;

	public bool isFastGame = false;
	public bool isSeason = false;
	public bool isRecordingSupported = false;

	/// <summary>
	/// MAXX and MAXZ come out as 20 × 2 = 40 units.
	/// </summary>
	public const float HALFX = 20.0f,
					   HALFZ = 20.0f;

	public const float BLOCKX = 2.0f,
					   BLOCKZ = 2.0f;

	public const float MAXX = HALFX * BLOCKX,
					   MAXZ = HALFZ * BLOCKZ;

	public const float HEADY = 1.25f;
	public const float HEAD_R = 0.3f;

	public const int DANCEANIMATIONS = 4;

	/// <summary>
	/// Length of the trick-selection window after takeoff, and also the delay before a held trick
	/// starts scoring. Both uses multiply it by Time.timeScale.
	/// </summary>
	public const float TIMETOSELECTTRICK = 0.3f;

	private float gameTime;
	public Joypad joypad;
	public bool exitRamp = false;

	public PlayerSkater prefabPlayer = null;
	public StartPosition startPositionPlayer1;
	public StartPosition startPositionPlayer2;
	public GameObject startPositionCenter;
	public PlayerSkater localPlayerSkater = null;
	public PlayerSkater opponentPlayerSkater = null;

	public Camera mainCamera;
	public Transform rotateCameraLookAt = null;
	public Camera rotateCamera1 = null;
	public Camera rotateCamera2 = null;
	public int cameraSetting = 0;

	public Messages messages;

	private Material dominationMaterial = null;
	private Material dominationMaterialOpponent = null;
	public bool showOpponentMessages = false;
	private bool sendOpponentStartLog;
	private bool opponentHornPlayed = false;
	private float roundStartTime = 0;
	private float roundStartTimeOffset = 0;
	private Stick winner = null;
	/// <summary>
	/// Random stick values that autoplay holds until its timers run out. updateJoypad writes them
	/// into joypad.joyL and joypad.joyR.
	/// </summary>
	private Vector2 autoPlayL;
	private Vector2 autoPlayR;
	private float autoPlayTimerL = 0;
	private float autoPlayTimerR = 0;
	/// <summary>
	/// Push factor from the previous ground step. updateOnGround compares against it to detect a
	/// sudden stick flick.
	/// </summary>
	private float lastSkateboardPushFactor = 0;
	/// <summary>
	/// Set when the board leaves the end of a rail with no next rail. The next updateOnGround
	/// treats it like a landing, so the grind points get committed or failed.
	/// </summary>
	private bool addGrindScore = false;
	private int scoreAddedCount = 0;
	private int highestScoreTrick = 0;
	private float railDuration;
	private bool playedTutorSlomo = false;

	public JoyDirection joyRdirection;
	private JoyDirection joyRdirectionSelectedTrick;
	private CameraMove cameraMove;
	private RailController[] railControllers;
	private SpawnPointController spawnPointController;

	public bool timerActive = true;

	#region audio
	[Header("Audio Clips")]
	public AudioClip audioClipHorn;
	public AudioClip audioClipCrowdExcite;
	public AudioClip audioClipCrowdGoal;
	public AudioClip audioClipCrowdAuuu;
	public AudioClip audioClipJump;
	public AudioClip audioClipLand;
	public AudioClip audioClipTrickSelected;
	public AudioClip audioClipScoreAdded;
	public AudioClip audioClipGlitterGun;
	public AudioClip audioClipCombo;
	public AudioClip audioClipScoreEffect1;
	public AudioClip audioClipScoreEffect2;
	public AudioClip audioClipMessage;
	public AudioClip audioClipSlomo;
	public AudioSource audioSourceDance;
	public AudioSource audioSourceRide;
	public AudioSource audioSourceGrind;
	public AudioSource audioSourceMisc;
	public AudioSource audioSourceScore;
	public AudioSource audioSourceAir;
	public AudioClip audioClipRampTakeover;
	#endregion

	public static bool playbackModeActive = false;

	#region Multiplayer
	// Multiplayer
	public GameSynchronizer gameSynchronizer = null;
	public GameEngineItemDefinition itemExtraTime;
	public bool usesExtraTime = false;

	#endregion

	public GameEngineValueSecure score;
	private int sticks = 1;

	float zoomIn = 0;
	float moveX = 0;
	float moveZ = 0;
	#region Trick text variables

	TrickDefinition currentTrick = null;
	Message currentMultiplierMessage = null;
	Message currentMessage = null;
	Message currentSubMessage = null;
	
	float trickPointsMultiplier;
	int comboCount;
	int rotationUpdate;
	int trickRotation;

	/// <summary>
	/// Left-stick magnitudes from joypadPushOffsetL to joypadPushMaxL map to push power 0.15–1. The
	/// right stick only counts as a direction above joypadPushOffsetR. Start scales both offsets by
	/// 0.7 on large screens.
	/// </summary>
	float joypadPushOffsetL = 0.2f;
	float joypadPushMaxL = 0.5f;

	float joypadPushOffsetR = 0.6f;

	#endregion

	#region Tutor

	/// <summary>
	/// History of right-stick directions with consecutive duplicates dropped. It is cleared on the
	/// ground, and when the stick is released it holds only Center, so the last two entries
	/// describe the current gesture.
	/// </summary>
	public List<JoyDirection> joyRsequence = new List<JoyDirection>();
	/// <summary>
	/// trickSequence collects trick numbers across a whole combo for the variation bonus.
	/// trickSequenceOneJump holds only the current jump and is emptied by CalcVarationBonus.
	/// </summary>
	List<int> trickSequence = new List<int>(20);
	List<int> trickSequenceOneJump = new List<int>(10);
	List<Multiplier> multipliers = new List<Multiplier>();
	int multiplier = 1;

	const int tutorSteps = 6;
	int tutorStep = 0;
	float tutorTimerPrepare = 0;
	GameObject finger,
			   tutor;
	
	/// <summary>
	/// Indexed 1..tutorSteps by tutorStep; index 0 stays unused.
	/// </summary>
	GameObject[] tutorStepsGO = new GameObject[tutorSteps + 1];
	bool tutorTrigger2Hit,
		 tutorTrigger3Hit,
		 tutorTrickDone,
		 tutorDialogShown,
		 tutorVisible;

	/// <summary>
	/// Starts far above any clock value, so the first whole second reached is sent to the opponent.
	/// </summary>
	private int lastSentTime = 99999999;
	private int lastTutorStep;
	float timerGround;
	bool failed = false;
	#endregion

	#region Properties

	/// <summary>
	/// True from gameStarters setting start until endPeriodAndGame sets end.
	/// </summary>
	public bool isGameRunning
	{
		get
		{
			return start != 0 && end == 0;
		}
	}

	/// <summary>
	/// Input is ignored after the clock ends, before players are ready, while this skater only
	/// watches the opponent's turn, while a menu is open, or while chat is shown.
	/// </summary>
	public bool ignoreControls
	{
		get
		{
			return endRun > 0 || !global.playersReady || skater.isWatching ||
				(global.menuManager.CurrentMenu != null && global.menuManager.CurrentMenu.isActiveAndEnabled) ||
				global.hud.panelChat.gameObject.GetActive();
		}
	}

	/// <summary>
	/// Frame time measured in 60 fps frames: 1 at 60 fps, 2 at 30 fps. Per-frame lerp rates
	/// multiply by it to stay roughly independent of frame rate.
	/// </summary>
	public static float deltaTimeFactor
	{
		get
		{
			return Game.deltaTime * 60.0f;
		}
	}

	public static float deltaTime
	{
		get
		{
			return Time.deltaTime;
		}
	}
	#endregion

	public static void PlayRecordableAudioClip(AudioClip clip, Vector3 pos, float volume = 1f)
	{
		// The clip is stored in the recorder for playback first, so recorder must have been
		// assigned in Start before any call.
		recorder.RecordAudioClip(clip, volume);
		AudioSource.PlayClipAtPoint(clip, Vector3.zero, volume);
	}


	/// <summary>
	/// Undoes the subscriptions made in Start and clears the profile's in-level flag. Tutorial slow
	/// motion changes timeScale and fixedDeltaTime, so those are restored to normal speed here.
	/// </summary>
	public void RemoveDelegates()
	{
		GameEngineAds.OnShowInterstitial -= OnShowInterstitial;
		GameEngineAds.OnHideInterstitial -= OnHideInterstitial;

		GameEngineInput.onControllerConnected -= OnControllerConnected;
		GameEngineInput.onControllerDisconnected -= OnControllerDisconnected;

		pp.startedLevelScene = false;

		if (isTutor)
		{
			Time.timeScale = 1.0f;
			Time.fixedDeltaTime = 1.0f / 60.0f;
		}
	}

	public void OnShowInterstitial()
	{
		// Interstitials pause the game through timeScale, so IsPause reports true while one is
		// shown.
		Time.timeScale = 0.0f;
	}

	public void OnHideInterstitial()
	{
		Time.timeScale = 1.0f;
	}

	#region General

	public void SetDanceMusicVolume(float vol)
	{
		audioSourceDance.volume = vol;
	}

	public static void SetPause(bool pause)
	{
		Time.timeScale = pause ? 0.0f : 1.0f;
	}

	public static bool IsPause()
	{
		// Pause is only the timeScale value, so anything that sets it to 0 also counts as paused
		// for recording and updateTime.
		return Time.timeScale == 0.0f;
	}
	#endregion

	#region Monobehaviour

	void Awake()
	{
		// score is created in Awake so it exists before any Start method touches it. Assets are
		// unloaded and collected here as the level begins.
		score = new GameEngineValueSecure();
		Resources.UnloadUnusedAssets();
		System.GC.Collect();

		global = Global.global;
		gameSynchronizer = global.gameSynchronizer;
		CreateMultiplierList();
	}

	private void CreateMultiplierList()
	{
		// Sorting with MultiplierSorter gives each multiplier a stable index. That index is what
		// SendMultiplier transmits and what ActivateMultiplier(int) looks up, so both sides depend
		// on this order.
		Multiplier[] mps = FindObjectsOfType<Multiplier>();

		multipliers.AddRange(mps);

		IComparer<Multiplier> comparer = new MultiplierSorter();

		multipliers.Sort(comparer);

		for (int i = 0; i < multipliers.Count; i++)
		{
			Multiplier m = multipliers[i];
			m.index = i;
		}
	}



	private void AutoplayDisconnect()
	{
		// Scheduled from Start with Invoke by name, so the method name must stay as it is.
		NetworkManager.Instance.Disconnect();
	}

	void Start()
	{
		pp = GameEngineSingleton<GameProfile>.Instance;

		// Must run before any PlayRecordableAudioClip call, because that static method uses
		// recorder directly.
		recorder = GameObject.Find("Recorder").GetComponent<Recorder>();
		recorder.game = this;

		railControllers = FindObjectsOfType<RailController>();

		spawnPointController = FindObjectOfType<SpawnPointController>();
		// When the found controller sits under another SpawnPointController, the parent is used
		// instead.
		if (spawnPointController.transform.parent.GetComponent<SpawnPointController>() != null)
		{
			spawnPointController = spawnPointController.transform.parent.GetComponent<SpawnPointController>();
		}

		GameEngineSingleton<GameEngine>.Initialize();

		if (!GameEngineSingleton<GameEngineAudio>.Instance.IsBackgroundMusicPlaying())
		{
			GameEngineSingleton<GameEngineAudio>.Instance.SetBackGroundMusicVolume(Defs.kBackgroundVolume);
			GameEngineSingleton<GameEngineAudio>.Instance.PlayBackgroundMusic();
		}

		GameEngineAds.OnShowInterstitial += OnShowInterstitial;
		GameEngineAds.OnHideInterstitial += OnHideInterstitial;

		// Controller connected/disconnected
		GameEngineInput.onControllerConnected += OnControllerConnected;
		GameEngineInput.onControllerDisconnected += OnControllerDisconnected;

		GameEngineSingleton<GameEngine>.Instance.location = "Game";

		// Also true when the scene name marks a tutorial level, whatever mode the profile holds.
		isTutor = pp.selectedGameModeDefinition.gameMode == GameMode.Tutorial || SceneManagerHelper.ActiveSceneName.StartsWith("Level_Tutorial");

		if (pp.selectedGameModeDefinition != null)
		{
			gameMode = pp.selectedGameModeDefinition.gameMode;
		}

		isFastGame = pp.selectedGameModeDefinition.gameMode == GameMode.Training;
		isSeason = !isFastGame;
		isRecordingSupported = false;

		joypad.showButton3 = true;

		GameEngineSingleton<GameProfile>.Instance.SortSkaters();
		GameEngineSingleton<GameProfile>.Instance.SortSkateboards();

		// Both prepare methods fill startPositionPlayer1/2, which the spawn methods below read, so
		// they must run first.
		if (isTutor)
		{
			prepareTutor();
		}
		else
		{
			prepareRun();
		}

		if (!NetworkManager.Instance.IsMultiPlayer())
		{
			StartSingleplayer();
		}
		else
		{
			StartMultiplayer();
		}

		cameraMove = mainCamera.GetComponent<CameraMove>();
		// Places the camera 1.4 times farther up and back than its base offset for the opening
		// view.
		cameraMove.transform.position = new Vector3(0.0f, cameraMove.basePos.y * 1.4f, cameraMove.basePos.z * 1.4f);

		GameEngineSingleton<GameEngineAudio>.Instance.audioListener = GetComponent<AudioListener>();
		GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.volume = 1;
		logText = string.Empty;
		// distance() reads this table, so it has to be built before any distance query.
		InitDistanceTable();

		if (skater != null)
		{
			skater.pos3d = skater.runTo;
			skater.doStand();
		}

		hud.gameObject.SetActive(true);
		hud.ShowStartMenu();

		if (isTutor)
		{
			// Track to activate tutorial reward
			GameEngineSingleton<Items>.Instance.AccountForReward(RewardConditionType.TutorialStarted);

			// Track analytics "tutorial started"
			GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool("OfflineModeTutorialStarted", true);
		}

		hud.SetOpponentTime((int)time);

		float diagonalInch = GameEngineSingleton<GameEngineDevice>.Instance.GetDiagonalSizeInInches();
		if (diagonalInch > 8.5f)
		{
			// ipad pro
			joypadPushOffsetL *= 0.7f;
			joypadPushOffsetR *= 0.7f;
		}

		if (GameEngineSingleton<Autoplay>.Instance.isAutoplayActive)
		{
			// Range(0, 100) on ints yields 0–99, so values 91–99 (a 9% chance) schedule a
			// disconnect within 0–5 seconds.
			if (UnityEngine.Random.Range(0, 100) > 90)
			{
				Invoke("AutoplayDisconnect", UnityEngine.Random.Range(0.0f, 5.0f));
			}
		}

		// cameraSetting starts at 0, so selecting 2 really applies the preset. intro is then 0
		// only if the orbit cameras are found.
		ActivateCameraSetting(2);
		intro = 0;
		GameObject objLookat = GameObject.Find("CameraRotate (Lookat)");
		if (objLookat != null)
		{
			rotateCameraLookAt = objLookat.transform;
			rotateCamera1 = GameObject.Find("CameraRotate (1)").GetComponent<Camera>();
			rotateCamera2 = GameObject.Find("CameraRotate (2)").GetComponent<Camera>();
			rotateCameraLookAt.gameObject.SetActive(false);
			rotateCamera1.gameObject.SetActive(false);
			rotateCamera2.gameObject.SetActive(false);
		}
		else
		{
			intro = -1;
		}

		textWinner.gameObject.SetActive(false);
		textYouLost.gameObject.SetActive(false);
		textDraw.gameObject.SetActive(false);
		pokal.gameObject.SetActive(false);

		// Takeover modes get recoloured ramp materials; other modes have their domination trigger
		// colliders removed.
		bool isDomination = IsTakeOverMode();
		SetDominationMaterials(isDomination);
		if (!isDomination)
		{
			DeactivateDominationTriggers();
		}

		usesExtraTime = false;
		// The extra-time item is consumed asynchronously. Its success callback lengthens both time
		// and gameTime, because the multiplayer clock is computed from gameTime.
		if (NetworkManager.Instance.IsMultiPlayer()  &&  itemExtraTime.RemainingUses() > 0)
		{
			GameEngineSingleton<PlayerAccount>.Instance.ConsumeItem(itemExtraTime.instances[0], () =>
			{
				time += Defs.kExtraTime;
				gameTime += Defs.kExtraTime;

				gameSynchronizer.SendExtraTime ();
				usesExtraTime = true;
			}, (GameEnginePlayerAccountError a) =>
			{
			});
		}
	}

	private void DeactivateDominationTriggers()
	{
		// Turns off trigger mesh colliders whose physics material name starts with "Domination",
		// so ramp-takeover triggers cannot fire outside takeover modes.
		MeshCollider[] arr = (MeshCollider[])FindObjectsOfType(typeof(MeshCollider));

		foreach (MeshCollider mc in arr)
		{
			if (mc.isTrigger && mc.sharedMaterial != null && mc.sharedMaterial.name.StartsWith("Domination"))
			{
				mc.gameObject.SetActive(false);
			}
		}
	}

	private void SetDominationMaterials(bool isDomination)
	{
		// Needs a scene object with a DominationMaterialReplace component; without one both
		// domination materials stay null. In takeover mode, renderers using the placeholder
		// material get the domination material instead. Two tinted copies are then made: blue-ish
		// for the local player, red-ish for the opponent. The unneeded reference is cleared before
		// assets are unloaded.
		GameObject go = GameObject.Find("DominationMaterialReplace");
		if (go != null)
		{
			DominationMaterialReplace dmr = go.GetComponent<DominationMaterialReplace>();
			if (dmr != null)
			{
				if (dmr.materialDomination != null && isDomination)
				{
					if (dmr.materialDominationReplace != null)
					{
						Renderer[] arr = (Renderer[])FindObjectsOfType(typeof(Renderer));
						foreach (Renderer renderer in arr)
						{
							if (renderer.sharedMaterial == dmr.materialDominationReplace)
							{
								renderer.sharedMaterial = dmr.materialDomination;
							}
						}
					}

					dominationMaterial = new Material(dmr.materialDomination);
					dominationMaterial.color = new Color32(103, 215, 255, 255);

					dominationMaterialOpponent = new Material(dmr.materialDomination);
					dominationMaterialOpponent.color = new Color32(251, 131, 131, 255);

				}

				if (isDomination)
				{
					dmr.materialDominationReplace = null;
				}
				else
				{
					dmr.materialDomination = null;
				}

				Resources.UnloadUnusedAssets();
				System.GC.Collect();
			}
		}
	}

	public void StartSingleplayer()
	{
		// Spawned at the origin; InitSkaterAndBoard then moves skater and board onto
		// startPositionPlayer1.
		GameObject newPlayerSkater = (GameObject)GameObject.Instantiate(prefabPlayer.gameObject, Vector3.zero, Quaternion.identity);
		PlayerSkater playerSkater = newPlayerSkater.GetComponent<PlayerSkater>(); 

		newPlayerSkater.name = "Skater";
		playerSkater.startPosition = startPositionPlayer1;

		InitSkaterAndBoard(playerSkater);

		// The camera hovers over this helper before the round starts; in single player it sits at
		// the player's start.
		startPositionCenter = new GameObject("StartPositionCenter");
		startPositionCenter.transform.position = startPositionPlayer1.position;
	}

	public bool StartMultiplayer()
	{
		if (NetworkManager.Instance.IsConnectedAndReady())
		{
			// The master client takes the first start position and the other client the second, so
			// the two skaters never share a spot.
			StartPosition startPosition = NetworkManager.Instance.localPlayer.photonPlayer.IsMasterClient ? startPositionPlayer1 : startPositionPlayer2;

            int selectedCharacterIndex =  GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("SelectedAnimatedCharacter", 0);
            int selectedBoardIndex =  GameEngineSingleton<GameProfile>.Instance.GetSelectedBoardIndexSave(0);

			// Character and board indices travel as instantiation data, so the remote copy can
			// dress the skater the same way.
			GameObject newPlayerSkater = (GameObject)PhotonNetwork.Instantiate(prefabPlayer.gameObject.name, startPosition.position, Quaternion.identity, 0, new object[]{selectedCharacterIndex, selectedBoardIndex});
			PlayerSkater playerSkater = newPlayerSkater.GetComponent<PlayerSkater>();

			newPlayerSkater.name = "Skater_" + PhotonNetwork.playerName;
			playerSkater.startPosition = startPosition;

			InitSkaterAndBoard(playerSkater);

			cameraMove = mainCamera.GetComponent<CameraMove>();
			cameraMove.transform.position = new Vector3(0.0f, cameraMove.basePos.y * 1.4f, cameraMove.basePos.z * 1.4f);

			startPositionCenter = new GameObject("StartPositionCenter");
			// Midpoint between both starts, used as the pre-round camera target.
			startPositionCenter.transform.position = (startPositionPlayer1.position + startPositionPlayer2.position) * 0.5f;

			return true;
		}
		else
		{
			return false;
		}
	}

	public void InitSkaterAndBoard(PlayerSkater playerSkater)
	{
		// Skater and board are linked both ways before Reset, since the reset and pose calls work
		// through those references.
		skater = playerSkater.skater;
		skateboard = playerSkater.skateboard;
		skater.rot3d = 90;
		skater.speed = 1.0f;
		skater.active = true;

		skater.doStand();

		skateboard.skater = skater;
		skater.skateboard = skateboard;

		skater.UpdateWatchState(false);

		skateboard.Reset(playerSkater.startPosition.position, playerSkater.startPosition.rotation);
		skater.pos3d = playerSkater.startPosition.position;
		skater.Reset(false);

		if (skater.isSkating)
		{
			skater.doSkating();
		}
		else
		{
			skater.doSkateStand(false);
		}
	}

    private void UpdateAirSound()
    {
        // The player's board is followed, except in multiplayer while this skater only watches;
        // then the opponent's board is followed, and nothing if it is missing.
        Skateboard skateboardPlayer = skateboard;
        if (NetworkManager.Instance.IsMultiPlayer(true) && skater.isWatching)
        {
            skateboardPlayer = null;
            if (opponentPlayerSkater != null)
            {
                Stick opponentSkater = opponentPlayerSkater.skater;
                if (opponentSkater != null)
                {
                    if (opponentSkater.skateboard != null)
                    {
                        skateboardPlayer = opponentSkater.skateboard;
                    }
                }
            }
        }

        if (skateboardPlayer != null && skater != null)
        {
			// Silent unless the board is in the air with a skating, non-fainted rider; otherwise
			// the target is 0.45 scaled by speed over 0–10. At speed 5 the target is 0.225, and
			// each frame moves the volume 5% of the way toward it.
			float targetVol = !skateboardPlayer.inAir || !skater.isSkating || skater.faint != 0 ? 0.0f : 0.45f;

			float speed = skateboardPlayer.rigid.velocity.magnitude;
			float volSpeedFactor = GameEngineMath.ScaleValueWithSourceClamped(speed, 0.0f, 10.0f, 0, 1f);

			targetVol = targetVol * volSpeedFactor;

			float vol = audioSourceAir.volume * 0.95f + (targetVol * 0.05f);

			audioSourceAir.volume = vol;
			// Pitch rises from 1 at rest to 1.75 at speed 15 and above.
			audioSourceAir.pitch = GameEngineMath.ScaleValueWithSourceClamped(speed, 0.0f, 15.0f, 1.0f, 1.75f);

			if (vol > 0 && !audioSourceAir.isPlaying)
			{
				audioSourceAir.Play();
			}
		}
        else
        {
            audioSourceAir.Stop();
        }
    }

    public void FixedUpdate()
	{
		if (playbackModeActive || skater == null)
		{
			return;
		}

		if (audioSourceScore.isPlaying)
		{
			// The score-count sound climbs in pitch the longer a trick keeps scoring; new messages
			// set it back to 1.
			audioSourceScore.pitch += 0.085f * Time.deltaTime;
		}

        // Tutorial step 1 teaches steering only, so the right stick and jump button are cleared on
        // every step.
        if (tutorStep == 1)
        {
            joypad.joyR = Vector2.zero;
            joypad.ButtonReset(3, false);
        }

		updateSkater();

		if (isTutor)
		{
			updateTutor();
		}
    }

    void Update()
	{
		if (skateboard == null)
		{
			return;
		}

		// Timers advance with scaled time. timerReset only grows at high XZ speed without contact,
		// which keeps the crash tests from firing right after a reset or a slow bump.
		UpdateAirSound();

		timer += Game.deltaTime;
		timerSound += Game.deltaTime;
		life += Game.deltaTime;

		if (skateboard.currentSpeedXZ > 6f && skater.colliding == 0)
		{
			timerReset += Game.deltaTime;
		}

		if (!playbackModeActive)
		{
			gameStarters();

			// In the tutorial the clock and the end sequence stay off until updateTutor sets step
			// 99.
			if (!isTutor || tutorStep == 99)
			{
				updateTime();
				endPeriodAndGame();
			}
		}

		updateJoypad();
	}

	public void LateUpdate()
	{
		// Skipped during playback, when the recorder moves the camera itself.
		if (!playbackModeActive && cameraMove != null)
		{
			moveCamera();
			cameraMove.LateUpdateCamera();
		}
	}

	public void PerformChatMessage (Chat chat)
	{
		// A taunt animation only plays when the local player is not in an active turn, so it
		// cannot interrupt riding.
		bool isPlayerMyTurn = gameSynchronizer.isMatchRunning &&
			NetworkManager.Instance.localPlayer != null &&
			NetworkManager.Instance.localPlayer.hasTurn &&
			!NetworkManager.Instance.localPlayer.hasFinished;

		if (chat.animationIndex != 0 && !isPlayerMyTurn)
		{
			localPlayerSkater.skater.animator.SetInteger("TauntAnimation", chat.animationIndex);
			localPlayerSkater.skater.animator.SetTrigger("Taunt");
		}

		if (chat.audioClip != null)
		{
			// Background music is lowered so the taunt clip can be heard. The chat is shown
			// locally, then forwarded to the opponent.
			GameEngineSingleton<GameEngineAudio>.Instance.SetBackGroundMusicVolume(Defs.kBackgroundTauntVolume);
			GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(chat.audioClip, false);
		}
		hud.playerInfoLocal.speechBubble.Show(chat.text);

		gameSynchronizer.SendChatMessage (chat);
	}

	void Tests()
	{
	}
	#endregion

	public void recording()
	{
		// Nothing is recorded while paused or during the first 0.5 s after the round starts.
		if (isRecordingSupported && !IsPause() && life > 0.5f)
		{
			recorder.Record(time, Game.deltaTime);
			recorder.RecordNextFrame();
		}
	}

	public void OnPlayback(bool playbackMode)
	{
		if (playbackMode)
		{
			// Object states are saved before playback overwrites them and restored afterwards. The
			// static flag is set last; it stops FixedUpdate, Update and LateUpdate game logic
			// while it is true.
			recorder.SaveObjects();

			audioSourceDance.Stop();
		}
		else
		{
			recorder.RestoreObjects();
		}

		skater.OnPlayback(playbackMode);

		playbackModeActive = playbackMode;
	}

	void nextStep(ref int state)
	{
		// Advances a stage counter and restarts the shared timer that the stage delays measure.
		state++;
		timer = 0.0f;
	}

	void moveCamera()
	{
		// Four cases: the intro orbit, a hover over the start area before the round, the
		// end-summary framing (endRun 3 and later), and following the active board.
		if (intro != -1)
		{
			if (intro == 0)
			{
				if (rotateCameraLookAt != null && rotateCamera1 != null && rotateCamera2 != null)
				{
					float dz = rotateCamera1.transform.position.z - rotateCameraLookAt.position.z;
					float dz2 = rotateCamera2.transform.position.z - rotateCameraLookAt.position.z;
					// The orbit radius blends from camera 1's to camera 2's z distance over 5 s,
					// and the height over 10 s. The camera circles at one radian per second, and
					// the look-at point sinks 2 units per second for the first 10 s.
					float rotateMoveZ = Mathf.Lerp(dz, dz2, timer * 0.2f);
					cameraMove.transform.position = new Vector3(rotateCameraLookAt.transform.position.x + Mathf.Sin(timer * 1.0f) * rotateMoveZ,
																Mathf.Lerp(rotateCamera1.transform.position.y, rotateCamera2.transform.position.y, timer * 0.1f),
																rotateCameraLookAt.transform.position.z + Mathf.Cos(timer * 1.0f) * rotateMoveZ);

					if (timer * 0.1f < 1.0f)
					{
						rotateCameraLookAt.transform.Translate(new Vector3(0, -deltaTime * 2f, 0));
					}

					cameraMove.transform.LookAt(rotateCameraLookAt.transform);
				}
			}
		}
		else if (!global.playersReady || start == 0)
		{
			cameraMove.Follow(startPositionCenter, 14f, 0.0f, 0.0f, cameraMove.basePos.y + 1.3f, cameraMove.basePos.z + 3.5f);
			cameraMove.hover = true;
		}
		else if (endRun >= 3)
		{
			cameraMove.moveUp = false;
			cameraMove.maxX = 0f;

			// Whichever skater is taunting gets framed. When the opponent taunts, the camera
			// slides 1.5 toward the master or non-master side.
			bool isLocalPlayerRunning = localPlayerSkater != null && localPlayerSkater.skater.IsTauntRunning();
			bool isOpponentRunning = opponentPlayerSkater != null && opponentPlayerSkater.skater.IsTauntRunning();

			if (isLocalPlayerRunning && !isOpponentRunning)
			{
				float xMove = Mathf.Lerp(cameraMove.getMoveX(), 0f, 0.1f);
				cameraMove.Follow(localPlayerSkater.startPosition.gameObject, 10f, xMove, 0f, cameraMove.basePos.y + 1.15f, cameraMove.basePos.z + 8.0f);
				cameraMove.hover = false;
			}
			else if (isOpponentRunning && !isLocalPlayerRunning)
			{
				float xMove = Mathf.Lerp(cameraMove.getMoveX(), NetworkManager.Instance.localPlayer.photonPlayer.IsMasterClient ? 1.5f : -1.5f, 0.1f);
				cameraMove.Follow(localPlayerSkater.startPosition.gameObject, 10f, xMove, 0f, cameraMove.basePos.y + 1.15f, cameraMove.basePos.z + 8.0f);
				cameraMove.hover = false;
			}
			else
			{
				float xMove = Mathf.Lerp(cameraMove.getMoveX(), 0f, 0.1f);
				cameraMove.Follow(localPlayerSkater.startPosition.gameObject, 10f, xMove, 0f, cameraMove.basePos.y + 1.3f, cameraMove.basePos.z + 3.5f);
				cameraMove.hover = true;
			}

			// When the trophy holder starts a taunt, the trophy is unparented and handed to
			// physics so it can fall.
			if (isLocalPlayerRunning && pokal != null && pokal.parent == localPlayerSkater.skater.animatedCharacter.transformRightHand)
			{
				pokal.parent = null;
				pokal.GetComponent<Rigidbody>().isKinematic = false;
			}
			else if (isOpponentRunning && pokal != null && pokal.parent == opponentPlayerSkater.skater.animatedCharacter.transformRightHand)
			{
				pokal.parent = null;
				pokal.GetComponent<Rigidbody>().isKinematic = false;
			}
		}
		else
		{
			// follow skateboard
			Skateboard skateboardPlayer = skateboard;
			// While watching the opponent's turn in multiplayer, the camera follows their board
			// instead.
			if (NetworkManager.Instance.IsMultiPlayer(true) && skater.isWatching)
			{
				skateboardPlayer = null;
				if (opponentPlayerSkater != null)
				{
					Stick opponentSkater = opponentPlayerSkater.skater;
					if (opponentSkater != null)
					{
						if (opponentSkater.skateboard != null)
						{
							skateboardPlayer = opponentSkater.skateboard;
						}
					}
				}
			}

			if (skateboardPlayer == null)
			{
				return;
			}

			// Inside a stabilize zone, while rising or more than 3.5 above the entry point, the
			// zoom moves 1/20 of the way to 4 each frame; otherwise it decays toward 0 at the same
			// rate.
			if (skateboardPlayer.stabalizeTrigger > 0 && !skateboardPlayer.horizontal &&
				(skateboardPlayer.currentVelocity.y > 0 || skateboardPlayer.transform.position.y > skateboardPlayer.stabalizeEntryPoint.y + 3.5f))
			{
				zoomIn = (zoomIn * 19f + 4f) / 20f;
			}
			else
			{
				zoomIn = (zoomIn * 19f) / 20f;
			}

			if (skateboardPlayer.rampUpCollide == 0)
			{
				// The camera leads sideways by 0.3 times the x velocity, clamped to ±5; at vx = 10
				// the target is 3. On a ramp-up the lead eases back to 0.
				moveX = Mathf.Lerp(moveX, Mathf.Clamp(skateboardPlayer.currentVelocity.x * 0.3f, -5f, 5f), 0.02f);
			}
			else
			{
				moveX = Mathf.Lerp(moveX, 0, 0.05f);
			}

			// A backward lead only builds while the board moves toward -z faster than 4, and it is
			// capped at -6.
			if (skateboardPlayer.currentVelocity.z < -4)
			{
				moveZ = Mathf.Lerp(moveZ, Mathf.Clamp(skateboardPlayer.currentVelocity.z * 0.3f, -6f, 0f), 0.05f);
			}
			else
			{
				moveZ = Mathf.Lerp(moveZ, 0, 0.05f);
			}

			cameraMove.Follow(skateboardPlayer.gameObject, zoomIn, moveX, moveZ, cameraMove.basePos.y, cameraMove.basePos.z);
			cameraMove.moveUp = skateboardPlayer.cameraMoveUpTrigger > 0;

			if (skateboardPlayer.cameraMaxXTrigger > 0)
			{
				// maxX latches the board's x on the first frame inside the trigger. It keeps that
				// value until the board leaves, then returns to 0.
				if (cameraMove.maxX == 0f)
				{
					cameraMove.maxX = skateboardPlayer.currentPosition.x;
				}
			}
			else
			{
				cameraMove.maxX = 0f;
			}
		}
	}

	public void SkipIntro()
	{
		// Ending the intro lets gameStarters begin the round on the next Update.
		intro = -1;
		timer = 0f;
	}

	public void ActivateCameraSetting(int setting)
	{
		// Each preset is four floats: base x, y, z and tilt. Setting 2 gives base (0, 8.7, -11)
		// and a 35° tilt. Valid settings are 0–3; a higher value indexes past the 16-entry array.
		// Repeating the current setting does nothing.
		if (cameraSetting != setting)
		{
			cameraSetting = setting;
			const int cPosX = 0, cPosY = 1, cPosZ = 2, cRotX = 3;
			float[] settings = { 0.0f, 4.0f, -11f, 10f,
								 0.0f, 6.0f, -11f, 20f,
								 0.0f, 8.7f, -11f, 35f,
								 0.0f, 11f, -9f, 45 };

			cameraMove.basePos.x = settings[setting * 4 + cPosX];
			cameraMove.basePos.y = settings[setting * 4 + cPosY];
			cameraMove.basePos.z = settings[setting * 4 + cPosZ];
			Vector3 rot = Vector3.zero;
			rot.x = settings[setting * 4 + cRotX];
			cameraMove.orgRotation = Quaternion.Euler(rot);
		}
	}

	public void UpdateRoundOffsetTime()
	{
		// Adds the real time passed since roundStartTime to the offset. updateTime subtracts
		// elapsed time plus this offset from gameTime.
		if (roundStartTime != 0)
		{
			roundStartTimeOffset += Time.realtimeSinceStartup - roundStartTime;
		}
	}

	public void SetRoundStartTime()
	{
		roundStartTime = Time.realtimeSinceStartup;
	}

	void gameStarters()
	{
		// Runs once per round, as soon as players are ready and the intro is over.
		if (start != 0 || !global.playersReady || intro != -1)
		{
			return;
		}

		start = 1;

		// The multiplayer clock only measures real time for the player whose turn it is.
		if (NetworkManager.Instance.IsMultiPlayer() && NetworkManager.Instance.localPlayer.hasTurn)
		{
			SetRoundStartTime();
		}

		life = 0;

		ActivateCameraSetting(1);
		localPlayerSkater.HideChatMessage();
		if (opponentPlayerSkater != null)
		{
			opponentPlayerSkater.HideChatMessage();
		}

		// Board physics take their attributes from the selected board and character definitions
		// right at round start.
		skateboard.SetAttributes(skateboard.GetSkateboardDefinition(-1), skater.GetCharacterDefinition(-1));
		GameEngineSingleton<GameEngineAudio>.Instance.SetBackGroundMusicVolume(Defs.kBackgroundVolume);

		joypad.ButtonReset(0, true);

		// Playback recording only covers single player: skater, character, visuals, arrow, ragdoll
		// parts, board, board mesh, shadow and camera.
		if (!NetworkManager.Instance.IsMultiPlayer())
		{
			for (int i = 0; i < sticks; i++)
			{
				recorder.AddObject(skater.transform, RecordObject.RecordFlags.RecordDefaults);
				recorder.AddObject(skater.animatedCharacter.transform, RecordObject.RecordFlags.RecordDefaults);
				recorder.AddObject(skater.visualParts, RecordObject.RecordFlags.RecordDefaults);
				recorder.AddObject(skater.arrow, RecordObject.RecordFlags.RecordVisible |
												 RecordObject.RecordFlags.RecordPosition |
												 RecordObject.RecordFlags.RecordScale |
												 RecordObject.RecordFlags.Record2DRotation);
				Rigidbody[] arrRb = skater.animatedCharacter.ragdollBodyParts;
				foreach (Rigidbody rb in arrRb)
				{
					recorder.AddObject(rb.transform, RecordObject.RecordFlags.RecordDefaults);
				}
			}
			recorder.AddObject(skateboard.transform, RecordObject.RecordFlags.RecordDefaults);
			recorder.AddObject(skateboard.mesh.transform, RecordObject.RecordFlags.RecordDefaults);
			recorder.AddObject(skateboard.shadow.transform, RecordObject.RecordFlags.RecordDefaults);
			recorder.AddObject(mainCamera.transform, RecordObject.RecordFlags.RecordDefaults);
		}
        else
        {
            EnsureSkateboardAudio();
        }
    }

    private void EnsureSkateboardAudio()
    {
        // Makes the ride audio match the board of whichever player currently has the turn, local
        // first.
        NetworkManager networkManager = NetworkManager.Instance;

        if (networkManager.localPlayer != null && networkManager.localPlayer.hasTurn)
        {
            if (networkManager.localPlayer.playerSkater != null && networkManager.localPlayer.playerSkater.skateboard != null)
            {
                networkManager.localPlayer.playerSkater.skateboard.EnsureCorrctRideAudio();
            }
        }
        else if (networkManager.opponentPlayer != null && networkManager.opponentPlayer.hasTurn)
        {
            if (networkManager.opponentPlayer.playerSkater != null && networkManager.opponentPlayer.playerSkater.skateboard != null)
            {
                networkManager.opponentPlayer.playerSkater.skateboard.EnsureCorrctRideAudio();
            }
        }
    }

    public void ResetSkater()
	{
		ResetSkater(Vector3.zero);
	}

	public void ResetSkater(Vector3 position)
	{
		// Puts the board back at the position with heading 0 and the skater back to riding. The
		// push cooldown and the crash timer are cleared so a crash is not detected right away.
		skateboard.Reset(position, 0.0f);
		skater.Reset(true);
		skater.doSkating();
		nextPush = 0;
		timerReset = 0;
	}

	void SetStartEndPosition(PlayerSkater playerSkater, bool hasFinished = false)
	{
		// Poses a skater at its start position for the pre-round and summary views. It first ends
		// a faint, or a ragdoll once the round is over and that player has finished.
		if (playerSkater != null && playerSkater.skateboard != null && playerSkater.skater != null)
		{
			if (playerSkater.skater.faint != 0 || (end >= 1 && hasFinished && playerSkater.skater.animatedCharacter != null && playerSkater.skater.animatedCharacter.isRagdoll))
			{
				playerSkater.skater.EndFaint();
			}

			// Before the round ends the board is laid at the start, raised 0.1 and made kinematic
			// so physics leaves it there. After the end it is hidden.
			if (end == 0)
			{
				// update skateboard
				playerSkater.skateboard.transform.rotation = Quaternion.Euler(-90, 180, 0);
				playerSkater.skateboard.transform.position = playerSkater.startPosition.position + new Vector3(0, 0.1f, 0);
				playerSkater.skateboard.rigid.isKinematic = true;
			}
			else
			{
				playerSkater.skateboard.gameObject.SetActive(false);
			}

			// update skater
			playerSkater.skater.rot3d = playerSkater.skater.rot3dnow = 90;
			playerSkater.skater.rotationFixed = true;
			// The skater stands 2 units along z from its start and 0.05 lower, facing 90°, with
			// rotation fixed.
			playerSkater.skater.pos3d = playerSkater.skater.runTo = playerSkater.startPosition.position + new Vector3(0, -0.05f, 2);
		}
	}

	void UprightOpponent()
	{
		// Resets the opponent's board to the origin and sets the skater riding. It is called when
		// the local skater gets back up.
		if (opponentPlayerSkater != null)
		{
			if (opponentPlayerSkater.skateboard != null)
			{
				opponentPlayerSkater.skateboard.Reset(Vector3.zero, 0.0f);
			}
			if (opponentPlayerSkater.skater != null)
			{
				opponentPlayerSkater.skater.Reset(true);
				opponentPlayerSkater.skater.doSkating();
			}
		}
	}

	void updateSkater()
	{
		#region Set opponent skater to trick state if he does a trick. For network trick animation display

		// While the opponent's turn is shown, their trick text keeps updating locally for as long
		// as their skater reports a trick.
		if (showOpponentMessages)
		{
			NetworkPlayer opponent = NetworkManager.Instance.opponentPlayer;

			if (opponent != null && opponent.playerSkater != null && 
				opponent.playerSkater.skater != null && 
				opponent.playerSkater.skater.trick != stateTrick.None)
			{
				TrickTextUpdate();
			}
		}
		#endregion

		if (skater == null)
		{
			return;
		}

		// A skater who is not riding either stays posed at the start (before the round or in
		// summary), gets both players reset once the faint is over, or has the faint shortened
		// when the board has left the play area.
		if (!skater.isSkating)
		{
			if (!global.playersReady || start == 0 ||
				endRun >= 3)
			{
				bool isMulti = NetworkManager.Instance.IsMultiPlayer();
				SetStartEndPosition(localPlayerSkater, isMulti && NetworkManager.Instance.localPlayer.hasFinished);
				SetStartEndPosition(opponentPlayerSkater, isMulti && NetworkManager.Instance.opponentPlayer.hasFinished);
			}
			else if (skater.faint == 0)
			{
				localPlayerSkater.skateboard.rigid.isKinematic = false;
				if (opponentPlayerSkater)
				{
					opponentPlayerSkater.skateboard.rigid.isKinematic = false;
					UprightOpponent();
				}
				ResetSkater();
			}
			else if (skateboard.IsOffCube() && (skater.faint != 2 || skater.timer < 1.8f))
			{
				// Off the cube, the faint is put into state 2 with timer 1.8, so the respawn path
				// runs without the full fall.
				skater.faint = 2;
				skater.timer = 1.8f;
			}

			return;
		}

		if (skateboard.floorCollide != 0 || skateboard.rampUpCollide != 0)
		{
			// exitRamp is true when the board touches floor or ramp with both sticks released.
			// Auto-stabilize below is then switched off for this jump.
			exitRamp = joypad.joyL == Vector2.zero && joypad.joyR == Vector2.zero;
		}

		float joyLMagnitude = joypad.joyL.magnitude;
		if (joyLMagnitude > 0.1f)
		{
			// Angle in degrees with the y axis flipped: stick right is 0 and stick up is -90.
			// Within ±20° of a cardinal direction it snaps to it; (0.05, 1) gives about -87.1,
			// which becomes -90.
			float ang = -57.29578f * Mathf.Atan2(joypad.joyL.y, joypad.joyL.x);

			if (ang > -20 && ang < 20)
			{
				ang = 0;
			}
			else if (ang > 70 && ang < 110)
			{
				ang = 90;
			}
			else if (ang < -70 && ang > -110)
			{
				ang = -90;
			}
			else if (ang > 160 || ang < -160)
			{
				ang = 180;
			}

			float angleSinceAirStart = skateboard.rot3dnow - skateboard.inAirStartRot3d;
			// After more than 45° of spin in the air, the stick can no longer aim the board. Each
			// step only continues the existing spin direction by rot3dspeed, and only while the
			// board is still further than that from the stick angle.
			if (skateboard.inAir && Mathf.Abs(angleSinceAirStart) > 45)
			{
				float angleDiff2 = Mathf.DeltaAngle(skateboard.rot3d, ang);
				if (Mathf.Abs(angleDiff2) > skateboard.rot3dspeed)
				{
					float newDir = angleSinceAirStart > 0 ? skateboard.rot3dspeed : -skateboard.rot3dspeed;
					skateboard.rot3d += newDir;
				}
			}
			else
			{
				// On the ground, or early in a jump, the heading jumps straight to the stick
				// angle. DeltaAngle keeps rot3d continuous instead of wrapping it.
				skateboard.rot3d += Mathf.DeltaAngle(skateboard.rot3d, ang);
			}
		}

		if (skateboard.inAir && skateboard.stabalizeTrigger > 0 && !exitRamp)
		{
			// Scale board back and auto stabalize
			if (skateboard.rigid.velocity.y < 0f && skateboard.height < 2f && skater.trick == stateTrick.None)
			{
				// When falling below height 2 without a trick, the board turns back toward its
				// takeoff heading or the reverse, whichever is closer, by at most 2·rot3dspeed per
				// step. Takeoff 0 and current 170 gives +10 toward 180.
				float angleDiff = Mathf.DeltaAngle(skateboard.rot3dnow, skateboard.inAirStartRot3d);
				float angleDiff2 = Mathf.DeltaAngle(skateboard.rot3dnow, skateboard.inAirStartRot3d + 180);
				float angleDiffFinal = angleDiff;
				if (Mathf.Abs(angleDiff2) < Mathf.Abs(angleDiff))
				{
					angleDiffFinal = angleDiff2;
				}

				float maxRot = skateboard.rot3dspeed * 2f;

				skateboard.rot3d = skateboard.rot3dnow;

				if (angleDiffFinal > maxRot)
				{
					skateboard.rot3d += maxRot;
				}
				else if (angleDiffFinal < -maxRot)
				{
					skateboard.rot3d -= maxRot;
				}
				else
				{
					skateboard.rot3d += angleDiffFinal;
				}
			}
		}

		// The direction history only describes the current jump, so it is emptied while grounded.
		if (!skateboard.inAir)
		{
			joyRsequence.Clear();
		}

		joyLMagnitude = joypad.joyR.magnitude;
		if (joyLMagnitude > joypadPushOffsetR)
		{
			float ang = -57.29578f * Mathf.Atan2(joypad.joyR.y, joypad.joyR.x);
			// The angle is rotated so Down starts at 0 and each 45° sector becomes one enum value.
			// Stick down (0,-1) gives 22.5 → Down, and stick right gives 292.5 → Right.
			ang = ang - 90 + 22.5f;
			if (ang > 360)
			{
				ang -= 360;
			}
			if (ang < 0)
			{
				ang += 360;
			}
			// ang = 0 ... 360
			joyRdirection = (JoyDirection)(int)(ang / 45f);

			if (skateboard.inAir)
			{
				// In the air the direction may be moved to a neighbour whose trick is unlocked.
				joyRdirection = SelectNextTrickIfNoTrickSelected(ang, joyRdirection);
			}

			if (joyRsequence.Count == 0 || joyRdirection != joyRsequence[joyRsequence.Count - 1])
			{
				joyRsequence.Add(joyRdirection);
			}
		}
		else
		{
			// A released stick leaves a single Center entry, so the next push starts a fresh
			// gesture.
			joyRsequence.Clear();
			joyRdirection = JoyDirection.Center;
			joyRsequence.Add(joyRdirection);
		}

		// The local ride logic only runs while no opponent turn is being shown.
		if (!showOpponentMessages)
		{
			if (skateboard.isGrinding)
			{
				updateGrinding();
			}
			else if (skateboard.inAir)
			{
				updateInAir();
			}
			else
			{
				updateOnGround();
			}
		}

		// Player crash detection

		bool crash1 = skater.colliding > 0 && timerReset > 1f && (skateboard.currentSpeed > 1f || skater.lastCollision.StartsWith("Rail"));
		bool crash2 = skater.colliding > 0 && !skateboard.horizontal;
		bool crash3 = skateboard.horizontal && timerReset > 1f && skateboard.StoppedNoEdge() && skateboard.lastSpeedsXZ[3] > 6.0f && !skateboard.isGrinding && skateboard.noCrashTrigger == 0 && !isTutor;

		if (crash1 || crash2 || crash3)
		{
			skateboard.PlayDust();
			skater.doFaint(crash2);

			TrickTextAllTricksFailed();

			// Only the owner of this skater reports the failure to the opponent.
			if (gameSynchronizer.GetPlayerState(skater.photonView) == PlayerState.MultiplayerMine)
			{
				gameSynchronizer.SendTrickTextAllTricksFailed(true, currentSubMessage != null ? currentSubMessage.points : -1, true);
			}

			skater.PlayPainSound();
			SetMessagesNull();
		}

		if (skateboard.IsOffCube())
		{
			TrickTextAllTricksFailed();

			if (gameSynchronizer.GetPlayerState(skater.photonView) == PlayerState.MultiplayerMine)
			{
				gameSynchronizer.SendTrickTextAllTricksFailed(true, currentSubMessage != null ? currentSubMessage.points : -1, true);
			}

			skater.PlayPainSound();
			SetMessagesNull();

			// Respawns at the nearest spawn point. Vector3.zero counts as no point found and falls
			// back to the start, 0.1 higher in multiplayer. Leaving the area also ends the turn.
			Vector3 spawnPoint = spawnPointController.GetClosestSpawnPoint(skateboard.currentPosition);

			if (spawnPoint == Vector3.zero)
			{
				spawnPoint = !NetworkManager.Instance.IsMultiPlayer() ? startPositionPlayer1.position : NetworkManager.Instance.localPlayer.playerSkater.startPosition.position + new Vector3(0, 0.1f, 0);
			}

			ResetSkater(spawnPoint);
			gameSynchronizer.RequestTurnChange();
		}
	}

	private JoyDirection FixJoyDirectionOverrun(JoyDirection joyRdirection)
	{
		// Wraps one step past either end of the eight-direction ring. Any value above DownRight,
		// Center included, becomes Down.
		if ((int)joyRdirection < (int)JoyDirection.Down)
		{
			return JoyDirection.DownRight;
		}
		else if ((int)joyRdirection > (int)JoyDirection.DownRight)
		{
			return JoyDirection.Down;
		}
		return joyRdirection;
	}


	/// <summary>
	/// Try to find next no-selected trick
	/// Remark: Up & Down have differnt selections in middison levels:
	/// Up = trickUp, trickUpThenUpLeft, trickUpThenUpRight
	/// Down = trickDown, trickDownThenDownLeft, trickDownThenDownRight
	/// </summary>
	JoyDirection SelectNextTrickIfNoTrickSelected(float joyRangle, JoyDirection joyRdirection)
	{
		// Up and Down stay as they are whenever one of their two-step follow-ups is unlocked.
		// Within an Up or Down gesture the two-step table decides. Otherwise a locked direction
		// gives way to the neighbour the stick leans toward, then to others up to two steps away,
		// with Up and Down preferred.
		JoyDirection orgJoyRdir = joyRdirection;
		TrickDefinition[] arrTrick =
		{
			pp.trickDown,	pp.trickDownLeft,	pp.trickLeft,	pp.trickUpLeft,
			pp.trickUp,		pp.trickUpRight,	pp.trickRight,	pp.trickDownRight
		};

		if (joyRdirection == JoyDirection.Up)
		{
			if (pp.trickUpThenUpLeft.unlocked || pp.trickUpThenUpRight.unlocked)
			{
				return joyRdirection;
			}
		}

		if (joyRdirection == JoyDirection.Down)
		{
			if (pp.trickDownThenDownLeft.unlocked || pp.trickDownThenDownRight.unlocked)
			{
				return joyRdirection;
			}
		}

		bool firstUp = false, firstDown = false;
		if (joyRsequence.Count == 1)
		{
			firstUp = joyRsequence[joyRsequence.Count - 1] == JoyDirection.Up;
			firstDown = joyRsequence[joyRsequence.Count - 1] == JoyDirection.Down;
		}
		else if (joyRsequence.Count >= 2)
		{
			firstUp = joyRsequence[joyRsequence.Count - 2] == JoyDirection.Up ||
					  joyRsequence[joyRsequence.Count - 1] == JoyDirection.Up;

			firstDown = joyRsequence[joyRsequence.Count - 2] == JoyDirection.Down ||
						joyRsequence[joyRsequence.Count - 1] == JoyDirection.Down;
		}

		if (firstUp || firstDown)
		{
			TrickDefinition[] twoStepTricks =
			{
				pp.trickDown, pp.trickDownThenDownLeft, pp.trickLeft, pp.trickUpThenUpLeft,
				pp.trickUp,   pp.trickUpThenUpRight,    pp.trickRight, pp.trickDownThenDownRight
			};

			if (twoStepTricks[(int)joyRdirection].unlocked)
			{
				return joyRdirection;
			}
		}

		if (!arrTrick[(int)joyRdirection].unlocked)
		{
			// find neighbour closest of selected direction,
			// first in positive direction, then in negative
			float dirCenter = (int)joyRdirection * 45 + 22.5f;
			// The lean is measured against the sector centre. On Left (centre 112.5), a stick at
			// 100 gives -12.5, so DownLeft is tried first.
			float angleDiff = Mathf.DeltaAngle(dirCenter, joyRangle);
			joyRdirection = angleDiff >= 0 ? (JoyDirection)((int)joyRdirection + 1) : (JoyDirection)((int)joyRdirection - 1);
			joyRdirection = FixJoyDirectionOverrun(joyRdirection);

			if (arrTrick[(int)joyRdirection].unlocked)
			{
				// found next joystick neighbour
				return joyRdirection;
			}

			// try vertical
			JoyDirection dirUp = FixJoyDirectionOverrun(orgJoyRdir + 1),
						 dirDown = FixJoyDirectionOverrun(orgJoyRdir - 1);

			// The first pass rechecks the ±1 neighbours and the second pass ±2. If nothing is
			// unlocked, the neighbour picked above is returned.
			for (int i = 1; i <= 2; i++)
			{
				if (dirUp == JoyDirection.Up || dirUp == JoyDirection.Down)
				{
					if (arrTrick[(int)dirUp].unlocked)
					{
						return dirUp;
					}
				}

				if (dirDown == JoyDirection.Up || dirDown == JoyDirection.Down)
				{
					if (arrTrick[(int)dirDown].unlocked)
					{
						return dirDown;
					}
				}

				if (arrTrick[(int)dirUp].unlocked)
				{
					return dirUp;
				}

				if (arrTrick[(int)dirDown].unlocked)
				{
					return dirDown;
				}

				dirUp = FixJoyDirectionOverrun(dirUp + 1);
				dirDown = FixJoyDirectionOverrun(dirDown - 1);
			}
		}
		return joyRdirection;
	}

	public void SetMessagesNull()
	{
		// Forgets the active messages, so the next trick or grind opens a new message and restarts
		// the counters. The score sound stops as well.
		currentMessage = null;
		currentSubMessage = null;
		audioSourceScore.Stop();
	}

	public bool IsTakeOverMode()
	{
		// Both Domination and CaptureTheRamp score by ramp ownership rather than by adding trick
		// points.
		return gameMode == GameMode.Domination || gameMode == GameMode.CaptureTheRamp;
	}

	void TricksEndSuccess()
	{
		if (currentMessage != null && end == 0)
		{ 
			bool isTimeOver = NetworkManager.Instance.IsMultiPlayer() && NetworkManager.Instance.localPlayer.timeOver;

			// Combo and multiplier are applied when points are committed: 200 points × combo 2 ×
			// multiplier 3 = 1200.
			int trickPoints = currentMessage.points * comboCount * multiplier;

			bool isTakeOver = IsTakeOverMode();

			// After the multiplayer clock runs out, or in takeover modes, tricks still end but add
			// nothing to score.
			if (!isTakeOver && !isTimeOver)
			{
				//Encrypted
				score.Value += trickPoints;
			}

			// TrickTextAllTricksEnd resets the multiplier. trickPoints already holds the
			// multiplied value, so the order here is harmless.
			TrickTextAllTricksEnd();

			int bonusCount;
			int bonusPoints = CalcVarationBonus(trickPoints, out bonusCount);

			if (gameSynchronizer.GetPlayerState(skater.photonView) == PlayerState.MultiplayerMine)
			{
				// The opponent receives the final score with the bonus included, before the local
				// score gets the bonus a few lines later.
				int scoreForFinishVal = score.Value;
				if (bonusPoints != 0 && !isTakeOver && !isTimeOver)
				{
					scoreForFinishVal += bonusPoints;
				}
				gameSynchronizer.SendTrickTextAllTricksEnd(currentMessage.points, currentSubMessage != null ? currentSubMessage.points : -1, scoreForFinishVal, true, bonusCount, bonusPoints);
			}

			if (bonusPoints != 0)
			{
				if (!isTakeOver && !isTimeOver)
				{
					//Encrypted
					score.Value += bonusPoints;
				}
				VariationBonusText(bonusCount, bonusPoints);
				trickPoints += bonusPoints;
			}

			if (!isTutor && !isTimeOver)
			{
				PlayScoreEffect(trickPoints);
			}

			// In takeover modes the committed trick total is used as the ramp score instead.
			if (isTakeOver)
			{
				CheckDomination(trickPoints);
			}
			else if (!isTimeOver)
			{
				// Add points
				AudioSource.PlayClipAtPoint(audioClipScoreAdded, Vector3.zero);
				hud.ScoreChanged();
			}

			addGrindScore = false;

			//Send score to network manager (score encrypted)
			if (NetworkManager.Instance.localPlayer != null)
			{
				NetworkManager.Instance.localPlayer.score.Value = score.Value;
			}
		}
		SetMessagesNull();
	}

	void updateOnGround()
	{
		#region Check for failed trick

		float scal = Vector3.Dot(skateboard.rigid.velocity.normalized, skateboard.transform.right);

		// Runs on the first ground step after a jump or after a rail ends. Landing fast with
		// velocity nearly perpendicular to the board's right axis, or with a trick held more than
		// 0.2 s, counts as a failure.
		if (skateboard.inAirPrev || addGrindScore)
		{
			if ((skateboard.currentSpeed > skateboard.crashSpeed && Mathf.Abs(scal) < 0.25f && skateboard.timerGrinding >= -0.5f) ||
				(skater.trick != stateTrick.None && skater.timerTrick > 0.2f))
			{
				skateboard.PlayDust();
				skater.doFaint(false);
				TrickTextAllTricksFailed();

				if (gameSynchronizer.GetPlayerState(skater.photonView) == PlayerState.MultiplayerMine)
				{
					gameSynchronizer.SendTrickTextAllTricksFailed(true, currentSubMessage != null ? currentSubMessage.points : -1, false);
				}
			}
			else
			{
				TricksEndSuccess();
			}

			SetMessagesNull();
		}
		#endregion

		#region check domination

		// Touching flat ground clears the remembered ramp, so a later trick is not credited to it.
		if (skateboard.hasGroundContact() && skateboard.lastTouchedRamp != null)
		{
			skateboard.lastTouchedRamp = null;
		}

		bool isOnHalfpipe = skateboard.rampUpCollide != 0 && !skateboard.horizontal;

		// On a halfpipe wall, pushing or ollie poses fall back to the plain stand.
		if (isOnHalfpipe && skater.push != 0)
		{
			skater.doSkateStand(false);
		}

		if (isOnHalfpipe && skater.ollie != 0)
		{
			skater.doSkateStand(false);
		}
		#endregion


        #region Ollie & Push power, slow down
		if (skateboard.hasGroundContact())
		{
			#region ollie

			bool timeToPush = false;
			bool doOllieUp = false;
			bool doOllieWithoutArrow = false;

			// With joypad tricks on, pushing the right stick up after 0.5 s since the last ollie
			// counts as an ollie.
			bool ollieWithJoypad = joypad.trickWithJoypad && skater.ollie == 0 && skateboard.timerOllie > 0.5f && joyRdirection == JoyDirection.Up;

			if (joypad.ButtonPushEnd(3) ||
				(!joypad.trickWithJoypad && skater.ollie == 1 && joyRdirection != JoyDirection.Center) ||
				ollieWithJoypad)
			{
				// A jump-button tap under 0.2 s, or the stick ollie, gives a full ollie. A longer
				// hold jumps without the arrow.
				if (joypad.buttonPressTime < 0.2f || ollieWithJoypad)
				{
					doOllieUp = true;
				}
				else 
				{
					doOllieWithoutArrow = true;
				}

				joypad.ButtonReset(3, false);
			}
			else if (joypad.ButtonPush(3, false))
			{
				timeToPush = true;
			}

			// Holding the button crouches the skater and keeps speed, except on a halfpipe wall.
			if (timeToPush && !isOnHalfpipe)
			{
				skater.doOllieDown();
				skateboard.doKeepSpeed();
			}

			if (doOllieUp || doOllieWithoutArrow)
			{
				// Going up a halfpipe the jump becomes a ramp ollie instead.
				if (skateboard.IsGoingUpHalfpipe())
				{
					skater.doSkateStand(false);
					skateboard.doOllieRampUp();
					skateboard.PlayDust();
				}
				else
				{
					skater.doOllieUp();
					skateboard.doOllie(doOllieUp);
					skateboard.PlayDust();
				}
			}
			

			// if no trick then do default skateStand
			if (skater.ollie == 1)
			{
				if (!doOllieUp && !doOllieWithoutArrow && !timeToPush)
				{
					skater.doSkateStand(false);
				}
			}
			#endregion
		}

		#region landing

		if (skateboard.inAirPrev || (skater.ollie == 3 && !skateboard.inAirPrev))
		{
			bool hardLanding = skateboard.timerHardLanding > 0.0f;
			skater.doOllieLand(hardLanding);

			if (hardLanding)
			{
				cameraMove.Shake(.5f);
				skater.PlayPainSound();
			}
		}
		#endregion

		#endregion

		#region goofy
		// Moving backward relative to the board's right axis (dot below -0.5) above speed 1
		// switches the stance of both skater and board.
		if (skateboard.currentSpeed > 1 && skateboard.currentSpeedXZ > 1 && scal < -0.5f)
		{
			skater.SwitchGoofy();
			skateboard.SwitchGoofy();
		}
		#endregion

		#region skateboard power & slow

		float joyMagnitude = joypad.joyL.magnitude;
		bool push = joyMagnitude > joypadPushOffsetL;

		bool bigDir = Mathf.Abs(skateboard.rot3dnow - skateboard.rot3d) > 45.0f &&
					  skateboard.currentSpeed > skateboard.maxSpeed * 0.5f;

		bool wrongDir = Mathf.Abs(skateboard.rot3dnow - skateboard.rot3d) > 90.0f &&
						skateboard.currentSpeed > skateboard.maxSpeed * 0.5f;

		bool bigLeanOver = Mathf.Abs(skateboard.leanover) > 10.0f;

		nextPush -= deltaTime;

		float curPushFactor = GetSkateboardPushFactor(joyMagnitude);

		// A rise of more than 0.35 in one step counts as a flick and gives full power: going from
		// 0.3 to 0.7 yields 1.
		if (lastSkateboardPushFactor > 0 && curPushFactor - lastSkateboardPushFactor > 0.35f)
		{
			curPushFactor = 1f;
		}

		skateboard.pushFactor = curPushFactor;
		lastSkateboardPushFactor = curPushFactor;

		// A new push needs the stick past its threshold, no ollie or landing, a heading near the
		// travel direction, little lean, a level board below max speed, the cooldown over, and no
		// push already running.
		if (push &&
			skater.ollie == 0 &&
			skater.land == 0 &&
			!bigDir &&
			!wrongDir &&
			!bigLeanOver &&
			skateboard.horizontal &&
			skateboard.currentSpeed < skateboard.maxSpeed &&
			nextPush < 0 && 
			skater.push == 0)
		{
			// Cooldown is 1 s near max speed and 0.5 s otherwise, scaled by timeScale. doPush
			// keeps applying while the cooldown is positive.
			if (skateboard.NearMaxSpeed())
			{
				nextPush = 1.0f;
			}
			else
			{
				nextPush = 0.5f;
			}

			nextPush *= Time.timeScale;

			skater.doSkatePush();
		}

		if (wrongDir)
		{
			skateboard.doBrake();
		}
		else if (nextPush > 0)
		{
			skateboard.doPush(1f);
		}
		
		float defRigidDrag = 0;
		// Coasting over max speed with the left stick released adds drag from 0.05 to 0.2 between
		// max and twice max; 1.5× max gives 0.125.
		if (skateboard.hasGroundContact() && joyMagnitude == 0.0f && skateboard.currentSpeed > skateboard.maxSpeed)
		{
			defRigidDrag = GameEngineMath.ScaleValueWithSourceClamped(skateboard.currentSpeed,
																	  skateboard.maxSpeed, skateboard.maxSpeed * 2.0f,
																	  0.05f, 0.2f);
		}
		skateboard.rigid.drag = defRigidDrag;

		// No trick is selected on the ground, so the joypad icons reset.
		joyRdirectionSelectedTrick = JoyDirection.Center;
		#endregion
	}

	private float GetSkateboardPushFactor(float joyMagnitude)
	{
		// Example: stick 0.35, halfway between 0.2 and 0.5, gives 0.575 before the time factor.
		// That factor comes from the helper over timeScale 0.5–1.
		float pushPower = GameEngineMath.ScaleValueWithSourceClamped(joyMagnitude,
																	 joypadPushOffsetL, joypadPushMaxL,
																	 0.15f, 1.0f);

		float timeFactor = GameEngineMath.ScaleValueInvertedWithSource(Time.timeScale,
																	   0.5f, 1.0f,
																	   2.0f, 1.0f);
		return pushPower * timeFactor;
	}

	void updateGrinding()
	{
		// detach rail
		// if too slow...
		if (skateboard.railCollide > 0 && skateboard.currentSpeedXZ < skateboard.grindingSpeed && skateboard.lastSpeedsXZ[1] < skateboard.grindingSpeed)
		{
			skateboard.DetachRail(true);
			audioSourceScore.Stop();
			skater.doFaint(false);
			TrickTextAllTricksFailed();

			if (gameSynchronizer.GetPlayerState(skater.photonView) == PlayerState.MultiplayerMine)
			{
				gameSynchronizer.SendTrickTextAllTricksFailed(true, currentSubMessage != null ? currentSubMessage.points : -1, false);
			}

			SetMessagesNull();
			return;
		}


		// find next rail
		if (skateboard.railingStep > 1 && !skateboard.attachedRail.isOverRail(skateboard.transform.position))
		{
			bool overFound = true;
			foreach (RailController r in railControllers)
			{
				if (r != skateboard.attachedRail &&
					r.isNearRail(skateboard.transform.position, skateboard.currentVelocity) &&
					r.isSameHeightAsRail(skateboard.transform.position))
				{
					overFound = false;
					skateboard.AttachRail(r);
				}
			}

			if (overFound)
			{
				audioSourceScore.Stop();
				skateboard.DetachRail(false);
				addGrindScore = true;
			}
		}

		// detach rail
		if (skateboard.railCollide > 0)
		{
			// Any right-stick direction or the jump button jumps off the rail.
			if (joyRdirection != JoyDirection.Center || joypad.ButtonPush(3, false))
			{
				audioSourceScore.Stop();		
				skateboard.DetachRail(true);
			}
		}

		// update info
		if (skateboard.railCollide > 0)
		{
			GrindTextUpdate();

			if (gameSynchronizer.GetPlayerState(skater.photonView) == PlayerState.MultiplayerMine)
			{
				// The owner sends the current grind points every step the rail is held.
				gameSynchronizer.SendGrindTextUpdate(currentMessage.points);
			}
		}
	}

	public void SetOpponentScore(int score)
	{
		hud.SetOpponentScore(score);
	}

	void updateInAir()
	{
		// skater
		nextPush = 0;

		Vector3 velocity = skateboard.rigid.velocity;
		Vector3 right = skateboard.transform.right;

		velocity.y = 0.0f;
		right.y = 0.0f;

		float angleDiff = Vector3.Dot(velocity.normalized, right.normalized);

		// Moving mostly along the board's right axis (dot under 0.5) at speed above 1 shows the
		// air pose.
		if (skateboard.currentSpeedXZ > 1 && angleDiff < 0.5f && skater.trick == stateTrick.None)
		{
			skater.doSkateAir();
		}

		// Find rail
		if (!skateboard.isGrinding && skater.trick == stateTrick.None && skateboard.currentSpeedXZ > skateboard.grindingSpeed)
		{
			foreach (RailController r in railControllers)
			{
				// The last rail can only be caught again once timerGrinding is non-negative. Other
				// rails can be caught at any time, but only from above.
				if (skateboard.timerGrinding >= 0 || r != skateboard.lastAttachedRail)
				{
					if (r.isNearRail(skateboard.transform.position, skateboard.currentVelocity) && r.isHigherThanRail(skateboard.transform.position))
					{
						// Air tricks are committed before the grind starts, so the grind begins
						// its own message.
						TricksEndSuccess();
						skater.doSkateStand(false);
						skateboard.AttachRail(r);
						return;
					}
				}
			}
		}

		// Landing action while in air
		if (skater.ollie == 1 && skateboard.inAirPrev && skateboard.height > 0.3f)
		{
			if (skateboard.currentVelocity.y > 0.1f && skateboard.horizontal && skateboard.timerGrinding >= 0)
			{
				skater.doOllieUp();
				skateboard.doOllie(true);
				skateboard.PlayDust();
				PlayRecordableAudioClip(audioClipJump, Vector3.zero, 1);
			}
			else
			{
				skater.doSkateStand(false);
			}
		}

		// ***************
		// Select trick
		// ***************
		if (!skateboard.inAirPrev)
		{
			timerTrickSelect = 0;
		}

		TrickDefinition trickToDo = null;

		// Tricks are only picked inside the selection window, after 0.1 s of air. Centering the
		// stick resets the window timer, so several tricks fit in one jump.
		if (timerTrickSelect < TIMETOSELECTTRICK * Time.timeScale && skateboard.timerInAir > 0.1f && joyRsequence.Count > 0)
		{
			// check in order if there is a advanced trick directives
			if (joyRsequence.Count >= 2)
			{
				// Two-step gestures such as Up then UpLeft take priority over the single
				// direction.
				if (joyRsequence[joyRsequence.Count - 2] == JoyDirection.Up &&
					joyRsequence[joyRsequence.Count - 1] == JoyDirection.UpLeft)
				{
					trickToDo = pp.trickUpThenUpLeft;
				}
				else if (joyRsequence[joyRsequence.Count - 2] == JoyDirection.Up &&
						 joyRsequence[joyRsequence.Count - 1] == JoyDirection.UpRight)
				{
					trickToDo = pp.trickUpThenUpRight;
				}
				else if (joyRsequence[joyRsequence.Count - 2] == JoyDirection.Down &&
						 joyRsequence[joyRsequence.Count - 1] == JoyDirection.DownLeft)
				{
					trickToDo = pp.trickDownThenDownLeft;
				}
				else if (joyRsequence[joyRsequence.Count - 2] == JoyDirection.Down &&
						 joyRsequence[joyRsequence.Count - 1] == JoyDirection.DownRight)
				{
					trickToDo = pp.trickDownThenDownRight;
				}
			}

			if (trickToDo == null)
			{
				if (joyRsequence[joyRsequence.Count - 1] == JoyDirection.Up)
				{
					trickToDo = pp.trickUp;
				}
				else if (joyRsequence[joyRsequence.Count - 1] == JoyDirection.Down &&
					  (skateboard.height > 2f || skateboard.currentVelocity.y > 0.1f))
				{
					trickToDo = pp.trickDown;
				}
				else if (joyRsequence[joyRsequence.Count - 1] == JoyDirection.Left)
				{
					trickToDo = pp.trickLeft;
				}
				else if (joyRsequence[joyRsequence.Count - 1] == JoyDirection.Right)
				{
					trickToDo = pp.trickRight;
				}
				else if (joyRsequence[joyRsequence.Count - 1] == JoyDirection.UpLeft)
				{
					trickToDo = pp.trickUpLeft;
				}
				else if (joyRsequence[joyRsequence.Count - 1] == JoyDirection.UpRight)
				{
					trickToDo = pp.trickUpRight;
				}
				else if (joyRsequence[joyRsequence.Count - 1] == JoyDirection.DownLeft)
				{
					trickToDo = pp.trickDownLeft;
				}
				else if (joyRsequence[joyRsequence.Count - 1] == JoyDirection.DownRight)
				{
					trickToDo = pp.trickDownRight;
				}
			}
		}

		if (trickToDo != null && trickToDo.unlocked)
		{
			skater.doTrick(trickToDo);

			joyRdirectionSelectedTrick = joyRsequence[joyRsequence.Count - 1];
		}

		PlayerState playerState = gameSynchronizer.GetPlayerState(skater.photonView);

		if (skater.trick != stateTrick.None)
		{
			timerTrickSelect += deltaTime;
			// perform selected trick
			if (timerTrickSelect > TIMETOSELECTTRICK * Time.timeScale)
			{
				if (playerState == PlayerState.MultiplayerMine)
				{
					gameSynchronizer.SendStartOpponentLog(skateboard.inAirStartRot3d, skateboard.rot3dnow);
					NetworkManager.Instance.localPlayer.playerSkater.lastSentRotation = skateboard.rot3dnow;
				}

				TrickTextUpdate();
			}
		}
		else
		{
			if (joyRdirection == JoyDirection.Center)
			{
				joyRdirectionSelectedTrick = JoyDirection.Center;
				if (timerTrickSelect > 0)
				{
					timerTrickSelect = 0;

					// The flag is set just before it is tested, so the message goes out whenever
					// this skater owns the turn and has a new trick.
					sendOpponentStartLog = true;
					if (playerState == PlayerState.MultiplayerMine && sendOpponentStartLog && skater.sendNewTrick)
					{
						gameSynchronizer.SendTrickTextSingleTrickEnd((int)skateboard.GetRotationSinceAirStart(), currentMessage != null ? currentMessage.points : -1,
							currentSubMessage != null ? currentSubMessage.points : -1);
						sendOpponentStartLog = false;
						skater.sendNewTrick = false;
					}

					TrickTextSingleTrickEnd();
				}
			}
		}

		// The trick ends once the stick is centered and the board's trick rotation is back to
		// zero.
		if (skater.trick != stateTrick.None && joyRdirection == JoyDirection.Center && skater.boardRotation == Vector3.zero)
		{
			skater.doTrickEnd();
		}
	}

	public void TrickTextSingleTrickEnd(int rotationSinceJump = -66666666, int messagePoints = -1, int submessagePoints = -1)
	{
		// -1 means keep the current points. -66666666 for the rotation means measure it locally;
		// the opponent path passes real values.
		if (messagePoints != -1 && currentMessage != null)
		{
			currentMessage.SetPoints(messagePoints);
		}

		if (submessagePoints != -1 && currentSubMessage != null)
		{
			currentSubMessage.SetPoints(submessagePoints);
		}

		if (rotationSinceJump == -66666666)
		{
			rotationSinceJump = (int)skateboard.GetRotationSinceAirStart();
		}

		// for next trick 180 degree
		trickRotation = rotationUpdate = (rotationSinceJump + 45) / 180 * 180;
		currentTrick = null;
		audioSourceScore.Stop();
	}

	public void TrickTextAllTricksFailed(int subPoints = -1)
	{
		// Zeroes the shown points, drops any multiplier and clears both variation lists, so a
		// failed combo leaves no bonus state behind.
		if (currentMessage != null)
		{
			currentMessage.SetPoints(0);
		}

		if (subPoints != -1 && currentSubMessage != null)
		{
			currentSubMessage.SetPoints(subPoints);
		}

		if (currentMultiplierMessage != null)
		{
			currentMultiplierMessage.timeToLiveLeft = 0.0f;
			currentMultiplierMessage = null;
			multiplier = 1;
		}

		trickSequence.Clear();
		trickSequenceOneJump.Clear();
	}

	public void TrickTextAllTricksEnd(int points = -66666666, int subPoints = -1)
	{
		if (currentMessage != null)
		{
			// Same formula as TricksEndSuccess when no points are passed. The opponent path passes
			// the final number explicitly.
			if (comboCount > 1)
			{
				currentMessage.SetText("完美衔接");
				if (points == -66666666)
				{
					currentMessage.SetPoints(currentMessage.points * comboCount * multiplier);
				}
				else
				{
					currentMessage.SetPoints(points);
				}
			}
			else if (points == -66666666)
			{
				currentMessage.SetPoints(currentMessage.points * multiplier);
			}
			else
			{
				currentMessage.SetPoints(points);
			}
		}

		if (subPoints != -1 && currentSubMessage != null)
		{
			currentSubMessage.SetPoints(subPoints);
		}

		ResetMultiplier();
	}

	private void PlayScoreEffect(int scoreTrick)
	{
		scoreAddedCount++;

		// Scores below half of trickDefinitions[1]'s base points get no effect. A new best gets a
		// strong shake. From the third score on, a trick above the average score (score / count)
		// gets a milder one.
		if (scoreTrick < pp.trickDefinitions[1].attributePoints.value * 0.5f)
		{
			return;
		}

		if (scoreTrick > highestScoreTrick)
		{
			highestScoreTrick = scoreTrick;
			PlayRecordableAudioClip(audioClipScoreEffect2, Vector3.zero, 1.0f);
			cameraMove.Shake(1.5f);
		}
		else if (scoreAddedCount >= 3)
		{
			if (scoreTrick > score.Value/scoreAddedCount)
			{
				PlayRecordableAudioClip(audioClipScoreEffect2, Vector3.zero, 0.5f);
				cameraMove.Shake(0.75f);
			}
		}
	}

	public void AddTrickToVariationList(TrickDefinition trickDef, bool isCombo)
	{
		trickSequenceOneJump.Add(trickDef.trickNo);

		// In a combo, repeating the same trick as the previous one is not counted again for
		// variation.
		if (isCombo && trickSequence.Count > 0)
		{
			int lastTrick = trickSequence[trickSequence.Count - 1];
			if (trickDef.trickNo == lastTrick)
			{
				return;
			}
		}
		trickSequence.Add(trickDef.trickNo);
	}

	public int CalcVarationBonus(int score, out int bonusCount)
	{
		bonusCount = 0;

		// If the current jump held at least three tricks and all had the same number, the method
		// returns 0.
		bool doBonus = true;
		if (trickSequenceOneJump.Count >= 3)
		{
			int firstOneJumpTrick = trickSequenceOneJump[0];
			for (int i = 1; i < trickSequenceOneJump.Count; i++)
			{
				if (trickSequenceOneJump[i] != firstOneJumpTrick)
				{
					doBonus = false;
					break;
				}
			}
		}
		else
		{
			doBonus = false;
		}
		trickSequenceOneJump.Clear();

		if (trickSequence.Count < 2)
		{
			return 0;
		}

		// Any repeated trick number in the sequence cancels the bonus. The list is then cut down
		// to its last trick so the next combo starts from it.
		for (int i = 0; i < trickSequence.Count; i++)
		{
			int n = trickSequence[i];
			for (int j = i + 1; j < trickSequence.Count; j++)
			{
				if (trickSequence[j] == n)
				{
					int lastTrick = trickSequence[trickSequence.Count - 1];
					trickSequence.Clear();
					trickSequence.Add(lastTrick);
					return 0;
				}
			}
		}

		if (doBonus)
		{
			return 0;
		}

		// Bonus rate is 0.1 + 0.05 per trick: three distinct tricks give 0.25, so 1000 points give
		// 250 with bonusCount 2.
		float bonus = 0.1f + trickSequence.Count * 0.05f;

		bonusCount = trickSequence.Count - 1;

		return (int)(score * bonus);
	}

	public void ResetMultiplier()
	{
		// Removes the multiplier message and sets the factor back to 1; without a message the
		// factor is left unchanged.
		if (currentMultiplierMessage != null)
		{
			currentMultiplierMessage.SetText(string.Empty);
			currentMultiplierMessage.timeToLiveLeft = 0.0f;
			currentMultiplierMessage = null;
			multiplier = 1;
		}
	}

	public void ApplyTurnToMultipliers(bool showSelf)
	{
		// Tells every multiplier whose turn is shown, so it can update its own state.
		for (int i = 0; i < multipliers.Count; i++)
		{
			Multiplier m = multipliers[i];
			m.showSelf = showSelf;
			m.UpdateState();
		}
	}

	public void ResetForChangeTurn()
	{
		// Clears all trick state between turns and shows the turn change in the HUD.
		currentTrick = null;

		SetMessagesNull();
		ResetTrickCounters();
		showOpponentMessages = false;
		sendOpponentStartLog = true;

		ResetMultiplier();

		hud.ShowTurn();
	}

	public void ResetTrickCounters()
	{
		trickPointsMultiplier = 1.0f;
		comboCount = 1;
		rotationUpdate = 0;
		trickRotation = 0;
		railDuration = 0f;
		trickSequenceOneJump.Clear();
	}

	public void GrindTextUpdate(int points = -66666666)
	{
		// Grinding scores as trickDefinitions[0], and currentTrick is set to it.
		TrickDefinition curTrick = currentTrick = pp.trickDefinitions[0];

		if (points == -66666666)
		{
			if (currentMessage == null)
			{
				// A new grind restarts the duration; otherwise it grows by the frame time.
				railDuration = 0;
			}
			else
			{
				railDuration += deltaTime;
			}

			points = currentMessage != null ? currentMessage.points : 0;

			float factor = 1.0f;
			// The earning rate is 2 × base points per second at full strength. After 0.75 s it
			// tapers down to 0.215 of that at 1.215 s. With base 100 at 60 fps, that is about 3
			// points per frame before the taper.
			if (railDuration > 0.75f)
			{
				factor = GameEngineMath.ScaleValueInvertedWithSourceClamped(railDuration, 0.75f, 1.215f, 1.0f, 0.215f);
			}

			points += (int)((curTrick.attributePoints.value * 2f) * deltaTime * factor);
		}

		if (currentMessage == null)
		{
			ResetTrickCounters();
			// Slot 1 is used when a multiplier message is showing, slot 0 otherwise.
			currentMessage = messages.NewMessage(currentMultiplierMessage != null ? 1 : 0, curTrick.trickName.ToUpper(), points);

			PlayRecordableAudioClip(audioClipTrickSelected, Vector3.zero, 1.0f);

			AddTrickToVariationList(curTrick, false);
			if (!audioSourceScore.isPlaying)
			{
				audioSourceScore.pitch = 1.0f;
				audioSourceScore.Play();
			}
		}
		else
		{
			currentMessage.SetText(curTrick.trickName.ToUpper());
			currentMessage.SetPoints(points);
		}
	}

	public void VariationBonusText(int bonusCount, int points)
	{
		if (currentMessage != null)
		{
			// The bonus is added to the main message and shown as an extra sub line after the
			// combo entries.
			currentMessage.AddPoints(points);
			messages.NewSubMessage(currentMessage, comboCount + 1, "技巧奖励 ", points);
		}
	}

	public int GetActiveMessagePoints()
	{
		// The sub message, if any, is the one currently scoring. Without any message the result is
		// -66666666.
		Message activeMessage = currentSubMessage != null ? currentSubMessage : currentMessage;

		if (activeMessage != null)
		{
			return activeMessage.points;
		}

		return -66666666;
	}

	public void SetActiveMessagePoints(int points)
	{
		Message activeMessage = currentSubMessage != null ? currentSubMessage : currentMessage;

		if (activeMessage != null)
		{
			activeMessage.SetPoints(points);
		}
	}

	public void TrickTextUpdate()
	{
		if (this.currentMessage == null)
		{
			ResetTrickCounters();
		}

		TrickDefinition trickToShow = !showOpponentMessages ? skater.trickDef : NetworkManager.Instance.opponentPlayer.playerSkater.skater.trickDef;
		Skateboard sb = !showOpponentMessages ? skateboard : NetworkManager.Instance.opponentPlayer.playerSkater.skateboard;
		float rotationSinceJump = sb.GetRotationSinceAirStart();
		// Float division, then truncation: a rotation of 200 gives 245/180 = 1.36, so 180. The
		// name gains a half-turn prefix once this passes the rotation of the previous trick.
		int rotationUpdateSinceJump = (int)((rotationSinceJump + 45) / 180) * 180;

		string trickName = string.Empty;

		//Get the new rotation when bigger than the last one
		if (rotationUpdateSinceJump > trickRotation)
		{
			trickName = "" + Mathf.Abs(rotationUpdateSinceJump - trickRotation) + "  ";
		}

		trickName += "" + trickToShow.trickName.ToUpper();

		// Points per frame are base × frame time × multiplier: base 120 at 60 fps with multiplier
		// 1.5 gives 3.
		int trickPointsDeltaFloat = (int)(trickToShow.attributePoints.value * deltaTime * trickPointsMultiplier);

		//Only check when rotation updates
		if (rotationUpdateSinceJump > rotationUpdate && currentTrick != null
			&& !currentTrick.ignoreRotationForScore)
		{
			Message currentActiveMessage = currentSubMessage != null ? currentSubMessage : currentMessage;

			if (currentActiveMessage != null)
			{
				trickPointsMultiplier += 0.5f;
				currentActiveMessage.SetText(trickName);
			}

			rotationUpdate = rotationUpdateSinceJump;
		}

		if (currentMessage == null)
		{
			currentTrick = trickToShow;
			currentMessage = messages.NewMessage(currentMultiplierMessage != null ? 1 : 0, trickName, trickPointsDeltaFloat);
			PlayRecordableAudioClip(this.audioClipTrickSelected, Vector3.zero, 1f);
			AddTrickToVariationList(trickToShow, false);
			audioSourceScore.pitch = 1f;
			audioSourceScore.Play();
		}
		else if (trickToShow == this.currentTrick)
		{
			currentMessage.AddPoints(trickPointsDeltaFloat);
			if (currentSubMessage != null)
			{
				currentSubMessage.AddPoints(trickPointsDeltaFloat);
			}
		}
		else
		{
			this.currentTrick = trickToShow;
			this.comboCount++;
			if (comboCount > 1)
			{
				audioSourceMisc.pitch = 1.0f + comboCount * 0.1f;
			}

			if (comboCount == 2)
			{
				messages.NewSubMessage(this.currentMessage, 1, this.currentMessage.text, this.currentMessage.points);
			}

			this.currentMessage.SetText("完美衔接  " + this.comboCount + " x");
			this.currentMessage.AddPoints(trickPointsDeltaFloat);
			this.currentSubMessage = messages.NewSubMessage(this.currentMessage, this.comboCount, trickName, trickPointsDeltaFloat);

			PlayRecordableAudioClip(this.audioClipTrickSelected, Vector3.zero, 1f);
			AddTrickToVariationList(trickToShow, true);
			if (!audioSourceScore.isPlaying)
			{
				audioSourceScore.Play();
			}
		}
	}

	public void PlayPushSound(AudioClip clipPush)
	{
		// Slight random pitch variation keeps repeated pushes from sounding identical.
		audioSourceMisc.volume = 0.825f;
		audioSourceMisc.pitch = UnityEngine.Random.Range(0.875f, 1.15f);
		audioSourceMisc.PlayOneShot(clipPush);
	}


	void updateTime()
	{
		// The clock stops while paused, while watching the opponent's turn, and when timerActive
		// is false.
		if (!isGameRunning || IsPause() || skater.isWatching || !timerActive)
		{
			return;
		}

		if (NetworkManager.Instance.IsMultiPlayer())
		{
			// In multiplayer, time comes from real time since the turn began, so a scaled or
			// paused timeScale does not slow it.
			if (NetworkManager.Instance.localPlayer.hasTurn)
			{
				time = gameTime - ((Time.realtimeSinceStartup - roundStartTime) + roundStartTimeOffset);
			}
		}
		else
		{
			time -= deltaTime;
		}

		if (time < 0)
		{
			time = 0;
		}

		// Only whole-second drops are sent, and only by the owner.
		if ((int)time < lastSentTime && gameSynchronizer.GetPlayerState(skater.photonView) == PlayerState.MultiplayerMine)
		{
			gameSynchronizer.SendPlayTime((int)time);
			lastSentTime = (int)time;
		}
	}

	void updateJoypad()
	{
		// Taunts are allowed only when not paused and after the intro.
		hud.buttonTaunt.interactable = !global.isPaused && intro < 0;

		if(GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected())
		{
			if (!hud.buttonTaunt.interactable || isGameRunning)
			{
				hud.buttonTaunt.gameObject.SetActive(false);
			}
			else
			{
				hud.buttonTaunt.gameObject.SetActive(true);
			}
		}

		// While input is ignored, sticks and buttons are cleared every frame, so nothing stale
		// fires afterwards.
		if (ignoreControls)
		{
			joypad.showControls = false;

			if (isTutor)
				joypad.showControls = start > 0;

			joypad.joyL = Vector2.zero;
			joypad.joyR = Vector2.zero;
			joypad.ButtonReset(1, false);
			joypad.ButtonReset(2, false);
			joypad.ButtonReset(3, false);
		}
		else
		{
			joypad.showControls = true;
		}

		// Show no joypads in Presentation Mode
		if (GameEngineSingleton<GameProfile>.Instance.presentationMode)
		{
			joypad.showControls = false;
		}
		
		if (isTutor)
		{
			hud.buttonPause.interactable = !tutorVisible;
			hud.buttonTaunt.interactable = false;
		}

		#region control button visibility & position

		if ((joypad.hasTouch && !GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected()))
		{
			// The on-screen jump button is only shown on the ground, when not pressed, with the
			// right stick at rest and no ollie running.
			joypad.showButton3 = skateboard.timerInAir < 0.1f && !joypad.ButtonPush(3, false) && joyRdirection == JoyDirection.Center && skater.ollie == 0;
		}
		else
		{
			joypad.showButton3 = false;
		}
		#endregion


		// Same Up/Down gesture test as in trick selection, so the icons show the tricks that input
		// would reach.
		bool firstUp = false, firstDown = false;
		if (joyRsequence.Count == 1)
		{
			firstUp = joyRsequence[joyRsequence.Count - 1] == JoyDirection.Up;
			firstDown = joyRsequence[joyRsequence.Count - 1] == JoyDirection.Down;
		}
		else if (joyRsequence.Count >= 2)
		{
			firstUp = joyRsequence[joyRsequence.Count - 2] == JoyDirection.Up ||
					  joyRsequence[joyRsequence.Count - 1] == JoyDirection.Up;

			firstDown = joyRsequence[joyRsequence.Count - 2] == JoyDirection.Down ||
						joyRsequence[joyRsequence.Count - 1] == JoyDirection.Down;
		}

		SetJoypadImage(joypad.imageUp, pp.trickUp, pp.trickUp, JoyDirection.Up, firstUp, firstDown);
		SetJoypadImage(joypad.imageUpRight, pp.trickUpRight, pp.trickUpThenUpRight, JoyDirection.UpRight, firstUp, firstDown);
		SetJoypadImage(joypad.imageRight, pp.trickRight, pp.trickRight, JoyDirection.Right, firstUp, firstDown);
		SetJoypadImage(joypad.imageDownRight, pp.trickDownRight, pp.trickDownThenDownRight, JoyDirection.DownRight, firstUp, firstDown);
		SetJoypadImage(joypad.imageDown, pp.trickDown, pp.trickDown, JoyDirection.Down, firstUp, firstDown);
		SetJoypadImage(joypad.imageDownLeft, pp.trickDownLeft, pp.trickDownThenDownLeft, JoyDirection.DownLeft, firstUp, firstDown);
		SetJoypadImage(joypad.imageLeft, pp.trickLeft, pp.trickLeft, JoyDirection.Left, firstUp, firstDown);
		SetJoypadImage(joypad.imageUpLeft, pp.trickUpLeft, pp.trickUpThenUpLeft, JoyDirection.UpLeft, firstUp, firstDown);


		if (!GameEngineSingleton<Autoplay>.Instance.isAutoplayActive)
		{
			return;
		}

		bool isMulti = NetworkManager.Instance.IsMultiPlayer();

		// In multiplayer, autoplay only drives on its own turn while time is left.
		if (isMulti && !(isMulti && NetworkManager.Instance.localPlayer.hasTurn && time > 0))
		{
			return;
		}

		autoPlayTimerL -= deltaTime;
		if (autoPlayTimerL < 0)
		{
			autoPlayL = new Vector2(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(-1.0f, 1.0f));
			autoPlayTimerL = 1;
		}
		joypad.joyL = autoPlayL;

		autoPlayTimerR -= deltaTime;
		if (autoPlayTimerR < 0)
		{
			autoPlayR = Vector2.zero;

			// 4 of 12 rolls press the jump button, 4 set a cardinal right-stick direction, and 4
			// leave it neutral. A new roll comes every 0.5–0.7 s.
			switch (UnityEngine.Random.Range(0, 12))
			{
				case 0:
				case 1:
				case 2:
				case 3:
					joypad.button3 = 1;
					break;

				case 4:
					autoPlayR = new Vector2(0f, 1f);
					break;

				case 5:
					autoPlayR = new Vector2(1f, 0f);
					break;

				case 6:
					autoPlayR = new Vector2(0f, -1f);
					break;

				case 7:
					autoPlayR = new Vector2(-1f, 0f);
					break;

				default:
					break;
			}

			autoPlayTimerR = UnityEngine.Random.Range(0.5f, 0.7f);
		}
		joypad.joyR = autoPlayR;
	}

	private void SetJoypadImage(Image image, TrickDefinition trick, TrickDefinition trickAdvanced, JoyDirection imagePosition, bool firstUp, bool firstDown)
	{
		bool trickIsSelectedOrUnlocked = false;

		// show deltas, after 0.3s
		if (timerTrickSelect > TIMETOSELECTTRICK && joyRdirectionSelectedTrick != imagePosition)
		{
			trickIsSelectedOrUnlocked = true;
		}

		if (!firstUp && !firstDown)
		{
			if (!trick.unlocked)
			{
				trickIsSelectedOrUnlocked = true;
			}

			// Locked tricks fade to clear. The lerp rate scales with deltaTimeFactor, and
			// Color.Lerp clamps it at 1.
			image.color = Color.Lerp(image.color, !trickIsSelectedOrUnlocked ? Color.white : Color.clear, 0.3f * Game.deltaTimeFactor);
			image.sprite = trick.joypadIcon;
		}
		else
		{
			// In an Up or Down gesture, the left, right and opposite-half icons fade. The
			// remaining ones show the two-step trick icons.
			if (imagePosition == JoyDirection.Left || imagePosition == JoyDirection.Right)
			{
				trickIsSelectedOrUnlocked = true;
			}

			if (firstUp)
			{
				if (imagePosition == JoyDirection.Down || imagePosition == JoyDirection.DownLeft || imagePosition == JoyDirection.DownRight)
				{
					trickIsSelectedOrUnlocked = true;
				}
			}

			if (firstDown)
			{
				if (imagePosition == JoyDirection.Up || imagePosition == JoyDirection.UpLeft || imagePosition == JoyDirection.UpRight)
				{
					trickIsSelectedOrUnlocked = true;
				}
			}

			if (!trickAdvanced.unlocked)
			{
				trickIsSelectedOrUnlocked = true;
			}

			image.color = Color.Lerp(image.color, !trickIsSelectedOrUnlocked ? Color.white : Color.clear, 0.3f * Game.deltaTimeFactor);
			image.sprite = trickAdvanced.joypadIcon;
		}
	}

	public void PlayOpponentTimeOutHorn()
	{
		// Played once per Game instance, however often the opponent's timeout is reported.
		if (!opponentHornPlayed)
		{
			PlayRecordableAudioClip(this.audioClipHorn, Vector3.zero, 1f);
			opponentHornPlayed = true;
		}
	}

	void endPeriodAndGame()
	{
		// When time runs out the end sequence begins: endRun 1, with the horn and the local
		// time-over flag set.
		if (time <= 0 && end == 0)
		{
			time = 0f;
			end = 1;
			endRun = 1;
			timer = 0.0f;

			PlayRecordableAudioClip(audioClipHorn, Vector3.zero, 1f);
			if (NetworkManager.Instance.IsMultiPlayer())
			{
				NetworkManager.Instance.localPlayer.timeOver = true;
			}
			timer = 0;
			timerSound = 0;
		}

		// After 1 s, multiplayer sends the final score and passes the turn; single player shows
		// the summary.
		if (endRun == 1 && timer > 1)
		{
			endRun++;
			timer = 0.0f;

			ResetMultiplier();

			if (NetworkManager.Instance.IsMultiPlayer())
			{
				if (gameSynchronizer.isMatchRunning)
				{
					gameSynchronizer.SendFinalScore(score.Value);
					gameSynchronizer.RequestTurnChange();
				}
			}
			else
			{
				hud.ShowPauseRecordCameraButtons(false);
				hud.ShowSummary();
			}

			if (!isTutor)
			{
				// Track for rewards
				GameEngineSingleton<Items>.Instance.AccountForReward(RewardConditionType.GamesPlayed);
			}
		}
		else if (endRun == 2)
		{
			if (NetworkManager.Instance.IsMultiPlayer())
			{
				// Waits until both players have finished, or the opponent has left.
				if (NetworkManager.Instance.localPlayer.hasFinished && (NetworkManager.Instance.opponentPlayer.hasFinished || NetworkManager.Instance.opponentPlayer.leftGame))
				{
					endRun++;
					timer = 0.0f;
				}
			}
			else
			{
				endRun++;
			}
		}

		if (endRun == 3)
		{
			ActivateCameraSetting(2);
			if (NetworkManager.Instance.IsMultiPlayer())
			{
				int localPlayerScore = NetworkManager.Instance.localPlayer.score.Value;
				int opponentScore = NetworkManager.Instance.opponentPlayer.score.Value;
				Stick loser = null;
				// A stored match result decides the winner. Without one the scores are compared;
				// on a tie the local skater counts as winner and the opponent as loser.
				if (pp.multiplayerResult != null)
				{
					if (pp.multiplayerResult.win)
					{
						winner = skater;
						loser = opponentPlayerSkater.skater;
					}
					else if (pp.multiplayerResult.draw)
					{
						winner = null;
					}
					else
					{
						winner = opponentPlayerSkater.skater;
						loser = skater;	
					}
				}
				else
				{
					winner = localPlayerScore < opponentScore ? opponentPlayerSkater.skater : skater;
					loser = localPlayerScore >= opponentScore ? opponentPlayerSkater.skater : skater;
				}

				opponentPlayerSkater.skater.animationState = Stick.AnimationState.Unknown;
				opponentPlayerSkater.skater.doStand();
				if (opponentPlayerSkater.skateboard != null)
				{
					opponentPlayerSkater.skateboard.DisableTrails();
				}
				if (opponentPlayerSkater.skater.goofy)
				{
					opponentPlayerSkater.skater.SwitchGoofy();
					opponentPlayerSkater.skateboard.SwitchGoofy();
				}

				if (loser != null)
				{
					loser.isSad = true;
				}

				// The trophy goes into the winner's right hand at a fixed local offset. On a draw
				// only the draw text appears.
				if (winner == skater)
				{
					textWinner.gameObject.SetActive(true);
					textWinner.position = localPlayerSkater.startPosition.position - new Vector3(0f, 0.1f, 0f);

					pokal.gameObject.SetActive(true);
					pokal.parent = localPlayerSkater.skater.animatedCharacter.transformRightHand;
					pokal.localPosition = new Vector3(0.0472f, 0.2476f, -0.153f);
					pokal.localRotation = Quaternion.Euler(-45.053f, -28.36f, 97.658f);
				}
				else if (winner == opponentPlayerSkater.skater)
				{
					textYouLost.gameObject.SetActive(true);
					textYouLost.position = localPlayerSkater.startPosition.position - new Vector3(0f, 0.1f, 0f);

					pokal.gameObject.SetActive(true);
					pokal.parent = opponentPlayerSkater.skater.animatedCharacter.transformRightHand;
					pokal.localPosition = new Vector3(0.0472f, 0.2476f, -0.153f);
					pokal.localRotation = Quaternion.Euler(-45.053f, -28.36f, 97.658f);
				}
				else
				{
					textDraw.gameObject.SetActive(true);
					textDraw.position = localPlayerSkater.startPosition.position - new Vector3(0f, 0.1f, 0f);
				}
				GameEngineSingleton<GameEngineGameCenter>.Instance.SubmitScore(localPlayerScore);
			}
			else
			{
				winner = skater;
			}

			// The local skater is stood up and set back from goofy stance for the summary pose.
			if (localPlayerSkater.skater.isSkating || localPlayerSkater.skater.isPhysics())
			{
				localPlayerSkater.skater.Reset(false);
				localPlayerSkater.skater.doStand();
				if (localPlayerSkater.skateboard != null)
				{
					localPlayerSkater.skateboard.DisableTrails();
				}
			}
			if (localPlayerSkater.skater.goofy)
			{
				localPlayerSkater.skater.SwitchGoofy();
				localPlayerSkater.skateboard.SwitchGoofy();
			}

			endRun++;
			timer = 0.0f;
		}
		// Music
		if (endRun == 4 && timer > 0.5f)
		{
			if (winner != null && winner == skater)
			{
				GameEngineSingleton<GameEngineAudio>.Instance.StopBackgroundMusic();
				audioSourceDance.volume = 1;
				audioSourceDance.Play();
			}
			else
			{
				GameEngineSingleton<GameEngineAudio>.Instance.SetBackGroundMusicVolume(Defs.kBackgroundSummaryVolume);
			}

			endRun++;
			timer = 0.0f;
		}
		// Winner sound
		if (endRun == 5 && timer > 1.0f)
		{
			if (winner != null && winner == skater)
			{
				glitter.transform.position = winner.transform.position;
				glitter.Play();
				cameraMove.Shake(3);
				PlayRecordableAudioClip(audioClipGlitterGun, Vector3.zero, 1);
				PlayRecordableAudioClip(audioClipCrowdGoal, Vector3.zero, 1);
			}

			endRun++;
			timer = 0.0f;
		}
		// winner/looser animation

		if (endRun == 6 && winner != null && timer < 2.0f)
		{
			winner.doChearJump();
		}
	}

	void prepareRun()
	{
		joypad.Reset();
		// Training uses the configured training time of a logged-in user, but never less than 120
		// s. Autoplay rounds last 5 s.
		time = Defs.kBattleTime;

		if (isFastGame)
		{
			if (GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
			{
				time = GameEngineSingleton<PlayerAccount>.Instance.titleData.GameConfiguration.TrainingTime;
			}

			if (time < 120.0f)
			{
				time = 120.0f;
			}
		}

		if (GameEngineSingleton<Autoplay>.Instance.isAutoplayActive)
		{
			time = 5;
		}

		// The multiplayer clock subtracts elapsed real time from this value.
		gameTime = time;

		// Find start positions
		StartPosition[] arr = FindObjectsOfType<StartPosition>();
		foreach (StartPosition sp in arr)
		{
			// A start position matches the level's start index (0 without a level). Its
			// secondPlayer flag picks the slot, and a later match overwrites an earlier one.
			if ((pp.selectedLevelDefinition == null && sp.startPositionIndex == 0) ||
				(pp.selectedLevelDefinition != null && sp.startPositionIndex == pp.selectedLevelDefinition.levelStartPositionIndex))
			{
				if (sp.secondPlayer)
				{
					startPositionPlayer2 = sp;
				}
				else
				{
					startPositionPlayer1 = sp;
				}
			}
		}
		mainCamera.transform.position = startPositionPlayer1.position;
		audioSourceDance.Stop();
	}

	void OnApplicationQuit()
	{
	}

	public void ActivateMultiplier(int index, bool byOpponent = false)
	{
		AudioSource.PlayClipAtPoint(audioClipScoreEffect1, Vector3.zero);

		Multiplier mp = multipliers[index];

		// Collected learns whether the local player took it and returns the factor. Only a local
		// collect changes this player's multiplier and tells the opponent the index.
		int multiplierFactor = mp.Collected(byOpponent == false);

		if (!byOpponent)
		{
			this.multiplier = multiplierFactor;

			if (NetworkManager.Instance.IsMultiPlayer())
			{
				gameSynchronizer.SendMultiplier(mp.index);
			}
		}

		string text = "下一个技巧   x" + multiplierFactor;

		// One multiplier message is kept and its text updated, instead of stacking new ones.
		if (currentMultiplierMessage != null)
		{
			currentMultiplierMessage.SetText(text);
		}
		else
		{
			currentMultiplierMessage = messages.NewMultiplierMessage(text, -66666666);
		}
	}

	public void ActivateMultiplier(Multiplier mp, bool byOpponent = false)
	{
		ActivateMultiplier(mp.index, byOpponent);
	}

	private void UpdateDominationScoreShield(DominationData dominationData)
	{
		if (dominationData != null && dominationData.scoreShield != null)
		{
			// The shield shows the owner's score for the ramp, local or opponent.
			if (dominationData.isLocalOwner)
			{
				dominationData.scoreShield.UpdateScore(true, dominationData.rampScore);
			}
			else
			{
				dominationData.scoreShield.UpdateScore(false, dominationData.rampScoreOpponent);
			}
		}
	}

	private void CheckDomination(int rampScore)
	{
		bool isTimeOver = NetworkManager.Instance.IsMultiPlayer() && NetworkManager.Instance.localPlayer.timeOver;

		// Uses the ramp touched during the jump. Without a ramp or ownership data, only the ramp
		// reference is cleared.
		if (rampScore > 0 && !isTimeOver)
		{
			GameObject goRamp = skateboard.lastTouchedRamp;

			if (goRamp == null)
			{
				return;
			}

			DominationData dominationData = goRamp.GetComponent<DominationData>();

			if (dominationData == null)
			{
				return;
			}

			// A ramp changes hands when a trick beats the opponent's score on it. Domination
			// counts ramps (+1, opponent -1); CaptureTheRamp moves the ramp score itself.
			bool doDominationTakeover = !dominationData.isLocalOwner && rampScore > dominationData.rampScoreOpponent;
			if (doDominationTakeover)
			{
				dominationData.isLocalOwner = true;

				if (gameMode == GameMode.Domination)
				{
					score.Value++;
				}
				else if (gameMode == GameMode.CaptureTheRamp)
				{
					score.Value += rampScore;
				}

				GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(audioClipRampTakeover, false);

				//Send score to network manager (score encrypted)
				if (NetworkManager.Instance.localPlayer != null)
				{
					NetworkManager.Instance.localPlayer.score.Value = score.Value;
				}

				if (dominationData.isOpponentOwner)
				{
					if (NetworkManager.Instance.opponentPlayer != null)
					{
						if (gameMode == GameMode.Domination)
						{
							NetworkManager.Instance.opponentPlayer.score.Value--;
						}
						else if (gameMode == GameMode.CaptureTheRamp)
						{
							NetworkManager.Instance.opponentPlayer.score.Value -= dominationData.rampScoreOpponent;
						}
						SetOpponentScore(NetworkManager.Instance.opponentPlayer.score.Value);
					}
					dominationData.isOpponentOwner = false;
				}

				// Change color to player color
				goRamp.GetComponent<MeshRenderer>().sharedMaterial = dominationMaterial;
			}
			else if (gameMode == GameMode.CaptureTheRamp && dominationData.isLocalOwner && rampScore > dominationData.rampScore)
			{
				GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(audioClipRampTakeover, false);
				score.Value += rampScore - dominationData.rampScore;
			}

			if (rampScore > dominationData.rampScore)
			{
				dominationData.rampScore = rampScore;
			}

			if (gameSynchronizer.GetPlayerState(skater.photonView) == PlayerState.MultiplayerMine)
			{
				gameSynchronizer.SendDomination(goRamp.name, dominationData.rampScore, doDominationTakeover);
			}

			UpdateDominationScoreShield(dominationData);
		}

		// The ramp is forgotten after each committed trick, so the next trick needs a new touch.
		skateboard.lastTouchedRamp = null;
	}

	public void DominationByOpponent(string rampName, int rampScoreOpponent, bool takeOver)
	{
		// Mirror of CheckDomination for a takeover reported by the opponent, with the ramp found
		// by its object name.
		GameObject go = GameObject.Find(rampName);

		if (go == null)
		{
			return;
		}

		DominationData dominationData = go.GetComponent<DominationData>();

		if (dominationData == null)
		{
			return;
		}

		// The opponent gains the ramp. If it was ours we lose it: 1 in Domination, our stored ramp
		// score in CaptureTheRamp.
		if (takeOver)
		{
			dominationData.isOpponentOwner = true;

			if (gameMode == GameMode.Domination)
			{
				NetworkManager.Instance.opponentPlayer.score.Value++;
			}
			else if (gameMode == GameMode.CaptureTheRamp)
			{
				NetworkManager.Instance.opponentPlayer.score.Value += rampScoreOpponent;
			}

			GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(audioClipRampTakeover, false);

			if (dominationData.isLocalOwner)
			{
				if (gameMode == GameMode.Domination)
				{
					score.Value--;
				}
				else if (gameMode == GameMode.CaptureTheRamp)
				{
					score.Value -= dominationData.rampScore;
				}

				NetworkManager.Instance.localPlayer.score.Value = score.Value;
				dominationData.isLocalOwner = false;
			}

			SetOpponentScore(NetworkManager.Instance.opponentPlayer.score.Value);
			go.GetComponent<MeshRenderer>().sharedMaterial = dominationMaterialOpponent;
		}
		else if (gameMode == GameMode.CaptureTheRamp && !dominationData.isLocalOwner && rampScoreOpponent > dominationData.rampScoreOpponent)
		{
			GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(audioClipRampTakeover, false);
			NetworkManager.Instance.opponentPlayer.score.Value += rampScoreOpponent - dominationData.rampScoreOpponent;

			SetOpponentScore(NetworkManager.Instance.opponentPlayer.score.Value);
		}

		if (rampScoreOpponent > dominationData.rampScoreOpponent)
		{
			dominationData.rampScoreOpponent = rampScoreOpponent;
		}

		UpdateDominationScoreShield(dominationData);
	}

	public void StopAllSounds()
	{
		// Grind volume is also zeroed, so a restart begins silent.
		audioSourceGrind.volume = 0f;
		audioSourceGrind.Stop();
		audioSourceAir.Stop();
		audioSourceRide.Stop();
		audioSourceScore.Stop();
	}
	
	public void StopRailCollide()
	{
		if (skater != null && skater.skateboard != null)
		{
			skater.skateboard.railCollide = 0;
		}		
	}

	#region Tutor

	private void prepareTutor()
	{
		// Runs step setup once. GameObject.Find only returns active objects, so every step sign is
		// cached before all but the current one are hidden.
		if (tutorStep == 0)
		{
			tutorStep++;

			AdjustSigns();

			for (int i = 1; i <= tutorSteps; i++)
			{
				tutorStepsGO[i] = GameObject.Find("Step" + i);
				bool active = i == tutorStep;
				tutorStepsGO[i].SetActive(active);
			}
		}

		finger = GameObject.Find("TutorFinger");
		tutor = GameObject.Find("TutorStickman");

		joypad.Reset();

		// Later calls reset the current step: clock, score, trigger flags, failure, slow motion,
		// and the start position whose index equals tutorStep.
		time = 0.0f;

		timer = 0.0f;
		score.Value = 0;
		tutorTimerPrepare = 0.0f;

		tutorTrigger2Hit = false;
		tutorTrigger3Hit = false;
		tutorTrickDone = false;
		tutorDialogShown = false;

		timerGround = 0.0f;
		failed = false;

		Time.timeScale = 1.0f;
		Time.fixedDeltaTime = 1.0f / 60.0f;

		playedTutorSlomo = false;

		// Find start positions
		StartPosition[] arr = FindObjectsOfType<StartPosition>();
		foreach (StartPosition sp in arr)
		{
			if (sp.startPositionIndex == tutorStep)
			{
				startPositionPlayer1 = sp;
				startPositionPlayer2 = sp;
			}
		}

		// On the first call in Start no skater exists yet; on later calls the rider is put back at
		// the step's start.
		if (skateboard != null && skateboard.rigid != null)
		{
			ResetSkater();
			skateboard.Reset(startPositionPlayer1.position, startPositionPlayer1.rotation);
		}
	}

	public void OnControllerConnected()
	{
		if (isTutor)
		{
			AdjustSigns();
		}
	}

	public void OnControllerDisconnected()
	{
		if (isTutor)
		{
			AdjustSigns();
		}
	}

	private void AdjustSigns()
	{
		// Touch hints show without a controller and console hints with one, so a change of
		// controller switches them.
		bool mobile = !GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected();

		GameObject[] m = GameObject.FindGameObjectsWithTag("TutorialMobile");
		GameObject[] c = GameObject.FindGameObjectsWithTag("TutorialConsole");

		foreach (GameObject d in m)
		{
			d.GetComponent<SpriteRenderer>().enabled = mobile;
		}

		foreach (GameObject d in c)
		{
			d.GetComponent<SpriteRenderer>().enabled = !mobile;
		}
	}

	private void updateTutor()
	{
		// Nothing happens until the intro has ended.
		if (intro != -1)
		{
			return;
		}

		// Time spent touching the ground; step 3 needs more than 0.05 s of it before judging the
		// landing.
		if (skateboard.hasGroundContact())
		{
			timerGround += Time.deltaTime;
		}
		else
		{
			timerGround = 0.0f;
		}

		float oldTutorTimerPrepare = tutorTimerPrepare;
		tutorTimerPrepare -= Game.deltaTime;

		// wait for next step
		if (tutorTimerPrepare > 0.0f)
		{
			return;
		}

		if (oldTutorTimerPrepare > 0.0f && tutorTimerPrepare <= 0.0f)
		{
			// disable old 'step' sign and enable next
			if (!tutorStepsGO[tutorStep].activeSelf)
			{
				tutorStepsGO[tutorStep - 1].SetActive(false);
				tutorStepsGO[tutorStep].SetActive(true);
				AdjustSigns();
				for (int i = 0; i < skateboard.tutorTrigger.Length; i++)
				{
					skateboard.tutorTrigger[i] = 0;
				}
				playedTutorSlomo = false;
			}

			// prepare next step / reset
			prepareTutor();
			return;
		}

		// trigger to 'end step'
		if (tutorStep < tutorSteps)
		{
			// Reaching the end trigger, or failing, sounds the horn and starts a short countdown:
			// 0.5 s on step 1 and 1 s otherwise.
			if (skateboard.tutorTrigger[1] > 0 || failed)
			{
				if (Time.timeScale != 0)
				{
					Time.timeScale = 1.0f;
				}

				PlayRecordableAudioClip(audioClipHorn, Vector3.zero, 1.0f);

				tutorTimerPrepare = tutorStep != 1 ? 1.0f : 0.5f;
			}
		}

		if (!tutorDialogShown)
		{
			bool isAnimated = true;
			// A new step's dialog appears without animation; a repeated step animates it.
			if (tutorStep > lastTutorStep)
			{
				isAnimated = false;
			}
			switch (tutorStep)
			{
				case 1:
					global.hud.ShowDialog("学习如何滑动", new List<string> { "小兵滑轮跑酷", string.Empty, "1. 使用左遥控杆进行滑板控制", "2. 在锥形筒内滑动" }, isAnimated, "继续");
					break;
				case 2:
					if (GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected())
					{
						global.hud.ShowDialog("如何跳", new List<string> { "1. 加快速度，向右滑到坡道上", "2. 向右移动，并且保持住", "3. 松开右遥控杆以跳下" }, isAnimated, "继续");
					}
					else
					{
						global.hud.ShowDialog("如何跳", new List<string> { "1. 加快速度，向右滑到坡道上", "2. 按住豚跳按钮", "3. 松开豚跳按钮" }, isAnimated, "继续");
					}
					break;
				case 3:
					if (GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected())
					{
						global.hud.ShowDialog("如何做技巧",
							new List<string> { "1. 从斜坡上跳下来", "2. 空中飞行时，向右移动", "    向左移动，表演技巧", "3. 在着陆前保持技巧并释放" }, isAnimated, "继续");
					}
					else
					{
						global.hud.ShowDialog("如何做技巧",
							new List<string> { "1. 从斜坡上跳下来", "2. 在空中，按下豚跳按钮", "    并将其向左移动，表演技巧", "3. 在着陆前保持技巧并释放" }, isAnimated, "继续");
					}
					break;
				case 4:
					if (GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected())
					{
						global.hud.ShowDialog("研磨技巧",
							new List<string> { "1. 靠近栏杆滑动", "2. 向下移动右遥控杆并松开 ", "    跳到轨道上", "3. 用右遥控杆从轨道上跳下来" }, isAnimated, "继续");
					}
					else
					{
						global.hud.ShowDialog("研磨技巧",
							new List<string> { "1. 靠近栏杆滑动", "2. 用豚跳按钮跳到轨道上", "3. 再按一下豚跳按钮跳下轨道" }, isAnimated, "继续");
					}
					break;
				case 5:
					global.hud.ShowDialog("半管", 
						new List<string> { "1. 滑上一半", "2. 用左遥控杆保持滑动方向", "3. 在到达终点之前带板起跳", 
							"4. 在空中表演技巧和旋转" }, isAnimated, "继续");
					break;
				default:
					global.hud.ShowDialog("全管",
						new List<string> { "做得好，你完成了教程", string.Empty, "现在你可以自由去实践了" },
						isAnimated, "继续", true);
					break;
			}

			lastTutorStep = tutorStep;

			tutorDialogShown = true;
			tutorVisible = true;
			tutor.GetComponent<Animator>().Play("Show");

			if (tutorStep <= 3 && finger != null)
			{
				if (GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected())
				{
					finger.gameObject.SetActive(false);
				}
				else
				{
					finger.GetComponent<Image>().enabled = true;
					finger.GetComponent<Animator>().Play("Step" + tutorStep);
				}
			}
		}

		if (global.menuManager.CurrentMenu == null && tutorVisible)
		{
			tutor.GetComponent<Animator>().Play("Hide");
			tutorVisible = false;
			if (finger != null)
			{
				finger.GetComponent<Image>().enabled = false;
			}
		}

		// While a dialog is open, input is cleared, a grounded board is stopped, and its heading
		// is held at the start.
		if (global.menuManager.CurrentMenu != null)
		{
			joypad.Reset();
			if (!skateboard.inAir)
			{
				skateboard.rigid.velocity = Vector3.zero;
			}

			skateboard.rot3d = startPositionPlayer1.rotation;
		}

		joypad.showControlsRight = tutorStep != 1;

		// Inside trigger 4, timeScale moves 10% per step toward 0.2, and back toward 1 outside it.
		// The physics step shrinks with it so motion stays smooth.
		Time.timeScale = Mathf.Lerp(Time.timeScale, skateboard.tutorTrigger[4] > 0 ? .2f : 1f, .1f);
		Time.fixedDeltaTime = 1.0f / 60.0f * Time.timeScale;

		if (skateboard.tutorTrigger[4] > 0 && !playedTutorSlomo)
		{
			GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(audioClipSlomo, false, 1f);
			playedTutorSlomo = true;
		}

		bool success = false;

		if (tutorStep == 1)
		{
			if (skateboard.tutorTrigger[2] > 0)
			{
				success = true;
			}
		}
		else if (tutorStep == 2)
		{
			// Step 2 succeeds only if the skater jumped at trigger 2 before reaching trigger 3;
			// reaching trigger 3 without it fails.
			if (skateboard.tutorTrigger[2] > 0 && skater.ollie > 0)
			{
				tutorTrigger2Hit = true;
			}
			if (!tutorTrigger2Hit && skateboard.tutorTrigger[3] > 0)
			{
				failed = true;
			}
			if (tutorTrigger2Hit && skateboard.tutorTrigger[3] > 0)
			{
				success = true;
			}
		}
		else if (tutorStep == 3)
		{
			if (skateboard.tutorTrigger[2] > 0 && skater.ollie > 0)
			{
				tutorTrigger2Hit = true;
			}
			// Step 3 also needs a scoring trickDefinitions[1] trick, and a clean landing past
			// trigger 3.
			if (tutorTrigger2Hit && currentTrick == pp.trickDefinitions[1] && currentMessage != null && currentMessage.points > 0)
			{
				tutorTrickDone = true;
			}
			if (!tutorTrigger2Hit && skateboard.tutorTrigger[3] > 0)
			{
				failed = true;
			}
			if (tutorTrigger2Hit && skateboard.tutorTrigger[3] > 0 && timerGround > 0.05f)
			{
				if (tutorTrickDone && skater.faint == 0)
				{
					success = true;
				}
				else
				{
					failed = true;
				}
			}
		}
		else if (tutorStep == 4)
		{
			// Step 4 succeeds once the grind message passes 300 points.
			if (currentTrick == pp.trickDefinitions[0] && currentMessage != null && currentMessage.points > 300)
			{
				tutorTrickDone = true;
			}
			if (tutorTrickDone)
			{
				success = true;
			}
		}
		else if (tutorStep == 5)
		{
			if (skateboard.tutorTrigger[2] > 0)
			{
				tutorTrigger2Hit = true;
			}
			if (skateboard.tutorTrigger[3] > 0)
			{
				tutorTrigger3Hit = true;
			}
			if (tutorTrigger2Hit && tutorTrigger3Hit)
			{
				success = true;
			}
		}
		else if (tutorStep == 6)
		{
			// The last step starts a 60 s free run. Step 99 lets Update run the clock and the end
			// sequence.
			time = 60.0f;
			tutorStep = 99;
		}

		if (success)
		{
			if (Time.timeScale != 0)
			{
				Time.timeScale = 1.0f;
			}

			PlayRecordableAudioClip(audioClipCrowdGoal, Vector3.zero, 1.0f);
			// A success plays glitter on the step's sign and advances after a 2 s countdown.
			tutorStepsGO[tutorStep].transform.Find("Glitter").GetComponent<ParticleSystem>().Play();
			tutorStep++;
			tutorTimerPrepare = 2.0f;
		}
	}

	#endregion

	#region small functions

	public float distToRunTo(Stick stick)
	{
		// Horizontal distance only; height is ignored.
		return distance(stick.pos3d.x, stick.pos3d.z, stick.runTo.x, stick.runTo.z);
	}

	public float distToPos(Stick who, Vector3 pos)
	{
		return distance(who.pos3d.x, who.pos3d.z, pos.x, pos.z);
	}

	#region distance
	float[,] distanceTable;
	const int distanceTableSize = 280;
	/// <summary>
	/// 280 × 280 grid of XZ distances at 0.1 steps, covering differences up to 27.9 units on each
	/// axis.
	/// </summary>
	void InitDistanceTable()
	{
		distanceTable = new float[distanceTableSize, distanceTableSize];
		for (int x = 0; x < distanceTableSize; x++)
		{
			for (int y = 0; y < distanceTableSize; y++)
			{
				distanceTable[x, y] = new Vector2((float)x * 0.1f, (float)y * 0.1f).magnitude;
			}
		}
	}
	// speeder than builtin vector2.magnitude
	public float distance(float x1, float z1, float x2, float z2)
	{
		// Differences are rounded down to 0.1: dx 3.04 and dz 4.0 give indices 30 and 40, so 5.0.
		// If the x difference reaches the table edge, both indices go to the edge and the result
		// is about 39.46.
		int max = distanceTableSize - 1;
		int dx = Mathf.Min((int)(Mathf.Abs(x1 - x2) * 10), max),
		dy = Mathf.Min((int)(Mathf.Abs(z1 - z2) * 10), max);

		if (dx == max)
			dy = max;

		return distanceTable[dx, dy];
	}
	#endregion
	public float rnd(float min, float max)
	{
		return UnityEngine.Random.Range(min, max);
	}

	/// <summary>
	/// Unity's int Range excludes max.
	/// </summary>
	public int rnd(int min, int max)
	{
		return UnityEngine.Random.Range(min, max);
	}

	public float CCRANDOM_0_1()
	{
		return UnityEngine.Random.Range(0.0f, 1.0f);
	}

	public float CCRANDOM_MINUS1_1()
	{
		return UnityEngine.Random.Range(-1.0f, 1.0f);
	}

	float CC_DEGREES_TO_RADIANS(float deg)
	{
		return deg * 0.01745329238f;
	}

	static string logText = string.Empty;

	public static void Log(string txt)
	{
		// Keeps a rolling text buffer. Each call appends a line, and when more than 20 line breaks
		// are counted, the oldest line is removed.
		logText = logText + txt + "\n";
		int count = 0;
		int start = 0;
		while (start != -1)
		{
			start = logText.IndexOf('\n', start + 1);
			if (start != -1)
			{
				count++;
			}
		}
		if (count > 20)
		{
			logText = logText.Substring(logText.IndexOf('\n') + 1);
		}
	}

	IEnumerator FadeOut(float waitTime, SpriteRenderer sprite)
	{
		// Alpha starts at 1 and drops 2 per second after the wait, so the fade takes about 0.475 s
		// before the sprite is disabled.
		sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1.0f);
		sprite.enabled = true;

		yield return new WaitForSeconds(waitTime);

		while (sprite.color.a > 0.05f)
		{
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, Mathf.Clamp01(sprite.color.a - Game.deltaTime * 2.0f));
			yield return null;
		}

		sprite.enabled = false;
	}

	IEnumerator FadeOut(float waitTime, GameObject go, Material material)
	{
		// Same fade on a material's alpha, then the object is deactivated. Any other user of this
		// material fades too.
		material.color = new Color(material.color.r, material.color.g, material.color.b, 1.0f);

		yield return new WaitForSeconds(waitTime);

		while (material.color.a > 0.05f)
		{
			material.color = new Color(material.color.r, material.color.g, material.color.b, Mathf.Clamp01(material.color.a - Game.deltaTime * 2.0f));
			yield return null;
		}

		go.SetActive(false);
	}

	void SwipeOverScreenBottomToTop(float time, Transform image)
	{
		StartCoroutine(SwipeOverScreenBottomToTopCoroutine(time, image));
	}

	IEnumerator SwipeOverScreenBottomToTopCoroutine(float time, Transform image)
	{
		image.gameObject.SetActive(true);
		Vector3 localPosition = image.transform.localPosition;
		// Moves from -|y| to +|y| over time × 60 frames, each step scaled by frame time. With time
		// 1 and y 300 the step is 600/61 ≈ 9.84, and the end position is set exactly.
		float range = Mathf.Abs(localPosition.y);
		float steps = time * 60.0f;
		float step = (range * 2.0f) / (steps + 1.0f);
		image.transform.localPosition = new Vector3(0, -range, 0);
		for (int i = 0; i < steps; i++)
		{
			image.transform.localPosition += new Vector3(0, step * Game.deltaTimeFactor, 0);
			yield return null;
		}
		image.transform.localPosition = new Vector3(0, range, 0);
		image.gameObject.SetActive(false);
	}
	#endregion

	public static void Swap<T> (ref T lhs, ref T rhs)
	{
		T temp;
		temp = lhs;
		lhs = rhs;
		rhs = temp;
	}

	public static float angleDiff(Stick stick, float point1x, float point1y, float point2x, float point2y)
	{
		// Vector2.Angle is unsigned, so the result is 0–180 between the directions from the stick
		// to the two points.
		return Vector2.Angle(new Vector2(point1x - stick.pos3d.x, point1y - stick.pos3d.z), new Vector2(point2x - stick.pos3d.x, point2y - stick.pos3d.z));   
	}	

	// return -180 .. 180
	public static float angle(Stick stick, float x, float z)
	{
		// A point in +x gives 0 and a point in +z gives -90, the same convention updateSkater uses
		// for the left stick.
		return -57.29578f * Mathf.Atan2(z - stick.pos3d.z, x - stick.pos3d.x);
	}	
}
