/*
 * Adds no members, so it behaves exactly as ObstacleObject does.
 */
using UnityEngine;

public class ObstacleTreeArch : ObstacleObject
{
}
