/*
 * Plays this object's AudioSource clip whenever PlaySplash is called.
 */
using UnityEngine;

public class AnimationAudioFish : MonoBehaviour
{
	public void PlaySplash()
	{
		base.GetComponent<AudioSource>().Play();
	}
}
