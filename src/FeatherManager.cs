/*
 * Spawns feathers at node transforms once the object comes within viewDistance on z, in normal
 * game mode only and only while GameManager's per-stage cap allows. Once the object passes z -15,
 * it reports to GameManager and GameMenuLeft whether the first spawned feather was collected or
 * missed. OnEnable clears the flags and OnDisable destroys the spawned feathers, so a recycled
 * object starts over.
 */
using UnityEngine;
using System.Collections.Generic;

public class FeatherManager : MonoBehaviour
{
	public GameObject pfbFeather;

	public Transform[] nodes = null;
	
	private Transform thisTransform = null;

	/// <summary>
	/// Set after the first spawn attempt whether or not anything spawned, so each enable gets only
	/// one attempt.
	/// </summary>
	private bool isInitialised = false;
	/// <summary>
	/// The missed and collected flags make the outcome reported at most once per spawn.
	/// </summary>
	private bool isFeatherMissed = false;
	private bool isFeatherCollected = false;
	private List<GameObject> items = new List<GameObject>();
	public int viewDistance = 90;
	public int probability = 100;
	private bool isGameModeNormal = true;

	private void Awake()
	{
		thisTransform = this.gameObject.transform;
	}

	private void OnEnable()
	{
		isInitialised = false;
		isFeatherMissed = false;
		isFeatherCollected = false;
	}

	private void Start()
	{
		if( GameManager.instance != null )
			isGameModeNormal = GameManager.instance.IsGameModeNormal();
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
		if( isGameModeNormal == false ) return;

		if( isInitialised == false )
		{
			// When GameManager refuses feather drops, Init is skipped but the object still counts
			// as initialised, so it will not try again until re-enabled.
			if( thisTransform.position.z < viewDistance )
			{
				if( GameManager.instance.IsFeatherDropOk() == true )
					Init();

				isInitialised = true;
			}
		}
		else
		{
			if( items.Count > 0 )
			{
				if( isFeatherCollected == false && isFeatherMissed == false )
				{
					// Only items[0] is checked, and its FeatherPickup child must hold a
					// TriggerBonusFeather component.
					if( thisTransform.position.z < -15 )
					{
						// check the feather
						if( items[0].transform.FindChild( "FeatherPickup" ).GetComponentInChildren<TriggerBonusFeather>().IsFeatherCollected == true )
						{
							// hit it
							isFeatherCollected = true;
							GameManager.instance.IncFeathersCollected();
							GameMenuLeft.instance.OnCollectFeatherOnEvent();
						}
						else
						{
							// missed it
							isFeatherMissed = true;
							GameMenuLeft.instance.OnMissFeatherEvent();
						}
					}
				}
			}
		}
	}

	private void Init()
	{
		items.Clear();

		// Example: with a cap of 3, 2 already available and four nodes at 100 percent, one feather
		// spawns and the loop then breaks.
		if( GameManager.instance.NumFeathersAvailable < GameManager.instance.MaxFeathersPerStage )
		{
			probability = Mathf.Clamp( probability, 0, 100 );

			for( int i = 0; i < nodes.Length; i++ )
			{
				// The roll is 0 to 99 because the max is exclusive, so the probability is a percent
				// chance: 100 always spawns, 0 never does, and 50 passes on 0 to 49.
				if( Random.Range( 0, 100 ) < probability )
				{
					GameObject go = Instantiate( pfbFeather );
					go.transform.parent = nodes[i];
					go.transform.localPosition = Vector3.zero;
					go.transform.localRotation = Quaternion.identity;
					go.SetActive( true );

					items.Add( go );

					GameManager.instance.IncFeathersAvailable();
					if( GameManager.instance.NumFeathersAvailable >= GameManager.instance.MaxFeathersPerStage )
						break;
				}
			}
		}

		isInitialised = true;
		isFeatherMissed = false;
		isFeatherCollected = false;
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
