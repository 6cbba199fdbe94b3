// Stand-in for Unity's legacy Animation: clips by name with a length, states that advance with
// time and stop at the end unless they loop. Nothing is animated.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public class AnimationClip : Object
	{
		float clipLength;

		public WrapMode wrapMode;

		/// <summary>A clip of that name lasting that many seconds (the host's way to make one).</summary>
		public AnimationClip(string name, float length)
		{
			this.name = name;
			clipLength = length;
		}

		public float length
		{
			get { return clipLength; }
		}
	}

	[Serializable]
	public class AnimationState
	{
		internal Animation owner;
		internal bool playing;
		string stateName;
		AnimationClip stateClip;

		public float speed = 1f;
		public float time;
		public WrapMode wrapMode;

		AnimationState()
		{
		}

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			this.owner = owner;
			stateClip = clip;
			stateName = name;
			wrapMode = clip.wrapMode;
		}

		public string name
		{
			get { return stateName; }
		}

		public AnimationClip clip
		{
			get { return stateClip; }
		}

		public float length
		{
			get { return stateClip.length; }
		}

		public bool enabled
		{
			get { return playing; }
			set { playing = value; }
		}

		internal void Advance(float dt)
		{
			time += dt * speed;
			WrapMode mode = wrapMode != WrapMode.Default ? wrapMode : owner.wrapMode;
			if (mode == WrapMode.Loop || mode == WrapMode.PingPong)
			{
				return;
			}
			if (time >= length || time < 0f)
			{
				if (mode == WrapMode.ClampForever)
				{
					time = Mathf.Clamp(time, 0f, length);
					return;
				}
				playing = false;
				time = 0f;
			}
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		int seenActiveBy;
		bool calledSinceStep;

		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;

		public AnimationState this[string name]
		{
			get { return Find(name); }
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in states)
				{
					if (s.playing)
					{
						return true;
					}
				}
				return false;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState old = Find(newName);
			if (old != null)
			{
				states.Remove(old);
			}
			states.Add(new AnimationState(this, clip, newName));
		}

		public bool Play()
		{
			if (clip == null)
			{
				calledSinceStep = true;
				return false;
			}
			AnimationState s = states.Find(x => x.clip == clip) ?? Find(clip.name);
			if (s == null)
			{
				AddClip(clip, clip.name);
			}
			return Play(s != null ? s.name : clip.name);
		}

		public bool Play(string animation)
		{
			calledSinceStep = true;
			AnimationState s = Find(animation);
			if (s == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			StopOthers(s);
			s.playing = true;
			return true;
		}

		/// <summary>
		/// fadeLength is ignored in this stub: the named state plays at once and every other state
		/// stops and rewinds. Unity instead blends from the current states to the new one over
		/// fadeLength seconds.
		/// </summary>
		public void CrossFade(string animation, float fadeLength)
		{
			calledSinceStep = true;
			AnimationState s = Find(animation);
			if (s == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return;
			}
			StopOthers(s);
			s.playing = true;
		}

		public void Stop()
		{
			calledSinceStep = true;
			StopOthers(null);
		}

		public void Rewind(string name)
		{
			calledSinceStep = true;
			AnimationState s = Find(name);
			if (s != null)
			{
				s.time = 0f;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return new List<AnimationState>(states).GetEnumerator();
		}

		AnimationState Find(string name)
		{
			return states.Find(x => x.name == name);
		}

		void StopOthers(AnimationState keep)
		{
			foreach (AnimationState s in states)
			{
				if (s != keep)
				{
					s.playing = false;
					s.time = 0f;
				}
			}
		}

		// Once a frame: plays the default clip when the component comes on (unless a script already
		// chose what to play), stops everything when it goes off, and advances the playing states.
		internal static void Step(float dt)
		{
			foreach (Animation a in Object.AllLive<Animation>())
			{
				bool active = a.isActiveAndEnabled;
				bool wasActive = a.seenActiveBy == a.GetInstanceID();
				if (active && !wasActive && a.playAutomatically && a.clip != null && !a.calledSinceStep)
				{
					a.Play();
				}
				else if (!active && wasActive)
				{
					a.StopOthers(null);
				}
				a.seenActiveBy = active ? a.GetInstanceID() : 0;
				a.calledSinceStep = false;
				if (!active)
				{
					continue;
				}
				foreach (AnimationState s in a.states)
				{
					if (s.playing)
					{
						s.Advance(dt);
					}
				}
			}
		}
	}
}
