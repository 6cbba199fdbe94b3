using UnityEngine;
using System.Collections;

public class PanelAdvertsManager : MonoBehaviour 
{
	public static PanelAdvertsManager instance;

	public GameObject m_MainPanelObject;
	public GameObject m_ScrollListPanel;
	public GameObject m_TVStatic;

	public GameObject m_pfbEarnCoinsScrollItem;
	public UIScrollList m_ScrollList;
	public UIPanelManager m_PanelManager;
	
	private bool m_bButtonPressed;
	private bool m_bPanelActive;
	private eButton m_ButtonIndex;
	
	private bool m_bSoundFXStatus;
	
	public enum eButton
	{
		Back,
	};
	
	public enum eAdvertType
	{
		Instagram,
		GooglePlus,
		Facebook,
		Pinterest,
		Twitter,
		AdColony,
		EMWebsite,
		EMTwitter,
	}
	
	// Use this for initialization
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
	
	public void OnAdvertButtonPressedEMWebsite()
	{
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnSingleClick");
		}
		
		GoogleAnalytics.Client.SendScreenHit("Shop-EMWebsite");
		FlurryWrapper.Log("GUI", "Enter", new string[] { "Screen", "EMWebsite" } );
		
		EtceteraAndroid.showWebView("http://www.studio.example");
		
