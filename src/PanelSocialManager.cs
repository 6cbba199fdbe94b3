/*
 * Handles the social panel's buttons: each link button plays the click sound when a sound manager
 * exists, records a screen hit and a GUI event, then opens an in-app web view or the Everyplay
 * feed. The Back button, or Escape while SetPanelActive(true) is in force, flags the press and
 * starts a fade to the Menu scene; other code polls WasButtonPressed and GetButtonPressed and
 * calls Reset to clear them.
 */
using UnityEngine;
using Prime31;

public class PanelSocialManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so it stays null until a panel has woken and then refers to the most recently
	/// woken one.
	/// </summary>
	public static PanelSocialManager instance;

	public GameObject m_MainPanelObject;
	public UIPanelManager m_PanelManager;

	private bool m_bButtonPressed=false;
	/// <summary>
	/// Gates the Escape key in Update; it is false until SetPanelActive(true), so Escape is ignored
	/// while the panel is not marked active.
	/// </summary>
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

	public void OnGooglePlusButtonPressed()
	{
		if(SoundFXManager.instance!=null)
		{
			SoundFXManager.instance.PlaySound("BtnDoubleClick");					
		}		

		GoogleAnalytics.Client.SendScreenHit("GooglePlus");
		FlurryWrapper.Log("GUI", "Enter", new string[2] { "Screen","GooglePlus"});
		
		EtceteraAndroid.showWebView("https://plus.google.com/+ExampleGame");	
	}

	public void OnFacebookButtonPressed()
	{
		if(SoundFXManager.instance!=null)
		{
			SoundFXManager.instance.PlaySound("BtnDoubleClick");					
		}	

		GoogleAnalytics.Client.SendScreenHit("Facebook");
		FlurryWrapper.Log("GUI", "Enter", new string[2] { "Screen","Facebook"});
		
		EtceteraAndroid.showWebView("https://www.facebook.com/examplegame");		
		
	}

	public void OnEveryplayButtonPressed()
	{
		
		if(SoundFXManager.instance!=null)
		{
			SoundFXManager.instance.PlaySound("BtnDoubleClick");					
		}	
		
		
		GoogleAnalytics.Client.SendScreenHit("Everyplay");
		
		
		Debug.Log("Everyplay");
		
		FlurryWrapper.Log("GUI", "Enter", new string[2] { "Screen","Everyplay"});
		
		EveryplayWrapper.ShowHomepageWithPath("/feed/game");	
	}	
	
	public void OnTwitterButtonPressed()
	{
		if(SoundFXManager.instance!=null)
		{
			SoundFXManager.instance.PlaySound("BtnDoubleClick");					
		}	

		GoogleAnalytics.Client.SendScreenHit("Twitter");
		FlurryWrapper.Log("GUI", "Enter", new string[2] { "Screen","Twitter"});
		
		EtceteraAndroid.showWebView("https://twitter.com/examplegame");		
		
	}	
	
	
	/// <summary>
	/// The flag is set before the transition starts so a caller polling WasButtonPressed sees Back
	/// while the fade runs; it stays set until Reset.
	/// </summary>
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

	}


	void Update ()
	{
		if(m_bPanelActive && Input.GetKeyDown(KeyCode.Escape))
		{
			OnBackButtonPressed();
		}
		
	}
	
}
