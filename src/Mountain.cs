/*
 * Moves one pooled mountain along a three-point path at a fixed speed, reporting to
 * MountainManager when it reaches the midpoint and, one frame after reaching the end and playing
 * its Hidden animation, when it is done. Init must be called before it leaves the NULL state, and
 * Pause freezes it in place.
 */
using UnityEngine;

[System.Serializable]
public sealed class MountainPath {
	public Transform start;
	public Transform mid;
	public Transform end;
}
public class Mountain : MonoBehaviour {
	private enum ePathState {
		START,
		MID,
		END,
		NULL
	}
	
	private Transform thisTransform;
	private Animation thisAnimation;
	private ePathState currentState = ePathState.NULL;
	/// <summary>
	/// Arrival compares squared distance against 0.1 squared, 0.01, so no square root is needed.
	/// </summary>
	private float minDistancetoTarget = 0.1f;
	private float speed = 10.0f;
	
	private MountainPath path;
	
	private bool isPaused = false;
	public bool Pause {
		set {
			isPaused = value;
		}
	}
	
	public void Init(MountainPath nextPath) {
		path = nextPath;
		currentState = ePathState.START;
		thisTransform.localPosition = path.start.position;
		
		thisAnimation.Play("FullAnim");
	}
	
	public void Hide() {
		thisAnimation.Play("Hidden");
	}
	
	#region Unity Lifecycle
	void Awake() {
		thisTransform = transform;
		thisAnimation = thisTransform.GetComponent<Animation>();
		
		currentState = ePathState.NULL;
		isPaused = false;
	}
	
	// Update is called once per frame
	void Update () {
		if(isPaused)
			return;
		
		float distanceLeft = 0.0f;
		switch(currentState) {
			case ePathState.START: {
				thisTransform.localPosition = Vector3.MoveTowards(thisTransform.localPosition, path.mid.position, (Time.deltaTime * speed));
				distanceLeft = (thisTransform.localPosition - path.mid.position).sqrMagnitude;
				
				if(distanceLeft < (minDistancetoTarget * minDistancetoTarget)) {
					currentState = ePathState.MID;
					
					// Reaching the midpoint asks the manager for the next batch, so new mountains
					// appear while this one is still in view.
					MountainManager.instance.OnPathMidpointReached();
				}
				break;
			}
			case ePathState.MID: {
				thisTransform.localPosition = Vector3.MoveTowards(thisTransform.localPosition, path.end.position, (Time.deltaTime * speed));
				distanceLeft = (thisTransform.localPosition - path.end.position).sqrMagnitude;
				
				if(distanceLeft < (minDistancetoTarget * minDistancetoTarget)) {
					currentState = ePathState.END;
					
					// using end as signal to clip the mountain and such
					Hide();
				}
				break;
			}
			// Runs the frame after the end is reached; switching to NULL first means the manager
			// is told only once.
			case ePathState.END: {
				currentState = ePathState.NULL;
				MountainManager.instance.OnPathEndpointReached(gameObject);
				break;
			}
		}
	}
	#endregion
}
