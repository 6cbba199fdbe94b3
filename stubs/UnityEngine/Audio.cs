// Stand-in for Unity's audio: sources keep their play state and clip times; nothing is heard.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		float clipLength;

		AudioClip()
		{
		}

		public float length
		{
			get { return clipLength; }
		}

		/// <summary>A blank clip of that many samples at that frequency, as Unity's AudioClip.Create makes.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.clipLength = frequency > 0 ? (float)lengthSamples / frequency : 0f;
			return clip;
		}
	}

	public sealed class AudioSource : Behaviour
	{
		bool playing;
		float playEnd;
		float oneShotEnd;

		public AudioClip clip;
		public float volume = 1f;
		public bool loop;

		public bool isPlaying
		{
			get
			{
				if (!isActiveAndEnabled || (!loop && Time.time >= playEnd))
				{
					playing = false;
				}
				if (!isActiveAndEnabled)
				{
					oneShotEnd = 0f;
				}
				return playing || Time.time < oneShotEnd;
			}
		}

		public void Play()
		{
			if (clip == null || !isActiveAndEnabled)
			{
				return;
			}
			playing = true;
			playEnd = Time.time + clip.length;
		}

		public void PlayOneShot(AudioClip clip)
		{
			if (clip != null && isActiveAndEnabled)
			{
				oneShotEnd = Mathf.Max(oneShotEnd, Time.time + clip.length);
			}
		}

		public void Stop()
		{
			playing = false;
			oneShotEnd = 0f;
		}
	}
}
