/*
 * Extension methods that restart an AudioSource on a new clip and, in the coroutine versions,
 * follow it frame by frame to wait for its end or to ramp its volume. Every variant goes through
 * the plain playClip, which stops whatever was playing before swapping the clip. The IEnumerator
 * methods only run when passed to StartCoroutine, and they yield once per frame.
 */
using UnityEngine;
using System.Collections;

public static class AudioSourceExtensions
{
    public static void playClip(this AudioSource audioSource, AudioClip audioclip)
    {
        audioSource.Stop();
        audioSource.clip = audioclip;
        audioSource.Play();
    }

    public static IEnumerator playClip(this AudioSource audioSource, AudioClip audioclip, System.Action onComplete)
    {
        playClip(audioSource, audioclip);
        // The loop also ends early if other code stops or pauses the source. onComplete is called
        // without a null check, so it must be supplied.
        while (audioSource.isPlaying)
        {
            yield return null;
        }
        onComplete();
    }

    public static void playRandomClip(this AudioSource audioSource, AudioClip[] clips)
    {
        // The int overload of Random.Range excludes the upper bound, so index runs from 0 to
        // Length-1, and clips must hold at least one clip.
        int index = Random.Range(0, clips.Length);
        playClip(audioSource, clips[index]);
    }

    public static IEnumerator fadeOut(this AudioSource audioSource, AudioClip audioclip, float duration = 1f, System.Action onComplete = null)
    {
        // A zero or negative duration becomes one second, which also keeps the division below away
        // from zero.
        if (duration <= 0)
        {
            duration = 1f;
        }

        float startingVolume = audioSource.volume;
        // This starts the given clip and then fades it out. The clip stops and volume goes back
        // to its start value afterwards.
        playClip(audioSource, audioclip);

        while (audioSource.volume > 0f)
        {
            // Each frame removes that frame's share of the starting volume: with volume 0.8 and
            // duration 2, a 0.02 s frame lowers it by 0.008, reaching zero after about 2 s.
            audioSource.volume -= Time.deltaTime * startingVolume / duration;
            yield return null;
        }

        audioSource.Stop();
        audioSource.volume = startingVolume;
        if (onComplete != null)
        {
            onComplete();
        }
    }

    public static IEnumerator fadeIn(this AudioSource audioSource, AudioClip audioclip, float duration = 1f, System.Action onComplete = null)
    {
        if (duration <= 0)
        {
            duration = 1f;
        }

        // The current volume becomes the target. If it is already 0, the loop below never runs.
        float endVolume = audioSource.volume;
        audioSource.volume = 0f;

        playClip(audioSource, audioclip);

        while (audioSource.volume < endVolume)
        {
            audioSource.volume += Time.deltaTime * endVolume / duration;
            yield return null;
        }

        audioSource.volume = endVolume;
        if (onComplete != null)
        {
            onComplete();
        }
    }
}
