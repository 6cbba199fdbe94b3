using System;
using System.IO;
using System.IO.Compression;
using UnityEngine;

public static class Helpers
{
	// The version of the game data shipped with the build; a downloaded update carries a higher one.
	private const int LIVE_DATA_VERSION = 1;

	public static string GetFileFolderPath()
	{
		return PreHelpers.GetFileFolderPath();
	}

	/// <summary>
	/// The preference key PopupNewsFlash stores the downloaded live data version under.
	/// </summary>
	public static string GetLiveDataVersionString()
	{
		return "LiveDataVersion";
	}

	public static int GetLiveDataVersion()
	{
		return LIVE_DATA_VERSION;
	}

	/// <summary>
	/// Unpacks the downloaded shredit.zip into the data folder and reloads what reads it.
	/// </summary>
	public static void LoadGameDataUpdate()
	{
		string folderPath = GetFileFolderPath();
		try
		{
			ZipFile.ExtractToDirectory(folderPath + "shredit.zip", folderPath, true);
		}
		catch (Exception e)
		{
			Debug.Log("Game data update could not be unpacked: " + e.Message);
			return;
		}

		ShopItemsManager.Reload();
		StickerItemsManager.Reload();
		DailyChallengeDataManager.Reload();
		SettingsManager.Reload();
	}

	public static void WriteAllBytes(string path, byte[] bytes)
	{
		try
		{
			File.WriteAllBytes(path, bytes);
		}
		catch (Exception e)
		{
			Debug.Log("File write failed: " + path + " " + e.Message);
		}
	}

	/// <summary>
	/// Blocks GUI input while a purchase or restore runs.
	/// </summary>
	public static void LockView(bool lockView)
	{
		if (UIManager.instance != null)
		{
			UIManager.instance.blockInput = lockView;
		}
	}

	/// <summary>
	/// True while any popup shows its "GuiElements".
	/// </summary>
	public static bool ArePopupsActive()
	{
		foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
		{
			if (!behaviour.GetType().Name.StartsWith("Popup"))
			{
				continue;
			}
			Transform guiElements = behaviour.transform.Find("GuiElements");
			if (guiElements != null && guiElements.gameObject.activeSelf)
			{
				return true;
			}
		}
		return false;
	}

	public static bool IsHalloween()
	{
		DateTime now = DateTime.Now;
		return now.Month == 10 && now.Day >= 24;
	}
}
