using UnityEngine;

[RequireComponent( typeof(Rigidbody) )]
[RequireComponent( typeof(BoxCollider) )]
public class JumpTrigger : MonoBehaviour 
{
	/// <summary>
	/// Fires once per entry, so the player must leave and re-enter to jump again.
	/// </summary>
	public void OnTriggerEnter( Collider other )
	{
		// if it collides with the player, make the player jump
		if ( other.gameObject.layer == LayerMask.NameToLayer("Player") )
		{
			// pass in true if there is a platform below the jump trigger
			PlayerController_EMS.instance.jump( true );
		}
	}
}
