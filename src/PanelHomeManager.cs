#define USING_P31_IAP
using UnityEngine;
using System;

public class PanelHomeManager : MonoBehaviour
{
	public enum eButton
	{
		Play,
		Menu
	}
	
	public static PanelHomeManager instance;
		
	public GameObject m_MainPanelObject;
	public GameObject m_WobbleLogo;
	public GameObject m_StaticSpriteLogo;
	public GameObject m_RemoveAdsButton;
	public GameObject m_btnPlayButton;
	public GameObject m_btnPlayModeNormalButton;
	public GameObject m_btnPlayModeChallengeButton;
	public GameObject m_btnPlayModeFreeButton;
	public GameObject m_sprChallengeModePadlock;
	public GameObject m_BackdropStandard;
	public GameObject m_BackdropHalloween;
	public SpriteText m_txtHighScore;
	public UIStateToggleBtn m_toggleDailyChallenge;
	public UIStateToggleBtn m_toggleNewsFlash;
	public PopupNewsFlash m_NewsFlashPopup;
	public UIPanelManager m_PanelManager;
	public Color m_NormalAmbientColour;
	public Color m_HalloweenAmbientColour;
	public Color m_NormalFogColour;
	public Color m_HalloweenFogColour;

	public bool m_EditorHalloweenSetting;

	private float m_Timer;
	private bool m_bButtonPressed;
	private bool m_bPanelActive = true;
	private eButton m_ButtonIndex;
	private bool m_bNewsPopupAutoShown;
	

	private void Awake()
	{
		instance = this;
		m_Timer = 0.0f;
		m_bNewsPopupAutoShown = false;
	}
	
	public void Reset()
	{
		m_bButtonPressed = false;
		m_ButtonIndex = eButton.Play;
	}
	
	public eButton GetButtonPressed()
	{
		return m_ButtonIndex;
	}
	
	public bool WasButtonPressed()
	{
		return m_bButtonPressed;
	}
	
	public void OnRemoveAdsButtonPressed()
	{
		Debug.Log("Remove Ads Pressed");

#if USING_P31_IAP
		if(IAPManager.instance != null)
		{
			IAPItem item = IAPManager.instance.GetIAPItem("removeads");
			if(item != null)
			{
				Helpers.LockView(true);
				IAPManager.DelegatePurchaseCompleted = PurchaseEventComplete;
				IAPManager.instance.PurchaseProduct(item.GameID);			
			}
			else
			{
				Debug.Log("Couldn't find remove ads IAP item");
			}
		}
		
#endif
		
	}

	public void PurchaseEventComplete(bool bSuccess, IAPItem PurchasedItem, eIAPReturnCode ErrorCode)
	{
		IAPManager.DelegatePurchaseCompleted = null;
		Helpers.LockView(false);
		
		FlurryWrapper.Log("GUI", "Event", new string[2]{"IAPComplete", (bSuccess ? "Success" : "Failure")});

		GoogleAnalytics.Client.SendEventHit("Home Screen", "Remove Ads", "Success", bSuccess == true ? 1 : 0);		

		if(bSuccess == true)
		{
			if(PurchasedItem != null)
			{				
				FlurryWrapper.Log("GUI", "Event", new string[4]{"BuyIAP", PurchasedItem.Quantity.ToString(), "Location", "CharacterSelection"});

				PlayerManager.AdvertsOn = false;
			}
		}
		else
		{
			Debug.Log("Remove ads IAP was unsuccessful");
		}
	}
	
	public void OnDailyChallengeButtonPressed()
	{
		GoogleAnalytics.Client.SendScreenHit("Daily Challenge");

		Debug.Log("DC Pressed 1");
		if(PopupDailyChallenge.instance != null)
		{
			Debug.Log("DC Pressed 2");
			if(SoundFXManager.instance != null)
			{
				SoundFXManager.instance.PlaySound("BtnSingleClick");
			}			
			PopupDailyChallenge.instance.gameObject.SetActive(true);
			PopupDailyChallenge.instance.Show();
		}
	}
	
	public void OnNewsButtonPressed()
	{
		GoogleAnalytics.Client.SendScreenHit("NewsFlash");

		Debug.Log("News Pressed 1");
		if(m_NewsFlashPopup.IsPopupReady() == true)
		{
			Debug.Log("News Pressed 2");
			if(SoundFXManager.instance != null)
			{
				SoundFXManager.instance.PlaySound("BtnSingleClick");
			}
			
			// Save the fact that we've seen this version of the popup
			PlayerPrefsWrapper.SetInt("NewsFlashVersion", m_NewsFlashPopup.GetPopupVersion());
			
			m_NewsFlashPopup.Activate();
		}
	}

	public void OnPlayButtonPressed()
	{
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnSingleClick");
		}

