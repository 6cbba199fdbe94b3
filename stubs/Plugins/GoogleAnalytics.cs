// Stand-in for the Google Analytics plug-in (GoogleAnalytics.Client): screen and event hits are
// logged with Debug.Log; nothing is sent anywhere.
using UnityEngine;

public static class GoogleAnalytics
{
	public static class Client
	{
		public static void SendScreenHit(string screenName)
		{
			Debug.Log("GoogleAnalytics screen: " + screenName);
		}

		public static void SendEventHit(string category, string action, string label, float value)
		{
			Debug.Log("GoogleAnalytics event: " + category + " / " + action + " / " + label + " / " + value);
		}
	}
}
