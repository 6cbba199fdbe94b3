using UnityEngine;

[RequireComponent(typeof(Animation))]
public class TreeRootAnimated : MonoBehaviour {
	private const int MIN_VIEW_DISTANCE = 50;
	private const int MIN_SPEED = 15;
	
	private Transform thisTransform;
	private Animation thisAnimation;

	private bool isInitialised = false;
	
	public int viewDistance = 50;
	private int defaultViewDistance;
	
	void Awake(){
		thisTransform = transform;
		thisAnimation = gameObject.GetComponent<Animation>();
		defaultViewDistance = viewDistance;
	}

	void OnEnable(){
		isInitialised = false;
		thisAnimation.Play("Hidden");
		// viewDistance goes back to its first value, and the speed check 0.1 s later may raise it.
		viewDistance = defaultViewDistance;
		Invoke("PostEnable", 0.1f);
	}
	
	void PostEnable(){
		if(PlayerController_EMS.instance != null){
			int currSpeed = (int)PlayerController_EMS.instance.ForwardSpeedTableValue();
			if(currSpeed > MIN_SPEED){
				// Grows by 8 per whole speed unit above 15. Speed 20 gives 50 + 5 * 8 = 90. At 15
				// or below, the first value stays.
				viewDistance = MIN_VIEW_DISTANCE + ((currSpeed - MIN_SPEED) * 8);
			}
		}	
	}

	void Update () {
		if(!isInitialised){
			if(thisTransform.position.z < viewDistance){
				Init();
			}	
		}
	}
	
	void Init(){
		isInitialised = true;
		thisAnimation.Play("Uncurl");
	}
}
