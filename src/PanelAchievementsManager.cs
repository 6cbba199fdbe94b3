/*
 * Runs the achievements panel. On Start it refreshes and saves achievement data, then fills a
 * scroll list with 18 entries, each showing a done or not-done text and sprite. The back button,
 * or Escape while CameraMgr's SetPanelActive broadcast has marked the panel active, plays a click
 * and fades the camera to the panel named Menu. The press is recorded so other code can poll it.
 */
using UnityEngine;

public class PanelAchievementsManager : MonoBehaviour
{
	public enum eButton
	{
		Back = 0
	}
	
	public static PanelAchievementsManager instance;
	
	public GameObject m_MainPanelObject;
	public UIPanelManager m_PanelManager;
	public UIScrollList m_scrollListAchievements = null;
	public GameObject m_pfbScrollListItem = null;
	
	bool m_bButtonPressed;
	bool m_bPanelActive;
	eButton m_ButtonIndex;
	
	// Use this for initialization
	void Awake()
	{
		instance = this;
	}
	
	/// <summary>
	/// Clears the press flag that WasButtonPressed and GetButtonPressed report.
	/// </summary>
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
		if (SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound( "BtnDoubleClick" );
		}
		m_bButtonPressed = true;
		m_ButtonIndex = eButton.Back;
		CameraMgr.instance.StartTransition("Menu", CameraMgr.eTransitionType.Fade);
	}
	
	public void SetPanelActive(bool bActive)
	{
		m_bPanelActive = bActive;
	}
	
	void Start()
	{
		PlayerManager.UpdateAchievements(eGameStage.NULL);
		PlayerManager.SavePlayerData();
		
		m_scrollListAchievements.ClearList(true);
		// Text and achievement keys are numbered from 1, so item i uses ACH_TITLE_(i+1) and
		// ACH_(i+1).
		int t_totalAchievements = 18;
		for (int i=0;i<t_totalAchievements; ++i)
		{
			UIListItemContainer listItem = (UIListItemContainer)m_scrollListAchievements.CreateItem(m_pfbScrollListItem);
			
			// The item is made active for Setup and then returned to its earlier active state.
			bool previousState = listItem.transform.gameObject.activeInHierarchy;
			listItem.transform.gameObject.SetActive(true);
			AchievementListItem itemScript = listItem.GetComponent(typeof(AchievementListItem)) as AchievementListItem;
			string t_title = string.Empty;
			string t_desc = string.Empty;
			
			int t_sprIndex = 0;
			t_title = TextManager.GetText("ACH_TITLE_" + (i+1));
			t_desc = TextManager.GetText("ACH_DESC_" + (i+1));
			if (PlayerManager.HasAchievement("ACH_" + (i+1)) == true)
			{
				t_desc = TextManager.GetText("ACH_DONE_" + (i+1));
				// Each achievement has two sprites: 2i when locked and 2i+1 when earned. For
				// example, the third one (i = 2) uses 4 or 5.
				t_sprIndex = (2*i) + 1;
			}
			else
			{
				t_sprIndex = (2*i) + 0;
			}
			
			itemScript.Setup(t_title, t_desc, t_sprIndex);
			listItem.transform.gameObject.SetActive(previousState);
			
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		if (m_bPanelActive == true && Input.GetKeyDown(KeyCode.Escape))
		{
			OnBackButtonPressed();
		}
	}
}
