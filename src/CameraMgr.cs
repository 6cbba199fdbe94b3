/*
 * Moves the main menu's GUI camera between panels and slides the shared back, GC and GP buttons in
 * and out. StartTransition picks a destination panel by name, tells the panel managers which panel
 * is active, and chooses a mode. Update then advances that mode each frame until it returns to
 * Idle, and the destination becomes the new source. Panel positions come from m_PanelList, and a
 * matching entry in m_PanelTransitionList replaces the move with a recorded camera path. The fade
 * and exit modes call TransitionManager for screen fades, and the exit mode loads another scene.
 */
using UnityEngine;

public class CameraMgr : MonoBehaviour
{
	/// <summary>
	/// StartTransition only accepts a new request in Idle; Update advances every other value.
	/// </summary>
	public enum eTransitionType
	{
		Idle,
		MovementWithMidPoint,
		Movement,
		MovementWithoutHeightCurve,
		Fade,
		FadeExit,
		AnimatedCamera
	};
	
	/// <summary>
	/// Awake sets this to the last CameraMgr to wake; panel managers such as
	/// PanelAchievementsManager reach the camera through it.
	/// </summary>
	public static CameraMgr instance;
	
	public MainMenuPanel[] m_PanelList;
	public MainMenuPanelTransition[] m_PanelTransitionList;
	public GameObject m_GUICamera;
	/// <summary>
	/// Index into m_PanelList of the panel the camera starts at. Reset skips placing the camera
	/// when this is past the end of the list.
	/// </summary>
	public int m_InitialSrcPanel;
	public UIButton[] m_GenericBackButtonsCmp;
	
	private eTransitionType m_CurTransitionType;
    private bool m_CurTransitionForward;
    private CameraPathBezierAnimator m_CurTransitionAnimatedCamera;
	/// <summary>
	/// Indices into m_PanelList. Src becomes Dst each time a transition ends, so the next move
	/// starts where this one stopped.
	/// </summary>
	private int m_TransitionSrc;
	private int m_TransitionDst;
	private string m_TransitionDstName;
	/// <summary>
	/// For the fade and midpoint modes this counts seconds. For Movement it counts 0.6 per second,
	/// and 1 means done.
	/// </summary>
	private float m_TransitionTimer;
	/// <summary>
	/// Eased 0..1 slide amounts. Dest is the target set for each panel, and Update moves Cur a
	/// quarter of the way toward it each frame.
	/// </summary>
	private float m_BackButtonDestPos;
	private float m_BackButtonCurPos;
	private UIButton m_GenericBackButtonCmp;
	private float m_GCButtonDestPos;
	private float m_GCButtonCurPos;
	public UIButton m_GenericGCButtonCmp;
	private float m_GPButtonDestPos;
	private float m_GPButtonCurPos;
	public UIButton m_GenericGPButtonCmp;

	// Use this for initialization
	protected void Awake()
	{
		instance = this;
		// Reset runs here, before any Start, so the camera and panels are in place on the first
		// frame.
		Reset();
	}
	
	public bool IsIdle()
	{
		return m_CurTransitionType == eTransitionType.Idle;
	}
	
	/// <summary>
	/// Returns to Idle at the initial panel and moves every panel that has a PageGUIPosition onto
	/// that marker. It snaps the camera to the initial panel's StartPosition and hides all three
	/// button slides at once, with no easing.
	/// </summary>
	public void Reset()
	{
		m_CurTransitionType = eTransitionType.Idle;
		m_TransitionSrc = m_InitialSrcPanel;
		foreach (MainMenuPanel MenuPanel in m_PanelList)
		{
			if (MenuPanel.PageGUIPosition != null)
			{
				MenuPanel.Panel.transform.position = MenuPanel.PageGUIPosition.transform.position;
				MenuPanel.Panel.transform.rotation = MenuPanel.PageGUIPosition.transform.rotation;
			}
		}
		if (m_TransitionSrc < m_PanelList.Length)
		{
			m_GUICamera.transform.position = m_PanelList[m_TransitionSrc].StartPosition.transform.position;
			m_GUICamera.transform.rotation = m_PanelList[m_TransitionSrc].StartPosition.transform.rotation;
		}
		m_BackButtonCurPos = m_BackButtonDestPos = 0.0f;
		m_GCButtonCurPos = m_GCButtonDestPos = 0.0f;
		m_GPButtonCurPos = m_GPButtonDestPos = 0.0f;
	}
	
