/*
 * Handles the menu panel's buttons. Each handler plays a click sound if a SoundFXManager exists,
 * records which eButton was pressed, and starts a camera transition named for its destination.
 * Every destination except Back sends an analytics screen hit first and moves the camera; Back
 * fades to "Home" instead. The pressed flag and index stay set until Reset, and Escape triggers
 * Back only after SetPanelActive(true).
 */
using UnityEngine;

public class PanelMenuManager : MonoBehaviour
{
	public enum eButton
	{
		Audio,
		Social,
		Stats,
		Leaderboards,
		Achievements,
		Credits,
		Back
	}
		
	public static PanelMenuManager instance;
	
	public GameObject m_MainPanelObject;
	
	public UIPanelManager m_PanelManager;
		
	/// <summary>
	/// Starts false, so Escape is ignored until SetPanelActive(true) is called.
	/// </summary>
	private bool m_bPanelActive;
	private bool m_bButtonPressed;
	private eButton m_ButtonIndex;

	private void Awake()
	{
		PanelMenuManager.instance = this;
	}
	
	public void Reset()
	{
		m_bButtonPressed = false;
		// Back doubles as the neutral index after a reset.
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

	public void OnAudioButtonPressed()
	{
		GoogleAnalytics.Client.SendScreenHit("Settings");

		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnDoubleClick");
		}
		
		m_bButtonPressed = true;
		m_ButtonIndex = eButton.Audio;
		CameraMgr.instance.StartTransition("Audio", CameraMgr.eTransitionType.Movement);
	}
	
	public void OnSocialButtonPressed()
	{
		GoogleAnalytics.Client.SendScreenHit("Social");

		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnDoubleClick");
		}
		
		m_bButtonPressed = true;
		m_ButtonIndex = eButton.Social;
		CameraMgr.instance.StartTransition("Social", CameraMgr.eTransitionType.Movement);
	}
	
	public void OnStatsButtonPressed()
	{
		GoogleAnalytics.Client.SendScreenHit("Stats");

		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnDoubleClick");
		}
		
		m_bButtonPressed = true;
		m_ButtonIndex = eButton.Stats;
		CameraMgr.instance.StartTransition("Stats", CameraMgr.eTransitionType.Movement);
	}
	
	public void OnLeaderboardsButtonPressed()
	{
		GoogleAnalytics.Client.SendScreenHit("Leaderboards");

		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnDoubleClick");
		}
		
		m_bButtonPressed = true;
		m_ButtonIndex = eButton.Leaderboards;
		CameraMgr.instance.StartTransition("Leaderboard", CameraMgr.eTransitionType.Movement);
	}
	
	public void OnAchievementsButtonPressed()
	{
		GoogleAnalytics.Client.SendScreenHit("Achievements");

		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnDoubleClick");
		}
		
		m_bButtonPressed = true;
		m_ButtonIndex = eButton.Achievements;
		CameraMgr.instance.StartTransition("Achievements", CameraMgr.eTransitionType.Movement);
	}
	
	public void OnCreditsButtonPressed()
	{
		GoogleAnalytics.Client.SendScreenHit("Credits");

		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnDoubleClick");
		}
		
		m_bButtonPressed = true;
		m_ButtonIndex = eButton.Credits;
		// The credits scroll list is flicked before the camera moves. This needs
		// PanelCreditsManager.instance to be set.
		PanelCreditsManager.instance.FlickScrollList();
		CameraMgr.instance.StartTransition("Credits", CameraMgr.eTransitionType.Movement);
	}
	
	public void OnBackButtonPressed()
	{
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnDoubleClick");
		}
		
		m_bButtonPressed = true;
		m_ButtonIndex = eButton.Back;
		// Only Back uses a fade rather than a movement transition.
		CameraMgr.instance.StartTransition("Home", CameraMgr.eTransitionType.Fade);
	}

	public void SetPanelActive(bool bActive)
	{
		m_bPanelActive = bActive;
	}

	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		// Escape uses the same path as a Back button press, including its sound and transition.
		if(m_bPanelActive == true && Input.GetKeyDown(KeyCode.Escape) == true)
		{
			this.OnBackButtonPressed();
		}
	}
}
