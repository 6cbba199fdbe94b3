/*
 * A squirrel obstacle with the same flow as the raccoon. It waits off-screen on a random side and
 * runs to its acorn once its world z falls below viewDistance. It idles there, and a player hit in
 * that idle state plays the impact clip for its side. All colliders still go to the base trigger
 * handler. Side and view distance are chosen 0.1 seconds after each enable.
 */
using UnityEngine;

public class ObstacleSquirrel : ObstacleObject
{
    private enum eState
    {
        OFF_SCREEN,
        ACORN_RUN_TO,
        ACORN_IDLE,
        DEAD,
    };

    /// <summary>
    /// Above speed 15, viewDistance becomes 50 + (speed - 15) * 8, so speed 18 gives 74 before
    /// jitter.
    /// </summary>
    private const int MIN_VIEW_DISTANCE = 50;
    private const int MIN_SPEED = 15;

    /// <summary>
    /// PostEnable overwrites it only when the speed exceeds MIN_SPEED. The jitter is added whenever
    /// the player controller exists.
    /// </summary>
    public int viewDistance = 50;

    // Component references
    private Transform transformSquirrel;
    private Animation animationSquirrel;

    private eLeftMidRight animStartLocation;
    private eState currentState;

    //--------------------------------------------------------------------------------------------
    public override void OnTriggerEnter(Collider other)
    {
        // Death needs both the player layer and the ACORN_IDLE state. Other hits change nothing
        // here.
        if (other.gameObject.layer == playerLayer && currentState == eState.ACORN_IDLE)
        {
            currentState = eState.DEAD;

            switch (animStartLocation)
            {
                case eLeftMidRight.LEFT:
                    animationSquirrel.CrossFade("AcornLeftImpact", 0.1f);
                    break;

                case eLeftMidRight.RIGHT:
                    animationSquirrel.CrossFade("AcornRightImpact", 0.1f);
                    break;
            }
        }

        // The base handler receives every collider, whatever the state.
        base.OnTriggerEnter(other);
    }

    //--------------------------------------------------------------------------------------------
    public override void Awake()
    {
        base.Awake();

        // Get component references
        transformSquirrel = transform.FindChild("pfbSquirrel");
        // The Animation and rotation belong to the child named pfbSquirrel, which later code uses
        // without null checks.
        if (transformSquirrel != null)
        {
            animationSquirrel = transformSquirrel.GetComponent<Animation>();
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
        currentState = eState.OFF_SCREEN;
        // PostEnable runs 0.1 seconds later through Invoke. Until then, Update tests against the
        // current viewDistance.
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
            // Random.Range(0, 100) below 50 picks the left side, with a yaw of 90 degrees. The
            // right side gets -90.
            animStartLocation = eLeftMidRight.LEFT;
            animationSquirrel.Play("LeftOffScreenIdle");
            transformSquirrel.rotation = Quaternion.Euler(0, 90.0f, 0);
        }
        else
        {
            animStartLocation = eLeftMidRight.RIGHT;
            animationSquirrel.Play("RightOffScreenIdle");
            transformSquirrel.rotation = Quaternion.Euler(0, -90.0f, 0);
        }

        //
        // recalculate the viewDistance based on the player speed
        if (PlayerController_EMS.instance != null)
        {
            // The speed value is truncated to an int before it is compared with MIN_SPEED.
            int speed = (int)PlayerController_EMS.instance.ForwardSpeedTableValue();

            if (speed > MIN_SPEED)
                viewDistance = MIN_VIEW_DISTANCE + ((speed - MIN_SPEED) * 8);

            // The integer Random.Range excludes 10, so the offset is -9 to 9.
            viewDistance += Random.Range(-9, 10);
        }
    }

    //--------------------------------------------------------------------------------------------
    private void Update()
    {
        switch (currentState)
        {
            case eState.OFF_SCREEN:
                // ActivateSquirrel moves the state out of OFF_SCREEN, so this fires once per
                // enable.
                if (transformSquirrel.position.z < viewDistance)
                {
                    ActivateSquirrel();
                }
                break;

            case eState.ACORN_RUN_TO:
                // When the run clip ends, the side-specific acorn idle clip starts, and the
                // squirrel stays in ACORN_IDLE until hit.
                if (!animationSquirrel.isPlaying)
                {
                    currentState = eState.ACORN_IDLE;

                    switch (animStartLocation)
                    {
                        case eLeftMidRight.LEFT:
                            animationSquirrel.Play("AcornLeftIdle");
                            break;

                        case eLeftMidRight.RIGHT:
                            animationSquirrel.Play("AcornRightIdle");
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
    private void ActivateSquirrel()
    {
        // Setting the state first keeps Update from calling this again.
        currentState = eState.ACORN_RUN_TO;

        switch (animStartLocation)
        {
            case eLeftMidRight.LEFT:
                animationSquirrel.Play("LeftRunToAcorn");
                break;

            case eLeftMidRight.RIGHT:
                animationSquirrel.Play("RightRunToAcorn");
                break;
        }
    }

}
