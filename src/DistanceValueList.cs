using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A distance-ordered list of DistanceSpeedValue ranges: the value at a distance comes from the
/// range holding that distance, 0 outside every range.
/// </summary>
[System.Serializable]
public class DistanceValueList
{
	public List<DistanceSpeedValue> values = new List<DistanceSpeedValue>();

	// Distances only grow during a run, so the search starts from the range found last.
	private int currentIndex = 0;

	public void init()
	{
		values = values.OrderBy(v => v.startDistance).ToList();
		currentIndex = 0;
	}

	public void reset()
	{
		currentIndex = 0;
	}

	public int count()
	{
		return values.Count;
	}

	public float getSpeed(float distance)
	{
		for (int i = currentIndex; i < values.Count; i++)
		{
			if (values[i].withinDistance(distance))
			{
				currentIndex = i;
				return values[i].getSpeed(distance);
			}
		}

		// A shorter distance than last time: look through the earlier ranges.
		for (int i = 0; i < currentIndex && i < values.Count; i++)
		{
			if (values[i].withinDistance(distance))
			{
				currentIndex = i;
				return values[i].getSpeed(distance);
			}
		}

		return 0;
	}
}
