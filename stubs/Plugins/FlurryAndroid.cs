// Stand-in for the Flurry analytics and ads plug-in for Android (FlurryAndroid, FlurryAdPlacement):
// sessions, events and ad requests are logged with Debug.Log; no ad is fetched or shown and
// nothing is sent anywhere.
using System.Collections.Generic;
using UnityEngine;

public enum FlurryAdPlacement
{
	kFlurryAdPlacementInline
}

public static class FlurryAndroid
{
	public static void onStartSession(string apiKey, bool reportSession, bool enableLogDebug)
	{
		Debug.Log("Flurry session started");
	}

	public static void fetchAdsForSpace(string adSpace, FlurryAdPlacement adSize)
	{
		Debug.Log("Flurry fetch ad: " + adSpace);
	}

	public static void displayAd(string adSpace, FlurryAdPlacement adSize, long timeout)
	{
		Debug.Log("Flurry display ad: " + adSpace);
	}

	public static void removeAd(string adSpace)
	{
		Debug.Log("Flurry remove ad: " + adSpace);
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<string, string> pair in parameters)
		{
			pairs.Add(pair.Key + "=" + pair.Value);
		}
		Debug.Log("Flurry event: " + eventName + " " + string.Join(", ", pairs));
	}

	public static void logEvent(string eventName, bool isTimed)
	{
		Debug.Log("Flurry event: " + eventName);
	}
}
