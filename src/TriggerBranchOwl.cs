/*
 * Passes this branch's left, middle or right location to the linked owl whenever an
 * ObstacleAnimated-layer collider enters. With no owl linked, entries are ignored.
 */
using UnityEngine;

public class TriggerBranchOwl : MonoBehaviour {	
	
	public OwlAnimated owlManager;
	public eLeftMidRight location;
	
	void OnTriggerEnter(Collider other){
		if(owlManager != null){
			if(other.gameObject.layer == LayerMask.NameToLayer("ObstacleAnimated")){
				owlManager.OnTriggerHit(location);
			}
		}
	}

}
