// This script handles all of the animal obstacles in the game

using UnityEngine;

//--------------------------------------------------------------------------------------------
public class ObstacleAnimal : ObstacleObject
{
    /// <summary>
    /// Update drives the states. OFF_SCREEN becomes RUN_TO_ACORN once the animal is in view, then
    /// PICK_UP_ACORN, then LOOK, then LOOK_IDLE, each step taken as the previous clip ends. SCARED
    /// and DEAD are entered from the scare, acorn and hit events instead.
    /// </summary>
    private enum eState
    {
        OFF_SCREEN,
        IDLE,
        RUN_TO_ACORN,
        PICK_UP_ACORN,
        LOOK,
        LOOK_IDLE,
        SCARED,
        DEAD,
        PAUSED,
    };

    /// <summary>
    /// These two constants set the view distance in PostEnable: speeds above 15 give 40 + (speed -
    /// 15) * 8. For example, speed 20 gives 40 + 5 * 8 = 80, before the random jitter is added.
    /// </summary>
    private const int MIN_VIEW_DISTANCE = 40;
    private const int MIN_SPEED = 15;

    /// <summary>
    /// Passed to PlayAnimalAngry so the sound manager can pick this animal's sound.
    /// </summary>
    public eAnimal animalType = eAnimal.NULL;
    /// <summary>
    /// Back to its first value on each enable, then replaced in PostEnable only when the player
    /// controller exists and its speed is above MIN_SPEED. The random jitter is added every time
    /// that controller exists.
    /// </summary>
    private int viewDistance = 50;
    /// <summary>
    /// Holds the inspector value of viewDistance, captured in Awake before any enable changes it,
    /// so OnEnable can restore it.
    /// </summary>
    private int defaultViewDistance;
    /// <summary>
    /// Both speeds are in units per second, because Update scales them by Time.deltaTime.
    /// speedNormal is used while running to the acorn and speedScared while running back to the
    /// start point.
    /// </summary>
    public float speedNormal = 3.5f;
    public float speedScared = 4.5f;
    /// <summary>
    /// Zero turns the special ability check off. PostEnable sets it to 2.5 times viewDistance when
    /// the DOG character is selected, so a viewDistance of 80 gives 200. Update clears it after
    /// showing the GUI once.
    /// </summary>
    private float specialAbilityDistance = 0.0f;

    // Animation names
    public string animIdleOffScreen = "AcornLeftIdle";
    /// <summary>
    /// These are clip names passed to Play and CrossFade, so each one must match a clip on the
    /// Animation found under AnimalContainer.
    /// </summary>
    public string animRunToAcorn = "RunToAcorn";
    public string animTakeAcorn = "TakeAcorn";
    public string animLookLeft = "AcornLookLeft";
    public string animLookLeftIdle = "AcornLookLeftIdle";
    public string animLookRight = "AcornLookRight";
    public string animLookRightIdle = "AcornLookRightIdle";
    public string animScaredTurn= "Scared";
    public string animScaredRun = "ScaredWalk";
    public string animWalkingDeathLeft= "WalkLeftImpact";
    public string animWalkingDeathRight = "WalkRightImpact";
    public string animAcornDeathLeft = "AcornLeftImpact";
    public string animAcornDeathRight = "AcornRightImpact";

    // Component references
    private Transform targetStartLeft;
    /// <summary>
    /// Both start points are children found by name in Awake, and PostEnable and Update use them
    /// without null checks, so the prefab needs children named StartLeft and StartRight. The animal
    /// is placed on one of them and runs back to the same one when scared.
    /// </summary>
    private Transform targetStartRight;
    /// <summary>
    /// The acorn is moved, snapped and hidden as a whole through acornContainer. animAcorn is the
    /// first Animation under it and plays the HitLeft or HitRight clip.
    /// </summary>
    private Transform acornContainer;
    private Transform animalContainer;
    private Animation animAcorn;
    private Animation animAnimal;

