using System.Globalization;
using System.IO;
using UnityEngine;

public static class PreHelpers
{
	public static string GetFileFolderPath()
	{
		string path = Application.persistentDataPath;
		if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
		{
			path += Path.DirectorySeparatorChar;
		}
		return path;
	}

	public static string GetLanguageCode()
	{
		return GetDeviceLanguage();
	}

	/// <summary>
	/// The two-letter code of the system language, "en" when the system names none.
	/// </summary>
	public static string GetDeviceLanguage()
	{
		string code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
		if (string.IsNullOrEmpty(code) || code == "iv")
		{
			return "en";
		}
		return code;
	}

	/// <summary>
	/// Moves current towards target, closing the gap at rate per second.
	/// </summary>
	public static void DeltaTend(ref float current, float target, float rate, float dt)
	{
		current += (target - current) * Mathf.Clamp01(rate * dt);
	}
}