	public void StartTransition(string DstPanel, eTransitionType TransitionType = eTransitionType.Movement)
	{
		// Requests made during a transition are dropped. If no panel's name equals DstPanel,
		// m_TransitionDst keeps its last value; if several match, the last one wins.
		if (m_CurTransitionType != eTransitionType.Idle)
		{
			return;
		}
		
		for (int i=0; i<m_PanelList.Length; ++i)
		{
			if (m_PanelList[i].Panel.name == DstPanel)
			{
				m_TransitionDst = i;
			}
		}
		
		// The destination is told it is active before the source is told it is not, so when both
		// are the same panel it ends up inactive.
		if (m_PanelList != null && m_PanelList.Length > 0)
		{
			if (m_TransitionDst >= 0 && m_TransitionDst < m_PanelList.Length && 
				m_PanelList[m_TransitionDst].PanelManagerCmp != null)
			{
				Debug.Log("SetPanelActive: " + m_PanelList[m_TransitionDst].Panel.name);
				m_PanelList[m_TransitionDst].PanelManagerCmp.BroadcastMessage("SetPanelActive",true);
			}
			if (m_TransitionSrc >= 0 && m_TransitionSrc < m_PanelList.Length && 
				m_PanelList[m_TransitionSrc].PanelManagerCmp != null)
			{
				Debug.Log("SetPanelInactive: " + m_PanelList[m_TransitionSrc].Panel.name);
				m_PanelList[m_TransitionSrc].PanelManagerCmp.BroadcastMessage("SetPanelActive",false);
			}
		}
		
		m_TransitionTimer = 0.0f;
		m_TransitionDstName = DstPanel;
		m_CurTransitionType = TransitionType;
		
		// Fade and FadeExit start a 0.45 s fade-out now; Update later fades back in or leaves the
		// scene.
		if (TransitionType == eTransitionType.Fade ||
			TransitionType == eTransitionType.FadeExit)
		{
			TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEOUT, 0.45f);
		}
		
