/*
 * Debug toggle driven from Update: until the player character and left UI container are found it
 * keeps searching for them and stores the character's layer; after that, pressing C flips bActive,
 * and every frame the current state is reapplied, turning god mode on, hiding the character's
 * renderers and particle emission and deactivating UI children named Container, or reversing all
 * of these.
 */
using UnityEngine;

public class VideoBuild : MonoBehaviour {

	bool bActive;
	int oldLayer;

	GameObject objCharacter;
	GameObject objContainerLeft;
	GameObject objContainerRight;

	void Start () {
		bActive = false;
	}

	void Update () {
		if(objCharacter == null || objContainerLeft == null){
			// If several players exist, the last one in the returned array wins, and its layer
			// becomes oldLayer.
			PlayerController_EMS [] players = Object.FindObjectsOfType(typeof(PlayerController_EMS)) as PlayerController_EMS [];
			foreach(PlayerController_EMS player in players){
				objCharacter = player.gameObject;
				oldLayer = objCharacter.layer;
			}
			objContainerLeft = GameObject.Find("UIContainerLeft");
			objContainerRight = GameObject.Find("UiContainerRight");

		}else{
			if(Input.GetKeyDown(KeyCode.C)){
				if(!bActive){
					bActive = true;
				}else{
					bActive = false;
				}
			}
			if(bActive){

				GameManager.instance.GodMode = true;

				SetLayerRecursively(objCharacter, 1);

				foreach(Transform child in objContainerLeft.transform){
					if(child.gameObject.name == "Container"){
						child.gameObject.SetActive(false);
					}
				}

				foreach(Transform child in objContainerRight.transform){
					if(child.gameObject.name == "Container"){
						child.gameObject.SetActive(false);
					}
				}

			}else{

				GameManager.instance.GodMode = false;

				SetLayerRecursively(objCharacter, oldLayer);
				foreach(Transform child in objContainerLeft.transform){
					if(child.gameObject.name == "Container"){
						child.gameObject.SetActive(true);
					}
				}
				foreach(Transform child in objContainerRight.transform){
					if(child.gameObject.name == "Container"){
						child.gameObject.SetActive(true);
					}
				}

			}
		}
	}

	/// <summary>
	/// Walks the object and all its descendants; only whether newLayer equals 1 matters: 1 disables
	/// mesh and skinned renderers and particle emission, any other value enables them, and the
	/// object's layer itself is left unchanged.
	/// </summary>
	void SetLayerRecursively(GameObject obj, int newLayer)
	{
		if (null == obj)
		{
			return;
		}

		MeshRenderer _meshRenderer = obj.GetComponent(typeof(MeshRenderer)) as MeshRenderer;
		if(_meshRenderer){
			if(newLayer == 1){
				_meshRenderer.enabled = false;
			}else{
				_meshRenderer.enabled = true;
			}
		}

		SkinnedMeshRenderer _skinMeshRenderer = obj.GetComponent(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
		if(_skinMeshRenderer){
			if(newLayer == 1){
				_skinMeshRenderer.enabled = false;
			}else{
				_skinMeshRenderer.enabled = true;
			}
		}

		ParticleSystem _particleSys = obj.GetComponent(typeof(ParticleSystem)) as ParticleSystem;
		if(_particleSys){
			if(newLayer == 1){
				_particleSys.enableEmission = false;
			}else{
				_particleSys.enableEmission = true;
			}
		}

		foreach (Transform child in obj.transform)
		{
			if (null == child)
			{
				continue;
			}
			SetLayerRecursively(child.gameObject, newLayer);
		}

	}
}
