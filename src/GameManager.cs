/*
 * Runs one gameplay scene as a singleton state machine. Start spawns the selected character,
 * resets the run counters and fades in. Update then moves eState through a short delay, the
 * fade-in, a three-step countdown and into ACTIVE. Other scripts report progress through the
 * public Inc and On methods, which update counters held in fields and pass results on to the menu
 * singletons and PlayerManager. A fatal hit goes through PreGameOver and a coroutine that spends a
 * free life, continues or shows the continue popup, and GameOver ends the run. Time-trial and free
 * modes add a countdown timer that checkpoints, leaves and continues top up, and the run ends when
 * it reaches zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Awake sets the static instance, so other scripts can reach it from their Start methods onward; a
/// second GameManager in the scene would overwrite it.
/// </summary>
public class GameManager : MonoBehaviour
{
    //+============================================================================
    //|  PROPERTIES
    //+============================================================================
    public static GameManager instance = null;
	
    /// <summary>
    /// Gameplay states held in currentState; IsGameActive, IsGameOver and IsGamePaused only compare
    /// against it, and most On handlers act only in specific states.
    /// </summary>
    public enum eState
    {
        INIT,

        ENTERING_SCENE,
        WELCOME,
        TEST_INTERNET_CONNECTION,
        ENTER_NAME,
        CONFIRM_NAME,
        REGISTER_NAME,
        ACCEPT_NAME,

        PRE_COUNTDOWN_FADE_IN,
        COUNTDOWN_FADE_IN,
        COUNTDOWN,
        ACTIVE,
        PAUSED,
        PRE_GAME_OVER,
        GAME_OVER,
        GO_TO_MAIN_MENU,
        GO_TO_CHARACTER_MENU,
        GO_TO_SHOP_MENU,

        NUM_STATES,
        NULL
    };

    /// <summary>
    /// Raised by spawnCharacter after the new character is instantiated, skinned and its player
    /// controller initialised.
    /// </summary>
    public delegate void PlayerSpawnHandler();
    public event PlayerSpawnHandler onPlayerSpawn;

    /// <summary>
    /// Raised with true when a run enters its second pre-game-over pass or is paused, and with
    /// false on continue or unpause.
    /// </summary>
    public delegate void PauseHandler(bool paused);
    public event PauseHandler onPauseGame;

    /// <summary>
    /// Static, so subscribers need no GameManager reference; IncFeathersCollected raises it once
    /// the stage's feather count reaches maxFeathersPerStage.
    /// </summary>
    public static event System.Action ActivateBonusLeavesEvent;

    public eGameMode gameMode;
    public bool godMode;
    public int awardPaperClipsAtStart;
    public bool showTutorial;
    public bool runInBackground;

    public GameObject pfbCountdown;
    public Transform countdownParent;

    public SpriteText txtMessage01;
    public SpriteText txtMessage02;

    /// <summary>
    /// One cap shared by feathers available and feathers collected per stage; reaching it in
    /// IncFeathersCollected unlocks bonus leaves.
    /// </summary>
    public int maxFeathersPerStage = 3;

    private InfiniteObjectGenerator infiniteObjectGenerator;

    private PlayerController_EMS playerController;
    private DataManager dataManager;
    private AudioManager audioManager;
    private InputController inputController;
    private CameraController cameraController;

    /// <summary>
    /// Starts as INIT in Awake and is set to PRE_COUNTDOWN_FADE_IN at the end of Start.
    /// </summary>
    private eState currentState;

    private GameObject character;

    /// <summary>
    /// Two-step request: OnShowMessage01 sets the Available flag, and the next Update turns it into
    /// Active and zeroes the timer, so a message requested while another is showing restarts the
    /// animation with the new text.
    /// </summary>
    private bool isScreenMessage01Available = false;
    private bool isScreenMessage01Active = false;
    private string screenMessage01 = string.Empty;
    /// <summary>
    /// Runs from 0 to just past 1 in about 0.83 seconds, because UpdateOnScreenMessage advances it
    /// by 1.2 times the frame time.
    /// </summary>
    private float screenMessage01Timer;

    private bool isScreenMessage02Available = false;
    private bool isScreenMessage02Active = false;
    private string screenMessage02 = string.Empty;
    private float screenMessage02Timer;
    /// <summary>
    /// OnUpdateStageTimer picks one of these from the time remaining: green above 20 seconds, amber
    /// above 10, red otherwise.
    /// </summary>
    private Color colourAmber = new Color(255.0f / 255.0f, 230.0f / 255.0f, 88.0f / 255.0f);
    private Color colourGreen = new Color(196.0f / 255.0f, 241.0f / 255.0f, 96.0f / 255.0f);
    private Color colourRed = new Color(236.0f / 255.0f, 76.0f / 255.0f, 76.0f / 255.0f);

    /// <summary>
    /// Shared by two states: in PRE_COUNTDOWN_FADE_IN countdownTimer is a short delay, and in
    /// COUNTDOWN the pair counts three steps of 1.5 seconds.
    /// </summary>
    private int countdownCounter;
    private float countdownTimer;
    private bool isGameResetting;

    /// <summary>
    /// Each run starts with one free life; waitForFramePreGameOver spends one to continue
    /// automatically, and OnFreeLifeCollected adds more in normal mode.
    /// </summary>
    private int freeLifeCount = 1;
    private int score;
    private int distance;
    private int numTrickJumps;
    private int numHoops;
    private int numAcorns;
    private bool reachedHighScore;

    /// <summary>
    /// numFeathersAvailable counts feathers dropped in the current stage, numFeathersCollected
    /// those picked up in it, and totalFeathersCollected the run total; ResetBonusFeathers clears
    /// the first two when a stage transition finishes.
    /// </summary>
    private int numFeathersAvailable;
    private int numFeathersCollected;
    private int totalFeathersCollected;

    /// <summary>
    /// Minimum distance between feather drops, recomputed for each stage by OnStageTransitionEvent;
    /// lastFeatherDrop is the distance of the last approved drop.
    /// </summary>
    private int featherInterval;
    private int lastFeatherDrop;
    /// <summary>
    /// Seconds left in the current stage transition; while it is non-zero IsFeatherDropOk refuses
    /// drops, and the stage's feathers are reset when Update counts it past zero.
    /// </summary>
    private float transitionDuration;

    private int numOwls;
    private int numIceReversals;
    private int numBonusLeavesUnlocked;
    private int numContinues;

    /// <summary>
    /// End distance of each section, filled in Start; OnStageTransitionEvent reads entry 0 for
    /// START and entry (int)stage for later stages.
    /// </summary>
    private List<int> stageDistances = new List<int>();
    /// <summary>
    /// One slot per stage at index stage minus 1; a non-zero entry marks a sticker dropped or
    /// collected in that stage during the current run.
    /// </summary>
    private int[] stickersDropped = new int[5];
    private int[] stickersCollected = new int[5];

    // TIME TRIAL VARIABLES
    private float timerTT;
    /// <summary>
    /// Total seconds granted in a time-trial run, starting allowance included; GameOver divides
    /// distance by it to build scoreTT.
    /// </summary>
    private float totalTimeTT;
    private int scoreTT;
    /// <summary>
    /// Defaults used until Start reads the TIME_TRIAL_AWARD settings in time-trial and free modes.
    /// </summary>
    private int timeAwardPerStage = 30;
    private int timeAwardPerLeaves = 5;
    private int timeAwardPerContinue = 15;
    /// <summary>
    /// While set, UpdateTT holds the timer still and pauses the menu timer display.
    /// </summary>
    private bool isPlayerRecovering;
    private bool isTimeTrialCompleted;
    /// <summary>
    /// True while the last-ten-seconds warning, a looped sound plus timer animation, is running;
    /// pauseGame uses it to stop and restart the loop.
    /// </summary>
    private bool isCountdownTTActive;

    //+============================================================================
    //|  CONSTRUCTORS / DESTRUCTORS
    //+============================================================================

    void Awake()
    {
        // Set in Awake rather than Start, because Unity runs every Awake before any Start, so
        // other scripts' Start methods can already read GameManager.instance.
        instance = this;
        currentState = eState.INIT;
    }

    //+============================================================================
    //|  START
    //+============================================================================
    void Start()
    {
        // A stored GodMode value of 1 turns on god mode, and ObstacleCollision then ignores every
        // hit.
        if (PlayerPrefsWrapper.GetInt("GodMode", 0) == 1)
            this.GodMode = true;

        // Cached before the audio call below and before the reset and start methods rely on them.
        infiniteObjectGenerator = InfiniteObjectGenerator.instance;
        dataManager = DataManager.instance;
        audioManager = AudioManager.instance;
        inputController = InputController.instance;
        cameraController = CameraController.instance;

        Application.runInBackground = runInBackground;

        // The character is spawned here so that playerController exists when Update calls
        // PreStartGame after the short delay.
        spawnCharacter();

        audioManager.playBackgroundMusic(true);

        // Sound effects are switched on in the stored options each time this scene starts.
        PlayerPrefsWrapper.SetInt("Option_SoundFXOn", 1);

        txtMessage01.gameObject.SetActive(false);
        isGameResetting = false;

        // CORE VARIABLES
        freeLifeCount = 1;
        distance = 0;
        score = 0;

        numTrickJumps = 0;
        numHoops = 0;
        numAcorns = 0;
        numFeathersAvailable = 0;
        numFeathersCollected = 0;
        totalFeathersCollected = 0;
        lastFeatherDrop = 0;

        numOwls = 0;
        numIceReversals = 0;
        numBonusLeavesUnlocked = 0;
        numContinues = 0;

        // Award values come from settings only in these two modes. The timer starts five seconds
        // above the per-stage award, so an award of 30 gives 35 seconds.
        if (gameMode == eGameMode.TIME_TRIAL || gameMode == eGameMode.FREE_MODE)
        {
            timeAwardPerStage = System.Convert.ToInt32(SettingsManager.GetSettingsItem("TIME_TRIAL_AWARD_PER_STAGE"));
            timeAwardPerLeaves = System.Convert.ToInt32(SettingsManager.GetSettingsItem("TIME_TRIAL_AWARD_PER_LEAVES"));
            timeAwardPerContinue = System.Convert.ToInt32(SettingsManager.GetSettingsItem("TIME_TRIAL_AWARD_PER_CONTINUE"));

            scoreTT = 0;
            timerTT = timeAwardPerStage + 5;
            totalTimeTT = (timeAwardPerStage + 5);
            isPlayerRecovering = false;
            isTimeTrialCompleted = false;

            isCountdownTTActive = false;
        }

        stageDistances.Clear();
        DistanceValueList distValueList = SectionSelection.instance.sectionList;
        for (int i = 0; i < distValueList.values.Count; i++)
            stageDistances.Add(distValueList.values[i].endDistance);

        // In normal mode the tutorial shows only when the stored ShowTutorial value exists and is
        // positive; other modes start with it off.
        showTutorial = false;
        if (gameMode == eGameMode.NORMAL)
        {
            if (PlayerPrefsWrapper.HasKey("ShowTutorial") && PlayerPrefsWrapper.GetInt("ShowTutorial") > 0)
                showTutorial = true;
            
            if (showTutorial)
            {
                showTutorial = true;
                if (PopupTutorial.instance != null)
                    PopupTutorial.instance.Init();
            }
        }


        // Starts a zero-length TT_FADEOUT transition; Update then waits 0.15 seconds in
        // PRE_COUNTDOWN_FADE_IN before it requests the fade-in.
        currentState = eState.PRE_COUNTDOWN_FADE_IN;
        countdownTimer = 0.15f;
        TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEOUT, 0.0f);
    }
    
    //+============================================================================
    //|  UPDATE
    //+============================================================================    
    void Update()
    {
        //-----------------------------------------------------
        // On Screen Message
        //-----------------------------------------------------
        if (isScreenMessage01Available == true)
        {
            // Taking the request here restarts the message animation from zero on the frame after
            // OnShowMessage01 was called.
            isScreenMessage01Active = true;
            screenMessage01Timer = 0.0f;
            isScreenMessage01Available = false;
        }

        if (isScreenMessage02Available == true)
        {
            isScreenMessage02Active = true;
            screenMessage02Timer = 0.0f;
			isScreenMessage02Available = false;
        }

        // Runs before the state checks, so messages keep animating in any state.
        UpdateOnScreenMessage();

        // PRE_COUNTDOWN_FADE_IN
        if (currentState == eState.PRE_COUNTDOWN_FADE_IN)
        {
            countdownTimer -= Time.deltaTime;

            // After about 0.15 seconds the player is prepared and the fade-in begins;
            // OnFadeInCompletedEvent then sets up the countdown.
            if (countdownTimer < 0.0f)
            {
                currentState = eState.COUNTDOWN_FADE_IN;
                countdownTimer = 0.0f;

                playerController.PreStartGame();

                // Register For Event
                TransitionManager.OnFadeInCompletedEvent += OnFadeInCompletedEvent;
                TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEIN, 0.5f);
            }
        }
        // COUNTDOWN
        else if (currentState == eState.COUNTDOWN)
        {
            countdownTimer -= Time.deltaTime;

            // The counter starts at 3 with 1.5 seconds per step. The first two expiries drop it to
            // 2 and 1 and reload the timer, and the third reaches 0 and starts the game, about 4.5
            // seconds in all.
            if (countdownTimer <= 0.0f)
            {
                countdownCounter--;
                if (countdownCounter > 0)
                {
                    countdownTimer = 1.5f;
                }
                else
                {
                    if (isGameResetting == true)
                        startGame(true);
                    else
                        startGame(false);
                }
            }
        }
        // ACTIVE ... UPDATE TRANSITION DURATION TIMER
        else if (currentState == eState.ACTIVE && transitionDuration > 0.0f)
        {
            // Counts down only while ACTIVE; on the frame it goes negative it is clamped to zero,
            // and the stage's feathers are reset here and in the left menu.
            transitionDuration -= Time.deltaTime;

            if (transitionDuration < 0.0f)
            {
                transitionDuration = 0.0f;
                ResetBonusFeathers();
                GameMenuLeft.instance.ResetBonusFeathers();
            }
        }

        // TIME TRIAL MODE :: UPDATE TIMER
        if (gameMode == eGameMode.TIME_TRIAL || gameMode == eGameMode.FREE_MODE)
            UpdateTT();
    }

    //+============================================================================
    //|  EVENTS/HANDLERS
    //+============================================================================    
    private void OnFadeInCompletedEvent()
    {
        // Unsubscribing first means each subscription serves one fade-in, so DelayRestartAndFadeIn
        // can register again for the next restart without handlers stacking up.
        TransitionManager.OnFadeInCompletedEvent -= OnFadeInCompletedEvent;

        if (currentState == eState.ENTERING_SCENE)
        {
            currentState = eState.WELCOME;
        }
        else if (currentState == eState.COUNTDOWN_FADE_IN)
        {
            // Sets up the three-step countdown that Update runs, and shows the scenery singletons
            // for the new run.
            PlatformTransitionManager.instance.Reset();
            currentState = eState.COUNTDOWN;
            countdownCounter = 3;
            countdownTimer = 1.5f;
            GameObject countdown = Instantiate(pfbCountdown);

            CloudManager.instance.Show();
            HummingBirds.instance.Show();

            FlurryWrapper.HideAd("GameOverScreen");

            if (Everyplay.IsRecordingSupported())
                EveryplayWrapper.StartRecording();
        }
    }

    
    private void OnFadeOutCompletedEvent()
    {
        // Same one-shot subscription as the fade-in handler; the state that the caller set before
        // starting the fade-out decides what happens here.
        TransitionManager.OnFadeOutCompletedEvent -= OnFadeOutCompletedEvent;

        if (currentState == eState.GAME_OVER)
        {
            if (PopupGameOver.instance != null)
                PopupGameOver.instance.OnKillPanel();

            LightManager.instance.Reset();
            // Invoke calls DelayRestartAndFadeIn by name after 0.15 seconds, so renaming that
            // method breaks the restart.
            Invoke("DelayRestartAndFadeIn", 0.15f);
        }
        else if (currentState == eState.GO_TO_MAIN_MENU)
        {
			Application.LoadLevel("MainMenu");
        }
        else if (currentState == eState.GO_TO_CHARACTER_MENU)
        {
			Application.LoadLevel("CharacterSelection");
        }
        else if (currentState == eState.GO_TO_SHOP_MENU)
        {
			Application.LoadLevel("ShopScene");
        }
    }
    
    /// <summary>
    /// Resets every subsystem for a new run, then goes back to COUNTDOWN_FADE_IN and fades in,
    /// which leads OnFadeInCompletedEvent into the countdown again.
    /// </summary>
    private void DelayRestartAndFadeIn()
    {
        RestartGame();
        currentState = eState.COUNTDOWN_FADE_IN;
        // Register For Event
        TransitionManager.OnFadeInCompletedEvent += OnFadeInCompletedEvent;
        TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEIN, 0.5f);
    }
    
	private void UpdateOnScreenMessage()
	{
		if(isScreenMessage01Active == true)
		{
			screenMessage01Timer += Time.deltaTime * 1.2f;
			
			if(screenMessage01Timer > 1.0f)
			{
				isScreenMessage01Active = false;
				txtMessage01.gameObject.SetActive(false);
			}
			else
			{
				txtMessage01.gameObject.SetActive(true);
				
				// Worked alpha: it rises as t*5 to 1 at t=0.2, holds at 1 until t=0.6, then falls
				// as (1-t)*2.5, giving 0.5 at t=0.8.
				float t = screenMessage01Timer;
	            float fade = 1.0f;
	            if (t < 0.2f) fade = t * 5.0f;
	            if (t > 0.6f) fade = (1.0f - t) * 2.5f;
				// Message 01 is forced to white; only its alpha varies.
				txtMessage01.SetColor(new Color(1.0f,1.0f,1.0f,fade));
				
				// Scale grows as t*0.7+0.5, from 0.5 at the start to 1.2 at t=1.
				t *= 0.7f;
				txtMessage01.transform.localScale = new Vector3(t+0.5f,t+0.5f,0.5f);
				txtMessage01.Text = screenMessage01;
			}
		}

        if (isScreenMessage02Active == true)
        {
            screenMessage02Timer += Time.deltaTime * 1.2f;

            if (screenMessage02Timer > 1.0f)
            {
                isScreenMessage02Active = false;
                txtMessage02.gameObject.SetActive(false);
            }
            else
            {
                txtMessage02.gameObject.SetActive(true);

                float u = screenMessage02Timer;
                float fade = 1.0f;
                if (u < 0.2f) fade = u * 5.0f;
                if (u > 0.6f) fade = (1.0f - u) * 2.5f;
                // Unlike message 01, this keeps the RGB set by OnShowMessage02 and animates only
                // the alpha; its scale u*0.9+0.5 reaches 1.4 at the end.
                txtMessage02.SetColor(new Color(txtMessage02.Color.r, txtMessage02.Color.g, txtMessage02.Color.b, fade));

                u *= 0.9f;
                txtMessage02.transform.localScale = new Vector3(u + 0.5f, u + 0.5f, 0.5f);
                txtMessage02.Text = screenMessage02;
            }
        }
	}

    //+============================================================================
    //|  HANDLERS
    //+============================================================================
    
    private void spawnCharacter()
    {
        // Load character selected
        GameObject pfbCharacter = CharacterManager.instance.GetCharacterSelected(eLocation.IN_GAME);
        // Returns early when character already refers to the selected prefab object, so nothing is
        // respawned and onPlayerSpawn is not raised.
        if (character == pfbCharacter)
            return;

        if (character != null)
            Destroy(character);

        // Initialise player
        character = Instantiate(pfbCharacter);
        CharacterSkinner.UpdateSkin(character, CharacterManager.instance.GetCharacterSelectedID());

        // playerController is read from the PlayerController_EMS static instance only after the
        // character is instantiated, and Init runs before subscribers hear onPlayerSpawn.
        this.playerController = PlayerController_EMS.instance;
        this.playerController.Init();

        if (onPlayerSpawn != null)
            onPlayerSpawn();
    }

    public eGameMode GameMode
    {
        get { return this.gameMode; }
    }

    /// <summary>
    /// Write-only; Start sets it from the stored GodMode value.
    /// </summary>
    public bool GodMode
    {
        set { godMode = value; }
    }

    public bool IsTutorialActive
    {
        get { return showTutorial; }
    }

    public bool IsFreeLifeAvailable
    {
        get { return freeLifeCount > 0; }
    }

    public bool IsGameActive
    {
        get { return currentState == eState.ACTIVE; }
    }

    public bool IsGameOver
    {
        get { return currentState == eState.GAME_OVER; }
    }

    public bool IsGamePaused
    {
        get { return currentState == eState.PAUSED; }
    }

    public int MaxFeathersPerStage
    {
        get { return this.maxFeathersPerStage; }
    }

    public int Score
    {
        get { return score; }
    }

    public int Distance
    {
        get { return distance; }
    }

    public int NumTrickJumps
    {
        get { return numTrickJumps; }
    }

    public int NumHoops
    {
        get { return numHoops; }
    }

    public int NumAcorns
    {
        get { return numAcorns; }
    }

    public int NumFeathersAvailable
    {
        get { return numFeathersAvailable; }
    }

    public int NumFeathersCollected
    {
        get { return numFeathersCollected; }
    }

    public int TotalFeathersCollected
    {
        get { return totalFeathersCollected; }
    }

    public int NumOwls
    {
        get { return numOwls; }
    }

    public int NumIceReversals
    {
        get { return numIceReversals; }
    }

    public int NumBonusLeavesUnlocked
    {
        get { return numBonusLeavesUnlocked; }
    }

    public int NumContinues
    {
        get { return numContinues; }
    }

        public bool IsGameModeNormal()
        {
            if (gameMode == eGameMode.NORMAL)
                return true;
            else 
                return false;
        }

        /// <summary>
        /// Each acorn adds 5 to the paperclip bonus. IncHoops adds the running hoop count instead,
        /// so three hoops in a row add 1, 2 and 3 until ResetHoops.
        /// </summary>
        public void IncAcorns()
        {
            numAcorns++;
            OnUpdatePaperclipBonus(5);
        }

        public void IncTrickJumps()
        {
            this.numTrickJumps++;
        }

        public void IncHoops()
        {
            numHoops++;
            OnUpdatePaperclipBonus(numHoops);
        }

        public void ResetHoops()
        {
            numHoops = 0;
        }

        public void IncNumOwls()
        {
            numOwls++;
        }

        public void IncNumBonusLeavesUnlocked()
        {
            numBonusLeavesUnlocked++;
        }

        public void IncNumContinues()
        {
            numContinues++;
        }

        public void IncNumIceReversals()
        {
            this.numIceReversals++;
        }

        /// <summary>
        /// Clamped to the range 0 to maxFeathersPerStage, so calls past the cap leave it at the
        /// cap, and IsFeatherDropOk then stops further drops.
        /// </summary>
        public void IncFeathersAvailable()
        {
            numFeathersAvailable++;
            this.numFeathersAvailable = Mathf.Clamp(this.numFeathersAvailable, 0, maxFeathersPerStage);
        }

        public void IncFeathersCollected()
        {
            // The clamp and the check below keep numFeathersCollected within the cap;
            // totalFeathersCollected grows only alongside it.
            this.numFeathersCollected = Mathf.Clamp(this.numFeathersCollected, 0, maxFeathersPerStage);

            if (this.numFeathersCollected < maxFeathersPerStage)
            {
                this.numFeathersCollected++;
                this.totalFeathersCollected++;
            }

            // Track Activation Details
            FlurryWrapper.Log("Game", "Event", new string[] { "FeatherCollectedAtStage", PlatformTransitionManager.instance.CurrentStageInGame.ToString() });

            // Reaching the cap counts a bonus-leaves unlock, logs the stage and raises the static
            // ActivateBonusLeavesEvent.
            if (this.numFeathersCollected >= maxFeathersPerStage)
            {
                IncNumBonusLeavesUnlocked();

                // Track Activation Details
                FlurryWrapper.Log("Game", "Event", new string[] { "BonusLeavesActivatedAtStage", PlatformTransitionManager.instance.CurrentStageInGame.ToString() });

                if (ActivateBonusLeavesEvent != null)
                    ActivateBonusLeavesEvent();            
            }
        }

        public void ResetBonusFeathers()
        {
            numFeathersAvailable = 0;
            numFeathersCollected = 0;
        }

        public bool IsFeatherDropOk()
        {
            // A drop is refused when the stage's feather cap is reached, a stage transition is
            // running, or the player has not gone more than featherInterval since the last drop.
            // With interval 225 and the last drop at 1000, the first approval comes at 1226.
            if (numFeathersAvailable >= maxFeathersPerStage || transitionDuration != 0.0f || (distance - lastFeatherDrop) <= featherInterval)
                return false;

            // Approval records the drop position, so each true result counts as a drop taken.
            lastFeatherDrop = distance;
            return true;
        }

		/// <summary>
		/// True when a sticker was collected in any stage of the current run; the loop bound uses
		/// stickersDropped, which has the same length as stickersCollected.
		/// </summary>
		public bool IsStickerCollected()
		{
			for (int i = 0; i < stickersDropped.Length; i++)
				if (stickersCollected[i] != 0)
					return true;

			return false;
		}

        // Collectable :: Sticker
        public bool IsStickerDropOk()
        {
            // Time-trial and free modes get no sticker drops.
            if (this.gameMode == eGameMode.TIME_TRIAL || this.gameMode == eGameMode.FREE_MODE)
                return false;

            // Settings
            int chanceStep1 = 30; // Sticker1, Sticker2, Sticker3
            // Percent chances compared with Random.Range(0, 100), which returns 0 to 99, so 30
            // gives a 30 percent chance and 75 a 75 percent chance.
            int chanceStep2 = 75; // Sticker4, Sticker5
        

            int stage = (int)PlatformTransitionManager.instance.CurrentStageInGame;
            Debug.Log("Sticker Drop OK?: Stage: " + stage);

            // The stage is clamped to 1..MAX_STAGES, with MAX_STAGES capped at the array length of
            // 5, so stage - 1 is a valid index; stage 7 with MAX_STAGES 6 becomes 5, and stage 0
            // becomes 1.
            int maxStage = System.Convert.ToInt32(SettingsManager.GetSettingsItem("MAX_STAGES"));
            if (maxStage > stickersDropped.Length)
            {
                Debug.Log("Max Stage exceeds Sticker Drop Max Stage");
                maxStage = stickersDropped.Length;
            }
            stage = Mathf.Clamp(stage, 1, maxStage);

            bool isOK = false;

            // Either way the run-count parity goes, stages 1 to 3 use the 30 percent chance;
            // stages 4 and 5 are handled after this block.
            if ((PlayerManager.TotalRuns % 2) == 0)
            {
                switch (stage)
                {
                    case 1:
                        {
                            // A stage that already dropped a sticker this run returns false
                            // without rolling again.
                            if (stickersDropped[stage - 1] != 0)
                                return false;

                            if (Random.Range(0, 100) < chanceStep1)
                                isOK = true;

                            break;
                        }

                    case 2:
                        {
                            if (stickersDropped[stage - 1] != 0)
                                return false;

                            if (Random.Range(0, 100) < chanceStep1)
                                isOK = true;

                            break;
                        }

                    case 3:
                        {
                            if (stickersDropped[stage - 1] != 0)
                                return false;

                            if (Random.Range(0, 100) < chanceStep1)
                                isOK = true;

                            break;
                        }
                }
            }
            else
            {
                switch (stage)
                {
                    case 1:
                        {
                            if (stickersDropped[stage - 1] != 0)
                                return false;

                            if (Random.Range(0, 100) < chanceStep1)
                                isOK = true;

                            break;
                        }

                    case 2:
                        {
                            if (stickersDropped[stage - 1] != 0)
                                return false;

                            if (Random.Range(0, 100) < chanceStep1)
                                isOK = true;

                            break;
                        }

                    case 3:
                        {
                            if (stickersDropped[stage - 1] != 0)
                                return false;

                            if (Random.Range(0, 100) < chanceStep1)
                                isOK = true;

                            break;
                        }
                }
            }

            switch (stage)
            {
                case 4:
                    {
                        if (stickersDropped[stage - 1] != 0)
                            return false;

                        if (Random.Range(0, 100) < chanceStep2)
                            isOK = true;

                        break;
                    }

                case 5:
                    {
                        if (stickersDropped[stage - 1] != 0)
                            return false;

                        if (Random.Range(0, 100) < chanceStep2)
                            isOK = true;

                        break;
                    }
            }


            // Only a successful roll marks the stage, so after a failed roll a later call in the
            // same stage can try again.
            if (isOK)
            {
                stickersDropped[stage - 1] = 1;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Free lives are earned only outside time-trial and free modes; the right menu is told
        /// that a life was gained.
        /// </summary>
        public void OnFreeLifeCollected()
        {
            if (this.gameMode == eGameMode.TIME_TRIAL || this.gameMode == eGameMode.FREE_MODE)
                return;

            int stage = (int)PlatformTransitionManager.instance.CurrentStageInGame;
            Debug.Log("Free Life Collected: Stage: " + stage);

            freeLifeCount++;
            GameMenuRight.instance.OnFreeLifeEvent(true);
        }

		public void OnStickerCollected()
		{
			if(this.gameMode == eGameMode.TIME_TRIAL || this.gameMode == eGameMode.FREE_MODE) 
				return;
			
			int stage = (int)PlatformTransitionManager.instance.CurrentStageInGame;
			Debug.Log("Sticker Collected: Stage: " + stage);

            // Same stage clamp as in IsStickerDropOk, so the collected flag lands in the current
            // stage's slot.
            int maxStage = System.Convert.ToInt32(SettingsManager.GetSettingsItem("MAX_STAGES"));
            if (maxStage > stickersDropped.Length)
            {
                Debug.Log("Max Stage exceeds Sticker Collect Max Stage");
                maxStage = stickersDropped.Length;
            }
            stage = Mathf.Clamp(stage, 1, maxStage);

            // GameOver later turns each set slot into PlayerManager.AddSticker for the stage with
            // index plus one.
            stickersCollected[stage - 1] = 1;
            GameMenuRight.instance.OnStickerCollected();
        }

        public void PauseEveryplayRecording()
        {
            if (Everyplay.IsRecordingSupported())
                EveryplayWrapper.PauseRecording();
        }



        /// <summary>
        /// Recomputes feather spacing for the stage being entered and, in time-trial mode, awards
        /// checkpoint time and updates the stage distance display.
        /// </summary>
        public void OnStageTransitionEvent(eGameStage stage, float transDuration)
        {
            // Cleared first so that START and END leave no transition running; only the other
            // stages set a new duration below.
            transitionDuration = 0.0f;

            switch (stage)
            {
                case eGameStage.START:
                    {
                        // A quarter of the first stage's end distance: 1000 gives 250, which the
                        // reduction below lowers to 225. A quarter of 0 falls back to 250.
                        featherInterval = stageDistances[0] / 4;
                        
                        // Safety measure
                        if (featherInterval == 0)
                            featherInterval = 250;

                        if (gameMode == eGameMode.TIME_TRIAL)
                        {
                            isTimeTrialCompleted = false;
                            OnUpdateStageDistance(0, stageDistances[0]);
                        }

                        break;
                    }

                case eGameStage.END:
                    {
                        break;
                    }

                default:
                    {
                        transitionDuration = transDuration;

                        // Uses the length of the stage being entered: ends at 1000 and 2500 give
                        // 1500, a quarter is 375, and the reduction below lowers it to 350.
                        // (int)stage must be at least 1 and below the stageDistances count.
                        int featherIntervalDiff = stageDistances[(int)stage] - stageDistances[((int)stage) - 1];

                        // Safety measure
                        if (featherIntervalDiff == 0)
                            featherIntervalDiff = 1000;

                        featherInterval = featherIntervalDiff / 4;

                        if (gameMode == eGameMode.TIME_TRIAL)
                        {
                            // Each checkpoint adds timeAwardPerStage seconds with the checkpoint
                            // sound, then the left menu shows the stage's end distance.
                            OnUpdateStageTimer(this.timeAwardPerStage, 150, true);
                            OnUpdateStageDistance((int)stage, stageDistances[(int)stage]);
                        }
                        break;
                    }
            }


            // We try to deplete the featherInterval so players can expect to see more collectables as they play
            if (featherInterval > 100)
                featherInterval -= 25;
        }

    

        /// <summary>
        /// Adds points one at a time, so every multiple of 5 and 10 passed is seen. A bonus of 3
        /// from score 8 visits 9, 10 and 11, shows "10" and, in normal mode, grants one paperclip
        /// bonus. Values below 1 count as 1.
        /// </summary>
        public void OnUpdateScore(int bonus = 1)
        {
            if (bonus < 1) bonus = 1;

            for (int i = 0; i < bonus; i++)
            {
                score++;

                // Only Game Mode Normal
                if (gameMode == eGameMode.NORMAL)
                {
                    if ((score % 5) == 0)
                        this.OnShowMessage01(score.ToString(), 150);
                }

                if ((score % 10) == 0)
                {
                    if (gameMode == eGameMode.TIME_TRIAL)
                    {
                        // Time Bonus
                        int awardPerLeaves = timeAwardPerLeaves;

                        // The leaf time bonus shrinks when plenty of time is left. With the
                        // defaults of 30 and 5, more than 40 seconds gives +2, more than 30 gives
                        // +3, more than 20 gives +4, otherwise +5.
                        if (timerTT > (timeAwardPerStage + 10))
                            awardPerLeaves = timeAwardPerLeaves - 3;
                        else
                            if (timerTT > (timeAwardPerStage))
                                awardPerLeaves = timeAwardPerLeaves - 2;
                            else
                                if (timerTT > (timeAwardPerStage - 10))
                                    awardPerLeaves = timeAwardPerLeaves - 1;

                        OnUpdateStageTimer(awardPerLeaves, 150);
                    }
                    else
                    {
                        // Only Game Mode Normal
                        if (gameMode == eGameMode.NORMAL)
                            OnUpdatePaperclipBonus(1);
                    }
                }
            }



            // Only Game Mode Normal
            if (gameMode == eGameMode.NORMAL)
            {
                // Checked only until reachedHighScore is set, so the celebration fires at most
                // once per run.
                if (!reachedHighScore)
                {
                    eGameStage currentStage = PlatformTransitionManager.instance.CurrentStageInGame;
                    eGameStage highStage = PlayerManager.HighStage;
                    int highScore = PlayerManager.HighScore;
                    bool isNewHighscore = false;

                    // The stage is compared first: being past the best stage counts as a new best,
                    // while in the same stage, or with no best stage stored, the score must beat
                    // the stored high score.
                    if (highStage == eGameStage.NULL || currentStage == highStage)
                    {
                        if (score > highScore)
                            isNewHighscore = true;
                    }
                    else if (currentStage > highStage)
                        isNewHighscore = true;

                    if (isNewHighscore)
                    {
                        reachedHighScore = true;
                        PlayerController_EMS.instance.OnBestScoreEvent();
                        GameMenuRight.instance.OnBestScoreEvent();

                        if (SoundFXManager.instance != null)
                            SoundFXManager.instance.PlayCharacterCelebrate();
                    }
                }
            }

            GameMenuRight.instance.OnUpdateScore(score);
        }

    /// <summary>
    /// Adds to the stored paperclips, optionally zeroes the bonus, and returns the new total from
    /// PlayerManager.
    /// </summary>
    public int OnUpdatePaperclips(int bonus = 1, bool clearBonusPaperclips = false)
    {
        PlayerManager.AddPaperclips(bonus, true);

        if (clearBonusPaperclips)
            PlayerManager.SetPaperclipsBonus(0, true);
        
        return PlayerManager.GetPaperclips();
    }

    /// <summary>
    /// Values below 1 become 1. The menu effect shows only while ACTIVE, but PlayerManager receives
    /// the bonus in any state.
    /// </summary>
    public void OnUpdatePaperclipBonus(int bonus = 1)
    {
        if (bonus < 1) bonus = 1;

        if (currentState == eState.ACTIVE && GameMenuRight.instance != null)
            GameMenuRight.instance.OnPaperclipBonus(bonus);
        
        PlayerManager.AddPaperclipsBonus(bonus, true);
    }

    /// <summary>
    /// Updates outside ACTIVE are dropped, so values that arrive during the countdown or after game
    /// over leave the run distance unchanged.
    /// </summary>
    public void OnUpdateDistance(int dist)
    {
        if (currentState == eState.ACTIVE)
        {
            this.distance = dist;
            PaperPlaneManager.instance.OnPlayAnimation(distance);
        }
    }

    /// <summary>
    /// Acts only in WELCOME; OnFadeOutCompletedEvent handles the end of the fade-out.
    /// </summary>
    public void OnStartCountdown()
    {
        if (currentState == eState.WELCOME && TransitionManager.instance != null)
        {
            TransitionManager.OnFadeOutCompletedEvent += OnFadeOutCompletedEvent;
            TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEOUT, 0.75f);
        }
    }

    /// <summary>
    /// Acts only in GAME_OVER; the fade-out ends in OnFadeOutCompletedEvent, which schedules the
    /// restart.
    /// </summary>
    public void OnStartReset()
    {
        if (currentState == eState.GAME_OVER)
        {
            isGameResetting = true;

            if (TransitionManager.instance != null)
            {
                TransitionManager.OnFadeOutCompletedEvent += OnFadeOutCompletedEvent;
                TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEOUT, 0.75f);
                LightManager.instance.GameOver();
            }
        }
    }

    /// <summary>
    /// Time-trial and free modes continue through OnContinueTT(true), which also awards continue
    /// time.
    /// </summary>
    public void OnContinue()
    {
        // TIME TRIAL MODE ?
        if (gameMode == eGameMode.TIME_TRIAL || gameMode == eGameMode.FREE_MODE)
        {
            OnContinueTT(true);
            return;
        }

        // Reverses what PreGameOver paused: recording, onPauseGame subscribers, input, camera,
        // player state and collision count, then counts the continue.
        if (currentState == eState.PRE_GAME_OVER)
        {
            currentState = eState.ACTIVE;

            if (Everyplay.IsRecordingSupported())
                EveryplayWrapper.ResumeRecording();

            if (onPauseGame != null)
                onPauseGame(false);

            inputController.Pause(false, true);
            cameraController.OnPauseGameEvent(false);

            playerController.Recover();
            DataManager.instance.ResetCollisions();

            if (GameMenuLeft.instance != null)
                GameMenuLeft.instance.OnContinueGame();

            if (GameMenuRight.instance != null)
                GameMenuRight.instance.OnContinueGame();

            IncNumContinues();
        }
    }

    /// <summary>
    /// Clearing the stored value makes later scene loads start without the tutorial.
    /// </summary>
    public void OnTutorialCompleted()
    {
        showTutorial = false;
        PlayerPrefsWrapper.SetInt("ShowTutorial", 0);
    }

    public void OnShowMessage01(string message, int fontsize = 50)
    {
        // A request made while another is still waiting for Update is ignored, so only the first
        // of several calls in one frame is shown.
        if (!isScreenMessage01Available)
        {
            isScreenMessage01Available = true;
            screenMessage01 = message;
            txtMessage01.SetCharacterSize(fontsize);
        }

    }

    /// <summary>
    /// The colour set here is kept by UpdateOnScreenMessage, which animates only the alpha.
    /// </summary>
    public void OnShowMessage02(string message, int fontsize, Color colour)
    {
        if (!isScreenMessage02Available)
        {
            isScreenMessage02Available = true;
            screenMessage02 = message;
            txtMessage02.SetCharacterSize(fontsize);
            txtMessage02.SetColor(colour);
        }
    }

    /// <summary>
    /// Entered when the countdown ends; clears per-run flags before starting input, object
    /// generation and the player.
    /// </summary>
    public void startGame(bool fromRestart)
    {
        currentState = eState.ACTIVE;
        reachedHighScore = false;
        lastFeatherDrop = 0;
        transitionDuration = 0.0f;

        inputController.startGame();
        infiniteObjectGenerator.startGame();
        playerController.StartGame();

        GameMenuLeft.instance.OnStartGame();
        GameMenuMid.instance.OnStartGame();
        GameMenuRight.instance.OnStartGame();

        // Track
        if (gameMode == eGameMode.TIME_TRIAL)
            GoogleAnalytics.Client.SendEventHit("Checkpoint Challenge", "Start Game", "Success", 1);
        else
        {
            GoogleAnalytics.Client.SendEventHit("Endless Slope", "Start Game", "Success", 1);

            // Sticker slots are cleared at the start of every run outside time-trial mode.
            for (int i = 0; i < stickersDropped.Length; i++)
            {
                stickersDropped[i] = 0;
                stickersCollected[i] = 0;
            }
        }
    }

    /// <summary>
    /// Returns each counter and subsystem to its run-start state; DelayRestartAndFadeIn calls it
    /// before the next countdown.
    /// </summary>
    private void RestartGame()
    {
        isGameResetting = false;

        // CORE VARIABLES
        freeLifeCount = 1;
        distance = 0;
        score = 0;

        numAcorns = 0;
        numOwls = 0;
        numTrickJumps = 0;
        numHoops = 0;
        reachedHighScore = false;

        numFeathersAvailable = 0;
        numFeathersCollected = 0;
        totalFeathersCollected = 0;

        numIceReversals = 0;
        numBonusLeavesUnlocked = 0;
        numContinues = 0;

        // Repeats the time-trial setup from Start but keeps the award values already read there.
        if (gameMode == eGameMode.TIME_TRIAL || gameMode == eGameMode.FREE_MODE)
        {
            scoreTT = 0;
            timerTT = timeAwardPerStage + 5;
            totalTimeTT = (timeAwardPerStage + 5);
            isPlayerRecovering = false;
            isTimeTrialCompleted = false;

            isCountdownTTActive = false;
        }
        else
        {
            for (int i = 0; i < stickersDropped.Length; i++)
            {
                stickersDropped[i] = 0;
                stickersCollected[i] = 0;
            }
        }

        PlayerManager.SetPaperclipsBonus(0, true);

        dataManager.reset();
        infiniteObjectGenerator.reset();
        playerController.Reset();
        inputController.reset();
        cameraController.reset();

        TweakCurveShader.instance.Reset();
        PaperPlaneManager.instance.Reset();
        AirBalloonManager.instance.Reset();
        CloudManager.instance.Reset();
        MountainManager.instance.Reset();
        WeatherManager.instance.Reset();
        LightFlareManager.instance.Reset();
        BackgroundManager.instance.Reset();
        GameMenuLeft.instance.Reset();
        GameMenuMid.instance.Reset();
        GameMenuRight.instance.Reset();
        PlatformTransitionManager.instance.Reset();
        PopupTutorial.instance.Reset();

        // With the tutorial on, the startup objects are shown; otherwise a regular object run is
        // spawned when showStartupObjects(false) returns false. readyFromReset follows in both
        // cases.
        if (showTutorial)
            infiniteObjectGenerator.showStartupObjects(true);
        else
        {
            if (!infiniteObjectGenerator.showStartupObjects(false))
                infiniteObjectGenerator.spawnObjectRun(false);
        }

        infiniteObjectGenerator.readyFromReset();

        audioManager.playBackgroundMusic(true, false, true);

        // Track
        if (gameMode == eGameMode.TIME_TRIAL)
            GoogleAnalytics.Client.SendEventHit("Checkpoint Challenge", "Restart Game", "Success", 1);
        else
            GoogleAnalytics.Client.SendEventHit("Endless Slope", "Restart Game", "Success", 1);
    }

    /// <summary>
    /// Performs the same object rebuild as the end of RestartGame, right after flipping the
    /// tutorial flag.
    /// </summary>
    public void toggleTutorial()
    {
        showTutorial = !showTutorial;
        infiniteObjectGenerator.reset();

        if (showTutorial)
            infiniteObjectGenerator.showStartupObjects(true);
        else
        {
            if (!infiniteObjectGenerator.showStartupObjects(false))
                infiniteObjectGenerator.spawnObjectRun(false);
        }

        infiniteObjectGenerator.readyFromReset();
    }

    public void ObstacleCollision(eGameOverType type, Vector3 obstaclePosition)
    {
        // Hits are ignored unless the run is ACTIVE and god mode is off. Reverse-control obstacles
        // flip input only when it is not already reversed; other hits shake the camera, count a
        // collision and start pre-game-over once the count equals maxCollisions.
        if (currentState == eState.ACTIVE && !godMode)
        {
            if (type == eGameOverType.REVERSE_CONTROLS)
            {
                if (!playerController.IsInputReversed)
                    playerController.OnReverseInput();
            }
            else
            {
                cameraController.OnShakeEvent();
                dataManager.obstacleCollision();

                if (dataManager.getCollisionCount() == playerController.maxCollisions)
                {
                    this.PreGameOver(type, obstaclePosition, true);
                }

                if (SoundFXManager.instance != null)
                    SoundFXManager.instance.PlayObstacleHit();
            }
        }
    }

    /// <summary>
    /// Works in two passes. With waitForFrame true it pauses input, plays the fall and starts a
    /// coroutine, which calls back with false to notify pause listeners and close the tutorial
    /// panel. The guard below ignores repeat hits once the first pass has run.
    /// </summary>
    public void PreGameOver(eGameOverType gameOverType, Vector3 obstaclePosition, bool waitForFrame)
    {
        // TIME TRIAL MODE ?
        if (gameMode == eGameMode.TIME_TRIAL || gameMode == eGameMode.FREE_MODE)
        {
            PreGameOverTT(gameOverType, obstaclePosition, waitForFrame);
            return;
        }

        if (currentState == eState.PRE_GAME_OVER && waitForFrame)
            return;

        currentState = eState.PRE_GAME_OVER;

        if (waitForFrame)
        {
            inputController.Pause(true, false);

            // The fall direction depends on the player's side: left of the pillar gives
            // PILLAR_FALL_RIGHT, otherwise PILLAR_FALL_LEFT.
            if (gameOverType == eGameOverType.PILLAR)
            {
                if (playerController.Position.x < obstaclePosition.x)
                    playerController.GameOver(eGameOverType.PILLAR_FALL_RIGHT);
                else
                    playerController.GameOver(eGameOverType.PILLAR_FALL_LEFT);
            }
            else
                playerController.GameOver(gameOverType);

            StartCoroutine(waitForFramePreGameOver(gameOverType, obstaclePosition));
        }
        else
        {
            if (onPauseGame != null)
                onPauseGame(true);

            if (PopupTutorial.instance != null)
                PopupTutorial.instance.OnKillPanel();
        }
    }

    /// <summary>
    /// Waits out the frame and runs the second pass. After 2 seconds it either spends a free life
    /// and continues, outside the tutorial, or shows the continue popup and menus.
    /// </summary>
    private IEnumerator waitForFramePreGameOver(eGameOverType gameOverType, Vector3 obstaclePosition)
    {
        yield return new WaitForEndOfFrame();

        PreGameOver(gameOverType, obstaclePosition, false);

        yield return new WaitForSeconds(2.0f);

        if (!this.IsTutorialActive && freeLifeCount > 0)
        {
            freeLifeCount--;
            GameMenuRight.instance.OnFreeLifeEvent(false);

            this.OnContinue();
        }
        else
        {
            if (PopupContinue.instance != null)
                PopupContinue.instance.OnShowPanel();

            if (GameMenuLeft.instance != null)
                GameMenuLeft.instance.OnPreGameOver();

            if (GameMenuRight.instance != null)
                GameMenuRight.instance.OnPreGameOver();
        }
    }

    public void GameOver(eGameOverType gameOverType, bool forceReturnToMainMenu = false, bool forceRestart = false)
    {
        // Repeated calls do nothing once GAME_OVER is set; only QUIT asks the player controller to
        // run its own game-over.
        if (this.currentState == eState.GAME_OVER)
            return;

        this.currentState = eState.GAME_OVER;

        if (gameOverType == eGameOverType.QUIT)
            this.playerController.GameOver(gameOverType);

        this.inputController.gameOver();
        this.cameraController.gameOver(gameOverType);

        GameMenuLeft.instance.OnGameOver();
        GameMenuMid.instance.OnGameOver();
        GameMenuRight.instance.OnGameOver();

		// Collected Stickers
		for (int i = 0; i < stickersCollected.Length; i++)
			if (stickersCollected[i] != 0)
				PlayerManager.AddSticker((eGameStage)(i + 1));

        // Exits in priority order: forced main menu first, then a restart when the tutorial is
        // active or a restart is forced, otherwise the game-over popup.
        if (forceReturnToMainMenu)
        {
            this.OnGoToMainMenu();
        }
        else
            if (this.IsTutorialActive || forceRestart)
            {
                if (PlayerPrefsWrapper.GetInt("ShowTutorial", 0) != 0)
                    FlurryWrapper.Log("Game", "Event", new string[] { "Tutorial", "Failed" });

                this.OnStartReset();
            }
            else
            {
                if (Everyplay.IsRecordingSupported())
                    EveryplayWrapper.StopRecording();

                if (gameMode == eGameMode.TIME_TRIAL || gameMode == eGameMode.FREE_MODE)
                {
                    // scoreTT adds distance per second of granted time to distance: 1200 over 60
                    // seconds gives 1220. A zero total falls back to distance alone.
                    if (totalTimeTT <= 0.0f)
                    {
                        Debug.Log("TOTAL TIME LOGGED AS ZERO");
                        scoreTT = distance;
                    }
                    else
                        scoreTT = distance + (int)(distance / totalTimeTT);
                }

                if (PopupGameOver.instance != null)
                    PopupGameOver.instance.OnShowPanel();

                this.audioManager.playBackgroundMusic(true, true);
            }
    }

    /// <summary>
    /// Each menu exit stores its target state first; OnFadeOutCompletedEvent reads it to choose the
    /// scene to load.
    /// </summary>
    public void OnGoToMainMenu()
    {
        currentState = eState.GO_TO_MAIN_MENU;
        if (TransitionManager.instance != null)
        {
            TransitionManager.OnFadeOutCompletedEvent += OnFadeOutCompletedEvent;
            TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEOUT, 0.75f);
            LightManager.instance.GameOver();
        }
    }

    public void OnGoToCharacterMenu()
    {
        currentState = eState.GO_TO_CHARACTER_MENU;
        if (TransitionManager.instance != null)
        {
            TransitionManager.OnFadeOutCompletedEvent += OnFadeOutCompletedEvent;
            TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEOUT, 0.75f);
            LightManager.instance.GameOver();
        }
    }

    public void OnGoToShopMenu()
    {
        currentState = eState.GO_TO_SHOP_MENU;
        if (TransitionManager.instance != null)
        {
            TransitionManager.OnFadeOutCompletedEvent += OnFadeOutCompletedEvent;
            TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEOUT, 0.75f);
            LightManager.instance.GameOver();
        }
    }



    public void pauseGame(bool pause)
    {
        // A second pause request is ignored, but unpausing sets ACTIVE whatever the previous state
        // was.
        if (currentState == eState.PAUSED && pause)
            return;

        audioManager.playBackgroundMusic(!pause);

        if (onPauseGame != null)
            onPauseGame(pause);

        inputController.Pause(pause);

        if (pause)
        {
            currentState = GameManager.eState.PAUSED;

            // TIME TRIAL MODE 
            if (gameMode == eGameMode.TIME_TRIAL || gameMode == eGameMode.FREE_MODE)
            {
                // Keeps the last-ten-seconds looped sound in step with the pause.
                if (isCountdownTTActive && SoundFXManager.instance != null)
                    SoundFXManager.instance.StopSoundLooped();
            }

            if (Everyplay.IsRecordingSupported())
                EveryplayWrapper.PauseRecording();
        }
        else
        {
            currentState = GameManager.eState.ACTIVE;

            // TIME TRIAL MODE 
            if (gameMode == eGameMode.TIME_TRIAL || gameMode == eGameMode.FREE_MODE)
            {
                if (isCountdownTTActive && SoundFXManager.instance != null)
                    SoundFXManager.instance.PlaySoundLooped("TimeCountdownTT");
            }

            if (Everyplay.IsRecordingSupported())
                EveryplayWrapper.ResumeRecording();
        }
    }

    private void OnApplicationPause(bool pause)
    {
        // Only going to the background pauses; an existing in-game pause is left alone.
        if (!pause || currentState == eState.PAUSED)
            return;

        // Added Request Required - 20/05/2014
        bool isOk = true;

        // With the continue popup open, going to the background does not open the in-game pause
        // menu.
        if (PopupContinue.instance != null && PopupContinue.instance.IsPanelActive())
            isOk = false;

        if (isOk)
            if (GameMenuLeft.instance != null)
                GameMenuLeft.instance.OnPause(true);
    }


    #region TIME TRIAL MODE
    public float TimeRemainingTT
    {
        get { return timerTT; }
    }

    public float TimeTotalTT
    {
        get { return totalTimeTT; }
    }

    public int ScoreTT
    {
        get { return scoreTT; }
    }

    /// <summary>
    /// Set by other scripts; while true, UpdateTT holds the countdown.
    /// </summary>
    public bool IsPlayerRecovering
    {
        get { return isPlayerRecovering; }
        set { isPlayerRecovering = value; }
    }

    public bool IsTimeTrialCompleted
    {
        get { return isTimeTrialCompleted; }
    }

    /// <summary>
    /// Zeroing the timer makes the pre-game-over coroutine end the run with GameOver instead of
    /// continuing.
    /// </summary>
    public void OnTimeTrialModeCompleted()
    {
        timerTT = 0.0f;
        isTimeTrialCompleted = true;
        this.PreGameOverTT(eGameOverType.JUMP_OBSTACLE, Vector3.zero, true);
    }

    /// <summary>
    /// With isTimerExpired true, as OnContinue passes it, a continue is counted and
    /// timeAwardPerContinue seconds are added; OnUpdateStageTimer accepts that award even with the
    /// timer at zero. With false, play resumes with the time left.
    /// </summary>
    public void OnContinueTT(bool isTimerExpired = true)
    {
        if (currentState == eState.PRE_GAME_OVER)
        {
            currentState = eState.ACTIVE;

            if (Everyplay.IsRecordingSupported())
                EveryplayWrapper.ResumeRecording();

            if (onPauseGame != null)
                onPauseGame(false);

            inputController.Pause(false, true);
            cameraController.OnPauseGameEvent(false);

			playerController.Recover ();
            DataManager.instance.ResetCollisions();

            if (GameMenuLeft.instance != null)
                GameMenuLeft.instance.OnContinueGame();

            if (GameMenuRight.instance != null)
                GameMenuRight.instance.OnContinueGame();

            if (isTimerExpired)
            {
                this.IncNumContinues();
                this.OnUpdateStageTimer(this.timeAwardPerContinue, 150);
            }
        }
    }

    public void PreGameOverTT(eGameOverType gameOverType, Vector3 obstaclePosition, bool waitForFrame)
    {
        if (currentState == eState.PRE_GAME_OVER && waitForFrame)
            return;

        currentState = eState.PRE_GAME_OVER;

        if (waitForFrame)
        {
            inputController.Pause(true, false);

            if (gameOverType == eGameOverType.PILLAR)
            {
                if (playerController.Position.x < obstaclePosition.x)
                    playerController.GameOver(eGameOverType.PILLAR_FALL_RIGHT);
                else
                    playerController.GameOver(eGameOverType.PILLAR_FALL_LEFT);
            }
            else
                playerController.GameOver(gameOverType);

            // A crash before completion takes the leaves that the right menu reports as dropped
            // off the score, with zero as the floor.
            if (!isTimeTrialCompleted)
            {
                int adjScore = GameMenuRight.instance.OnLeavesDroppedTT();
                score -= adjScore;
                if (score < 0)
                    score = 0;
            }

            StartCoroutine(waitForFramePreGameOverTT(gameOverType, obstaclePosition));
        }
        else
        {
            if (onPauseGame != null)
                onPauseGame(true);

            if (PopupTutorial.instance != null)
                PopupTutorial.instance.OnKillPanel();
        }
    }

    private IEnumerator waitForFramePreGameOverTT(eGameOverType gameOverType, Vector3 obstaclePosition)
    {
        yield return new WaitForEndOfFrame();

        // In time-trial and free modes PreGameOver forwards to PreGameOverTT, so this runs that
        // method's second pass.
        this.PreGameOver(gameOverType, obstaclePosition, false);

        // Completion plays clapping and waits 9 seconds; any other stop waits 2.
        if (isTimeTrialCompleted)
        {
            if (SoundFXManager.instance != null)
                SoundFXManager.instance.PlaySoundLooped("CharactersClappingTT");

            yield return new WaitForSeconds(9.0f);
        }
        else
            yield return new WaitForSeconds(2.0f);

        // Time left means the stop was a crash, so play resumes with no time award. At zero,
        // completion ends the run and an expired timer brings up the continue popup.
        if (timerTT > 0.0f)
        {
            OnContinueTT(false);
        }
        else
        {
            if (isTimeTrialCompleted)
            {
                if (SoundFXManager.instance != null)
                    SoundFXManager.instance.FadeSoundOut();

                this.GameOver(eGameOverType.QUIT, false, false);
            }
            else
            {
                if (PopupContinue.instance != null)
                    PopupContinue.instance.OnShowPanel();

                if (GameMenuLeft.instance != null)
                    GameMenuLeft.instance.OnPreGameOver();

                if (GameMenuRight.instance != null)
                    GameMenuRight.instance.OnPreGameOver();
            }
        }
    }

    private void UpdateTT()
    {
        // Counts down only while ACTIVE or PRE_GAME_OVER with time left.
        if (timerTT <= 0.0f)
            return;

        if (currentState != eState.ACTIVE && currentState != eState.PRE_GAME_OVER)
            return;

        if (isPlayerRecovering)
        {
            GameMenuMid.instance.OnTimerPause();
            isCountdownTTActive = false;
            return;
        }

        timerTT -= Time.deltaTime;

        // Dropping to 10 seconds starts the warning loop and timer animation; a time award that
        // lifts the timer back above 10 stops them.
        if (timerTT <= 10.0f && !isCountdownTTActive)
        {
            isCountdownTTActive = true;
            GameMenuMid.instance.OnTimerStartInfiniteAnimation();

            if (SoundFXManager.instance != null)
                SoundFXManager.instance.PlaySoundLooped("TimeCountdownTT");
        }
        else
            if (timerTT > 10.0f && isCountdownTTActive)
            {
                isCountdownTTActive = false;
                GameMenuMid.instance.OnTimerStopInfiniteAnimation();

                if (SoundFXManager.instance != null)
                    SoundFXManager.instance.StopSoundLooped();
            }

        // At zero the timer is clamped, the loop is replaced by the time-up sound, and
        // pre-game-over starts.
        if (timerTT <= 0.0f)
        {
            timerTT = 0.0f;

            if (SoundFXManager.instance != null)
            {
                SoundFXManager.instance.StopSoundLooped();
                SoundFXManager.instance.PlaySound("TimeUpTT");
            }
            
            this.PreGameOverTT(eGameOverType.JUMP_OBSTACLE, Vector3.zero, true);
        }
    }
    private void OnUpdateStageTimer(int seconds, int fontSize, bool isCheckpoint = false)
    {
        // At zero only the continue award passes, so checkpoint and leaf awards cannot revive an
        // expired timer.
        if (timerTT <= 0.0f && seconds != timeAwardPerContinue)
            return;

        if (currentState != eState.ACTIVE && currentState != eState.PRE_GAME_OVER)
            return;

        if (seconds < 1)
            seconds = 1;


        Color colour;

        // The colour reflects the time before the award: 8 seconds left plus a 15 second award
        // still shows red.
        if (timerTT > 20.0f)
        {
            colour = colourGreen;
        }
        else if (timerTT > 10.0f)
        {
            colour = colourAmber;
        }
        else
            colour = colourRed;

        // Awards raise both the time remaining and the total that GameOver uses for scoreTT.
        timerTT += seconds;
        totalTimeTT += seconds;

        OnShowMessage02("+" + seconds + TextManager.GetText("PLURAL_POST_FIX"), fontSize, colour);

        GameMenuMid.instance.OnTimerAnimate();

        if (SoundFXManager.instance != null)
        {
            if (isCheckpoint)
                SoundFXManager.instance.PlaySound("TimeCheckpointBonusTT");
            else
                SoundFXManager.instance.PlaySound("TimeBonusTT");
        }
    }
    private void OnUpdateStageDistance(int stage, int distance)
    {
        GameMenuLeft.instance.OnUpdateStageDistance(stage, distance);
    }
    #endregion

}
