using UnityEngine;

public class CameraController : MonoBehaviour 
{
	public static CameraController instance;

	private Camera thisCamera;
	public Camera ThisCamera
	{
		get { return thisCamera; }
	}
	public GameObject objLookAt;
	public Transform targetCountdownStart;
	public Vector3 inGamePosition;
	public Vector3 inGameRotation;
	public Vector3 inGameLookAt;
	public float targetLeftRight;
	public float targetSlopeDown;
	public float moveSpeed;
	public float rotationSpeed;
	public bool steadyHeight;

	public float shakeDuration;
	public float shakeIntensity;
	private bool isShaking = false;
	private float shakeStartTime;
	private float shakeDelta;
	private float currentShakeIntensity;

	private Quaternion targetRotation;

	private int platformLayer;
	private int hiddenPlatformLayer;

	private Transform thisTransform;
	private PlayerController_EMS playerController;

	private float pauseTime;

	// Velocity used for SmoothDamp
	private float velX; 
	private float velY;
	private float velZ;

	// Smoothness for the camera, smaller values are more responsive
	private const float xSmooth = 0.8f;
	private const float ySmooth = 0.25f;
	private float xSmoothStepHalf = 0.1f;
	private const float xSmoothStep = 0.2f;
	private const float ySmoothStep = 0.3f;



	private Vector3 defaultTarget = Vector3.zero;
	private Vector3 currentTarget = Vector3.zero;
	private Vector3 defaultLookAt = Vector3.zero;
	private float defaultCameraHeight;

	public Vector3 Position
	{
		get { return thisTransform.position; }
	}
	

	private eCamConfig currentCamConfig;
	private enum eCamConfig
	{
		ONE_POINT,
		TWO_POINT,
		THREE_POINT
	}

	// countdown 

	private bool isCountdownActive = false;



	// on platform

	bool isOnBridge = false;
	public bool IsOnBridge
	{
		get { return isOnBridge; }
		set { isOnBridge = value; }
	}



	public void reset()
	{
		isCountdownActive = false;
		isOnBridge = false;
		
		// gameOver stopped the pause events; the new run takes them again.
		GameManager.instance.onPauseGame += OnPauseGameEvent;

		thisTransform.position = defaultTarget;
		
		initWithPlayer(true);
	}
	
	
	
	private void Awake()
	{
		// Single shared instance. If several cameras wake, the last one to run Awake wins.
		instance = this;
		thisTransform = transform;
		thisCamera = gameObject.GetComponent<Camera>();
	}
	
	
	private void OnDestroy()
	{
		GameManager.instance.onPauseGame -= OnPauseGameEvent;
	}
	

	void Start ()
	{
		GameManager.instance.onPauseGame += OnPauseGameEvent;

		// These are bitmasks for raycasts, so any of the three layers counts as ground.
		platformLayer = (1 << LayerMask.NameToLayer("Platform")) | (1 << LayerMask.NameToLayer("PlatformJump")) | (1 << LayerMask.NameToLayer("Floor"));
		hiddenPlatformLayer = (1<< LayerMask.NameToLayer("HiddenPlatform"));

		isCountdownActive = false;
		isOnBridge = false;

		isShaking = false;
		// LateUpdate stays off until the player controller is found.
		this.enabled = false;

		// Delayed by 0.1s so the player controller instance is read after startup.
		Invoke("GetPlayerController", 0.1f);
	}

	void GetPlayerController()
	{
		playerController = PlayerController_EMS.instance;
		initWithPlayer(false);
	}

	void initWithPlayer( bool fromRestart  )
	{
		// A restart reuses the target and ground height worked out on the first init.
		if ( !fromRestart )
		{
			// The target sits at the player's x and is offset in y and z by inGamePosition.
			defaultTarget = ( playerController.Position ) + ( Vector3.forward * inGamePosition.z );
			defaultTarget = defaultTarget + new Vector3( 0, inGamePosition.y, 0 );
			
			// raycast to get current height of the camera from the platform
			RaycastHit hit;
			if ( Physics.Raycast( defaultTarget, -Vector3.up, out hit, Mathf.Infinity, platformLayer ) )
			{
				// This is the camera's height above the ground. Without a hit, the world y is used
				// instead.
				defaultCameraHeight = hit.distance;
			}
			else
			{
				defaultCameraHeight = defaultTarget.y;
			}
		}
		
		
		
		currentTarget = defaultTarget;
		
		// The fly-in always starts from the countdown marker.
		thisTransform.position = targetCountdownStart.position;
		
		
		isCountdownActive = true;

		velX = 0; 
		velY = 0;
		velZ = 0;
		
		defaultLookAt = Vector3.forward * inGameLookAt.z;
		defaultLookAt.y += inGameLookAt.y;
		
		thisTransform.LookAt( thisTransform.position + defaultLookAt);
		
		
		isShaking = false;
		this.enabled = true;
	}




