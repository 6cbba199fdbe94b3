/// <summary>
/// The game's calls into Everyplay gameplay recording; recording runs only while the player has
/// Everyplay on.
/// </summary>
public static class EveryplayWrapper
{
	public static void StartRecording()
	{
		if (!PlayerManager.EveryplayOn) return;
		Everyplay.StartRecording();
	}

	public static void PauseRecording()
	{
		Everyplay.PauseRecording();
	}

	public static void ResumeRecording()
	{
		Everyplay.ResumeRecording();
	}

	public static void StopRecording()
	{
		Everyplay.StopRecording();
	}

	public static void ShowHomepageWithPath(string path)
	{
		Everyplay.ShowWithPath(path);
	}
}