    /// <summary>
    /// Set only to LEFT or RIGHT in PostEnable. It chooses the start point, the side of the look
    /// and death clips, and the acorn hit clip.
    /// </summary>
    private eLeftMidRight locationStart;
    private eState currentState;
    /// <summary>
    /// currentDirection is a horizontal unit vector from the chosen start point toward the
    /// obstacle's local origin. acornRotation is the yaw the acorn is reset to on every frame of
    /// RUN_TO_ACORN and SCARED.
    /// </summary>
    private Vector3 currentDirection = Vector3.zero;
    private Vector3 acornRotation = Vector3.zero;
    /// <summary>
    /// Layer index used to build the raycast mask in SnapToGround, so only Platform colliders count
    /// as ground.
    /// </summary>
    private int platformLayer;

    //--------------------------------------------------------------------------------------------
    public void OnScareEvent()
    {
        // Once the animal is scared or dead, a repeat bark returns here and does not restart the
        // turn clip.
        if (currentState == eState.SCARED || currentState == eState.DEAD)
            return;

        // Unsubscribes so the animal answers only one bark. PostEnable subscribes again on the
        // next enable.
        ManagerSpecialAbility.BarkEvent -= OnScareEvent;
        currentState = eState.SCARED;

        if (animAnimal != null)
        {
            animAnimal.CrossFade(animScaredTurn, 0.1f);

            // The angry sound plays only while the game is active, but the scare itself happens
            // either way.
            if (SoundFXManager.instance != null && GameManager.instance.IsGameActive)
                SoundFXManager.instance.PlayAnimalAngry(animalType);
        }
    }

    //--------------------------------------------------------------------------------------------
    public void OnAcornCollectedEvent()
    {
        // The acorn count, the hit clip and the hit sound all happen before the DEAD check, so a
        // dead animal's acorn still counts. Only the scare is skipped.
        GameManager.instance.IncAcorns();

        // MID has no case, so the acorn plays no hit clip for it. PostEnable never assigns MID.
        switch (locationStart)
        {
            case eLeftMidRight.LEFT:
                animAcorn.Play("HitLeft");
                break;

            case eLeftMidRight.RIGHT:
                animAcorn.Play("HitRight");
                break;
        }

        if (SoundFXManager.instance != null)
            SoundFXManager.instance.PlaySound("AcornHit");

        if (currentState == eState.DEAD)
            return;

        // Unlike OnScareEvent, this does not skip an animal that is already SCARED, so the scared
        // turn crossfade starts again.
        ManagerSpecialAbility.BarkEvent -= OnScareEvent;
        currentState = eState.SCARED;
        animAnimal.CrossFade(animScaredTurn, 0.1f);
    }

    //--------------------------------------------------------------------------------------------
    public void OnHitPlayerEvent(Collider other)
    {
        // A dead animal ignores every later hit, including the call to the base handler and the
        // sound.
        if (currentState == eState.DEAD)
            return;

        if (other.gameObject.layer == playerLayer)
        {
            // While it is moving (running to the acorn or fleeing), the animal gets the walking
            // impact clip. In every other living state it gets the acorn impact clip.
            if (currentState == eState.RUN_TO_ACORN || currentState == eState.SCARED)
            {
                switch (locationStart)
                {
                    case eLeftMidRight.LEFT:
                        animAnimal.CrossFade(animWalkingDeathLeft, 0.1f);
                        break;

                    case eLeftMidRight.RIGHT:
                        animAnimal.CrossFade(animWalkingDeathRight, 0.1f);
                        break;
                }
            }
            else
            {
                switch (locationStart)
                {
                    case eLeftMidRight.LEFT:
                        animAnimal.CrossFade(animAcornDeathLeft, 0.1f);
                        break;

                    case eLeftMidRight.RIGHT:
                        animAnimal.CrossFade(animAcornDeathRight, 0.1f);
                        break;
                }
            }

            // DEAD stops all movement in Update and makes the later scare, acorn and hit handlers
            // return early.
            currentState = eState.DEAD;
        }

        // The base handler and the angry sound run for any collider that reaches this point, not
        // only the player.
        base.OnTriggerEnter(other);

        if (SoundFXManager.instance != null)
            SoundFXManager.instance.PlayAnimalAngry(animalType);
    }

