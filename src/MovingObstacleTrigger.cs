/*
 * Forwards this collider's trigger entries to the linked obstacle's handler.
 */
using UnityEngine;

public class MovingObstacleTrigger : MonoBehaviour
{
    public MovingObstacleObject parent;

    public void OnTriggerEnter(Collider other)
    {
        parent.OnTriggerEnter(other);
    }
}
