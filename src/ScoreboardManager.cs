/*
 * Keeps one persistent manager for online scores, Facebook-based player registration and Play
 * Games achievements. Register starts a staged sign-in that Update advances frame by frame: a
 * session wait, a profile request, then a friends request whose IDs are saved to prefs with the
 * player's ID and name and reported through RegistrationSuccessEvent or RegistrationFailEvent.
 * SubmitScore and GetScoreboard read those saved values to write to and list from per-mode tables,
 * with the stage folded into the points on the way up and taken out on the way back. The
 * isGettingScoreboard flag lets one list request run at a time unless a caller allows more.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public class ScoreboardManager : MonoBehaviour
{
	private bool bVerbose=false;
    /// <summary>
    /// Assigned in Init, which runs from Start, so it is still null during other objects' Awake.
    /// </summary>
    public static ScoreboardManager instance = null;

    private bool isInitialised = false;
    /// <summary>
    /// Set when a list request is sent and cleared in ScoreListComplete or on the unregistered
    /// friends path; while set, GetScoreboard drops new calls unless told to allow several.
    /// </summary>
    private bool isGettingScoreboard = false;
	
	private enum eRegistrationStage
	{
		Idle,
		LoggingInToFacebook,
		GettingFacebookUserInfo,
		GettingFacebookFriendsInfo,
		FBRequestInProgress
	};
	/// <summary>
	/// Update acts on LoggingInToFacebook, GettingFacebookUserInfo and GettingFacebookFriendsInfo;
	/// FBRequestInProgress and Idle leave it waiting for a callback or a new Register.
	/// </summary>
	private eRegistrationStage registrationStage=eRegistrationStage.Idle;
	/// <summary>
	/// Filled by the profile request and saved to prefs only after the friends request succeeds, so
	/// a failure midway stores nothing.
	/// </summary>
	private string inProgressPlayerID="";
	private string inProgressPlayerName="";

	
	
    /// <summary>
    /// Static, so handlers stay attached across scene loads until removed; LogEventCounters prints
    /// the two registration counts.
    /// </summary>
    public static event Action RegistrationSuccessEvent;
    public static event Action<string> RegistrationFailEvent;
    public static event Action<int,List<PlayerScore>> GetScoreboardSuccessEvent;
    public static event Action GetScoreboardFailEvent;


    void Start()
    {
		if (bVerbose) {
			UnityEngine.Debug.Log("ScoreboardManager: Start");
		}	
        Init();

        Playtomic.Initialize("YOUR_PLAYTOMIC_PUBLIC_KEY", "YOUR_PLAYTOMIC_PRIVATE_KEY", "http://scoreboard.example/");
		Prime31.FacebookCombo.init();
		Prime31.TwitterCombo.init("YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET");


		FacebookManager.loginFailedEvent+= OnFacebookLoginFailedEvent;

		GPGManager.authenticationSucceededEvent += GPOnPlayerAuthenticated;
		GPGManager.authenticationFailedEvent += GPOnPlayerFailedToAuthenticate;

		//Only attempt silent authentication if the user had logged into GameCircle & G+ in the previous session
		if (PlayerPrefs.GetInt("GCGPAutoLogin", 0) > 0)
			PlayGameServices.attemptSilentAuthentication();
		else
        	PlayGameServices.authenticate();
		
		// A player registered in an earlier session is re-registered with force, refreshing the
		// stored name, ID and friend list.
		if(IsPlayerRegistered())
		{
           Register(true);
		}		
    }

	void Awake()
	{
		// Keeps the object across scene loads, so the single instance and its registration state
		// survive scene changes.
		DontDestroyOnLoad(transform.gameObject);
	}

	void OnApplicationPause (bool bPause)
	{
		// Only on resume: if store data never arrived, another retrieval attempt is made.
		if(!bPause)
		{
			if(IAPManager.instance!=null && !IAPManager.instance.IsStoreAvailable() && !IAPManager.instance.WasIAPInfoRetrieved() ) 
			{
				IAPManager.instance.RetryProductInfoRetrieval();
			}
		}
	}

    void Init()
    {
        // Guarded so a second call leaves the state alone.
        if (!isInitialised)
        {
            isInitialised = true;
            instance = this;
			registrationStage=eRegistrationStage.Idle;		
			isGettingScoreboard = false;
			
			
			if(bVerbose) {Debug.Log("ScoreboardManager: Init");}	

        }
    }

	void OnFacebookLoginFailedEvent(P31Error error)
	{
		if(bVerbose) {Debug.Log("ScoreboardManager: OnFacebookLoginFailedEvent");}	
		if(RegistrationFailEvent!=null) {RegistrationFailEvent("Error - P31 facebook login failed: "+error);}
		// Back to Idle so Update stops polling the session and Register can try again.
		registrationStage=eRegistrationStage.Idle;	
		
	}   

	void Update()
	{		
		switch(registrationStage)
		{
			case eRegistrationStage.LoggingInToFacebook:
                // Polled every frame until the login completes; if the login fails, the failure
                // event resets the stage instead.
                if (Prime31.FacebookCombo.isSessionValid())
				{
				    if (bVerbose) {Debug.Log("ScoreboardManager: Update->SessionValid");}	
					registrationStage=eRegistrationStage.GettingFacebookUserInfo;
				}
				break;
			case eRegistrationStage.GettingFacebookUserInfo:

                // Moved to FBRequestInProgress before the request so the following frames do not
                // send it again while the callback is pending.
                registrationStage = eRegistrationStage.FBRequestInProgress;
				Prime31.Facebook.instance.getMe((string error, Prime31.FacebookMeResult result ) =>
				{

		            if (error != null || result == null)
		            {
                        Debug.Log("DLog3" + error + " " + result);

						if(bVerbose) {Debug.Log("ScoreboardManager: Update->Error on Me graph request");}	
						if(RegistrationFailEvent!=null) {RegistrationFailEvent("Error - error on Me graph request");}
						registrationStage=eRegistrationStage.Idle;						
		            }
		            else
		            {
                        Debug.Log("DLog4" + error + " " + result);
						if(result!=null)
						{
							Debug.Log("DLog5");
							inProgressPlayerID=result.id;
                            inProgressPlayerName = result.name;
						}

						
                		Debug.Log("DLog6");
						if(bVerbose) 
						{
							Debug.Log("Me Graph Request finished: ");
							Debug.Log(result);
						}
						registrationStage=eRegistrationStage.GettingFacebookFriendsInfo;
		            }

				});
				break;
			case eRegistrationStage.GettingFacebookFriendsInfo:

                registrationStage = eRegistrationStage.FBRequestInProgress;
				Prime31.Facebook.instance.getFriends((string error, Prime31.FacebookFriendsResult friends)=>
				{
		            if (error != null)
		            {

						if(bVerbose) {Debug.LogError("ScoreboardManager: Update->Error on friends graph request: "+error);}	
						if(RegistrationFailEvent!=null) {RegistrationFailEvent("Error - error on friends graph request");}
						registrationStage=eRegistrationStage.Idle;						
		            }
		            else
		            {
						
						if(bVerbose) {Debug.Log("ScoreboardManager: Update->Friends list received: "+friends.data.Count);}	
						
						if (friends.data.Count > 0)
						{
							// One slot more than the friends, for the player's own ID at the end:
							// 3 friends give a 4-entry list with the player last.
							string[] friendIDs = new string[friends.data.Count+1];	
							int idx=0;
							foreach (Prime31.FacebookFriend friend in friends.data)
							{
								friendIDs[idx]=friend.id;
								idx++;
							}
							friendIDs[idx]=inProgressPlayerID;

							PlayerPrefsX.SetStringArray("ScoreboardManager_PlayerFriendList", friendIDs);
						}
						else
						{
							// With no friends the list holds the player alone, so the stored list
							// is never empty after a registration.
							string[] me=new string[1];
							me[0]=inProgressPlayerID;
							PlayerPrefsX.SetStringArray("ScoreboardManager_PlayerFriendList", me);
						}


						// The registered flag that IsPlayerRegistered reads is written here, only
						// after both requests have succeeded.
						PlayerPrefsWrapper.SetInt("ScoreboardManager_PlayerRegistered", 1);
						PlayerPrefsWrapper.SetString("ScoreboardManager_PlayerName", inProgressPlayerName);
						PlayerPrefsWrapper.SetString("ScoreboardManager_PlayerID", inProgressPlayerID);										
						
						if(RegistrationSuccessEvent!=null) {RegistrationSuccessEvent();}
						registrationStage=eRegistrationStage.Idle;
						
						if(bVerbose) {Debug.Log("ScoreboardManager: Update->Registration success!");}	
	 		
		            }

				});
				break;
			
				
		}
	}

	public bool IsPlayerRegistered()
	{
		// Any non-zero stored value counts as registered; a missing key reads as 0.
		return (PlayerPrefsWrapper.GetInt("ScoreboardManager_PlayerRegistered", 0)==0)? false: true;
	}

	public void ForgetPlayer()
	{
		// Clears the flag and deletes the name, ID and friends keys, so the next Register runs the
		// full sign-in and the getters fall back to their defaults.
		PlayerPrefsWrapper.SetInt("ScoreboardManager_PlayerRegistered", 0);
		
		PlayerPrefsWrapper.DeleteKey("ScoreboardManager_PlayerName");
		PlayerPrefsWrapper.DeleteKey("ScoreboardManager_PlayerID");
		PlayerPrefsWrapper.DeleteKey("ScoreboardManager_PlayerFriendList");
		
	}

    public void Register(bool bForceReregistration=false)
    {
	   
		// Runs the sign-in when unregistered or forced, but only from Idle; a call while a sign-in
		// is already under way is ignored.
		if(!IsPlayerRegistered() || bForceReregistration)    	
		{
			if(registrationStage==eRegistrationStage.Idle)
			{
                // An open session skips the login and goes straight to the profile request on the
                // next Update.
                if (!Prime31.FacebookCombo.isSessionValid())
					{
						string[] readPermissions = new string[] { "email", "user_friends" };
						Prime31.FacebookCombo.loginWithReadPermissions(readPermissions);
						registrationStage=eRegistrationStage.LoggingInToFacebook;
						if(bVerbose) {Debug.Log("ScoreboardManager: Register->Log Into FB");}	
					}
					else
					{						
						registrationStage=eRegistrationStage.GettingFacebookUserInfo;
						if(bVerbose) {Debug.Log("ScoreboardManager: Register->Session Valid,Get user and friend info");}	
					}
				
			}
		}
		else if(registrationStage==eRegistrationStage.Idle)
		{
		    // Already registered and idle: success is reported at once without contacting
		    // Facebook. While a sign-in runs, an unforced call does nothing.
		    registrationStage=eRegistrationStage.Idle;
			if(RegistrationSuccessEvent!=null) {RegistrationSuccessEvent();}
		}

    }

    public string GetPlayerName()
    {
        // The fallback name is drawn anew on each call, with a number from 10000000 to 89999999
        // since the upper bound is exclusive, so two calls without a stored name can differ.
        string pname=string.Format("UnknownPlayer{0}",UnityEngine.Random.Range(10000000,90000000));
        return PlayerPrefsWrapper.GetString("ScoreboardManager_PlayerName", pname);
    }
    string GetPlayerID()
    {
       return PlayerPrefsWrapper.GetString("ScoreboardManager_PlayerID", "9999999999999");
    }
    string[] GetPlayerFriendList()
    {
       string[] arrStrings = PlayerPrefsX.GetStringArray("ScoreboardManager_PlayerFriendList");
		// An empty stored list becomes {"-1"}, so the friends filter is never sent empty.
		if (arrStrings.Length == 0) return new string[] { "-1" };
		return arrStrings;
    }

	/// <summary>
	/// Indexed by the GPID passed to SubmitAchievement; 18 entries, indices 0 to 17.
	/// </summary>
	string[] GPAchievementLookup = 
	{
		"CgkI66ew3foYEAIQAQ",
		"CgkI66ew3foYEAIQAg",
		"CgkI66ew3foYEAIQAw",
		"CgkI66ew3foYEAIQBA",
		"CgkI66ew3foYEAIQBQ",
		"CgkI66ew3foYEAIQBg",
		"CgkI66ew3foYEAIQBw",
		"CgkI66ew3foYEAIQCA",
		"CgkI66ew3foYEAIQCQ",
		"CgkI66ew3foYEAIQCg",
		"CgkI66ew3foYEAIQCw",
		"CgkI66ew3foYEAIQDA",
		"CgkI66ew3foYEAIQDQ",
		"CgkI66ew3foYEAIQDg",
		"CgkI66ew3foYEAIQDw",
		"CgkI66ew3foYEAIQEA",
		"CgkI66ew3foYEAIQEQ",
		"CgkI66ew3foYEAIQEg"
	};


	public void SubmitAchievement(string ID, int GPID)
	{
		// Out-of-range indices are ignored without a log.
		if (GPID>=0 && GPID<=17)
		{
			string GPString=GPAchievementLookup[GPID];
			
			
			UnityEngine.Debug.Log("Submit achievement: "+GPID+" - "+GPString);

			
			// When not signed in, nothing is sent and nothing is kept for later.
			if(PlayGameServices.isSignedIn())
			{
				UnityEngine.Debug.Log("Submit progressing");
				PlayGameServices.unlockAchievement(GPString, true);
			}
		

		}
		
	}

	public void SubmitScore(int Score,int GameMode, int Character,int Stage,int Distance,int NumContinues=0)
	{
		
		
		string gameModeString=(GameMode==(int)eGameMode.TIME_TRIAL)?"Checkpoint Challenge": "Endless Runner";

		// Analytics hits go out for every submission, registered or not; only the server save
		// needs registration.
		GoogleAnalytics.Client.SendEventHit("Game Over", "Score - HS(Submitted)",gameModeString,Score);	
		GoogleAnalytics.Client.SendEventHit("Game Over", "Character - HS(Submitted)",gameModeString,Character);	
		GoogleAnalytics.Client.SendEventHit("Game Over", "Stage - HS(Submitted)",gameModeString,Stage);	
		GoogleAnalytics.Client.SendEventHit("Game Over", "Distance - HS(Submitted)",gameModeString,Distance);	
		if(GameManager.instance!=null)
		{
			GoogleAnalytics.Client.SendEventHit("Game Over", "NumContinues - HS(Submitted)",gameModeString, GameManager.instance.NumContinues);	
		}
		
		if (!IsPlayerRegistered()) return;

			
        UnityEngine.Debug.Log("Submit Score - 3: "+GetPlayerName()+" "+GetPlayerID()+" GM:"+GameMode);
        // The stage is folded into the points so a higher stage outranks a lower one while scores
        // stay under 50000: score 1200 at stage 2 is saved as 101200, and ScoreListComplete
        // removes it again. The table name scoreboard{GameMode} must match the one GetScoreboard
        // lists.
        PlayerScore ps = new PlayerScore
        {
            playername = GetPlayerName(),
            playerid = GetPlayerID(),
            points = Score+(Stage*50000),
            table = string.Format("scoreboard{0}",GameMode),
            allowduplicates = false,
			source = "iOS",
            fields = new PDictionary()
        };
        
		ps.fields.Add("character", Character);
		ps.fields.Add("stage", Stage);
		ps.fields.Add("distance", Distance);
		ps.fields.Add("numContinues", NumContinues);
		
        // Saving is asynchronous; ScoreSubmitComplete only logs the outcome and raises no event.
        Playtomic.Leaderboards.Save(ps, ScoreSubmitComplete);
	}

    void ScoreSubmitComplete(PResponse Response)
    {
        if (Response.success)
        {
            if(bVerbose){Debug.Log("Score saved!");}
        }
        else
        {
            Debug.Log("Score failed to save: " + Response.errormessage);
        }
    }

	public enum eScoreTime{Newest,Today,Last7Days,Last30Days,AllTime};
	public enum eScoreIndex{FRIEND,GLOBAL};

    public void GetScoreboard(int GameMode,bool bFriendsAndPlayerOnly=false,eScoreTime TimeDuration=eScoreTime.AllTime,
                              int Page = 1, int ScoresPerPage = 10,int StageFilter=-1, bool bAllowMultipleRequests = false)
    {
		ScoresPerPage=100;
		
        if (isGettingScoreboard == true && !bAllowMultipleRequests) return;
        isGettingScoreboard = true;
		// Friends-only listing needs a stored friends list, so an unregistered player gets the
		// fail event at once and the flag is cleared for the next call.
		if(bFriendsAndPlayerOnly)
		{
			if(!IsPlayerRegistered())
			{
				isGettingScoreboard = false;
				if (GetScoreboardFailEvent != null) GetScoreboardFailEvent();
			}
			else
			{
		        // The mode option is the lowercased enum name, so eScoreTime.Last7Days sends
		        // "last7days".
		        Playtomic.Leaderboards.List(new PLeaderboardOptions()
		        {
		            {"table", string.Format("scoreboard{0}",GameMode)},
					{"friendslist", GetPlayerFriendList()},
		            {"page", Page},
		            {"perpage", ScoresPerPage},
					{"highest", true},
					{"mode", TimeDuration.ToString().ToLower()},
            		{"allowduplicates", false}
		        }, ScoreListComplete);
			}
		}
		else
		{
			
			if(StageFilter==-1)
			{
		        Playtomic.Leaderboards.List(new PLeaderboardOptions()
		        {
		            {"table", string.Format("scoreboard{0}",GameMode)},
		            {"page", Page},
		            {"perpage", ScoresPerPage},
					{"highest", true},
					{"mode", TimeDuration.ToString().ToLower()},
            		{"allowduplicates", false}
		        }, ScoreListComplete);
			}
			else
			{
				
				
				// A stage filter is passed as a filters dictionary matched against the stage field
				// that SubmitScore saves.
				PDictionary options=new PDictionary();
            	options.Add("stage", StageFilter);
			    Playtomic.Leaderboards.List(new PLeaderboardOptions()
			    {
			        {"table", string.Format("scoreboard{0}",GameMode)},
			        {"page", Page},
			        {"perpage", ScoresPerPage},
					{"highest", true},
					{"mode", TimeDuration.ToString().ToLower()},
            		{"allowduplicates", false},
					{"filters", options}
			    }, ScoreListComplete);
				
			}
		}
    }
	
	
	
    void ScoreListComplete(List<PlayerScore> Scores, int TotalScores, PResponse Response)
    {
        // Cleared first, on success and failure alike, so the next GetScoreboard is accepted.
        isGettingScoreboard = false;

        if (Response.success)
        {
			if(bVerbose){Debug.Log("Score list ok: "+Scores.Count+"/"+TotalScores);}
			
			if(bVerbose)
			{
				foreach(PlayerScore Score in Scores)
				{
					try
					{
						int Character=Score.fields.GetInt("character");
						int Stage=Score.fields.GetInt("stage");
						int Distance=Score.fields.GetInt("distance");
						int NumContinues=Score.fields.GetInt("numContinues");
	  		                                               
					}
					catch
					{
						Debug.Log("Error reading score data");
					}
					
					
					
				}
						
			}
			
			foreach(PlayerScore Score in Scores)
			{
				// Undoes the stage offset from SubmitScore: 101200 at stage 2 becomes 1200, and a
				// negative result is clamped to 0. The scores are changed in place before the
				// success event passes them on.
				int Stage=Score.fields.GetInt("stage");
				Score.points-=(Stage*50000);
				if(Score.points<0) {Score.points=0;}		
			}
			
            if (GetScoreboardSuccessEvent != null) GetScoreboardSuccessEvent(TotalScores,Scores);
        }
        else
        {
            Debug.Log("Failed to retrieve scorelist: " + Response.errormessage);
            if (GetScoreboardFailEvent != null) GetScoreboardFailEvent();
        }
    }


    public void LogEventCounters()
    {
        if (RegistrationSuccessEvent != null) Debug.Log("RSE: " + RegistrationSuccessEvent.GetInvocationList().Length);
        if (RegistrationFailEvent != null) Debug.Log("RSF: " + RegistrationFailEvent.GetInvocationList().Length);
    }

	

	 void GPOnPlayerFailedToAuthenticate(string Error)
	 {

		
		Debug.Log("AchievementsManager: GPOnPlayerFailedToAuthenticate");		
		
	 }
	
	 /// <summary>
	 /// A successful sign-in sets the flag Start reads, so later launches try silent sign-in
	 /// instead of the interactive one.
	 /// </summary>
	 void GPOnPlayerAuthenticated(string UserID)
	 { 		
		Debug.Log("AchievementsManager: GPOnPlayerAuthenticated: " + UserID);		
				
		//Set PlayerPref so we can attempt silentAuthentication on startup
		PlayerPrefs.SetInt("GCGPAutoLogin", 1);
	 }
}
