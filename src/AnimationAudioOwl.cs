/*
 * Plays this object's AudioSource clip whenever PlayHoot is called.
 */
using UnityEngine;

public class AnimationAudioOwl : MonoBehaviour
{
	public void PlayHoot()
	{
		base.GetComponent<AudioSource>().Play();
	}
}
