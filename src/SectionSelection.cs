using UnityEngine;

/// <summary>
/// The course's sections, one a stage: sectionList.values[i] runs from its startDistance to its
/// endDistance (the last one may run on without end).
/// </summary>
public class SectionSelection : MonoBehaviour
{
	public static SectionSelection instance = null;

	public DistanceValueList sectionList;

	private void Awake()
	{
		instance = this;
		sectionList.init();
	}

	/// <summary>
	/// The index of the section holding that distance; past the last section, the last one.
	/// </summary>
	public int getSection(float distance)
	{
		for (int i = 0; i < sectionList.values.Count; i++)
		{
			if (sectionList.values[i].withinDistance(distance))
			{
				return i;
			}
		}
		return sectionList.values.Count - 1;
	}
}
