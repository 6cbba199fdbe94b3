/*
 * Marks a leaf spawn node and selects which animation pair its leaf uses.
 */
using UnityEngine;

public class LeafNode : MonoBehaviour
{
	public eLeftMidRight AnimDirection;
}
