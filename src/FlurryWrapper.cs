/*
 * Static wrapper over the Android Flurry plugin for starting a session, fetching, showing and
 * removing ads, and logging events. Ad fetch and display are skipped while PlayerManager.AdvertsOn
 * is false, but removal is not.
 */
using System;
using System.Collections.Generic;

public class FlurryWrapper
{
	public FlurryWrapper()
	{

	}	

	public static void StartSession()
	{
		FlurryAndroid.onStartSession("YOUR_FLURRY_API_KEY", reportSession:true, enableLogDebug:false);
	}

	public static void PrefetchAd(string AdSpace = "GameOverScreen")
	{
		if(!PlayerManager.AdvertsOn) return;
		FlurryAndroid.fetchAdsForSpace (AdSpace, FlurryAdPlacement.kFlurryAdPlacementInline);
	}

	public static void ShowAd(string AdSpace = "GameOverScreen")
	{
		if(!PlayerManager.AdvertsOn) return;
		FlurryAndroid.displayAd (AdSpace, FlurryAdPlacement.kFlurryAdPlacementInline, 300L);
	}

	/// <summary>
	/// After removal the same space is prefetched again, and that prefetch still honours AdvertsOn.
	/// </summary>
	public static void HideAd(string AdSpace = "GameOverScreen")
	{
		FlurryAndroid.removeAd (AdSpace);
		PrefetchAd(AdSpace);
	}

	/// <summary>
	/// The event key is category_action upper-cased. Trailing arguments are read as key, value
	/// pairs, so ("a","1","b") sends only a=1. An odd last item is dropped, and a repeated key
	/// keeps its last value.
	/// </summary>
	public static void Log(string category, string action, params string[] keyValuePairs)
	{
		string key = string.Format("{0}_{1}", category, action).ToUpper();
		if(keyValuePairs != null && keyValuePairs.Length >= 2)
		{
			Dictionary<string, string> LogParameters = new Dictionary<string, string>();
			int stringPairsIndex = 0;
			for(int i=0; i<keyValuePairs.Length/2; i++)
			{
				LogParameters[keyValuePairs[stringPairsIndex]] = keyValuePairs[stringPairsIndex+1];
				stringPairsIndex+=2;
			}
			FlurryAndroid.logEvent (key, LogParameters, false);
		}
		else
		{
			FlurryAndroid.logEvent (key, false);
		}
	}
}
