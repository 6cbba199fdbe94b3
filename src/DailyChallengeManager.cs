/*
 * Keeps the player's daily challenge list and its paperclip reward in static state, loaded lazily
 * on first access. Init first asks CheckForNewDay whether the stored local day number is behind
 * today. If it is, SetNewDailyChallenge builds a fresh list from the challenge data for today's
 * date; otherwise the list is rebuilt from saved PlayerPrefs strings. CheckDailyChallenge tests
 * each unfinished item against live counts from GameManager, PlatformTransitionManager or
 * PlayerManager, and writes the list back whenever an item newly completes. CheckForNewDay also
 * sets the date string and epoch base that SetNewDailyChallenge and GetTimeRemaining read, so it
 * must run before either of them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DailyChallengeManager
{
	public DailyChallengeManager()
	{
	}
	
	/// <summary>
	/// Shared list that the getters hand out directly, so callers see and can change the same items
	/// that SaveDailyChallenge writes out.
	/// </summary>
	private static List<DailyChallengeData> dailyChallengeItems = new List<DailyChallengeData>();
	
	private static bool isInitialised = false;
	private static bool isCurChallengeOk = false;
	/// <summary>
	/// Today's reward: loaded from PlayerPrefs, taken from the day's challenge data, or 200 when
	/// nothing is stored yet.
	/// </summary>
	private static int curRewardPaperclips = 0;
	/// <summary>
	/// Today's local date as dd/MM/yyyy, set by CheckForNewDay and used as the lookup key for the
	/// day's challenge data.
	/// </summary>
	private static string curDateString = string.Empty;
	private static string curTimeRemaining = string.Empty;
	/// <summary>
	/// Unix epoch in UTC; it is assigned only in CheckForNewDay, so GetTimeRemaining gets a
	/// meaningful value only after Init has run.
	/// </summary>
	private static DateTime baseTime;

	/// <summary>
	/// Runs Init on first read, so the value reflects either today's new challenge or the stored
	/// one.
	/// </summary>
	public static int RewardPaperclips
	{
		get
		{
			if( isInitialised == false ) Init();
			return curRewardPaperclips;
		}
	}

	/// <summary>
	/// Returns the live list rather than a copy; Init runs first while nothing has loaded yet or
	/// while the last attempt failed.
	/// </summary>
	public static List<DailyChallengeData> ChallengeData
	{
		get
		{
			if( isInitialised == false ) Init();
			return dailyChallengeItems;
		}
	}

	/// <summary>
	/// True only when the stored award flag is exactly 1; SetNewDailyChallenge resets this flag to
	/// 0 at each new day.
	/// </summary>
	public static bool IsDailyChallengeCompleted( )
	{
		if( PlayerPrefsWrapper.GetInt( "DailyChallengeRewardAwarded", 0 ) == 1 ) return true;
		return false;
	}

	/*
	 * Checks the outstanding challenges.  Returns true if any challenge was completed by this check or if all the
	 * challenges are completed, false otherwise.
	 */
	public static bool CheckDailyChallenge( )
	{
		// Init can leave the list empty when no challenge data was found, and an empty list makes
		// this method return false.
		if( isInitialised == false ) Init();
        
		// some sort of error?
		if( dailyChallengeItems.Count == 0 ) return false;

		// are we done?
		bool allComplete = true;
		// Items that were already complete leave allComplete true; any item that still fails its
		// check clears it.
		bool newlyCompleted = false;
		foreach( DailyChallengeData item in dailyChallengeItems )
		{
			if( item.IsCompleted == false )
			{
				if( CheckChallenge( item ) == true )
				{
					item.IsCompleted = true;
					newlyCompleted = true;
				}
				else
				{
					allComplete = false;
				}
			}
		}

		// do we need to save ?
		if(newlyCompleted == true)
			SaveDailyChallenge();

		// Example: with three items where one was already done, one passes now and one fails,
		// newlyCompleted is true, so the method returns true even though not all items are
		// complete.
		return (newlyCompleted || allComplete);
	}

	/// <summary>
	/// Uses the same sources and guards as CheckChallenge but returns the raw count. Single-run
	/// types fall through to 0 when GameManager.instance is null, STAGE_SINGLE also does outside
	/// NORMAL mode, and any type not listed yields 0.
	/// </summary>
	public static int GetCurrentCountForChallenge( eDailyChallengeType challenge )
	{
		switch( challenge )
		{
			case eDailyChallengeType.LEAF_SINGLE:		if( GameManager.instance != null ) return GameManager.instance.Score; break;
			case eDailyChallengeType.LEAF_DAILY:		return PlayerManager.TodaysLeaves;
			case eDailyChallengeType.FEATHERS_SINGLE:	if( GameManager.instance != null ) return GameManager.instance.TotalFeathersCollected; break;
			case eDailyChallengeType.FEATHERS_DAILY:	return PlayerManager.TodaysFeathers;
			case eDailyChallengeType.ACORN_SINGLE:		if( GameManager.instance != null ) return GameManager.instance.NumAcorns; break;
			case eDailyChallengeType.ACORN_DAILY:		return PlayerManager.TodaysAcorns;
			case eDailyChallengeType.OWL_SINGLE:		if( GameManager.instance != null ) return GameManager.instance.NumOwls; break;
			case eDailyChallengeType.OWL_DAILY:			return PlayerManager.TodaysOwls;
			case eDailyChallengeType.TRICK_JUMP_SINGLE:	if( GameManager.instance != null ) return GameManager.instance.NumTrickJumps; break;
			case eDailyChallengeType.TRICK_JUMP_DAILY:	return PlayerManager.TodaysTrickJumps;
			case eDailyChallengeType.REVERSED_SINGLE:	if( GameManager.instance != null ) return GameManager.instance.NumIceReversals; break;
			case eDailyChallengeType.REVERSED_DAILY:	return PlayerManager.TodaysIceReversals;
			case eDailyChallengeType.STAGE_SINGLE:		if( GameManager.instance != null && GameManager.instance.GameMode == eGameMode.NORMAL && PlatformTransitionManager.instance != null ) return (int)PlatformTransitionManager.instance.CurrentStageInGame; break;
			case eDailyChallengeType.BONUS_LEAVES_SINGLE: if( GameManager.instance != null ) return GameManager.instance.NumBonusLeavesUnlocked; break;
			case eDailyChallengeType.BONUS_LEAVES_DAILY: return PlayerManager.TodaysBonusLeavesUnlocked;
			case eDailyChallengeType.HIGH_SCORE_DAILY: return PlayerManager.TodaysHighScores;
            case eDailyChallengeType.HIGH_SCORE_DAILY_TT: return PlayerManager.TodaysHighScoresTT;
		}
		return 0;
	}

	/// <summary>
	/// The day check runs on every call. A new day always rebuilds the list, even when already
	/// initialised; otherwise saved state is loaded only while isInitialised is false.
	/// </summary>
	public static void Init( )
	{
		if( CheckForNewDay() == true )
		{
			// reset
			isInitialised = SetNewDailyChallenge();
		}
		else if( isInitialised == false )
		{
			// A missing reward key is seeded with 200 and stored, so later loads read the same
			// value.
			if( PlayerPrefsWrapper.HasKey( "DailyChallengeReward" ) == true )
				curRewardPaperclips = PlayerPrefsWrapper.GetInt( "DailyChallengeReward", 0 );
			else
			{
				curRewardPaperclips = 200;
				PlayerPrefsWrapper.SetInt( "DailyChallengeReward", curRewardPaperclips );
			}

			// need to reload from player prefs, check if we can, and if not call reset again
			if( PlayerPrefsWrapper.HasKey( "DailyChallenge0" ) == true )
			{
				// Cleared first so that a repeated load does not append duplicate items.
				dailyChallengeItems.Clear();

				// Reads up to four saved entries in order and stops at the first missing or
				// malformed one, so nothing after a gap is loaded.
				if( ReadChallengeFromPlayerPrefs( "DailyChallenge0" ) == true )
				if( ReadChallengeFromPlayerPrefs( "DailyChallenge1" ) == true )
				if( ReadChallengeFromPlayerPrefs( "DailyChallenge2" ) == true )
				ReadChallengeFromPlayerPrefs( "DailyChallenge3" );

				// Marked initialised whatever the reads returned, so this load is not retried on
				// later access.
				isInitialised = true;
			}
			else
			{
				// Having no saved items at all is handled the same way as a new day.
				isInitialised = SetNewDailyChallenge();
			}
		}

	}

	/// <summary>
	/// Example: at local time 22:30:15, hours is 2, mins is 30 and seconds is 45. Minutes are not
	/// 60, so hours drops to 1, and seconds are not 60, so mins drops to 29, giving 01:29:45. At
	/// exactly 00:00:00 it returns 24:00:00.
	/// </summary>
	public static String GetTimeRemaining()
	{
		double unixTime = UnixUtcNow();
		DateTime value = baseTime.AddSeconds( unixTime ).ToLocalTime();

		int hours = 24 - value.Hour;
		// Keeps the hour count between 0 and 24 before the borrow steps below.
		hours = Mathf.Clamp( hours, 0, 24 );
		int mins =  60 - value.Minute;
		int seconds = 60 - value.Second;

		//when u go back in time if the current time is less than the corresponding base tiem of next day
		//the time remaining goes negative, have pushed this to first iteration for all cases
		if( mins != 60 || seconds != 60 )
			hours--;

		if( seconds != 60 )
			mins--;

		return hours.ToString( "00" ) + ":" + ( mins == 60 ? "00" : mins.ToString( "00" ) ) + ":" + ( seconds == 60 ? "00" : seconds.ToString( "00" ) );
	}

	/// <summary>
	/// Resets PlayerManager's daily counters and the award flag, then loads today's items with
	/// their reward and saves them; it returns whether any challenge data was found.
	/// </summary>
	private static bool SetNewDailyChallenge( )
	{
		Debug.Log( "NEW CHALLENGE NEW DAY!" );

		PlayerManager.ResetDailyChallengeData( true );

		PlayerPrefsWrapper.SetInt( "DailyChallengeRewardAwarded", 0 );

		// Looks up the data by today's dd/MM/yyyy key; the set stored under key "0" is the
		// fallback when today has no entry.
		DailyChallengeDataManager.ChallengeData data = DailyChallengeDataManager.GetChallengeData( curDateString );

		if( data == null )
		{
			data = DailyChallengeDataManager.GetChallengeData( "0" );
		}

		if( data != null )
		{
			curRewardPaperclips = data.Reward;
			dailyChallengeItems.Clear();

			List<DailyChallengeDataManager.ChallengeItem> challenges = data.GetChallenges();
			foreach( DailyChallengeDataManager.ChallengeItem challengeItem in challenges )
			{
				// Items are taken in order up to the first NULL id; anything after that entry is
				// ignored.
				if( challengeItem.Id == eDailyChallengeType.NULL ) break;
				DailyChallengeData item = new DailyChallengeData( challengeItem.Id, challengeItem.Target, false );
				dailyChallengeItems.Add( item );
			}

			SaveDailyChallenge();

			return true;
		}

		// Returning false leaves isInitialised false, so the next getter access calls Init again.
		return false;
	}

	/// <summary>
	/// Appends one parsed entry to the shared list; returns false for a missing, empty or malformed
	/// string and adds nothing.
	/// </summary>
	private static bool ReadChallengeFromPlayerPrefs( string challengeTag )
	{
		string challenge = PlayerPrefsWrapper.GetString( challengeTag, string.Empty );
		if( string.IsNullOrEmpty( challenge ) == false )
		{
			DailyChallengeData item = new DailyChallengeData();
			if( ConvertChallengeFromString( challenge, ref item ) == true )
			{
				dailyChallengeItems.Add( item );
				isCurChallengeOk = true;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Parses the form written by SaveDailyChallenge, for example LEAF_DAILY.50.NO gives id
	/// LEAF_DAILY, target 50 and not completed.
	/// </summary>
	private static bool ConvertChallengeFromString( string challenge, ref DailyChallengeData item )
	{
		int idIndex = challenge.IndexOf( "." );
		int checkIndex = challenge.LastIndexOf( "." );
		// Needs at least two dots at different positions; with one dot or none it returns false
		// and leaves item untouched. The middle field is everything between the first and last
		// dot, and Enum.Parse and Convert.ToInt32 throw on text they cannot parse instead of
		// returning false.
		if( idIndex != -1 && checkIndex != -1 && idIndex != checkIndex )
		{
			// parse the strings
			eDailyChallengeType id = (eDailyChallengeType)System.Enum.Parse( typeof( eDailyChallengeType ), challenge.Substring( 0, idIndex ) );
			int target = System.Convert.ToInt32( challenge.Substring( idIndex + 1, checkIndex - ( idIndex + 1 ) ) );
			// Any last field other than exactly YES reads as not completed.
			bool complete = ( challenge.Substring( checkIndex + 1 ) == "YES" ) ? true : false;

			item.Id = id;
			item.Target = target;
			item.Description = id + "_DESC";
			item.IsCompleted = complete;

			return true;
		}

		return false;
	}

	/// <summary>
	/// Passes when the live count reaches the target, using &gt;=. A missing GameManager or
	/// PlatformTransitionManager, or a type not listed, gives false.
	/// </summary>
	private static bool CheckChallenge( DailyChallengeData challenge )
	{
		if( isInitialised == false ) Init();

		bool passed = false;

		switch( challenge.Id )
		{
			case eDailyChallengeType.LEAF_SINGLE:		if( GameManager.instance != null && GameManager.instance.Score >= challenge.Target ) passed = true; break;
			case eDailyChallengeType.LEAF_DAILY:		if( PlayerManager.TodaysLeaves >= challenge.Target ) passed = true; break;
			case eDailyChallengeType.FEATHERS_SINGLE:	if( GameManager.instance != null && GameManager.instance.TotalFeathersCollected >= challenge.Target ) passed = true; break;
			case eDailyChallengeType.FEATHERS_DAILY:	if( PlayerManager.TodaysFeathers >= challenge.Target ) passed = true; break;
			case eDailyChallengeType.ACORN_SINGLE:		if( GameManager.instance != null && GameManager.instance.NumAcorns >= challenge.Target ) passed = true; break;
			case eDailyChallengeType.ACORN_DAILY:		if( PlayerManager.TodaysAcorns >= challenge.Target ) passed = true; break;
			case eDailyChallengeType.OWL_SINGLE:		if( GameManager.instance != null && GameManager.instance.NumOwls >= challenge.Target ) passed = true; break;
			case eDailyChallengeType.OWL_DAILY:			if( PlayerManager.TodaysOwls >= challenge.Target ) passed = true; break;
			case eDailyChallengeType.TRICK_JUMP_SINGLE:	if( GameManager.instance != null && GameManager.instance.NumTrickJumps >= challenge.Target ) passed = true; break;
			case eDailyChallengeType.TRICK_JUMP_DAILY:	if( PlayerManager.TodaysTrickJumps >= challenge.Target ) passed = true; break;
			case eDailyChallengeType.REVERSED_SINGLE:	if( GameManager.instance != null && GameManager.instance.NumIceReversals >= challenge.Target ) passed = true; break;
			case eDailyChallengeType.REVERSED_DAILY:	if( PlayerManager.TodaysIceReversals >= challenge.Target ) passed = true; break;
			case eDailyChallengeType.STAGE_SINGLE:		if( GameManager.instance != null && GameManager.instance.GameMode == eGameMode.NORMAL && PlatformTransitionManager.instance != null && (int)PlatformTransitionManager.instance.CurrentStageInGame >= challenge.Target ) passed = true; break;
			case eDailyChallengeType.BONUS_LEAVES_SINGLE: if( GameManager.instance != null && GameManager.instance.NumBonusLeavesUnlocked >= challenge.Target ) passed = true; break;
            case eDailyChallengeType.BONUS_LEAVES_DAILY: if (PlayerManager.TodaysBonusLeavesUnlocked >= challenge.Target) passed = true; break;
            case eDailyChallengeType.HIGH_SCORE_DAILY: if (PlayerManager.TodaysHighScores >= challenge.Target) passed = true; break;
            case eDailyChallengeType.HIGH_SCORE_DAILY_TT: if (PlayerManager.TodaysHighScoresTT >= challenge.Target) passed = true; break;
		}

		return passed;
	}

	/// <summary>
	/// Writes DailyChallenge0 to DailyChallenge(n-1) in the format ConvertChallengeFromString
	/// reads. SetNewDailyChallenge blanks all four entries first, so a shorter day leaves none
	/// stale.
	/// </summary>
	private static void SaveDailyChallenge()
	{
		PlayerPrefsWrapper.SetInt( "DailyChallengeReward", curRewardPaperclips );

		for( int i = 0; i < dailyChallengeItems.Count; i++ )
		{
			// Example: a completed LEAF_DAILY item with target 50 is stored under DailyChallenge0
			// as LEAF_DAILY.50.YES.
			string line = dailyChallengeItems[i].Id + "." + dailyChallengeItems[i].Target.ToString() + "." + ( ( dailyChallengeItems[i].IsCompleted == true ) ? "YES" : "NO" );
			PlayerPrefsWrapper.SetString( "DailyChallenge" + i, line );
		}
	}

	/// <summary>
	/// Besides returning whether the local day has advanced, this sets baseTime and curDateString
	/// as side effects.
	/// </summary>
	private static bool CheckForNewDay()
	{
		double unixTime = UnixUtcNow();

		baseTime = new DateTime( 1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc ); //out: 1/1/1970 12:00:00 AM

		DateTime value = baseTime.AddSeconds( unixTime ).ToLocalTime();
		TimeSpan span = value.Subtract(baseTime);
		// Subtract compares clock ticks and ignores DateTime kinds, so the day count follows local
		// midnight. Example: with a zero UTC offset and 90000 seconds since the epoch, the span is
		// 25 hours and day is 1.
		int day = span.Days;
		
		// "dd/MM/yyyy" must match the keys used by the challenge data, so the slash is kept
		// whatever the device's date separator.
		curDateString = value.Date.ToString( "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture );

		// On the first run, today is stored and counted as a new day, which makes Init build a
		// fresh challenge.
		if( PlayerPrefsWrapper.HasKey( "DailyChallengeDate" ) == false )
		{
			// no date
			PlayerPrefsWrapper.SetInt( "DailyChallengeDate", day );
			return true;
		}
		else
		{
			// Only a later day resets the challenge; a stored day equal to or ahead of today, such
			// as after the clock is set back, keeps the current one.
			if( PlayerPrefsWrapper.GetInt( "DailyChallengeDate", 0 ) < day )
			{
				// we have a new day, reset the challenge
				PlayerPrefsWrapper.SetInt( "DailyChallengeDate", day );
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Seconds since the Unix epoch in UTC, including fractions.
	/// </summary>
	private static double UnixUtcNow()
	{
		DateTime utcNow = DateTime.UtcNow;
		DateTime lastExecution = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		return (utcNow - lastExecution).TotalSeconds;
	}
}
