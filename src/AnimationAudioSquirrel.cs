/*
 * Plays this object's AudioSource clip whenever PlayChatter is called.
 */
using UnityEngine;

public class AnimationAudioSquirrel : MonoBehaviour
{
	public void PlayChatter()
	{
		base.GetComponent<AudioSource>().Play();
	}
}
