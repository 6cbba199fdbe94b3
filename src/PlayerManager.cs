using UnityEngine;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Static store for the player's saved progress. Every public setter writes the whole state back to
/// one JSON file, so each change costs a full file rewrite.
/// </summary>
public class PlayerManager
{
    //static instance variables   
    private static bool isInitialised = false;

    //data
    private static List<PlayerAchievementItemData> achievementItemList = new List<PlayerAchievementItemData>(16);
    private static List<PlayerStickerItemData> stickerItemList = new List<PlayerStickerItemData>(32);
    private static List<PlayerShopItemData> shopItemList = new List<PlayerShopItemData>(32);
    private static List<PlayerCostumeData> costumeList = new List<PlayerCostumeData>(8);
    /// <summary>
    /// Snapshot of costumeList taken by BackupWornItemsList, so worn items can be put back with
    /// RestoreWornItemsList.
    /// </summary>
    private static List<PlayerCostumeData> tempCostumeList = new List<PlayerCostumeData>(8);

    //player data
    private static string name = string.Empty;
    private static int numPaperclips;
    private static int numPaperclipsBonus;
    private static int highScore;
    private static eGameStage highStage = eGameStage.NULL;
    private static int totalRuns;
    private static int longestRun;
    private static int totalLeaves;
    private static int totalTricks;
    private static int charsUsed;
    private static int maxTricksInRun;
    private static int maxAcornsInRun;
    private static int maxFeathersInRun;
    private static int numOutfitsWorn;
    private static int numStickerRowsCollected;
    private static int numStickerPagesCollected;
    private static int numBoardsWorn;
    private static int numVideosShared;
    private static int numScoresShared;
    private static int todaysLeaves;
    private static int todaysAcorns;
    private static int todaysOwls;
    private static int todaysTrickJumps;
    private static int todaysIceReversals;
    private static int todaysFeathers;
    private static int todaysHighScores;
    private static int todaysBonusLeavesUnlocked;
    private static int highScoreTT;
    private static eGameStage highStageTT = eGameStage.NULL;
    private static int totalRunsTT;
    private static int longestRunTT;
    private static int todaysHighScoresTT;
    private static bool musicOn = true;
    private static bool soundOn = true;
    private static bool facebookOn = true;
    private static bool qualityHigh = true;
    private static bool pushNotificationsOn = true;
    private static bool everyplayOn = true;
    private static bool accelerometerOn = false;
    private static bool advertsOn = true;
    private static bool registeredForLeaderboard = false;

    /// <summary>
    /// One achievement the player has earned, keyed by its ID string and saved with its state as an
    /// int.
    /// </summary>
    public class PlayerAchievementItemData
    {
        private string id = string.Empty;
        private eAchievementState state = eAchievementState.NULL;

        public PlayerAchievementItemData()
        {
            id = string.Empty;
            state = eAchievementState.NULL;
        }

        public PlayerAchievementItemData(string _id, eAchievementState _state)
        {
            id = _id;
            state = _state;
        }

        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        public eAchievementState State
        {
            get { return state; }
            set { state = value; }
        }

        /// <summary>
        /// Reads the number after the first underscore in the id, so "ACH_12" gives 12 and an id
        /// with no underscore gives 0. A suffix that is not all digits makes Convert.ToInt32 throw
        /// a FormatException.
        /// </summary>
        public int GetIndex()
        {
            int index = id.IndexOf("_");
            if (index == -1)
            {
                return 0;
            }
            else
            {
                index++;

                string idStr = id.Substring(index, id.Length - index);
                return System.Convert.ToInt32(idStr);
            }
        }

        public void WriteToConsole()
        {
            Debug.Log("-- Player Achievement Item --");
            Debug.Log("id: " + id);
            Debug.Log("state: " + state);
        }

        public static implicit operator JSON(PlayerAchievementItemData Value)
        {
            JSON newValue = new JSON();
            newValue["id"] = Value.id;
            newValue["state"] = (int)Value.state;

            return newValue;
        }

        /// <summary>
        /// A missing "state" key logs a warning and leaves the state as NULL instead of failing the
        /// load.
        /// </summary>
        public static explicit operator PlayerAchievementItemData(JSON Value)
        {
            PlayerAchievementItemData newValue = new PlayerAchievementItemData();
            newValue.id = Value.ToString("id");
            if (false)
            {
                Debug.Log("Achievement item id: " + newValue.id);
            }

            if (Value["state"] != null)
            {
                newValue.State = (eAchievementState)Value.ToInt("state");
                if (false)
                {
                    Debug.Log("item state: " + newValue.State);
                }
            }
            else
            {
                Debug.Log("Warning: Item state not recognised!");
                newValue.State = eAchievementState.NULL;
            }

            return newValue;
        }
    }

    /// <summary>
    /// One shop item the player owns, keyed by the shop item id, with its state saved as an int.
    /// </summary>
    public class PlayerShopItemData
    {
        private string id = string.Empty;
        private eItemState state = eItemState.NULL;

        public PlayerShopItemData()
        {
            id = string.Empty;
            state = eItemState.NULL;
        }

        public PlayerShopItemData(string _id, eItemState _state)
        {
            id = _id;
            state = _state;
        }

        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        public eItemState State
        {
            get { return state; }
            set { state = value; }
        }

        public void WriteToConsole()
        {
            Debug.Log("-- Player Shop Item --");
            Debug.Log("id: " + id);
            Debug.Log("state: " + state);
        }

        public static implicit operator JSON(PlayerShopItemData Value)
        {
            JSON newValue = new JSON();
            newValue["id"] = Value.id;
            newValue["state"] = (int)Value.state;

            return newValue;
        }

        public static explicit operator PlayerShopItemData(JSON Value)
        {
            PlayerShopItemData newValue = new PlayerShopItemData();
            newValue.id = Value.ToString("id");
            if (false)
            {
                Debug.Log("Shop item id: " + newValue.id);
            }

            if (Value["state"] != null)
            {
                newValue.State = (eItemState)Value.ToInt("state");
                if (false)
                {
                    Debug.Log("item state: " + newValue.State);
                }
            }
            else
            {
                Debug.Log("Warning: Item state not recognised!");
                newValue.State = eItemState.NULL;
            }

            return newValue;
        }
    }

    /// <summary>
    /// One owned sticker. Quantity counts duplicates, and IsNew drives the "new stickers" check.
    /// </summary>
    public class PlayerStickerItemData
    {
        private int quantity;
        private bool isNew;
        private string id = string.Empty;

        public PlayerStickerItemData()
        {
            id = string.Empty;
            quantity = 0;
            isNew = false;
        }

        public PlayerStickerItemData(string _id, int _quantity, bool _isNew)
        {
            id = _id;
            quantity = _quantity;
            isNew = _isNew;
        }

        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        public int Quantity
        {
            get { return quantity; }
            set { quantity = value; }
        }
        public bool IsNew
        {
            get { return isNew; }
            set { isNew = value; }
        }

        public void WriteToConsole()
        {
            Debug.Log("-- Player Sticker Item --");
            Debug.Log("id: " + id);
            Debug.Log("quantity: " + quantity);
            Debug.Log("isNew: " + isNew);
        }

        public static implicit operator JSON(PlayerStickerItemData Value)
        {
            JSON newValue = new JSON();
            newValue["id"] = Value.id;
            newValue["quantity"] = Value.quantity;
            newValue["isNew"] = Value.isNew;

            return newValue;
        }

        public static explicit operator PlayerStickerItemData(JSON Value)
        {
            PlayerStickerItemData newValue = new PlayerStickerItemData();
            newValue.id = Value.ToString("id");
            if (false)
            {
                Debug.Log("Sticker item id: " + newValue.id);
            }

            newValue.quantity = Value.ToInt("quantity");
            if (false)
            {
                Debug.Log("quantity: " + newValue.quantity);
            }

            newValue.isNew = Value.ToBoolean("isNew");
            if (false)
            {
                Debug.Log("isNew: " + newValue.isNew);
            }


            return newValue;
        }
    }

