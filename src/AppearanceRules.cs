using UnityEngine;

/// <summary>
/// Where a prefab may be laid: anywhere here. Subclasses add their own rules.
/// </summary>
public class AppearanceRules : MonoBehaviour
{
	protected InfiniteObjectHistory infiniteObjectHistory;
	protected InfiniteObject thisInfiniteObject;

	public virtual void init(InfiniteObjectHistory history)
	{
		infiniteObjectHistory = history;
		thisInfiniteObject = GetComponent<InfiniteObject>();
	}

	/// <summary>
	/// The generator names each prefab of a list with its index there.
	/// </summary>
	public virtual void assignIndexToObject(InfiniteObject infiniteObject, int index)
	{
	}

	public virtual bool canSpawnObject(float distance, ObjectSpawnData spawnData)
	{
		return true;
	}
}
