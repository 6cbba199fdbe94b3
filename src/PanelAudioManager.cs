/*
 * Drives the settings panel: each button handler flips a persisted setting held by PlayerManager
 * or PlayerPrefsWrapper, plays a click sound, often reports to analytics, and then calls
 * UpdateToggles so that the on-screen toggles match the stored values. UpdateToggles reads only
 * stored state, so every handler that changes a setting ends by calling it, and so do the
 * scoreboard registration callbacks. Back navigation is recorded in a flag plus a button index
 * that other code polls and clears with Reset. Debug buttons for quality level and physics rate
 * appear only while the "QualityCheck" pref is 1.
 */
using System;
using UnityEngine;

public class PanelAudioManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so it refers to whichever instance woke most recently.
	/// </summary>
	public static PanelAudioManager instance;

	public GameObject m_MainPanelObject;

	public GameObject m_btnQuality;

	public GameObject m_btnPhysics;

	public UIPanelManager m_PanelManager;

	public UIStateToggleBtn[] m_toggleBtnMusic;

	public UIStateToggleBtn[] m_toggleBtnSound;

	public UIStateToggleBtn[] m_toggleBtnQuality;

	public UIStateToggleBtn[] m_toggleBtnPushNotifications;

	public UIStateToggleBtn[] m_toggleBtnReplayTutorial;

	public UIStateToggleBtn[] m_toggleBtnEveryplay;

	public SpriteText m_txtQuality;

	public SpriteText m_txtRestorePurchases;

	/// <summary>
	/// Together with m_ButtonIndex, set by OnBackButtonPressed, read through WasButtonPressed and
	/// GetButtonPressed, and cleared by Reset.
	/// </summary>
	private bool m_bButtonPressed;

	/// <summary>
	/// Escape acts as Back only while this is true; SetPanelActive is its only writer.
	/// </summary>
	private bool m_bPanelActive;

	private PanelAudioManager.eButton m_ButtonIndex;

	private void Awake()
	{
		PanelAudioManager.instance = this;
	}

	/// <summary>
	/// Subscribes on enable and unsubscribes the same methods on disable, so a disabled panel gets
	/// no registration callbacks; both callbacks only log and refresh the toggles.
	/// </summary>
	private void OnEnable()
	{
		ScoreboardManager.RegistrationSuccessEvent += new Action(this.OnRegistrationSuccessEvent);
		ScoreboardManager.RegistrationFailEvent += new Action<string>(this.OnRegistrationFailEvent);
	}

	private void OnDisable()
	{
		ScoreboardManager.RegistrationSuccessEvent -= new Action(this.OnRegistrationSuccessEvent);
		ScoreboardManager.RegistrationFailEvent -= new Action<string>(this.OnRegistrationFailEvent);
	}

	private void OnRegistrationSuccessEvent()
	{
		Debug.Log("OnRegistrationSuccessEvent");
		this.UpdateToggles();
	}

	private void OnRegistrationFailEvent(string Error)
	{
		Debug.Log("OnRegistrationFailEvent");
		this.UpdateToggles();
	}

	public void Reset()
	{
		this.m_bButtonPressed = false;
		this.m_ButtonIndex = PanelAudioManager.eButton.Back;
	}

	public void OnToggleMusic()
	{
		if (SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnSingleClick");
		}
		PlayerManager.MusicOn = !PlayerManager.MusicOn;
		this.UpdateToggles();
	}

	public void OnToggleSound()
	{
		if (SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnSingleClick");
		}
		PlayerManager.SoundOn = !PlayerManager.SoundOn;
		this.UpdateToggles();
	}

	public void OnRestorePurchases()
	{
		// With no IAPManager the button does nothing; otherwise the view stays locked until
		// DelegateRestoreCompleted runs.
		if (IAPManager.instance != null)
		{
			Helpers.LockView(true);
			IAPManager.DelegateRestoreCompleted = new IAPManager.IAPManagerRestoreEventDelegate(this.DelegateRestoreCompleted);
			IAPManager.instance.RestoreCompletedTransactions();
		}
	}

	private void DelegateRestoreCompleted(bool bSuccess, eIAPReturnCode ErrorCode)
	{
		// Clears the static callback first so a later restore request registers afresh, then
		// unlocks the view locked in OnRestorePurchases.
		IAPManager.DelegateRestoreCompleted = null;
		Helpers.LockView(false);
		Debug.Log("Restored transactions: " + bSuccess);
		if (!bSuccess)
		{
			Debug.Log("With error: " + ErrorCode);
			// The popup gets the success flag, so the same popup reports both outcomes.
			if (PopupRestorePurchase.instance != null)
			{
				PopupRestorePurchase.instance.Show(false);
			}
		}
		else if (PopupRestorePurchase.instance != null)
		{
			PopupRestorePurchase.instance.Show(true);
		}
		FlurryWrapper.Log("GUI", "Event", new string[]
		{
			"IAPRestoreComplete",
			(!bSuccess) ? "Failure" : "Success"
		});
	}

	public void OnToggleQuality()
	{
		if (SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnSingleClick");
		}
		PlayerManager.QualityHigh = !PlayerManager.QualityHigh;
		// Low quality forces Everyplay off before UpdateToggles runs, so both toggles show the
		// change together.
		if (!PlayerManager.QualityHigh)
		{
			PlayerManager.EveryplayOn = false;
		}
		this.UpdateToggles();
		// UpdateQuality runs only when the "QualityCheck" debug pref is 0, leaving a level picked
		// with the debug button in place.
		if (PlayerPrefsWrapper.GetInt("QualityCheck", 0) == 0)
		{
			PlayerManager.UpdateQuality();
		}
		// The event value is 1 when high quality is now on and 0 when off; the other settings
		// handlers use the same scheme.
		GoogleAnalytics.Client.SendEventHit("Settings", "QualityHigh", "On", (!PlayerManager.QualityHigh) ? 0 : 1);
	}

	public void OnTogglePushNotifications()
	{
		if (SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnSingleClick");
		}
		PlayerManager.PushNotificationsOn = !PlayerManager.PushNotificationsOn;
		// The new value decides the platform call: off unregisters, on registers; nothing happens
		// if no PushNotificationsAndroid instance exists.
		if (!PlayerManager.PushNotificationsOn)
		{
			if (PushNotificationsAndroid.instance != null)
			{
				PushNotificationsAndroid.instance.UnregisterForPushNotifications();
			}
		}
		else if (PushNotificationsAndroid.instance != null)
		{
			PushNotificationsAndroid.instance.RegisterForPushNotifications();
		}
		GoogleAnalytics.Client.SendEventHit("Settings", "Push Notifications", "On", (!PlayerManager.PushNotificationsOn) ? 0 : 1);
		this.UpdateToggles();
	}

	public void OnToggleEveryplay()
	{
		if (SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnSingleClick");
		}
		PlayerManager.EveryplayOn = !PlayerManager.EveryplayOn;
		GoogleAnalytics.Client.SendEventHit("Settings", "Everyplay", "On", (!PlayerManager.EveryplayOn) ? 0 : 1);
		this.UpdateToggles();
	}

	public void OnButtonPressedPhysicsDebug()
	{
		if (SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnSingleClick");
		}
		// Truncating 1/fixedDeltaTime can land one below or above the intended rate, for example
		// 59 for a 1/60 step, so 59 and 61 count as 60, and 29 and 31 as 30.
		int physicsFps = (int)(1f / Time.fixedDeltaTime);
		if (physicsFps == 59 || physicsFps == 61)
		{
			physicsFps = 60;
		}
		if (physicsFps == 29 || physicsFps == 31)
		{
			physicsFps = 30;
		}
		// Flips between the two rates: 30 becomes 60, and anything else, including 60 or an
		// unmatched rate like 50, becomes 30.
		if (physicsFps == 30)
		{
			physicsFps = 60;
		}
		else
		{
			physicsFps = 30;
		}
		Time.fixedDeltaTime = 1f / physicsFps;
		(this.m_btnPhysics.GetComponent(typeof(SpriteText)) as SpriteText).Text = "Physics FPS: " + physicsFps;
	}

	public void OnButtonPressedQualityDebug()
	{
		if (SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnSingleClick");
		}
		int qualityLevel = QualitySettings.GetQualityLevel();
		// Steps the level up through 0 to 5 and wraps back to 0 once it reaches 5; true applies
		// expensive changes such as anti-aliasing at once.
		if (qualityLevel < 5)
		{
			QualitySettings.IncreaseLevel(true);
		}
		else
		{
			QualitySettings.SetQualityLevel(0, true);
		}
		qualityLevel = QualitySettings.GetQualityLevel();
		string qualityText = this.GetQualityText(qualityLevel);
		(this.m_btnQuality.GetComponent(typeof(SpriteText)) as SpriteText).Text = "Quality: " + qualityText;
	}

	/// <summary>
	/// Maps levels 0 to 5 to Unity's default quality names; any other level yields an empty string.
	/// </summary>
	private string GetQualityText(int CurQuality)
	{
		string result = string.Empty;
		switch (CurQuality)
		{
		case 0:
			result = "Fastest";
			break;
		case 1:
			result = "Fast";
			break;
		case 2:
			result = "Simple";
			break;
		case 3:
			result = "Good";
			break;
		case 4:
			result = "Beautiful";
			break;
		case 5:
			result = "Fantastic";
			break;
		}
		return result;
	}

	public void OnToggleReplayTutorial1()
	{
		if (SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnSingleClick");
		}
		// Reads the pressed toggle's state: state 0 clears "ShowTutorial", while any other state
		// sets both tutorial prefs to 1, and UpdateToggles then shows only "ShowTutorial" on both
		// buttons.
		if (this.m_toggleBtnReplayTutorial[0].StateNum == 0)
		{
			PlayerPrefsWrapper.SetInt("ShowTutorial", 0);
		}
		else
		{
			PlayerPrefsWrapper.SetInt("ShowTutorial", 1);
			PlayerPrefsWrapper.SetInt("ShowTutorialTimeTrial", 1);
		}
		this.UpdateToggles();
	}

	public void OnToggleReplayTutorial2()
	{
		if (SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnSingleClick");
		}
		if (this.m_toggleBtnReplayTutorial[1].StateNum == 0)
		{
			PlayerPrefsWrapper.SetInt("ShowTutorial", 0);
		}
		else
		{
			PlayerPrefsWrapper.SetInt("ShowTutorial", 1);
			PlayerPrefsWrapper.SetInt("ShowTutorialTimeTrial", 1);
		}
		this.UpdateToggles();
	}

	public void OnButtonPressedRateUs()
	{
		if (SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnSingleClick");
		}
		if (UniRate.Instance != null)
		{
			UniRate.Instance.RateIfNetworkAvailable();
		}
		GoogleAnalytics.Client.SendEventHit("Settings", "RateUs", "On", 1);
	}

	public PanelAudioManager.eButton GetButtonPressed()
	{
		return this.m_ButtonIndex;
	}

	public bool WasButtonPressed()
	{
		return this.m_bButtonPressed;
	}

	public void OnBackButtonPressed()
	{
		if (SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnDoubleClick");
		}
		this.m_bButtonPressed = true;
		this.m_ButtonIndex = PanelAudioManager.eButton.Back;
		// Records Back before starting the fade to "Menu", so code that polls WasButtonPressed
		// sees it during the transition.
		CameraMgr.instance.StartTransition("Menu", CameraMgr.eTransitionType.Fade);
	}

	public void SetPanelActive(bool bActive)
	{
		this.m_bPanelActive = bActive;
	}

	/// <summary>
	/// Debug buttons and the restore-purchases text start hidden; Update reveals the debug buttons
	/// when the pref is set.
	/// </summary>
	private void Start()
	{
		this.UpdateToggles();
		this.m_btnQuality.SetActive(false);
		this.m_btnPhysics.SetActive(false);
		this.m_txtRestorePurchases.gameObject.SetActive(false);
	}

	private void Update()
	{
		if (this.m_bPanelActive && Input.GetKeyDown(KeyCode.Escape))
		{
			this.OnBackButtonPressed();
		}
		// Checked every frame, so setting "QualityCheck" to 1 shows the debug buttons and keeps
		// their labels current without reopening the panel; the physics label uses the same
		// rounding as OnButtonPressedPhysicsDebug.
		if (PlayerPrefsWrapper.GetInt("QualityCheck", 0) == 1)
		{
			this.m_btnQuality.SetActive(true);
			this.m_btnPhysics.SetActive(true);
			int qualityLevel = QualitySettings.GetQualityLevel();
			string qualityText = this.GetQualityText(qualityLevel);
			(this.m_btnQuality.GetComponent(typeof(SpriteText)) as SpriteText).Text = "Quality: " + qualityText;
			int physicsFps = (int)(1f / Time.fixedDeltaTime);
			if (physicsFps == 59 || physicsFps == 61)
			{
				physicsFps = 60;
			}
			if (physicsFps == 29 || physicsFps == 31)
			{
				physicsFps = 30;
			}
			(this.m_btnPhysics.GetComponent(typeof(SpriteText)) as SpriteText).Text = "Physics FPS: " + physicsFps;
		}
	}

	/// <summary>
	/// Each setting has two toggle buttons, indices 0 and 1, always given the same state: 0 for off
	/// and 1 for on, so each array needs at least two entries.
	/// </summary>
	private void UpdateToggles()
	{
		if (!PlayerManager.SoundOn)
		{
			this.m_toggleBtnSound[0].SetToggleState(0, true);
			this.m_toggleBtnSound[1].SetToggleState(0, true);
		}
		else
		{
			this.m_toggleBtnSound[0].SetToggleState(1, true);
			this.m_toggleBtnSound[1].SetToggleState(1, true);
		}
		if (!PlayerManager.MusicOn)
		{
			this.m_toggleBtnMusic[0].SetToggleState(0, true);
			this.m_toggleBtnMusic[1].SetToggleState(0, true);
		}
		else
		{
			this.m_toggleBtnMusic[0].SetToggleState(1, true);
			this.m_toggleBtnMusic[1].SetToggleState(1, true);
		}
		if (!PlayerManager.QualityHigh)
		{
			this.m_toggleBtnQuality[0].SetToggleState(0, true);
			this.m_toggleBtnQuality[1].SetToggleState(0, true);
			this.m_txtQuality.Text = TextManager.GetText("SETTINGS_QUALITY_LOW");
		}
		else
		{
			this.m_toggleBtnQuality[0].SetToggleState(1, true);
			this.m_toggleBtnQuality[1].SetToggleState(1, true);
			this.m_txtQuality.Text = TextManager.GetText("SETTINGS_QUALITY_HIGH");
		}
		if (!PlayerManager.PushNotificationsOn)
		{
			this.m_toggleBtnPushNotifications[0].SetToggleState(0, true);
			this.m_toggleBtnPushNotifications[1].SetToggleState(0, true);
		}
		else
		{
			this.m_toggleBtnPushNotifications[0].SetToggleState(1, true);
			this.m_toggleBtnPushNotifications[1].SetToggleState(1, true);
		}
		if (!PlayerManager.EveryplayOn)
		{
			this.m_toggleBtnEveryplay[0].SetToggleState(0, true);
			this.m_toggleBtnEveryplay[1].SetToggleState(0, true);
		}
		else
		{
			this.m_toggleBtnEveryplay[0].SetToggleState(1, true);
			this.m_toggleBtnEveryplay[1].SetToggleState(1, true);
		}
		// A missing "ShowTutorial" pref reads as 0 and shows as off.
		if (PlayerPrefsWrapper.GetInt("ShowTutorial", 0) == 0)
		{
			this.m_toggleBtnReplayTutorial[0].SetToggleState(0, true);
			this.m_toggleBtnReplayTutorial[1].SetToggleState(0, true);
		}
		else
		{
			this.m_toggleBtnReplayTutorial[0].SetToggleState(1, true);
			this.m_toggleBtnReplayTutorial[1].SetToggleState(1, true);
		}
	}

	public enum eButton
	{
		Back
	}
}
