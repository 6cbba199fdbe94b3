/*
 * Starts a paper plane flight each time the distance passed in goes more than another 500 units
 * past the last interval, picking one of two plane Animations at random. Once a flight has
 * started, and until Reset, Update keeps this object's transform a fixed height above whatever
 * Platform, PlatformJump or Floor collider lies below it. transitionHeight shifts the position and
 * the target height by the same amount. Start and Reset return the interval counter and flags to
 * zero.
 */
using UnityEngine;

public class PaperPlaneManager : MonoBehaviour
{
	private const int DISTANCE_INTERVAL = 500;
	
	public static PaperPlaneManager instance = null;
	
	public float defaultPlaneHeight = 5.0f;

	public Animation animPlane01;
	public Animation animPlane02;

	public MeshRenderer planeTrail01;
	public MeshRenderer planeTrail02;

	private Transform thisTransform;
	
	private Animation currentAnimation;
	
	private int platformLayer;
	
	private float currentTargetY;
	private float ySmoothStep = 0.1f;
	
	private int intervalStart;
	
	private bool isPlaneActive;
	private bool isPaused;
	
	
	public void OnPlayAnimation(int distance) 
	{
		// The test is strictly greater and the start moves by one interval per flight. With
		// intervalStart 0, distance 500 does nothing, while 501 starts a flight and sets
		// intervalStart to 500. A jump to 1600 would start a second flight on the next call,
		// because 1600 - 500 = 1100 > 500.
		if (distance - intervalStart > DISTANCE_INTERVAL) 
		{
			intervalStart += DISTANCE_INTERVAL;
			
			// Integer Random.Range excludes the maximum and returns 0 to 99, so each plane is
			// chosen half the time.
			if (Random.Range(0, 100) < 50) 
			{
				animPlane01.Play("Fly");
				
				currentAnimation = animPlane01;
			}
			else 
			{
				animPlane02.Play("Fly");
				
				currentAnimation = animPlane02;
			}
			
			isPlaneActive = true;
		}
	}
	
	public void Reset() 
	{
		intervalStart = 0;
		isPlaneActive = false;
		isPaused = false;
		
		currentAnimation = null;
		
		animPlane02.Play("Dummy");
		animPlane01.Play("Dummy");
	}
	
	public void transitionHeight(float amount)
	{
		Vector3 position = thisTransform.position;
		position.y -= amount;
		thisTransform.position = position;

		// Moving the target along with the position keeps both in the same shifted frame, so
		// Update does not pull the plane back.
		currentTargetY -= amount;
	}
	
	private void Awake() 
	{
		instance = this;

		thisTransform = transform;

		// Bit mask of the three layers, so the downward raycast ignores everything else.
		platformLayer = (1 << LayerMask.NameToLayer("Platform") |
						1 << LayerMask.NameToLayer("PlatformJump") |
						1 << LayerMask.NameToLayer("Floor"));
	}
	
	private void Start()
	{
		intervalStart = 0;
		isPlaneActive = false;
		isPaused = false;
		
		currentAnimation = null;

		animPlane02.Play("Dummy");
		animPlane01.Play("Dummy");
		
		// Trails are shown only at quality levels above 2.
		if (QualitySettings.GetQualityLevel() <= 2)
		{
			planeTrail01.enabled = false;
			planeTrail02.enabled = false;
		}
		else
		{
			planeTrail01.enabled = true;
			planeTrail02.enabled = true;
		}
	}
	
	private void Update()
	{
		if (isPaused)
			return;
			
		if (isPlaneActive)
		{
			bool doYUpdate = false;
			float yPosition = 0.0f;
			
			RaycastHit hitRay;
			if (Physics.Raycast(thisTransform.position, -Vector3.up, out hitRay, Mathf.Infinity, platformLayer)) 
			{
				// Example: the plane is at y 12 and the floor at y 5, so the distance is 7 and the
				// target is 5 + 5 = 10. SmoothStep with t 0.1 eases to 0.028 of the way, giving y
				// 11.944.
				if (hitRay.distance != defaultPlaneHeight) 
				{
					doYUpdate = true;
					
					currentTargetY = hitRay.point.y + defaultPlaneHeight;
				
					yPosition = Mathf.SmoothStep(thisTransform.position.y, currentTargetY, ySmoothStep);
				}
			}
			
			if (doYUpdate) 
			{
				// Only y is kept; x and z are set to 0 on each update.
				thisTransform.position = new Vector3(0.0f, yPosition, 0.0f);
			}
		}
	}
	
	private void OnPauseGameEvent(bool paused)
	{
		isPaused = paused;

		// Before any flight there is no clip to pause, but isPaused is still recorded.
		if (currentAnimation == null)
			return;

		if (isPaused)
		{
			// pause plane animation
			currentAnimation["Fly"].speed = 0.0f;
		}
		else
		{
			// resume animation
			currentAnimation["Fly"].speed = 1.0f;
		}
	}
}
