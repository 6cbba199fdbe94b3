/*
 * Ends the run with a pit game over when anything on the Player layer enters this trigger.
 */
using UnityEngine;

[RequireComponent( typeof(Rigidbody) )]
[RequireComponent( typeof(BoxCollider) )]
public class DeathTrigger : MonoBehaviour 
{
	public void OnTriggerEnter( Collider other )
	{
		if ( other.gameObject.layer == LayerMask.NameToLayer("Player") )
		{
			GameManager.instance.PreGameOver( eGameOverType.PIT, Vector3.zero, true );
		}
	}
}
