/*
 * Plays one assigned clip per method as a one-shot on this object's AudioSource. Overlapping
 * sounds can layer instead of cutting each other off, and each method is independent, so they can
 * be called in any order.
 */
using UnityEngine;

public class AnimationAudioShopKeeper : MonoBehaviour
{
	public AudioClip clipAhHuh;

	public AudioClip clipSleep;

	public AudioClip clipAwake;

	public AudioClip clipGesture;

	public AudioClip clipHmm;

	public AudioClip clipLaugh;

	public AudioClip clipCahChing;

	public AudioClip clipScratch;

	public void PlayAhHuh()
	{
		// The AudioSource must be on this same GameObject; it is looked up again on every call.
		base.GetComponent<AudioSource>().PlayOneShot(this.clipAhHuh);
	}

	public void PlaySleep()
	{
		base.GetComponent<AudioSource>().PlayOneShot(this.clipSleep);
	}

	public void PlayAwake()
	{
		base.GetComponent<AudioSource>().PlayOneShot(this.clipAwake);
	}

	public void PlayGesture()
	{
		base.GetComponent<AudioSource>().PlayOneShot(this.clipGesture);
	}

	public void PlayHmm()
	{
		base.GetComponent<AudioSource>().PlayOneShot(this.clipHmm);
	}

	public void PlayLaugh()
	{
		base.GetComponent<AudioSource>().PlayOneShot(this.clipLaugh);
	}

	public void PlayCahChing()
	{
		base.GetComponent<AudioSource>().PlayOneShot(this.clipCahChing);
	}

	public void PlayScratch()
	{
		base.GetComponent<AudioSource>().PlayOneShot(this.clipScratch);
	}
}
