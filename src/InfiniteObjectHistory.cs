using System;

/// <summary>
/// What the generator laid last: the prefab index of the last object of each type.
/// </summary>
public class InfiniteObjectHistory
{
	private int[] lastLocalIndex = new int[Enum.GetValues(typeof(ObjectType)).Length];

	public InfiniteObjectHistory()
	{
		reset();
	}

	public void reset()
	{
		for (int i = 0; i < lastLocalIndex.Length; i++)
		{
			lastLocalIndex[i] = -1;
		}
	}

	public void objectSpawned(ObjectType type, int localIndex)
	{
		lastLocalIndex[(int)type] = localIndex;
	}

	/// <summary>
	/// -1 until an object of that type is laid.
	/// </summary>
	public int getLastLocalIndex(ObjectType type)
	{
		return lastLocalIndex[(int)type];
	}
}
