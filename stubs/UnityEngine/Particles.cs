// Stand-in for Unity's ParticleSystem: the play state and settings are kept; no particles exist.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		bool playing;

		public bool enableEmission = true;
		public int maxParticles = 1000;

		public bool isPlaying
		{
			get { return playing; }
		}

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				p.playing = true;
			}
		}

		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				p.playing = false;
			}
		}

		public void Pause(bool withChildren = true)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				p.playing = false;
			}
		}

		/// <summary>
		/// Clear does nothing here; in Unity it removes the system's live particles.
		/// </summary>
		public void Clear(bool withChildren = true)
		{
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}
	}
}