	private void LateUpdate()
	{
		if ( null != playerController )
		{
			// The look-at point follows the player's x at the camera's own height, with z fixed at
			// 0.
			objLookAt.transform.position = new Vector3 ( playerController.gameObject.transform.position.x * 1.0f, thisTransform.position.y, 0 ) + defaultLookAt;
		}

		if ( isCountdownActive )
		{
			float posX, posY, posZ;

			posX = Mathf.SmoothDamp ( thisTransform.position.x, currentTarget.x, ref velX, xSmooth );
			// y also uses xSmooth, so all three axes take the same 0.8s to settle.
			posY = Mathf.SmoothDamp ( thisTransform.position.y, currentTarget.y, ref velY, xSmooth );
			posZ = Mathf.SmoothDamp ( thisTransform.position.z, currentTarget.z, ref velZ, xSmooth );
			
			Vector3 dist = thisTransform.position - currentTarget;
			// 0.0025 is 0.05 squared, so the fly-in ends once the camera is within 0.05 units of
			// the target.
			if ( dist.sqrMagnitude < 0.0025f )
			{
				isCountdownActive = false;
			}
			else
			{
				thisTransform.position = new Vector3 ( posX, posY, posZ );
			}

			thisTransform.LookAt( objLookAt.transform.position );
			
			// During the fly-in, shake, rotation and height following are skipped.
			return;
		}



		// only update the camera height in game
		// handle shaking
		// else handle rotation


		if ( isShaking )
		{
			Vector3 eulerRotation = targetRotation.eulerAngles;
			// The jitter is applied around the rotation captured when the shake started.
			eulerRotation.Set( eulerRotation.x + Random.Range( -currentShakeIntensity, currentShakeIntensity ), eulerRotation.y + Random.Range( -currentShakeIntensity, currentShakeIntensity ), eulerRotation.z + Random.Range( -currentShakeIntensity, currentShakeIntensity ) ); 
			
			// shakeDelta is intensity/duration, so the intensity reaches zero at the end. For
			// example, 2 over 0.5s drops by 4 per second.
			currentShakeIntensity -= ( shakeDelta * Time.deltaTime );

			thisTransform.localEulerAngles = eulerRotation;
			
			// shake the object side to side crazily
			if ( Time.time - shakeStartTime > shakeDuration )
			{
				isShaking = false;
				
				// If the run ended during a shake, the camera turns itself off once the shake is
				// over.
				if ( !GameManager.instance.IsGameActive )
				{
					this.enabled = false;
				}
			}
		}
		else
		{
			Vector3 dir = objLookAt.transform.position - thisTransform.position;
			Quaternion rotTarget = Quaternion.LookRotation( dir );
			// Turns at most 25 degrees per second toward the look-at point.
			thisTransform.rotation = Quaternion.RotateTowards( thisTransform.rotation, rotTarget, 25 * Time.deltaTime );
		}


		// only get y offset if the player is not on a platform that is multi-level
		// the YFactor is the distance between that surface and the platform below, if that is zero it will follow along


		RaycastHit hit;

		// On a bridge, only hidden platforms count as ground. The flag clears once none is below
		// and the player has left the bridge.
		if ( isOnBridge )
		{
			if ( Physics.Raycast( thisTransform.position, -Vector3.up, out hit, Mathf.Infinity, hiddenPlatformLayer ) )
			{
				// The 0.05 dead zone ignores tiny height changes.
				if ( Mathf.Abs( hit.distance - defaultCameraHeight ) > 0.05f )
				{
					currentTarget.y = hit.point.y + defaultCameraHeight;
				}
			}
			else if ( !playerController.IsOnBridge)
			{
				isOnBridge = false;
			}
		}
		else if ( Physics.Raycast( thisTransform.position, -Vector3.up, out hit, Mathf.Infinity, platformLayer ) )
		{
			if ( Mathf.Abs( hit.distance - defaultCameraHeight) > 0.05f )
			{
				currentTarget.y = ( hit.point.y + defaultCameraHeight);
			}
		}



		// desired y offset setup, changed on platforms by raycasting down to find the distance from the ground, this runs later
		if ( Mathf.Abs( thisTransform.position.y - currentTarget.y ) > 0.05f )
		{
			float stepY;
			
			// SmoothStep at 0.3 closes 21.6% of the gap each frame (0.3² × 2.4), so the speed
			// depends on frame rate.
			stepY = Mathf.SmoothStep ( thisTransform.position.y, currentTarget.y, ySmoothStep );
			
			thisTransform.position = new Vector3 ( thisTransform.position.x, stepY, currentTarget.z );
		}
	}





	/// <summary>
	/// Setup to jump the camera from its current y position to a desired one
	/// cleanly without issues on certain platforms. Snapping the camera to a hidden
	/// platform then handing back control is such a hassle. Doing this transfer properly
	/// results in a cleaner result.
	/// </summary>
	/// <param name="amount">Amount.</param>
	public void transitionHeight( float amount )
	{
		// Position and target move together, so the gap stays the same and nothing smooths back.
		Vector3 position = thisTransform.position;
		position.y -= amount;
		thisTransform.position = position;
		currentTarget.y -= amount;
	}






	public void gameOver(eGameOverType gameOverType)
	{
		// Pause events after game over must no longer turn the camera on.
		GameManager.instance.onPauseGame -= OnPauseGameEvent;

		thisTransform.parent = null;
		
		// A running shake is allowed to finish unless the player quit.
		if ( isShaking && gameOverType != eGameOverType.QUIT )
		{
			this.enabled = true;
		}
		else
		{
			this.enabled = false;
		}
	}





	// event handlers


	public void OnShakeEvent()
	{
		// New shakes are ignored while one is running. A zero duration would divide by zero below.
		if ( isShaking || shakeIntensity == 0 || shakeDuration == 0 )
			return;
		
		isShaking = true;
		shakeStartTime = Time.time;
		currentShakeIntensity = shakeIntensity;
		shakeDelta = shakeIntensity / shakeDuration;
		targetRotation = thisTransform.rotation;
	}
	
	
	
	
	public void OnPauseGameEvent(bool paused)
	{
		if (paused)
		{
			pauseTime = Time.time;
			this.enabled = false;
		}
		else
		{
			if (isShaking)
			{
				// Paused time is added so it does not count toward the shake length.
				shakeStartTime += Time.time - pauseTime;
			}
			this.enabled = true;
		}
	}
}
