/*
 * Re-aligns this object's up axis with world up every frame, undoing any tilt.
 */
using UnityEngine;

public class CharacterBarrier : MonoBehaviour
{
	private Transform thisTransform;

	private void Awake()
	{
		this.thisTransform = base.transform;
	}

	private void Update()
	{
		this.thisTransform.up = Vector3.up;
	}
}
