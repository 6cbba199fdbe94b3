/*
 * Awake adds two AudioSources to this object, one for overlapping one-shots and one that loops.
 * Clips are looked up by name and cached. Update stops the loop once sound is turned off or a fade
 * has run down, and each stop resets the volume to full.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sound effects by name, one-shot or looped. Nothing plays while sound is off.
/// Character sounds are named after the selected character, e.g. "BOYJump".
/// </summary>
public class SoundFXManager : MonoBehaviour
{
	public static SoundFXManager instance = null;

	/// <summary>
	/// The fade takes deltaTime divided by 1.0 off the volume each frame, so from 1 it reaches 0 in
	/// about a second, about 0.0167 a frame at 60 fps.
	/// </summary>
	private const float FADE_OUT_TIME = 1.0f;
	// Clips are blank, one second long.
	private const int CLIP_SAMPLES = 44100;

	private AudioSource soundSource = null;
	private AudioSource loopedSource = null;
	private bool isFadingOut = false;
	private Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

	private void Awake()
	{
		instance = this;
		soundSource = gameObject.AddComponent<AudioSource>();
		loopedSource = gameObject.AddComponent<AudioSource>();
		loopedSource.loop = true;
	}

	private void Update()
	{
		// One-shots already started are left to finish; only the loop is cut.
		if (!PlayerManager.SoundOn && loopedSource.isPlaying)
		{
			StopSoundLooped();
		}

		if (isFadingOut)
		{
			loopedSource.volume -= Time.deltaTime / FADE_OUT_TIME;
			if (loopedSource.volume <= 0.0f)
			{
				StopSoundLooped();
			}
		}
	}

	public void PlaySound(string soundName)
	{
		if (!PlayerManager.SoundOn)
		{
			return;
		}
		soundSource.PlayOneShot(GetClip(soundName));
	}

	public void PlaySoundLooped(string soundName)
	{
		if (!PlayerManager.SoundOn)
		{
			return;
		}
		isFadingOut = false;
		loopedSource.clip = GetClip(soundName);
		// Full volume, together with the fade flag cleared above, keeps a fade in progress from
		// carrying into the new loop.
		loopedSource.volume = 1.0f;
		loopedSource.Play();
	}

	public void StopSoundLooped()
	{
		isFadingOut = false;
		loopedSource.Stop();
		loopedSource.volume = 1.0f;
	}

	public void FadeSoundOut()
	{
		// Nothing fades unless the loop is playing, so Update never lowers the volume of an idle
		// source.
		if (loopedSource.isPlaying)
		{
			isFadingOut = true;
		}
	}

	public void PlayAnimalAngry(eAnimal animal)
	{
		PlaySound(animal.ToString() + "Angry");
	}

	public void PlayCharacterSound(string soundName)
	{
		// A missing key gives 0, which is BOY; an index outside the enum is named by its number,
		// so 9 gives "9Jump".
		eCharacter character = (eCharacter)PlayerPrefsWrapper.GetInt("MainMenu_SelectedCharacter", 0);
		PlaySound(character.ToString() + soundName);
	}

	public void PlayCharacterSpecialAbility()
	{
		PlayCharacterSound("SpecialAbility");
	}

	public void PlayCharacterTrick()
	{
		PlayCharacterSound("Trick");
	}

	public void PlayCharacterSlide()
	{
		PlayCharacterSound("Slide");
	}

	public void PlayCharacterFall()
	{
		PlayCharacterSound("Fall");
	}

	public void PlayCharacterCelebrate()
	{
		PlayCharacterSound("Celebrate");
	}

	public void PlayCharacterLose()
	{
		PlayCharacterSound("Lose");
	}

	public void PlayCharacterHit()
	{
		PlayCharacterSound("Hit");
	}

	public void PlayObstacleHit()
	{
		PlaySound("ObstacleHit");
	}

	private AudioClip GetClip(string soundName)
	{
		AudioClip clip;
		if (!clips.TryGetValue(soundName, out clip))
		{
			clip = AudioClip.Create(soundName, CLIP_SAMPLES, 1, CLIP_SAMPLES, false);
			clips[soundName] = clip;
		}
		return clip;
	}
}
