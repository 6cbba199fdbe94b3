using UnityEngine;

/// <summary>
/// Background music of the run: the in-game track while running, the game-over track behind the
/// results screen. Nothing plays while music is off.
/// </summary>
public class AudioManager : MonoBehaviour
{
	public static AudioManager instance = null;

	// Clips are blank, one minute long.
	private const int CLIP_SAMPLES = 44100 * 60;

	private AudioSource musicSource = null;
	private AudioClip gameMusic = null;
	private AudioClip gameOverMusic = null;

	private void Awake()
	{
		instance = this;
		musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.loop = true;
		gameMusic = AudioClip.Create("GameMusic", CLIP_SAMPLES, 1, 44100, false);
		gameOverMusic = AudioClip.Create("GameOverMusic", CLIP_SAMPLES, 1, 44100, false);
	}

	/// <summary>
	/// Plays or stops the music. isGameOver picks the game-over track instead of the in-game one;
	/// fromStart starts the track again even if it is already playing.
	/// </summary>
	public void playBackgroundMusic(bool play, bool isGameOver = false, bool fromStart = false)
	{
		if (!play)
		{
			musicSource.Stop();
			return;
		}

		AudioClip track = isGameOver ? gameOverMusic : gameMusic;
		if (musicSource.clip != track)
		{
			musicSource.clip = track;
			fromStart = true;
		}

		if (!PlayerManager.MusicOn)
		{
			musicSource.Stop();
			return;
		}

		if (fromStart || !musicSource.isPlaying)
		{
			musicSource.Play();
		}
	}
}
