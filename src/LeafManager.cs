/*
 * Spawns leaves at leafNodes once the object comes within leafViewDistance on z. Each leaf rests
 * in an on-tree pose, then plays a matching falling animation once it passes its own random
 * trigger distance. In the editor, the L key respawns the leaves, and disabling the object
 * destroys them.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeafManager : MonoBehaviour
{
	public GameObject leaf01;
	public Transform[] leafNodes = null;
	
	private Transform thisTransform = null;

	private List<LeafObject> leaves = new List<LeafObject>();

	private bool isInitialised = false;

	public int leafViewDistance = 30;
	public int leafProbability = 100;
	/// <summary>
	/// Bounds for each leaf's trigger distance; Random.Range with ints excludes the max, so 3 and
	/// 15 give 3 to 14.
	/// </summary>
	public int leafNearTrigger = 3;
	public int leafFarTrigger = 15;

	private void Awake()
	{
		thisTransform = this.gameObject.transform;
		isInitialised = false;
	}

	private void OnEnable()
	{
		isInitialised = false;
	}

	private void OnDisable()
	{
		if( leaves != null && leaves.Count > 0 )
		{
			foreach( LeafObject leaf in leaves )
			{
				if( leaf.obj != null )
					Destroy( leaf.obj );
			}
			leaves.Clear();
		}
	}

	private void Update()
	{
		// reset?
		if( Application.isEditor && Input.GetKeyUp( KeyCode.L ) )
			Init();

		if( isInitialised == false )
		{
			if( thisTransform.position.z < leafViewDistance )
				Init();
		}
		else
		{
			foreach( LeafObject leaf in leaves )
			{
				if( leaf.isTriggered == false )
				{
					// Each leaf uses its own threshold, so leaves on the same manager fall at
					// different points.
					if( leaf.obj.transform.position.z < leaf.triggerDistance )
					{
						// play the animation
						switch( leaf.animDirection )
						{
							case eLeftMidRight.LEFT: leaf.obj.GetComponent<Animation>().Play( "Falling3" ); break;
							case eLeftMidRight.MID: leaf.obj.GetComponent<Animation>().Play( "Falling" ); break;
							case eLeftMidRight.RIGHT: leaf.obj.GetComponent<Animation>().Play( "Falling2" ); break;
						}

						// set the flag
						leaf.isTriggered = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Each spawning node needs a LeafNode component. The leaf prefab needs an Animation component
	/// and a first child, which is switched on here.
	/// </summary>
	private void Init()
	{
		leaves.Clear();

		leafProbability = Mathf.Clamp( leafProbability, 0, 100 );

		int count = 0;

		for( int i = 0; i < leafNodes.Length; i++ )
		{
			// Roll is 0 to 99, so the probability is a percent chance: 100 always passes and 0
			// never does.
			if( Random.Range( 0, 100 ) < leafProbability )
			{
				LeafObject leaf = new LeafObject();
				leaf.triggerDistance = Random.Range( leafNearTrigger, leafFarTrigger );
				leaf.obj = Instantiate( leaf01 );
				leaf.obj.transform.parent = leafNodes[i];
				leaf.obj.transform.localPosition = Vector3.zero;
				leaf.obj.SetActive( true );

				// leaf snowball collidable
				leaf.obj.transform.GetChild( 0 ).gameObject.SetActive( true );
				
				leaf.animDirection = leafNodes[i].GetComponent<LeafNode>().AnimDirection;

				// play the animation
				switch( leaf.animDirection )
				{
					// Direction pairs the poses with the falling clips: LEFT uses OnTree3 then
					// Falling3, MID uses OnTree then Falling, and RIGHT uses OnTree2 then
					// Falling2.
					case eLeftMidRight.LEFT: leaf.obj.GetComponent<Animation>().Play( "OnTree3" ); break;
					case eLeftMidRight.MID: leaf.obj.GetComponent<Animation>().Play( "OnTree" ); break;
					case eLeftMidRight.RIGHT: leaf.obj.GetComponent<Animation>().Play( "OnTree2" ); break;
				}
				
				leaves.Add( leaf );
				count++;
			}
		}

		isInitialised = true;
	}

	private void OnDrawGizmos()
	{
		if( leafNodes != null )
		{
			Gizmos.color = new Color( 0, 0, 1, 0.5f );
			Gizmos.DrawCube( this.gameObject.transform.position, new Vector3( 0.35f, 0.35f, 0.35f ) );

			Gizmos.color = new Color( 1, 0, 0, 0.5f );
			if( leafNodes.Length > 0 )
			{
				for( int i = 0; i < leafNodes.Length; i++ )
				{
					Gizmos.DrawCube( leafNodes[i].position, new Vector3( 0.25f, 0.25f, 0.25f ) );
					Gizmos.DrawLine( this.gameObject.transform.position, leafNodes[i].position );
				}
			}
		}
	}

	/// <summary>
	/// Per-leaf record; isTriggered makes sure the falling animation starts only once.
	/// </summary>
	private class LeafObject
	{
		public GameObject obj;
		public eLeftMidRight animDirection;
		public bool isTriggered = false;
		public int triggerDistance = 30;
	}

}
