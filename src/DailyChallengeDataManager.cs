/*
 * Loads daily challenge definitions from a table-format text and looks them up by id.
 * LoadChallenges reads a downloaded Challenges.txt when a live-data version key is stored, and
 * otherwise the bundled Challenges resource. It skips the header rows and passes each cell of a
 * data row to UpdateItemData. UpdateItemData keeps the cell values in static fields and creates or
 * updates a ChallengeData when the tenth cell arrives. All state is static and is loaded on the
 * first GetChallengeData call or on Reload.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class DailyChallengeDataManager
{
	public sealed class ChallengeItem
	{
		public ChallengeItem()
		{
			Id = eDailyChallengeType.NULL;
			Target = 0;
		}
		public ChallengeItem(eDailyChallengeType id, int target)
		{
			Id = id;
			Target = target;
		}

		public eDailyChallengeType Id { get; set; }
		public int Target { get; set; }
	}

	public sealed class ChallengeData
	{
		/// <summary>
		/// The capacity of 4 matches the four type and target pairs that one table row supplies;
		/// AddChallengeItem can still add more.
		/// </summary>
		private List<ChallengeItem> challengeItems = new List<ChallengeItem>(4);

		public ChallengeData()
		{
			Id = string.Empty;
			Reward = 0;
		}
		public ChallengeData(string id, int reward, eDailyChallengeType Id0, int target0, eDailyChallengeType Id1, int target1, eDailyChallengeType Id2, int target2, eDailyChallengeType Id3, int target3)
		{
			Id = id;
			Reward = reward;
			
			ChallengeItem item = new ChallengeItem(Id0, target0);
			challengeItems.Add(item);

			item = new ChallengeItem(Id1, target1);
			challengeItems.Add(item);

			item = new ChallengeItem(Id2, target2);
			challengeItems.Add(item);

			item = new ChallengeItem(Id3, target3);
			challengeItems.Add(item);
		}
		

		public string Id { get; set; }
		public int Reward { get; set; }
		public void ClearChallengeItemList()
		{
			challengeItems.Clear();
		}

		public void AddChallengeItem(eDailyChallengeType id, int target)
		{
			ChallengeItem item = new ChallengeItem(id, target);
			challengeItems.Add(item);
		}

		/// <summary>
		/// Returns the stored list itself, so a caller that changes it changes the cached
		/// challenge.
		/// </summary>
		public List<ChallengeItem> GetChallenges()
		{
			return challengeItems;
		}

	}

	/// <summary>
	/// These hold the cells of the row being parsed between calls, so cell 9 can build the entry
	/// from cells 0 to 8.
	/// </summary>
	static string curId;
	static int curReward;
	static eDailyChallengeType curItemId0;
	static int curItemTarget0;
	static eDailyChallengeType curItemId1;
	static int curItemTarget1;
	static eDailyChallengeType curItemId2;
	static int curItemTarget2;
	static eDailyChallengeType curItemId3;
	static int curItemTarget3;

	static List<ChallengeData> challengeDataList = new List<ChallengeData>(32);
	/// <summary>
	/// This is set before parsing starts, so a failed load is not retried by GetChallengeData; only
	/// Reload or the internal retry clear it.
	/// </summary>
	static bool isChallengesLoaded = false;

	public static ChallengeData GetChallengeData(string dailyChallengeId)
	{
		if (!isChallengesLoaded)
		{
			LoadChallenges();
		}
		
		foreach(ChallengeData itr in challengeDataList)
		{
			if (dailyChallengeId == itr.Id)
			{
				return itr;
			}
		}

		return null;
	}
	
	public static void Reload()
	{
		// Clearing the flag first gets LoadChallenges past its early return, so the table is
		// parsed again.
		isChallengesLoaded = false;
		LoadChallenges();
	}
	
	private static bool LoadChallenges()
	{
		if (isChallengesLoaded)
		{
			return true;
		}
		else
		{
			isChallengesLoaded = true;
		}
		
		StringReader stringReader = null;
		if (PlayerPrefsWrapper.HasKey(Helpers.GetLiveDataVersionString()))
		{
			string folderPath = PreHelpers.GetFileFolderPath();
			string filePath = folderPath + "Challenges.txt";
			string text = null;
			try
			{
				using (StreamReader reader = new StreamReader(filePath))
				{
					text = reader.ReadToEnd();
				}
			}
			catch
			{
				// On a read failure the version key is dropped so the next load falls back to
				// resources.
				PlayerPrefsWrapper.DeleteKey(Helpers.GetLiveDataVersionString());
			}
			
			// A file that could not be read or is cut short before its closing table line is
			// dropped; with the key deleted, the retry takes the resource branch.
			if (text == null || text.IndexOf("</Table>") == -1)
			{
				PlayerPrefsWrapper.DeleteKey(Helpers.GetLiveDataVersionString());
				isChallengesLoaded = false;
				// With the key deleted, the recursive call takes the resource branch, so it
				// recurses at most once.
				return LoadChallenges();
			}
			stringReader = new StringReader(text);
		}
		else
		{
			string filePath = "Challenges/Challenges";
			TextAsset Asset = Resources.Load(filePath, typeof(TextAsset))as TextAsset;
			
			if (Asset == null)
			{
				Debug.Log(filePath + " file not found.");
				return false;
			}
			
			stringReader = new StringReader(Asset.text);
		}
		
		// The list is cleared only after a source has opened, so a missing resource leaves the
		// earlier entries in place.
		challengeDataList.Clear();
		
		string currentItemvalue = string.Empty;
		string readin = string.Empty;
		// Each row has ten cells: id, reward, then four pairs of challenge type and target.
		int maxdataIndex = 10;
		int dataindex   = 0;
		int itemIndex   = 0;
		int headerRows 	= 0;
		
		//Skip the header rows, up to the 5th row
		while(true)
		{
			// The fifth "<Row" line is read inside this loop, so the data loop starts on the line
			// after it.
			readin =  stringReader.ReadLine();
			int rowindex = readin.IndexOf("<Row");
			if(rowindex != -1)
			{
				headerRows++;
			}
			
			if(headerRows == 5)
				break;
		}

		while(true)
		{
			dataindex = 0;
			readin = stringReader.ReadLine();			
			
			int startIndex;
			int endIndex;
			int data_endIndex;
			bool hasData = false;

			//Here I read cur item data which is the 0th index
			startIndex = readin.IndexOf("><");
			if(startIndex != -1)
			{
				endIndex = readin.IndexOf(">",startIndex+2);
				if(endIndex != -1)
				{
					data_endIndex = readin.IndexOf("<",endIndex);
					if(data_endIndex != -1)
					{
						currentItemvalue = readin.Substring(endIndex+1,data_endIndex-endIndex-1);
						UpdateItemData(itemIndex,dataindex,currentItemvalue);
						hasData = true;
					}
				}
				
				// The index advances whenever "><" is found, even when no value was taken, but
				// only hasData decides whether the row is read.
				dataindex++;
			}
			
			if(hasData)
			{
				//Read the rest of the item row
				for(;dataindex < maxdataIndex;dataindex++)
				{//get all the item infomation
					readin = stringReader.ReadLine();
					
					startIndex = readin.IndexOf("><");
					if(startIndex != -1)
					{
						endIndex = readin.IndexOf(">",startIndex+2);
						if(endIndex != -1)
						{
							data_endIndex = readin.IndexOf("<",endIndex);
							if(data_endIndex != -1)
							{
								currentItemvalue = readin.Substring(endIndex+1,data_endIndex-endIndex-1);
								
								UpdateItemData(itemIndex,dataindex,currentItemvalue);
							}
						}
					}
					
				}
				
				itemIndex++;
				
			}
			//Here is the time that finish reading data from an item,jump to the next unkown rows
			while(true)
			{
				
				readin = stringReader.ReadLine();
				
				int rowindex = readin.IndexOf("<Row");
				if(rowindex != -1)
				{
					break;
				}
				else
				{
					rowindex = readin.IndexOf("Table>");
					if(rowindex != -1)
					{
						stringReader.Dispose();
						return true;
					}
				}
				
			}
		}
	}
	private static void UpdateItemData(int itemIndex,int dataindex,string data)
	{
		switch(dataindex)
		{
		case 0:
			curId = data;
			break;
		case 1:
			// int.Parse and Enum.Parse throw on text that is not a number or an exact,
			// case-sensitive enum name, and the exception passes out of LoadChallenges.
			curReward = int.Parse(data);
			break;
		case 2:
			curItemId0 = (eDailyChallengeType)System.Enum.Parse (typeof(eDailyChallengeType), data);
			break;
		case 3:
			curItemTarget0 = int.Parse(data);
			break;
		case 4:
			curItemId1 = (eDailyChallengeType)System.Enum.Parse (typeof(eDailyChallengeType), data);
			break;
		case 5:
			curItemTarget1 = int.Parse(data);
			break;
		case 6:
			curItemId2 = (eDailyChallengeType)System.Enum.Parse (typeof(eDailyChallengeType), data);
			break;
		case 7:
			curItemTarget2 = int.Parse(data);
			break;
		case 8:
			curItemId3 = (eDailyChallengeType)System.Enum.Parse (typeof(eDailyChallengeType), data);
			break;
		case 9:
			// The tenth cell completes a row. An entry with the same id is overwritten in place,
			// and otherwise a new entry is added, so for a duplicate id the last row's values sit
			// at the first row's position.
			curItemTarget3 = int.Parse(data);

			// Add
			foreach(ChallengeData itr in challengeDataList)
			{
				if(itr.Id == curId)
				{
					itr.Reward = curReward;
					itr.ClearChallengeItemList();
					itr.AddChallengeItem(curItemId0, curItemTarget0);
					itr.AddChallengeItem(curItemId1, curItemTarget1);
					itr.AddChallengeItem(curItemId2, curItemTarget2);
					itr.AddChallengeItem(curItemId3, curItemTarget3);
					return;					
				}
			}
			ChallengeData newChallenge = new ChallengeData(curId, curReward, curItemId0,curItemTarget0, curItemId1,curItemTarget1, curItemId2,curItemTarget2, curItemId3,curItemTarget3);
			challengeDataList.Add(newChallenge);
			break;
		}
	}
}
