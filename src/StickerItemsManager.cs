/*
 * Keeps a static, lazily loaded catalogue of stickers read from a spreadsheet-style text table. If
 * PlayerPrefs holds the live-data version key, the table comes from StickerItems.txt in the file
 * folder; otherwise it comes from the bundled StickerItems resource. Every public query loads the
 * table on first use and then scans the list in order, so the first matching entry wins. The
 * parser reads one table cell per line and maps the ten cells of each row, in order, onto a
 * StickerItemData through UpdateItemData.
 */
using System.IO;
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class StickerItemData
{
    public string           id;
    
    public int              row;
    public int              column;
    public int              page;

    public eStickerType     type;

    public string           guiTexture2D;
    public string           rewardItem;

    public eItemState       state;
    public int              probability;
    
    public int              paperclipsValue;

    public StickerItemData()
    {
        id = string.Empty;
        row = 0;
        column = 0;
        page = 0;
        type = eStickerType.NORMAL;
        guiTexture2D = string.Empty;
        rewardItem = string.Empty;
        state = eItemState.NULL;
        // Probability starts at 1 and type at NORMAL, so a row whose cell for either is empty
        // still gets a usable value.
        probability = 1;
        paperclipsValue = 0;
    }

    public StickerItemData Copy()
    {
		StickerItemData ItemData = new StickerItemData();

        ItemData.id = id;
        ItemData.row = row;
        ItemData.column = column;
        ItemData.page = page;
        ItemData.type = type;
        ItemData.guiTexture2D = guiTexture2D;
        ItemData.rewardItem = rewardItem;
        ItemData.state = state;
        ItemData.probability = probability;
        ItemData.paperclipsValue = paperclipsValue;

        return ItemData;
    }
}

public class StickerItemsManager
{
    /// <summary>
    /// Shared by all queries. Reload and each load clear and refill this same list rather than
    /// replacing it.
    /// </summary>
    static private List<StickerItemData> itemList = new List<StickerItemData>(64);
    static private bool isItemListLoaded = false;

    /// <summary>
    /// Behaves the same as GetItem: it returns the first entry with that id, or null.
    /// </summary>
    static public StickerItemData StickerItemData(string itemId)
    {
        if (!isItemListLoaded)
        {
            LoadItemsList();
        }

        foreach (StickerItemData itemData in itemList)
        {
            if (itemId == itemData.id)
            {
                return itemData;
            }
        }

        return null;    // if not found
    }

