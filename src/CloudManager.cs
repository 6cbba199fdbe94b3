/*
 * Runs the cloud set for the current game stage. StartStageTransition chooses the next set and may
 * hide the current one. Update counts down any transition, swaps in the next set, moves visible
 * clouds at a tenth of the player's forward speed and respawns clouds that pass z 0. It also turns
 * each cloud so its forward is opposite the camera's forward, and eases the whole group toward a
 * set height above the ground found by a downward raycast. Start calls Init on every cloud before
 * any set is used.
 */
using UnityEngine;

public class CloudManager : MonoBehaviour
{

	public Cloud[] cloudsStage01;
	public Cloud[] cloudsStage03;
	public Cloud[] cloudsStage04;
	public Cloud[] cloudsStage05;

	PlayerController_EMS playerController;

	public float targetCloudHeight = 5;


	private eGameStage currentStage = eGameStage.NULL;

	private Transform thisTransform;
	private int platformLayer;
	private float currentTargetY;
	
	/// <summary>
	/// Stays true until the next Show, so the first showing after a game start uses the shorter 1
	/// to 2 second delay.
	/// </summary>
	private bool isStartOfGame = false;
	private Cloud[] currentClouds;
	private Cloud[] nextClouds;
	private float timer;
	private bool isTransitionActive;
	private float ySmoothStep = 0.1f;
	

	public static CloudManager instance = null;


	public void Show()
	{
		if (currentClouds != null && currentClouds.Length > 0){
			foreach(Cloud cloud in currentClouds)
			{
				cloud.Show(isStartOfGame);
			}
		}

		isStartOfGame = false;
	}

	public void Reset()
	{
		// This is the same position Start uses, so a reset group begins at height 2 before the
		// raycast adjusts it.
		thisTransform.position = new Vector3(0f, 2f, 0f);
		
		isTransitionActive = false;
		timer = 0f;
		
		if (currentClouds != null && currentClouds.Length > 0){
			foreach(Cloud cloud in currentClouds){
				cloud.Reset();
			}
		}
	}

	public void StartStageTransition(eGameStage stage, float transDuration)
	{
		currentStage = stage;
		isStartOfGame = false;

		switch (currentStage)
		{
		// START and NULL go back to the first set with no timed transition; isStartOfGame makes
		// the next Show use the short start delay.
		case eGameStage.START:
		case eGameStage.NULL:
		{
			currentClouds = cloudsStage01;
			nextClouds = null;
			timer = 0;
			isStartOfGame = true;
			break;
		}
		case eGameStage.STAGE_01:
		{
			// This loops over currentClouds, so an earlier START or NULL call must already have
			// filled it.
			foreach(Cloud cloud in currentClouds)
			{
				cloud.Hide();
			}
			
			nextClouds = currentClouds;
			isTransitionActive = false;
			timer = 0;
			break;		
		}
		// STAGE_02 does not hide the current clouds; they keep running until the timer ends and
		// the cloudsStage03 set replaces them.
		case eGameStage.STAGE_02:
		{
			nextClouds = cloudsStage03;
			isTransitionActive = true;
			timer = transDuration;
			break;
		}
		case eGameStage.STAGE_03:
		{
			foreach(Cloud cloud in currentClouds)
			{
				cloud.Hide();
			}
			
			nextClouds = cloudsStage04;
			isTransitionActive = true;
			timer = transDuration;
			break;
		}
		case eGameStage.STAGE_04:
		{
			foreach(Cloud cloud in currentClouds)
			{
				cloud.Hide();
			}

			nextClouds = cloudsStage05;
			isTransitionActive = true;
			timer = transDuration;
			break;
		}
		}
	}

	public void transitionHeight(float amount) 
	{
		Vector3 cloudPos = thisTransform.position;
		cloudPos.y -= amount;
		thisTransform.position = cloudPos;

		currentTargetY -= amount;
	}
	
	void Awake() 
	{
		instance = this;
		thisTransform = transform;

		// A bitmask of three layers used as the raycast filter, so only colliders on those layers
		// count as ground.
		platformLayer = (1 << LayerMask.NameToLayer("Platform")) | (1 << LayerMask.NameToLayer("PlatformJump")) | (1 << LayerMask.NameToLayer("Floor"));
	}
	
	void Start()
	{
		playerController = PlayerController_EMS.instance;

		thisTransform.position = new Vector3(0f, 2f, 0f);
		foreach(Cloud cloud in cloudsStage01)
		{
			cloud.Init();
		}

		foreach(Cloud cloud in cloudsStage03)
		{
			cloud.Init();
		}

		foreach(Cloud cloud in cloudsStage04)
		{
			cloud.Init();
		}

		foreach(Cloud cloud in cloudsStage05)
		{
			cloud.Init();
		}

		isStartOfGame = true;
	}

	void Update()
	{
		if (currentClouds == null || currentClouds.Length == 0)
			return;

		foreach(Cloud cloud in currentClouds)
		{
			cloud.Update();
		}
		
		if (isTransitionActive){
			timer -= Time.deltaTime;
			
			if (timer <= 0f){
				currentClouds = nextClouds;
				nextClouds = null;
				isTransitionActive = false;
				timer = 0f;

				foreach(Cloud cloud in currentClouds)
				{
					cloud.Show(false);
				}
			}
		}
		else {
			if (GameManager.instance.IsGameActive){
				// Example: a forward speed of 20 moves each visible cloud 2 units toward z 0 this
				// frame; when Move reports z below 0, the cloud is reset.
				float cloudSpeed = (playerController.ForwardSpeed() * 0.1f);

				foreach(Cloud cloud in currentClouds)
				{
					if (!cloud.IsHidden){
						if (cloud.Move(cloudSpeed)){
							cloud.Reset();
						}
					}
					else {
						// Hidden clouds are re-armed only while no next set is queued.
						if (nextClouds == null){
							cloud.Show(isStartOfGame);
						}
					}
				}
			}
		}

		bool isHit = false;
		foreach(Cloud cloud in currentClouds)
		{
			cloud.cloud.forward = -CameraController.instance.ThisCamera.transform.forward;
		}

		float height = 0;
		RaycastHit hit;
		// Example: with targetCloudHeight 5 and ground hit at y 1, the target is y 6; SmoothStep
		// with t 0.1 covers about 2.8% of the gap, so the group eases toward the target over many
		// frames, and x and z are pinned to 0.
		if(Physics.Raycast (thisTransform.position, -Vector3.up, out hit, Mathf.Infinity, platformLayer))
		{
			if(hit.distance != targetCloudHeight)
			{
				isHit = true;
				currentTargetY = hit.point.y + targetCloudHeight;
				height = Mathf.SmoothStep(thisTransform.position.y, currentTargetY, ySmoothStep);
			}
		}

		if(isHit) {
			thisTransform.position = new Vector3 (0, height, 0);
		}
	}
}
