// Stand-in for the UniRate app-rating plug-in: nothing reaches a store or the network. Asking to
// rate logs the store's rating page and counts as rated for this version; the prompt only logs.
using UnityEngine;

public class UniRate
{
	static UniRate instance;

	public bool ratedThisVersion;

	public static UniRate Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new UniRate();
			}
			return instance;
		}
	}

	public void RateIfNetworkAvailable()
	{
		Debug.Log("UniRate: opening the store's rating page");
		ratedThisVersion = true;
	}

	public void ShowPrompt()
	{
		Debug.Log("UniRate: rating prompt shown");
	}
}