    //--------------------------------------------------------------------------------------------
    public override void OnTriggerEnter(Collider other)
    {
        // does nothing, gets events from parent now
}

    //--------------------------------------------------------------------------------------------
    public override void Awake()
    {
        // base.Awake runs before the child lookups below, which use thisTransform.
        base.Awake();
        platformLayer = LayerMask.NameToLayer("Platform");
        // Captured once, here, so every enable can reset to the inspector value.
        defaultViewDistance = viewDistance;

        // Get component references
        targetStartLeft = thisTransform.FindChild("StartLeft");
        targetStartRight = thisTransform.FindChild("StartRight");

        acornContainer = thisTransform.FindChild("AcornContainer");
        if (acornContainer != null)
        {
            // GetComponentInChildren returns the first Animation on the container or below it.
            animAcorn = acornContainer.GetComponentInChildren<Animation>();
        }

        animalContainer = thisTransform.FindChild("AnimalContainer");
        if (animalContainer != null)
        {
            animAnimal = animalContainer.GetComponentInChildren<Animation>();
        }
        else
        {
            Debug.Log("Obstacle transform not found");
        }
    }

    //--------------------------------------------------------------------------------------------
    public void OnDisable()
    {
        ManagerSpecialAbility.BarkEvent -= OnScareEvent;
    }

    //--------------------------------------------------------------------------------------------
    public override void OnEnable()
    {
        // The state resets to OFF_SCREEN and the default view distance returns before the delayed
        // setup. During the 0.1 seconds before PostEnable runs, Update compares against this
        // default.
        base.OnEnable();
        currentState = eState.OFF_SCREEN;
        viewDistance = defaultViewDistance;
        Invoke("PostEnable", 0.1f);
    }