    /// <summary>
    /// Items one character is wearing, with at most one entry per shop category once WearItem has
    /// run. The two HasChanged flags are not written by the JSON conversion, so they are false
    /// again after every load.
    /// </summary>
    public class PlayerCostumeData
    {
        private eCharacter id = eCharacter.NULL;
        private List<string> wearingItemList = new List<string>();
        private bool hasChangedOutfit;
        private bool hasChangedBoard;

        public PlayerCostumeData()
        {
            id = eCharacter.NULL;
            wearingItemList.Clear();
            hasChangedOutfit = false;
            hasChangedBoard = false;
        }

        #region Properties
        public eCharacter Id
        {
            get { return id; }
            set { id = value; }
        }
        public List<string> WearingItemList
        {
            get { return wearingItemList; }
            set { wearingItemList = value; }
        }
        public bool HasChangedOutfit
        {
            get { return hasChangedOutfit; }
            set { hasChangedOutfit = value; }
        }
        public bool HasChangedBoard
        {
            get { return hasChangedBoard; }
            set { hasChangedBoard = value; }
        }
        #endregion

        /// <summary>
        /// Deep copy. The new list and strings mean later edits to the live costume list do not
        /// reach the backup.
        /// </summary>
        public PlayerCostumeData Clone()
        {
            PlayerCostumeData retval = new PlayerCostumeData();

            retval.id = id;
            retval.hasChangedOutfit = hasChangedOutfit;
            retval.hasChangedBoard = hasChangedBoard;
            foreach (string wearingItem in wearingItemList)
            {
                retval.wearingItemList.Add(string.Copy(wearingItem));
            }

            return retval;
        }

        public static implicit operator JSON(PlayerCostumeData Value)
        {
            JSON newValue = new JSON();
            newValue["id"] = Value.id;
            newValue["wearingItemList"] = Value.wearingItemList;

            return newValue;
        }

        /// <summary>
        /// The id is read back by name with Enum.Parse, which throws an ArgumentException if the
        /// stored text is not an eCharacter member. The value must round-trip through whatever form
        /// the JSON writer gives the enum.
        /// </summary>
        public static explicit operator PlayerCostumeData(JSON Value)
        {
            PlayerCostumeData newValue = new PlayerCostumeData();

            if (Value["id"] != null)
            {
                newValue.id = (eCharacter)System.Enum.Parse(typeof(eCharacter), Value.ToString("id"));
                if (false)
                {
                    Debug.Log("Character id : " + newValue.id);
                }
            }
            else
            {
                Debug.Log("Warning: Character id not recognised!");
                newValue.id = eCharacter.NULL;
            }

            newValue.wearingItemList.Clear();
            string[] list = Value.ToArray<string>("wearingItemList");
            foreach (string item in list)
            {
                newValue.wearingItemList.Add(item);
            }


            return newValue;
        }

	}

	#region Player data
	/// <summary>
	/// Gets or sets the name.
	/// </summary>
	/// <value>The name.</value>
	public static string Name
	{
		get { return name; }
		// Like every setter below, this saves the whole file straight away.
		set { name = value; SavePlayerData(); }
	}
	/// <summary>
	/// Gets or sets the high score.
	/// </summary>
	/// <value>The high score.</value>
	public static int HighScore
	{
		get { return highScore; }
		set { highScore = value; SavePlayerData(); }
	}
	/// <summary>
	/// Gets or sets the high score.
	/// </summary>
	/// <value>The high score.</value>
	public static int HighScoreTT
	{
        get { return highScoreTT; }
        set { highScoreTT = value; SavePlayerData(); }
	}
	/// <summary>
	/// Gets or sets the high stage.
	/// </summary>
	/// <value>The high stage.</value>
	public static eGameStage HighStage 
	{ 
		get { return highStage; }
		set { highStage = value; SavePlayerData(); }
	}
	/// <summary>
	/// Gets or sets the high stage.
	/// </summary>
	/// <value>The high stage.</value>
	public static eGameStage HighStageTT 
    { 
        get { return highStageTT; }
        set { highStageTT = value; SavePlayerData(); }
    }
	/// <summary>
	/// Gets or sets the total runs.
	/// </summary>
	/// <value>The total runs.</value>
	public static int TotalRuns 
	{ 
		get { return totalRuns; }
		set { totalRuns = value; SavePlayerData(); }
	}
    /// <summary>
    /// Gets or sets the total runs.
    /// </summary>
    /// <value>The total runs.</value>
    public static int TotalRunsTT
    {
        get { return totalRunsTT; }
        set { totalRunsTT = value; SavePlayerData(); }
    }
	/// <summary>
	/// Gets or sets the longest run.
	/// </summary>
	/// <value>The longest run.</value>
	public static int LongestRun 
	{ 
		get { return longestRun; }
		set { longestRun = value; SavePlayerData(); }
	}
    /// <summary>
    /// Gets or sets the longest run.
    /// </summary>
    /// <value>The longest run.</value>
    public static int LongestRunTT
    {
        get { return longestRunTT; }
        set { longestRunTT = value; SavePlayerData(); }
    }
    /// <summary>
	/// Gets or sets the total leaves.
	/// </summary>
	/// <value>The total leaves.</value>
	public static int TotalLeaves 
	{
		get { return totalLeaves; }
		set { totalLeaves = value; SavePlayerData(); }
	}
	/// <summary>
	/// Gets or sets the total tricks.
	/// </summary>
	/// <value>The total tricks.</value>
	public static int TotalTricks 
	{ 
		get { return totalTricks; }
		set { totalTricks = value; SavePlayerData(); }
	}
	/// <summary>
	/// Gets or sets the chars used.
	/// </summary>
	/// <value>The chars used.</value>
	public static int CharsUsed  
	{ 
		get { return charsUsed; }
		set { charsUsed = value; SavePlayerData(); }
	}
	/// <summary>
	/// Gets or sets the max tricks in run.
	/// </summary>
	/// <value>The max tricks in run.</value>
	public static int MaxTricksInRun  
	{ 
		get { return maxTricksInRun; }
		set { maxTricksInRun = value; SavePlayerData(); }
	}
	/// <summary>
	/// Gets or sets the max acorns in run.
	/// </summary>
	/// <value>The max acorns in run.</value>
	public static int MaxAcornsInRun  
	{ 
		get { return maxAcornsInRun; }
		set { maxAcornsInRun = value; SavePlayerData(); }
	}
	/// <summary>
	/// Gets or sets the max feathers in run.
	/// </summary>
	/// <value>The max feathers in run.</value>
	public static int MaxFeathersInRun  
	{ 
		get { return maxFeathersInRun; }
		set { maxFeathersInRun = value; SavePlayerData(); }
	}
	/// <summary>
	/// Gets or sets the num outfits worn.
	/// </summary>
	/// <value>The num outfits worn.</value>
	public static int NumOutfitsWorn  
	{ 
		get { return numOutfitsWorn; }
		set { numOutfitsWorn = value; SavePlayerData(); }
	}
    /// <summary>
    /// Gets or sets the num sticker rows collected.
    /// </summary>
    /// <value>The num sticker rows collected.</value>
    public static int NumStickerRowsCollected
    {
        get { return numStickerRowsCollected; }
        set { numStickerRowsCollected = value; SavePlayerData(); }
    }
    /// <summary>
    /// Gets or sets the num sticker pages collected.
    /// </summary>
    /// <value>The num sticker pages collected.</value>
    public static int NumStickerPagesCollected
    {
        get { return numStickerPagesCollected; }
        set { numStickerPagesCollected = value; SavePlayerData(); }
    }
    /// <summary>
	/// Gets or sets the num boards worn.
	/// </summary>
	/// <value>The num boards worn.</value>
	public static int NumBoardsWorn  
	{ 
		get { return numBoardsWorn; }
		set { numBoardsWorn = value; SavePlayerData(); }
	}
    /// <summary>
    /// Gets or sets the num videos shared.
    /// </summary>
    /// <value>The num videos shared.</value>
    public static int NumVideosShared
    {
        get { return numVideosShared; }
        set { numVideosShared = value; SavePlayerData(); }
    }
    /// <summary>
    /// Gets or sets the num scores shared.
    /// </summary>
    /// <value>The num scores shared.</value>
    public static int NumScoresShared
    {
        get { return numScoresShared; }
        set { numScoresShared = value; SavePlayerData(); }
    }
	/// <summary>
	/// Gets or sets the music on.
	/// </summary>
	/// <value>The music on.</value>
	public static bool MusicOn  
	{ 
		get { return musicOn; }
		set { musicOn = value; SavePlayerData(); }
	}
	/// <summary>
	/// Gets or sets the sound on.
	/// </summary>
	/// <value>The sound on.</value>
	public static bool SoundOn  
	{ 
		get { return soundOn; }
		set { soundOn = value; SavePlayerData(); }
	}
	/// <summary>
	/// Gets or sets the facebook on.
	/// </summary>
	/// <value>The facebook on.</value>
	public static bool FacebookOn  
	{ 
		get { return facebookOn; }
		set { facebookOn = value; SavePlayerData(); }
	}
	/// <summary>
	/// Gets or sets the quality high.
	/// </summary>
	/// <value>The quality high.</value>
	public static bool QualityHigh  
	{ 
		get { return qualityHigh; }
		set { qualityHigh = value; SavePlayerData(); }
	}
	/// <summary>
	/// Gets or sets the push notifications on.
	/// </summary>
	/// <value>The push notifications on.</value>
	public static bool PushNotificationsOn  
	{ 
		get { return pushNotificationsOn; }
		set { pushNotificationsOn = value; SavePlayerData(); }
	}
    /// <summary>
    /// Gets or sets the everyplayOn.
    /// </summary>
    /// <value>The everyplayOn.</value>
    public static bool EveryplayOn
    {
        get { return everyplayOn; }
        set { everyplayOn = value; SavePlayerData(); }
    }
    /// <summary>
    /// Gets or sets the accelerometer on.
    /// </summary>
    /// <value>The accelerometer on.</value>
    public static bool AccelerometerOn
    {
        get { return accelerometerOn; }
        set { accelerometerOn = value; SavePlayerData(); }
    }
    /// <summary>
    /// Gets or sets the todays leaves.
    /// </summary>
    /// <value>The todays leaves.</value>
    public static int TodaysLeaves
    {
        get { return todaysLeaves; }
        // Daily counters accumulate: assigning 3 adds 3 to the current value rather than replacing
        // it. Use ResetDailyChallengeData to bring them back to zero.
        set { todaysLeaves += value; SavePlayerData(); }
    }
    /// <summary>
    /// Gets or sets the todays acorns.
    /// </summary>
    /// <value>The todays acorns.</value>
    public static int TodaysAcorns
    {
        get { return todaysAcorns; }
        set { todaysAcorns += value; SavePlayerData(); }
    }
    /// <summary>
    /// Gets or sets the todays owls.
    /// </summary>
    /// <value>The todays owls.</value>
    public static int TodaysOwls
    {
        get { return todaysOwls; }
        set { todaysOwls += value; SavePlayerData(); }
    }
    /// <summary>
    /// Gets or sets the todays trick jumps.
    /// </summary>
    /// <value>The todays trick jumps.</value>
    public static int TodaysTrickJumps
    {
        get { return todaysTrickJumps; }
        set { todaysTrickJumps += value; SavePlayerData(); }
    }
    /// <summary>
    /// Gets or sets the todays ice reversals.
    /// </summary>
    /// <value>The todays ice reversals.</value>
    public static int TodaysIceReversals
    {
        get { return todaysIceReversals; }
        set { todaysIceReversals += value; SavePlayerData(); }
    }
    /// <summary>
    /// Gets or sets the todays feathers.
    /// </summary>
    /// <value>The todays feathers.</value>
    public static int TodaysFeathers
    {
        get { return todaysFeathers; }
        set { todaysFeathers += value; SavePlayerData(); }
    }
    /// <summary>
    /// Gets or sets the todays high scores.
    /// </summary>
    /// <value>The todays high scores.</value>
    public static int TodaysHighScores
    {
        get { return todaysHighScores; }
        set { todaysHighScores += value; SavePlayerData(); }
    }
    /// <summary>
	/// Gets or sets the todays high scores.
	/// </summary>
	/// <value>The todays high scoresTT.</value>
	public static int TodaysHighScoresTT
    {
		get { return todaysHighScoresTT; }
		set { todaysHighScoresTT += value; SavePlayerData(); }
	}
    /// <summary>
	/// Gets or sets the todays bonus leaves unlocked.
	/// </summary>
	/// <value>The todays bonus leaves unlocked.</value>
	public static int TodaysBonusLeavesUnlocked
	{
        get { return todaysBonusLeavesUnlocked; }
		set { todaysBonusLeavesUnlocked += value; SavePlayerData(); }
	}
    /// <summary>
    /// Gets or sets the adverts on.
    /// </summary>
    /// <value>The adverts on.</value>
    public static bool AdvertsOn
    {
        get { return advertsOn; }
        set { advertsOn = value; SavePlayerData(); }
    }
    /// <summary>
    /// Gets or sets the registered for leaderboard.
    /// </summary>
    /// <value>The registered for leaderboard.</value>
    public static bool RegisteredForLeaderboard
    {
        get { return registeredForLeaderboard; }
        set { registeredForLeaderboard = value; SavePlayerData(); }
    }
	#endregion

