/*
 * Plays Bonus on every child Animation each time the object is enabled, then deactivates the
 * object on the first frame none of them is playing.
 */
using UnityEngine;

public class LeafTrickJumpBonus : MonoBehaviour
{
	private Animation[] leaves;

	private void Awake()
	{
		leaves = this.gameObject.GetComponentsInChildren<Animation>();
	}

	private void OnEnable()
	{
		// animate
		foreach( Animation anim in leaves )
		{
			// play
			if( Random.Range( 0, 100 ) < 50 )
			{
				anim.Play( "Bonus" );
			}
			else
			{
				anim.Play( "Bonus" );
			}
		}
	}

	private void Update()
	{
		bool playing = false;
		foreach( Animation anim in leaves )
		{
			if( anim.isPlaying == true )
				playing = true;
		}

		if( playing == false )
		{
			// turn off
			this.gameObject.SetActive( false );
		}
	}

}
