/*
 * Shows the stats panel: half a second after Start it fills a scroll list with five rows built
 * from the player's saved totals, each row getting a localised label, a value string and a sprite
 * index. Back, or Escape while the panel is marked active, sets a polled pressed flag and fades to
 * the Menu scene.
 */
using UnityEngine;
using Prime31;

public class PanelStatsManager : MonoBehaviour
{
	public static PanelStatsManager instance;

	public GameObject m_MainPanelObject;
	public UIPanelManager m_PanelManager;
	public UIScrollList m_scrollListStats;
	public GameObject m_pfbStatsScrollListItem;

	private bool m_bButtonPressed=false;
	private bool m_bPanelActive=false;


	public enum eButton
	{
		Back
	};
	eButton m_ButtonIndex=eButton.Back;
    
    void Awake() 
    {
		instance = this;
    }


    public void Reset()
	{
		m_bButtonPressed=false;
		m_ButtonIndex=eButton.Back;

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
		
		if(SoundFXManager.instance!=null)
		{
			SoundFXManager.instance.PlaySound("BtnDoubleClick");					
		}
		

		m_bButtonPressed=true;
		m_ButtonIndex=eButton.Back;		
		
		CameraMgr.instance.StartTransition("Menu",CameraMgr.eTransitionType.Fade);				
	}	
	
	
	public void SetPanelActive(bool bActive)
	{
		m_bPanelActive=bActive;
	}	

	void Start ()
	{	
		// The list is cleared before it is filled, so a later call rebuilds it rather than
		// appending rows.
		Invoke("DelayBuildScrollList",0.5f);
	}


	void Update ()
	{
		if(m_bPanelActive && Input.GetKeyDown(KeyCode.Escape))
		{
			OnBackButtonPressed();
		}
	}

	void DelayBuildScrollList()
	{
		m_scrollListStats.ClearList(true);
		
		for(int i=0;i<5;++i)
		{ 		
			UIListItemContainer stat=(UIListItemContainer)m_scrollListStats.CreateItem(m_pfbStatsScrollListItem); 	
			
			bool bActive=stat.gameObject.activeSelf;			
			// The item is forced active while it is filled and put back to the state it was
			// created in once Setup has run.
			stat.gameObject.SetActive(true);
		
            StatListItem statListItem = stat.GetComponent(typeof(StatListItem)) as StatListItem;
	
			string StatName=string.Empty;
			string StatValue=string.Empty;
			int StatSprIndex=0;
            switch (i)
            {
			case 0:
				StatName=TextManager.GetText("STATS_NUMRUNS");
				// Adds TotalRunsTT to TotalRuns, so the value covers both counters.
				StatValue=(PlayerManager.TotalRuns+PlayerManager.TotalRunsTT).ToString();
				StatSprIndex=0;
                break;
			case 1:
				StatName=TextManager.GetText("STATS_LONGESTRUN");
				StatValue=PlayerManager.LongestRun.ToString();
				StatSprIndex=1;
                break;
			case 2:
				StatName=TextManager.GetText("STATS_TOTALLEAVES");
				StatValue=PlayerManager.TotalLeaves.ToString();
				StatSprIndex=2;
                break;
			case 3:
				StatName=TextManager.GetText("STATS_TOTALTRICKS");
				StatValue=PlayerManager.TotalTricks.ToString();
				StatSprIndex=3;
                break;
			case 4:
				StatName=TextManager.GetText("STATS_NUMCHARS");
				
				// CharsUsed is a bit mask with one bit per character used; mask 11 (binary 1011)
				// gives 3 and the row reads "3/7".
				int NumCharsUsed=NumberOfSetBits(PlayerManager.CharsUsed);
				StatValue=NumCharsUsed.ToString()+"/7";
				StatSprIndex=4;
                break;
			    
            }

			statListItem.Setup(0,StatName,StatValue,StatSprIndex);

			stat.gameObject.SetActive(bActive);
		}
	}

	/// <summary>
	/// Counts set bits in parallel: pairs, then nibbles, hold their own counts, and the multiply
	/// sums all four bytes into the top byte that &gt;&gt; 24 returns. For 11: 11 - 5 = 6, then (6
	/// &amp; 0x33333333) = 2 plus (6 &gt;&gt; 2) = 1 gives 3, and 0x03030303 &gt;&gt; 24 = 3.
	/// </summary>
	int NumberOfSetBits(int i)
	{
		i = i - ((i >> 1) & 0x55555555);
		i = (i & 0x33333333) + ((i >> 2) & 0x33333333);
		return (((i + (i >> 4)) & 0x0F0F0F0F) * 0x01010101) >> 24;
	}
}
