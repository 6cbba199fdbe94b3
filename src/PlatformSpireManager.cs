/*
 * On every enable, hides each child tagged Spire that Awake found, then picks one SpireSet at
 * random and shows its spires at their stored local positions. Awake scans the children only once,
 * so children tagged later are not hidden.
 */
using UnityEngine;
using System.Collections.Generic;



[System.Serializable]
public sealed class SpireData
{
	public GameObject spire;
	public Vector3 localPosition = Vector3.zero;
}

[System.Serializable]
public sealed class SpireSet
{
	public SpireData[] spires;
}


public class PlatformSpireManager : MonoBehaviour
{
	public SpireSet[] spireSets;
	
	private List<GameObject> spirePrefabs = new List<GameObject>();
	
	private void Awake()
	{		
		foreach (Transform child in transform)
		{
			if (child.tag == "Spire")
			{
				spirePrefabs.Add(child.gameObject);
			}
		}
	}
	
	private void OnEnable()
	{
		// Integer Range excludes the upper bound, so the index runs from 0 to Length - 1.
		int selectedIdx = Random.Range(0, spireSets.Length);
		
		foreach (GameObject spire in spirePrefabs)
		{
			spire.SetActive(false);
		}
		
		foreach (SpireData spire in spireSets[selectedIdx].spires)
		{
			spire.spire.transform.localPosition = spire.localPosition;
			spire.spire.SetActive(true);
		}
	}
}
