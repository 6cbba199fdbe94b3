// Stand-in for the Etcetera Android plug-in (native web view): no page is opened, the URL is
// logged.
using UnityEngine;

public static class EtceteraAndroid
{
	public static void showWebView(string url)
	{
		Debug.Log("EtceteraAndroid web view: " + url);
	}
}
