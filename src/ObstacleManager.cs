/*
 * Spawns random prefabs at its node transforms once its own world z comes within viewDistance.
 * Each node gets one item with probability percent, parented to the node with zeroed local
 * position and rotation. Spawned items are tracked in a list and destroyed on disable. Enabling
 * re-arms the spawn, so a reused manager fills its nodes again.
 */
using UnityEngine;
using System.Collections.Generic;

//-------------------------------------------------------------------------------
public class ObstacleManager : MonoBehaviour
{
    /// <summary>
    /// Each spawned item is a random pick from prefabs, placed on a node from nodes.
    /// </summary>
    public GameObject[] prefabs;
    public Transform[] nodes;

    public int viewDistance = 30;
    /// <summary>
    /// A chance per node in percent, clamped to 0 to 100 by Init.
    /// </summary>
    public int probability = 100;

    /// <summary>
    /// The items this manager created, which it destroys in OnDisable.
    /// </summary>
    List<GameObject> items = new List<GameObject>();
    Transform thisTransform;
    bool isInitialised;

    //-------------------------------------------------------------------------------
    private void Awake()
    {
        thisTransform = gameObject.transform;
        isInitialised = false;
    }

    //-------------------------------------------------------------------------------
    private void OnEnable()
    {
        // Re-arms spawning, so Update runs Init again after each enable.
        isInitialised = false;
    }

    //-------------------------------------------------------------------------------
    private void OnDisable()
    {
        // Entries already destroyed elsewhere compare equal to null and are skipped.
        if (items != null && items.Count > 0)
        {
            foreach (GameObject item in items)
            {
                if (item != null)
                    Destroy(item);
            }

            items.Clear();
        }
    }

    //-------------------------------------------------------------------------------
    private void Update()
    {
        // Releasing L in the editor runs Init again at any distance.
        if (Application.isEditor && Input.GetKeyUp(KeyCode.L))
            Init();

        if (!isInitialised)
        {
            // generate items
            if (thisTransform.position.z < viewDistance)
            {
                // Init sets isInitialised, so spawning happens once per enable.
                Init();
            }
        }
    }

    //-------------------------------------------------------------------------------
    private void Init()
    {
        items.Clear();
        // Out-of-range inspector values are clamped here: 150 becomes 100 and -5 becomes 0.
        probability = Mathf.Clamp(probability, 0, 100);

        // loop on instantiate
        for (int i = 0; i < nodes.Length; i++)
        {
            // On random chance: a percent, so 100 always places one and 0 never does
            if (Random.Range(0, 100) < probability)
            {
                // create
                GameObject newItem = Instantiate(prefabs[Random.Range(0, prefabs.Length)]);
                // Parented under the node, with local position and rotation zeroed, so the item
                // takes the node's pose.
                newItem.transform.parent = nodes[i];
                newItem.transform.localPosition = Vector3.zero;
                newItem.transform.localRotation = Quaternion.identity;
                newItem.SetActive(true);

                items.Add(newItem);
            }
        }

        isInitialised = true;
    }

    //-------------------------------------------------------------------------------
    private void OnDrawGizmos()
    {
        if (nodes != null)
        {
            // Draws a cyan cube at the manager, then an orange cube at each node with a line back
            // to the manager.
            Gizmos.color = new Color(0.0f, 1.0f, 1.0f, 0.5f);
            Gizmos.DrawCube(gameObject.transform.position, new Vector3(0.35f, 0.35f, 0.35f));
            Gizmos.color = new Color(1.0f, 0.5f, 0.0f, 0.5f);

            if (nodes.Length > 0)
            {
                for (int i = 0; i < nodes.Length; i++)
                {
                    Gizmos.DrawCube(nodes[i].position, new Vector3(0.25f, 0.25f, 0.25f));
                    Gizmos.DrawLine(gameObject.transform.position, nodes[i].position);
                }
            }
        }
    }
}
