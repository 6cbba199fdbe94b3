/*
 * Draws editor markers only: a small grey cube at the object's position, and a larger cube when
 * selected, green for a start point and red for an end point.
 */
using UnityEngine;

public class TargetBalloon : MonoBehaviour {
	public enum eType {
		START,
		END
	}
	
	public eType type = eType.START;
	
	private Vector3 sizeSmall = new Vector3(0.35f, 0.35f, 0.35f);
	private Vector3 sizeLarge = new Vector3(0.50f, 0.50f, 0.50f);
	
	void OnDrawGizmos () {	
		Gizmos.color = Color.grey;
		Gizmos.DrawCube(transform.position, sizeSmall);
	}
	
	void OnDrawGizmosSelected () {
		switch(type){
			case eType.START: Gizmos.color = Color.green; break;
			case eType.END: Gizmos.color = Color.red; break;
		}
		Gizmos.DrawCube(transform.position, sizeLarge);
	}
}
