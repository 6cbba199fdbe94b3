/*
 * Applies a character's worn shop items to its skin component. UpdateSkin asks PlayerManager for
 * the worn item names and looks each one up through ShopItemsManager. For board and outfit items
 * it loads textures through GetTexture, which builds a Resources path from the character, the
 * category and the texture name. Items of any other category, and names that don't resolve to an
 * item, are skipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterSkinner
{
	#region Public Method
	public CharacterSkinner()
	{

	}	

	/// <summary>
	/// Returns with nothing changed when the worn-item list is null. The skin component is fetched
	/// once before the loop; if it is absent, each resolved item only logs a message.
	/// </summary>
	public static void UpdateSkin(GameObject CharObj, eCharacter CharID)
    {
		List<string> WornItems = PlayerManager.GetWornItems(CharID); // Get all the worn items.
        if (WornItems == null)
            return;

		CharacterSkinInfo sinfo = CharObj.GetComponent(typeof(CharacterSkinInfo)) as CharacterSkinInfo;		
		foreach(string ItemName in WornItems)
        {
			ShopItemData Item = ShopItemsManager.GetShopItem(ItemName);
						
			if (Item == null)
				continue;
            if (sinfo != null)
            {
                switch (Item.category)
                {
                    case "Boards":
                        Texture2D Tex = GetTexture(CharID, "Boards", Item.texture2D);
                        if (Tex != null)
                            sinfo.SetSkin(eCharacterSkinComponentType.Board, Tex, 0);
                        break;
                    case "Outfits":
                        // An outfit's texture2D field may list several comma-separated names, and
                        // each name's position is the slot index passed to SetSkin, so "a,b" fills
                        // slots 0 and 1. The index still advances when a texture fails to load, so
                        // later names keep their slots.
                        string[] Textures = Item.texture2D.Split(new char[] { ',' });
                        int i = 0;
                        foreach (string texture2D in Textures)
                        {
                            Texture2D Tex2 = GetTexture(CharID, "Outfits", texture2D);
                            if (Tex2 != null)
                                sinfo.SetSkin(eCharacterSkinComponentType.Outfit, Tex2, i);
                            i++;
                        }
						sinfo.SetAdditionalMesh(Item.additionalMesh);
                        break;
                }
            }
            else
                Debug.Log("Character missing skinning info!");
        }
	}

	public static Texture2D GetTexture(eCharacter Character, string Type, string Name)
	{
		// The usual path is Skins/<enum member name>/<type>/<name>.
		string Path = "Skins/" + Character.ToString();
		string fullPath = Path + "/" + Type + "/" + Name;
		
		//Special case for shop boards
		if(Name.Contains("SHOPBOARDS"))
		{
			// Names containing SHOPBOARDS ignore character and type: the first 10 characters are
			// cut off and the rest is appended to Skins/SHOPBOARDS, so "SHOPBOARDS/blue" loads
			// "Skins/SHOPBOARDS/blue".
			Path = "Skins/SHOPBOARDS";
			Path += Name.Substring(10, Name.Length - 10);
			fullPath = Path;
		}
		
		// Returns null when nothing loads, after logging it; UpdateSkin skips null textures.
		Texture2D tex = Resources.Load(fullPath, typeof(Texture2D)) as Texture2D;
		if (tex == null)
			Debug.Log("No skin texture for " + Character + "-" + Type + "-"+ Name);
		
		return tex;
	}
	#endregion
}