		AwardPaperclips(eAdvertType.EMWebsite, true);
	}
	
	public void OnAdvertButtonPressedEMTwitter()
	{
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnSingleClick");
		}
		
		GoogleAnalytics.Client.SendScreenHit("Shop-EMTwitter");
		FlurryWrapper.Log("GUI", "Enter", new string[] { "Screen", "EMTwitter" } );
		
		EtceteraAndroid.showWebView("https://twitter.com/examplestudio");
		
		AwardPaperclips(eAdvertType.EMTwitter, true);
	}
	public void OnAdvertButtonPressedInstagram()
	{
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnSingleClick");
		}
		
		GoogleAnalytics.Client.SendScreenHit("Shop-Instagram");
		FlurryWrapper.Log("GUI", "Enter", new string[] { "Screen", "Instagram" } );
		
		EtceteraAndroid.showWebView("http://instagram.com/examplegame");
		
		AwardPaperclips(eAdvertType.Instagram, true);
	}
	
	public void OnAdvertButtonPressedGooglePlus()
	{
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnSingleClick");
		}
		
		GoogleAnalytics.Client.SendScreenHit("Shop-GooglePlus");
		FlurryWrapper.Log("GUI", "Enter", new string[] { "Screen", "GooglePlus" } );
		
		EtceteraAndroid.showWebView("https://plus.google.com/+Examplegame");
		
		AwardPaperclips(eAdvertType.GooglePlus, true);
	}
	
	public void OnAdvertButtonPressedFacebook()
	{
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnSingleClick");
		}
		
		GoogleAnalytics.Client.SendScreenHit("Shop-Facebook");
		FlurryWrapper.Log("GUI", "Enter", new string[] { "Screen", "Facebook" } );
		
		EtceteraAndroid.showWebView("https://www.facebook.com/examplegame");
		
		AwardPaperclips(eAdvertType.Facebook, true);
	}
	
	public void OnAdvertButtonPressedPinterest()
	{
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnSingleClick");
		}
		
		GoogleAnalytics.Client.SendScreenHit("Shop-PInterest");
		FlurryWrapper.Log("GUI", "Enter", new string[] { "Screen", "PInterest" } );
		
		EtceteraAndroid.showWebView("http://uk.pinterest.com/examplegame");
		
		AwardPaperclips(eAdvertType.Pinterest, true);
	}
	
	public void OnAdvertButtonPressedTwitter()
	{
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnSingleClick");
		}
	
		GoogleAnalytics.Client.SendScreenHit("Shop-Twitter");
		FlurryWrapper.Log("GUI", "Enter", new string[] { "Screen", "Twitter" } );
		
		EtceteraAndroid.showWebView("https://twitter.com/examplegame");
		
		AwardPaperclips(eAdvertType.Twitter, true);
	}
	
	private string GetADCZone()
	{
		#if UNITY_ANDROID
		return "YOUR_ADCOLONY_ZONE_ID";
		#elif UNITY_IPHONE
		return "YOUR_ADCOLONY_ZONE_ID";
		#else
		return "";
		#endif
	}
	
	public void OnAdvertButtonPressedAdColony()
	{
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnSingleClick");
		}
		
		GoogleAnalytics.Client.SendScreenHit("Shop-WatchVideo");
		FlurryWrapper.Log("GUI", "Enter", new string[] { "Screen", "WatchVideo" } );
		
		AdColony.OnVideoStarted = OnVideoStarted;
		AdColony.OnVideoFinished = OnVideoFinished;
		
		AdColony.OnV4VCResult = OnV4VCResult;
		AdColony.ShowV4VC(false, GetADCZone() );
	}
	
	private void OnVideoStarted()
	{
		if(MusicManager.instance != null)
		{
			MusicManager.instance.StopMusic();
		}
		
		m_bSoundFXStatus = PlayerManager.SoundOn;
		PlayerManager.SoundOn = false;
	}
	
	private void OnVideoFinished(bool bAdShown)
	{
		if(MusicManager.instance != null)
		{
			MusicManager.instance.PlayMusic(1);
			MusicManager.instance.FadeMusicIn();
		}
		
		PlayerManager.SoundOn = m_bSoundFXStatus;
	}
	
	public void OnV4VCResult(bool success, string name, int amount) 
	{
		if(success)
		{
			GoogleAnalytics.Client.SendScreenHit("Shop-WatchVideo-Success");

			AwardPaperclips(eAdvertType.AdColony, false);
		}
	
		AdColony.OnV4VCResult = null;
	}
	
	private void AwardPaperclips(eAdvertType Type, bool bAllowOnce = true)
	{
		string Key = "SHOP_ADVERT_";
		Key += Type.ToString().ToUpper();
		
		//Only get award once
		if( (bAllowOnce == true) && (PlayerPrefsWrapper.HasKey(Key) == true) )
		{
			return;
		}
		
		//Randomize prefs so no one can hack since we can't store encrypted strings in pref
		PlayerPrefsWrapper.SetInt(Key, Random.Range(19434, 48348) );
		
		string NumPaperclips = SettingsManager.GetSettingsItem(Key, -1);
		if(string.IsNullOrEmpty(NumPaperclips) == true)
		{
			NumPaperclips = "0";
		}
		
		int numPaperclips = int.Parse(NumPaperclips);
		FlurryWrapper.Log("GUI", "Event", new string[] { "EarnPaperclips", Type.ToString() } );
	
		PlayerManager.AddPaperclips(numPaperclips, true);
	
		StartCoroutine(ShowRewardPopup(numPaperclips));
	}
	
	private void ShowVideoNotAvailablePopup()
	{
		PopupVideoLimitReached.instance.Show();
		PopupVideoLimitReached.instance.Activate();
	}
	
	IEnumerator ShowRewardPopup(int numPaperclips)
	{
		yield return new WaitForSeconds(0.8f);

		PopupReward.instance.Show();
		PopupReward.instance.Activate(numPaperclips);
		
		SetupScrollList();
	}
	
	public void OnBackButtonPressed()
	{
		m_bButtonPressed = true;
		m_ButtonIndex = eButton.Back;
		
		m_ScrollListPanel.SetActive(false);
		m_TVStatic.SetActive(false);
		
		if(ShopBoardRenderTexture.instance != null)
		{
			ShopBoardRenderTexture.instance.Refresh();
		}
		
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnClick");
		}
		
		PanelShopManager.instance.SetPanelActive(true);

		CameraMgr.instance.StartTransition("Shop", CameraMgr.eTransitionType.MovementWithoutHeightCurve);
	}
	
	public void SetPanelActive(bool bActive)
	{	
		if(bActive == true)
		{
			m_bButtonPressed = false;
			m_bPanelActive = true;
			
			m_MainPanelObject.SetActive(true);
			m_PanelManager.BringIn("Adverts");
			
			StartCoroutine("ActivateScrollList");
		}
		else
		{			
			m_bPanelActive = false;
			m_PanelManager.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
		}
	}
	
	IEnumerator ActivateScrollList()
	{
		yield return new WaitForSeconds(1.7f);
		
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("TVStatic");
		}
		
		m_TVStatic.SetActive(true);
		m_ScrollListPanel.SetActive(true);
		
		m_ScrollListPanel.transform.position = new Vector3(0,1500,0);
		
		SetupScrollList();
		
		yield return new WaitForSeconds(0.1f);
		
		m_ScrollList.ScrollPosition = 10;
		
		m_ScrollList.ScrollToItem(0, 0.85f);
		
		m_ScrollListPanel.transform.position = new Vector3(0,0,0);
	}
	
	private void SetupScrollList()
	{
		m_ScrollList.ClearList(true);

		#if UNITY_ANDROID
		CreateScrollListItem(eAdvertType.AdColony, false);
		#endif

		CreateScrollListItem(eAdvertType.GooglePlus, true);
		CreateScrollListItem(eAdvertType.Facebook, true);
		CreateScrollListItem(eAdvertType.Twitter, true);
		CreateScrollListItem(eAdvertType.EMWebsite, true);
	}
	
	private void CreateScrollListItem(eAdvertType Type, bool bCheckComplete)
	{
		string curLanguage = PreHelpers.GetLanguageCode();
		
		bool bChecked = false;
		string Key = "SHOP_ADVERT_";
		Key += Type.ToString().ToUpper();
		
		if( (PlayerPrefsWrapper.HasKey(Key) == true) && (bCheckComplete == true) )
		{
			bChecked = true;
		}
		
		UIListItemContainer ListItem = (UIListItemContainer) m_ScrollList.CreateItem(m_pfbEarnCoinsScrollItem);
		
		bool wasActive = ListItem.transform.gameObject.activeInHierarchy;
		ListItem.transform.gameObject.SetActive(true);
		
		PackedSprite[] Sprites = ListItem.GetComponentsInChildren<PackedSprite>();
		foreach(PackedSprite sprite in Sprites)
		{
			if(sprite.name == "sprIcon")
			{
				sprite.PlayAnim( (int)Type );
			}
			if(sprite.name == "sprPaperclip")
			{
				sprite.PlayAnim( (int)Type % 6 );
				
				if(bChecked == true)
				{
					sprite.gameObject.SetActive(false);
				}
			}
			if(sprite.name == "sprBG")
			{
				if(bChecked == true)
				{
					sprite.PlayAnim(1);
				}
				else
				{
					sprite.PlayAnim(0);
				}
			}
			if(sprite.name == "sprGetBG")
			{
				if(bChecked == true)
				{
					sprite.PlayAnim(1);
				}
				else
				{
					sprite.PlayAnim(0);
				}
			}
		}
		
		UIButton[] Buttons = ListItem.GetComponentsInChildren<UIButton>();
		foreach(UIButton button in Buttons)
		{
			if(button.name == "btnActivate")
			{
				button.methodToInvoke = "OnAdvertButtonPressed" + Type.ToString();
				button.scriptWithMethodToInvoke = this;
			}
		}
		
		SpriteText[] Labels = ListItem.GetComponentsInChildren<SpriteText>();
		foreach(SpriteText label in Labels)
		{
			if(label.name == "txtOffer")
			{
				label.Text = TextManager.GetText("SHOP_ADVERT_" + Type.ToString().ToUpper() );
			}
			if(label.name == "txtOfferInfo")
			{
				if( (curLanguage == "es") || (curLanguage == "de") || (curLanguage == "fr") )
				{
					label.SetCharacterSize(40);
				}
				
				if(Type == eAdvertType.AdColony)
				{
					label.Text = TextManager.GetText("SHOP_ADCOLONY_LIKE");
				}
				else if(Type == eAdvertType.Twitter)
				{
					label.Text = TextManager.GetText("SHOP_ADVERT_FOLLOW");
				}
				else if(Type == eAdvertType.EMTwitter)
				{
					label.Text = TextManager.GetText("SHOP_ADVERT_FOLLOW");
				}
				else
				{
					label.Text = TextManager.GetText("SHOP_ADVERT_LIKE");
				}
				
				if(bChecked == true)
				{
					label.gameObject.SetActive(false);
				}
			}
			if(label.name == "txtOfferQuantity")
			{
				if(Type == eAdvertType.AdColony)
				{
					label.Text = ": " + (AdColony.GetV4VCAmount(GetADCZone()).ToString() );
				}
				else
				{
					label.Text = ": " + SettingsManager.GetSettingsItem(Key, -1);
				}
				
				if(bChecked == true)
				{
					label.gameObject.SetActive(false);
				}
			}
		}
		
		ListItem.transform.gameObject.SetActive(wasActive);
	}
	
	void Start()
	{
		m_TVStatic.SetActive(false);
	}
	
	// Update is called once per frame
	void Update() 
	{
		//Escape KeyCode.Escape
		if(m_bPanelActive && Input.GetKeyDown(KeyCode.Escape) )
		{
			OnBackButtonPressed();
		}
	}
}
