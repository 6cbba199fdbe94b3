/*
 * Plays the assigned "ah huh" or chime clip as a one-shot on this object's AudioSource.
 */
using UnityEngine;

public class AnimationAudioShopKeeperPaperClip : MonoBehaviour
{
	public AudioClip clipAhHuh;

	public AudioClip clipChime;

	public void PlayAhHuh()
	{
		base.GetComponent<AudioSource>().PlayOneShot(this.clipAhHuh);
	}

	public void PlayChime()
	{
		base.GetComponent<AudioSource>().PlayOneShot(this.clipChime);
	}
}
