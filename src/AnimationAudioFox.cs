/*
 * Plays this object's AudioSource clip whenever PlaySniff is called.
 */
using UnityEngine;

public class AnimationAudioFox : MonoBehaviour
{
	public void PlaySniff()
	{
		base.GetComponent<AudioSource>().Play();
	}
}
