using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's text table, Resources/Text: one "KEY<TAB>text" entry a line, where "\n" in the text
/// is a line break. A key the table lacks is returned as it is.
/// </summary>
public static class TextManager
{
	private static Dictionary<string, string> texts = null;

	public static string GetText(string key)
	{
		if (texts == null)
		{
			LoadTexts();
		}

		string text;
		if (key != null && texts.TryGetValue(key, out text))
		{
			return text;
		}
		return key;
	}

	private static void LoadTexts()
	{
		texts = new Dictionary<string, string>();

		TextAsset asset = Resources.Load("Text", typeof(TextAsset)) as TextAsset;
		if (asset == null)
		{
			Debug.Log("Text file not found.");
			return;
		}

		StringReader reader = new StringReader(asset.text);
		string line;
		while ((line = reader.ReadLine()) != null)
		{
			int tab = line.IndexOf('\t');
			if (tab <= 0)
			{
				continue;
			}
			texts[line.Substring(0, tab)] = line.Substring(tab + 1).Replace("\\n", "\n");
		}
	}
}
