/*
 * Keeps a tree's skinned mesh hidden until the object comes within 100 units in z, then shows it
 * and plays the default animation. OnEnable hides the mesh again and OnDisable stops the
 * animation, so a reused object starts hidden.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class TreeAnimated : MonoBehaviour {
	
	private Transform thisTransform;
	private Animation thisAnimation;
	private SkinnedMeshRenderer treeRenderer;
	
	private int triggerDistance = 100;
	
	void Awake(){
		thisTransform = transform;
		thisAnimation = thisTransform.GetComponent<Animation>();
		treeRenderer = thisTransform.GetComponentInChildren<SkinnedMeshRenderer>();
		if(null == treeRenderer){
			Debug.Log("Tree renderer not found");
		}
	}
	
	void OnEnable(){
		if(treeRenderer != null){
			treeRenderer.enabled = false;
		}
	}
	
	void OnDisable(){
		thisAnimation.Stop();	
	}

	void Update () {
		// isPlaying is the only guard, so if the clip ends while z is still below 100, it is
		// played again on the next frame.
		if(!thisAnimation.isPlaying){
			if(thisTransform.position.z < triggerDistance){
				if(treeRenderer != null){
					treeRenderer.enabled = true;
				}
				thisAnimation.Play();
			}	
		}
	}	
}