	#region constructors
	/// <summary>
	/// Runs the first time PlayerManager is touched, so any static access loads or creates the save
	/// file.
	/// </summary>
	static PlayerManager() 
	{
        Init();
	}
	#endregion

	#region Daily challenge
	/// <summary>
	/// Updates the daily challenge data.
	/// </summary>
	/// <param name="numLeaves">Number leaves.</param>
	/// <param name="numAcorns">Number acorns.</param>
	/// <param name="numOwls">Number owls.</param>
	/// <param name="numTrickJumps">Number trick jumps.</param>
	/// <param name="numIceReversals">Number ice reversals.</param>
	/// <param name="numFeathers">Number feathers.</param>
    /// <param name="numBonusLeavesUnlocked">Number bonus leaves unlocked.</param>
	/// <param name="isHighScore">If set to <c>true</c> is high score.</param>
	/// <param name="savePlayerData">If set to <c>true</c> save player data.</param>
    public static void UpdateDailyChallengeData(int numLeaves,
                                                int numAcorns,
                                                int numOwls,
                                                int numTrickJumps,
                                                int numIceReversals,
                                                int numFeathers,
                                                int numBonusLeavesUnlocked,
                                                bool isHighScore,
                                                bool savePlayerData = true)
    {
        todaysLeaves += numLeaves;
        todaysAcorns += numAcorns;
        todaysOwls += numOwls;
        todaysTrickJumps += numTrickJumps;
        todaysIceReversals += numIceReversals;
        todaysFeathers += numFeathers;
        todaysBonusLeavesUnlocked += numBonusLeavesUnlocked;

        if (isHighScore)
        {
            if (GameManager.instance.GameMode == eGameMode.TIME_TRIAL)
            {
                todaysHighScoresTT ++;
            }
            else if (GameManager.instance.GameMode == eGameMode.NORMAL)
            {
                todaysHighScores++;
            }
        }


        // Pass false when more changes follow, so the file is written once at the end.
        if (savePlayerData)
        {
            SavePlayerData();
        }
    }
    /// <summary>
	/// Resets the daily challenge data.
	/// </summary>
	/// <param name="savePlayerData">If set to <c>true</c> save player data.</param>
    public static void ResetDailyChallengeData(bool savePlayerData = true)
    {
        PlayerPrefsWrapper.SetString("DailyChallenge0", string.Empty);
        PlayerPrefsWrapper.SetString("DailyChallenge1", string.Empty);
        PlayerPrefsWrapper.SetString("DailyChallenge2", string.Empty);
        PlayerPrefsWrapper.SetString("DailyChallenge3", string.Empty);

        todaysLeaves = 0;
        todaysAcorns = 0;
        todaysOwls = 0;
        todaysTrickJumps = 0;
        todaysIceReversals = 0;
        todaysFeathers = 0;
        todaysHighScores = 0;
        todaysHighScoresTT = 0;
        todaysBonusLeavesUnlocked = 0;

        if (savePlayerData)
        {
            SavePlayerData();
        }
    }
    #endregion

