// Stand-in for the Everyplay gameplay recording plug-in: recording is not supported here, so
// IsRecordingSupported answers false and the other calls only log.
using UnityEngine;

public static class Everyplay
{
	public static bool IsRecordingSupported()
	{
		return false;
	}

	public static void StartRecording()
	{
		Debug.Log("Everyplay: recording not supported");
	}

	public static void PauseRecording()
	{
		Debug.Log("Everyplay: recording not supported");
	}

	public static void ResumeRecording()
	{
		Debug.Log("Everyplay: recording not supported");
	}

	public static void StopRecording()
	{
		Debug.Log("Everyplay: recording not supported");
	}

	public static void ShowWithPath(string path)
	{
		Debug.Log("Everyplay: not supported, " + path);
	}
}
