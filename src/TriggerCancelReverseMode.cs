/*
 * Cancels reverse mode for the first Player-layer collider that enters. The flag limits this to
 * once per enable, and OnEnable clears it.
 */
using UnityEngine;

public class TriggerCancelReverseMode : MonoBehaviour {

	private bool isActivated = false;
	
	void OnEnable(){
		isActivated = false;
	}
	
	void OnTriggerEnter(Collider other){
		if(!isActivated && other.gameObject.layer ==  LayerMask.NameToLayer("Player")){
			other.gameObject.GetComponent<PlayerController_EMS>().OnCancelReverseMode();
			isActivated = true;
		}
	}
	
}
