using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Game Settings Item Value Pair.
/// each value for each fairy level
/// </summary>
public class SettingsDataItemValuePair
{
	public int fairyLevel;
	public string value;

	public SettingsDataItemValuePair(int _fairyLevel, string _value)
	{
		fairyLevel = _fairyLevel;
		value = _value;
	}
}

/// <summary>
/// Game Settings Data Item.
/// Each gameSetting contains settings for each fairyLevel
/// </summary>
public class SettingsDataItem
{
	public string gameSetting;
	public List<SettingsDataItemValuePair> values = new List<SettingsDataItemValuePair>();

	public SettingsDataItem()
	{
		gameSetting = string.Empty;
		values.Clear();
	}

	/// <summary>
	/// Returns the first pair for the level, or null if the level has none.
	/// </summary>
	public SettingsDataItemValuePair GetValuePair(int _fairyLevel)
	{
		foreach(SettingsDataItemValuePair pair in values)
		{
			if(pair.fairyLevel == _fairyLevel)
			{
				return pair;
			}
		}

		return null;
	}

	/// <summary>
	/// The first value stored for a level wins. A later call for the same level is ignored and does
	/// not overwrite it.
	/// </summary>
	public void AddValue(int _fairyLevel, string _value)
	{
		foreach(SettingsDataItemValuePair pair in values)
		{
			if(pair.fairyLevel == _fairyLevel)
			{
				return ;
			}
		}

		values.Add( new SettingsDataItemValuePair(_fairyLevel, _value) );
	}
}
