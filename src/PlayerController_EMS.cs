/*
 * Drives the player character as a state machine whose states are methods held in State delegates.
 * Update calls the current one each frame, and ChangeState only records a request that the running
 * state's exit branch carries out. FixedUpdate never moves the player forward: it feeds the
 * per-step distance to InfiniteObjectGenerator.moveObjects and steers the rigidbody sideways with
 * an eased force. Outside callers use the public methods, which mostly request states. The state
 * methods play body and trail clips, audio and particles and report to the game manager, while
 * pending flags carry intent between physics steps and states.
 */
using UnityEngine;

	[RequireComponent(typeof(AudioSource))]
	[RequireComponent(typeof(CapsuleCollider))]
	[RequireComponent(typeof(Rigidbody))]
	public class PlayerController_EMS : MonoBehaviour
	{
		/// <summary>
		/// Seconds that input stays reversed once TurningBackwards starts. Update counts
		/// timerInputReversed down from this value and requests TurningForwards when it reaches
		/// zero.
		/// </summary>
		private const float INPUT_REVERSED_DURATION = 5;

		/// <summary>
		/// Every state is a parameterless method. Each one checks isEnteringState first and runs
		/// its per-frame body, if it has one, while not exiting. Its exit branch copies nextState
		/// into currentState and sets isEnteringState, so the new state's entry runs on the
		/// following Update.
		/// </summary>
		private delegate void State();
		/// <summary>
		/// Set to this in Awake; a later Awake on another instance replaces it.
		/// </summary>
		public static PlayerController_EMS instance = null;
		
		/// <summary>
		/// Raised by TurningBackwards when input becomes reversed; ReverseControlsOffEvent is
		/// raised by TurningForwards when it is restored. Both are checked for null before being
		/// raised.
		/// </summary>
		public static event System.Action ReverseControlsOnEvent;
		public static event System.Action ReverseControlsOffEvent;
		
		#region Variables
		private State stateInit = null;
		private State stateIdleStart = null;
		private State stateIdle = null;
		private State stateTurningLeft = null;
		private State stateTurningRight = null;
		private State stateTurningBackwards = null;
		private State stateTurningForwards = null;
		private State stateJumping = null;
		private State stateLanding = null;
		private State stateSliding = null;
		private State stateStandFromSlide = null;
		private State stateStumbling = null;
		private State statePaused = null;
		private State stateFallingToDeath = null;
		private State stateDying = null;
		private State stateGameOver = null;
		private State stateRecovering = null;

		/// <summary>
		/// currentState is the method Update calls. ChangeState stores the request in nextState and
		/// the running state in previousState. Paused resumes by requesting previousState, and
		/// several entry blocks skip their work when previousState is Paused, so a resume does not
		/// restart them.
		/// </summary>
		private State currentState = null;
		private State previousState = null;
		private State nextState = null;
		/// <summary>
		/// Entry/exit handshake: ChangeState sets exiting, an exit branch clears it and sets
		/// entering, and an entry block clears entering. Both false means the state is in its
		/// running phase.
		/// </summary>
		private bool isEnteringState = false;
		private bool isExitingState = false;
	
		/// <summary>
		/// Effect prefab spawned at the player's position when a trick jump lands, paid together
		/// with OnUpdateScore(3).
		/// </summary>
		public GameObject pfbLeafTrickBonus;

		/// <summary>
		/// Board loop clips. clipBoardNormal plays when riding straight and clipBoardTurn during
		/// turns. clipBoardOnWood replaces either one on a bridge whose surface hides the trail.
		/// </summary>
		public AudioClip clipBoardNormal;
		public AudioClip clipBoardTurn;
		public AudioClip clipBoardOnWood;

		/// <summary>
		/// Fetched from the managers' static instances in Initialise's entry block, not in Awake.
		/// </summary>
		private GameManager gameManager = null;
		private InfiniteObjectGenerator infiniteObjectGenerator = null;
		private CameraController cameraController = null;
		
		// components
		private Transform thisTransform = null;
		private Rigidbody thisRigidbody = null;
		private CapsuleCollider thisCapsuleCollider = null;
		
		/// <summary>
		/// Wheel colliders under the TyreColliders child. FixedUpdate counts the player as grounded
		/// only when more than one of them reports isGrounded.
		/// </summary>
		private WheelCollider[] wheels = null;
		
		private Animation thisAnimation = null;
		
		/// <summary>
		/// Scene object named Barriers. It is switched off while on a bridge and back on when the
		/// bridge ends, at IdleStart and on entering recovery.
		/// </summary>
		private GameObject barrierColliders = null;

		/// <summary>
		/// Pose captured in Initialise and restored by Reset.
		/// </summary>
		private Vector3 startPosition = Vector3.zero;
		private Quaternion startRotation = Quaternion.identity;

		/// <summary>
		/// Parts of the pfbTrail child. The renderers are hidden while airborne, jumping, falling,
		/// dying, or on a bridge that does not allow a trail.
		/// </summary>
		private Animation trailAnimation = null;
		private Renderer trailRenderer = null;
		private Renderer trailShadeRenderer = null;
		private ScrollingTexture trailScrollingTexture = null;
		private ParticleSystem[] trailParticles = null;
		private ParticleSystem landingParticle = null;

		/// <summary>
		/// Looked up only for the DOG character in Initialise and null otherwise. For that reason
		/// every use sits behind the DOG check or behind isSpecialAbilityActive.
		/// </summary>
		private Animation animationSpecialAbility = null;
		
		/// <summary>
		/// snowboardAudioSource is the AudioSource on this object, guaranteed by RequireComponent,
		/// and plays the board loops. characterAudioSource sits on the AudioSourceCharacter child
		/// and is only exposed through CharacterAudioSource here.
		/// </summary>
		private AudioSource snowboardAudioSource;
		private AudioSource characterAudioSource;
		
		/// <summary>
		/// Velocity saved on entering Paused and put back on leaving it, because the body is
		/// kinematic in between.
		/// </summary>
		private Vector3 pauseVelocity = Vector3.zero;
		
		// Movement values
		private float currentForceX = 0;
		/// <summary>
		/// targetForceX is chosen from lastTargetDirection on each fixed step, and currentForceX
		/// eases toward it before being applied.
		/// </summary>
		private float targetForceX = 0;
		/// <summary>
		/// -1 left, 0 none, 1 right, as last passed to UpdateTarget. It is cleared by jump and
		/// slide entries, by the end of a landing, by InterruptUpdateTarget and by recovery.
		/// </summary>
		private int lastTargetDirection = 0;
		/// <summary>
		/// x mirrors InfiniteObjectGenerator.slotDistance or the current x; FixedUpdate copies the
		/// player's y into it and keeps z at 0.
		/// </summary>
		private Vector3 targetPosition = Vector3.zero;
		/// <summary>
		/// Distance travelled in this run, summed from the per-step forward distance. It is the key
		/// used to look up speed in forwardSpeeds.
		/// </summary>
		private float totalMoveDistance = 0;
		/// <summary>
		/// Last xDelta passed to UpdateTarget. When the fixed step is above 0.03 s, a value under
		/// 0.19 adds extra damping to sideways velocity.
		/// </summary>
		private float targetDelta = 0;
		
		/// <summary>
		/// Added to the table speed in FixedUpdate and ForwardSpeed, but not to the speed captured
		/// at death.
		/// </summary>
		public float additionalForwardSpeed = 0;
		
		/// <summary>
		/// Speed table looked up by distance travelled. init is called in Initialise and reset in
		/// IdleStart.
		/// </summary>
		[HideInInspector]
		public DistanceValueList forwardSpeeds;
		
		public int maxCollisions = 1;
		/// <summary>
		/// Subtracted from the table speed while Stumbling is the current state.
		/// </summary>
		public float stumbleSpeedDecrement = 5;
		public float stumbleDuration = 1;
		/// <summary>
		/// Upward velocity set when a jump starts and again for the ROCKET's air boost.
		/// </summary>
		public float jumpForce = 5;
		/// <summary>
		/// Cooldown in seconds loaded into timerSpecialAbility after a ROCKET air boost.
		/// </summary>
		public float specialAbilityInterval = 5;
		
		/// <summary>
		/// Impulses applied by OnTriggerToppleEvent for forward, left and right topples.
		/// </summary>
		public Vector3 forceToppleForward = new Vector3(0, 0, 250);
		public Vector3 forceToppleLeft = new Vector3(-300, 0, 300);
		public Vector3 forceToppleRight = new Vector3(300, 0, 300);
		
		/// <summary>
		/// Animation clip names. Each BW variant is used in place of its pair while isInputReversed
		/// is true.
		/// </summary>
		public string animIdle = "IdleStraight";
		public string animJump = "Jump";
		public string animSlide = "Slide";
		public string animSlideJump = "SlideJump";
		public string animStandFromSlide = "StandFromSlide";
		public string animFalling = "Falling";
		public string animLanding = "Landing";
		public string animLandingLeft = "LandLeft";
		public string animLandingRight = "LandRight";
		public string animStartIdle = "StartIdle";
		public string animLeft = "TurnLeft";
		public string animLeftIdle = "IdleLeft";
		public string animLeftToCenter = "LeftToStraight";
		public string animRight = "TurnRight";
		public string animRightIdle = "IdleRight";
		public string animRightToCenter = "RightToStraight";
		public string animDeath = "FallingDeath";
		public string animDeathIdle = "DeathIdle";
		public string animSlidingDeath = "SlidingDeath";
		public string animSlidingDeathIdle = "SlidingDeathIdle";
		public string animLeftDeath = "LeftDeath";
		public string animLeftDeathIdle = "LeftDeathIdle";
		public string animRightDeath = "RightDeath";
		public string animRightDeathIdle = "RightDeathIdle";
		public string animJumpTrick01 = "TrickJump01";
		public string animJumpTrick02 = "TrickJump02";
		public string animJumpTrick03 = "TrickJump03";
		public string animJumpTrick04 = "TrickJump04";
		public string animJumpTrick05 = "TrickJump05";
		public string animContinueStart = "ContinueStart";
		public string animDeathBridgeLeft = "BridgeDeathLeft";
		public string animDeathBridgeRight = "BridgeDeathRight";
		public string animDeathBridgeForward = "BridgeDeathForward";
		public string animTurnBackwards = "SpinBackwards";
		public string animTurnForwards = "SpinForwards";
		public string animBWDeathIdle = "BackwardDeathIdle";
		public string animBWFalling = "BackwardFalling";
		public string animBWDeath = "BackwardFallingDeath";
		public string animBWIdle = "BackwardIdleStraight";
		public string animBWJump = "BackwardJump";
		public string animBWLanding = "BackwardLanding";
		public string animBWLandingLeft = "BackwardLandingLeft";
		public string animBWLandingRight = "BackwardLandingRight";
		public string animBWLeft = "BackwardTurnLeft";
		public string animBWLeftIdle = "BackwardLeftIdle";
		public string animBWLeftToCenter = "BackwardLeftToStraight";
		public string animBWRight = "BackwardTurnRight";
		public string animBWRightIdle = "BackwardRightIdle";
		public string animBWRightToCenter = "BackwardRightToStraight";
		public string animBWSlide = "BackwardSlide";
		public string animBWStandFromSlide = "BackwardStandFromSlide";
		public string animBWSlideJump = "BackwardSlideJump";
		public string animBWBridgeDeathForward = "BackwardBridgeDeathForward";
		public string animBWBridgeDeathLeft = "BackwardBridgeDeathLeft";
		public string animBWBridgeDeathRight = "BackwardBridgeDeathRight";
		public string animContinueIdle = "ContinueIdle";
		public string animContinueFalling = "ContinueFalling";
		public string animSpecialAbility = "SpecialAbility";
		public string animStageTransition = "StageChange";
		public string animBestScore = "Celebrate";
		public string animTimeTrialStop = "TimeTrialStop";
		public string animTimeTrialStopIdle = "TimeTrialStopIdle";
		public string animTimeTrialFinish = "TimeTrialFinish";
		public string animTimeTrialFinishIdle = "TimeTrialFinishIdle";
		
		/// <summary>
		/// platformLayer and floorLayer are layer indices, compared with the layer of a collided
		/// object. layerHidden and layerPlatform are bit masks for raycasts.
		/// </summary>
		private int platformLayer = 0;
		private int floorLayer = 0;
		private int layerHidden = 0;
		private int layerPlatform = 0;
		
		/// <summary>
		/// Dying decays the forward speed from dyingStartSpeed to zero, timed from dyingStartedAt.
		/// </summary>
		private float dyingStartedAt = 0f;
		private float dyingStartSpeed = 0f;
		private float dyingSpeed = 0f;
		
		/// <summary>
		/// Type passed to GameOver, which Dying reads to choose the death clip. lastGameOverAnim
		/// holds the chosen clip and is later swapped for its idle variant in the GameOver state.
		/// </summary>
		private eGameOverType lastGameOverType = eGameOverType.JUMP_OBSTACLE;
		private string lastGameOverAnim = string.Empty;
		
		/// <summary>
		/// Capsule height before any slide shrinks it, captured in Initialise.
		/// </summary>
		private float defaultCapsuleHeight = 0;
		
		private bool isSpecialAbilityActive = false;
		/// <summary>
		/// Set by OnCollisionEnter when a jump touches a platform or floor. It is consumed by
		/// LandAfterJump or by a turning state's entry.
		/// </summary>
		private bool isLandPending = false;
		/// <summary>
		/// Set when a slide ends with a direction held, so the turn that follows plays the stand-up
		/// clip instead of a turn clip.
		/// </summary>
		private bool isStandPending = false;
		/// <summary>
		/// Set by OnStageTransitionEvent and OnBestScoreEvent. Idle plays the matching clip on
		/// entry or on its next running frame, then clears the flag.
		/// </summary>
		private bool isTransitionPending = false;
		private bool isBestScorePending = false;
		/// <summary>
		/// Turn pose used to pick the next clip: -2 holding left, -1 turning left, 0 straight, 1
		/// turning right, 2 holding right. Idle also leaves -1 or 1 while a to-center clip plays.
		/// </summary>
		private int currentPivotX = 0;
		
		/// <summary>
		/// OnTrickJumpAvailable offers a trick and the next jump takes it by setting
		/// isTrickJumpActive. The bonus is paid on landing.
		/// </summary>
		private bool isTrickJumpAvailable = false;
		private bool isTrickJumpActive = false;
		
		/// <summary>
		/// Reset when Jumping exits, at IdleStart and in recovery, so each jump counts from zero.
		/// </summary>
		private int jumpCount = 0;
		
		/// <summary>
		/// Cooldown for the ROCKET boost. Update lowers it to zero and no further.
		/// </summary>
		private float timerSpecialAbility = 0;
		
		/// <summary>
		/// isTrailOkOnBridge is false while on a bridge that must hide the trail. It returns to
		/// true when the bridge ends, at IdleStart and in recovery.
		/// </summary>
		private bool isOnBridge = false;
		private bool isTrailOkOnBridge = true;
		
		private bool isInputReversed = false;
		private float timerInputReversed = 0;
		
		/// <summary>
		/// Consecutive fixed steps with fewer than two grounded wheels. A ground jump is still
		/// allowed at 2, and the trail and board sound are cut only beyond 2.
		/// </summary>
		private int ticksOffGround = 0;
		
		/// <summary>
		/// Recovery phases: idling once the continue-start clip ends, and ok once a normal platform
		/// is found below the spawn point.
		/// </summary>
		private bool isRecoveryIdling = false;
		private bool isRecoveryOk = false;
		
		/// <summary>
		/// Set when a pause is requested and cleared on entering Paused. States that finish on
		/// their own go to Paused instead of Idle or Landing while it is set.
		/// </summary>
		private bool isPausing = false;
		
		#endregion

		#region Properties
		
		public Vector3 Position { get { return thisTransform.position; } }
		
		public bool IsInputReversed { get { return isInputReversed; } }
		
		public bool IsOnBridge { get { return isOnBridge; } }
		
		/// <summary>
		/// Compares against the running state only, so while a change to Idle is pending this still
		/// reports the old state. IsJumping, IsSliding and IsRecovering behave the same way.
		/// </summary>
		public bool IsIdle {
		   get
		   {
		       if (currentState == stateIdle)
		       {
		           return true;
		       }
		       return false;
		   }
		}
		
		public bool IsJumping {
		   get
		   {
		       if (currentState == stateJumping)
		       {
		           return true;
		       }
		       return false;
		   }
		}
		
		public bool IsSliding {
		   get
		   {
		       if (currentState == stateSliding)
		       {
		           return true;
		       }
		       return false;
		   }
		}
		
		public bool IsRecovering {
		   get
		   {
		       if (currentState == stateRecovering)
		       {
		           return true;
		       }
		       return false;
		   }
		}

		public AudioSource CharacterAudioSource  {
		   get
		   {
		       return characterAudioSource;
		   }
		}
		
		#endregion
		
		#region Public functions		
		
		/// <summary>
		/// ChangeState exempts stateInit from its same-state check, so this works even while
		/// already in Init. The next Update runs the exit branch and the one after reruns
		/// Initialise's entry setup.
		/// </summary>
		public void Init()
		{
			ChangeState(stateInit);
		}
		
		/// <summary>
		/// Relies on startPosition and startRotation stored by Initialise, so Init must have run
		/// first.
		/// </summary>
		public void Reset()
		{
			thisTransform.position = startPosition;
			thisTransform.rotation = startRotation;
			
			ChangeState(stateIdleStart);
		}
		
		public void PreStartGame()
		{
			ChangeState(stateIdleStart);
		}
		
		/// <summary>
		/// Subscribes to the pause event. GameOver removes the handler and Recover adds it back, so
		/// these calls must alternate or the handler is added more than once.
		/// </summary>
		public void StartGame()
		{	
			gameManager.onPauseGame += OnPauseGame;
		
			ChangeState(stateIdle);
		}
		
		/// <summary>
		/// A repeat call while still Dying only overwrites lastGameOverType: removing an absent
		/// handler does nothing and ChangeState ignores a request for the same state.
		/// </summary>
		public void GameOver(eGameOverType gameOverType)
		{
			if (currentState == stateGameOver)
			{
				return;
			}
			
			gameManager.onPauseGame -= OnPauseGame;	
							
			lastGameOverType = gameOverType;
			
			ChangeState(stateDying);
		}
		
		public void Recover ()
		{
			gameManager.onPauseGame += OnPauseGame;				
			
			ChangeState(stateRecovering);
		}
		
		/// <summary>
		/// Refused mid-jump, while dying, in game over, during recovery or when already reversed.
		/// TurningBackwards applies the reversal on entry.
		/// </summary>
		public void OnReverseInput()
		{
			if (currentState == stateJumping || currentState == stateDying || currentState == stateGameOver || currentState == stateRecovering)
			{
				return;
			}
			
			if (isInputReversed)
			{
				return;
			}
			
			ChangeState(stateTurningBackwards);
		}
		
		/// <summary>
		/// Only the DOG has the sign animation; Update hides it again once it stops playing.
		/// </summary>
		public void OnSpecialAbilityEvent()
		{
			if (CharacterManager.instance.GetCharacterSelectedIndex() == (int)eCharacter.DOG)
			{
				animationSpecialAbility.gameObject.SetActive(true);
				animationSpecialAbility.Play();
				isSpecialAbilityActive = true;
			}
			
			if (SoundFXManager.instance != null)
			{
				SoundFXManager.instance.PlayCharacterSpecialAbility();
			}
		}
		
		/// <summary>
		/// Only sets a flag; Idle plays the stage clip on entry or on its next running frame.
		/// </summary>
		public void OnStageTransitionEvent()
		{
			isTransitionPending = true;
		}
		
		public void OnBestScoreEvent()
		{
			isBestScorePending = true;
		}
		
		/// <summary>
		/// isStart true means entering a bridge and false means leaving it. isTrailOkOnSurface
		/// false hides the trail and switches the board sound to clipBoardOnWood.
		/// </summary>
		public void OnTriggerBridgeEvent(bool isStart, bool isTrailOkOnSurface = true)
		{
			if (currentState == stateDying || currentState == stateGameOver)
			{
				return;
			}
			
			// Bridge starts are ignored during recovery, where Recovering places the player with
			// its own raycast.
			if (isStart && currentState == stateRecovering)
			{
				return;
			}
			
			isOnBridge = isStart;
			
			isTrailOkOnBridge = isTrailOkOnSurface;
			
			if (isOnBridge)
			{
				barrierColliders.SetActive(false);
				
				if (!isTrailOkOnBridge)
				{
					trailAnimation.Play(animJump);
					
					foreach (ParticleSystem particle in trailParticles)
					{
						particle.Stop();
					}
					
					if (trailRenderer.enabled)
						trailRenderer.enabled = false;
					
					if (trailShadeRenderer.enabled)
						trailShadeRenderer.enabled = false;
				}
			}
			else
			{
				// Leaving a bridge while toppling becomes a wall hit: OnTriggerWallEvent clears
				// the velocity and pushes the body again.
				if (currentState == stateFallingToDeath)
				{
					OnTriggerWallEvent();
					return;
				}
			
				barrierColliders.SetActive(true);
			
				// Skipped during recovery, so the trail does not reappear while the player is
				// being placed.
				if (currentState != stateRecovering && !isTrailOkOnBridge)
				{
					trailAnimation.Play(animLanding);
				
					foreach (ParticleSystem particle in trailParticles)
					{
						particle.Play();
					}
					
					if (!trailRenderer.enabled)
						trailRenderer.enabled = true;
					
					if (!trailShadeRenderer.enabled)
						trailShadeRenderer.enabled = true;
				}
				
				// Idle only starts its sound on entry, so the clip is switched here. FixedUpdate
				// plays it again on a grounded step once it finds the source stopped.
				if (currentState == stateIdle)
				{
					snowboardAudioSource.Stop();
					snowboardAudioSource.clip = clipBoardNormal;
				}
			
				// Reset so the next bridge starts from the default.
				isTrailOkOnBridge = true;
			}
		}
		
		/// <summary>
		/// Ignored while jumping, already falling, dying or in game over. The clip and impulse are
		/// applied at once, but FallingToDeath's entry, which frees the body's constraints, only
		/// runs on a later Update.
		/// </summary>
		public void OnTriggerToppleEvent(eGameOverType toppleDirection)
		{
			if (currentState == stateJumping || currentState == stateFallingToDeath || currentState == stateDying || currentState == stateGameOver)
			{
				return;
			}
			
			ChangeState(stateFallingToDeath);
			
			switch (toppleDirection)
			{
				// PILLAR and any unlisted type use the forward topple.
				case eGameOverType.PILLAR:
				default:
				{
					if (!isInputReversed)
					{
						thisAnimation.CrossFade(animDeathBridgeForward, 0.1f);		
					}
					else
					{
						thisAnimation.CrossFade(animBWBridgeDeathForward, 0.1f);	
					}
					thisRigidbody.AddForce(this.forceToppleForward.x, this.forceToppleForward.y, this.forceToppleForward.z, ForceMode.Impulse);
				}
				break;
				
				case eGameOverType.PILLAR_FALL_LEFT:
				{
					if (!isInputReversed)
					{
						thisAnimation.CrossFade(animDeathBridgeLeft, 0.1f);		
					}
					else
					{
						thisAnimation.CrossFade(animBWBridgeDeathLeft, 0.1f);	
					}
					thisRigidbody.AddForce(this.forceToppleLeft.x, this.forceToppleLeft.y, this.forceToppleLeft.z, ForceMode.Impulse);
				}
				break;
				
				case eGameOverType.PILLAR_FALL_RIGHT:
				{
					if (!isInputReversed)
					{
						thisAnimation.CrossFade(animDeathBridgeRight, 0.1f);		
					}
					else
					{
						thisAnimation.CrossFade(animBWBridgeDeathRight, 0.1f);		
					}
					thisRigidbody.AddForce(this.forceToppleRight.x, this.forceToppleRight.y, this.forceToppleRight.z, ForceMode.Impulse);
				}
				break;
			}
		}
		
		public void OnTriggerWallEvent()
		{
			if (currentState == stateDying || currentState == stateGameOver)
			{
				return;
			}
			
			// When already in FallingToDeath the state request does nothing, but the velocity
			// reset and impulse still apply.
			ChangeState(stateFallingToDeath);
			
			// cancel any speed
			thisRigidbody.velocity = Vector3.zero;
			
			// The impulse acts on a body at rest, so its result does not depend on the speed the
			// player had before.
			thisRigidbody.AddForce(0, -400, -900, ForceMode.Impulse);
		}
		
		/// <summary>
		/// Clears god mode before reporting, so the game manager receives the collision with god
		/// mode already off.
		/// </summary>
		public void OnTriggerDeathEvent(eGameOverType deathType)
		{
			if (currentState == stateDying || currentState == stateGameOver)
			{
				return;
			}
			
			DisableGodMode();
			
			GameManager.instance.ObstacleCollision(deathType, Vector3.zero);
		}
		
		public float GetAdditionalForwardSpeed()
		{
			return additionalForwardSpeed;
		}
		
		public void SetAdditionalForwardSpeed(float fAdditionalForwardSpeed)
		{
			additionalForwardSpeed = fAdditionalForwardSpeed;
		}
		
		/// <summary>
		/// Per-frame forward distance: table speed, minus stumbleSpeedDecrement when stumbling,
		/// plus additionalForwardSpeed, times Time.deltaTime. Example: 20 from the table while
		/// stumbling with decrement 5, extra 0, at 0.02 s gives (20 - 5) * 0.02 = 0.3. Unlike
		/// FixedUpdate, it ignores dyingSpeed.
		/// </summary>
		public float ForwardSpeed()
		{
			float returnValue = forwardSpeeds.getSpeed(totalMoveDistance);
			
			if (currentState == stateStumbling)
			{
				returnValue -= stumbleSpeedDecrement;
			}
			
			returnValue += additionalForwardSpeed;
			
			return returnValue *= Time.deltaTime;
		}
		
		/// <summary>
		/// The raw table speed, with no stumble, no extra speed and no time scaling.
		/// </summary>
		public float ForwardSpeedTableValue()
		{
			return forwardSpeeds.getSpeed(totalMoveDistance);
		}
		
		public void Grind()
		{
			ChangeState(stateIdle);
		}
		
		/// <summary>
		/// Jumps are refused while recovering, dying or in game over, and whenever jumpForce is not
		/// positive.
		/// </summary>
		public void jump(bool fromTrigger = false)
		{
			if (currentState == stateRecovering || currentState == stateDying || currentState == stateGameOver)
			{
				return;
			}
		
			if (jumpForce > 0.0f)
			{
				// For the rocket, a second press while airborne gives one extra vertical
				// boost. It needs jumpCount == 1 and an expired timerSpecialAbility, and it
				// restarts that timer.
				if (CharacterManager.instance.GetCharacterSelectedIndex() == (int)eCharacter.ROCKET)
				{
					// A ground jump is allowed for up to two fixed steps after leaving the ground.
					if (currentState != stateJumping && ticksOffGround <= 2)
					{
						ChangeState(stateJumping);
					}
					else if (timerSpecialAbility <= 0)
					{
						// Example: the first press enters Jumping, and when its clip ends
						// jumpCount becomes 1. A press now replaces the whole velocity with (0,
						// jumpForce, 0), and raising jumpCount to 2 blocks a third boost in the
						// same jump.
						if (jumpCount == 1)
						{
							jumpCount++;
							
							timerSpecialAbility = specialAbilityInterval;
							
							Vector3 velocity = Vector3.zero;
							velocity.y = jumpForce;
							thisRigidbody.velocity = velocity;
							
							if (!isInputReversed)
							{
								// The boost clip is skipped while reversed, and the current clip
								// keeps playing.
								thisAnimation.CrossFade(animSpecialAbility, 0.1f);	
							}
							
							GameMenuRight.instance.OnShowSpecialAbilityGui();
							
							OnSpecialAbilityEvent();
						}
					}
				}
				else if (currentState != stateJumping && ticksOffGround <= 2)
				{
					ChangeState(stateJumping);
				}
			}
		}
		
		public void slide()
		{
			if (currentState == stateRecovering || currentState == stateDying || currentState == stateGameOver)
			{
				return;
			}
			
			// A slide is refused mid-jump and does not restart a slide already running.
			if (currentState != stateJumping && currentState != stateSliding)
			{
				ChangeState(stateSliding);
			}
		}
		
		public void activatePowerUp(PowerUpTypes powerUpType, bool activate)
		{
			
		}
		
		/// <summary>
		/// Lowers the player by amount and passes the same amount to the camera and to each listed
		/// manager, keeping them aligned. A positive amount moves everything down.
		/// </summary>
		public void transitionHeight(float amount)
		{
			Vector3 position = thisTransform.position;
			position.y -= amount;
			thisTransform.position = position;
			
			cameraController.transitionHeight(amount);
			
			CloudManager.instance.transitionHeight(amount);
			
			MountainManager.instance.transitionHeight(amount);
			
			WeatherManager.instance.transitionHeight(amount);
			
			AirBalloonManager.instance.transitionHeight(amount);
			
			LightFlareManager.instance.transitionHeight(amount);
		}
		
		/// <summary>
		/// isInputNew rebases the lane target on the current x and drops any built-up sideways
		/// force. The state only changes outside jumps, slides and spins. Direction 0 does not
		/// interrupt Landing or StandFromSlide, which return to Idle on their own.
		/// </summary>
		public void UpdateTarget(bool isInputNew, int direction, float xDelta)
		{
			if (currentState == stateFallingToDeath || currentState == stateDying || currentState == stateGameOver || currentState == stateRecovering)
			{
				return;
			}
			
			if (isInputNew)
			{
				InfiniteObjectGenerator.instance.slotDistance = thisTransform.position.x;
				currentForceX = 0;
				targetForceX = 0;
			}
			
			targetPosition.x = InfiniteObjectGenerator.instance.slotDistance;
			
			if (currentState != stateJumping && currentState != stateSliding && currentState != stateTurningBackwards && currentState != stateTurningForwards)
			{
				if (direction == 0 && currentState != stateIdle && currentState != stateLanding && currentState != stateStandFromSlide)
				{
					ChangeState(stateIdle);
				}
				else if (direction == -1)
				{
					ChangeState(stateTurningLeft);
				}
				else if (direction == 1)
				{
					ChangeState(stateTurningRight);
				}
			}
			
			// Stored even when the state is left unchanged, so FixedUpdate still steers in the air
			// and during slides with its reduced multipliers.
			lastTargetDirection = direction;
			
			targetDelta = xDelta;
		}
		
		public void InterruptUpdateTarget()
		{
			if (currentState == stateGameOver || currentState == stateRecovering)
			{
				return;
			}
			
			lastTargetDirection = 0;
			
			InfiniteObjectGenerator.instance.slotDistance = thisTransform.position.x;
			
			targetPosition.x = thisTransform.position.x;
			
			// nextState is checked too. Otherwise a jump or slide requested but not yet entered
			// would be overwritten by this Idle request, because ChangeState keeps only the latest
			// nextState.
			if (nextState != stateJumping && currentState != stateJumping && nextState != stateSliding && currentState != stateSliding && currentState != stateFallingToDeath && currentState != stateTurningBackwards && currentState != stateTurningForwards)
			{
				ChangeState(stateIdle);
			}
		}
		
		public void OnTrickJumpAvailable(bool isJumpAvailable)
		{
			isTrickJumpAvailable = isJumpAvailable;
			
			if (isTrickJumpAvailable)
			{
				// The jump hint appears only in STAGE_01 while PlayerManager.MaxTricksInRun is
				// under 2.
				if (PlayerManager.MaxTricksInRun < 2 && PlatformTransitionManager.instance.CurrentStageInGame == eGameStage.STAGE_01)
				{
					GameManager.instance.OnShowMessage02(TextManager.GetText("MSG_JUMP"), 100, Color.white);
				}
			}
		}
		
		public void OnCancelReverseMode()
		{
			if (!isInputReversed)
			{
				return;
			}
			
			// Update will also request TurningForwards on its next frame with the timer at 0. The
			// repeat is harmless because ChangeState only rewrites the same nextState.
			timerInputReversed = 0;
			
			ChangeState(stateTurningForwards);		
		}
		
		#endregion
		
		#region Private functions
		
		/// <summary>
		/// Requests a switch rather than performing it: records previousState and nextState and
		/// raises isExitingState, so the running state's exit branch does the swap. A request for
		/// the current state is dropped, except for stateInit. A second request before the swap
		/// overwrites nextState.
		/// </summary>
		private void ChangeState(State newState)
		{	
			if (newState != stateInit)
			{
				if (currentState == newState)
				{
					return;
				}
			}
	
			previousState = currentState;
			nextState = newState;
			
			isEnteringState = false;
			isExitingState = true;
		}
		
		/// <summary>
		/// Builds the state delegates and starts in Init with isEnteringState set, so the first
		/// Update runs Initialise's entry. Child names must match the prefab, because FindChild
		/// returns null for a missing name and the chained GetComponent then throws.
		/// </summary>
		private void Awake()
		{
			platformLayer = LayerMask.NameToLayer("Platform");
			floorLayer = LayerMask.NameToLayer("Floor");
	
			// 1 << index turns a layer index into a mask bit; for example, layer 8 gives 256.
			// layerPlatform ORs three layers, so one raycast hits any of them.
			layerHidden = 1 << LayerMask.NameToLayer("HiddenPlatform");
			layerPlatform = 1 << LayerMask.NameToLayer("Platform") | 1 << LayerMask.NameToLayer("PlatformJump") | 1 << LayerMask.NameToLayer("Floor");
			
			stateInit = Initialise;
			stateIdleStart = IdleStart;
			stateIdle = Idle;
			stateTurningLeft = TurningLeft;
			stateTurningRight = TurningRight;
			stateTurningBackwards = TurningBackwards;
			stateTurningForwards = TurningForwards;
			stateJumping = Jumping;
			stateLanding = Landing;
			stateSliding = Sliding;
			stateStandFromSlide = StandFromSlide;
			stateStumbling = Stumbling;
			statePaused = Paused;
			stateFallingToDeath = FallingToDeath;
			stateDying = Dying;
			stateGameOver = GameOver;
			stateRecovering = Recovering;
	
			currentState = previousState = nextState = stateInit;
			isEnteringState = true;
			isExitingState = false;

			instance = this;
		
			thisTransform = transform;
			snowboardAudioSource = GetComponent<AudioSource>();
			characterAudioSource = thisTransform.FindChild("AudioSourceCharacter").GetComponent<AudioSource>();
			thisRigidbody = GetComponent<Rigidbody>();
			thisCapsuleCollider = GetComponent<CapsuleCollider>();
			thisAnimation = GetComponent<Animation>();
			
			trailAnimation = thisTransform.FindChild("pfbTrail").GetComponent<Animation>();
			trailRenderer = trailAnimation.transform.FindChild("PaperShred").GetComponent<Renderer>();
			trailShadeRenderer = trailAnimation.transform.FindChild("ShredShade").GetComponent<Renderer>();
			trailScrollingTexture = trailAnimation.transform.GetComponentInChildren<ScrollingTexture>();
			trailParticles = trailAnimation.gameObject.GetComponentsInChildren<ParticleSystem>();
			landingParticle = thisTransform.FindChild("pfbLandingFX").GetComponent<ParticleSystem>();
			
			wheels = thisTransform.FindChild("TyreColliders").GetComponentsInChildren<WheelCollider>();
			
			barrierColliders = GameObject.Find("Barriers");
		}
		
		/// <summary>
		/// Runs the current state first, so a state swapped in during this call starts its entry on
		/// the next frame. The timers below do not tick in Init, IdleStart, Paused, FallingToDeath,
		/// Dying or GameOver, which freezes the reversal and boost countdowns there.
		/// </summary>
		private void Update()
		{
			currentState();
			
			if (currentState == stateInit || currentState == stateIdleStart || currentState == statePaused || currentState == stateFallingToDeath || currentState == stateDying || currentState == stateGameOver)
			{
				return;
			}
			
			if (isInputReversed)
			{
				timerInputReversed -= Time.deltaTime;
				// Keeps requesting TurningForwards every frame until that state's entry clears
				// isInputReversed. The repeats only rewrite the same nextState.
				if (timerInputReversed <= 0)
				{
					timerInputReversed = 0;
					
					ChangeState(stateTurningForwards);	
				}
			}
			
			if (timerSpecialAbility > 0)
			{
				timerSpecialAbility -= Time.deltaTime;
				if (timerSpecialAbility < 0)
				{
					timerSpecialAbility = 0;
				}	
			}
		
			// isSpecialAbilityActive is only ever set for the DOG, so animationSpecialAbility is
			// non-null whenever this line reads it.
			if (isSpecialAbilityActive && !animationSpecialAbility.isPlaying)
			{
				isSpecialAbilityActive = false;
				animationSpecialAbility.gameObject.SetActive(false);
			}
		}
		
		/// <summary>
		/// Moves the world, works out grounding, steers sideways and levels the rotation. Inside
		/// FixedUpdate, Unity's Time.deltaTime returns the fixed step, so every distance here is
		/// per step.
		/// </summary>
		private void FixedUpdate()
		{
			if (currentState == stateInit || currentState == stateIdleStart || currentState == statePaused || currentState == stateGameOver)
			{
				return;
			}
			
			float currentForwardSpeed = 0;
			
			// While dying, the speed comes only from dyingSpeed, which Dying lowers toward zero.
			if (currentState == stateDying)
			{
				currentForwardSpeed = dyingSpeed;
			}
			else
			{
				currentForwardSpeed = forwardSpeeds.getSpeed(totalMoveDistance);
				if (currentState == stateStumbling)
				{
					currentForwardSpeed -= stumbleSpeedDecrement;
				}
				
				currentForwardSpeed += additionalForwardSpeed;
			}

			// Example: table speed 20, not stumbling, extra 2, step 0.02 s gives (20 + 2) * 0.02 =
			// 0.44. That amount is added to totalMoveDistance and passed to moveObjects.
			currentForwardSpeed *= Time.deltaTime;
			
			totalMoveDistance += currentForwardSpeed;
			
			infiniteObjectGenerator.moveObjects(currentForwardSpeed);
			
			targetPosition.y = thisTransform.position.y;
			targetPosition.z = 0;
			
			// The world keeps moving during a fall, death or recovery, but grounding and steering
			// stop here.
			if (currentState == stateFallingToDeath || currentState == stateDying || currentState == stateRecovering)
			{
				return;
			}
			
			bool isGrounded = false;
			
			int numGrounded = 0;
			foreach (WheelCollider wheel in wheels)
			{
				if (wheel.isGrounded)
				{
					++numGrounded;
				}
			}
			
			// At least two wheels must touch the ground, so one wheel catching an edge does not
			// count as grounded.
			if (numGrounded > 1)
			{
				isGrounded = true;
			}
			
			if (!isGrounded)
			{
				// The first two airborne steps keep the trail and sound, so brief bumps do not
				// toggle them.
				if (ticksOffGround > 2)
				{
					if (trailRenderer.enabled)
						trailRenderer.enabled = false;
					
					if (trailShadeRenderer.enabled)
						trailShadeRenderer.enabled = false;
						
					if (currentState != stateFallingToDeath)
					{
						if (thisTransform.position.z != 0)
						{
							thisTransform.position = new Vector3(thisTransform.position.x, thisTransform.position.y, 0);
						}
					}
					
					if (snowboardAudioSource.isPlaying)
					{
						snowboardAudioSource.Stop();
					}
				}
				
				++ticksOffGround;
			}
			else
			{
				ticksOffGround = 0;
				
				if (!trailRenderer.enabled)
					trailRenderer.enabled = true;
				
				if (!trailShadeRenderer.enabled)
					trailShadeRenderer.enabled = true;
				
				// First grounded step of a jump that has touched a platform: LandAfterJump chooses
				// Landing or a landing turn.
				if (currentState == stateJumping && isLandPending)
				{
					LandAfterJump();
				}
				else if (!snowboardAudioSource.isPlaying && PlayerManager.SoundOn)
				{
					if (isOnBridge && !isTrailOkOnBridge)
					{
						snowboardAudioSource.clip = clipBoardOnWood;
					}
					else
					{
						snowboardAudioSource.clip = clipBoardNormal;
					}
					
					if (PlayerManager.SoundOn)
						snowboardAudioSource.Play();
					
					if (SoundFXManager.instance != null)
					{
						SoundFXManager.instance.PlayCharacterSound("LandNoJump");
					}
				}
			}
			
			// Steering applies only while input is tracked and the state is not Landing; otherwise
			// the force decays to zero.
			if (currentState != stateLanding && InputController.instance.IsTrackingInput)
			{
				if (lastTargetDirection != 0)
				{
					float turnForceSpeed = 0.25f;

					// Multiplier on the full 2350 force: 0.35 in the air or jumping, 0.5 sliding,
					// 1 otherwise. Example: left while jumping gives -2350 * 0.35 = -822.5.
					float tickMove = 1;
					if (!isGrounded || currentState == stateJumping)
					{
						tickMove = 0.35f;
					}
					else if (currentState == stateSliding)
					{
						tickMove = 0.5f;
					}

					if (lastTargetDirection == -1)
					{
						targetForceX = -2350 * tickMove;
					}
					else if (lastTargetDirection == 1)
					{
						targetForceX = 2350 * tickMove;
					}

					if (PlayerManager.AccelerometerOn)
					{
						// Scales by the absolute tilt reading, so a reading of -0.4 keeps 40% of
						// the force.
						targetForceX *= Mathf.Abs(InputController.instance.AccelerationHorizontal);
					}
					
					if (currentForceX != targetForceX)
					{
						// SmoothStep eases t as 3t² - 2t³, and t = 0.25 eases to 0.156, so each
						// step closes about 15.6% of the gap. From 0 toward -2350, the first step
						// reaches about -367.
						currentForceX = Mathf.SmoothStep(currentForceX, targetForceX, turnForceSpeed);
					}
				}
				else
				{
					targetForceX = 0;
			
					// Below 0.5 the force snaps to zero, since easing alone only approaches it.
					// Here t = 0.5 eases to 0.5, halving the force each step. In the non-tracking
					// branch t = 0.7 eases to 0.784.
					if (Mathf.Abs(currentForceX) < 0.5f)
					{
						currentForceX = 0;
					}
					else
					{
						currentForceX = Mathf.SmoothStep(currentForceX, targetForceX, 0.5f);
					}
				}
			}
			else
			{
				targetForceX = 0;
				
				if (Mathf.Abs(currentForceX) < 0.5f)
				{
					currentForceX = 0;
				}
				else
				{
					currentForceX = Mathf.SmoothStep(currentForceX, targetForceX, 0.7f);
				}
			}

			// With a fixed step above 0.03 s the sideways force is scaled by 0.8 and sideways
			// velocity is damped. Example: x velocity 4 with targetDelta 0.1 becomes 3.2. With no
			// direction held it is then multiplied by 0.913, to about 2.92.
			float tickSlowMo = 1;
			if (Time.fixedDeltaTime > 0.03f)
			{
				tickSlowMo = 0.8f;
				
				if (targetDelta < 0.19f)
				{
					Vector3 vForce = thisRigidbody.velocity;
					
					if (Mathf.Abs(vForce.x) > 3)
					{
						vForce.x *= 0.8f;
					}
					else if (Mathf.Abs(vForce.x) > 1)
					{
						vForce.x *= 0.85f;
					}

					thisRigidbody.velocity = vForce;	
				}
				
				if (lastTargetDirection == 0)
				{
					Vector3 vForce = thisRigidbody.velocity;
					
					vForce.x *= 0.913f;

					thisRigidbody.velocity = vForce;	
				}
			}
			
			// Uses the default continuous force mode; the constant -50 on y adds to gravity on
			// every step.
			thisRigidbody.AddForce(currentForceX * tickSlowMo, -50, 0);
			
			// handle rotation
			if (currentState != stateFallingToDeath)
			{
				float rotationSpeed = 1.5f;
				
				if (!isGrounded)
				{
					rotationSpeed = 10;
				}
				
				// t is the step time times 1.5 on the ground or 10 in the air. At 0.02 s that
				// turns 3% or 20% of the remaining angle per step toward facing +z.
				thisTransform.rotation = Quaternion.Slerp(thisTransform.rotation, Quaternion.LookRotation(Vector3.forward, Vector3.up),  Time.deltaTime * rotationSpeed);
			}
		}

		
		private void Pause(bool pause)
		{
			// Makes the same transitions as OnPauseGame but leaves isPausing unset.
			if (pause)
			{
				if (currentState != statePaused)	// Pause GUI should handle this fine, but just in case
				{
					ChangeState(statePaused);
				}
			}
			else
			{
				if (currentState == statePaused)	// Pause GUI should handle this fine, but just in case
				{
					ChangeState(previousState);
				}
			}
		}
		
		private void OnCollisionEnter(Collision collision) {
			// Contacts during the first two steps off the ground are not counted as a landing.
			if (ticksOffGround > 2 && currentState == stateJumping && !isLandPending) {
				if (collision.gameObject.layer == platformLayer || collision.gameObject.layer == floorLayer) {
					isLandPending = true;
				}
			}
		}
		
		private void OnPauseGame(bool paused)
		{
			// The pause request stores the running state in previousState through ChangeState, and
			// unpausing requests that state back. isPausing routes states that finish on their own
			// to Paused if they end before Paused's entry runs.
			if (paused) {
				isPausing = true;
				ChangeState(statePaused);
			} else {
				ChangeState(previousState);
			}
		}
		
		/// <summary>
		/// called once on first frame where player is grounded after jump
		/// </summary>
		private void LandAfterJump()
		{
			if (currentState == stateGameOver)
			{
				return;
			}
			
			if (currentState != stateLanding)
			{						
				// With no direction held the jump ends in Landing. With a direction held,
				// isLandPending stays set so the turning entry plays the landing-turn clip and
				// clears it. Until the swap, FixedUpdate may call this again, which only repeats
				// the same request.
				if (lastTargetDirection == 0)
				{
					isLandPending = false;
					
					ChangeState(stateLanding);
				}
				else
				{
					// Make sure they are on
					if (!trailRenderer.enabled)
						trailRenderer.enabled = true;
					
					if (!trailShadeRenderer.enabled)
						trailShadeRenderer.enabled = true;
					
					InfiniteObjectGenerator.instance.slotDistance = thisTransform.position.x;
					targetPosition.x = InfiniteObjectGenerator.instance.slotDistance;
					
					currentForceX = 0;
					targetForceX = 0;
					
					if (lastTargetDirection == -1)
					{
						ChangeState(stateTurningLeft);	
					}
					else
					{
						ChangeState(stateTurningRight);	
					}
				}
			}
		}

		private void AnimateTrail(string animation, bool isCrossfade, float fadeDuration = 0.1f)
		{
			// Trail clips play only off a bridge or on one that allows the trail; otherwise the
			// trail keeps the clip set when the bridge began. isCrossfade picks CrossFade over an
			// instant Play.
			if (!isOnBridge || (isOnBridge && isTrailOkOnBridge))
			{
				if (isCrossfade)
				{
					trailAnimation.CrossFade(animation, fadeDuration);
				}
				else
				{
					trailAnimation.Play(animation);
				}
			}
		}
		
		#endregion
		
		#region State Methods	
				
		void Initialise()
		{
			// One-time setup: caches managers, the DOG sign, the default capsule height and the
			// start pose, enables physics, inits the speed table and stops the particles. There is
			// no running phase, so the player stays here until a request such as Reset's or
			// PreStartGame's IdleStart.
			if (isEnteringState)
			{
				isEnteringState = false;
				
				gameManager = GameManager.instance;
				cameraController = CameraController.instance;
				infiniteObjectGenerator = InfiniteObjectGenerator.instance;
				
				if (CharacterManager.instance.GetCharacterSelectedIndex() == (int)eCharacter.DOG)
				{
					animationSpecialAbility = thisTransform.FindChild("pfbWoofSign").GetComponent<Animation>();
					animationSpecialAbility.gameObject.SetActive(false);
				}
				
				defaultCapsuleHeight = thisCapsuleCollider.height;

				thisRigidbody.isKinematic = false;
				// Center of mass set 0.2 below the body's origin.
				thisRigidbody.centerOfMass = new Vector3(0, -0.2f, 0);
				thisRigidbody.useGravity = true;
				
				startPosition = thisTransform.position;
				startRotation = thisTransform.rotation; 
				
				forwardSpeeds.init();

				foreach (ParticleSystem particle in trailParticles)
				{
					particle.Stop();
				}
				
				landingParticle.Stop();
			}
			else if (isExitingState)
			{
				isEnteringState = true;
				isExitingState = false;
				
				currentState = nextState;
			}
		}
		
		void IdleStart()
		{
			// Resets all run state for a fresh start: flags, timers, trail, barriers, rotation,
			// constraints with z position and y rotation frozen, the speed table and the distance.
			// There is no running phase; it waits for a request such as StartGame's Idle.
			if (isEnteringState)
			{
				isEnteringState = false;
				
				isInputReversed = false;
				
				isLandPending = false;
				isStandPending = false;
				isTransitionPending = false;
				isBestScorePending = false;
				
				isTrickJumpAvailable = false;
				isTrickJumpActive = false;
				
				jumpCount = 0;
				
				timerSpecialAbility = 0;
				
				isOnBridge = false;
				dyingSpeed = 0f;
				
				isTrailOkOnBridge = true;
				
				isPausing = false;
				
				thisAnimation.Play(animStartIdle);
				
				trailAnimation.Play(animStartIdle);	
				trailRenderer.enabled = true;
				trailShadeRenderer.enabled = true;
				trailScrollingTexture.Reset();
				
				barrierColliders.SetActive(true);
				
				foreach (ParticleSystem particle in trailParticles)
				{
					particle.Stop();
				}
				
				landingParticle.Stop();
				
				thisTransform.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.up);
				thisRigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationY;
				thisRigidbody.isKinematic = false;
				
				forwardSpeeds.reset();
				
				currentPivotX = 0;
				ticksOffGround = 0;
				totalMoveDistance = 0;
			}
			else if (isExitingState)
			{
				isEnteringState = true;
				isExitingState = false;
				
				currentState = nextState;
			}
		}
		
		void Idle()
		{
			// Entry picks one clip: a pending stage transition (not played while reversed), a
			// pending best score, a to-center clip when coming out of a turn, or plain idle. It
			// then restarts trail particles and the board loop.
			if (isEnteringState)
			{
				isEnteringState = false;
				
				isLandPending = false;
				isStandPending = false;
				
				if (isTransitionPending)
				{
					isTransitionPending = false;
						
					if (!isInputReversed)
					{
						thisAnimation.CrossFade(animStageTransition, 0.1f);
					}
				
					AnimateTrail(animIdle, true);
					
					currentPivotX = 0;					
				}
				else if (isBestScorePending)
				{
					isBestScorePending = false;
						
					thisAnimation.CrossFade(animBestScore, 0.1f);
					
					AnimateTrail(animIdle, true);
					
					currentPivotX = 0;					
					
				}
				else
				{
					// Coming out of a left turn, the to-center clip plays and the pivot becomes
					// -1. When that clip ends, the running branch plays idle and sets 0.
					if (currentPivotX < 0)
					{
						if (!isInputReversed)
						{
							thisAnimation.CrossFade(animLeftToCenter, 0.1f);
						}
						else
						{
							thisAnimation.CrossFade(animBWLeftToCenter, 0.1f);
						}
						
						AnimateTrail(animLeftToCenter, true);
						
						currentPivotX = -1;					
					}
					else if (currentPivotX > 0)
					{
						if (!isInputReversed)
						{
							thisAnimation.CrossFade(animRightToCenter, 0.1f);	
						}
						else
						{
							thisAnimation.CrossFade(animBWRightToCenter, 0.1f);		
						}
						
						AnimateTrail(animRightToCenter, true);
						
						currentPivotX = 1;					
					}
					else
					{
						if (!isInputReversed)
						{
							thisAnimation.CrossFade(animIdle, 0.1f);
						}
						else
						{
							thisAnimation.CrossFade(animBWIdle, 0.1f);
						}
						
						AnimateTrail(animIdle, true);
						
						currentPivotX = 0;					
					}
				}
				
				foreach (ParticleSystem particle in trailParticles)
				{
					particle.Play();
				}
				
				if (isOnBridge && !isTrailOkOnBridge)
				{
					snowboardAudioSource.clip = clipBoardOnWood;
				}
				else
				{
					snowboardAudioSource.clip = clipBoardNormal;
				}
				
				if (PlayerManager.SoundOn)
					snowboardAudioSource.Play();
			}
			else if (!isExitingState)
			{
				// Flags that arrive after entry are handled here, and idle is replayed whenever a
				// clip ends.
				if (isTransitionPending)
				{
					isTransitionPending = false;
					
					if (!isInputReversed)
					{
						thisAnimation.CrossFade(animStageTransition, 0.1f);
					}
					
					currentPivotX = 0;
				}
				else if (isBestScorePending)
				{
					isBestScorePending = false;
					
					thisAnimation.CrossFade(animBestScore, 0.1f);
					
					currentPivotX = 0;
				}
				else if (!thisAnimation.isPlaying)
				{
					if (!isInputReversed)
					{
						thisAnimation.CrossFade(animIdle, 0.1f);
					}
					else
					{
						thisAnimation.CrossFade(animBWIdle, 0.1f);
					}
					
					AnimateTrail(animIdle, true);
					
					currentPivotX = 0;
				}
			}
			else
			{
				isEnteringState = true;
				isExitingState = false;
			
				currentState = nextState;
			}
		}
		
		void TurningLeft()
		{
			// Entry plays the landing-left clip after a jump (with particles, sound and any trick
			// bonus), the stand clip after a slide, or the next turn step from currentPivotX.
			// After that, each finished clip advances the pivot from 0 or more to -1, then from -1
			// to -2.
			if (isEnteringState)
			{
				isEnteringState = false;
				
				snowboardAudioSource.Stop();
				
				// On a bridge that hides the trail, the wood clip replaces the turn clip.
				if (isOnBridge && !isTrailOkOnBridge)
				{
					snowboardAudioSource.clip = clipBoardOnWood;
				}
				else
				{
					snowboardAudioSource.clip = clipBoardTurn;
				}
				
				if (PlayerManager.SoundOn)
					snowboardAudioSource.Play();
				
				if (isLandPending)
				{
					isLandPending = false;
				
					if (!isInputReversed)
					{
						thisAnimation.CrossFade(animLandingLeft, 0.1f);
					}
					else
					{
						thisAnimation.CrossFade(animBWLandingLeft, 0.1f);	
					}
					
					AnimateTrail(animLandingLeft, true);
					
					currentPivotX = -1;
					
					foreach (ParticleSystem particle in trailParticles)
					{
						particle.Play();
					}
				
					landingParticle.Play();
					
					if (PlayerManager.SoundOn)
						if (SoundFXManager.instance != null)
						{
							SoundFXManager.instance.PlayCharacterSound("LandAfterJump");
						}
					
					// The trick bonus is paid once: the flag is cleared, the effect is spawned at
					// the player and 3 is passed to OnUpdateScore.
					if (isTrickJumpActive)
					{
						isTrickJumpActive = false;
						
						GameObject newFX = CFX_SpawnSystem.GetNextObject(pfbLeafTrickBonus, true);
						newFX.transform.position = thisTransform.position;
						
						GameManager.instance.OnUpdateScore(3);
					}
				}
				else if (isStandPending)
				{
					isStandPending = false;
					
					if (!isInputReversed)
					{
						thisAnimation.CrossFade(animStandFromSlide, 0.1f);
					}
					else
					{
						thisAnimation.CrossFade(animBWStandFromSlide, 0.1f);	
					}
					
					AnimateTrail(animStandFromSlide, true);
					
					currentPivotX = -1;
					
					foreach (ParticleSystem particle in trailParticles)
					{
						particle.Play();
					}
				}
				else
				{
					// From a held right pose the body first returns to center, and the running
					// branch then starts the left turn. Pivot 1 or -2 matches no branch, so no
					// clip starts on entry.
					if (currentPivotX == 2)
					{
						if (!isInputReversed)
						{
							thisAnimation.CrossFade(animRightToCenter, 0.1f);	
						}
						else
						{
							thisAnimation.CrossFade(animBWRightToCenter, 0.1f);
						}
						
						AnimateTrail(animRightToCenter, true);
						
						currentPivotX = 0;					
					}
					else if (currentPivotX == 0)
					{
						if (!isInputReversed)
						{
							thisAnimation.CrossFade(animLeft, 0.1f);
						}
						else
						{
							thisAnimation.CrossFade(animBWLeft, 0.1f);	
						}
						
						AnimateTrail(animLeft, true);
						
						currentPivotX = -1;					
					}
					else if (currentPivotX == -1)
					{
						if (!isInputReversed)
						{
							thisAnimation.CrossFade(animLeftIdle, 0.1f);
						}
						else
						{
							thisAnimation.CrossFade(animBWLeftIdle, 0.1f);	
						}
						
						AnimateTrail(animLeftIdle, true);
						
						currentPivotX = -2;					
					}
				}
			}
			else if (!isExitingState)
			{
				if (!thisAnimation.isPlaying)
				{
					// Pivot 0, 1 or 2 starts the left turn clip and restarts the turn sound.
					if (currentPivotX >= 0)
					{
						if (!isInputReversed)
						{
							thisAnimation.CrossFade(animLeft, 0.1f);
						}
						else
						{
							thisAnimation.CrossFade(animBWLeft, 0.1f);		
						}
						
						AnimateTrail(animLeft, true);
						
						currentPivotX = -1;
	
						snowboardAudioSource.Stop();
				
						if (isOnBridge && !isTrailOkOnBridge)
						{
							snowboardAudioSource.clip = clipBoardOnWood;
						}
						else
						{
							snowboardAudioSource.clip = clipBoardTurn;
						}
						
						if (PlayerManager.SoundOn)
							snowboardAudioSource.Play();
						
					}
					else if (currentPivotX == -1)
					{
						if (!isInputReversed)
						{
							thisAnimation.CrossFade(animLeftIdle, 0.1f);
						}
						else
						{
							thisAnimation.CrossFade(animBWLeftIdle, 0.1f);
						}
						
						AnimateTrail(animLeftIdle, true);
						
						currentPivotX = -2;
					}
				}
			}
			else
			{
				isEnteringState = true;
				isExitingState = false;
				
				currentState = nextState;
			}
		}
		
		void TurningRight()
		{
			// Mirror of TurningLeft, with the landing-right and stand clips, then pivot 0 or less
			// to 1 and 1 to 2.
			if (isEnteringState)
			{
				isEnteringState = false;

				snowboardAudioSource.Stop();
				
				if (isOnBridge && !isTrailOkOnBridge)
				{
					snowboardAudioSource.clip = clipBoardOnWood;
				}
				else
				{
					snowboardAudioSource.clip = clipBoardTurn;
				}
				
				if (PlayerManager.SoundOn)
					snowboardAudioSource.Play();

				if (isLandPending)
				{
					isLandPending = false;
				
					if (!isInputReversed)
					{
						thisAnimation.CrossFade(animLandingRight, 0.1f);
					}
					else
					{
						thisAnimation.CrossFade(animBWLandingRight, 0.1f);	
					}
					
					AnimateTrail(animLandingRight, true);
					
					currentPivotX = 1;
					
					foreach (ParticleSystem particle in trailParticles)
					{
						particle.Play();
					}
				
					landingParticle.Play();
					
					SoundFXManager sndMgr = SoundFXManager.instance;
					if (PlayerManager.SoundOn && sndMgr != null)
					{
						sndMgr.PlayCharacterSound("LandAfterJump");
					}
					
					if (isTrickJumpActive)
					{
						isTrickJumpActive = false;
						
						GameObject newFX = CFX_SpawnSystem.GetNextObject(pfbLeafTrickBonus, true);
						newFX.transform.position = thisTransform.position;
						
						GameManager.instance.OnUpdateScore(3);
					}
				}
				else if (isStandPending)
				{
					isStandPending = false;
					
					if (!isInputReversed)
					{
						thisAnimation.CrossFade(animStandFromSlide, 0.1f);
					}
					else
					{
						thisAnimation.CrossFade(animBWStandFromSlide, 0.1f);	
					}
					
					AnimateTrail(animStandFromSlide, true);
					
					currentPivotX = 1;
					
					foreach (ParticleSystem particle in trailParticles)
					{
						particle.Play();
					}
				}
				else
				{
					// From a held left pose the body first returns to center. Pivot -1 or 2 starts
					// no clip on entry.
					if (currentPivotX == -2)
					{
						if (!isInputReversed)
						{
							thisAnimation.CrossFade(animLeftToCenter, 0.1f);	
						}
						else
						{
							thisAnimation.CrossFade(animBWLeftToCenter, 0.1f);	
						}
					
						AnimateTrail(animLeftToCenter, true);
						
						currentPivotX = 0;					
					}
					else if (currentPivotX == 0)
					{
						if (!isInputReversed)
						{
							thisAnimation.CrossFade(animRight, 0.1f);
						}
						else
						{
							thisAnimation.CrossFade(animBWRight, 0.1f);	
						}
						
						AnimateTrail(animRight, true);
						
						currentPivotX = 1;					
					}
					else if (currentPivotX == 1)
					{
						if (!isInputReversed)
						{
							thisAnimation.CrossFade(animRightIdle, 0.1f);
						}
						else
						{
							thisAnimation.CrossFade(animBWRightIdle, 0.1f);	
						}
						
						AnimateTrail(animRightIdle, true);
						
						currentPivotX = 2;					
					}
				}
			}
			else if (!isExitingState)
			{	
				if (!thisAnimation.isPlaying)
				{
					if (currentPivotX <= 0)
					{
						if (!isInputReversed)
						{
							thisAnimation.CrossFade(animRight, 0.1f);
						}
						else
						{
							thisAnimation.CrossFade(animBWRight, 0.1f);	
						}
						
						
						AnimateTrail(animRight, true);
						
						currentPivotX = 1;	
						
						snowboardAudioSource.Stop();
				
						if (isOnBridge && !isTrailOkOnBridge)
						{
							snowboardAudioSource.clip = clipBoardOnWood;
						}
						else
						{
							snowboardAudioSource.clip = clipBoardTurn;
						}
						
						if (PlayerManager.SoundOn)
							snowboardAudioSource.Play();
					}
					else if (currentPivotX == 1)
					{
						if (!isInputReversed)
						{
							thisAnimation.CrossFade(animRightIdle, 0.1f);
						}
						else
						{
							thisAnimation.CrossFade(animBWRightIdle, 0.1f);	
						}
						
						AnimateTrail(animRightIdle, true);
						
						currentPivotX = 2;
					}
				}
			}
			else
			{
				isEnteringState = true;
				isExitingState = false;
	
				currentState = nextState;
			}
		}
		
		void TurningBackwards()
		{
			// Entry is skipped when resuming from Paused, so the reversal is not applied again and
			// the timer is not reset. When the spin clip ends, the state goes to Idle, or to
			// Paused if a pause request is still pending.
			if (isEnteringState)
			{
				isEnteringState = false;
				
				if (previousState != statePaused)
				{
					// The snowman is not reversed by this trigger. It shows the
					// special-ability GUI and effect instead, but still plays the spin.
					if (CharacterManager.instance.GetCharacterSelectedIndex() != (int)eCharacter.SNOWMAN)
					{
						isInputReversed = true;
						
						timerInputReversed = INPUT_REVERSED_DURATION;
						
						if (ReverseControlsOnEvent != null)
						{
							ReverseControlsOnEvent();
						}
						
						if (SoundFXManager.instance != null)
						{
							SoundFXManager.instance.PlaySound("IceHit");
						}
					}
					else
					{
						
						GameMenuRight.instance.OnShowSpecialAbilityGui();
						
						OnSpecialAbilityEvent();
					}
					
					currentPivotX = 0;
					
					thisAnimation.Play(animTurnBackwards);
					
				}
			}
			else if (!isExitingState)
			{
				if (!thisAnimation.isPlaying)
				{
					if (!isPausing)
					{
						ChangeState(stateIdle);
						
					}
					else
					{
						ChangeState(statePaused);
					}
				}
			}
			else
			{
				isEnteringState = true;
				isExitingState = false;
	
				currentState = nextState;
			}
		}
		
		void TurningForwards()
		{
			// Skipped on resume from Paused. The game manager's reversal count only rises on the
			// path to Idle, after the spin ends.
			if (isEnteringState)
			{
				isEnteringState = false;
				
				if (previousState != statePaused)
				{
					isInputReversed = false;
					
					thisAnimation.Play(animTurnForwards);
					
					if (ReverseControlsOffEvent != null)
					{
						ReverseControlsOffEvent();
					}
				}
			}
			else if (!isExitingState)
			{
				if (!thisAnimation.isPlaying)
				{
					if (!isPausing)
					{
						ChangeState(stateIdle);
						
						gameManager.IncNumIceReversals();
					}
					else
					{
						ChangeState(statePaused);
					}
				}
			}
			else
			{
				isEnteringState = true;
				isExitingState = false;
	
				currentState = nextState;
			}
		}
		
		void Jumping()
		{
			// Entry replaces the velocity with (0, jumpForce, 0), which stops sideways motion. It
			// also clears steering and hides the trail. Landing is not detected here:
			// OnCollisionEnter and FixedUpdate lead to LandAfterJump, which requests the next
			// state.
			if (isEnteringState)
			{
				isEnteringState = false;
				
				if (previousState != statePaused)
				{
					currentPivotX = 0;
					lastTargetDirection = 0;
					
					Vector3 velocity = Vector3.zero;
					velocity.y = jumpForce;
					thisRigidbody.velocity = velocity;

					trailRenderer.enabled = false;
					trailShadeRenderer.enabled = false;
					
					foreach (ParticleSystem particle in trailParticles)
					{
						particle.Stop();
					}
					
					if (isTrickJumpAvailable && !isInputReversed)
					{
						// Random.Range(0, 100) with ints returns 0 to 99, so each of the five
						// tricks has a 20% chance; for example, 47 picks animJumpTrick03.
						int rand = Random.Range(0, 100);
						if (rand < 20)
						{
							thisAnimation.Play(animJumpTrick01);
						}
						else if (rand < 40)
						{
							thisAnimation.Play(animJumpTrick02);
						}
						else if (rand < 60)
						{
							thisAnimation.Play(animJumpTrick03);
						}
						else if (rand < 80)
						{
							thisAnimation.Play(animJumpTrick04);
						}
						else
						{
							thisAnimation.Play(animJumpTrick05);
						}
						
						// The trick is spent now and paid on landing through isTrickJumpActive.
						isTrickJumpAvailable = false;
						
						isTrickJumpActive = true;
					
						gameManager.IncTrickJumps();
					
						if (SoundFXManager.instance != null)
						{
							SoundFXManager.instance.PlayCharacterTrick();
						}
					
						gameManager.OnUpdatePaperclipBonus(5);
					}
					
					else if (previousState == stateSliding)
					{
						if (!isInputReversed)
						{
							thisAnimation.CrossFade(animSlideJump, 0.1f);	
						}
						else
						{
							thisAnimation.CrossFade(animBWSlideJump, 0.1f);		
						}
					}			
					else
					{
						if (!isInputReversed)
						{
							thisAnimation.CrossFade(animJump, 0.1f);		
						}
						else
						{
							thisAnimation.CrossFade(animBWJump, 0.1f);	
						}
					}
					
					AnimateTrail(animJump, false);
				
					if (SoundFXManager.instance != null)
					{
						SoundFXManager.instance.PlayCharacterSound("Jump");
					}
				}
			}
			else if (!isExitingState)
			{
				// jumpCount rises each time a jump or falling clip ends in the air. The extra jump
				// for the rocket only fires when the count is exactly 1.
				if (!thisAnimation.isPlaying)
				{
					jumpCount++;
					
					if (!isInputReversed)
					{
						thisAnimation.CrossFade(animFalling, 0.1f);
					}
					else
					{
						thisAnimation.CrossFade(animBWFalling, 0.1f);
					}
					
					currentPivotX = 0;
				}
			}
			else
			{
				isEnteringState = true;
				isExitingState = false;
				
				jumpCount = 0;
	
				currentState = nextState;
			}
		}
		
		void Landing()
		{
			// Entered from LandAfterJump with no direction held, or from Recovering. When the clip
			// ends it returns to Idle, or to Paused.
			if (isEnteringState)
			{
				isEnteringState = false;
				
				if (!isOnBridge || (isOnBridge && isTrailOkOnBridge))
				{
					// Make sure they are on
					if (!trailRenderer.enabled)
						trailRenderer.enabled = true;
					
					if (!trailShadeRenderer.enabled)
						trailShadeRenderer.enabled = true;
					
					foreach (ParticleSystem particle in trailParticles)
					{
						particle.Play();
					}
				
					landingParticle.Play();
				}
				
				// Recovering plays the landing clip itself before requesting this state.
				if (previousState != stateRecovering)
				{
					if (!isInputReversed)
					{
						thisAnimation.Play(animLanding);
					}
					else
					{
						thisAnimation.Play(animBWLanding);	
					}
				}
				
				AnimateTrail(animLanding, false);
				
				currentPivotX = 0;
				
				snowboardAudioSource.Stop();
				
				if (isOnBridge && !isTrailOkOnBridge)
				{
					snowboardAudioSource.clip = clipBoardOnWood;
				}
				else
				{
					snowboardAudioSource.clip = clipBoardNormal;
				}
				
				if (PlayerManager.SoundOn)
				{
					snowboardAudioSource.Play();
			
					if (SoundFXManager.instance != null)
					{
						SoundFXManager.instance.PlayCharacterSound("LandAfterJump");
					}
				}
			
				// Rebases the lane target on the current x and clears the sideways force.
				// Direction 0 does not change state, because UpdateTarget leaves Landing alone.
				UpdateTarget(true, 0, targetDelta);
				
				if (isTrickJumpActive)
				{
					isTrickJumpActive = false;
					
					GameObject newFX = CFX_SpawnSystem.GetNextObject(pfbLeafTrickBonus, true);
					newFX.transform.position = thisTransform.position;
					
					GameManager.instance.OnUpdateScore(3);
				}
			}
			else if (!isExitingState)
			{
				if (!thisAnimation.isPlaying)
				{
					lastTargetDirection = 0;
					
					if (!isPausing)
					{
						ChangeState(stateIdle);
					}
					else
					{
						ChangeState(statePaused);
					}
				}
			}
			else
			{
				isEnteringState = true;
				isExitingState = false;
	
				currentState = nextState;
			}
		}
		
		void Sliding()
		{
			// Entry (skipped on resume from Paused) halves the capsule for every character but
			// PENGZ and keeps its bottom in place. Example: height 2 with center y 1 becomes
			// height 1 with center y 1 - (2 - 1) * 0.5 = 0.5.
			if (isEnteringState)
			{
				isEnteringState = false;
				
				if (previousState != statePaused)
				{
					currentPivotX = 0;
					lastTargetDirection = 0;
					isStandPending = false;
					
					if (CharacterManager.instance.GetCharacterSelectedIndex() != (int)eCharacter.PENGZ)
					{
						float duckHeight = defaultCapsuleHeight;
						
						duckHeight *= 0.5f;
	
						Vector3 center = thisCapsuleCollider.center;
						center.y -= (thisCapsuleCollider.height - duckHeight) * 0.5f;
						thisCapsuleCollider.height = duckHeight;
						thisCapsuleCollider.center = center;
					}
					
					if (!isInputReversed)
					{
						thisAnimation.Play(animSlide);
					}
					else
					{		
						thisAnimation.Play(animBWSlide);
					}
					
					AnimateTrail(animSlide, false);
				
					if (SoundFXManager.instance != null)
					{
						SoundFXManager.instance.PlayCharacterSlide();
					}
				}
				
			}
			else if (!isExitingState)
			{
				if (!thisAnimation.isPlaying)
				{
					// A held direction sets isStandPending, so StandFromSlide hands over to a
					// turn.
					if (lastTargetDirection != 0)
					{
						isStandPending = true;
					}
					
					if (!isPausing)
					{
						ChangeState(stateStandFromSlide);
					}
					else
					{
						ChangeState(statePaused);
					}
				}
			}
			else
			{
				isEnteringState = true;
				isExitingState = false;
				
				// The exit code restores the default height and puts the center at half of it,
				// undoing the shrink. PENGZ skips both the shrink and the restore, so
				// the two checks must stay matched.
				if (CharacterManager.instance.GetCharacterSelectedIndex() != (int)eCharacter.PENGZ)
				{
					thisCapsuleCollider.height = defaultCapsuleHeight;
					Vector3 center = thisCapsuleCollider.center;
					center.y = thisCapsuleCollider.height / 2.0f;
					thisCapsuleCollider.center = center;
				}
				
				currentState = nextState;
			}
		}
		
		void StandFromSlide()
		{
			// With isStandPending, UpdateTarget with the held direction immediately requests a
			// turn, whose entry plays the stand clip. Otherwise direction 0 leaves this state
			// alone, the stand clip plays, and Idle is requested when it ends. The second
			// UpdateTarget there also changes nothing, because the swap has not happened yet.
			if (isEnteringState)
			{
				isEnteringState = false;
				
				if (isStandPending)
				{
					UpdateTarget(false, lastTargetDirection, targetDelta);
				}
				else
				{
					UpdateTarget(false, 0, targetDelta);
					
					if (!isInputReversed)
					{
						thisAnimation.Play(animStandFromSlide);
					}
					else
					{		
						thisAnimation.Play(animBWStandFromSlide);
					}
					
					AnimateTrail(animStandFromSlide, false);
				}
			}
			else if (!isExitingState)
			{
				if (!isStandPending && !thisAnimation.isPlaying)
				{
					ChangeState(stateIdle);
					
					UpdateTarget(false, 0, targetDelta);
				}
			}
			else
			{
				isEnteringState = true;
				isExitingState = false;
				
				currentState = nextState;
			}
		}
		
		void Stumbling()
		{
			// Holds no logic of its own; while it is current, ForwardSpeed and FixedUpdate
			// subtract stumbleSpeedDecrement.
			if (isEnteringState)
			{
				isEnteringState = false;
			}
			else if (isExitingState)
			{
				isEnteringState = true;
				isExitingState = false;
				
				currentState = nextState;
			}
		}
		
		void Paused()
		{
			// Freezes the player: saves the velocity, makes the body kinematic, sets every
			// animation state's speed to 0, and stops the particles and board sound. Exit reverses
			// each step and restarts the board loop only if sound is on.
			if (isEnteringState)
			{
				isEnteringState = false;
				
				// Clearing isPausing ends the window in which other states route themselves to
				// Paused.
				isPausing = false;
			
				pauseVelocity = thisRigidbody.velocity;
				thisRigidbody.isKinematic = true;
				
				foreach(AnimationState animState in thisAnimation)
				{
					animState.speed = 0;
				}
				
				foreach(ParticleSystem particle in trailParticles)
				{
					particle.Stop();
				}
			
				snowboardAudioSource.Stop();
			}
			else if (isExitingState)
			{
				isEnteringState = true;
				isExitingState = false;
				
				thisRigidbody.isKinematic = false;
				thisRigidbody.velocity = pauseVelocity;
				
				foreach(AnimationState animState in thisAnimation)
				{
					animState.speed = 1;
				}
				
				foreach(ParticleSystem particle in trailParticles)
				{
					particle.Play();
				}

				if (PlayerManager.SoundOn)
				{
					snowboardAudioSource.Play();
				}
				
				currentState = nextState;
			}
		}
		
		void FallingToDeath()
		{
			// Calls InputController's Pause(true, false), drops any reversal, hides the trail and
			// plays the fall sound. The second constraint assignment leaves only FreezeRotationY,
			// so the body may now move in z and tip over. There is no running phase.
			if (isEnteringState)
			{
				isEnteringState = false;
				
				InputController.instance.Pause(true, false);
				
				isInputReversed = false;
				timerInputReversed = 0;
				
				thisRigidbody.constraints = RigidbodyConstraints.None;
				thisRigidbody.constraints = RigidbodyConstraints.FreezeRotationY;
				thisRigidbody.isKinematic = false;
			
				if (trailRenderer.enabled)
					trailRenderer.enabled = false;
				
				if (trailShadeRenderer.enabled)
					trailShadeRenderer.enabled = false;
							
				if (SoundFXManager.instance != null)
				{
					SoundFXManager.instance.PlayCharacterFall();
				}
			}
			else if (isExitingState)
			{
				isEnteringState = true;
				isExitingState = false;
				
				currentState = nextState;
			}
		}
		
		void Dying()
		{
			// Entry chooses the death clip from lastGameOverType and the reversal, sends an
			// analytics event with the distance, hides the trail and starts the speed decay. The
			// running branch requests GameOver once dyingSpeed reaches zero.
			if (isEnteringState)
			{
				isEnteringState = false;
				
				bool isTimeTrial = false;
				
				snowboardAudioSource.Stop();
				
				switch (lastGameOverType)
				{
					case eGameOverType.UNKNOWN:
					default:
					{
						// In TIME_TRIAL or FREE_MODE with no time left, the finish or stop clip
						// and a celebrate or lose sound replace the hit, and isTimeTrial
						// suppresses the hit sound below.
						if (gameManager.GameMode == eGameMode.TIME_TRIAL || gameManager.GameMode == eGameMode.FREE_MODE)
						{
							if (gameManager.TimeRemainingTT <= 0)
							{
								if (!isInputReversed)
								{
									if (gameManager.IsTimeTrialCompleted)
									{
										if (SoundFXManager.instance != null)
										{
											SoundFXManager.instance.PlayCharacterCelebrate();
										}
										
										lastGameOverAnim = animTimeTrialFinish;
										
										GoogleAnalytics.Client.SendEventHit("Checkpoint Challenge", "Completed", "Distance", gameManager.Distance);
									}
									else
									{
										if (SoundFXManager.instance != null)
										{
											SoundFXManager.instance.PlayCharacterLose();
										}
											
										lastGameOverAnim = animTimeTrialStop;
										
										GoogleAnalytics.Client.SendEventHit("Checkpoint Challenge", "Timed Out", "Distance", gameManager.Distance);
									}
								}
								else
								{
									if (gameManager.IsTimeTrialCompleted)
									{
										if (SoundFXManager.instance != null)
										{
											SoundFXManager.instance.PlayCharacterCelebrate();
										}
											
										GoogleAnalytics.Client.SendEventHit("Checkpoint Challenge", "Completed", "Distance", gameManager.Distance);
									}
									else
									{
										if (SoundFXManager.instance != null)
										{
											SoundFXManager.instance.PlayCharacterLose();
										}
										
										GoogleAnalytics.Client.SendEventHit("Checkpoint Challenge", "Timed Out", "Distance", gameManager.Distance);
									}
									
									lastGameOverAnim = animBWDeath;
								}
						
								isTimeTrial = true;
							}
							else
							{
								if (!isInputReversed)
								{
									lastGameOverAnim = animDeath;
								}
								else
								{
									lastGameOverAnim = animBWDeath;
								}
								
								GoogleAnalytics.Client.SendEventHit("Death", "Normal", "Distance", gameManager.Distance);
							}
						}
						else
						{
							if (!isInputReversed)
							{
								lastGameOverAnim = animDeath;
							}
							else
							{
								lastGameOverAnim = animBWDeath;
							}
							
							GoogleAnalytics.Client.SendEventHit("Death", "Normal", "Distance", gameManager.Distance);
						}
					}
					break;
					
					case eGameOverType.DUCK_OBSTACLE:
					{
						if (!isInputReversed)
						{
							lastGameOverAnim = animSlidingDeath;
						}
						else
						{
							lastGameOverAnim = animBWDeath;
						}
						
						GoogleAnalytics.Client.SendEventHit("Death", "Hit Head", "Distance", gameManager.Distance);
					}
					break;
					
					case eGameOverType.PILLAR:
					{
						// Values 0 to 49 out of 0 to 99 give a 50% chance of the left clip.
						if (Random.Range(0, 100) < 50)
						{
							if (!isInputReversed)
							{
								lastGameOverAnim = animLeftDeath;
							}
							else
							{
								lastGameOverAnim = animBWDeath;
							}
						}
						else
						{
							if (!isInputReversed)
							{
								lastGameOverAnim = animRightDeath;
							}	
							else
							{
								lastGameOverAnim = animBWDeath;
							}
						}
						
						GoogleAnalytics.Client.SendEventHit("Death", "Hit Side", "Distance", gameManager.Distance);
					}
					break;
					
					case eGameOverType.PILLAR_FALL_RIGHT:
					{
						if (!isInputReversed)
						{
							lastGameOverAnim = animRightDeath;
						}
						else
						{
							lastGameOverAnim = animBWDeath;
						}
					
						GoogleAnalytics.Client.SendEventHit("Death", "Hit Side", "Distance", gameManager.Distance);
					}
					break;
					
					case eGameOverType.PILLAR_FALL_LEFT:
					{
						if (!isInputReversed)
						{
							lastGameOverAnim = animLeftDeath;
						}
						else
						{
							lastGameOverAnim = animBWDeath;
						}
						
						GoogleAnalytics.Client.SendEventHit("Death", "Hit Side", "Distance", gameManager.Distance);
					}
					break;
					
					case eGameOverType.PIT:
					{
						// A pit has no clip; GameOver later maps the empty name to animDeathIdle.
						lastGameOverAnim = string.Empty;
						GoogleAnalytics.Client.SendEventHit("Death", "Falling", "Distance", gameManager.Distance);
					}
					break;
				}
				
			    // After a topple, the topple clip keeps playing instead.
			    if (previousState != stateFallingToDeath)
			    {
					if (!string.IsNullOrEmpty(lastGameOverAnim))
					{
						thisAnimation.Play(lastGameOverAnim);
					}
			    }
					
				AnimateTrail(animJump, true);

				trailRenderer.enabled = false;
				trailShadeRenderer.enabled = false;
			
				foreach (ParticleSystem particle in trailParticles)
				{
					particle.Stop();
				}
				
				isInputReversed = false;
				timerInputReversed = 0;
			
				dyingStartedAt = Time.time;
				// Captures only the table speed, so additionalForwardSpeed stops counting at once.
				dyingStartSpeed = dyingSpeed = forwardSpeeds.getSpeed(totalMoveDistance);
			
				if (SoundFXManager.instance != null)
				{
					if (!isTimeTrial)
					{
						SoundFXManager.instance.PlayCharacterHit();
					}
				}
			}
			else if (!isExitingState)
			{
				if (dyingSpeed > 0f)
				{
					// Mathf.Lerp clamps t to 0..1, so the speed falls linearly to zero one second
					// after death began; for example, a start of 20 gives 15 after 0.25 s. A start
					// speed of 0 or less requests GameOver on the first running frame.
					dyingSpeed = Mathf.Lerp(dyingStartSpeed, 0f, (Time.time - dyingStartedAt));
				}
				else
				{
					ChangeState(stateGameOver);
				}
			}
			else
			{
				isEnteringState = true;
				isExitingState = false;
				
				currentState = nextState;
			}
		}
		
		void GameOver()
		{
			// Bound to stateGameOver: the State delegate type selects this parameterless overload,
			// not the public GameOver(eGameOverType).
			if (isEnteringState)
			{
				isEnteringState = false;
				
				gameManager.PauseEveryplayRecording();
				
				// Off a bridge the body is stopped and made kinematic; on a bridge it stays
				// dynamic.
				if (!isOnBridge)
				{
					// Cancel Existing movements
					if (!thisRigidbody.isKinematic)
					{
						thisRigidbody.velocity = Vector3.zero;
					}
					
					thisRigidbody.isKinematic = true;

				}
			}
			else if (!isExitingState)
			{
				if (!thisAnimation.isPlaying)
				{
					// Each time a clip ends, a death clip maps to its idle variant. Anything else,
					// including the idle variants and the empty name after a pit, maps to
					// animDeathIdle. Example: LeftDeath, then LeftDeathIdle, then DeathIdle
					// repeated.
					if (lastGameOverAnim == animLeftDeath)
					{
						lastGameOverAnim = animLeftDeathIdle;
					}
					else if (lastGameOverAnim == animRightDeath)
					{
						lastGameOverAnim = animRightDeathIdle;
					}
					else if (lastGameOverAnim == animSlidingDeath)
					{
						lastGameOverAnim = animSlidingDeathIdle;
					}
					else if (lastGameOverAnim == animBWDeath)
					{
						lastGameOverAnim = animBWDeathIdle;
					}
					else if (lastGameOverAnim == animTimeTrialStop)
					{
						lastGameOverAnim = animTimeTrialStopIdle;
					}
					else if (lastGameOverAnim == animTimeTrialFinish)
					{
						lastGameOverAnim = animTimeTrialFinishIdle;
					}
					else
					{
						lastGameOverAnim = animDeathIdle;
					}
					
					thisAnimation.Play(lastGameOverAnim);
				}
			}
			else
			{
				isEnteringState = true;
				isExitingState = false;
				
				currentState = nextState;
			}
		}
		
		void Recovering()
		{
			// God mode is set on entry and switched off 1.5 s after each exit. Entry (skipped on
			// resume from Paused) clears run flags, makes the body kinematic, drops it from (0,
			// 10, 0) onto the ground found by a downward raycast, and plays the continue-start
			// clip.
			if (isEnteringState)
			{
				isEnteringState = false;
				
				gameManager.GodMode = true;
				
				if (gameManager.GameMode == eGameMode.TIME_TRIAL || gameManager.GameMode == eGameMode.FREE_MODE) {
					gameManager.IsPlayerRecovering = true;
				}
				
				if (previousState != statePaused)
				{
					isRecoveryIdling = false;
					isRecoveryOk = false;

					isInputReversed = false;
					
					isLandPending = false;
					isStandPending = false;
					isTransitionPending = false;
					isBestScorePending = false;
					
					isTrickJumpAvailable = false;
					isTrickJumpActive = false;
					
					dyingSpeed = 0f;
					
					currentPivotX = 0;
					lastTargetDirection = 0;
			
					ticksOffGround = 0;
					
					jumpCount = 0;
				
					timerSpecialAbility = 0;
				
					isTrailOkOnBridge = true;
				
					currentForceX = 0;
					targetForceX = 0;
				
					foreach (ParticleSystem particle in trailParticles)
					{
						particle.Stop();
					}
					
					landingParticle.Stop();
				
					thisTransform.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.up);
					thisRigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationY;
					thisRigidbody.isKinematic = true;
					
					RaycastHit hit;
					Vector3 origin = new Vector3(0f, 10f, 0f);
					
							
					int layerRaycastTarget = 0;
					
					// On a bridge only HiddenPlatform is searched; elsewhere Platform,
					// PlatformJump and Floor are searched.
					if (isOnBridge)
					{
						layerRaycastTarget = 1 << LayerMask.NameToLayer("HiddenPlatform");	
					}
					else
					{
						layerRaycastTarget = 1 << LayerMask.NameToLayer("Platform") | 1 << LayerMask.NameToLayer("PlatformJump") | 1 << LayerMask.NameToLayer("Floor");	
					}
					
					if (Physics.Raycast(origin, -Vector3.up, out hit, Mathf.Infinity, layerRaycastTarget))
					{
						// Places the player 0.05 above the hit; for example, a hit at distance 9.5
						// gives y = 10 - 9.5 + 0.05 = 0.55. With no hit, the player is placed 1
						// above the camera.
						thisTransform.position = new Vector3(origin.x, origin.y - hit.distance + 0.05f, origin.z);
					}
					else
					{
						thisTransform.position = new Vector3(origin.x, cameraController.Position.y + 1, origin.z);
					}
	
					thisAnimation.Play(animContinueStart);
				
					barrierColliders.SetActive(true);
				}
			}
			else if (!isExitingState)
			{
				// While idling, a hidden platform under x = 0 keeps the player snapped onto it.
				// Only when none is found and a normal platform is, the body turns dynamic and the
				// continue-falling clip starts.
				if (isRecoveryIdling && !isRecoveryOk)
				{
					RaycastHit hit;
					Vector3 origin = new Vector3(0f, 10f, 0f);
					
					if (Physics.Raycast(origin, -Vector3.up, out hit, Mathf.Infinity, layerHidden))
					{
						thisTransform.position = new Vector3(origin.x, origin.y - hit.distance + 0.05f, origin.z);
					}
					else if (Physics.Raycast(origin, -Vector3.up, out hit, Mathf.Infinity, layerPlatform))
					{
						isRecoveryOk = true;
						
						thisRigidbody.isKinematic = false;
						thisRigidbody.velocity = Vector3.zero;
						
						thisAnimation.Play(animContinueFalling);
					}
				}
				
				// Finished clips drive the phases: the start clip begins idling, and the falling
				// clip with recovery ok plays landing and requests Landing.
				if (!thisAnimation.isPlaying)
				{
					if (!isRecoveryIdling)
					{
						isRecoveryIdling = true;
						
						thisAnimation.Play(animContinueIdle);
					}
					else if (isRecoveryOk)
					{
						// The bridge flag is cleared if the camera no longer reports a bridge.
						if (isOnBridge && !cameraController.IsOnBridge)
						{
							isOnBridge = false;
						}
						
						thisAnimation.Play(animLanding);
	
						if (!isPausing)
						{
							ChangeState(stateLanding);
						}
						else
						{
							ChangeState(statePaused);
						}
					}
				}
			}
			else
			{
				isEnteringState = true;
				isExitingState = false;
				
				if (gameManager.GameMode == eGameMode.TIME_TRIAL || gameManager.GameMode == eGameMode.FREE_MODE) {
					gameManager.IsPlayerRecovering = false;
				}
				
				// Invoke finds the method by name, so DisableGodMode must keep that name.
				Invoke("DisableGodMode", 1.5f);
				
				currentState = nextState;
			}
		}
		
		/// <summary>
		/// Also called directly by OnTriggerDeathEvent.
		/// </summary>
		private void DisableGodMode()
		{
			gameManager.GodMode = false;
		}
		
		#endregion
	}
