/*
 * A stage-transition trigger that, on Player-layer entry, reports its stage to
 * PlatformTransitionManager and the player, and in KID mode manages a bonus-leaves object. The
 * bonus turns on once GameManager's collected feathers reach the per-stage maximum. That count is
 * checked at enable, through a static GameManager event, and again on entry. Once the bonus is on,
 * entering the trigger shows it in the menu and plays a sound.
 */
using UnityEngine;

public class TriggerTransitionManager : MonoBehaviour
{
    public eGameStage stage;
    public GameObject bonusLeaves;

    private bool isBonusActive;

    #region Private Methods
    private void OnEnable()
    {
        if (bonusLeaves != null)
        {
            bonusLeaves.SetActive(false);
        }
        isBonusActive = false;
        // If the feather goal is already met, the bonus activates at once. Otherwise the handler
        // waits on the static event and removes itself when that event fires.
        if (GameManager.instance.GameMode == eGameMode.KID)
        {
            if (GameManager.instance.NumFeathersCollected >= GameManager.instance.MaxFeathersPerStage)
            {
                OnActivateBonusLeavesEvent();
            }
            else 
            {
                GameManager.ActivateBonusLeavesEvent += OnActivateBonusLeavesEvent;
            }
        }
    }

    private void OnDisable()
    {
        if (GameManager.instance.GameMode == eGameMode.KID)
        {
            // Removing a handler that is not subscribed does nothing, so this line is harmless
            // after the handler has already removed itself.
            GameManager.ActivateBonusLeavesEvent -= OnActivateBonusLeavesEvent;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // With no PlatformTransitionManager, entries are ignored entirely, the bonus included.
        if (PlatformTransitionManager.instance != null)
        {
            if (other.gameObject.layer == LayerMask.NameToLayer("Player"))
            {
                PlatformTransitionManager.instance.OnTriggerHit(stage);
                PlayerController_EMS.instance.OnStageTransitionEvent();

                if (GameManager.instance.GameMode == eGameMode.KID)
                {
                    if (bonusLeaves != null)
                    {
                        // This re-check catches a goal that was met without the event reaching
                        // this object.
                        if (!isBonusActive && GameManager.instance.NumFeathersCollected >= GameManager.instance.MaxFeathersPerStage)
                        {
                            OnActivateBonusLeavesEvent();
                        }

                        if (isBonusActive)
                        {
                            GameMenuMid.instance.OnTransitionBonusOnEvent();
                            if (SoundFXManager.instance != null)
                            {
                                SoundFXManager.instance.PlaySound("TransitionLeafBonus");
                            }
                        }
                    }
                }
            }
        }
    }

    private void OnActivateBonusLeavesEvent()
    {
        if(bonusLeaves != null)
        {
            isBonusActive = true;
            bonusLeaves.SetActive(true);
            // Unsubscribing makes activation happen once per enable. With bonusLeaves null,
            // nothing changes and isBonusActive stays false.
            GameManager.ActivateBonusLeavesEvent -= OnActivateBonusLeavesEvent;
        }
    }
    #endregion
}
