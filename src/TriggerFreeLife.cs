/*
 * A free-life pickup trigger. The first Player-layer entry after each enable plays the Hit
 * animation and particles, notifies GameManager and plays a sound. Until then, the Idle animation
 * freezes and resumes with the game's pause event.
 */
using UnityEngine;

public class TriggerFreeLife : MonoBehaviour
{
    public Animation parentAnimation;
    public ParticleSystem patricle;

    private int playerLayer;
    private bool isFreeLifeCollected;

    #region Private Methods
    private void Awake()
    {
        playerLayer = LayerMask.NameToLayer("Player");
    }

    private void OnEnable()
    {
        // The flag is cleared on every enable, so the pickup can be collected again after
        // reactivation.
        isFreeLifeCollected = false;
        // The handler is added here and removed in OnDisable, so it only runs while the object is
        // active.
        GameManager.instance.onPauseGame += OnPauseGameEvent;
    }

    private void OnDisable()
    {
        GameManager.instance.onPauseGame -= OnPauseGameEvent;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!isFreeLifeCollected && other.gameObject.layer == playerLayer)
        {
            isFreeLifeCollected = true;
            parentAnimation.Play("Hit");
            patricle.Play();
            GameManager.instance.OnFreeLifeCollected();
			Debug.Log("OnFreeLifeCollected");
			if (SoundFXManager.instance != null)
            {
                SoundFXManager.instance.PlaySound("StickerHit");
            }
        }
    }

    private void OnPauseGameEvent(bool isPaused)
    {
        // After collection, Idle speed is left alone, since Play("Hit") has already stopped Idle.
        if (!isFreeLifeCollected)
        {
            if (isPaused)
            {
                parentAnimation["Idle"].speed = 0;
            }
            else
            {
                parentAnimation["Idle"].speed = 1;
            }
        }
    }
    #endregion
}