	#region Data
	/// <summary>
	/// Updates the quality.
	/// </summary>
	public static void UpdateQuality()
	{
		if (qualityHigh == true)
		{
			QualitySettings.currentLevel = QualityLevel.Good;
			Time.fixedDeltaTime = 1f/30f;
		}
		else
		{
			QualitySettings.currentLevel = QualityLevel.Simple;
			Time.fixedDeltaTime = 1f/30f;
		}
	}

	/// <summary>
	/// Backups the worn items list.
	/// </summary>
	public static void BackupWornItemsList()
	{
		tempCostumeList = new List<PlayerCostumeData>();
		foreach (PlayerCostumeData costumeData in costumeList)
		{
            PlayerCostumeData newCostumeData = costumeData.Clone();
			tempCostumeList.Add(newCostumeData);
		}
	}

	/// <summary>
	/// Restores the worn items list.
	/// </summary>
	public static void RestoreWornItemsList()
	{
		costumeList.Clear();
		costumeList = tempCostumeList;
		BackupWornItemsList();
	}

	/// <summary>
	/// Returns the live list rather than a copy, so callers' edits change saved data without
	/// saving. Null means the character has no costume entry. With duplicate ids, the last match
	/// wins because the loop does not stop early.
	/// </summary>
	public static List<string> GetWornItems(eCharacter id)
	{
		PlayerCostumeData foundItem = null;
		foreach (PlayerCostumeData item in costumeList)
		{
			if (item.Id == id)
			{
				foundItem = item;
			}
		}
		
		if (foundItem != null)
		{
			return foundItem.WearingItemList;
		}

		return null;
	}
	
	public static bool HasChangedOutfit(eCharacter id)
	{
		PlayerCostumeData foundItem = null;
		foreach (PlayerCostumeData item in costumeList)
		{
			if (item.Id == id)
			{
				foundItem = item;
			}
		}
		
		if (foundItem != null)
		{
			return foundItem.HasChangedOutfit;
		}
		
		return false;
	}
	
	public static bool HasChangedBoard(eCharacter id)
	{
		PlayerCostumeData foundItem = null;
		foreach (PlayerCostumeData item in costumeList)
		{
			if (item.Id == id)
			{
				foundItem = item;
			}
		}
		
		if (foundItem != null)
		{
			return foundItem.HasChangedBoard;
		}

		return false;
	}

	/// <summary>
	/// Returns the first achievement still in the ACHIEVED state, in list order, or null when there
	/// is none.
	/// </summary>
	public static PlayerAchievementItemData GetFirstUnshownAchievement()
	{
		foreach (PlayerAchievementItemData item in achievementItemList)
		{
			if (item.State == eAchievementState.ACHIEVED)
			{
				return item;
			}
		}

		return null;
	}

