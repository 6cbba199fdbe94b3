using UnityEngine;

/// <summary>
/// The run's figures: the distance run (passed on to the GameManager as it grows) and the
/// obstacles hit since the last continue.
/// </summary>
public class DataManager : MonoBehaviour
{
	public static DataManager instance = null;

	private float distance = 0;
	private int reportedDistance = 0;
	private int collisionCount = 0;

	private void Awake()
	{
		instance = this;
	}

	public void reset()
	{
		distance = 0;
		reportedDistance = 0;
		collisionCount = 0;
	}

	/// <summary>
	/// The generator adds each move of the course; every whole unit more is reported.
	/// </summary>
	public void addToDistance(float amount)
	{
		distance += amount;

		int wholeDistance = (int)distance;
		if (wholeDistance != reportedDistance)
		{
			reportedDistance = wholeDistance;
			if (GameManager.instance != null)
			{
				GameManager.instance.OnUpdateDistance(wholeDistance);
			}
		}
	}

	/// <summary>
	/// The distance run, in whole units unless asked for the exact figure.
	/// </summary>
	public float getDistance(bool exact)
	{
		if (exact)
		{
			return distance;
		}
		return Mathf.Floor(distance);
	}

	public void obstacleCollision()
	{
		collisionCount++;
	}

	public int getCollisionCount()
	{
		return collisionCount;
	}

	public void ResetCollisions()
	{
		collisionCount = 0;
	}
}
