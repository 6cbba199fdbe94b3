/*
 * Shows a scrollable leaderboard panel that asks ScoreboardManager for scores and fills a
 * UIScrollList with one prefab row per returned score. The current view is held in three fields:
 * page (friends or global), game mode, and stage 1 to 5. Each toggle or stage button changes one
 * of them and calls UpdateScores, which clears the list, updates the stage controls and, only for
 * a registered player, sends a GetScoreboard request. Results arrive later through static
 * ScoreboardManager events, which are subscribed in OnEnable and removed in OnDisable. Back
 * presses set a flag and index that WasButtonPressed and GetButtonPressed expose until Reset
 * clears them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PanelLeaderboardManager : MonoBehaviour
{
	public enum eButton
	{
		Back
	}

	public GameObject m_MainPanelObject;
	
	public UIPanelManager m_PanelManager;
	
	public UIScrollList m_scrollListLeaderboard;
	public GameObject m_pfbScrollListItem;
	public GameObject m_pfbScrollListItemWithStage;
	
	public SpriteText m_txtStageNumber;

	public UIRadioBtn m_radioBtnFriends;
	public UIRadioBtn m_radioBtnGlobal;
	public UIStateToggleBtn m_radioBtnMode;
	public SpriteText m_radioBtnModeText;
	public UIStateToggleBtn m_toggleBtnFacebook;
	public SpriteText m_txtFacebook;
		
	public GameObject m_btnPrevStage;
	public GameObject m_btnNextStage;
	public GameObject m_sprCurStage;

	/// <summary>
	/// The prev and next handlers keep this within 1 to 5. It picks the stage animation frame
	/// (stage minus one) and is sent with global requests.
	/// </summary>
	private int m_CurrentStage = 1;
	/// <summary>
	/// Set when a request is sent and cleared by every success and fail handler.
	/// </summary>
	private bool m_bServerBusy;
	/// <summary>
	/// Cast to int and passed to GetScoreboard. OnToggleMode flips it between NORMAL and
	/// TIME_TRIAL.
	/// </summary>
	private eGameMode m_CurrentMode;
	/// <summary>
	/// Holds a ScoreboardManager.eScoreIndex as an int so it can be compared with casts of FRIEND
	/// and GLOBAL.
	/// </summary>
	private int m_CurrentPage;
	private bool m_bButtonPressed;
	/// <summary>
	/// Starts false, so Escape does nothing until SetPanelActive(true) is called.
	/// </summary>
	private bool m_bPanelActive;
	private eButton m_ButtonIndex;
	
	public static PanelLeaderboardManager instance;

	private void Awake()
	{
		PanelLeaderboardManager.instance = this;
		m_bServerBusy = false;
		// The panel opens on the global page at stage 1.
		m_CurrentPage = (int)ScoreboardManager.eScoreIndex.GLOBAL;
		m_CurrentStage = 1;
	}
	
	/// <summary>
	/// The mode label is rewritten on every enable so it matches m_CurrentMode. Any mode other than
	/// NORMAL shows the time-trial text.
	/// </summary>
	public void OnEnable()
	{
		ScoreboardManager.RegistrationSuccessEvent += OnRegistrationSuccessEvent;
		ScoreboardManager.RegistrationFailEvent += OnRegistrationFailEvent;	
		ScoreboardManager.GetScoreboardSuccessEvent += OnGetScoreboardSuccessEvent;
		ScoreboardManager.GetScoreboardFailEvent += OnGetScoreboardFailEvent;	

		if(m_CurrentMode == eGameMode.NORMAL)
		{
			m_radioBtnModeText.Text = TextManager.GetText("MAINMENU_GAMEMODE_NORMAL_SHORT");
		}
		else
		{
			m_radioBtnModeText.Text = TextManager.GetText("MAINMENU_GAMEMODE_TIMETRIAL_SHORT");		
		}		
	}

	/// <summary>
	/// Each handler is removed exactly as OnEnable added it. Without this, the static events would
	/// keep calling this component after it is disabled or destroyed.
	/// </summary>
	public void OnDisable()
	{
		ScoreboardManager.RegistrationSuccessEvent -= OnRegistrationSuccessEvent;
		ScoreboardManager.RegistrationFailEvent -= OnRegistrationFailEvent;	
		ScoreboardManager.GetScoreboardSuccessEvent -= OnGetScoreboardSuccessEvent;
		ScoreboardManager.GetScoreboardFailEvent -= OnGetScoreboardFailEvent;
	}

	public void Reset()
	{
		m_bButtonPressed = false;
		m_ButtonIndex = eButton.Back;
	}
	
	public eButton GetButtonPressed()
	{
		return m_ButtonIndex;
	}
	
	public bool WasButtonPressed()
	{
		return m_bButtonPressed;
	}

	public void OnBackButtonPressed()
	{
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnDoubleClick");
		}

		m_bButtonPressed = true;
		m_ButtonIndex = eButton.Back;
		CameraMgr.instance.StartTransition("Menu", CameraMgr.eTransitionType.Fade);
	}
	
	/// <summary>
	/// Flips registration: a registered player is forgotten, and an unregistered one starts
	/// Register(false). If ScoreboardManager is missing, only the sound plays. The analytics value
	/// reports the requested state. Registration finishes later, so the registration events call
	/// UpdateToggles again once the outcome is known.
	/// </summary>
	public void OnToggleFacebook()
	{
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnSingleClick");
		}
		
		if(ScoreboardManager.instance == null)
		{
			return;
		}
		
		bool bNewState = false;
		if(ScoreboardManager.instance.IsPlayerRegistered() == true)
		{
			bNewState = true;
		}
		
		if(bNewState == false)
		{
			ScoreboardManager.instance.Register(false);
			bNewState = true;
		}
		else
		{
			ScoreboardManager.instance.ForgetPlayer();
			bNewState = false;
		}
		GoogleAnalytics.Client.SendEventHit("Settings", "FacebookToggle", "On", bNewState == true ? 1 : 0);		

		this.UpdateToggles();		
	}

	/// <summary>
	/// Toggle state 0 with the disconnected text, or 1 with the connected text. A missing
	/// ScoreboardManager counts as disconnected.
	/// </summary>
	public void UpdateToggles()
	{
		bool bNewState = false;
		if(ScoreboardManager.instance != null && ScoreboardManager.instance.IsPlayerRegistered() == true)
		{
			bNewState = true;
		}
		
		
		if(bNewState == false)
		{
			m_toggleBtnFacebook.SetToggleState(0, true);
			m_txtFacebook.Text = TextManager.GetText("SETTINGS_FB_DISCONNECTED");
		}
		else
		{
			m_toggleBtnFacebook.SetToggleState(1, true);
			m_txtFacebook.Text = TextManager.GetText("SETTINGS_FB_CONNECTED");
		}
	}
	
	public void OnGCButtonPressed()
	{
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnDoubleClick");
		}
	}
	
	/// <summary>
	/// Reloads only when the page actually changes, so tapping the already selected button sends no
	/// request.
	/// </summary>
	public void OnToggleFriends()
	{
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnSingleClick");
		}
		
		if(m_CurrentPage != (int)ScoreboardManager.eScoreIndex.FRIEND)
		{
			m_CurrentPage = (int)ScoreboardManager.eScoreIndex.FRIEND;
			UpdateScores();
		}
	}
	
	/// <summary>
	/// Unlike the page buttons, this always changes the mode and always reloads. The toggle shows
	/// state 0 for NORMAL and 1 otherwise.
	/// </summary>
	public void OnToggleMode()
	{
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnSingleClick");
		}
		
		if(m_CurrentMode == eGameMode.NORMAL)
		{
			m_CurrentMode = eGameMode.TIME_TRIAL;
			m_radioBtnModeText.Text = TextManager.GetText("MAINMENU_GAMEMODE_TIMETRIAL_SHORT");
		}
		else
		{
			m_CurrentMode = eGameMode.NORMAL;
			m_radioBtnModeText.Text = TextManager.GetText("MAINMENU_GAMEMODE_NORMAL_SHORT");
		}

		if(m_CurrentMode == eGameMode.NORMAL)
		{
			m_radioBtnMode.SetToggleState(0);
		}
		else
		{
			m_radioBtnMode.SetToggleState(1);
		}

		UpdateScores();
	}
	
	public void OnToggleGlobal()
	{
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnSingleClick");
		}
		
		if(m_CurrentPage != (int)ScoreboardManager.eScoreIndex.GLOBAL)
		{
			m_CurrentPage = (int)ScoreboardManager.eScoreIndex.GLOBAL;
			UpdateScores();
		}
	}
	
	public void OnPrevStageButtonPressed()
	{
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnSingleClick");
		}
		
		// At stage 1 the click sound still plays, but nothing else happens; stage 5 is the
		// matching limit for Next.
		if(m_CurrentStage <= 1)
			return;
		
		m_CurrentStage--;
		
		UpdateScores();
	}
	
	public void OnNextStageButtonPressed()
	{
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnSingleClick");
		}
		
		if(m_CurrentStage >= 5)
			return;
		
		m_CurrentStage++;
		
		UpdateScores();
	}

	public void SetPanelActive(bool bActive)
	{
		m_bPanelActive = bActive;
	}

	void Start()
	{
		// The first load waits 1.5 seconds. Invoke finds the method by this string, so renaming
		// UpdateScores breaks it.
		this.Invoke("UpdateScores", 1.5f);
	}
	
	// Update is called once per frame
	void Update()
	{
		// Escape acts as the back button only while the panel is marked active.
		if(m_bPanelActive == true && Input.GetKeyDown(KeyCode.Escape) == true)
		{
			this.OnBackButtonPressed();
		}
	}
	
	void UpdateScores()
	{
		UpdateToggles();
		
		m_txtStageNumber.Text = TextManager.GetText("MAINMENU_STAGE") + " " + this.m_CurrentStage;

		// The list is cleared at once, so old rows are not shown while the new request is pending.
		m_scrollListLeaderboard.ClearList(true);
		
		bool bGlobal = false;
		bool bFriends = false;
		if(m_CurrentPage == (int)ScoreboardManager.eScoreIndex.FRIEND)
		{
			bFriends = true;
		}
		else
		{
			bGlobal = true;
		}
		
		// The stage controls appear only on the global page, because only the global request
		// passes a stage.
		m_btnPrevStage.SetActive(bGlobal);
		m_btnNextStage.SetActive(bGlobal);
		m_sprCurStage.SetActive(bGlobal);
		
		if(bGlobal == true)
		{
			PackedSprite sprStageNum = (PackedSprite)m_sprCurStage.GetComponent(typeof(PackedSprite));
			// Animation indices start at zero, so stage 3 plays animation 2.
			sprStageNum.PlayAnim(this.m_CurrentStage - 1);
		}
		
		// If ScoreboardManager is missing or the player is not registered, the list stays empty
		// and no request is sent.
		if(ScoreboardManager.instance != null && ScoreboardManager.instance.IsPlayerRegistered() == true)
		{
			if(m_CurrentPage == (int)ScoreboardManager.eScoreIndex.FRIEND)
			{
				if(m_CurrentMode == eGameMode.NORMAL)
				{
					GoogleAnalytics.Client.SendScreenHit("Leaderboard-Friends-Normal");
				}
				else
				{
					GoogleAnalytics.Client.SendScreenHit("Leaderboard-Friends-Challenge");
				}

				m_radioBtnFriends.Value = true;
				m_bServerBusy = true;
				// On this path bFriends is true, the stage argument is -1 and the last flag is
				// false.
				ScoreboardManager.instance.GetScoreboard((int)m_CurrentMode, bFriends, ScoreboardManager.eScoreTime.AllTime, 1, 10, -1, false);	
			}
			
			if(m_CurrentPage == (int)ScoreboardManager.eScoreIndex.GLOBAL)
			{
				if(m_CurrentMode == eGameMode.NORMAL)
				{
					GoogleAnalytics.Client.SendScreenHit("Leaderboard-World-Normal");
				}
				else
				{
					GoogleAnalytics.Client.SendScreenHit("Leaderboard-World-Challenge");
				}

				m_radioBtnGlobal.Value = true;
				m_bServerBusy = true;
				// On this path bFriends is false. The current stage and true are passed, unlike
				// the friends request.
				ScoreboardManager.instance.GetScoreboard((int)m_CurrentMode, bFriends, ScoreboardManager.eScoreTime.AllTime, 1, 10, m_CurrentStage, true);	
			}
		}
	}
	
	
	
	void OnRegistrationSuccessEvent()
    {
        m_bServerBusy = false;
		this.UpdateToggles();
    }
 
     void OnRegistrationFailEvent(string error)
    {
        m_bServerBusy = false;
		this.UpdateToggles();
        Debug.Log("OnRegistrationFailEvent: " + error);
    }
	
	void OnGetScoreboardSuccessEvent(int totalScores, List<PlayerScore> Scores)
	{
		m_bServerBusy = false;
		BuildScrollList(Scores);
	}
	
	void OnGetScoreboardFailEvent()
	{
		m_bServerBusy = false;	
	}
	
	/// <summary>
	/// The friends page uses the prefab with a stage column. Every row whose playerid equals the
	/// stored ID is flagged as the current player, but only the first such index is kept for
	/// scrolling. For example, a match at index 4 scrolls to row 4 over 0.4 seconds, and no match
	/// scrolls to the top.
	/// </summary>
	void BuildScrollList(List<PlayerScore> scores)
	{
		m_scrollListLeaderboard.ClearList(true);	

		// Create each item
		GameObject pfbScrollListItem = m_pfbScrollListItem;
		if(m_CurrentPage == (int)ScoreboardManager.eScoreIndex.FRIEND)
		{
			pfbScrollListItem = this.m_pfbScrollListItemWithStage;
		}

		int iMyScoreIndex = -1;
		string MyPlayerID = PlayerPrefsWrapper.GetString("ScoreboardManager_PlayerID", String.Empty);
		for(int i = 0; i < scores.Count; i++)
		{
			UIListItemContainer ui = (UIListItemContainer)m_scrollListLeaderboard.CreateItem(pfbScrollListItem);	

			bool bCurrentPlayer = false;
			if(MyPlayerID == scores[i].playerid)
			{
				bCurrentPlayer = true;
				if(iMyScoreIndex == -1)
				{
					iMyScoreIndex = i;
				}
			}

			// Need to set this object to be active so that the component can call start and get its children components etc. We disable it straight after, and let the scrollist enable it when needed
			bool bActiveHolder = ui.transform.gameObject.activeInHierarchy;
			ui.transform.gameObject.SetActive(true);	
			// Character, stage and numContinues come from the score's custom fields; rank and
			// points are cast to int.
			ScrollListItemPlayerScoreMainMenu sliScore = ui.transform.FindChild("Manager").GetComponent<ScrollListItemPlayerScoreMainMenu>();
			sliScore.Init(m_CurrentMode, scores[i].fields.GetInt("character"), (int)scores[i].rank, scores[i].playername, scores[i].fields.GetInt("stage"), (int)scores[i].points, bCurrentPlayer, scores[i].fields.GetInt("numContinues"));			
			// Puts back the active state the new item had, so the scroll list controls when it is
			// shown.
			ui.transform.gameObject.SetActive(bActiveHolder);
		}

		if(iMyScoreIndex != -1)
		{
			m_scrollListLeaderboard.ScrollToItem(iMyScoreIndex, 0.4f);
		}
		else
		{
			m_scrollListLeaderboard.ScrollListTo(0.0f);
		}
	}
}
