using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lays the course out ahead of the player and moves it toward them. Platforms go end to end (a
/// stage transition where each section of SectionSelection ends), with scenery beside them and
/// maybe a collidable on one of their slots; each prefab is picked by its appearance rules and
/// probability at that distance. Objects left behind go back to a pool to be used again.
/// </summary>
public class InfiniteObjectGenerator : MonoBehaviour
{
	public static InfiniteObjectGenerator instance = null;

	// The x the player steers to; input and the player's controller move it.
	public float slotDistance = 0;

	// How far ahead of the player the course is laid, and how far behind it is taken away.
	public float horizon = 150;
	public float removeDistance = 20;

	// The x of each slot across a platform (bit i of a slot mask is slotPositions[i]).
	public float[] slotPositions = { -2.5f, 0, 2.5f };
	// The x of the scenery on each side of the course.
	public float sceneOffset = 12;

	public InfiniteObject[] platforms;
	public InfiniteObject[] scenes;
	public CollidableObject[] collidables;
	// stageTransitions[i] is laid where section i ends.
	public InfiniteObject[] stageTransitions;
	// Laid in order at the start of a run instead of picked platforms (the tutorial's when it is on).
	public InfiniteObject[] startupObjects;
	public InfiniteObject[] tutorialObjects;

	private class PlacedObject
	{
		public InfiniteObject prefab;
		public InfiniteObject copy;
	}

	private Transform course;
	private List<PlacedObject> placedObjects = new List<PlacedObject>();
	private Dictionary<InfiniteObject, Stack<InfiniteObject>> pool = new Dictionary<InfiniteObject, Stack<InfiniteObject>>();
	private InfiniteObjectHistory history = new InfiniteObjectHistory();

	// How far the course has moved since the run began, and the course distance where the next
	// platform starts (the player stands at course distance totalDistance).
	private float totalDistance = 0;
	private float nextPlatformDistance = 0;
	private int nextSection = 0;

	private void Awake()
	{
		instance = this;

		course = new GameObject("Course").transform;
		course.parent = transform;
		course.localPosition = Vector3.zero;

		initPrefabs(platforms);
		initPrefabs(scenes);
		initPrefabs(collidables);
		initPrefabs(stageTransitions);
		initPrefabs(startupObjects);
		initPrefabs(tutorialObjects);

		nextPlatformDistance = -removeDistance;
	}

	private void Start()
	{
		if (!showStartupObjects(GameManager.instance.IsTutorialActive))
		{
			spawnObjectRun(false);
		}
		readyFromReset();
	}

	#region Public functions

	public void startGame()
	{
		slotDistance = PlayerController_EMS.instance.Position.x;
	}

	/// <summary>
	/// Takes the whole course away and starts again from distance 0.
	/// </summary>
	public void reset()
	{
		foreach (PlacedObject placed in placedObjects)
		{
			recycle(placed);
		}
		placedObjects.Clear();

		totalDistance = 0;
		nextPlatformDistance = -removeDistance;
		nextSection = 0;
		course.localPosition = Vector3.zero;
		history.reset();
		slotDistance = 0;
	}

	/// <summary>
	/// Lays the startup objects (the tutorial's when asked) from the start of the course; false
	/// when there are none.
	/// </summary>
	public bool showStartupObjects(bool tutorial)
	{
		InfiniteObject[] objects = tutorial ? tutorialObjects : startupObjects;
		if (objects == null || objects.Length == 0)
		{
			return false;
		}

		for (int i = 0; i < objects.Length; i++)
		{
			placePlatform(objects[i], false);
		}
		return true;
	}

	/// <summary>
	/// Lays platforms (with their scenery, and collidables when asked) until the course reaches
	/// the horizon.
	/// </summary>
	public void spawnObjectRun(bool withCollidables)
	{
		while (nextPlatformDistance - totalDistance < horizon)
		{
			InfiniteObject stageTransition = stageTransitionDue();
			if (stageTransition != null)
			{
				placePlatform(stageTransition, false);
				continue;
			}

			int index = pickObject(platforms, nextPlatformDistance, false);
			if (index < 0)
			{
				index = 0;
			}
			placePlatform(platforms[index], withCollidables);
		}
	}

	/// <summary>
	/// After a reset and the startup objects: the rest of the course up to the horizon.
	/// </summary>
	public void readyFromReset()
	{
		spawnObjectRun(false);
	}

	/// <summary>
	/// Moves the course distance units toward the player, takes away what is left behind, counts
	/// the distance run and lays more ahead.
	/// </summary>
	public void moveObjects(float distance)
	{
		totalDistance += distance;
		course.localPosition = new Vector3(0, 0, -totalDistance);

		for (int i = placedObjects.Count - 1; i >= 0; i--)
		{
			PlacedObject placed = placedObjects[i];
			if (placed.copy == null || placed.copy.transform.localPosition.z + placed.copy.length < totalDistance - removeDistance)
			{
				recycle(placed);
				placedObjects.RemoveAt(i);
			}
		}

		if (DataManager.instance != null)
		{
			DataManager.instance.addToDistance(distance);
		}

		spawnObjectRun(true);
	}

	#endregion

	#region Private functions

	private void initPrefabs(InfiniteObject[] prefabs)
	{
		if (prefabs == null)
		{
			return;
		}

		foreach (InfiniteObject prefab in prefabs)
		{
			prefab.init();

			AppearanceRules rules = prefab.GetComponent<AppearanceRules>();
			if (rules != null)
			{
				rules.init(history);
				if (platforms != null)
				{
					for (int i = 0; i < platforms.Length; i++)
					{
						rules.assignIndexToObject(platforms[i], i);
					}
				}
			}

			AppearanceProbability probability = prefab.GetComponent<AppearanceProbability>();
			if (probability != null)
			{
				probability.init();
			}
		}
	}

	private int allSlots
	{
		get { return (1 << slotPositions.Length) - 1; }
	}

	/// <summary>
	/// The stage transition of the next section once the course has reached that section's end.
	/// </summary>
	private InfiniteObject stageTransitionDue()
	{
		if (SectionSelection.instance == null || stageTransitions == null)
		{
			return null;
		}

		List<DistanceSpeedValue> sections = SectionSelection.instance.sectionList.values;
		if (nextSection >= sections.Count || nextSection >= stageTransitions.Length)
		{
			return null;
		}

		DistanceSpeedValue section = sections[nextSection];
		if (!section.useEndDistance || nextPlatformDistance < section.endDistance)
		{
			return null;
		}

		return stageTransitions[nextSection++];
	}

	/// <summary>
	/// A prefab index picked at random, weighted by each allowed prefab's probability at that
	/// distance (1 without an AppearanceProbability); -1 when none may appear. With chance set, the
	/// probabilities are also the chance that one appears at all (their sum, at most 1).
	/// </summary>
	private int pickObject(InfiniteObject[] prefabs, float distance, bool chance)
	{
		if (prefabs == null || prefabs.Length == 0)
		{
			return -1;
		}

		ObjectSpawnData spawnData = new ObjectSpawnData(allSlots);
		float[] weights = new float[prefabs.Length];
		float total = 0;
		for (int i = 0; i < prefabs.Length; i++)
		{
			AppearanceRules rules = prefabs[i].GetComponent<AppearanceRules>();
			if (rules != null && !rules.canSpawnObject(distance, spawnData))
			{
				continue;
			}

			AppearanceProbability probability = prefabs[i].GetComponent<AppearanceProbability>();
			weights[i] = probability != null ? probability.getProbability(distance) : 1;
			total += weights[i];
		}

		if (total <= 0 || (chance && Random.value >= total))
		{
			return -1;
		}

		float pick = Random.value * total;
		int last = -1;
		for (int i = 0; i < prefabs.Length; i++)
		{
			if (weights[i] <= 0)
			{
				continue;
			}
			if (pick < weights[i])
			{
				return i;
			}
			pick -= weights[i];
			last = i;
		}
		return last;
	}

	private void placePlatform(InfiniteObject prefab, bool withCollidables)
	{
		float distance = nextPlatformDistance;

		place(prefab, new Vector3(0, 0, distance));
		history.objectSpawned(ObjectType.Platform, System.Array.IndexOf(platforms, prefab));
		nextPlatformDistance += prefab.length;

		spawnScenery(distance);

		if (withCollidables)
		{
			spawnCollidable(distance, prefab.length);
		}
	}

	private void spawnScenery(float distance)
	{
		for (int side = -1; side <= 1; side += 2)
		{
			int index = pickObject(scenes, distance, true);
			if (index < 0)
			{
				continue;
			}
			place(scenes[index], new Vector3(side * sceneOffset, 0, distance));
			history.objectSpawned(ObjectType.Scene, index);
		}
	}

	/// <summary>
	/// Maybe a collidable half way along the platform, in a slot both it and the platform allow.
	/// </summary>
	private void spawnCollidable(float distance, float platformLength)
	{
		int index = pickObject(collidables, distance, true);
		if (index < 0)
		{
			return;
		}

		int mask = allSlots & collidables[index].getSlotPositionsMask();
		List<int> slots = new List<int>();
		for (int i = 0; i < slotPositions.Length; i++)
		{
			if ((mask & (1 << i)) != 0)
			{
				slots.Add(i);
			}
		}

		int slot = slots[Random.Range(0, slots.Count)];
		place(collidables[index], new Vector3(slotPositions[slot], 0, distance + platformLength * 0.5f));
	}

	private InfiniteObject place(InfiniteObject prefab, Vector3 localPosition)
	{
		InfiniteObject copy;
		Stack<InfiniteObject> unused;
		if (pool.TryGetValue(prefab, out unused) && unused.Count > 0)
		{
			copy = unused.Pop();
			copy.transform.localPosition = localPosition;
			copy.gameObject.SetActive(true);
		}
		else
		{
			copy = (Instantiate(prefab.gameObject) as GameObject).GetComponent<InfiniteObject>();
			copy.transform.parent = course;
			copy.transform.localPosition = localPosition;
			copy.init();
		}

		PlacedObject placed = new PlacedObject();
		placed.prefab = prefab;
		placed.copy = copy;
		placedObjects.Add(placed);
		return copy;
	}

	private void recycle(PlacedObject placed)
	{
		if (placed.copy == null)
		{
			return;
		}

		placed.copy.gameObject.SetActive(false);

		Stack<InfiniteObject> unused;
		if (!pool.TryGetValue(placed.prefab, out unused))
		{
			unused = new Stack<InfiniteObject>();
			pool[placed.prefab] = unused;
		}
		unused.Push(placed.copy);
	}

	#endregion
}
