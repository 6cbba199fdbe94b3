using UnityEngine;

/// <summary>
/// Anything the InfiniteObjectGenerator lays out along the course: it starts at its own z and
/// reaches length units ahead.
/// </summary>
public class InfiniteObject : MonoBehaviour
{
	public ObjectType objectType = ObjectType.Platform;
	public float length = 10;

	protected Transform thisTransform;

	public virtual void init()
	{
		thisTransform = transform;
	}
}
