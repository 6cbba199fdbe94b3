/*
 * On Player-layer entry, writes this trigger's game-over type into its parent obstacle. Each entry
 * overwrites it, so the parent holds the type of the trigger the player touched last.
 */
using UnityEngine;

public class TriggerObstacle : MonoBehaviour
{
    public ObstacleObject parent;
    public eGameOverType type = eGameOverType.JUMP_OBSTACLE;
    private int layerPlayer = -1;

    private void Awake()
    {
        layerPlayer = LayerMask.NameToLayer("Player");
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == layerPlayer)
        {
            if (parent != null)
            {
                parent.type = type;
            }
        }
    }
}
