using UnityEngine;

/// <summary>
/// An obstacle whose moving part is an animated child; the child's MovingObstacleTrigger passes
/// its hits here.
/// </summary>
public class MovingObstacleObject : ObstacleObject
{
}
