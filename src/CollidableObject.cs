using UnityEngine;

/// <summary>
/// An object placed on a platform's slots (the x positions the generator lists); it may stand in
/// any slot whose bit is set in slotPositionsMask.
/// </summary>
public class CollidableObject : InfiniteObject
{
	public int slotPositionsMask = ~0;

	public virtual void Awake()
	{
		thisTransform = transform;
	}

	public int getSlotPositionsMask()
	{
		return slotPositionsMask;
	}

	/// <summary>
	/// Taken off the course; the generator reuses it once the course has moved past.
	/// </summary>
	public void deactivate()
	{
		gameObject.SetActive(false);
	}
}
