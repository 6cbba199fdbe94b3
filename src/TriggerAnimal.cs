/*
 * Reports each Player-layer collider entering this trigger to the linked ObstacleAnimal as a hit,
 * passing the collider along.
 */
using UnityEngine;

public class TriggerAnimal : MonoBehaviour {
	
	public ObstacleAnimal parent;
	
	private int playerLayer;
	
	void Awake(){
		playerLayer = LayerMask.NameToLayer("Player");
	}
	
	void OnTriggerEnter(Collider other){
		if(other.gameObject.layer == playerLayer){
			parent.OnHitPlayerEvent(other);
		}
	}

}
