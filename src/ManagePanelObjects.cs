/*
 * Hides every object in panelObjects on Awake and shows them all again delayActivationBy seconds
 * after Start.
 */
using UnityEngine;

public class ManagePanelObjects : MonoBehaviour
{
	public GameObject[] panelObjects;
	public float delayActivationBy = 1.5f;
	
	void Awake()
	{
		for(int i=0;i<panelObjects.Length;i++)
		{
			panelObjects[i].SetActive(false);
		}
	}
	// Use this for initialization
	void Start()
	{
		// Invoke finds the method by its name string, so renaming ActivateObjects stops the
		// delayed call.
		Invoke("ActivateObjects", delayActivationBy);
	}
	
	private void ActivateObjects()
	{
		for(int i=0;i<panelObjects.Length;i++)
		{
			panelObjects[i].SetActive(true);
		}
	}
}
