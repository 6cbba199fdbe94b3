using UnityEngine;

/// <summary>
/// Plays one music track at a time, by index (0 the menus, 1 the shop, 2 Halloween), fading it in
/// and out. Nothing plays while music is off; the track resumes when it is turned back on.
/// </summary>
public class MusicManager : MonoBehaviour
{
	public static MusicManager instance = null;

	private const float FADE_TIME = 1.0f;

	private AudioSource musicSource = null;
	private bool isMusicWanted = false;
	private float fadeDirection = 0.0f;

	private void Awake()
	{
		instance = this;
		musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.loop = true;
	}

	private void Update()
	{
		if (!PlayerManager.MusicOn)
		{
			if (musicSource.isPlaying)
			{
				musicSource.Stop();
			}
			return;
		}

		if (isMusicWanted && !musicSource.isPlaying)
		{
			musicSource.Play();
		}

		if (fadeDirection != 0.0f)
		{
			musicSource.volume = Mathf.Clamp01(musicSource.volume + fadeDirection * Time.deltaTime / FADE_TIME);
			if (fadeDirection > 0.0f && musicSource.volume >= 1.0f)
			{
				fadeDirection = 0.0f;
			}
			else if (fadeDirection < 0.0f && musicSource.volume <= 0.0f)
			{
				StopMusic();
			}
		}
	}

	public void PlayMusic(int track)
	{
		musicSource.clip = AudioClip.Create("Music" + track, 44100, 1, 44100, false);
		musicSource.volume = 1.0f;
		fadeDirection = 0.0f;
		isMusicWanted = true;
		if (PlayerManager.MusicOn)
		{
			musicSource.Play();
		}
	}

	public void FadeMusicIn()
	{
		musicSource.volume = 0.0f;
		fadeDirection = 1.0f;
	}

	public void FadeMusicOut()
	{
		if (isMusicWanted)
		{
			fadeDirection = -1.0f;
		}
	}

	public void StopMusic()
	{
		isMusicWanted = false;
		fadeDirection = 0.0f;
		musicSource.Stop();
	}
}
