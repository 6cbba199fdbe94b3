/*
 * Drives a runner character that stays near its start point while InfiniteObjectGenerator scrolls
 * the world toward it. Update turns the distance-based speed into a per-frame amount and hands it
 * to the generator. FixedUpdate checks the wheel colliders for ground contact and eases a sideways
 * force toward a target x taken from the generator's slotDistance. Jump, slide, stumble and
 * landing flags are set by the public actions and collision callbacks, and they gate both steering
 * and animation. Call Init once, then StartGame; GameOver undoes StartGame's pause subscription,
 * and GamePaused freezes the body and particles between them.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(CapsuleCollider))]
[RequireComponent(typeof(PlayerAnimation_EMS))]
[RequireComponent(typeof(AudioSource))]
public class PlayerController_EMSX : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it points at whichever instance woke last.
    /// </summary>
    public static PlayerController_EMSX instance = null;

    public Vector3 Position { get { return thisTransform.position; } }
    /// <summary>
    /// Also true while a jump has been started but the body has not yet left the platform or floor.
    /// </summary>
    public bool IsJumping { get { return isJumping || isJumpPending; } }
    public bool IsSliding { get { return isSliding; } }
    /// <summary>
    /// Write-only; setting it also calls UpdateTarget(false, 0), which plays idle and clears the
    /// landing state when the player is not jumping or sliding.
    /// </summary>
    public bool IsLandingJustCompleted
    {
        set
        {
            isLandingJustCompleted = value;
            UpdateTarget(false, 0);
        }
    }

    public AudioClip clipBoardNormal;
    public AudioClip clipBoardTurn;

    public int maxCollisions;
    [HideInInspector]
    public DistanceValueList forwardSpeeds;
    public float stumbleSpeedDecrement;
    public float stumbleDuration;
    public float jumpForce;

    public ParticleSystem coinCollectionParticleSystem;
    public ParticleSystem collisionParticleSystem;
    public ParticleSystem[] powerUpParticleSystem;
    public ParticleSystem groundCollisionParticleSystem;

    public GameObject coinMagnetTrigger;
    public Material coinMagnetMaterial;

    public ParticleSystem invincibilityParticleSystem;
    public Material[] invincibilityMaterials;

    public ParticleSystem doubleCoinParticleSystem;

    private Animation trailCurlAnimation;
    private Renderer trailCurlRenderer;
    private Renderer trailShadeRenderer;

    private float totalMoveDistance = 0;
    private float platformDistance = 0;

    private bool isJumping = false;
    private bool isJumpPending = false;		// avoid jump twice
    private bool isLanding = false;
    private bool isLandingJustCompleted;	// just landed and should stop pre animation
    private bool isSliding;
    private bool isStumbling = false;
    private int platformLayer;
    private int floorLayer;

    private Vector3 startPosition;
    private Quaternion startRotation;
    private CoroutineData stumbleData;

    private Vector3 pauseVelocity;
    private bool pauseCollisionParticlePlaying;
    private float coinMagnetScrollSpeed;
    private bool pauseCoinParticlePlaying;
    private bool pauseGroundParticlePlaying;

    private Transform thisTransform;
    private Rigidbody thisRigidbody;
    private CapsuleCollider capsuleCollider;
    private PlayerAnimation_EMS playerAnimation;
    private CameraController cameraController;
    private InfiniteObjectGenerator infiniteObjectGenerator;
    private PowerUpManager powerUpManager;
    private GameManager gameManager;
    private int lastTargetDirection;

    private Vector3 targetPosition = Vector3.zero;
    private float targetForceX;
    private float currentForceX;
    private WheelCollider[] wheels;
    /// <summary>
    /// Number of consecutive physics steps with no wheel grounded; reset to zero on the first
    /// grounded step.
    /// </summary>
    private int ticksOffGround;

    /// <summary>
    /// Keeps the airborne count after ticksOffGround is reset, so DelayedLandingNoJump can tell how
    /// long the player was in the air.
    /// </summary>
    private int lastTicksOffGround;

    private eLeftMidRight lastTriggerEntered;

    private bool isGameActive;

    void Awake()
    {
        instance = this;
        thisTransform = transform;
        thisRigidbody = GetComponent<Rigidbody>();
        capsuleCollider = GetComponent<CapsuleCollider>();
        // Expects child objects named pfbTrail, with PaperShred and ShredShade under it, and
        // TyreColliders holding the wheel colliders.
        trailCurlAnimation = thisTransform.FindChild("pfbTrail").GetComponent<Animation>();
        trailCurlRenderer = trailCurlAnimation.transform.FindChild("PaperShred").GetComponent<Renderer>();
        trailShadeRenderer = trailCurlAnimation.transform.FindChild("ShredShade").GetComponent<Renderer>();
        playerAnimation = GetComponent<PlayerAnimation_EMS>();
        wheels = thisTransform.FindChild("TyreColliders").GetComponentsInChildren<WheelCollider>();
        platformLayer = LayerMask.NameToLayer("Platform");
        floorLayer = LayerMask.NameToLayer("Floor");

    }

    public void Pause(bool pause)
    {
        if (pause)
            GetComponent<AudioSource>().Stop();
        else
            GetComponent<AudioSource>().Play();

    }

    /// <summary>
    /// Gives the same per-frame amount that Update moves the world by, as distance per frame rather
    /// than per second: with a speed of 10, a stumble decrement of 3 and deltaTime 0.02, it returns
    /// 0.14.
    /// </summary>
    public float ForwardSpeed()
    {
        float calculatedSpeed = forwardSpeeds.getSpeed(totalMoveDistance);

        if (isStumbling)
            calculatedSpeed -= stumbleSpeedDecrement;

        return calculatedSpeed *= Time.deltaTime;
    }

    public void Init()
    {
        cameraController = CameraController.instance;
        infiniteObjectGenerator = InfiniteObjectGenerator.instance;
        powerUpManager = PowerUpManager.instance;
        gameManager = GameManager.instance;

        // Lowers the centre of mass below the body origin.
        thisRigidbody.centerOfMass = new Vector3(0, -0.2f, 0);

        playerAnimation.init(trailCurlAnimation);
        // Captured once here; Reset returns to this pose.
        startPosition = thisTransform.position;
        startRotation = thisTransform.rotation;
        stumbleData = new CoroutineData();

        forwardSpeeds.init();

        Reset();
        // Stays disabled until StartGame, so Update and FixedUpdate do not run before play begins.
        enabled = false;
    }

    public void Reset()
    {
        thisTransform.position = startPosition;
        thisTransform.rotation = startRotation;
        stumbleData.duration = 0;

        isJumping = false;
        isJumpPending = false;
        isLanding = false;
        isLandingJustCompleted = false;
        isSliding = false;
        isStumbling = false;
        ticksOffGround = 0;

        lastTicksOffGround = 0;

        thisRigidbody.useGravity = true;
        pauseCollisionParticlePlaying = false;

        totalMoveDistance = 0;
        // -1 marks the platform distance as not yet measured; OnCollisionEnter raycasts only while
        // it holds this value.
        platformDistance = -1;

        forwardSpeeds.reset();

        playerAnimation.reset();

        trailCurlRenderer.enabled = true;
        trailShadeRenderer.enabled = true;
    }

    public void PreStartGame()
    {
        playerAnimation.idleStart();
    }

    public void StartGame()
    {
        isGameActive = true;
        playerAnimation.idle();
        enabled = true;
        // Paired with the unsubscribe in GameOver; calling StartGame twice without a GameOver in
        // between adds the handler twice.
        gameManager.onPauseGame += new GameManager.PauseHandler(GamePaused);

        GetComponent<AudioSource>().clip = clipBoardNormal;
        GetComponent<AudioSource>().Play();
    }

    void Update()
    {
        if (isGameActive == false)
            return;

        float amountToMove = forwardSpeeds.getSpeed(totalMoveDistance);
        if (isStumbling)
            amountToMove -= stumbleSpeedDecrement;

        amountToMove *= Time.deltaTime;

        // The player never moves forward itself; the distance travelled only feeds the speed
        // lookup and the world scroll.
        totalMoveDistance += amountToMove;
        infiniteObjectGenerator.moveObjects(amountToMove);

        targetPosition.y = thisTransform.position.y;
        targetPosition.z = 0;
    }

    void FixedUpdate()
    {
        if(isGameActive == false)
            return;
        bool grounded = false;

        // The player counts as grounded if at least one wheel touches something.
        foreach (WheelCollider wheel in wheels)
        {
            if(wheel.isGrounded)
                grounded = true;
        }

        if(grounded == false)
        {
            // Airborne effects start on the third consecutive step off the ground: the count reads
            // 0 and then 1 on the first two steps. From then on the board sound stops, the trail
            // is hidden, z is pinned to 0 and sideways force is capped at ±1200.
            if(ticksOffGround > 1)
            {
                if (GetComponent<AudioSource>().isPlaying) GetComponent<AudioSource>().Stop();

                if (currentForceX < -1200) currentForceX = -1200;
                else if (currentForceX > 1200) currentForceX = 1200;

                targetForceX = 0;

                if (trailCurlRenderer.enabled)
                    trailCurlRenderer.enabled = false;

                if (trailShadeRenderer.enabled)
                    trailShadeRenderer.enabled = false;
                if (thisTransform.position.z != 0)
                    thisTransform.position = new Vector3(thisTransform.position.x, thisTransform.position.y, 0);
            }

            ticksOffGround++;
            lastTicksOffGround = ticksOffGround;
        }
        else
        {
            // On landing, the trail and the normal board loop are restored.
            ticksOffGround = 0;

            if (trailCurlRenderer.enabled == false)
                trailCurlRenderer.enabled = true;

            if (trailShadeRenderer.enabled == false)
                trailShadeRenderer.enabled = true;

            if (GetComponent<AudioSource>().isPlaying == false) { GetComponent<AudioSource>().clip = clipBoardNormal; GetComponent<AudioSource>().Play(); }

        }

        // Steering runs only while input is tracked and no landing is in progress; otherwise the
        // sideways force decays toward zero.
        if (isLanding == false && InputController.instance.IsTrackingInput)
        {
            if (lastTargetDirection != 0)
            {
                // Mathf.SmoothStep with t = 0.25 moves about 15.6% of the way toward the target
                // each step: from 0 toward 3000 it gives 468.75. When the force must reverse sign,
                // t = 0.5 moves it halfway.
                float smoothness = 0.25f;
                float inputStrength = 1f;

                // In the air or while sliding the pull is cut to ±450.
                if (isJumping || isSliding)
                    inputStrength = 0.15f;

                // If x equals the target exactly, neither branch runs and targetForceX keeps its
                // previous value.
                if (thisTransform.position.x > targetPosition.x)
                {
                    targetForceX = -3000 * inputStrength;

                    if (currentForceX > 0)
                        smoothness = 0.5f;
                }
                else if (thisTransform.position.x < targetPosition.x)
                {
                    targetForceX = 3000 * inputStrength;

                    if (currentForceX < 0)
                        smoothness = 0.5f;
                }
                if (currentForceX != targetForceX)
                    currentForceX = Mathf.SmoothStep(currentForceX, targetForceX, smoothness);
            }
            else
            {
                targetForceX = 0;

                if (Mathf.Abs(currentForceX) < 0.5f)
                    currentForceX = 0;
                else
                    currentForceX = Mathf.SmoothStep(currentForceX, targetForceX, 0.5f);
            }
        }
        else
        {
            // SmoothStep at 0.6 keeps about 35% of the force each step, for example 1000 becomes
            // about 352; below 0.5 it is snapped to zero.
            targetForceX = 0;

            if (Mathf.Abs(currentForceX) < 0.5f)
                currentForceX = 0;
            else
                currentForceX = Mathf.SmoothStep(currentForceX, targetForceX, 0.6f);
        }

        // The constant -50 on y is an extra downward push on top of gravity.
        thisRigidbody.AddForce(currentForceX, -50, 0);

        float lerpSpeed = 1;

        // Turns the body back toward world forward a little each physics step; inside FixedUpdate,
        // Time.deltaTime is the fixed timestep.
        thisTransform.rotation = Quaternion.Slerp(thisTransform.rotation,
                                                      Quaternion.LookRotation (Vector3.forward),
                                                      Time.deltaTime * lerpSpeed);
    }
    /// <summary>
    /// Sets the sideways target from the generator's shared slotDistance and picks the turn
    /// animation for a direction of -1, 0 or 1. Its final direction is stored in
    /// lastTargetDirection, and FixedUpdate steers only while that value is non-zero.
    /// </summary>
    public void UpdateTarget(bool isInputNew, int direction)
    {
        // New input re-bases the target slot at the current x and clears both forces, so steering
        // starts from rest.
        if (isInputNew)
        {
            InfiniteObjectGenerator.instance.slotDistance = thisTransform.position.x;
            currentForceX = 0;
            targetForceX = 0;
        }
        if ((lastTriggerEntered == eLeftMidRight.LEFT && direction == -1) || (lastTriggerEntered == eLeftMidRight.RIGHT && direction == 1))
        {
            Debug.Log("got here ....");
            //force the target position to current position if swiping has previously reached the boundary
            //  so that the player will stop animating into a direction
            InfiniteObjectGenerator.instance.slotDistance = thisTransform.position.x;
            direction = 0;
            targetForceX = 0;

        }
        // The target x always comes from the generator's field, whether or not this call changed
        // it.
        targetPosition.x = InfiniteObjectGenerator.instance.slotDistance;

        // Animation changes are skipped while jumping or sliding; only the target and the stored
        // direction are updated.
        if (!isJumping && !isSliding)
        {
            if (isLandingJustCompleted)
            {
                lastTargetDirection = 0;
                isLanding = false;
                isLandingJustCompleted = false;
                playerAnimation.idle();
            }


            //if going straight
            else if (direction == 0)
            {
                // if code is: *playerAnimation.straight();*	, animation would be triggered every frame
                if (lastTargetDirection != direction)
                {
                    // Idle plays only on a change of direction, so repeated straight calls do not
                    // restart it.
                    playerAnimation.idle();
                }
            }
            else
            {

                if (direction == -1)
                {
                    playerAnimation.left(isLanding);
                }
                else if (direction == 1)
                {
                    playerAnimation.right(isLanding);
                }

                // Turning out of a landing ends it and replays the landing sound.
                if (SoundFXManager.instance != null && isLanding)
                    SoundFXManager.instance.PlaySound("LandAfterJump");

                isLanding = false;
                isLandingJustCompleted = false;
            }
        }

        lastTargetDirection = direction;
    }


    /// <summary>
    /// Stops steering where the player is now by moving both the shared slot and the target to the
    /// current x.
    /// </summary>
    public void interruptUpdateTarget()
    {
        lastTargetDirection = 0;

        InfiniteObjectGenerator.instance.slotDistance = thisTransform.position.x;
        targetPosition.x = thisTransform.position.x;


        if (isJumping || isSliding)
            return;

        playerAnimation.idle();
    }

    public void jump(bool fromTrigger)
    {
        // Only one jump at a time, no jump while sliding, and none at all if jumpForce is zero or
        // negative.
        if (jumpForce > 0 && isJumping == false && isSliding == false)
        {
            if (fromTrigger)
            {
                // Jumps triggered by the level happen only with invincibility, the speed power-up
                // or god mode active.
                if (powerUpManager.isPowerUpActive(PowerUpTypes.Invincibility) == false &&
                    powerUpManager.isPowerUpActive(PowerUpTypes.SpeedIncrease) == false &&
                    gameManager.godMode == false)
                    return;
            }

            isJumpPending = true;
            isJumping = true;
            isLanding = false;
            isLandingJustCompleted = false;
            Vector3 velocity = Vector3.zero;
            velocity.y = jumpForce;
            // Replaces the whole velocity, so any sideways or forward motion is dropped when the
            // jump starts.
            thisRigidbody.velocity = velocity;
            playerAnimation.jump();
            lastTargetDirection = 0;
            trailCurlRenderer.enabled = false;
            trailShadeRenderer.enabled = false;

            if (SoundFXManager.instance != null)
                SoundFXManager.instance.PlaySound("Jump");
        }
    }
    public void slide()
    {
        if (isJumping == false && isSliding == false)
        {
            isSliding = true;
            playerAnimation.slide();

            // Halves the capsule and lowers its centre by a quarter of the old height, keeping the
            // bottom in place: height 2 with centre y 1 becomes height 1 with centre y 0.5.
            float newHeight = capsuleCollider.height;
            newHeight /= 2;
            Vector3 newCenter = capsuleCollider.center;
            newCenter.y -= (capsuleCollider.height - newHeight) / 2;
            capsuleCollider.height = newHeight;
            capsuleCollider.center = newCenter;
            lastTargetDirection = 0;
        }
    }
    public void stopSlide()
    {
        // Runs while isSliding is still true, so UpdateTarget only re-bases the target and skips
        // its animation branch.
        UpdateTarget(true, lastTargetDirection);

        isSliding = false;
        // Doubles the height and puts the centre at half the new height, with the capsule's bottom
        // at local y 0: height 1 becomes 2 with centre y 1.
        float newHeight = capsuleCollider.height;
        newHeight *= 2;
        capsuleCollider.height = newHeight;
        Vector3 newCenter = capsuleCollider.center;
        newCenter.y = capsuleCollider.height / 2;
        capsuleCollider.center = newCenter;
    }
    public void obstacleCollision(Transform obstacle, Vector3 position)
    {
        // Ignored while the component is disabled, which covers pause, the time before StartGame
        // and the time after GameOver.
        if (enabled == false)
            return;

        if (collisionParticleSystem.gameObject.activeSelf == false)
            collisionParticleSystem.gameObject.SetActive(true);

        collisionParticleSystem.transform.position = position;
        // Parented to the obstacle so the burst travels with the scrolling obstacle; GameOver
        // detaches it again.
        collisionParticleSystem.transform.parent = obstacle;
        collisionParticleSystem.Clear();
        collisionParticleSystem.Play();

        if (stumbleDuration > 0.0f)
        {
            isStumbling = true;
            stumbleData.duration = stumbleDuration;
            // A new hit restarts the stumble timer instead of stacking a second one; string-based
            // stop and start must match.
            StopCoroutine("stumble");
            StartCoroutine("stumble");
        }

        cameraController.OnShakeEvent();
    }

    /// <summary>
    /// Marks the start time for stumbleData, then clears the stumble slow-down after
    /// stumbleData.duration seconds.
    /// </summary>
    IEnumerator stumble()
    {
        stumbleData.startTime = Time.time;
        yield return new WaitForSeconds(stumbleData.duration);

        isStumbling = false;
    }

    public void OnCollisionEnter(Collision collision)
    {
        int layer = collision.gameObject.layer;

        if (layer == platformLayer || layer == floorLayer)
        {
            // A contact counts as a jump landing only after isJumpPending has been cleared by
            // leaving the ground; contacts before take-off go the no-jump path.
            if (isJumping && isJumpPending == false)
            {
                // Landing handling runs 0.1 seconds after the contact.
                Invoke("DelayedLanding", 0.1f);
            }
            else
            {
                Invoke("DelayedLandingNoJump", 0.1f);
            }

            RaycastHit hit;

            // Measured once after each Reset: the ray starts 1 unit above the player and only hits
            // the Platform layer. A hit at 1.3 gives a platform distance of 0.3.
            if (platformDistance == -1 &&
                Physics.Raycast(thisTransform.position + Vector3.up, -thisTransform.up, out hit, Mathf.Infinity, (1 << platformLayer)))
            {
                platformDistance = hit.distance - Vector3.up.y;
            }
        }
    }
    public void OnCollisionExit(Collision collision)
    {
        int layer = collision.gameObject.layer;

        if (layer == platformLayer || layer == floorLayer)
        {
            if (isJumpPending)
            {
                isJumpPending = false;
            }
        }
    }

    void DelayedLanding()
    {
        // Cleared even after game over, so a later jump is not blocked.
        isJumping = false;

        if (gameManager.IsGameOver == false && isLanding == false)
        {
            isLanding = true;
            isLandingJustCompleted = false;
            // The landing animation plays only when the player is not steering.
            if (lastTargetDirection == 0)
                playerAnimation.landing();

            if (SoundFXManager.instance != null)
                SoundFXManager.instance.PlaySound("LandAfterJump");

            // With isJumping now false, UpdateTarget can apply the animation for the stored
            // direction. isLanding stays true until a turn or IsLandingJustCompleted ends it, and
            // it blocks steering in FixedUpdate until then.
            UpdateTarget(true, lastTargetDirection);
        }
    }

    void DelayedLandingNoJump()
    {
        // The sound plays only after more than two airborne steps, so brief bumps stay silent.
        if (gameManager.IsGameOver == false && lastTicksOffGround > 2)
        {
            if (SoundFXManager.instance != null)
            {
                SoundFXManager.instance.PlaySound("LandAfterJump");
            }
            lastTicksOffGround = 0;
        }

    }

    /// <summary>
    /// Lowers the player by the given amount and shifts the camera and the clouds by the same
    /// amount.
    /// </summary>
    public void transitionHeight(float amount)
    {

        Vector3 position = thisTransform.position;
        position.y -= amount;
        thisTransform.position = position;
        cameraController.transitionHeight(amount);
        CloudManager.instance.transitionHeight(amount);
    }

    public void coinCollected()
    {
        coinCollectionParticleSystem.Play();
    }


    public void activatePowerUp(PowerUpTypes powerUpType, bool activate)
    {
        if (powerUpParticleSystem.Length == 0)
            return;

        if (powerUpType != PowerUpTypes.None)
        {
            // Indexed by the enum's integer value, so the array needs a slot for each power-up
            // type in enum order.
            ParticleSystem particleSystem = powerUpParticleSystem[(int)powerUpType];

            if (activate)
                particleSystem.Play();
            else
                particleSystem.Stop();

            if (powerUpType == PowerUpTypes.CoinMagnet)
                coinMagnetTrigger.SetActive(activate);
        }
    }
    public void GameOver(eGameOverType gameOverType)
    {
        isGameActive = false;
        gameManager.onPauseGame -= new GameManager.PauseHandler(GamePaused);

        GetComponent<AudioSource>().Stop();

        // No game-over animation plays while sliding or when falling into a pit.
        if (isSliding == false && gameOverType != eGameOverType.PIT)
            playerAnimation.gameOver(gameOverType);

        activatePowerUp(powerUpManager.getActivePowerUp(), false);

        trailCurlRenderer.enabled = false;
        trailShadeRenderer.enabled = false;

        collisionParticleSystem.transform.parent = null;

        enabled = false;
    }

    void GamePaused(bool paused)
    {
        // Making the body kinematic freezes it. Its velocity is saved first and written back on
        // resume, so motion picks up where it stopped.
        thisRigidbody.isKinematic = paused;

        ParticleSystem powerUpSystem = null;
        PowerUpTypes powerUpType = powerUpManager.getActivePowerUp();

        if (powerUpType != PowerUpTypes.None && powerUpParticleSystem.Length > 0)
        {
            powerUpSystem = powerUpParticleSystem[(int)powerUpType];
        }

        if (paused)
        {
            pauseVelocity = thisRigidbody.velocity;

            if (coinCollectionParticleSystem.isPlaying)
            {
                pauseCoinParticlePlaying = true;
                coinCollectionParticleSystem.Pause();
            }

            if (collisionParticleSystem.isPlaying)
            {
                pauseCollisionParticlePlaying = true;
                collisionParticleSystem.Pause();
            }

            if (groundCollisionParticleSystem != null && groundCollisionParticleSystem.isPlaying)
            {
                pauseGroundParticlePlaying = true;
                groundCollisionParticleSystem.Pause();
            }

            // The power-up effect has no saved flag; it is resumed whenever a power-up is active.
            if (powerUpSystem != null)
            {
                powerUpSystem.Pause();
            }
        }
        else
        {
            thisRigidbody.velocity = pauseVelocity;

            if (pauseCoinParticlePlaying)
            {
                coinCollectionParticleSystem.Play();
                pauseCoinParticlePlaying = false;
            }

            if (pauseCollisionParticlePlaying)
            {
                collisionParticleSystem.Play();
                pauseCollisionParticlePlaying = false;
            }

            if (pauseGroundParticlePlaying)
            {
                groundCollisionParticleSystem.Play();
                pauseGroundParticlePlaying = false;
            }

            if (powerUpSystem != null)
            {
                powerUpSystem.Play();
            }
        }

        if (isStumbling == true)
        {
            if (paused == true)
            {
                StopCoroutine("stumble");
                // Stopping the timer while paused keeps the stumble from ending during the pause;
                // resume restarts it with the duration held in stumbleData.
                stumbleData.calcuateNewDuration();
            }
            else
            {
                StartCoroutine("stumble");
            }
        }

        // Disabling also makes obstacleCollision ignore hits while paused.
        enabled = !paused;
    }
}
