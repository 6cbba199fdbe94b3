using UnityEngine;

/// <summary>
/// An obstacle: the first player hit after each enable is reported to the GameManager with the
/// obstacle's game-over type.
/// </summary>
public class ObstacleObject : CollidableObject
{
	public eGameOverType type = eGameOverType.JUMP_OBSTACLE;

	protected int playerLayer;
	protected bool collideWithPlayer = true;

	public override void Awake()
	{
		base.Awake();
		playerLayer = LayerMask.NameToLayer("Player");
	}

	public virtual void OnEnable()
	{
		collideWithPlayer = true;
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.layer == playerLayer && collideWithPlayer)
		{
			collideWithPlayer = false;
			GameManager.instance.ObstacleCollision(type, thisTransform.position);
		}
	}
}
