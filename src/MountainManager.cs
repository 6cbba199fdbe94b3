/*
 * Spawns background mountains from the CFX_SpawnSystem pool during stages 2 and 3 and keeps its
 * own transform a set height above the ground. StartStageTransition decides per stage how many
 * prefabs may be used and whether spawning is allowed; stage 2 arms a timer whose expiry creates
 * the first batch, and after that each Mountain reaching its midpoint asks for the next one.
 * Mountains reaching their endpoint are deactivated and parented back under the pool. Pausing
 * reaches the mountains through a handler hooked onto GameManager's onPauseGame from stage 2.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MountainManager : MonoBehaviour {
	public static MountainManager instance = null;
	
	// mountains
	public GameObject[] mountainPrefabs;
	public MountainPath[] paths;
	
	// height tracking
	private Transform thisTransform;
	private CFX_SpawnSystem objectPool;
	private int platformLayer;
	private float targetHeight = 5.0f;
	private float currentTargetY;
	private float ySmoothStep = 0.1f;
	
	// game timers and pausing
	private float timer = 0.0f;
	private bool isTransitionActive = false;
	private PlayerController_EMS	playerController;
	private eGameStage currentStage = eGameStage.NULL;
	/// <summary>
	/// ignoreCreateMountains blocks CreateMountains for two seconds after each batch, so midpoint
	/// calls arriving in that window are dropped.
	/// </summary>
	private bool ignoreCreateMountains = false;
	private bool queueCreateMountains = false;			// when the level is trying to change phases, let's wait for the mountains we have to finish first
	private bool isPaused = false;
	
	// handling mountains
	private int numPrefabsAvailable = 0;					// currently - excludes the mountain that spawns out of player view pretty quick
	private int lastMountainType = -1;
	private List<GameObject> listMountains = new List<GameObject>(8);
	
	public void OnPathMidpointReached() {
		CreateMountains();
	}
	public void OnPathEndpointReached(GameObject mountain) {
		mountain.SetActive(false);
		mountain.transform.parent = objectPool.transform;

		if(listMountains != null && listMountains.Count > 0) {
			foreach(GameObject m in listMountains) {
				if(m == mountain) {
					// Breaking straight after Remove keeps the foreach from advancing over the
					// changed list, which would throw.
					listMountains.Remove(m);
					break;
				}
			}
			listMountains.TrimExcess();
		}
	}
	
	#region Public Functions
	public void Reset() {
		currentStage = eGameStage.NULL;
		isPaused = false;
		ignoreCreateMountains = false;
		queueCreateMountains = false;
		
		// destroy any mountains and reset
		if(listMountains != null && listMountains.Count > 0) {
			foreach(GameObject m in listMountains) {
				Mountain mtn = m.GetComponent<Mountain>();
				mtn.Hide();
				m.SetActive(false);
			}
			
			listMountains.Clear();
		}
		
		// remove hook in game manager for pause
		GameManager.instance.onPauseGame -= OnPauseGameEvent;
	}
	
	/// <summary>
	/// STAGE_03 and STAGE_05 change only the values listed for them, so the stage 2 flags and timer
	/// carry over.
	/// </summary>
	public void StartStageTransition(eGameStage stage, float transDuration) {
		if(mountainPrefabs.Length < 1)
			return;
		
		currentStage = stage;
		
		// transtions occur at stage 2 and stage 4
		switch(currentStage) {
			case eGameStage.START:
			case eGameStage.STAGE_01:
			case eGameStage.NULL: {
				isTransitionActive = false;
				ignoreCreateMountains = true;
				numPrefabsAvailable = 0;
				break;
			}
			case eGameStage.STAGE_02: {
				isTransitionActive = true;
				ignoreCreateMountains = false;
				numPrefabsAvailable = mountainPrefabs.Length;
				timer = transDuration;
				
				// add hook in game manager to pause and unpause the game context
				GameManager.instance.onPauseGame += OnPauseGameEvent;
				break;
			}
			case eGameStage.STAGE_03: {
				// Stage 3 picks only from the first Length - 1 prefabs, leaving the last one out.
				numPrefabsAvailable = mountainPrefabs.Length - 1;
				break;
			}
			case eGameStage.STAGE_04: {
				isTransitionActive = false;
				ignoreCreateMountains = true;
				numPrefabsAvailable = 0;
				break;
			}
			case eGameStage.STAGE_05: {
				GameManager.instance.onPauseGame -= OnPauseGameEvent;
				break;
			}
		}
	}
	
	public void transitionHeight(float amount) {
		Vector3 position = thisTransform.position;
		position.y -= amount;
		thisTransform.position = position;
		
		currentTargetY -= amount;
	}
	#endregion

	#region Unity Lifecycle
	void Awake() {
		instance = this;
		
		thisTransform = transform;
		platformLayer = (1 << LayerMask.NameToLayer("Platform")) | (1 << LayerMask.NameToLayer("PlatformJump")) | (1 <<  LayerMask.NameToLayer("Floor"));
	}
	
	void OnDisable() {
		// remove hook in game manager for pause
		if(GameManager.instance != null) {
			GameManager.instance.onPauseGame -= OnPauseGameEvent;
		}
	}
	
	// Use this for initialization
	void Start () {
		objectPool = CFX_SpawnSystem.instance;
		playerController = PlayerController_EMS.instance;
		ignoreCreateMountains = false;
		queueCreateMountains = false;
		isPaused = false;
	}
	
	// Update is called once per frame
	void Update () {
		if(isPaused)
			return;
		
		if(!GameManager.instance.IsGameActive)
			return;
		
		if(currentStage != eGameStage.STAGE_02 &&
			currentStage !=eGameStage.STAGE_03 &&
			currentStage != eGameStage.STAGE_04)
			return;
		
		if(mountainPrefabs == null || mountainPrefabs.Length == 0)
			return;
		
		// transitions between the default segment into the new ones
		if(isTransitionActive) {
			timer -= Time.deltaTime;
			if(timer <= 0.0f) {
				isTransitionActive = false;
				timer = 0.0f;
				CreateMountains();
			}
		}

		bool validHeight = false;
		float newHeight = 0.0f;
		
		RaycastHit hitY;
		// Raycasts down against the Platform, PlatformJump and Floor layers; SmoothStep with t 0.1
		// moves 2.8% of the gap per frame, so y 10 with a target of 5 becomes 9.86, and x and z
		// are forced to zero.
		if(Physics.Raycast(thisTransform.position, -Vector3.up, out hitY, Mathf.Infinity, platformLayer)) {
			if(hitY.distance != targetHeight) {
				validHeight = true;
				currentTargetY = hitY.point.y + targetHeight;
				newHeight = Mathf.SmoothStep(thisTransform.position.y, currentTargetY, ySmoothStep);
			}
		}
		
		if(validHeight) {
			thisTransform.position = new Vector3(0.0f, newHeight, 0.0f);	
		}
	}
	#endregion

	#region Private Functions
	/// <summary>
	/// Pushes the pause state to every tracked mountain; Update also returns early while paused.
	/// </summary>
	private void OnPauseGameEvent(bool pause) {
		isPaused = pause;
		foreach(GameObject m in listMountains) {
			Mountain mtn = m.GetComponent<Mountain>();
			mtn.Pause = isPaused;
		}
	}
	
	private void CreateMountains() {
		if(ignoreCreateMountains)
			return;
		if(queueCreateMountains)
			return;
		
		if(!GameManager.instance.IsGameActive)
			return;
		
		if(currentStage != eGameStage.STAGE_02 && currentStage !=eGameStage.STAGE_03)
			return;
		
		if(mountainPrefabs == null || mountainPrefabs.Length < 1)
			return;
		
		ignoreCreateMountains = true;
		
		// Random.Range with ints excludes the maximum, giving 0, 1 or 2 mountains; zero defers the
		// next attempt by ten seconds through queueCreateMountains.
		int randomMountains = Random.Range(0, 3);
		int pathIndex = Random.Range(0, 100) < 50 ? 0 : 1;
		int prefabIndex = -1;
		
		if(randomMountains == 0) {
			queueCreateMountains = true;
			StartCoroutine(QueueCreateMountains(10.0f));
		}
		else if(numPrefabsAvailable > 0) {
			for(int i = 0; i < randomMountains; i++) {		
				// Rerolls so consecutive mountains differ in prefab, unless only one prefab is
				// available.
				do {
					prefabIndex = Random.Range(0, numPrefabsAvailable);
				}while(prefabIndex == lastMountainType && numPrefabsAvailable > 1);

				GameObject m = CFX_SpawnSystem.GetNextObject(mountainPrefabs[prefabIndex], false);
				m.transform.parent = thisTransform;
				m.SetActive(true);
				
				Mountain mountain = m.GetComponent<Mountain>();
				mountain.Init(paths[pathIndex]);
				listMountains.Add(m);
				
				lastMountainType = prefabIndex;
				// A second mountain in the batch takes the other path, so paths needs at least two
				// entries.
				pathIndex = pathIndex == 0 ? 1 : 0;
			}
		}
		
		// Runs after every batch, including an empty one; the queue flag still blocks until the
		// ten-second coroutine clears both flags and retries.
		StartCoroutine(IgnoreCreateMountains(2.0f));
	}

	private IEnumerator IgnoreCreateMountains(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		
		ignoreCreateMountains = false;
	}
	
	private IEnumerator QueueCreateMountains(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		
		ignoreCreateMountains = false;
		queueCreateMountains = false;
		CreateMountains();
	}
	#endregion
}
