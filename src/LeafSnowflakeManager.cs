/*
 * Once the object comes within viewDistance on z, places a randomly chosen prefab at each node
 * that passes the percent roll. It does nothing further until re-enabled, and disabling the object
 * destroys what it spawned. In the editor, the L key spawns again.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeafSnowflakeManager : MonoBehaviour
{
	public GameObject[] prefabs = null;
	public Transform[] nodes = null;

	private Transform thisTransform = null;

	private bool isInitialised = false;
	private List<GameObject> items = new List<GameObject>();

	public int viewDistance = 30;
	public int probability = 100;
	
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
		// clear up
		if( items != null && items.Count > 0 )
		{
			foreach( GameObject item in items )
			{
				if( item != null )
					Destroy( item );
			}
			items.Clear();
		}
	}
	
	private void Update()
	{
		// reset?
		if( Application.isEditor && Input.GetKeyUp( KeyCode.L ) )
			Init();
		
		if( isInitialised == false )
		{
			if( thisTransform.position.z < viewDistance )
				Init();
		}
	}
	
	private void Init()
	{
		items.Clear();
		
		probability = Mathf.Clamp( probability, 0, 100 );
		
		for( int i = 0; i < nodes.Length; i++ )
		{
			// Roll is 0 to 99, so the probability is a percent chance: 100 always spawns and 0
			// never does.
			if( Random.Range( 0, 100 ) < probability )
			{
				// With ints, Random.Range excludes the max, so any prefab index from 0 to Length
				// minus 1 can be picked.
				GameObject go = Instantiate( prefabs[Random.Range( 0, prefabs.Length )] );
				go.transform.parent = nodes[i];
				go.transform.localPosition = Vector3.zero;
				go.transform.localRotation = Quaternion.identity;
				go.SetActive( true );
				
				items.Add( go );
			}
		}
		isInitialised = true;
	}

	private void OnDrawGizmos()
	{
		if( nodes != null )
		{
			Gizmos.color = new Color( 0, 0, 1, 0.5f );
			Gizmos.DrawCube( this.gameObject.transform.position, new Vector3( 0.35f, 0.35f, 0.35f ) );

			Gizmos.color = new Color( 1, 0, 0, 0.5f );
			if( nodes.Length > 0 )
			{
				for( int i = 0; i < nodes.Length; i++ )
				{
					Gizmos.DrawCube( nodes[i].position, new Vector3( 0.25f, 0.25f, 0.25f ) );
					Gizmos.DrawLine( this.gameObject.transform.position, nodes[i].position );
				}
			}
		}
	}
}
