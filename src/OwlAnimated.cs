/*
 * An owl that flaps off-screen when enabled and lands on a branch once its world z falls below
 * viewDistance. It reacts only to the first trigger hit of each enable. A MID hit plays the impact
 * clip, counts an owl and calls OnUpdatePaperclipBonus(2), while a side hit plays a look or squawk
 * clip at random. The view distance is recalculated from the player speed 0.1 seconds after
 * enabling, with no random jitter.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]

public class OwlAnimated : MonoBehaviour
{
    /// <summary>
    /// Above speed 15, viewDistance becomes 80 + (speed - 15) * 8, so speed 20 gives 120.
    /// </summary>
    private const int MIN_VIEW_DISTANCE = 80;
    private const int MIN_SPEED = 15;

    public int viewDistance = 80;

    private Transform thisTransform;
    private Animation thisAnimation;

    private bool isInitialised;
    /// <summary>
    /// isInitialised gates the branch landing and isTriggerHit gates the trigger reaction. OnEnable
    /// clears both.
    /// </summary>
    private bool isTriggerHit;

    //--------------------------------------------------------------------------------------------
    public void OnTriggerHit(eLeftMidRight location)
    {
        // Only the first call per enable plays a clip and a sound. Later calls just set the flag
        // again.
        if (!isTriggerHit)
        {
            // play the animation for the trigger position
            switch (location)
            {
                case eLeftMidRight.LEFT:
                    // An even chance between the idle look and the squawk toward the side of the
                    // hit.
                    if (Random.Range(0, 100) < 50)
                        thisAnimation.Play("LookLeftIdle");
                    else
                        thisAnimation.Play("SquarkLeft");
                    break;

                case eLeftMidRight.MID:
                    // Only a MID hit changes the game counters.
                    thisAnimation.Play("Impact");
                    GameManager.instance.IncNumOwls();
                    GameManager.instance.OnUpdatePaperclipBonus(2);
                    break;

                case eLeftMidRight.RIGHT:
                    if (Random.Range(0, 100) < 50)
                        thisAnimation.Play("LookRightIdle");
                    else
                        thisAnimation.Play("SquarkRight");
                    break;
            }

            // The angry owl sound plays for every first hit, on any side.
            if (SoundFXManager.instance != null)
                SoundFXManager.instance.PlayAnimalAngry(eAnimal.OWL);
        }

        isTriggerHit = true;
    }

    //--------------------------------------------------------------------------------------------
    private void Awake()
    {
        // store transform references to save CPU when needed
        thisTransform = transform;

        // Get component references
        thisAnimation = gameObject.GetComponent<Animation>();
    }

    //--------------------------------------------------------------------------------------------
    private void OnEnable()
    {
        isInitialised = false;
        isTriggerHit = false;

        // FlapOffScreen plays until Init switches to BranchLanding.
        thisAnimation.Play("FlapOffScreen");

        Invoke("PostEnable", 0.1f);
    }

    //--------------------------------------------------------------------------------------------
    private void PostEnable()
    {
        //
        // recalculate the viewDistance based on the player speed
        if (PlayerController_EMS.instance != null)
        {
            int speed = (int)PlayerController_EMS.instance.ForwardSpeedTableValue();

            // At 15 or below, the current viewDistance is kept.
            if (speed > MIN_SPEED)
                viewDistance = MIN_VIEW_DISTANCE + ((speed - MIN_SPEED) * 8);
        }
    }

    //--------------------------------------------------------------------------------------------
    // Updates the owl
    private void Update()
    {
        if (!isInitialised)
        {
            // Landing happens once the owl's world z drops below viewDistance.
            if (thisTransform.position.z < viewDistance)
            {
                Init();
            }
        }
    }

    //--------------------------------------------------------------------------------------------
    // setup positions and play animation
    private void Init()
    {
        // Setting the flag here stops Update from calling Init again.
        isInitialised = true;
        thisAnimation.Play("BranchLanding");
    }
}
