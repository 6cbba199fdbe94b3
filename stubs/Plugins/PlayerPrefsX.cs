// Stand-in for PlayerPrefsX (the array extension of PlayerPrefs): a string array is kept in
// PlayerPrefs as one string under the key given, so PlayerPrefs.DeleteKey(key) removes it.
using System.Text.Json;
using UnityEngine;

public static class PlayerPrefsX
{
	public static void SetStringArray(string key, string[] stringArray)
	{
		PlayerPrefs.SetString(key, JsonSerializer.Serialize(stringArray));
	}

	public static string[] GetStringArray(string key)
	{
		if (!PlayerPrefs.HasKey(key))
		{
			return new string[0];
		}
		return JsonSerializer.Deserialize<string[]>(PlayerPrefs.GetString(key));
	}
}
