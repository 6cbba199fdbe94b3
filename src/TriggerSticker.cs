/*
 * A sticker pickup trigger. The first Player-layer entry after each enable plays the Hit animation
 * and particles, reports the sticker to GameManager and plays a sound, and before that the Idle
 * animation pauses and resumes with the game's pause event.
 */
using UnityEngine;

public class TriggerSticker : MonoBehaviour
{
    public Animation parentAnimation;
    public ParticleSystem patricle;

    private int playerLayer;
    private bool isStickerCollected;

    #region Private Methods
    private void Awake()
    {
        playerLayer = LayerMask.NameToLayer("Player");
    }

    private void OnEnable()
    {
        // The flag is reset on each enable and the pause handler lives only between OnEnable and
        // OnDisable.
        isStickerCollected = false;
        GameManager.instance.onPauseGame += OnPauseGameEvent;
    }

    private void OnDisable()
    {
        GameManager.instance.onPauseGame -= OnPauseGameEvent;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!isStickerCollected && other.gameObject.layer == playerLayer)
        {
            isStickerCollected = true;
            parentAnimation.Play("Hit");
            patricle.Play();
            GameManager.instance.OnStickerCollected();
            if (SoundFXManager.instance != null)
            {
                SoundFXManager.instance.PlaySound("StickerHit");
            }
        }
    }

    private void OnPauseGameEvent(bool isPaused)
    {
        // Once collected, Idle speed is not touched, because Play("Hit") has stopped Idle.
        if(!isStickerCollected)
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
