/*
 * Destroys its game object once lifetime seconds have passed since it was last enabled.
 */
using UnityEngine;

public class KillGameObject : MonoBehaviour
{
	public float lifetime = 5;
	private float timer = 0.0f;

	private void OnEnable()
	{
		// live for the set lifetime
		timer = lifetime;
	}

	private void Update()
	{
		timer -= Time.deltaTime;
		if( timer <= 0.0f )
		{
			// destroy
			GameObject.Destroy( this.gameObject );
		}
	}

}
