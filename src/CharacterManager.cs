using System;
using UnityEngine;

public class CharacterManager : MonoBehaviour
{
	[Serializable]
	public sealed class Character
	{
		public string name;
		public eCharacter id = eCharacter.NULL;
		// The player object that will be placed on main menu screen
		public GameObject menuStartPosition;
		// The prefab for the main menu
		public GameObject pfbMenu;
		// The prefab for the in-game
		public GameObject pfbGame;
	}
	
	public Character[] characters;
	public static CharacterManager instance = null;
	
	public int GetCharacterSelectedIndex()
	{
		// The stored value is the eCharacter id cast to int, not a position in the characters
		// array.
		return PlayerPrefsWrapper.GetInt("MainMenu_SelectedCharacter", 0);
	}
	
	public GameObject GetCharacterSelected(eLocation location)
	{
		return GetCharacterPrefab((eCharacter)PlayerPrefsWrapper.GetInt("MainMenu_SelectedCharacter", 0), location);
	}
	
	public eCharacter GetCharacterSelectedID()
	{
		return (eCharacter)PlayerPrefsWrapper.GetInt("MainMenu_SelectedCharacter", 0);
	}
	
	/// <summary>
	/// Returns the first entry with a matching id; any location other than IN_GAME gets the menu
	/// prefab. Returns null if no entry has that id.
	/// </summary>
	public GameObject GetCharacterPrefab(eCharacter id, eLocation location)
	{
		foreach (Character item in characters) {
			if (item.id == id) {
				switch (location) {
				case (eLocation.IN_GAME):
					return item.pfbGame;
				default:
					return item.pfbMenu;
				}
			}
		}
		return null;
	}
	
	// Use this for initialization
	void Awake() 
	{
		// Last instance to wake wins; other scripts read it through this static.
		instance = this;
	}
}