		m_btnPlayButton.transform.localPosition = new Vector3(20000.0f, 0.0f, 20000.0f);
		m_btnPlayModeNormalButton.SetActive(true);
		m_btnPlayModeChallengeButton.SetActive(true);
		m_btnPlayModeFreeButton.SetActive(true);
	}

	public void OnPlayModeButtonPressed(int GameMode)
	{
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnDoubleClick");
		}
		
		// Display popup for locked modes
		int ChallengeUnlockCondition = Convert.ToInt32(SettingsManager.GetSettingsItem("LEAVES_NEEDED_FOR_CHALLENGE_UNLOCK", -1));
		if(GameMode == (int)eGameMode.TIME_TRIAL)
		{
			if(PlayerManager.TotalLeaves < ChallengeUnlockCondition)
			{
				PopupUnlockChallenge.instance.Show(false);
				return;
			}
			
			// Unlock the checkpoints
			if(PlayerPrefsWrapper.GetInt("CHECKPOINT_CHALLENGE_UNLOCKED", 0) == 0)
			{
				PlayerPrefsWrapper.SetInt("CHECKPOINT_CHALLENGE_UNLOCKED", 1);
			}
		}

		PlayerPrefsWrapper.SetInt("MainMenu_SelectedGameMode", GameMode);
		
		m_Timer = 3.0f;
		m_bButtonPressed = true;
		m_ButtonIndex = eButton.Play;

		if(MusicManager.instance != null)
		{
			MusicManager.instance.FadeMusicOut();
		}

		// Check to see if we need to update our quality choice
		if(PlayerPrefsWrapper.GetInt("QualityCheck", 0) == 0)
		{
			PlayerManager.UpdateQuality();
		}

		FlurryWrapper.HideAd("HomeScreen");
			
		// Start the game!
		CameraMgr.instance.StartTransition("ExitToCharacterSelection", CameraMgr.eTransitionType.FadeExit);

		FlurryWrapper.Log("GUI", "Enter", new string[2] {"Screen", "CharacterSelection"});
	}

	public void OnShopButtonPressed()
	{
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnDoubleClick");
		}
		
		m_Timer = 3.0f;
		m_bButtonPressed = true;
		m_ButtonIndex = eButton.Play;

		if(MusicManager.instance != null)
		{
			MusicManager.instance.FadeMusicOut();
		}

		// Check to see if we need to update our quality choice
		if(PlayerPrefsWrapper.GetInt("QualityCheck", 0) == 0)
		{
			PlayerManager.UpdateQuality();
		}

		FlurryWrapper.HideAd("HomeScreen");

		// Go to shop
		CameraMgr.instance.StartTransition("ExitToShop", CameraMgr.eTransitionType.FadeExit);

		FlurryWrapper.Log("GUI", "Enter", new string[2] {"Screen", "Shop"});
		
	}
	
	public void OnMenuButtonPressed()
	{
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnDoubleClick");
		}
		
		m_Timer = 3.0f;
		m_bButtonPressed = true;
		m_ButtonIndex = eButton.Menu;

		// Go to menu
		CameraMgr.instance.StartTransition("Menu", CameraMgr.eTransitionType.Fade);

		FlurryWrapper.Log("GUI", "Enter", new string[2] {"Screen", "MainMenu"});
	}
	
	public void SetPanelActive(bool bActive)
	{
		m_bPanelActive = bActive;
	}
	
	void Start()
	{
		m_btnPlayButton.SetActive(true);
		m_btnPlayModeNormalButton.SetActive(false);
		m_btnPlayModeChallengeButton.SetActive(false);
		m_btnPlayModeFreeButton.SetActive(false);
		
		// Show challenge lock if player can't unlock it
		int ChallengeUnlockCondition = Convert.ToInt32(SettingsManager.GetSettingsItem("LEAVES_NEEDED_FOR_CHALLENGE_UNLOCK", -1)); 
		if(PlayerManager.TotalLeaves < ChallengeUnlockCondition)
		{
			this.m_sprChallengeModePadlock.SetActive(true);
		}
		else
		{
			this.m_sprChallengeModePadlock.SetActive(false);	// To be on the safe side
		}

		m_txtHighScore.Text = TextManager.GetText("MAINMENU_HIGHSCORE") + " " + PlayerManager.HighScore.ToString();

		int NumHomeScreenVisits = PlayerPrefsWrapper.GetInt("NumHomeScreenVisits_v1_3", 0);
		NumHomeScreenVisits++;
		PlayerPrefsWrapper.SetInt("NumHomeScreenVisits_v1_3", NumHomeScreenVisits);
		if(NumHomeScreenVisits % 3 != 0)
		{
			FlurryWrapper.HideAd("GameOverScreen");
		}
				
		DailyChallengeManager.Init();

		bool bHalloween = Helpers.IsHalloween();
		int MusicIndex = 0;
		if (bHalloween)
		{
			m_BackdropStandard.SetActive(false);
			if (m_BackdropHalloween)
			{
				m_BackdropHalloween.SetActive(true);
			}
			MusicIndex = 2;
		}
		else
		{
			m_BackdropStandard.SetActive(true);
			if (m_BackdropHalloween)
			{
				m_BackdropHalloween.SetActive(false);
			}
			MusicIndex = 0;
		}
		this.LoadShadowMaps(bHalloween);

		// Start music
		if(MusicManager.instance != null)
		{
			MusicManager.instance.PlayMusic(MusicIndex);
			MusicManager.instance.FadeMusicIn();
		}
	}

	// Callback when the IAP manager has finished checking the transactions.
	void DelegateRestoreCompleted(bool bSuccess, eIAPReturnCode ErrorCode)
	{
		IAPManager.DelegateRestoreCompleted = null;

		Debug.Log("Restored transactions: " + bSuccess);

		InventoryItem invItem = IAPManager.instance.GetInventoryItem("paperclips");
		if(invItem != null)
		{
			Debug.Log("Restoring unfulfilled clips: " + invItem.CurrentQuantity);

			PlayerManager.AddPaperclips(invItem.CurrentQuantity, true);

			// Ensure that we don't give the same quantity of clips twice !!
			invItem.CurrentQuantity = 0;
		}
		IAPManager.instance.SaveInventory();

	}

	void LoadShadowMaps(bool bIsHalloween)
	{
		String ResourcePath = null;
		if(bIsHalloween == true)
		{
			ResourcePath = "LightMaps/_MainMenu/MainMenuHalloween/";
			RenderSettings.ambientLight = this.m_HalloweenAmbientColour;
			RenderSettings.fogColor = this.m_HalloweenFogColour;
		}
		else
		{
			ResourcePath = "LightMaps/_MainMenu/MainMenu/";
			RenderSettings.ambientLight = this.m_NormalAmbientColour;
			RenderSettings.fogColor = this.m_NormalFogColour;
			return;
		}
		
		LightmapData[] lightmaps = LightmapSettings.lightmaps;
		for(int i = 0; i < lightmaps.Length; i++)
		{
			LightmapData lightmap = new LightmapData();
			lightmap.lightmapFar = Resources.Load(ResourcePath + "LightmapFar-" + i, typeof(Texture2D)) as Texture2D;
			lightmap.lightmapNear = Resources.Load(ResourcePath + "LightmapNear-" + i, typeof(Texture2D)) as Texture2D;
			lightmaps[i] = lightmap;
		}
		
		LightmapSettings.lightmaps = lightmaps;
	}
		
	 void OnRegistrationSuccessEvent()
    {
        Debug.Log("OnRegistrationSuccessEvent");
		
		ScoreboardManager.instance.GetScoreboard(0, false, ScoreboardManager.eScoreTime.AllTime, 1, 10, -1, false);
		
    }
 
     void OnRegistrationFailEvent(string Error)
    {
        Debug.Log("OnRegistrationFailEvent");
    }
	
	// Update is called once per frame
	void Update()
	{
#if USING_P31_IAP
		if(IAPManager.instance != null)
		{
			// Check adverts here, just in case somethings gone wrong
			InventoryItem item = IAPManager.instance.GetInventoryItem("removeads");
			if(item != null && item.CurrentQuantity > 0)
			{
				if(PlayerManager.AdvertsOn == true)
				{
					PlayerManager.AdvertsOn = false;	// Turning off the adverts, for the last time !!!
					Debug.Log("Removed adverts using inventory info");
				}
			}
		}
#endif

		if (m_NewsFlashPopup != null)
		{
			if(m_NewsFlashPopup.IsPopupReady() == false)
			{
				m_toggleNewsFlash.gameObject.SetActive(false);
			}
			else
			{
				m_toggleNewsFlash.gameObject.SetActive(true);
	
				if(m_NewsFlashPopup.GetPopupVersion() > PlayerPrefsWrapper.GetInt("NewsFlashVersion", 0))
				{
					int AnimNum = (int)(m_Timer * 3.0f) % 2;
					m_toggleNewsFlash.PlayAnim(1 + AnimNum);
					
					if(m_bNewsPopupAutoShown == false && Helpers.ArePopupsActive() == false)
					{
						m_bNewsPopupAutoShown = true;
						this.OnNewsButtonPressed();
					}
				}
				else
				{
					m_toggleNewsFlash.PlayAnim(0);
				}
			}
		}

		int DailyChallengeAnimNum = (int)(m_Timer * 3.0f) % 4;
		m_toggleDailyChallenge.PlayAnim(0 + DailyChallengeAnimNum);
		
		if(PlayerManager.AdvertsOn == false)
		{
			m_RemoveAdsButton.SetActive(false);
		}
		else
		{
			m_RemoveAdsButton.SetActive(true);
#if USING_P31_IAP
			if(IAPManager.instance != null)
			{
				if(IAPManager.instance.IsStoreAvailable() == false)
				{
					m_RemoveAdsButton.SetActive(false);
				}
				else
				{
					m_RemoveAdsButton.SetActive(true);
				}			
			}
#endif
		}


		String DeviceLanguage = PreHelpers.GetDeviceLanguage();
		if(DeviceLanguage == "zh" || DeviceLanguage == "ru")
		{
			m_RemoveAdsButton.SetActive(false);
		}
		
		m_Timer += Time.deltaTime;
		
		if(Input.GetKeyDown(KeyCode.Keypad1) == true && ScoreboardManager.instance != null)
		{
			ScoreboardManager.instance.GetScoreboard(0, false, ScoreboardManager.eScoreTime.AllTime, 1, 10, -1, false);
		}
	}
}