    //--------------------------------------------------------------------------------------------
    private void PostEnable()
    {
        // A call left from an enable that a disable has since ended does nothing.
        if (!isActiveAndEnabled)
            return;

        // This subscription is removed again by OnDisable, OnScareEvent or OnAcornCollectedEvent,
        // whichever comes first.
        ManagerSpecialAbility.BarkEvent += OnScareEvent;

        // The acorn is shown again because reaching it in Update hides it.
        acornContainer.gameObject.SetActive(true);

        // Random.Range(0, 100) returns 0 to 99, so values below 50 give an even chance of either
        // side.
        if (Random.Range(0, 100) < 50)
        {
            locationStart = eLeftMidRight.LEFT;

            // The acorn sits 1 to 3 units from the origin, on the side away from the animal. For a
            // start point at (-4, 0, 0), the direction is (1, 0, 0), and dist 2 puts the acorn at
            // (2, 1, 0) before it snaps down.
            float dist = Random.Range(1.0f, 3.0f);
            Vector3 tempDir = Vector3.zero - targetStartLeft.localPosition;
            currentDirection = new Vector3(tempDir.x, 0.0f, tempDir.z);
            currentDirection.Normalize();
            acornContainer.localPosition = currentDirection * dist;
            acornContainer.localPosition = new Vector3(acornContainer.localPosition.x, acornContainer.localPosition.y + 1.0f, acornContainer.localPosition.z);
            SnapToGround(acornContainer);
            // The left side gives the acorn a yaw of -90 degrees and the right side +90.
            acornRotation = new Vector3(0, -90.0f, 0);

            animalContainer.localPosition = targetStartLeft.localPosition;
            SnapToGround(animalContainer);
            // Faces the animal along its horizontal path toward the acorn side.
            animalContainer.forward = new Vector3(currentDirection.x, 0.0f, currentDirection.z);
        }
        else
        {
            locationStart = eLeftMidRight.RIGHT;

            float dist = Random.Range(1.0f, 3.0f);
            Vector3 tempDir = Vector3.zero - targetStartRight.localPosition;
            currentDirection = new Vector3(tempDir.x, 0.0f, tempDir.z);
            currentDirection.Normalize();
            acornContainer.localPosition = currentDirection * dist;
            acornContainer.localPosition = new Vector3(acornContainer.localPosition.x, acornContainer.localPosition.y + 1.0f, acornContainer.localPosition.z);
            SnapToGround(acornContainer);
            acornRotation = new Vector3(0, 90.0f, 0);

            animalContainer.localPosition = targetStartRight.localPosition;
            SnapToGround(animalContainer);
            animalContainer.forward = new Vector3(currentDirection.x, 0.0f, currentDirection.z);
        }

        //
        // recalculate the viewDistance based on the player speed

        if (PlayerController_EMS.instance != null)
        {
            // The speed is truncated to an int. At 15 or below, the view distance stays at its
            // restored default of 50.
            int speed = (int)PlayerController_EMS.instance.ForwardSpeedTableValue();

            if (speed > MIN_SPEED)
                viewDistance = MIN_VIEW_DISTANCE + ((speed - MIN_SPEED) * 8);

            // The integer Random.Range excludes its maximum, so the jitter is -9 to 9: a value of
            // 80 becomes 71 to 89.
            viewDistance += Random.Range(-9, 10);

            //
            // if this is the death zoom camera character, set the distance when this character appears on screen
            if (CharacterManager.instance != null)
            {
                // For the DOG, the larger distance makes the GUI show before the animal activates.
                // Other characters get 0, which turns the check off.
                if (CharacterManager.instance.GetCharacterSelectedID() == eCharacter.DOG)
                {
                    specialAbilityDistance = viewDistance * 2.5f;
                }
                else
                {
                    specialAbilityDistance = 0.0f;
                }
            }
        }

    }

