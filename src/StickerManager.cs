/*
 * Spawns pickups at a set of child nodes once the object comes within viewDistance along world z,
 * but only in normal game mode and only when GameManager allows a drop. The check runs at most
 * once per enable, because OnEnable clears the flag and Update sets it again whether or not a drop
 * happened. OnDisable destroys whatever was spawned, so each new enable starts with no pickups.
 */
using UnityEngine;
using System.Collections.Generic;

public class StickerManager : MonoBehaviour 
{
	public int				viewDistance = 90;
	
	public GameObject		pfbSticker;
	public GameObject		pfbFreeLife;
	public Transform[]		nodes;
	
	private Transform		thisTransform;
	private bool			isInitialised;

    private List<GameObject> items = new List<GameObject>();

    private bool isGameModeNormal = true;
		
	private void Awake()
	{
		thisTransform = gameObject.transform;
	}

	private void OnEnable() 
	{
		isInitialised = false;
	}

    private void Start()
    {
        if (GameManager.instance != null)
        {
            // The game mode is read only once, at Start, and Update relies on that value from then
            // on.
            isGameModeNormal = GameManager.instance.IsGameModeNormal();
        }
    }

    private void OnDisable()
	{
        if (items != null && items.Count > 0)
        {
            foreach (GameObject item in items)
            {
                if (item != null)
                {
                    Destroy(item);
                }
            }
            items.Clear();
        }
	}
	
	private void Update () 
	{
        if (!isGameModeNormal)
            return;

        if (!isInitialised)
        {
            if (thisTransform.position.z < viewDistance)
            {      
                if (GameManager.instance.IsStickerDropOk())
                {
                    Debug.Log("DROPPING STICKER");
                    Init();
                }
                
                // The flag is set even when the drop is refused, so a refused drop is not retried
                // until the object is enabled again.
                isInitialised = true;
            }
        }
    }
	
	private void Init()
	{
        // This only drops the references; OnDisable is where the spawned objects are destroyed.
        items.Clear();

		for(int i = 0; i < nodes.Length; i++)
		{
			// While the player holds a free life (IsFreeLifeAvailable) the sticker prefab is used,
			// otherwise the free-life prefab.
			GameObject sticker = Instantiate(GameManager.instance.IsFreeLifeAvailable ? pfbSticker : pfbFreeLife);
			sticker.transform.parent = nodes[i];
			// Each pickup sits exactly on its node and follows the node's movement, because the
			// node is its parent.
			sticker.transform.localPosition = Vector3.zero;
			sticker.transform.localRotation = Quaternion.identity;
			sticker.SetActive(true);
            items.Add(sticker);
		}
		
		isInitialised = true;
	}
	
	private void OnDrawGizmos()
	{
		if (null != nodes)
		{
			// Editor-only markers: a blue cube at this object, plus a red cube and a line for each
			// node.
			Gizmos.color = new Color(0f, 0f, 1f, 0.5f);
			Gizmos.DrawCube(gameObject.transform.position, new Vector3(0.35f,0.35f,0.35f));
			Gizmos.color = new Color(1f, 0f, 0f, 0.5f);
			
			if (nodes.Length > 0)
			{
				for(int i = 0; i < nodes.Length; i++)
				{
					Gizmos.DrawCube(nodes[i].position, new Vector3(0.25f,0.25f,0.25f));
					Gizmos.DrawLine(gameObject.transform.position, nodes[i].position);
				}
			}
		}
	}
}
