/*
 * A static pass-through to Unity's PlayerPrefs in which every method forwards its arguments
 * unchanged. Here it holds the live-data version flag and the selected character. As in Unity,
 * GetInt without a default gives 0 for a missing key.
 */
using UnityEngine;

public static class PlayerPrefsWrapper
{
	public static int GetInt(string key)
	{
		return PlayerPrefs.GetInt(key);
	}

	public static int GetInt(string key, int defaultValue)
	{
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}

	public static string GetString(string key, string defaultValue)
	{
		return PlayerPrefs.GetString(key, defaultValue);
	}

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}

	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(key);
	}
}
