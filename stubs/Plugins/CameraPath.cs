// Stand-in for the Camera Path plug-in: CameraPathBezierAnimator moves its animation object along
// the path's points (straight between them) over pathTime seconds, forward in mode once or back
// from the end in mode reverse, and CameraPathEvent tells listeners when an animation finishes.
using System.Collections.Generic;
using UnityEngine;

public static class CameraPathEvent
{
	public delegate void Callback();

	public static string ANIMATION_FINISHED = "animationFinished";

	static readonly Dictionary<string, Callback> listeners = new Dictionary<string, Callback>();

	public static void AddListener(string eventType, Callback handler)
	{
		Callback current;
		listeners.TryGetValue(eventType, out current);
		listeners[eventType] = current + handler;
	}

	public static void RemoveListener(string eventType, Callback handler)
	{
		Callback current;
		if (listeners.TryGetValue(eventType, out current))
		{
			listeners[eventType] = current - handler;
		}
	}

	// Listeners on destroyed objects are dropped rather than called.
	public static void Broadcast(string eventType)
	{
		Callback current;
		if (!listeners.TryGetValue(eventType, out current) || current == null)
		{
			return;
		}
		foreach (Callback handler in current.GetInvocationList())
		{
			Object owner = handler.Target as Object;
			if (handler.Target is Object && owner == null)
			{
				RemoveListener(eventType, handler);
				continue;
			}
			handler();
		}
	}
}

public class CameraPathBezierAnimator : MonoBehaviour
{
	/// <summary>
	/// Only these two modes exist here; the plug-in's animator also has looping and ping-pong
	/// modes.
	/// </summary>
	public enum modes
	{
		once,
		reverse
	}

	public modes mode = modes.once;
	public bool playOnStart = true;
	public float pathTime = 10f;
	public Transform animationObject;
	public Transform[] points = new Transform[0];

	float percent;
	bool playing;

	public float percentage
	{
		get { return percent; }
	}

	void Start()
	{
		if (playOnStart)
		{
			Seek(mode == modes.reverse ? 1f : 0f);
			Play();
		}
	}

	public void Play()
	{
		playing = true;
	}

	public void Seek(float value)
	{
		percent = Mathf.Clamp01(value);
		UpdateAnimationObject();
	}

	void Update()
	{
		if (!playing)
		{
			return;
		}
		float step = Time.deltaTime / Mathf.Max(pathTime, 0.0001f);
		percent = Mathf.Clamp01(mode == modes.reverse ? percent - step : percent + step);
		UpdateAnimationObject();
		if ((mode == modes.reverse && percent <= 0f) || (mode != modes.reverse && percent >= 1f))
		{
			playing = false;
			CameraPathEvent.Broadcast(CameraPathEvent.ANIMATION_FINISHED);
		}
	}

	void UpdateAnimationObject()
	{
		if (animationObject == null || points.Length == 0)
		{
			return;
		}
		float along = percent * (points.Length - 1);
		int index = Mathf.Min((int)along, points.Length - 1);
		int next = Mathf.Min(index + 1, points.Length - 1);
		float t = along - index;
		animationObject.position = Vector3.Lerp(points[index].position, points[next].position, t);
		animationObject.rotation = Quaternion.Slerp(points[index].rotation, points[next].rotation, t);
	}
}
