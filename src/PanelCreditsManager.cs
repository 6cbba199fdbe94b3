/*
 * Runs the credits screen. Half a second after Start, it fills a scroll list from the localised
 * "CREDITS_LIST" text, one row per line, choosing the row prefab from inline font markers. It also
 * handles a back button that other code polls through WasButtonPressed and GetButtonPressed, plus
 * a scripted flick of the list.
 */
using System;
using UnityEngine;

public class PanelCreditsManager : MonoBehaviour {

	public enum eButton
	{
		Back,
	}
	
	public static PanelCreditsManager instance;
	
	public GameObject 		m_MainPanelObject;
	public UIPanelManager 	m_PanelManager;
	
	public UIScrollList		m_CreditsScrollList;
	public GameObject		m_pfbCreditsLineEmpty;
	public GameObject		m_pfbCreditsLineSmall;
	public GameObject		m_pfbCreditsLineLarge;

	private bool m_bButtonPressed;
	/// <summary>
	/// Escape triggers Back only while this is true.
	/// </summary>
	private bool m_bPanelActive;
	private eButton m_ButtonIndex;
	
	void Awake()
	{
		instance = this;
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
		if ( SoundFXManager.instance != null )
		{
			SoundFXManager.instance.PlaySound( "BtnDoubleClick" );
		}
		
		m_bButtonPressed = true;
		m_ButtonIndex = eButton.Back;
		
		CameraMgr.instance.StartTransition( "Menu", CameraMgr.eTransitionType.Fade );
	}
	
	public void SetPanelActive( bool bActive )
	{
		m_bPanelActive = bActive;
	}
	
	void Start()
	{
		// Invoke looks the method up by its name string, so renaming DelayBuildScrollList breaks
		// the delayed build.
		Invoke( "DelayBuildScrollList", 0.5f );
	}
	
    public void FlickScrollList()
    {
        // Jumps to a position before the start of the list, then scrolls to item 3 over a scroll
        // time of 2.5.
        m_CreditsScrollList.ScrollPosition = -1.3f;
        m_CreditsScrollList.ScrollToItem( 3, 2.5f );
    }

	void Update()
	{
		if ( m_bPanelActive && Input.GetKeyDown( KeyCode.Escape ) )
		{
			OnBackButtonPressed();
		}
	}
	
	private void DelayBuildScrollList()
	{
		BuildScrollList( m_CreditsScrollList, "CREDITS_LIST" );
	}
	
	/// <summary>
	/// Lines containing "#FontLarge" or "#FontMedium" only switch the prefab for the lines after
	/// them, and logo markers are skipped. Empty lines become blank spacer rows. The large prefab
	/// is used until a marker appears.
	/// </summary>
	private void BuildScrollList( UIScrollList scrollList, string ScrollText )
	{
		scrollList.ClearList( true );
		
		string[] CreditsItems = TextManager.GetText( ScrollText ).Split( '\n' );
        if( CreditsItems == null)
        {
            Debug.Log( "Credits text not found!" );
            return;
        }
		
		int FontSize = 0;
		
		foreach( string CurString in CreditsItems )
		{
			if ( CurString.Contains( "#FontLarge" ) )
			{
				FontSize = 0;
				continue;		
			}
			else if	( CurString.Contains( "#FontMedium" ) )
			{
				FontSize = 1;
				continue;		
			}
			
			if ( CurString.Contains( "#LogoAlneroMelteDor" ) )
			{
				continue;
			}
			if ( CurString.Contains( "#LogoMelteDor" ) )
			{
				continue;
			}
			
			if ( string.IsNullOrEmpty ( CurString ) )
			{
				scrollList.CreateItem( m_pfbCreditsLineEmpty );
			}
			else
			{
				UIListItemContainer ListItem = null;
				
				if ( FontSize == 0 )
				{
					ListItem = scrollList.CreateItem( m_pfbCreditsLineLarge ) as UIListItemContainer;
				}
				else if ( FontSize == 1 )
				{
					// The medium font marker selects the small-line prefab.
					ListItem = scrollList.CreateItem( m_pfbCreditsLineSmall ) as UIListItemContainer;
				}
				
				SetListItemText( ListItem, CurString );
			}
		}
	}
	

	private void SetListItemText( UIListItemContainer ListItem, string CurString )
	{
		if ( ListItem != null )
		{
			// The item is activated for a moment because GetComponentsInChildren skips inactive
			// objects by default; its previous active state is restored afterwards.
			bool WasActive = ListItem.transform.gameObject.activeInHierarchy;
			ListItem.transform.gameObject.SetActive( true );
			SpriteText[] TextBoxes = ListItem.GetComponentsInChildren<SpriteText>();
			foreach ( SpriteText CurTextBox in TextBoxes )
			{
				CurTextBox.Text = CurString;
			}
			ListItem.transform.gameObject.SetActive( WasActive );
		}
	}
}
