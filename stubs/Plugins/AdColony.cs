// Stand-in for the AdColony video-ads plug-in (rewarded "V4VC" videos): nothing is downloaded or
// shown. A rewarded video plays and finishes at once: started, finished as shown, then a
// successful reward of the zone's amount.
public static class AdColony
{
	public delegate void VideoStartedDelegate();
	public delegate void VideoFinishedDelegate(bool adShown);
	public delegate void V4VCResultDelegate(bool success, string name, int amount);

	public static VideoStartedDelegate OnVideoStarted;
	public static VideoFinishedDelegate OnVideoFinished;
	public static V4VCResultDelegate OnV4VCResult;

	const string currencyName = "Paperclips";
	const int zoneAmount = 20;

	public static int GetV4VCAmount(string zoneId)
	{
		return zoneAmount;
	}

	public static bool ShowV4VC(bool popup, string zoneId)
	{
		if (OnVideoStarted != null)
		{
			OnVideoStarted();
		}
		if (OnVideoFinished != null)
		{
			OnVideoFinished(true);
		}
		if (OnV4VCResult != null)
		{
			OnV4VCResult(true, currencyName, zoneAmount);
		}
		return true;
	}
}
