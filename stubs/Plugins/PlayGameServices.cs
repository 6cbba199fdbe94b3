// Stand-in for the Google Play Game Services plug-in (GPGManager's events and PlayGameServices).
// No network: signing in, silently or not, signs in the local user at once and raises
// authenticationSucceededEvent. Achievements unlocked are kept, as the service keeps them, in a file
// under Application.persistentDataPath, and getUnlockedAchievements reads them back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public static class GPGManager
{
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> authenticationFailedEvent;

	internal static void OnAuthenticationSucceeded(string playerId)
	{
		if (authenticationSucceededEvent != null)
		{
			authenticationSucceededEvent(playerId);
		}
	}
}

public static class PlayGameServices
{
	const string LocalPlayerId = "local";

	// A sign-in lasts while the app runs, and belongs to the data folder (the device) it was made on.
	static string signedInFor;

	static string AchievementsFile
	{
		get { return Path.Combine(Application.persistentDataPath, "PlayGameServices.json"); }
	}

	public static void authenticate()
	{
		signedInFor = Application.persistentDataPath;
		Debug.Log("PlayGameServices: signed in as the local player");
		GPGManager.OnAuthenticationSucceeded(LocalPlayerId);
	}

	public static void attemptSilentAuthentication()
	{
		authenticate();
	}

	public static bool isSignedIn()
	{
		return signedInFor == Application.persistentDataPath;
	}

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		if (!isSignedIn())
		{
			Debug.Log("PlayGameServices: not signed in, achievement " + achievementId + " not unlocked");
			return;
		}
		List<string> unlocked = getUnlockedAchievements();
		if (!unlocked.Contains(achievementId))
		{
			unlocked.Add(achievementId);
			File.WriteAllText(AchievementsFile, JsonSerializer.Serialize(unlocked));
		}
		Debug.Log("PlayGameServices: achievement unlocked " + achievementId);
	}

	public static void showAchievements()
	{
		Debug.Log("PlayGameServices: achievements unlocked: " + string.Join(", ", getUnlockedAchievements()));
	}

	public static List<string> getUnlockedAchievements()
	{
		string path = AchievementsFile;
		return File.Exists(path) ? JsonSerializer.Deserialize<List<string>>(File.ReadAllText(path)) : new List<string>();
	}
}