    static public StickerItemData GetItem(string id)
    {
        if (!isItemListLoaded)
        {
            LoadItemsList();
        }

        foreach (StickerItemData itemData in itemList)
        {
            if (itemData.id == id)
            {
                return itemData;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns only an entry of type REWARD on that row and page, or null when the page has none on
    /// the row.
    /// </summary>
    static public StickerItemData GetRewardItem(int Row, int Page)
    {
        if (!isItemListLoaded)
        {
            LoadItemsList();
        }

        foreach (StickerItemData itemData in itemList)
        {
            if (itemData.type == eStickerType.REWARD && itemData.row == Row && itemData.page == Page)
            {
                return itemData;
            }
        }

        return null;
    }

    static public List<StickerItemData> GetItemsByRow(int Row, int Page, eStickerType Type)
    {
        if (!isItemListLoaded)
        {
            LoadItemsList();
        }

        // A new list is built on each call, but it holds the catalogue's own objects, so changing
        // an item in it changes the catalogue.
        List<StickerItemData> items = new List<StickerItemData>();

        foreach (StickerItemData itemData in itemList)
        {
            if (itemData.type == Type && itemData.row == Row && itemData.page == Page)
            {
                items.Add(itemData);
            }
        }

        return items;
    }

    static public List<StickerItemData> GetItemsByColumnPage(int Column, int Page, eStickerType Type)
    {
        if (!isItemListLoaded)
        {
            LoadItemsList();
        }

        List<StickerItemData> items = new List<StickerItemData>();

        foreach (StickerItemData itemData in itemList)
        {
            if (itemData.type == Type && itemData.column == Column && itemData.page == Page)
            {
                items.Add(itemData);
            }
        }

        return items;
    }

    static public int GetMaxRows(eStickerType Type, int Page)
    {
        if (!isItemListLoaded)
        {
            LoadItemsList();
        }

        int maxRows = 0;
        foreach (StickerItemData itemData in itemList)
        {
            if (itemData.type == Type && itemData.row > maxRows && itemData.page == Page)
            {
                maxRows = itemData.row;
            }
        }

        // Returns the highest row index plus one. Rows 0 to 4 give 5, and a type or page with no
        // entries still gives 1.
        return maxRows + 1;
    }

    static public int GetMaxPages()
    {
        if (!isItemListLoaded)
        {
            LoadItemsList();
        }

        int maxPage = 0;
        foreach (StickerItemData itemData in itemList)
        {
            if (itemData.page > maxPage)
            {
                maxPage = itemData.page;
            }
        }

        // Returns the highest page index plus one, and 1 when the list is empty.
        return maxPage + 1;
    }

    static public int GetCurrentPage(eStickerType Type)
    {
        if (!isItemListLoaded)
        {
            LoadItemsList();
        }

        int maxPages = GetMaxPages();
        for(int i = 0; i < maxPages; ++i)
        {
            // found counts this page's stickers of the type, and counter counts how many of them
            // the player owns.
            int found = 0;
            int counter = 0;
            int quantity = 0;
            bool bIsNew = false;

            foreach (StickerItemData itemData in itemList)
            {
                if(itemData.type == Type && itemData.page == i)
                {
                    ++found;
                    // Quantity and bIsNew only receive the call's outputs and are not used.
                    if(PlayerManager.IsStickerOwned(itemData.id, ref quantity, ref bIsNew))
                    {
                        ++counter;
                    }
                }
            }

            // A page with no stickers of the type has 0 < 0 false and is passed over. For example,
            // if page 0 has all 8 of its stickers owned and page 1 has 5 of 8 owned, the result is
            // 1.
            if (counter < found)
            {
                return i;
            }
        }

        // When every page is complete, the last page is returned.
        return maxPages - 1;
    }

    static public int GetNumItems()
    {
        if (!isItemListLoaded)
        {
            LoadItemsList();
        }

        return itemList.Count;
    }

    /// <summary>
    /// Clearing the flag first is what lets LoadItemsList run again, since its guard returns at
    /// once while the flag is set.
    /// </summary>
    static public void Reload()
    {
        isItemListLoaded = false;
        LoadItemsList();
    }

    static private bool LoadItemsList()
    {
        if (isItemListLoaded)
        {
            return true;
        }

        // The flag is set before parsing, so if the bundled resource is missing, false is returned
        // with the flag still set and the list left as it was.
        isItemListLoaded = true;

        StringReader reader = null;

        if(PlayerPrefsWrapper.HasKey(Helpers.GetLiveDataVersionString()))
        {
            string FilesPath = PreHelpers.GetFileFolderPath();
            string path = FilesPath + "StickerItems.txt";
            string readtext = null;

            try
            {
                using (StreamReader strReader = new StreamReader(path))
                {
                    readtext = strReader.ReadToEnd();
                }
            }
            catch
            {
                // The read error is swallowed and readtext stays null; the check below handles it.
                PlayerPrefsWrapper.DeleteKey(Helpers.GetLiveDataVersionString());
            }

            // A file that could not be read or is cut short before its closing table line is
            // dropped; with the key deleted, the retry takes the bundled resource branch.
            if (readtext == null || readtext.IndexOf("</Table>") == -1)
            {
                PlayerPrefsWrapper.DeleteKey(Helpers.GetLiveDataVersionString());
                // The flag must be cleared here, or the recursive call would return true at once
                // from its guard.
                isItemListLoaded = false;
                return LoadItemsList();
            }
            reader = new StringReader(readtext);
        }
        else
        {
            string path = "StickerItems/StickerItems";
            TextAsset ta = (TextAsset)Resources.Load(path, typeof(TextAsset));
            if (ta == null)
            {
                Debug.Log(path + " file not found.");
                return(false);
            }
            reader = new StringReader(ta.text);
        }
        
        if (itemList == null)
        {
            itemList = new List<StickerItemData>(64);
        }
        itemList.Clear();
      
        string         token  = string.Empty;
        string         line   = string.Empty;

        Int32          nFields          = 10;
        Int32          fieldIndex       = 0;
        Int32          itemIndex        = 0;
        Int32          headerRows       = 0;
        Int32          startCharIndex   = 0;
        
        // make sure we don't have preceeding garbage
        Boolean        readyForParse = false;
        
        // Skips the header rows, up to the sixth "<Row" line.
        while (!readyForParse)
        {
            // split this line into columns
            line = reader.ReadLine();

            Int32 rowIdx = line.IndexOf ("<Row");
            if (rowIdx != -1)
                ++headerRows;
            if (headerRows == 6)
                readyForParse = true;
        }
        
        while (true)
        {            
            Boolean        newItem = false;         
           
            Int32          greaterThanIndex = 0;
            Int32          endIndex         = 0;

            fieldIndex = 0;

            // split this line into columns
            line = reader.ReadLine();            
            
            // A cell is taken as the text between the first '>' after "><" and the next '<'. In
            // <A><B>xyz</B></A> that gives "xyz".
            startCharIndex = line.IndexOf ("><");
            if (startCharIndex != -1)
            {
                greaterThanIndex = line.IndexOf (">", startCharIndex + 2);
                if (greaterThanIndex != -1)    // is a column
                {
                    endIndex = line.IndexOf ("<", greaterThanIndex);
                    if (endIndex != -1)    // is a column
                    {        
                        token = line.Substring(greaterThanIndex + 1, endIndex - (greaterThanIndex + 1));
                    
                        // new item
                        itemList.Add( new StickerItemData() );
                        // The item must be added before UpdateItemData runs, because
                        // UpdateItemData writes to itemList[itemIndex]. itemIndex rises once per
                        // added item, so the two stay in step.
                        UpdateItemData(itemIndex, fieldIndex, token);
                        
                        newItem = true;
                    }
                }                
                ++fieldIndex;
            }
            
            // A row whose first line yields no token adds no item, and the scan below skips the
            // rest of that row.
            if (newItem)
            {          
                // Each remaining field takes exactly one line. A line without a cell value still
                // uses up its field index, and that field keeps its constructor default.
                for (; fieldIndex < nFields; fieldIndex++)
                {
                    // split this line into columns
                    line = reader.ReadLine();
                    
                    startCharIndex     = line.IndexOf ("><");
                    if (startCharIndex != -1)
                    {
                    	greaterThanIndex   = line.IndexOf (">", startCharIndex + 2);
                    	if (greaterThanIndex != -1)    // is a column
                    	{        
	                        endIndex           = line.IndexOf ("<", greaterThanIndex);
	                        if (endIndex != -1)    // is a column
	                        {        
	                            token = line.Substring(greaterThanIndex + 1, endIndex - (greaterThanIndex + 1));
	                            UpdateItemData(itemIndex, fieldIndex, token);
	                        }
	                    }
                    }
                        
                }
            
                ++itemIndex;
            }
            
            // go forward to the beginning of the next row
            while (true)
            {
                line = reader.ReadLine();

                // A row opening is checked before the end of the table, so a line containing both
                // counts as a new row.
                Int32 rowIdx = line.IndexOf ("<Row");
                if (rowIdx != -1)
                    break;

                // end of the table
                Int32 endOfTable = line.IndexOf("Table>");
                // "Table>" matches the closing </Table> line. That is the only way out of the
                // parse, and the reader is disposed there.
                if (endOfTable != -1)
                {
                    reader.Dispose();
                    return(true); // no more lines
                }
            }
        }
    }

    static private void UpdateItemData(Int32 itemIndex, Int32 dataindex, string data)
    {
        // Columns map in order to id, row, column, page, type, guiTexture2D, rewardItem, state,
        // probability and paperclipsValue; an index of 10 or more is ignored.
        switch (dataindex)
        {
            case 0:
                {
                    itemList[itemIndex].id = data;
                } 
				break;

            case 1:
                {
                    itemList[itemIndex].row = System.Int32.Parse(data);
                }
				break;

			case 2:
                {
                    itemList[itemIndex].column = System.Int32.Parse(data);
                }
				break;

			case 3:
                {
                    itemList[itemIndex].page = System.Int32.Parse(data);
                }
				break;

            case 4:
                {
                    try
                    {
                        // Enum.Parse here is case-sensitive, so "REWARD" matches while "reward"
                        // falls back to NORMAL.
                        itemList[itemIndex].type = (eStickerType) Enum.Parse(typeof(eStickerType), data);
                    }
                    catch
                    {
                        Debug.Log("Warning: Sticker type not recognised!");
                        itemList[itemIndex].type = eStickerType.NORMAL;
                    }
                }
				break;
                
            case 5:
                {
                    itemList[itemIndex].guiTexture2D = data;
                } 
				break;
                    
            case 6:
                {
                    itemList[itemIndex].rewardItem = data;
                } 
				break;
                    
            case 7:
                {                    
                    try
                    {
                        itemList[itemIndex].state = (eItemState) Enum.Parse(typeof(eItemState), data);
                    }
                    catch
                    {
                        Debug.Log("Warning: Item state not recognised!");
                        // An unrecognised state falls back to NULL, the same value the constructor
                        // gives.
                        itemList[itemIndex].state = eItemState.NULL;
                    }
                }
				break;
                                    
            case 8:
                {
                    itemList[itemIndex].probability = System.Int32.Parse(data);
                }
				break;
                
            case 9:
                {
                    itemList[itemIndex].paperclipsValue = System.Int32.Parse(data);
                }
				break;
        }
    }
}