	/// <summary>
	/// Determines whether this instance is wearing item from the specified category.
	/// </summary>
	/// <returns><c>true</c> if this instance is wearing item the specified category; otherwise, <c>false</c>.</returns>
	/// <param name="id">Identifier.</param>
	/// <param name="category">Category.</param>
	public static bool IsWearingCategoryItem(eCharacter id, string category)
	{
		PlayerCostumeData foundItem = null;
		foreach (PlayerCostumeData item in costumeList)
		{
			if (item.Id == id)
			{
				foundItem = item;
			}
		}
		
		if (foundItem != null)
		{
			for (int i = 0; i < foundItem.WearingItemList.Count; i ++)
			{
				string wearingItemId = foundItem.WearingItemList[i];
				ShopItemData wearingItem = ShopItemsManager.GetShopItem(wearingItemId);
				if (wearingItem != null && wearingItem.category == category)
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Wears the item.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="wearItemId">Wear item identifier.</param>
    /// <param name="saveData">If set to <c>true</c> save data.</param>
	public static void WearItem(eCharacter id, string wearItemId, bool saveData = true)
	{
		ShopItemData item = ShopItemsManager.GetShopItem(wearItemId);
		if (item != null)
		{
			PlayerCostumeData foundItem = null;
			foreach (PlayerCostumeData costumeItem in costumeList)
			{
				if (costumeItem.Id == id)
				{
					foundItem = costumeItem;
				}
			}

			if (foundItem == null)
			{
				foundItem = new PlayerCostumeData();
				foundItem.Id = id;
				costumeList.Add(foundItem);
			}
			
			bool foundInCategory = false;
			for (int i = 0; i < foundItem.WearingItemList.Count; i ++)
			{
				string wearingItemId = foundItem.WearingItemList[i];
				ShopItemData wearingItem = ShopItemsManager.GetShopItem(wearingItemId);
				if (wearingItem != null && wearingItem.category == item.category)
				{
					foundItem.WearingItemList[i] = wearItemId;
					foundInCategory = true;

					// Only the category names "Boards" and "Outfits" set the change flags; other
					// categories are worn without marking anything.
					if (item.category == "Boards")
					{
						foundItem.HasChangedBoard = true;
					}

					if (item.category == "Outfits")
					{
						foundItem.HasChangedOutfit = true;
					}
				}
			}

			if (!foundInCategory)
			{
				foundItem.WearingItemList.Add(wearItemId);

				if (item.category == "Boards")
				{
					foundItem.HasChangedBoard = true;
				}
				
				if (item.category == "Outfits")
				{
					foundItem.HasChangedOutfit = true;
				}
	        }

            if (saveData)
            {
			    SavePlayerData();
		    }
		}
	}
	#endregion


	#region Shop
	/// <summary>
	/// Gets the state of the shop item.
	/// </summary>
	/// <returns>The shop item state.</returns>
	/// <param name="itemId">Item identifier.</param>
	public static eItemState GetShopItemState(string itemId)
	{
		foreach (PlayerShopItemData shopItem in shopItemList)
		{
			if (itemId == shopItem.Id)
            {
                return shopItem.State;
            }
		}

        return eItemState.NULL;
	}
    /// <summary>
	/// Determines whether this instance is sticker owned the specified itemId.
	/// </summary>
	/// <returns><c>true</c> if this instance is sticker owned the specified itemId; otherwise, <c>false</c>.</returns>
	/// <param name="itemId">Item identifier.</param>
	public static bool IsStickerOwned(string itemId, ref int OutQuantity, ref bool bIsNew)
    {
        OutQuantity = 0;
        foreach (PlayerStickerItemData stickerItem in stickerItemList)
        {
            if (itemId == stickerItem.Id)
            {
                OutQuantity = stickerItem.Quantity;
                bIsNew = stickerItem.IsNew;
                return true;
            }
        }
        
		
        return false;
    }
    /// <summary>
    /// Clears the sticker is new flags.
    /// </summary>
    /// <param name="Type">Type.</param>
    public static void ClearStickerIsNewFlags(eStickerType Type)
    {
        foreach(PlayerStickerItemData stickerItem in stickerItemList)
        {
            StickerItemData stickerItemData = StickerItemsManager.GetItem(stickerItem.Id);
            if (stickerItemData != null && stickerItemData.type == Type)
            {
                stickerItem.IsNew = false;
            }
        }

        SavePlayerData();
    }
    /// <summary>
    /// Removes the sticker.
    /// </summary>
    /// <param name="id">Identifier.</param>
    public static void RemoveSticker(string id)
    {
        foreach(PlayerStickerItemData stickerItem in stickerItemList)
        {
            if (stickerItem.Id == id)
            {
                stickerItem.Quantity -= 1;
                stickerItem.IsNew = false;
                if (stickerItem.Quantity <= 0)
                {
                    // Returning straight after Remove keeps the foreach from going on over the
                    // changed list, which would throw.
                    stickerItemList.Remove(stickerItem);
                    SavePlayerData();
                    return;
                }
            }
        }
        
        SavePlayerData();
    }
    /// <summary>
    /// Sets the sticker is new.
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="bIsNew">If set to <c>true</c> b is new.</param>
    public static void SetStickerIsNew(string id, bool bIsNew)
    {
        foreach(PlayerStickerItemData stickerItem in stickerItemList)
        {
            if (stickerItem.Id == id)
            {
                stickerItem.IsNew = bIsNew;
            }
        }
        
        SavePlayerData();
    }

    /// <summary>
    /// Ares the new stickers available.
    /// </summary>
    /// <returns><c>true</c> if are new stickers available; otherwise, <c>false</c>.</returns>
    public static bool AreNewStickersAvailable()
    {
        foreach(PlayerStickerItemData stickerItem in stickerItemList)
        {
            if (stickerItem.IsNew)
            {
                return true;
            }
        }

        return false;
    }
	/// <summary>
	/// Adds a sticker for a given game stage.
	/// </summary>
	/// <param name="gameStage">Stage.</param>
	public static void AddSticker(eGameStage gameStage)
	{
		int col = ((int)gameStage)-1;
		if (col < 0)
		{
			return;
		}
		if (col > 4)
		{
			return;
		}
		int page = StickerItemsManager.GetCurrentPage(eStickerType.NORMAL);
		List<StickerItemData> list = StickerItemsManager.GetItemsByColumnPage(col, page, eStickerType.NORMAL);
		
		int numActiveStickers = 0;
		foreach (StickerItemData item in list)
		{
			numActiveStickers += item.probability;
		}
		// When every item in the column has probability 0, or the column is empty, nothing is
		// awarded, and Random.Range is never called with an empty span.
		if (numActiveStickers <= 0)
		{
			return;
		}
		
		// Weighted pick, where the upper bound of Random.Range is exclusive. For weights 3 and 1,
		// the total is 4 and rnd is 0 to 3. Values 0 to 2 pick the first sticker and 3 picks the
		// second.
		int rnd = UnityEngine.Random.Range(0, numActiveStickers);
		numActiveStickers = 0;
		foreach (StickerItemData item in list)
		{
			numActiveStickers += item.probability;
			if (rnd < numActiveStickers)
			{
				Debug.Log ("Adding sticker " + item.id + " for probability " +  rnd + "/" + numActiveStickers);
				
				foreach(PlayerStickerItemData stickerItem in stickerItemList)
				{
					if (stickerItem.Id == item.id)
					{
						stickerItem.Quantity += 1;
						stickerItem.IsNew = true;
						// Reward checks run before saving, so a completed row or page is awarded
						// and stored in the same write.
						UpdateRewardStickers();
						SavePlayerData();
						return;
					}
				}
				
				PlayerStickerItemData newStickerItem = new PlayerStickerItemData();
				newStickerItem.Id = item.id;
				newStickerItem.IsNew = true;
				newStickerItem.Quantity = 1;
				stickerItemList.Add(newStickerItem);
				
				UpdateRewardStickers();
				SavePlayerData();
				return;
			}
		}
	}

	/// <summary>
	/// Updates the reward stickers.
	/// </summary>
	public static void UpdateRewardStickers()
	{
		int numPages = StickerItemsManager.GetMaxPages();
		int outQuantity = 0;
		bool outIsNew = false;
		
		for (int page = 0; page < numPages; page ++)
		{
			int numRows = StickerItemsManager.GetMaxRows(eStickerType.NORMAL, page);
			for (int row = 0; row < numRows; row ++)
			{
				List<StickerItemData> itemList = StickerItemsManager.GetItemsByRow(row, page, eStickerType.NORMAL);
				bool allOwned = true;
				foreach (StickerItemData item in itemList)
				{
					// Only ownership matters here, so the quantity and new flag that come back are
					// ignored.
					bool owned = IsStickerOwned(item.id, ref outQuantity, ref outIsNew);
					if (!owned)
					{
						allOwned = false;
					}
				}
				
				if (allOwned)
				{
					Debug.Log ("All stickers owned in row: " + row);
					StickerItemData reward = StickerItemsManager.GetRewardItem(row, page);
					
					bool owned = IsStickerOwned(reward.id, ref outQuantity, ref outIsNew);
					if (owned)
					{
						continue;
					}
					
					Debug.Log ("Awarding sticker row reward: " + reward.id);
					PlayerStickerItemData newStickerItem = new PlayerStickerItemData();
					newStickerItem.Id = reward.id;
					newStickerItem.IsNew = true;
					newStickerItem.Quantity = 1;
					stickerItemList.Add(newStickerItem);
					// The property setter saves, and the counter becomes 1 rather than growing.
					// UpdateAchievements only tests it for at least 1.
					NumStickerRowsCollected = 1;
				}
			}
		}
		
		for (int page = 0; page < numPages; page ++)
		{
			int numCompleteRows = 0;
			// Every page is taken to have exactly four reward rows, whatever GetMaxRows reports.
			for (int row = 0; row < 4; row ++)
			{
				StickerItemData reward = StickerItemsManager.GetRewardItem(row, page);
				bool owned = IsStickerOwned(reward.id, ref outQuantity, ref outIsNew);
				if (owned)
				{
					numCompleteRows ++;
				}
			}
			
			if (numCompleteRows == 4)
			{
				Debug.Log ("All stickers owned on page: " + page);
				// A row of -1 asks for the page's own reward, not a row reward.
				StickerItemData reward = StickerItemsManager.GetRewardItem(-1, page);
				bool owned = IsStickerOwned(reward.id, ref outQuantity, ref outIsNew);
				if (owned)
				{
					continue;
				}
				
				Debug.Log ("Awarding sticker page reward: " + reward.id);
				PlayerStickerItemData newStickerItem = new PlayerStickerItemData();
				newStickerItem.Id = reward.id;
				newStickerItem.IsNew = true;
				newStickerItem.Quantity = 1;
				stickerItemList.Add(newStickerItem);
				// Set to 1 like the row counter above; achievements only test for at least 1.
				NumStickerPagesCollected = 1;
			}
		}
	}



	/// <summary>
	/// Shops the item purchased.
	/// </summary>
	/// <param name="itemId">Item identifier.</param>
	/// <param name="cost">Cost.</param>
    /// <param name="saveData">If set to <c>true</c> save data.</param>
	public static void ShopItemPurchased(string itemId, int cost, bool saveData = true)
    {
        bool itemNotPurchased = true;
        foreach (PlayerShopItemData shopItem in shopItemList)
        {
            if (shopItem.Id == itemId)
            {
                itemNotPurchased = false;
            }
        }

        if (itemNotPurchased)
        {
            shopItemList.Add(new PlayerShopItemData(itemId, eItemState.OWNED));
            Debug.Log("Purchased: " + shopItemList[shopItemList.Count-1].Id + " ... state: " + shopItemList[shopItemList.Count - 1].State);
            UsePaperclips(cost, saveData);
        }
        else
        {
            Debug.Log("Shop item already purchased!");
        }
	}
	#endregion

	#region Paperclips
	/// <summary>
	/// Adds the paperclips.
	/// </summary>
	/// <param name="amount">Amount.</param>
    /// <param name="saveData">If set to <c>true</c> save data.</param>
	public static void AddPaperclips(int amount, bool saveData = true)
	{
        numPaperclips += amount;
        if (saveData)
        {
            SavePlayerData();
        }
	}

	/// <summary>
	/// Gets the paperclips.
	/// </summary>
	/// <returns>The paperclips.</returns>
	public static int GetPaperclips()
	{
        return numPaperclips;
	}
	/// <summary>
	/// Gets the paperclips bonus.
	/// </summary>
	/// <returns>The paperclips bonus.</returns>
	public static int GetPaperclipsBonus()
	{
        return numPaperclipsBonus;
	}

	/// <summary>
	/// Indicates whether this instance has paperclips available to spend.
	/// </summary>
	/// <returns><c>true</c> if this instance has paperclips; otherwise, <c>false</c>.</returns>
    /// <param name="saveData">If set to <c>true</c> save data.</param>
	/// <param name="amount">Amount.</param>
	public static bool UsePaperclips(int amount, bool saveData = true)
	{
        if (numPaperclips >= amount)
        {
            numPaperclips -= amount;
            if (saveData)
            {
                SavePlayerData();
            }
            return true;
        }
        return false;
	}
	
	/// <summary>
	/// Sets the paperclips.
	/// </summary>
	/// <param name="amount">Amount.</param>
    /// <param name="saveData">If set to <c>true</c> save data.</param>
	public static void SetPaperclips(int amount, bool saveData = true)
	{
        // Skips the write when the value is already the same.
        if (numPaperclips != amount)
        {
            numPaperclips = amount;
            if (saveData)
            {
                SavePlayerData();
            }
        }
	}
	
	/// <summary>
	/// Sets the paperclips bonus.
	/// </summary>
	/// <param name="amount">Amount.</param>
    /// <param name="saveData">If set to <c>true</c> save data.</param>
	public static void SetPaperclipsBonus(int amount, bool saveData = true)
	{
        if (numPaperclipsBonus != amount)
        {
            numPaperclipsBonus = amount;
            if (saveData)
            {
                SavePlayerData();
            }
        }
	}
	
	/// <summary>
	/// Adds the paperclips bonus.
	/// </summary>
	/// <param name="amount">Amount.</param>
    /// <param name="saveData">If set to <c>true</c> save data.</param>
	public static void AddPaperclipsBonus(int amount, bool saveData = true)
	{
        numPaperclipsBonus += amount;
        if (saveData)
        {
            SavePlayerData();
        }
	}
	#endregion
	
	#region Data management
	/// <summary>
	/// Reset this instance to default values.
	/// </summary>
	public static void Reset()
	{
		achievementItemList.Clear();
		stickerItemList.Clear();
		shopItemList.Clear();
		costumeList.Clear();
		
		name = string.Empty;
		numPaperclips = 200;
		numPaperclipsBonus = 0;
		highScore = 0;
		highStage = eGameStage.NULL;
		totalRuns = 0;
		longestRun = 0;
        totalLeaves = 0;
		totalTricks = 0;
		charsUsed = 0;
		maxTricksInRun = 0;
		maxAcornsInRun = 0;
		maxFeathersInRun = 0;
		numOutfitsWorn = 0;
        numStickerRowsCollected = 0;
	    numStickerPagesCollected = 0;
		numBoardsWorn = 0;
        numVideosShared = 0;
        numScoresShared = 0;
        highScoreTT = 0;
		highStageTT = eGameStage.NULL;
		totalRunsTT = 0;
		longestRunTT = 0;
		musicOn = true;
		soundOn = true;
		facebookOn = true;
		qualityHigh = true;
		pushNotificationsOn = true;
        everyplayOn = true;
        accelerometerOn = false;
        advertsOn = true;
        registeredForLeaderboard = false;
		
		// Must run after the lists are cleared so that default items are granted and equipped
		// again.
		UpdateDataListsFromStaticData();
		SavePlayerData();

		// Share and checkpoint flags live in player prefs, not the JSON file, so they are reset
		// separately.
		PlayerPrefsWrapper.SetInt ("LastShareScoreDate", 0);
		PlayerPrefsWrapper.SetInt ("FBSharedToday", 0);
		PlayerPrefsWrapper.SetInt ("TWSharedToday", 0);
		PlayerPrefsWrapper.SetInt ("GPSharedToday", 0);
		PlayerPrefsWrapper.SetInt ("EPSharedToday", 0);
		PlayerPrefsWrapper.SetInt ("CHECKPOINT_CHALLENGE_UNLOCKED", 0);
	}

	/// <summary>
	/// Init this instance.
	/// </summary>
	private static void Init()
	{
		//only initialise once
		if (!isInitialised)
		{
			isInitialised = true;
			
			// A missing file means a first run, and a file that cannot be read or parsed is
			// treated the same, so defaults are built and written. An existing file is merged with
			// the current static data so that items added since it was saved appear.
			bool loaded;
			try
			{
				loaded = LoadPlayerData("playerManagerData");
			}
			catch
			{
				loaded = false;
			}
			if (!loaded)
			{
				Reset();
				SavePlayerData();
			}
            else
            {
                UpdateDataListsFromStaticData();
                SavePlayerData();
            }
		}   
	}

	/// <summary>
	/// Update the owned items in this instance with
	/// the owned items in the static data.
	/// </summary>
	public static void UpdateOwnedItemsFromStaticData()
	{
		//get the list of item static data objects that are owned
		//with default owned items removed from the list
		List<ShopItemData> ownedItemList = ShopItemsManager.GetItemsOwned();
		
		
		//now construct a player shop item data object
		//for each owned item found, that doesn't already 
		//exist in this instance.
		foreach (ShopItemData shopItemStaticData in ownedItemList)
		{
			bool itemNotAlreadyInList = true;
			foreach (PlayerShopItemData shopItemData in shopItemList)
			{
				if (shopItemData.Id == shopItemStaticData.id)
				{	
					itemNotAlreadyInList = false;
				}
			}
			
			if (itemNotAlreadyInList)
			{
				shopItemList.Add(new PlayerShopItemData(shopItemStaticData.id, shopItemStaticData.state));
			}
		}
	}

	/// <summary>
	/// Update the data lists using the
	/// data item managers as a source.
	/// This corrects errors caused by updates
	/// to the static data, such as 
	/// additions and removals to the item lists.
	/// </summary>
	public static void UpdateDataListsFromStaticData()
	{
		UpdateOwnedItemsFromStaticData();

		//Deal with default items
		List<ShopItemData> defaultItemList = ShopItemsManager.GetDefaultItems();

		foreach (ShopItemData shopItemStaticData in defaultItemList)
		{
			bool newItem = true;
			foreach (PlayerShopItemData shopItemData in shopItemList)
			{
				if (shopItemData.Id == shopItemStaticData.id)
				{	
					newItem = false;
				}
			}
			
			if (newItem)
			{
				Debug.Log ("Adding default item: '" + shopItemStaticData.id + "' for character: " + shopItemStaticData.character);
				ShopItemPurchased(shopItemStaticData.id, 0, false);
				// A default item is equipped only when that character has nothing in its category,
				// so the player's own choice is kept.
				if (!IsWearingCategoryItem(shopItemStaticData.character, shopItemStaticData.category))
				{
					Debug.Log ("Wearing default item: '" + shopItemStaticData.id + "' for character: " + shopItemStaticData.character);
					WearItem(shopItemStaticData.character, shopItemStaticData.id, false);
				}
			}
		}
	}
	
	/// <summary>
	/// Determines whether this instance has achievement the specified ID.
	/// </summary>
	/// <returns><c>true</c> if this instance has achievement the specified ID; otherwise, <c>false</c>.</returns>
	/// <param name="ID">Identifier.</param>
	public static bool HasAchievement(string ID)
	{
		foreach (PlayerAchievementItemData item in achievementItemList)
		{
			if (item.Id == ID)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Updates the achievements.
	/// </summary>
    /// <param name="overrideHighStage">High stage to use instead of the stored one.</param>
    public static void UpdateAchievements(eGameStage overrideHighStage = eGameStage.NULL)
	{
        eGameStage currentHighStage = PlayerManager.highStage;
        if (overrideHighStage != eGameStage.NULL)
        {
            currentHighStage = overrideHighStage;
        }

        // With no stage reached, the four stage achievements are skipped, but the stat-based ones
        // below still run.
        if (currentHighStage != eGameStage.NULL)
		{
		if (currentHighStage >= eGameStage.CITY)
		{
			MarkAchievement("ACH_1", "ACH_001", 0);
		}
		
		if (currentHighStage >= eGameStage.FOREST)
		{
			MarkAchievement("ACH_2", "ACH_002", 1);
		}
		
		if (currentHighStage >= eGameStage.COUNTRY)
		{
			MarkAchievement("ACH_3", "ACH_003", 2);
		}
		
		if (currentHighStage >= eGameStage.SNOW)
		{
			MarkAchievement("ACH_4", "ACH_004", 3);
		}

	    }
		
		if (maxTricksInRun >= 5)
		{
			MarkAchievement("ACH_5", "ACH_005", 4);
		}
		
		if (maxTricksInRun >= 10)
		{
			MarkAchievement("ACH_6", "ACH_006", 5);
		}
		
		if (maxAcornsInRun >= 1)
		{
			MarkAchievement("ACH_7", "ACH_007", 6);
		}
		
		if (maxAcornsInRun >= 5)
		{
			MarkAchievement("ACH_8", "ACH_008", 7);
		}
        if (numScoresShared >= 1)
        {
            MarkAchievement("ACH_9", "ACH_009", 8);
        }
        if (numVideosShared >= 1)
        {
            MarkAchievement("ACH_10", "ACH_010", 9);
        }
        if (maxFeathersInRun >= 3)
        {
            MarkAchievement("ACH_11", "ACH_011", 10);
        }
        if (maxFeathersInRun >= 9)
        {
            MarkAchievement("ACH_12", "ACH_012", 11);
        }
        if (maxFeathersInRun >= 15)
        {
            MarkAchievement("ACH_13", "ACH_013", 12);
        }
        if (numOutfitsWorn >= 1)
        {
            MarkAchievement("ACH_14", "ACH_014", 13);
        }
        if (numBoardsWorn >= 1)
        {
            MarkAchievement("ACH_15", "ACH_015", 14);
        }
        if (overrideHighStage == eGameStage.END)
        {
            MarkAchievement("ACH_16", "ACH_016", 15);
        }
        if (numStickerRowsCollected >= 1)
        {
            MarkAchievement("ACH_17", "ACH_017", 16);
        }
        if (numStickerPagesCollected >= 1)
        {
            MarkAchievement("ACH_18", "ACH_018", 17);
        }
	}

	/// <summary>
	/// Marks the achievement.
	/// </summary>
	/// <param name="ID">ID.</param>
	/// <param name="GPID">GP ID.</param>
	/// <param name="GCID">GC ID.</param>
	public static void MarkAchievement(string ID, string GCID, int GPID)
	{
		//avoid duplicates
		foreach (PlayerAchievementItemData item in achievementItemList)
		{
			if (item.Id == ID)
			{
				return;
			}
		}
		
		PlayerAchievementItemData newItem = new PlayerAchievementItemData();
		newItem.Id = ID;
		newItem.State = eAchievementState.ACHIEVED;
		achievementItemList.Add(newItem);

        if (ScoreboardManager.instance != null)
        {
            ScoreboardManager.instance.SubmitAchievement(GCID, GPID);
        }
	}
	#endregion
	
	
	#region Load and save data
	public static bool LoadPlayerData()
	{
		return LoadPlayerData("playerManagerData");
	}
	public static bool SavePlayerData()
	{
		return SavePlayerData("playerManagerData");
	}

	/// <summary>
	/// Loads the player data from the local file folder.
	/// </summary>
	private static bool LoadPlayerData(string FileName)
	{
        string folderPath = Helpers.GetFileFolderPath();
        if (Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            string path = folderPath + FileName + ".txt";
            Debug.Log("Loading player data locally: " + FileName);
            if(File.Exists(path))
            {
                LoadJSON(path);
            }
            else
            {
                Debug.Log("Player data not found!");
                return false;
            }
            
        }
        else
        {
            string path = folderPath + FileName;
            path += ".txt";
            Debug.Log("Loading player data locally: " + FileName);
            if(File.Exists(path))
            {
                Debug.Log("Exists...");
                LoadJSON(path);
            }
            else
            {
                Debug.Log("Player data not found!");
                return false;
            }
        }
        
		
		return true;
	}
	
	/// <summary>
	/// Saves the player data to the local file folder,
	/// with the filename and extension at the end.
	/// </summary>
    /// <param name="FileName">File name.</param>
	private static bool SavePlayerData(string FileName)
	{
        string folderPath = Helpers.GetFileFolderPath();
        string path = folderPath + FileName + ".txt";
        SaveJSON(path);
		
		return true;
	}

	/// <summary>
	/// Loads the data from a local JSON file.
	/// </summary>
	private static void LoadJSON(string Filename)
	{
        // Read errors and parse errors propagate to the caller.
        StreamReader streamReader = new StreamReader(Filename);
		string jsonText = streamReader.ReadToEnd();
		streamReader.Close();
		ParseJSON(jsonText);
	}
	/// <summary>
	/// Saves the JSON.
	/// </summary>
	/// <param name="Filename">Filename.</param>
	private static void SaveJSON(string Filename)
	{
		string jsonText = GetJSON();
        // CreateText overwrites any existing file, so each save replaces the whole file.
        StreamWriter sw = File.CreateText(Filename);
		sw.Write(jsonText);
		sw.Close();
    }

    /// <summary>
    /// Gets the JSON.
    /// </summary>
    /// <returns>The JSON.</returns>
	public static string GetJSON()
	{
		JSON json = new JSON();
		
		JSON pData = new JSON();
		pData["name"] = name;
		pData["numPaperclips"] = numPaperclips;
		pData["numPaperclipsBonus"] = numPaperclipsBonus;
		pData["highScore"] = highScore;
		pData["highStage"] = (int)highStage;
		pData["totalRuns"] = totalRuns;
		pData["longestRun"] = longestRun;
        pData["totalLeaves"] = totalLeaves;
		pData["totalTricks"] = totalTricks;
		pData["charsUsed"] = charsUsed;
		pData["maxTricksInRun"] = maxTricksInRun;
		pData["maxAcornsInRun"] = maxAcornsInRun;
		pData["maxFeathersInRun"] = maxFeathersInRun;
		pData["numOutfitsWorn"] = numOutfitsWorn;
        pData["numStickerRowsCollected"] = numStickerRowsCollected;
        pData["numStickerPagesCollected"] = numStickerPagesCollected;
		pData["numBoardsWorn"] = numBoardsWorn;
        pData["numVideosShared"] = numVideosShared;
        pData["numScoresShared"] = numScoresShared;
        pData["highScoreTT"] = highScoreTT;
		pData["highStageTT"] = (int)highStageTT;
		pData["totalRunsTT"] = totalRunsTT;
		pData["longestRunTT"] = longestRunTT;
		pData["todaysLeaves"] = todaysLeaves;
		pData["todaysAcorns"] = todaysAcorns;
		pData["todaysOwls"] = todaysOwls;
		pData["todaysTrickJumps"] = todaysTrickJumps;
		pData["todaysIceReversals"] = todaysIceReversals;
		pData["todaysFeathers"] = todaysFeathers;
		pData["todaysHighScores"] = todaysHighScores;
		pData["todaysHighScoresTT"] = todaysHighScoresTT;
		pData["todaysBonusLeavesUnlocked"] = todaysBonusLeavesUnlocked;
		pData["musicOn"] = musicOn;
		pData["soundOn"] = soundOn;
		pData["facebookOn"] = facebookOn;
		pData["qualityHigh"] = qualityHigh;
		pData["pushNotificationsOn"] = pushNotificationsOn;
        pData["everyplayOn"] = everyplayOn;
        pData["accelerometerOn"] = accelerometerOn;
        pData["advertsOn"] = advertsOn;
        pData["registeredForLeaderboard"] = registeredForLeaderboard;
        json["playerData"] = pData;

		List<JSON> tempAchievementItemList = new List<JSON>();
		foreach (PlayerAchievementItemData item in achievementItemList)
		{
			tempAchievementItemList.Add (item);
		}
		json["playerachievementItemList"] = tempAchievementItemList;

		List<JSON> tempStickerItemList = new List<JSON>();
		foreach (PlayerStickerItemData item in stickerItemList)
		{
			tempStickerItemList.Add (item);
		}
		json["playerstickerItemList"] = tempStickerItemList;

		List<JSON> tempShopItemList = new List<JSON>();
		foreach (PlayerShopItemData item in shopItemList)
		{
			tempShopItemList.Add (item);
		}
		json["playershopItemList"] = tempShopItemList;

		List<JSON> tempCostumeJsonList = new List<JSON>();
		foreach (PlayerCostumeData item in costumeList)
		{
			tempCostumeJsonList.Add (item);
		}
		json["playerCostumeList"] = tempCostumeJsonList;
        return json.serialized;
	}
	
	/// <summary>
	/// Parses the data from a JSON string into the corresponding object stores.
	/// </summary>
	/// <param name="InputText">Json text.</param>
	private static void ParseJSON(string InputText)
	{
		bool enableDevOutput = false;
		
		JSON json = new JSON();
		json.serialized = InputText;
		
		achievementItemList.Clear();
		JSON[] items = json.ToArray<JSON>("playerachievementItemList");
		for (int i = 0; i < items.Length; i ++)
		{
			achievementItemList.Add((PlayerAchievementItemData)items[i]);
		}
		
		stickerItemList.Clear();
        if (json.ContainsJSON("playerstickerItemList"))
        {
		    items = json.ToArray<JSON>("playerstickerItemList");
		    for (int i = 0; i < items.Length; i++)
		    {
			    stickerItemList.Add((PlayerStickerItemData)items[i]);
		    }
        }
		
		shopItemList.Clear();
		items = json.ToArray<JSON>("playershopItemList");
		for (int i = 0; i < items.Length; i ++)
		{
			shopItemList.Add((PlayerShopItemData)items[i]);
		}
		
		// Costume entries lose their change flags here, because those flags are not saved.
		costumeList.Clear();
		items = json.ToArray<JSON>("playerCostumeList");
		for (int i = 0; i < items.Length; i ++)
		{
			costumeList.Add((PlayerCostumeData)items[i]);
		}

		JSON pData = json.ToJSON("playerData");
		name =                      pData.ToString("name");
		if (enableDevOutput) Debug.Log ("name: " + name);
		numPaperclips =             pData.ToInt("numPaperclips");
		if (enableDevOutput) Debug.Log ("numPaperclips: " + numPaperclips);
		numPaperclipsBonus =        pData.ToInt("numPaperclipsBonus");
		if (enableDevOutput) Debug.Log ("numPaperclipsBonus: " + numPaperclipsBonus);
		highScore =                 pData.ToInt("highScore");
		if (enableDevOutput) Debug.Log ("highScore: " + highScore);
		highStage =                 (eGameStage)pData.ToInt("highStage");
		if (enableDevOutput) Debug.Log ("highStage: " + highStage);
		totalRuns =                 pData.ToInt("totalRuns");
		if (enableDevOutput) Debug.Log ("totalRuns: " + totalRuns);
		longestRun =                pData.ToInt("longestRun");
		if (enableDevOutput) Debug.Log ("longestRun: " + longestRun);
        totalLeaves =                pData.ToInt("totalLeaves");
        if (enableDevOutput) Debug.Log ("totalLeaves: " + totalLeaves);
		totalTricks =               pData.ToInt("totalTricks");
		if (enableDevOutput) Debug.Log ("totalTricks: " + totalTricks);
		charsUsed =                 pData.ToInt("charsUsed");
		if (enableDevOutput) Debug.Log ("charsUsed: " + charsUsed);
		maxTricksInRun =            pData.ToInt("maxTricksInRun");
		if (enableDevOutput) Debug.Log ("maxTricksInRun: " + maxTricksInRun);
		maxAcornsInRun =            pData.ToInt("maxAcornsInRun");
		if (enableDevOutput) Debug.Log ("maxAcornsInRun: " + maxAcornsInRun);
		maxFeathersInRun =          pData.ToInt("maxFeathersInRun");
		if (enableDevOutput) Debug.Log ("maxFeathersInRun: " + maxFeathersInRun);
		numOutfitsWorn =            pData.ToInt("numOutfitsWorn");
		if (enableDevOutput) Debug.Log ("numOutfitsWorn: " + numOutfitsWorn);
		numStickerRowsCollected =   pData.ToInt("numStickerRowsCollected");
		if (enableDevOutput) Debug.Log ("numStickerRowsCollected: " + numStickerRowsCollected);
		numStickerPagesCollected =  pData.ToInt("numStickerPagesCollected");
		if (enableDevOutput) Debug.Log ("numStickerPagesCollected: " + numStickerPagesCollected);
		numBoardsWorn =             pData.ToInt("numBoardsWorn");
		if (enableDevOutput) Debug.Log ("numBoardsWorn: " + numBoardsWorn);
		numVideosShared =           pData.ToInt("numVideosShared");
		if (enableDevOutput) Debug.Log ("numVideosShared: " + numVideosShared);
		numScoresShared =           pData.ToInt("numScoresShared");
		if (enableDevOutput) Debug.Log ("numScoresShared: " + numScoresShared);
		highScoreTT =               pData.ToInt("highScoreTT");
		if (enableDevOutput) Debug.Log ("highScoreTT: " + highScoreTT);
		// When this key is absent, highStageTT keeps its current value, which is NULL on a fresh
		// start.
		if (pData.ContainsJSON("highStageTT"))
		{
			highStageTT =               (eGameStage)pData.ToInt("highStageTT");
			if (enableDevOutput) Debug.Log ("highStageTT: " + highStageTT);
		}
		totalRunsTT =               pData.ToInt("totalRunsTT");
		if (enableDevOutput) Debug.Log ("totalRunsTT: " + totalRunsTT);
		longestRunTT =              pData.ToInt("longestRunTT");
		if (enableDevOutput) Debug.Log ("longestRunTT: " + longestRunTT);
		todaysLeaves =              pData.ToInt("todaysLeaves");
		if (enableDevOutput) Debug.Log ("todaysLeaves: " + todaysLeaves);
		todaysAcorns =              pData.ToInt("todaysAcorns");
		if (enableDevOutput) Debug.Log ("todaysAcorns: " + todaysAcorns);
		todaysOwls =                pData.ToInt("todaysOwls");
		if (enableDevOutput) Debug.Log ("todaysOwls: " + todaysOwls);
		todaysTrickJumps =          pData.ToInt("todaysTrickJumps");
		if (enableDevOutput) Debug.Log ("todaysTrickJumps: " + todaysTrickJumps);
		todaysIceReversals =        pData.ToInt("todaysIceReversals");
		if (enableDevOutput) Debug.Log ("todaysIceReversals: " + todaysIceReversals);
		todaysFeathers =            pData.ToInt("todaysFeathers");
		if (enableDevOutput) Debug.Log ("todaysFeathers: " + todaysFeathers);
		todaysHighScores =			pData.ToInt("todaysHighScores");
		if (enableDevOutput) Debug.Log ("todaysHighScores: " + todaysHighScores);
		todaysHighScoresTT =		pData.ToInt("todaysHighScoresTT");
		if (enableDevOutput) Debug.Log ("todaysHighScoresTT: " + todaysHighScoresTT);
		todaysBonusLeavesUnlocked = 	pData.ToInt("todaysBonusLeavesUnlocked");
		if (enableDevOutput) Debug.Log ("todaysBonusLeavesUnlocked: " + todaysBonusLeavesUnlocked);
		musicOn =                   pData.ToBoolean("musicOn");
		if (enableDevOutput) Debug.Log ("musicOn: " + musicOn);
		soundOn =                   pData.ToBoolean("soundOn");
		if (enableDevOutput) Debug.Log ("soundOn: " + soundOn);
		facebookOn =                pData.ToBoolean("facebookOn");
		if (enableDevOutput) Debug.Log ("facebookOn: " + facebookOn);
		qualityHigh =               pData.ToBoolean("qualityHigh");
		if (enableDevOutput) Debug.Log ("qualityHigh: " + qualityHigh);
		pushNotificationsOn =       pData.ToBoolean("pushNotificationsOn");
		if (enableDevOutput) Debug.Log ("pushNotificationsOn: " + pushNotificationsOn);
        everyplayOn =               pData.ToBoolean("everyplayOn");
        if (enableDevOutput) Debug.Log("everyplayOn: " + everyplayOn);
        if (pData.ContainsJSON("accelerometerOn"))
        {
            accelerometerOn =           pData.ToBoolean("accelerometerOn");
            if (enableDevOutput) Debug.Log("accelerometerOn: " + accelerometerOn);
        }
        if (pData.ContainsJSON("advertsOn"))
        {
            advertsOn =                 pData.ToBoolean("advertsOn");
            if (enableDevOutput) Debug.Log("advertsOn: " + advertsOn);
        }
        if (pData.ContainsJSON("registeredForLeaderboard"))
        {
            registeredForLeaderboard =  pData.ToBoolean("registeredForLeaderboard");
            if (enableDevOutput) Debug.Log("registeredForLeaderboard: " + registeredForLeaderboard);
        }
	}
	#endregion
}
