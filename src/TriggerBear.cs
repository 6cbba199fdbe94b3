/*
 * Routes trigger entries to the linked ObstacleBear. A Player-layer collider counts as a hit,
 * while an ObstacleAnimated-layer collider becomes a swipe or watch event, depending on this
 * object's name.
 */
using UnityEngine;

public class TriggerBear : MonoBehaviour {
	
	public ObstacleBear parent;
	
	private int playerLayer;
	private int altPlayerLayer;
	
	void Awake(){
		playerLayer = LayerMask.NameToLayer("Player");
		altPlayerLayer = LayerMask.NameToLayer("ObstacleAnimated");
	}
	
	void OnTriggerEnter(Collider other){
		if(other.gameObject.layer == playerLayer){
			parent.OnHitPlayerEvent(other);
		}else if(other.gameObject.layer == altPlayerLayer){
			// With any name other than TriggerSwipe or TriggerMiss, ObstacleAnimated entries are
			// ignored.
			if(gameObject.name == "TriggerSwipe"){
				parent.OnSwipePlayerEvent();
			}else if(gameObject.name == "TriggerMiss"){
				parent.OnWatchPlayerEvent();
			}
		}
	}

}
