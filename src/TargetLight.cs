/*
 * Tags an object with a light, shadow or flare type; its gizmo hooks draw nothing.
 */
using UnityEngine;

public class TargetLight : MonoBehaviour {
	
	public enum eType {
		LIGHT,
		SHADOW,
		FLARE
	}
	
	public eType type = eType.LIGHT;
	
	void OnDrawGizmos () {	
		
	}
	
	void OnDrawGizmosSelected () {
		
	}
}
