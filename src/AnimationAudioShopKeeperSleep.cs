/*
 * Plays clipSleep as a one-shot on this object's AudioSource.
 */
using UnityEngine;

public class AnimationAudioShopKeeperSleep : MonoBehaviour
{
	public AudioClip clipSleep;

	public void PlaySleep()
	{
		base.GetComponent<AudioSource>().PlayOneShot(this.clipSleep);
	}
}