    //--------------------------------------------------------------------------------------------
    private void Update()
    {
        //
        // FORCE SCARED, FOR TESTING
        if (Application.isEditor && currentState != eState.SCARED && Input.GetKeyUp(KeyCode.Alpha1))
        {
            // Releasing key 1 in the editor scares the animal without removing the bark
            // subscription. A later bark then returns early because the state is already SCARED.
            animAnimal.CrossFade(animScaredTurn, 0.1f);
            currentState = eState.SCARED;
        }

        switch (currentState)
        {
            case eState.OFF_SCREEN:
                // World z is compared with viewDistance. ActivateAnimal leaves OFF_SCREEN, so this
                // runs once per enable.
                if (animalContainer.position.z < viewDistance)
                {
                    // first display the acorn
                    ActivateAnimal();
                }

                // The check runs only while OFF_SCREEN. With a positive viewDistance, 2.5 times it
                // is larger, so this test passes before activation does.
                if (specialAbilityDistance != 0.0f)
                {
                    if (animalContainer.position.z < specialAbilityDistance)
                    {
                        GameMenuRight.instance.OnShowSpecialAbilityGui();
                        specialAbilityDistance = 0.0f;
                    }
                }
                break;

            case eState.IDLE:
                // do nothing
                break;

            case eState.RUN_TO_ACORN:

                // snap the acorn down on the ground
                SnapToGround(acornContainer);
                // The yaw is set again after snapping, so the acorn keeps its side's fixed
                // rotation.
                acornContainer.localRotation = Quaternion.Euler(acornRotation);

                // find local dir to acorn, project onto forward
                Vector3 dirToAcorn = acornContainer.position - animalContainer.position;

                // A squared distance of 0.04 means 0.2 units: beyond that the animal keeps moving,
                // and within it the animal has arrived.
                if (dirToAcorn.sqrMagnitude > 0.04f)
                {
                    dirToAcorn.Normalize();

                    // The step is speedNormal times the frame time: at 3.5 units per second and
                    // 0.02 seconds, that is 0.07 units.
                    animalContainer.position += dirToAcorn * (speedNormal * Time.deltaTime);
                    if (!SnapToGround(animalContainer))
                        animalContainer.position = new Vector3(animalContainer.position.x, acornContainer.position.y, animalContainer.position.z);
                }
                else
                {
                    // The acorn is hidden as the take clip starts, so it appears to be picked up.
                    acornContainer.gameObject.SetActive(false);
                    currentState = eState.PICK_UP_ACORN;
                    animAnimal.CrossFade(animTakeAcorn, 0.1f);
                }
                break;

            case eState.PICK_UP_ACORN:
                // PICK_UP_ACORN waits for the take clip to end. An animal that started on the left
                // looks right, and one that started on the right looks left.
                if (!animAnimal.isPlaying)
                {
                    if (locationStart == eLeftMidRight.LEFT)
                        animAnimal.CrossFade(animLookRight, 0.1f);
                    else
                        animAnimal.CrossFade(animLookLeft, 0.1f);
                    currentState = eState.LOOK;
                }
                break;

            case eState.LOOK:
                // After the look clip ends, the matching look idle clip holds the animal in
                // LOOK_IDLE until an event changes the state.
                if (!animAnimal.isPlaying)
                {
                    if (locationStart == eLeftMidRight.LEFT)
                        animAnimal.CrossFade(animLookRightIdle, 0.1f);
                    else
                        animAnimal.CrossFade(animLookLeftIdle, 0.1f);
                    currentState = eState.LOOK_IDLE;
                }
                break;

            case eState.LOOK_IDLE:
                // do nothing
                break;

            case eState.SCARED:

                // The scared run starts only once the turn clip has finished.
                if (!animAnimal.isPlaying)
                    animAnimal.CrossFade(animScaredRun, 0.1f);

                // snap the acorn down on the ground
                SnapToGround(acornContainer);
                acornContainer.localRotation = Quaternion.Euler(acornRotation);

                // A fleeing animal heads back to the start point it came from.
                Transform tempTargetStart;
                if (locationStart == eLeftMidRight.LEFT)
                    tempTargetStart = targetStartLeft;
                else
                    tempTargetStart = targetStartRight;

                // find local dir to target, project onto forward
                Vector3 dirToTarget = tempTargetStart.position - animalContainer.position;

                // Within 0.2 units of the start point the animal stops moving but stays SCARED.
                if (dirToTarget.sqrMagnitude > 0.04f)
                {
                    dirToTarget.Normalize();

                    // If no Platform is found below, the animal is held at the acorn's height
                    // instead of being snapped to ground.
                    animalContainer.position += dirToTarget * (speedScared * Time.deltaTime);
                    if (!SnapToGround(animalContainer))
                        animalContainer.position = new Vector3(animalContainer.position.x, acornContainer.position.y, animalContainer.position.z);
                }
                break;

            case eState.DEAD:
                // do nothing
                break;
        }
    }

    //--------------------------------------------------------------------------------------------
    private void ActivateAnimal()
    {
        // Changing the state before playing means Update calls this only once, and Play starts the
        // clip without a blend.
        currentState = eState.RUN_TO_ACORN;
        animAnimal.Play(animRunToAcorn);
    }

    //--------------------------------------------------------------------------------------------
    private bool SnapToGround(Transform obj)
    {
        // The ray starts 20 units above obj and runs down without limit, against the Platform
        // layer only. Ground more than 20 units above obj is missed.
        RaycastHit hit;
        Vector3 pos = obj.position + new Vector3(0.0f, 20.0f, 0.0f);

        // On a hit, obj moves to the hit point and the method returns true. On a miss, obj is left
        // in place and the method returns false.
        if (Physics.Raycast(pos, -Vector3.up, out hit, Mathf.Infinity, 1 << platformLayer))
        {
            obj.position = hit.point;
            return true;
        }

        return false;
    }

}
