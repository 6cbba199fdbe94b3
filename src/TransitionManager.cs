using System;
using UnityEngine;

/// <summary>
/// Fades the screen out (to black) or in over a number of seconds and raises the matching event
/// when the fade ends. Nothing is drawn here.
/// </summary>
public class TransitionManager : MonoBehaviour
{
	public enum eTransitionType
	{
		TT_FADEIN,
		TT_FADEOUT
	}

	public static TransitionManager instance = null;

	public static event Action OnFadeInCompletedEvent;
	public static event Action OnFadeOutCompletedEvent;

	private bool isTransitionActive = false;
	private eTransitionType transitionType = eTransitionType.TT_FADEIN;
	private float transitionTime = 0.0f;
	private float transitionTimer = 0.0f;

	private void Awake()
	{
		instance = this;
	}

	public void StartTransition(eTransitionType type, float seconds)
	{
		transitionType = type;
		transitionTime = seconds;
		transitionTimer = 0.0f;
		isTransitionActive = true;
	}

	private void Update()
	{
		if (!isTransitionActive)
		{
			return;
		}

		transitionTimer += Time.deltaTime;
		if (transitionTimer < transitionTime)
		{
			return;
		}

		isTransitionActive = false;
		if (transitionType == eTransitionType.TT_FADEIN)
		{
			if (OnFadeInCompletedEvent != null)
			{
				OnFadeInCompletedEvent();
			}
		}
		else
		{
			if (OnFadeOutCompletedEvent != null)
			{
				OnFadeOutCompletedEvent();
			}
		}
	}
}
