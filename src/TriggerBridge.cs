/*
 * Drives player and camera state from bridge trigger volumes. On entry, NORMAL triggers set the
 * camera's bridge flag. A player that is not recovering gets the bridge, topple, wall or death
 * event matching the trigger type, and Obstacle-layer objects that enter are deactivated. On exit,
 * when exit events are enabled, NORMAL triggers clear the camera flag and tell the player it left
 * the bridge.
 */
using UnityEngine;

public class TriggerBridge: MonoBehaviour {
	
	public enum eBridgeTriggerType {
		NORMAL,
		TOPPLE_LEFT,
		TOPPLE_RIGHT,
		TOPPLE_FORWARD,
		WALL,
		DEATH_NORMAL,
		DEATH_PIT
	};
	
	/// <summary>
	/// The type picks which player event fires on entry; only NORMAL touches the camera flag or has
	/// an exit event.
	/// </summary>
	public eBridgeTriggerType type = eBridgeTriggerType.NORMAL;
	public bool isTrailOkOnSurface = true;
	
	public bool isExitEventActive = true;		/// Needed for the bridge on tutorial 3
	
	/// <summary>
	/// A value of -1 marks a layer not yet looked up; the getters fill it on first use and reuse it
	/// after that.
	/// </summary>
	private int layerPlayer = -1;
	private int layerObstacle = -1;
	
	private int GetLayerPlayer(){
		if(layerPlayer == -1){
			layerPlayer = LayerMask.NameToLayer("Player"); 
		}
		return layerPlayer;
	}
	
	private int GetLayerObstacle(){
		if(layerObstacle == -1){
			layerObstacle = LayerMask.NameToLayer("Obstacle"); 
		}
		return layerObstacle;
	}
	
	void OnTriggerEnter (Collider other) {
		if(other.gameObject.tag == "MainCamera"){
			if(type == eBridgeTriggerType.NORMAL){
				CameraController.instance.IsOnBridge = true;
			}
		}
		
		if(other.gameObject.layer == GetLayerPlayer()){
			// A recovering player gets no event from any trigger type.
			if(other.gameObject.GetComponent<PlayerController_EMS>().IsRecovering) return;
			switch(type){
				case eBridgeTriggerType.NORMAL:
					other.gameObject.GetComponent<PlayerController_EMS>().OnTriggerBridgeEvent(true, isTrailOkOnSurface);
					break;
				case eBridgeTriggerType.TOPPLE_LEFT:
					other.gameObject.GetComponent<PlayerController_EMS>().OnTriggerToppleEvent(eGameOverType.PILLAR_FALL_LEFT);
					break;	
				case eBridgeTriggerType.TOPPLE_RIGHT:
					other.gameObject.GetComponent<PlayerController_EMS>().OnTriggerToppleEvent(eGameOverType.PILLAR_FALL_RIGHT);
					break;
				case eBridgeTriggerType.TOPPLE_FORWARD:
					other.gameObject.GetComponent<PlayerController_EMS>().OnTriggerToppleEvent(eGameOverType.PILLAR);
					break;
				case eBridgeTriggerType.WALL:
					other.gameObject.GetComponent<PlayerController_EMS>().OnTriggerWallEvent();
					break;
				case eBridgeTriggerType.DEATH_NORMAL:
					other.gameObject.GetComponent<PlayerController_EMS>().OnTriggerDeathEvent(eGameOverType.JUMP_OBSTACLE);
					break;
				case eBridgeTriggerType.DEATH_PIT:
					other.gameObject.GetComponent<PlayerController_EMS>().OnTriggerDeathEvent(eGameOverType.PIT);
					break;
			}
		}else if(other.gameObject.layer == GetLayerObstacle()){
			other.gameObject.SetActive(false);
		}
	}
	
	void OnTriggerExit (Collider other) {
		if(!isExitEventActive) return;
		
		if(other.gameObject.tag == "MainCamera"){
			if(type == eBridgeTriggerType.NORMAL){
				CameraController.instance.IsOnBridge = false;
			}
		}
		// This reads the field directly, so it only matches once GetLayerPlayer has run in an
		// earlier OnTriggerEnter; until then it is still -1.
		if(other.gameObject.layer == layerPlayer){
			switch(type){
				case eBridgeTriggerType.NORMAL:
					other.gameObject.GetComponent<PlayerController_EMS>().OnTriggerBridgeEvent(false, isTrailOkOnSurface);
					break;
			}
		}
	}
}
