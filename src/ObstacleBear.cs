/*
 * A bear obstacle that starts each enable at random either asleep or upright, and reacts to watch,
 * swipe and hit calls that its own empty trigger handler does not receive. A swipe turns an awake
 * bear into an attacker, and the player touching it mid-swipe is reported to GameManager with
 * swipeHitType. A first hit while asleep or upright and idle plays an impact clip and passes the
 * collider to the base trigger handler, and later hits do not. Update only restarts the upright
 * idle clip.
 */
using UnityEngine;

public class ObstacleBear : ObstacleObject
{
    /// <summary>
    /// NULL is the state before the first OnEnable assigns one.
    /// </summary>
    private enum eState
    {
        ASLEEP_IDLE,
        ASLEEP_IMPACT,
        UPRIGHT_IDLE,
        UPRIGHT_LOOK_AROUND,
        UPRIGHT_LOOK_AT_PLAYER,
        UPRIGHT_IMPACT,
        UPRIGHT_SWIPE,
        PAUSED,
        NULL,
    };

    /// <summary>
    /// Fixed to BEAR and passed to PlayAnimalAngry for the sound.
    /// </summary>
    private eAnimal animalType = eAnimal.BEAR;
    private int viewDistance = 80;
    public ParticleSystem particleAlert;
    public ParticleSystem particleSleep;

    /// <summary>
    /// The game over type passed to GameManager.ObstacleCollision when a swipe touches the player.
    /// It can be set per instance.
    /// </summary>
    public eGameOverType swipeHitType = eGameOverType.PILLAR_FALL_LEFT;

    // Animation names
    public string animAsleep = "Asleep";
    public string animAsleepImpact = "AsleepImpact";
    public string animUprightIdle = "UprightIdle";
    public string animUprightLookAround = "UprightLookAround";
    public string animUprightLookAtPlayer = "UprightLookAtPlayer";
    public string animUprightSwipe = "UprightSwipe";
    public string animUprightImpact = "UprightImpact";

    // Component references
    private Transform animalContainer;
    private Animation animAnimal;
    private eState currentState = eState.NULL;
    private int platformLayer;

    //--------------------------------------------------------------------------------------------
    public void OnSwipePlayerEvent()
    {
        // The bear can swipe only when it is upright and not already swiping. A sleeping bear
        // only snores.
        if (currentState != eState.ASLEEP_IDLE && currentState != eState.UPRIGHT_SWIPE)
        {
            // The impact states also pass the test above, so a bear that was already hit can still
            // swipe.
            currentState = eState.UPRIGHT_SWIPE;
            particleAlert.Play();
            animAnimal.CrossFade(animUprightSwipe, 0.1f);

            if (SoundFXManager.instance != null)
                SoundFXManager.instance.PlayAnimalAngry(animalType);
        }
        else if (currentState == eState.ASLEEP_IDLE && SoundFXManager.instance != null)
        {
            SoundFXManager.instance.PlaySound("BearSnore");
        }
    }

    //--------------------------------------------------------------------------------------------
    public void OnWatchPlayerEvent()
    {
        // A watching or swiping bear is not sent back to watching.
        if (currentState != eState.ASLEEP_IDLE && currentState != eState.UPRIGHT_LOOK_AT_PLAYER && currentState != eState.UPRIGHT_SWIPE)
        {
            // This sends a looking-around, idle or impacted bear into the watch state.
            currentState = eState.UPRIGHT_LOOK_AT_PLAYER;
            animAnimal.CrossFade(animUprightLookAtPlayer, 0.1f);
        }
        else if (currentState == eState.ASLEEP_IDLE && SoundFXManager.instance != null)
        {
            SoundFXManager.instance.PlaySound("BearSnore");
        }
    }

