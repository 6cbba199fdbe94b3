using UnityEngine;

public class CoinMagnetTrigger : MonoBehaviour 
{
	public void OnTriggerEnter( Collider other )
	{
		// if it collides with a coin, collect the coin
		if ( other.gameObject.layer == LayerMask.NameToLayer( "Coin" ) )
		{
			// Every collider on the Coin layer must carry a CoinObject.
			other.GetComponent<CoinObject>().collectCoin();
		}
	}
}
