using UnityEngine;

/// <summary>
/// Singleton flare light that hovers a fixed height above the platform below it and fades its
/// intensity in or out over about one second.
/// </summary>
public class LightFlareManager : MonoBehaviour {
	public static LightFlareManager instance = null;
	
	private Transform thisTransform;
	private Light thisLight;
	private int platformLayer;
	public float targetFlareHeight = 5.0f;
	private float currentTargetY;
	private float ySmoothStep = 0.1f;
	
	// flare fading
	private float targetIntensity = 1.0f;
	private float lastIntensity = 1.0f;
	private float fadeStart;
	
	// random visibility in game scene
	private bool isVisible = true;
	
	public Vector3 Position {
		set { thisLight.transform.position = value; }	
	}
	
	/// <summary>
	/// Setting intensity starts a fade from the light's current intensity; a target of exactly zero
	/// switches Update to the fade-out branch.
	/// </summary>
	public float Intensity {
		set {
			targetIntensity = value;
			lastIntensity = thisLight.intensity;
			fadeStart = Time.time;
			if(targetIntensity == 0.0f)
				isVisible = false;
		}	
	}
	
	public void InitFlare(Flare flare, float intensity) {
		thisLight.flare = flare;
		targetIntensity = intensity;
		// Fade-in lerps from zero, so starting at zero keeps the first frame from jumping back
		// down.
		thisLight.intensity = 0.0f;				// start faded and have update fade it in rather than trying to find last intensity
		fadeStart = Time.time;
		isVisible = true;
	}
	
	public void Reset() {
		// reset the flare position - same one we use for the intro halo
		thisTransform.position = new Vector3(0.0f, 3.0f, 0.0f);
		isVisible = true;
	}
	
	public void transitionHeight(float amount) {
		Vector3 position = thisTransform.position;
		position.y -= amount;
		thisTransform.position = position;
		
		// Shifting the target by the same amount keeps the smoothing from pulling the flare back
		// toward the old height.
		currentTargetY -= amount;
	}
	
	#region Unity Lifecycle
	void Awake() {
		instance = this;
		thisTransform = transform;
		thisLight = gameObject.GetComponentInChildren<Light>();
		platformLayer = (1 << LayerMask.NameToLayer("Platform")) | (1 << LayerMask.NameToLayer("PlatformJump")) | (1 <<  LayerMask.NameToLayer("Floor"));
	}
	
	// Use this for initialization
	void Start () {
		// reset the flare position - same one we use for the intro halo
		thisTransform.position = new Vector3(0.0f, 3.0f, 0.0f);
		isVisible = true;
	}
	
	// Update is called once per frame
	void Update () {
		// -------
		// Handle fading when light shifts in or out of game
		// -------
		if(isVisible) {
			if(thisLight.intensity < targetIntensity) {
				// The lerp factor is raw elapsed seconds, so the fade finishes after one second
				// whatever the target is.
				thisLight.intensity = Mathf.Lerp(0.0f, targetIntensity, (Time.time - fadeStart));	// feels better - faster fades
			}
		}
		else {
			if(thisLight.intensity > targetIntensity) {
			thisLight.intensity = Mathf.Lerp(lastIntensity, targetIntensity, (Time.time - fadeStart));	// feels better - faster fades
			}
		}
		// -------
		// End fade handling
		// -------
		
		bool validHeight = false;
		float newHeight = 0.0f;
		
		RaycastHit hitY;
		// Only platform, jump-platform and floor layers count; with nothing below, the flare keeps
		// its current height.
		if(Physics.Raycast(thisTransform.position, -Vector3.up, out hitY, Mathf.Infinity, platformLayer)) {
			if(hitY.distance != targetFlareHeight) {
				validHeight = true;
				currentTargetY = hitY.point.y + targetFlareHeight;
				// SmoothStep with t of 0.1 moves only part of the way each frame, so the flare
				// eases toward the platform height plus targetFlareHeight.
				newHeight = Mathf.SmoothStep(thisTransform.position.y, currentTargetY, ySmoothStep);
			}
		}
		
		if(validHeight) {
			// X and Z are forced to zero, so any X or Z given through Position lasts only until
			// the next height correction.
			thisTransform.position = new Vector3(0.0f, newHeight, 0.0f);	
		}
	}
	#endregion
}
