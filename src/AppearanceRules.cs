using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Where a prefab may be laid: only in the listed sections of SectionSelection (any section when
/// the list is empty). Subclasses add their own rules.
/// </summary>
public class AppearanceRules : MonoBehaviour
{
	public List<int> sections = new List<int>();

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
		if (sections.Count == 0)
		{
			return true;
		}
		return sections.Contains(SectionSelection.instance.getSection(distance));
	}
}
