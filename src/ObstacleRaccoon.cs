/*
 * A raccoon obstacle that waits off-screen on a random side, runs to its acorn when the player
 * gets close, and then idles there. If the player touches it while it idles, it plays the impact
 * clip for its side. Its trigger handler passes every collider on to the base handler. Side
 * selection and view distance are set 0.1 seconds after each enable, and Update advances the state
 * as each clip finishes.
 */
using UnityEngine;

public class ObstacleRaccoon : ObstacleObject
{
    private enum eState
    {
        OFF_SCREEN,
        ACORN_RUN_TO,
        ACORN_IDLE,
        DEAD,
    };

    /// <summary>
    /// The view distance formula is 50 + (speed - 15) * 8 for speeds above 15, so speed 25 gives
    /// 130 before jitter.
    /// </summary>
    private const int MIN_VIEW_DISTANCE = 50;
    private const int MIN_SPEED = 15;

    /// <summary>
    /// PostEnable replaces it from the player speed only above MIN_SPEED. Otherwise the current
    /// value stays, and jitter is still added.
    /// </summary>
    public int viewDistance = 50;

    // Component references
    private Transform transformRaccoon;
    private Animation animationRaccoon;

    /// <summary>
    /// Set to LEFT or RIGHT in PostEnable. It picks the rotation and every side-specific clip.
    /// </summary>
    private eLeftMidRight animStartLocation;
    private eState currentState;

    //--------------------------------------------------------------------------------------------
    public override void OnTriggerEnter(Collider other)
    {
        // Only the player layer, and only while the raccoon idles at the acorn, causes a death. A
        // hit while off-screen or running plays no impact.
        if (other.gameObject.layer == playerLayer && currentState == eState.ACORN_IDLE)
        {
            currentState = eState.DEAD;

            switch (animStartLocation)
            {
                case eLeftMidRight.LEFT:
                    animationRaccoon.CrossFade("AcornLeftImpact", 0.1f);
                    break;

                case eLeftMidRight.RIGHT:
                    animationRaccoon.CrossFade("AcornRightImpact", 0.1f);
                    break;
            }
        }

        // Every collider reaches the base handler, whatever the state.
        base.OnTriggerEnter(other);
    }

    //--------------------------------------------------------------------------------------------
    public override void Awake()
    {
        base.Awake();

        // Get component references
        transformRaccoon = transform.FindChild("pfbRaccoon");
        // The clips and rotation are read from the child named pfbRaccoon. PostEnable and Update
        // use it without null checks.
        if (transformRaccoon != null)
        {
            animationRaccoon = transformRaccoon.GetComponent<Animation>();
        }
        else
        {
            Debug.Log("Obstacle transform not found");
        }
    }

    //--------------------------------------------------------------------------------------------
    public override void OnEnable()
    {
        base.OnEnable();
        // State resets at once, and the side and distance follow 0.1 seconds later through Invoke.
        currentState = eState.OFF_SCREEN;
        Invoke("PostEnable", 0.1f);
    }

    //--------------------------------------------------------------------------------------------
    private void PostEnable()
    {
        //
        // randomly select a side
        //
        if (Random.Range(0, 100) < 50)
        {
            // The left side faces yaw 90 degrees and the right side -90.
            animStartLocation = eLeftMidRight.LEFT;
            animationRaccoon.Play("LeftOffScreenIdle");
            transformRaccoon.rotation = Quaternion.Euler(0, 90.0f, 0);
        }
        else
        {
            animStartLocation = eLeftMidRight.RIGHT;
            animationRaccoon.Play("RightOffScreenIdle");
            transformRaccoon.rotation = Quaternion.Euler(0, -90.0f, 0);
        }

        //
        // recalculate the viewDistance based on the player speed
        if (PlayerController_EMS.instance != null)
        {
            // The player's speed is truncated to an int before the threshold test.
            int speed = (int)PlayerController_EMS.instance.ForwardSpeedTableValue();

            if (speed > MIN_SPEED)
                viewDistance = MIN_VIEW_DISTANCE + ((speed - MIN_SPEED) * 8);

            // Jitter is -9 to 9, because the integer Random.Range excludes its maximum.
            viewDistance += Random.Range(-9, 10);
        }
    }

    //--------------------------------------------------------------------------------------------
    private void Update()
    {
        switch (currentState)
        {
            case eState.OFF_SCREEN:
                // Triggers once the child's world z is below viewDistance. Leaving OFF_SCREEN
                // makes this happen once per enable.
                if (transformRaccoon.position.z < viewDistance)
                {
                    ActivateRaccoon();
                }
                break;

            case eState.ACORN_RUN_TO:
                // When the run clip ends, the raccoon switches to the acorn idle clip for its
                // side.
                if (!animationRaccoon.isPlaying)
                {
                    currentState = eState.ACORN_IDLE;

                    switch (animStartLocation)
                    {
                        case eLeftMidRight.LEFT:
                            animationRaccoon.Play("AcornLeftIdle");
                            break;

                        case eLeftMidRight.RIGHT:
                            animationRaccoon.Play("AcornRightIdle");
                            break;
                    }
                }
                break;

            case eState.ACORN_IDLE:
                // do nothing
                break;

            case eState.DEAD:
                // do nothing
                break;
        }
    }

    //--------------------------------------------------------------------------------------------
    private void ActivateRaccoon()
    {
        // The state changes before the clip starts, so Update calls this only once.
        currentState = eState.ACORN_RUN_TO;

        switch (animStartLocation)
        {
            case eLeftMidRight.LEFT:
                animationRaccoon.Play("LeftRunToAcorn");
                break;

            case eLeftMidRight.RIGHT:
                animationRaccoon.Play("RightRunToAcorn");
                break;
        }
    }

}
