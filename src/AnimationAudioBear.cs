/*
 * Plays this object's AudioSource clip whenever PlayRoar is called.
 */
using UnityEngine;

public class AnimationAudioBear : MonoBehaviour
{
	public void PlayRoar()
	{
		base.GetComponent<AudioSource>().Play();
	}
}