		if (m_PanelTransitionList != null)
		{
			// Only Fade skips the path lookup. FadeExit, Movement and the other modes become
			// AnimatedCamera when a path joins the two panels.
			if (m_CurTransitionType != eTransitionType.Fade)
			{
				int TransIndex;
				int TransCount = m_PanelTransitionList.Length;
				for (TransIndex=0; TransIndex<TransCount; ++TransIndex)
				{
					MainMenuPanelTransition PanelTransition = m_PanelTransitionList[TransIndex];
					// A path stored from source to destination plays forward from 0, and one
					// stored the other way plays in reverse from 1. Later list entries override
					// earlier matches.
					if (PanelTransition.SrcPanel == m_PanelList[m_TransitionSrc].Panel &&
						PanelTransition.DstPanel == m_PanelList[m_TransitionDst].Panel)
					{
						m_CurTransitionType = eTransitionType.AnimatedCamera;
						m_CurTransitionForward = true;
						m_CurTransitionAnimatedCamera = PanelTransition.AnimatedCamera;
						m_CurTransitionAnimatedCamera.mode = CameraPathBezierAnimator.modes.once;
		            	m_CurTransitionAnimatedCamera.Seek(0);
		            	m_CurTransitionAnimatedCamera.Play();
					}
					if (PanelTransition.SrcPanel == m_PanelList[m_TransitionDst].Panel &&
						PanelTransition.DstPanel == m_PanelList[m_TransitionSrc].Panel)
					{
						m_CurTransitionType = eTransitionType.AnimatedCamera;
						m_CurTransitionForward = false;				
						m_CurTransitionAnimatedCamera = PanelTransition.AnimatedCamera;
						m_CurTransitionAnimatedCamera.mode = CameraPathBezierAnimator.modes.reverse;
		            	m_CurTransitionAnimatedCamera.Seek(1);
		            	m_CurTransitionAnimatedCamera.Play();
					}
				}
			}
		}
	}
	
    void Start()
    {
		// Fades in over 0.5 s when the menu scene starts.
		TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEIN, 0.5f);
	}
	
	// Update is called once per frame
	void Update ()
	{
		const float BACK_BUTTON_POS_SPEED = 0.25f;
		// This lerp runs per frame and is not scaled by time: from 0 toward 1 it goes 0.25,
		// 0.4375, 0.578 and so on, so the slide speed follows the frame rate.
		m_BackButtonCurPos = Mathf.Lerp(m_BackButtonCurPos, m_BackButtonDestPos, BACK_BUTTON_POS_SPEED);
		if (m_GenericBackButtonCmp != null)
		{
			// Only the back button chosen for the current panel slides. The others are parked at x
			// = 100, the same spot the chosen one uses when fully hidden.
			foreach (UIButton backButton in m_GenericBackButtonsCmp)
			{
				if (backButton != m_GenericBackButtonCmp)
				{
					backButton.gameObject.transform.localPosition = new Vector3(100, 100, 0);
				}
			}
			// Cur 0 gives x = 100 and cur 1 gives x = -100, so the button slides in from the
			// right.
			float BackButtonPosX = 100.0f - 200.0f*m_BackButtonCurPos;
			m_GenericBackButtonCmp.gameObject.transform.localPosition = new Vector3(BackButtonPosX, 100, 0);
		}
		
		const float GC_BUTTON_POS_SPEED = 0.25f;
		m_GCButtonCurPos = Mathf.Lerp(m_GCButtonCurPos, m_GCButtonDestPos, GC_BUTTON_POS_SPEED);
		if (m_GenericGCButtonCmp != null)
		{
			// The GC button is held at x = -10000 whatever its eased value.
			float GCButtonPosX = -10000.0f;
			m_GenericGCButtonCmp.gameObject.transform.localPosition = new Vector3(GCButtonPosX, 100, 0);
		}
		
		const float GP_BUTTON_POS_SPEED = 0.25f;
		m_GPButtonCurPos = Mathf.Lerp(m_GPButtonCurPos, m_GPButtonDestPos, GP_BUTTON_POS_SPEED);
		if (m_GenericGPButtonCmp != null)
		{
			// Mirror of the back button: cur 0 gives x = -100 and cur 1 gives x = 100.
			float GPButtonPosX = -100.0f + 200.0f*m_GPButtonCurPos;
			m_GenericGPButtonCmp.gameObject.transform.localPosition = new Vector3(GPButtonPosX, 100, 0);
		}
		
		switch (m_CurTransitionType)
		{
		case eTransitionType.AnimatedCamera:
				// Forward paths end at percentage 1. From 0.85 on, the destination panel's buttons
				// slide in; before that all three are hidden.
				if (m_CurTransitionForward)
				{
					if (m_CurTransitionAnimatedCamera.percentage >= 1.0f)
					{
						m_TransitionTimer = 1.0f;
						m_CurTransitionType = eTransitionType.Idle;
						m_TransitionSrc = m_TransitionDst;
					}
					if (m_CurTransitionAnimatedCamera.percentage >= 0.85f)
					{
						// The back button is taken from m_GenericBackButtonsCmp by the panel's
						// BackButtonGfxIndex and set to send its call to the destination's
						// PanelManagerCmp.
						if (m_PanelList[m_TransitionDst].bHasBackButton == true)
						{
							m_BackButtonDestPos = 1.0f;
							m_GenericBackButtonCmp = m_GenericBackButtonsCmp[m_PanelList[m_TransitionDst].BackButtonGfxIndex];
							if (m_GenericBackButtonCmp != null)
							{
								m_GenericBackButtonCmp.scriptWithMethodToInvoke = m_PanelList[m_TransitionDst].PanelManagerCmp;
							}
						}
						else
						{
							m_BackButtonDestPos = 0.0f;
						}
						if (m_PanelList[m_TransitionDst].bHasGCButton == true)
						{
							m_GCButtonDestPos = 1.0f;
						}
						else
						{
							m_GCButtonDestPos = 0.0f;
						}
						if (m_PanelList[m_TransitionDst].bHasGPButton == true)
						{
							m_GPButtonDestPos = 1.0f;
						}
						else
						{
							m_GPButtonDestPos = 0.0f;
						}
					}
					else
					{
						m_BackButtonDestPos = 0.0f;
						m_GCButtonDestPos = 0.0f;
						m_GPButtonDestPos = 0.0f;
					}
				}
				else
				{
					// Reverse paths run from 1 down to 0, so the end test and the 0.15 button
					// threshold mirror the forward branch.
					if (m_CurTransitionAnimatedCamera.percentage <= 0.0f)
					{
						m_TransitionTimer = 1.0f;
						m_CurTransitionType = eTransitionType.Idle;
						m_TransitionSrc = m_TransitionDst;
					}
					if (m_CurTransitionAnimatedCamera.percentage < 0.15f)
					{
						if (m_PanelList[m_TransitionDst].bHasBackButton == true)
						{
							m_BackButtonDestPos = 1.0f;
							m_GenericBackButtonCmp = m_GenericBackButtonsCmp[m_PanelList[m_TransitionDst].BackButtonGfxIndex];
							if (m_GenericBackButtonCmp != null)
							{
								m_GenericBackButtonCmp.scriptWithMethodToInvoke = m_PanelList[m_TransitionDst].PanelManagerCmp;
							}
						}
						else
						{
							m_BackButtonDestPos = 0.0f;
						}
						if (m_PanelList[m_TransitionDst].bHasGCButton == true)
						{
							m_GCButtonDestPos = 1.0f;
						}
						else
						{
							m_GCButtonDestPos = 0.0f;
						}
						if (m_PanelList[m_TransitionDst].bHasGPButton == true)
						{
							m_GPButtonDestPos = 1.0f;
						}
						else
						{
							m_GPButtonDestPos = 0.0f;
						}
					}
					else
					{
						m_BackButtonDestPos = 0.0f;
						m_GCButtonDestPos = 0.0f;
						m_GPButtonDestPos = 0.0f;
					}
				}
			break;
			
		case eTransitionType.MovementWithMidPoint:
			{
				// The timer counts seconds. The fade-out starts at 0.5 s, and the camera eases
				// from the source start toward the destination MidPosition until 1 s. It then
				// snaps to the destination start behind the fade and fades in, and the mode turns
				// Idle at 1.5 s.
				float PrevTransitionTimer = m_TransitionTimer;
				m_TransitionTimer += Time.deltaTime;
				// Comparing the previous timer with the new one makes each event fire once, on the
				// frame that crosses its time.
				if (PrevTransitionTimer < 1.0f && m_TransitionTimer >= 1.0f)
				{
					Vector3 MidPosition = m_PanelList[m_TransitionDst].StartPosition.transform.position;
					Quaternion MidRotation = m_PanelList[m_TransitionDst].StartPosition.transform.rotation;
					m_GUICamera.transform.position = MidPosition;
					m_GUICamera.transform.rotation = MidRotation;
					TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEIN, 0.45f);
				}
				if (PrevTransitionTimer < 0.5f && m_TransitionTimer >= 0.5f)
				{
					TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEOUT, 0.45f);
				}
				if (m_TransitionTimer <= 1.0f)
				{
					float TimeT = EaseT(m_TransitionTimer, 0.2f, 1.0f);
					Vector3 CamPosT = m_PanelList[m_TransitionDst].MidPosition.transform.position - m_PanelList[m_TransitionSrc].StartPosition.transform.position;
					CamPosT *= TimeT;
					CamPosT += m_PanelList[m_TransitionSrc].StartPosition.transform.position;
					m_GUICamera.transform.position = CamPosT;
					m_GUICamera.transform.rotation = Quaternion.Slerp(m_PanelList[m_TransitionSrc].StartPosition.transform.rotation, 
																	  m_PanelList[m_TransitionDst].MidPosition.transform.rotation, TimeT);
				}
				if (m_TransitionTimer >= 1.5f)
				{
					m_TransitionTimer = 1.5f;
					m_CurTransitionType = eTransitionType.Idle;
					m_TransitionSrc = m_TransitionDst;
				}
            }
			break;
		
		case eTransitionType.Movement:
		case eTransitionType.MovementWithoutHeightCurve:
            {
				// At 0.6 per second the move lasts 1/0.6, about 1.67 s.
				m_TransitionTimer += Time.deltaTime*0.6f;
				// The end check runs before the position is computed, so the last frame uses TimeT
				// = 1 and lands on the destination start. Src already equals Dst by then, which
				// gives the same point.
				if (m_TransitionTimer >= 1.0f)
				{
					m_TransitionTimer = 1.0f;
					m_CurTransitionType = eTransitionType.Idle;
					m_TransitionSrc = m_TransitionDst;
				}
				float TimeT = EaseT(m_TransitionTimer, 0.2f, 1.0f);
				Vector3 CamPosT = m_PanelList[m_TransitionDst].StartPosition.transform.position - m_PanelList[m_TransitionSrc].StartPosition.transform.position;
				CamPosT *= TimeT;
				// Only Movement adds the arc: sin(TimeT·3.141)·4.8 lifts the camera 4.8 units at
				// TimeT 0.5 and about 0 at both ends. The last frame has already turned Idle, so
				// it skips the arc.
				if (m_CurTransitionType == eTransitionType.Movement)
				{
					{
						float YPos = TimeT * 1.0f;
						YPos = Mathf.Clamp(YPos, 0.0f, 1.0f);
						CamPosT.y += Mathf.Sin(YPos * 3.141f) * 4.8f;
					}
				}
				CamPosT += m_PanelList[m_TransitionSrc].StartPosition.transform.position;
				m_GUICamera.transform.position = CamPosT;
				m_GUICamera.transform.rotation = Quaternion.Slerp(m_PanelList[m_TransitionSrc].StartPosition.transform.rotation, 
															      m_PanelList[m_TransitionDst].StartPosition.transform.rotation, TimeT);
			}
			break;
		
		case eTransitionType.Fade:
			{
				// At 0.5 s, while the fade-out hides the screen, the camera jumps to the
				// destination, the fade-in starts and the button targets are set. The mode turns
				// Idle at 1 s.
				float PrevTransitionTimer = m_TransitionTimer;
				m_TransitionTimer += Time.deltaTime;
				if (PrevTransitionTimer < 0.5f && m_TransitionTimer >= 0.5f)
				{
					Vector3 CamPosWhenScreenMostlyHidden = m_PanelList[m_TransitionDst].StartPosition.transform.position;
					Quaternion CamRotWhenScreenMostlyHidden = m_PanelList[m_TransitionDst].StartPosition.transform.rotation;
					m_GUICamera.transform.position = CamPosWhenScreenMostlyHidden;
					m_GUICamera.transform.rotation = CamRotWhenScreenMostlyHidden;
					TransitionManager.instance.StartTransition(TransitionManager.eTransitionType.TT_FADEIN, 0.45f);
					if (m_PanelList[m_TransitionDst].bHasBackButton == true)
					{
						m_BackButtonDestPos = 1.0f;
						m_GenericBackButtonCmp = m_GenericBackButtonsCmp[m_PanelList[m_TransitionDst].BackButtonGfxIndex];
						if (m_GenericBackButtonCmp != null)
						{
							m_GenericBackButtonCmp.scriptWithMethodToInvoke = m_PanelList[m_TransitionDst].PanelManagerCmp;
						}
					}
					else
					{
						m_BackButtonDestPos = 0.0f;
					}
					if (m_PanelList[m_TransitionDst].bHasGCButton == true)
					{
						m_GCButtonDestPos = 1.0f;
					}
					else
					{
						m_GCButtonDestPos = 0.0f;
					}
					if (m_PanelList[m_TransitionDst].bHasGPButton == true)
					{
						m_GPButtonDestPos = 1.0f;
					}
					else
					{
						m_GPButtonDestPos = 0.0f;
					}
				}
				if (m_TransitionTimer >= 1.0f)
				{
					m_TransitionTimer = 1.0f;
					m_CurTransitionType = eTransitionType.Idle;
					m_TransitionSrc = m_TransitionDst;
				}
			}
			break;
			
		case eTransitionType.FadeExit:
			{
				// This mode never returns to Idle, so StartTransition ignores every later request
				// to this object.
				float PrevTransitionTimer = m_TransitionTimer;
				m_TransitionTimer += Time.deltaTime;
				// After the 0.7 s fade-out, the scene named by the destination is loaded.
				// Resetting the timer to 0.6 makes the crossing happen again 0.1 s later while
				// this object still runs. Unknown names load nothing.
				if (PrevTransitionTimer < 0.7f && m_TransitionTimer >= 0.7f)
				{
					m_TransitionTimer = 0.6f;
					switch (m_TransitionDstName)
					{
					case "ExitToGame":
						// Modes 0 and 1 show a tutorial loading scene when their PlayerPrefs flag
						// is above 0. Mode 2, or a flag of 0, loads LoadingScreen, and any other
						// mode loads nothing.
						int GameMode = PlayerPrefsWrapper.GetInt("MainMenu_SelectedGameMode", 0);
						switch (GameMode)
						{
						case 0:
						{
							bool bShowTutorial = PlayerPrefsWrapper.GetInt("ShowTutorial", 0)>0? true : false;
							if (bShowTutorial)
							{
								Application.LoadLevel("TutorialLoadingScreen");
							}
							else
							{
								Application.LoadLevel("LoadingScreen");
							}
						}	
						break;
						
						case 1:
						{
							bool bShowTutorialTimeTrial = PlayerPrefsWrapper.GetInt("ShowTutorialTimeTrial", 0)>0? true : false;
							if (bShowTutorialTimeTrial)
							{
								Application.LoadLevel("TutorialLoadingScreenTimeTrial");
							}
							else
							{
								Application.LoadLevel("LoadingScreen");
							}
						}
						break;
						
						case 2:
							Application.LoadLevel("LoadingScreen");
							break;
						}
						break;
					
					case "ExitToMainMenu":
						Application.LoadLevel("MainMenu");
						break;
					
					case "ExitToCharacterSelection":
						Application.LoadLevel("CharacterSelection");
						break;
					
					case "ExitToShop":
						Application.LoadLevel("ShopScene");
						break;
					}
				}
			}
			break;
		}
	}

	/// <summary>
	/// Quadratic ease-in-out of PosT over 0..1: the first half is 0.5·(2t)², and the second half
	/// mirrors it. For example, 0.25 gives 0.125, 0.5 gives 0.5, 0.75 gives 0.875 and 1 gives 1.
	/// </summary>
	private float EaseT(float PosT, float EaseDuration, float TotalDuration)
	{
		float T = 0;
		
		PosT *= 2;
		if (PosT < 1.0f)
		{
			T = 0.5f * PosT * PosT;
		}
		else
		{
			PosT = PosT - 1.0f;
			T = -0.5f * (PosT*(PosT-2.0f) - 1.0f);
		}
		
		return T;
	}
	
	/// <summary>
	/// Only plays the click sound.
	/// </summary>
	public void OnGCButtonPressed()
	{
		
		if( SoundFXManager.instance != null )
		{
			SoundFXManager.instance.PlaySound("BtnDoubleClick");
		}
	}
	
	public void OnGPButtonPressed()
	{
		if( SoundFXManager.instance != null )
		{
			SoundFXManager.instance.PlaySound("BtnDoubleClick");
		}
		// Shows achievements when the player is signed in and otherwise starts sign-in, so after
		// signing in a second press is needed to see them.
		if( PlayGameServices.isSignedIn() == true )
		{
			PlayGameServices.showAchievements();
		}
		else
		{
			PlayGameServices.authenticate();
		}
	}
}
