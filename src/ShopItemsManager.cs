/*
 * Holds the shop catalogue in one static list, which every public lookup fills on first use by
 * calling LoadItemsList. The loader reads a spreadsheet-style XML table and passes each cell to
 * UpdateItemData by its column index. The table comes from a downloaded ShopItems.txt when a
 * live-data version key is stored in player prefs, and from the built-in ShopItems/ShopItems
 * resource otherwise. After parsing, the list is sorted by order priority, so lookups that return
 * the first match see items in that order. Reload clears the loaded flag and parses again into the
 * same list.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class ShopItemsManager 
{
	/// <summary>
	/// Shared by all lookups. The items handed out are the instances stored here, so changes
	/// callers make to them last until the next Reload.
	/// </summary>
	private static List<ShopItemData> itemList = new List<ShopItemData>(64); 
	private static bool isItemListLoaded = false;

	/// <summary>
	/// Linear search by id that returns the first match in sorted order, or null when no item has
	/// that id.
	/// </summary>
	public static ShopItemData GetShopItem(string itemId) 
	{
		if (!isItemListLoaded) LoadItemsList();	
		foreach (ShopItemData itemData in itemList) 
		{
			if (itemId == itemData.id) return itemData;
		}
		return null;
	}

	public static ShopItemData GetShopCharacterItem( eCharacter charId ) 
	{                
		if (!isItemListLoaded) LoadItemsList();
		foreach (ShopItemData itemData in itemList) 
		{
			if (charId == itemData.character && itemData.category == "Character") 
				return itemData;
		}		
		return null;
	}

	public static ShopItemData GetShopItemByIconName( string iconName ) 
	{                
		if (!isItemListLoaded) LoadItemsList();
		foreach (ShopItemData itemData in itemList) 
		{
			if (iconName == itemData.texture2D) return itemData;
		}		
		// Unlike the other single-item lookups, a miss gives a fresh empty item rather than null.
		return new ShopItemData();
	}

	public static List<ShopItemData> GetItemsOwned() 
	{ 
		if (!isItemListLoaded) LoadItemsList();
	 
		List<ShopItemData> ownedList = new List<ShopItemData>();
		
		foreach (ShopItemData itemData in itemList) 
		{
			if (itemData.state == eItemState.OWNED)
				ownedList.Add(itemData);
		}
		
		return ownedList;
	}

	public static List<ShopItemData> GetDefaultItems() 
	{
		if (!isItemListLoaded) LoadItemsList();	
		List<ShopItemData> defaultItemList = new List<ShopItemData>();
		
		foreach (ShopItemData itemData in itemList) 
		{
			// Only the exact text YES marks a default item.
			if (itemData.defaultItem == "YES")
				defaultItemList.Add(itemData);
		}
	
		return defaultItemList;
	}

	public static List<ShopItemData> GetSimilarItems( string id, string guiTexture2D )
	{ 
		if (!isItemListLoaded) LoadItemsList();

		List<ShopItemData> itemDataList = new List<ShopItemData>();

		foreach (ShopItemData itemData in itemList) 
		{
			// The SHOPBOARDS test is on the argument, so without it the result is always empty;
			// the item with the given id is left out of its own matches.
			if (itemData.guiTexture2D == guiTexture2D && guiTexture2D.Contains("SHOPBOARDS") && itemData.id != id)
				itemDataList.Add(itemData);
		}

		return itemDataList;
	}

	public static int GetNumItems() 
	{									
		if (!isItemListLoaded) LoadItemsList();	
		return itemList.Count;					
	}

	public static List<ShopItemData> GetItemsByCharacter(eCharacter character, string category) 
	{ 
		if (!isItemListLoaded) LoadItemsList();	
		List<ShopItemData> itemDataList = new List<ShopItemData>();
	
		foreach (ShopItemData itemData in itemList) 
		{
			// Hidden items are kept only when PlayerManager reports that the player owns them.
			if (character == itemData.character && itemData.category == category) 
			{
				bool skip = false;
				if (itemData.state == eItemState.HIDDEN) 
				{
					skip = true;
					if (PlayerManager.GetShopItemState(itemData.id) == eItemState.OWNED) 
					{
						skip = false;
					}
				}

				if (!skip)
				{
					// A board is left out while some catalogue item names it as its paired item
					// and the player does not own that item; e.g. if board B lists A as paired and
					// B is not owned, A is dropped.
					if(category == "Boards")
					{
						bool paired = false;
					
						foreach (ShopItemData item in itemList)
						{
							if(item.pairedItem == itemData.id && PlayerManager.GetShopItemState(item.id) != eItemState.OWNED)
							{
								paired = true;
							}
						}

						if(!paired)
						{	
							itemDataList.Add(itemData);
						}
					}
					else
					{
						itemDataList.Add(itemData);
					}
				}
			}
		}

		return itemDataList;
	}

	public static string GetItemCategory( string itemId ) 
	{ 
		if (!isItemListLoaded) LoadItemsList();
		foreach (ShopItemData itemData in itemList) 
		{
			if (itemId == itemData.id) return itemData.category;
		}
		// An unknown id gives an empty string, not null.
		return string.Empty;
	}

	public static int GetInGameCostById( string itemId ) 
	{
		if (!isItemListLoaded) LoadItemsList();	
		foreach (ShopItemData itemData in itemList) 
		{
			if (itemId == itemData.id) return itemData.costInGame;
		}
				
		// Zero comes back both for an unknown id and for a free item; a found cost already has its
		// discount taken off during parsing.
		return 0;
	}

	public static void Reload() 
	{
		isItemListLoaded = false;
		// The list is cleared and refilled, not replaced.
		LoadItemsList();
	}

	private static bool LoadItemsList()
	{
		if(isItemListLoaded)
			return true;

		// Set before reading, so the getters' lazy checks do not start a second load; it stays set
		// when the built-in resource is missing and false is returned.
		isItemListLoaded = true;

		StringReader reader = null;

		// The version key marks that a downloaded copy of the table is expected in the data
		// folder; without it the built-in resource is read.
		if (PlayerPrefsWrapper.HasKey(Helpers.GetLiveDataVersionString()))
		{
			var path = PreHelpers.GetFileFolderPath();
			var filename = path + "ShopItems.txt";
			string data = null;
			try
			{
				using (var sr = new StreamReader(filename))
				{
					data = sr.ReadToEnd();
				}
			}
			catch
			{
				// OLD FILE NO LONGER AVAILABLE
				PlayerPrefsWrapper.DeleteKey(Helpers.GetLiveDataVersionString());
			}
			// A file cut short before its closing table line is dropped like an unreadable one.
			if (data == null || data.IndexOf("</Table>") == -1)
			{
				// With the key deleted, the retry takes the built-in branch and cannot repeat.
				PlayerPrefsWrapper.DeleteKey(Helpers.GetLiveDataVersionString());
				isItemListLoaded = false;
				return LoadItemsList();
			}
			reader = new StringReader(data);
		}
		else
		{
			string itemsListFile = "ShopItems/ShopItems";
		
			TextAsset itemsListAsset = (TextAsset)Resources.Load(itemsListFile, typeof(TextAsset));

			if (itemsListAsset == null) 
			{
				Debug.Log(itemsListFile + " file not found.");
				return false;
			}

			reader = new StringReader(itemsListAsset.text);
		}

		if (itemList==null) itemList = new List<ShopItemData>(64);

		itemList.Clear();

		// Parse the file
		string itemData = "";
		string line = "";
		// Each row is read as exactly this many cells, one per line, in the column order
		// UpdateItemData expects.
		const int NUM_COLUMNS = 13;
		int dataIndex = 0;
		int itemIndex = 0;
		int start, end, endX;
		
		// go past first 6 rows of junk
		for(int i = 0; i < 6;)
		{				
			// The loop ends right after the sixth line containing <Row, so the next read is the
			// first cell of that sixth row, which is parsed as an item.
			line = reader.ReadLine();
			
			start = line.IndexOf("<Row");
			if(start != -1)
				i++;				
		}	
		
		// Read the rest of the file
		while(true)
		{ 	
			bool itemAdded = false;
			dataIndex = 0;

			//read the first item - need to check if it's at the <Row> end tag though
			line = reader.ReadLine();		
			// In a cell line shaped like <Cell><Data ...>value</Data></Cell>, "><" is where the
			// cell tag meets the data tag, and the value is the text between the next > and the
			// following <. A first line without "><" adds no item and its row is skipped.
			endX = line.IndexOf("><");
			
			//if at <Row> tag, skip
			if(endX != -1)
			{			
				//try and read the data
				start = line.IndexOf(">", endX+2);
				if(start != -1)
				{
					end = line.IndexOf("<", start);
					if(end != -1)
					{	
						//read the item data into the string and add the item to the list
						itemData = line.Substring(start+1, (end - start)-1);
						// The item is added before its field is set, because UpdateItemData writes
						// through itemList[itemIndex].
						itemList.Add(new ShopItemData());
						UpdateItemData(itemIndex, dataIndex, itemData);
						itemAdded = true;
					}
				}
				dataIndex++;
			}

			//if item is added then read the rest of the items
			if(itemAdded)
			{
				//read all the other items until we reach the end </Row> tag
				while(dataIndex < NUM_COLUMNS)
				{
					// Every remaining column takes one line, and a cell without a readable value
					// still advances dataIndex, leaving that field at its default.
					line = reader.ReadLine();
				
					endX = line.IndexOf("><");
					if(endX != -1)
					{
						start = line.IndexOf(">", endX+2);
						if(start != -1)
						{
							end = line.IndexOf("<", start);
							if(end != -1)
							{
								itemData = line.Substring(start+1, (end - start)-1);

								UpdateItemData(itemIndex, dataIndex, itemData);
							}
						}
					}
					dataIndex++;
				}
				// Counts only added items, so it stays equal to the new item's list index.
				itemIndex++;
			}
			
			//read through the rest of the tags to the start of the next item
			while(true)
			{				
				line = reader.ReadLine();
	
				start = line.IndexOf("<Row");
				if(start != -1)
					break;			

				// Reaching the table's end tag ends parsing; the reader is disposed and the list
				// sorted before returning.
				start = line.IndexOf("Table>");
				if(start != -1)
				{
					reader.Dispose();
					itemList.Sort(delegate(ShopItemData x, ShopItemData y) 
                    { 
						return x.GetOrderPriority() - y.GetOrderPriority();
                    }); 
		
					return true;
				}			
			}
        }       
	}

	
	/// <summary>
	/// Writes one parsed cell into the item at itemIndex, choosing the field by column number;
	/// other column numbers are ignored.
	/// </summary>
	private static void UpdateItemData(int itemIndex, int dataindex, string data)
	{
		switch(dataindex)
		{
		case 0: 
			itemList[itemIndex].id = data;
			break;
		case 1:
			itemList[itemIndex].defaultItem = data;
			break;
		case 2:
			itemList[itemIndex].category = data;
			break;
		case 3:
			itemList[itemIndex].texture2D = data;
			break;
		case 4:
			itemList[itemIndex].guiTexture2D = data;
			break;
		case 5:
			itemList[itemIndex].additionalMesh = data;
			break;
		case 6:
			itemList[itemIndex].pairedItem = data;
			break;
		case 7:
			try{
				// Text that is not an eCharacter name falls back to eCharacter.NULL instead of
				// stopping the load.
				itemList[itemIndex].character = (eCharacter)System.Enum.Parse(typeof(eCharacter), data);
			}catch {
				Debug.Log("Warning: Character state not recognised!");
				itemList[itemIndex].character = eCharacter.NULL;
			}
			break;
		case 8:
			// Scales the sheet's priority by 1000 and adds the row position so equal priorities
			// keep file order; e.g. priority 2 on the item at index 5 gives 2005.
			itemList[itemIndex].orderPriority = (int.Parse(data)*1000)+itemIndex;
			break;
		case 9:
			// int.Parse throws on empty or non-numeric text, and nothing here catches it.
			itemList[itemIndex].costInGame = int.Parse(data);
			break;
		case 10:
			try{
				itemList[itemIndex].state = (eItemState)System.Enum.Parse(typeof(eItemState), data);
			}catch {
				Debug.Log("Warning: Item state not recognised!");
				itemList[itemIndex].state = eItemState.NULL;
			}
			break;
		case 11:
			itemList[itemIndex].discount = int.Parse(data);
			// Needs column 9 parsed first; the discount is a percentage and the cut is truncated,
			// so cost 250 with discount 15 loses 37 (from 37.5) and becomes 213.
			itemList[itemIndex].costInGame -= (int)((float)itemList[itemIndex].costInGame*(float)itemList[itemIndex].discount/100f); //parse as percentage
			break;
		// Changing New Items to a bool
		case 12:
			if(data == "YES")
			{
				itemList[itemIndex].newItem = true;
			}
			else
			{
				itemList[itemIndex].newItem = false;
			}
			break;
		}
	}		
}
