/*
 * Loads the table lazily on the first lookup and keeps it until Reload. The downloaded file is
 * used only when PlayerPrefs holds the live-data version key and the file exists; otherwise the
 * bundled text asset is parsed.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's settings table, Resources/Settings (or the downloaded Settings.txt once live data is
/// stored): one "KEY<TAB>value" entry a line, kept for level -1. A missing setting gives null.
/// </summary>
public static class SettingsManager
{
	private static Dictionary<string, SettingsDataItem> settingsList = null;

	public static string GetSettingsItem(string key, int level = -1)
	{
		if (settingsList == null)
		{
			LoadSettings();
		}

		SettingsDataItem item;
		// A null key would make TryGetValue throw, so it returns null like a missing key does.
		if (key != null && settingsList.TryGetValue(key, out item))
		{
			SettingsDataItemValuePair pair = item.GetValuePair(level);
			if (pair != null)
			{
				return pair.value;
			}
		}
		return null;
	}

	public static void Reload()
	{
		settingsList = null;
		LoadSettings();
	}

	private static void LoadSettings()
	{
		// The table is made before loading, so a missing resource leaves an empty table, which is
		// not retried until Reload.
		settingsList = new Dictionary<string, SettingsDataItem>();

		string text = null;
		string filePath = PreHelpers.GetFileFolderPath() + "Settings.txt";
		if (PlayerPrefsWrapper.HasKey(Helpers.GetLiveDataVersionString()) && File.Exists(filePath))
		{
			text = File.ReadAllText(filePath);
		}
		else
		{
			TextAsset asset = Resources.Load("Settings", typeof(TextAsset)) as TextAsset;
			if (asset == null)
			{
				Debug.Log("Settings file not found.");
				return;
			}
			text = asset.text;
		}

		StringReader reader = new StringReader(text);
		string line;
		while ((line = reader.ReadLine()) != null)
		{
			int tab = line.IndexOf('\t');
			// Lines without a tab, or starting with one (an empty key), are skipped.
			if (tab <= 0)
			{
				continue;
			}
			// Split at the first tab: "SPEED\t 12 " gives key "SPEED" and value "12", and any
			// later tabs stay in the value.
			string key = line.Substring(0, tab);
			SettingsDataItem item;
			if (!settingsList.TryGetValue(key, out item))
			{
				item = new SettingsDataItem();
				item.gameSetting = key;
				settingsList[key] = item;
			}
			item.AddValue(-1, line.Substring(tab + 1).Trim());
		}
	}
}
