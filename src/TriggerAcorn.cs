/*
 * Tells the linked ObstacleAnimal that an acorn was collected whenever a collider on the Player
 * layer enters this trigger.
 */
using UnityEngine;

public class TriggerAcorn : MonoBehaviour {
	
	public ObstacleAnimal parent;
	
	private int playerLayer;
	
	void Awake(){
		playerLayer = LayerMask.NameToLayer("Player");
	}
	
	void OnTriggerEnter(Collider other){
		if(other.gameObject.layer == playerLayer){
			parent.OnAcornCollectedEvent();
		}
	}

}
