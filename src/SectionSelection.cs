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
}
