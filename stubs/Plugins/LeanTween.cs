// Stand-in for the LeanTween tweening plug-in: moveLocal and scale tweens of a GameObject's
// transform, with ease, ping-pong loops, repeats and estimated (unscaled) time, and cancel by id.
// A hidden "~LeanTween" object, made on first use, moves every running tween once a frame.
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
	linear,
	easeOutQuad
}

public class LTDescr
{
	internal enum Kind
	{
		MoveLocal,
		Scale
	}

	public int id;

	internal GameObject target;
	internal Kind kind;
	internal Vector3 from;
	internal Vector3 to;
	internal float duration;
	internal float passed;
	internal bool started;
	internal bool done;
	internal LeanTweenType ease = LeanTweenType.linear;
	internal bool pingPong;
	// Out-and-back trips left for a ping-pong tween; below zero, forever.
	internal int loops = -1;
	internal bool useEstimatedTime;

	public LTDescr setEase(LeanTweenType easeType)
	{
		ease = easeType;
		return this;
	}

	public LTDescr setLoopPingPong()
	{
		pingPong = true;
		return this;
	}

	public LTDescr setRepeat(int repeat)
	{
		loops = repeat;
		return this;
	}

	public LTDescr setUseEstimatedTime(bool useEstimated)
	{
		useEstimatedTime = useEstimated;
		return this;
	}

	internal Vector3 Current
	{
		get { return kind == Kind.MoveLocal ? target.transform.localPosition : target.transform.localScale; }
		set
		{
			if (kind == Kind.MoveLocal)
			{
				target.transform.localPosition = value;
			}
			else
			{
				target.transform.localScale = value;
			}
		}
	}

	internal void Step(float dt)
	{
		if (target == null)
		{
			done = true;
			return;
		}
		if (!started)
		{
			// The tween starts from where the object is when it first runs.
			started = true;
			from = Current;
		}
		passed += dt;
		if (!pingPong)
		{
			if (duration <= 0f || passed >= duration)
			{
				Current = to;
				done = true;
				return;
			}
			Current = Lerp(passed / duration);
			return;
		}
		float trip = duration * 2f;
		if (duration <= 0f)
		{
			Current = from;
			done = true;
			return;
		}
		while (passed >= trip)
		{
			passed -= trip;
			if (loops > 0 && --loops == 0)
			{
				Current = from;
				done = true;
				return;
			}
		}
		float t = passed < duration ? passed / duration : (trip - passed) / duration;
		Current = Lerp(t);
	}

	Vector3 Lerp(float t)
	{
		if (ease == LeanTweenType.easeOutQuad)
		{
			t = -t * (t - 2f);
		}
		return from + (to - from) * t;
	}
}

public class LeanTween : MonoBehaviour
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static LeanTween runner;
	static int nextId;

	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
	{
		return Add(gameObject, LTDescr.Kind.MoveLocal, to, time);
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		return Add(gameObject, LTDescr.Kind.Scale, to, time);
	}

	/// <summary>Stops the tween of that id on that object, where it stands.</summary>
	public static void cancel(GameObject gameObject, int id)
	{
		foreach (LTDescr d in tweens)
		{
			if (d.id == id && d.target == gameObject)
			{
				d.done = true;
			}
		}
		tweens.RemoveAll(t => t.done);
	}

	static LTDescr Add(GameObject gameObject, LTDescr.Kind kind, Vector3 to, float time)
	{
		if (runner == null)
		{
			// A fresh engine has dropped the old runner, and with it the tweens it moved.
			tweens.Clear();
			GameObject go = new GameObject("~LeanTween");
			DontDestroyOnLoad(go);
			runner = go.AddComponent<LeanTween>();
		}
		LTDescr d = new LTDescr();
		d.id = nextId++;
		d.target = gameObject;
		d.kind = kind;
		d.to = to;
		d.duration = time;
		tweens.Add(d);
		return d;
	}

	void Update()
	{
		if (runner != this)
		{
			return;
		}
		foreach (LTDescr d in tweens.ToArray())
		{
			if (!d.done)
			{
				d.Step(d.useEstimatedTime ? Time.unscaledDeltaTime : Time.deltaTime);
			}
		}
		tweens.RemoveAll(t => t.done);
	}
}