    //--------------------------------------------------------------------------------------------
    public void OnHitPlayerEvent(Collider other)
    {
        // if asleep and hit something else
        bool doOnce = false;

        // doOnce marks a first impact. Once in ASLEEP_IMPACT or UPRIGHT_IMPACT, later hits match
        // none of these branches and do nothing.
        if (currentState == eState.ASLEEP_IDLE)
        {
            doOnce = true;
            currentState = eState.ASLEEP_IMPACT;
            // The sleep particles stop as the sleeping bear is hit awake.
            particleSleep.Stop();
            animAnimal.Play(animAsleepImpact);
        }
        else if (currentState == eState.UPRIGHT_IDLE || currentState == eState.UPRIGHT_LOOK_AROUND || currentState == eState.UPRIGHT_LOOK_AT_PLAYER)
        {
            doOnce = true;
            currentState = eState.UPRIGHT_IMPACT;
            animAnimal.Play(animUprightImpact);
        }
        else if (currentState == eState.UPRIGHT_SWIPE && other.gameObject.layer == playerLayer && collideWithPlayer)
        {
            // A swipe counts only for the player layer with collideWithPlayer set. It reports the
            // collision directly and skips the base handler and the sound.
            GameManager.instance.ObstacleCollision(swipeHitType, thisTransform.position);
        }

        if (doOnce)
        {
            // The base handler and the angry sound run for any collider on a first impact, not
            // only the player.
            base.OnTriggerEnter(other);

            if (SoundFXManager.instance != null)
                SoundFXManager.instance.PlayAnimalAngry(animalType);
        }
     }

    //--------------------------------------------------------------------------------------------
    public override void OnTriggerEnter(Collider other)
    {
        // does nothing, gets events from parent now
    }

    //--------------------------------------------------------------------------------------------
    public override void Awake()
    {
        // base.Awake runs before thisTransform is used to find AnimalContainer.
        base.Awake();
        platformLayer = LayerMask.NameToLayer("Platform");

        animalContainer = thisTransform.FindChild("AnimalContainer");
        if (animalContainer != null)
        {
            animAnimal = animalContainer.GetComponentInChildren<Animation>();
        }
        else
        {
            Debug.Log("Bear container not found");
        }
    }

    //--------------------------------------------------------------------------------------------
    public override void OnEnable()
    {
        base.OnEnable();
        // Random.Range(0, 100) returns 0 to 99, so values below 50 give an even chance of asleep
        // or upright.
        currentState = (Random.Range(0, 100) < 50) ? eState.ASLEEP_IDLE : eState.UPRIGHT_IDLE;

        switch (currentState)
        {
            case eState.ASLEEP_IDLE:
                particleAlert.Stop();
                particleSleep.Play();
                animAnimal.Play(animAsleep);
                break;

            default:
                // An upright bear starts with look around while its state is UPRIGHT_IDLE. Update
                // then loops the idle clip after that clip ends.
                particleAlert.Stop();
                particleSleep.Stop();
                animAnimal.Play(animUprightLookAround);
                break;
        }
    }

    //--------------------------------------------------------------------------------------------
    private void OnDisable()
    {
        // Both particle systems stop, so a disabled bear leaves no running effects.
        particleSleep.Stop();
        particleAlert.Stop();
    }

    //--------------------------------------------------------------------------------------------
    private void Update()
    {
        switch (currentState)
        {
            case eState.UPRIGHT_IDLE:
                // The only Update work: whenever no clip is playing in UPRIGHT_IDLE, the idle clip
                // starts again.
                if (!animAnimal.isPlaying)
                    animAnimal.Play(animUprightIdle);
                break;
        }
    }

    //--------------------------------------------------------------------------------------------
    private bool SnapToGround(Transform obj)
    {
        // Casts down from 20 units above obj against the Platform layer only. On a hit it moves
        // obj to the hit point and returns true, and on a miss it leaves obj and returns false.
        RaycastHit hit;
        Vector3 pos = obj.position + new Vector3(0.0f, 20.0f, 0.0f);

        if (Physics.Raycast(pos, -Vector3.up, out hit, Mathf.Infinity, 1 << platformLayer))
        {
            obj.position = hit.point;
            return true;
        }

        return false;
    }

}
