using UnityEngine;

/// <summary>
/// Pickup that expects child 0 with an Animation, and that child's first child as the blob shadow.
/// </summary>
public class LeafSnowCollidable : MonoBehaviour
{
	private Transform child = null;
	private Transform blobShadow = null;
	private Transform thisTransform = null;
	private BoxCollider thisBoxCollider = null;
	private Animation childAnimation = null;
	private int playerLayer;
	private int platformLayer;
	
	//Y position offset due to the raycast heights
	private float offsetY = 0.0f;
	
	// points given when picked up
	public int pickupValue = 1;

	public void OnTriggerEnter( Collider other )
	{
		if( other.gameObject.layer == playerLayer )
		{
			// The leaf flies off away from the player's side.
			if( other.transform.position.x > thisTransform.position.x )
			{
				childAnimation.Play( "FlyOffLeft" );
			}
			else
			{
				childAnimation.Play( "FlyOffRight" );
			}
			
			// turn off the collider so we don't call multiple times
			thisBoxCollider.enabled = false;
			
			// update the game manager
			GameManager.instance.OnUpdateScore( pickupValue );
			
			// play a sound
			if( SoundFXManager.instance != null )
			{
				if( pickupValue == 1 )
				{
					// Range max is exclusive, giving LeafHit01 to LeafHit10.
					string index = UnityEngine.Random.Range( 1, 11 ).ToString( "00" );
					SoundFXManager.instance.PlaySound( "LeafHit" + index );
				}
				else
				{
					// play the leaf pile sound
					SoundFXManager.instance.PlaySound( "LeafPileHit" );
				}
			}
		}
	}
	
	private void Awake()
	{
		thisTransform = this.gameObject.transform;
		child = thisTransform.GetChild( 0 );
		blobShadow = child.GetChild( 0 );
		thisBoxCollider = this.transform.GetComponent<BoxCollider>();
		childAnimation = child.GetComponent<Animation>();
		
		thisBoxCollider.isTrigger = true;
		thisBoxCollider.enabled = true;
		playerLayer = LayerMask.NameToLayer( "Player" );
		platformLayer = LayerMask.NameToLayer( "Platform" );
	}
	
	private void OnEnable()
	{
		// Restored on each enable so a reused pickup can be collected again.
		thisBoxCollider.enabled = true;
		child.gameObject.SetActive( true );
		childAnimation.Play( "Still" );
		blobShadow.gameObject.SetActive( true );
		
		// do some raycasting here to see what sort of object we are hitting and match it up as best as possible
		RaycastHit hitInfo;
		// Only the platform layer is hit, so the pickup snaps to the track surface and tilts to
		// its normal.
		if( Physics.Raycast( thisTransform.position, -thisTransform.up, out hitInfo, Mathf.Infinity, ( 1 << platformLayer ) ) == true )
		{
			// stick it to the top of the object we are colliding with and align the child to the surface normal
			thisTransform.localPosition = new Vector3 ( 0, ( -hitInfo.distance ), 0 );
			child.up = hitInfo.normal;
		}
	}

}
