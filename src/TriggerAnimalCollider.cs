/*
 * Logs a warning naming the parent object when a Player-layer collider enters this trigger.
 */
using UnityEngine;

public class TriggerAnimalCollider : MonoBehaviour {
	
	void OnTriggerEnter(Collider other){
		if(other.gameObject.layer == LayerMask.NameToLayer("Player")){
			Debug.LogWarning("PLAYER HIT ME:" + transform.parent.name);
		}
	}

}
