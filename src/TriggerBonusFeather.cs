/*
 * Marks a feather as collected the first time a Player-layer collider touches it, then plays the
 * parent's Spin animation and a sound. Until then, the parent's Still animation freezes and
 * resumes with the game's pause state.
 */
using UnityEngine;

public class TriggerBonusFeather : MonoBehaviour {

	public Animation parentAnimation;
	
	private bool isFeatherCollected = false;
	public bool IsFeatherCollected {
		get { return isFeatherCollected; }
	}
	
	private int playerLayer;

	void Awake(){
		playerLayer = LayerMask.NameToLayer("Player");
	}

	void OnEnable(){
		isFeatherCollected = false;
		// The handler stays subscribed while the object is enabled. OnDisable removes the same
		// handler, so a reused object does not stack subscriptions.
		GameManager.instance.onPauseGame += new GameManager.PauseHandler(OnPauseGameEvent);
	}
	
	void OnDisable(){
		GameManager.instance.onPauseGame -= new GameManager.PauseHandler(OnPauseGameEvent);
	}
	
	void OnTriggerEnter(Collider other){
		if(!isFeatherCollected && other.gameObject.layer == playerLayer){
			isFeatherCollected = true;
			parentAnimation.Play("Spin");
			if(SoundFXManager.instance != null){
				SoundFXManager.instance.PlaySound("FeatherHit");
			}
		}	
	}
	
	void OnPauseGameEvent ( bool isPaused ){
		// After collection, the Still speed is left as it was.
		if(!isFeatherCollected){
			if(isPaused){
				parentAnimation["Still"].speed = 0.0f;
			}else{
				parentAnimation["Still"].speed = 1.0f;
			}
		}
	}
	
}
