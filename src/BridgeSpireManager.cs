/*
 * Places at most one randomly chosen pooled prefab at the node once this object comes within
 * viewDistance on z and the pool has finished loading. Each time the object is enabled, the roll
 * starts again, and when it is disabled the placed item goes back under the pool and is hidden.
 */
using System;
using UnityEngine;

public class BridgeSpireManager : MonoBehaviour
{
	public GameObject[] prefabs;

	public Transform node;

	public int viewDistance = 30;

	public int probability = 100;

	private Transform thisTransform;

	private GameObject currentItem;

	private bool isInitialised;

	private CFX_SpawnSystem objectPool;

	private void Awake()
	{
		this.thisTransform = base.gameObject.transform;
		this.isInitialised = false;
	}

	private void OnEnable()
	{
		// Clearing the flag lets a re-enabled object roll for a new item.
		this.isInitialised = false;
		this.objectPool = CFX_SpawnSystem.instance;
	}

	private void OnDisable()
	{
		if (this.currentItem != null)
		{
			if (this.objectPool != null)
			{
				// The item is detached from this object before deactivation, so it isn't switched
				// off along with it and can be handed out again by the pool.
				this.currentItem.transform.parent = this.objectPool.transform;
			}
			else
			{
				this.currentItem.transform.parent = null;
			}
			this.currentItem.transform.position = new Vector3(0f, 0f, -10f);
			this.currentItem.SetActive(false);
		}
	}

	private void Update()
	{
		// The z check means spawning happens only once this object has moved within viewDistance
		// of the origin.
		if (!this.isInitialised && CFX_SpawnSystem.AllObjectsLoaded && this.thisTransform.position.z < this.viewDistance)
		{
			this.Init();
		}
	}

	private void Init()
	{
		this.probability = Mathf.Clamp(this.probability, 0, 100);
		// A percent chance: 100 always places a prefab and 0 never does.
		if (UnityEngine.Random.Range(0, 100) >= this.probability)
		{
			this.currentItem = null;
			this.isInitialised = true;
			return;
		}
		// Random.Range with int bounds excludes the upper bound, so every prefab entry is equally
		// likely.
		this.currentItem = CFX_SpawnSystem.GetNextObject(this.prefabs[UnityEngine.Random.Range(0, this.prefabs.Length)], false);
		this.currentItem.transform.parent = this.node;
		this.currentItem.transform.localPosition = Vector3.zero;
		this.currentItem.transform.localRotation = Quaternion.identity;
		// Activates the item and all of its children after they are parented under the node.
		InfiniteRunnerStarterPackUtility.ActiveRecursively(this.currentItem.transform, true);
		this.isInitialised = true;
	}

	private void OnDrawGizmos()
	{
		if (this.node != null)
		{
			// Editor markers: a cyan cube at this object, an orange cube at the node, and a line
			// joining them.
			Gizmos.color = new Color(0f, 1f, 1f, 0.5f);
			Gizmos.DrawCube(base.gameObject.transform.position, new Vector3(0.35f, 0.35f, 0.35f));
			Gizmos.color = new Color(1f, 0.5f, 0f, 0.5f);
			Gizmos.DrawCube(this.node.position, new Vector3(0.25f, 0.25f, 0.25f));
			Gizmos.DrawLine(base.gameObject.transform.position, this.node.position);
		}
	}
}
