/*
 * Collecting a coin only calls deactivate, which CoinObject inherits from CollidableObject.
 */
using UnityEngine;

public class CoinObject : CollidableObject
{
	public void collectCoin()
	{
		deactivate();
	}
}
