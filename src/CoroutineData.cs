using UnityEngine;

/// <summary>
/// Timing of a coroutine that can be stopped and started again: what is left of its duration.
/// </summary>
public class CoroutineData
{
	public float startTime;
	public float duration;

	/// <summary>
	/// Takes the time run since startTime off the duration, so a restart waits only for the rest.
	/// </summary>
	public void calcuateNewDuration()
	{
		duration -= Time.time - startTime;
		if (duration < 0)
		{
			duration = 0;
		}
	}
}
