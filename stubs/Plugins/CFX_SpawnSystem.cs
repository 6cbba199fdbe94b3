// Stand-in for the Cartoon FX spawn system (CFX_SpawnSystem): a pool of copies of prefabs, kept as
// children of the pool's object. GetNextObject hands out a copy that is not in use (inactive), or
// Instantiates a new one; a user gives a copy back by deactivating it.
using System.Collections.Generic;
using UnityEngine;

public class CFX_SpawnSystem : MonoBehaviour
{
	public static CFX_SpawnSystem instance;

	readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

	/// <summary>True once the pool is in the scene and ready to hand out objects.</summary>
	public static bool AllObjectsLoaded
	{
		get { return instance != null; }
	}

	void Awake()
	{
		instance = this;
	}

	public static GameObject GetNextObject(GameObject sourceObj, bool activateObject = true)
	{
		if (instance == null)
		{
			Debug.LogError("CFX_SpawnSystem: no spawn system in the scene");
			return null;
		}
		List<GameObject> pool;
		if (!instance.pools.TryGetValue(sourceObj, out pool))
		{
			pool = new List<GameObject>();
			instance.pools[sourceObj] = pool;
		}
		pool.RemoveAll(g => g == null);
		GameObject next = pool.Find(g => !g.activeSelf);
		if (next == null)
		{
			next = (GameObject)Instantiate(sourceObj);
			next.transform.parent = instance.transform;
			pool.Add(next);
		}
		next.SetActive(activateObject);
		return next;
	}
}
