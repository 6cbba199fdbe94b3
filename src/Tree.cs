/*
 * Gives a tree a random texture quadrant through its material offset and a random width on x,
 * keeping y and z at 1.
 */
using UnityEngine;

public class Tree : MonoBehaviour {

	private Renderer thisRenderer;
	
	void Awake(){
	
	}
	
	void OnEnable(){
	
	}
	
	void InitMaterial(){
		Vector2 textureOffset = Vector2.zero;
		
		// The integer Range excludes 4, so rand is 0 to 3. A value of 0 keeps the zero offset, and
		// the other three shift by half the texture in u, v or both.
		int rand = Random.Range(0, 4); 
		switch(rand){
			case 1: textureOffset = new Vector2(0.0f, -0.5f); break;
			case 2: textureOffset = new Vector2(0.5f, 0.0f); break;
			case 3: textureOffset = new Vector2(0.5f, -0.5f); break;
		}
		thisRenderer.material.SetTextureOffset("_MainTex", textureOffset);
	}
	
	void InitScale(){
		transform.localScale = new Vector3(Random.Range(0.25f, 1.5f), 1f, 1f);
	}
}
