/*
 * Runs the shop hub. Its buttons open the adverts, changing room, sticker and deals panels, each
 * by activating that panel's manager and starting a CameraMgr transition, while Back fades out to
 * the main menu. Update shows a one-time collect-clips popup and any news flash whose version is
 * newer than the stored one, then lets the player drag to tilt the main camera around its start
 * orientation. Dragging is held off for 1.5 seconds after activation or a button press, and during
 * that time the camera offset stays at zero.
 */
using UnityEngine;

public class PanelShopManager : MonoBehaviour
{
	public enum eButton
	{
		Adverts,
		ChangingRoom,
		Stickers,
		ShopDeals,
		Back,
	};
	
	public static PanelShopManager instance;
	
	public GameObject		m_MainPanelObject;

	public UIPanelManager	m_PanelManager;

	public PopupNewsFlash	m_NewsFlashPopup;
	
	public Camera 			m_MainCamera;
	public GameObject 		m_CameraStartTransform;

	public PackedSprite 	m_SpriteNotificationStickers;

	private const float 	m_ActiveTimerCooldown = 1.5f;
	/// <summary>
	/// Starts at the cooldown, so dragging is allowed from the first Update; each button press or
	/// activation sets it back to 0.
	/// </summary>
	private float 			m_ActiveTimer = m_ActiveTimerCooldown;
	private bool 			m_bAllowDragging = false;
	private bool 			m_bIsDragging = false;
	private Vector3 		m_DragStartPos = new Vector3(0,0,0);
	private Vector3 		m_CurrentCamOffset = new Vector3(0,0,0);
	private Vector3 		m_DestCamOffset = new Vector3(0,0,0);

	private float 			m_Timer = 0.0f;

	/// <summary>
	/// Limits the automatic news flash to one showing per scene load, since only Awake resets it.
	/// </summary>
	private bool	m_bNewsPopupAutoShown = false;

	private	bool	m_bButtonPressed;
	private	eButton	m_ButtonIndex;
	
	
	private void Awake()
	{
		instance = this;
		m_bNewsPopupAutoShown = false;
	}
	
	public void Reset()
	{
		m_bButtonPressed = false;
		m_ButtonIndex = eButton.Adverts;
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
			SoundFXManager.instance.PlaySound("BtnClick");
		}

		m_bButtonPressed = true;
		m_ButtonIndex = eButton.Back;

		if(MusicManager.instance != null)
		{
			MusicManager.instance.FadeMusicOut();
		}
		
		CameraMgr.instance.StartTransition("ExitToMainMenu", CameraMgr.eTransitionType.FadeExit);
		FlurryWrapper.Log("GUI","Enter",new string[]{"Screen","CharacterSelection"});

		m_ActiveTimer = 0;
		m_bAllowDragging = false;
	}

	public void OnAdvertsButtonPressed()
	{
		// Presses during a camera transition are ignored, so a second transition is not started
		// over a running one.
		if(CameraMgr.instance.IsIdle() == false)
		{
			return;
		}
		
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnClick");
		}
		
		m_bButtonPressed = true;
		m_ButtonIndex = eButton.Adverts;

		PanelAdvertsManager.instance.SetPanelActive(true);
		CameraMgr.instance.StartTransition("Adverts", CameraMgr.eTransitionType.MovementWithoutHeightCurve);
		GoogleAnalytics.Client.SendScreenHit("EarnPaperclips");
		FlurryWrapper.Log("GUI","Enter",new string[]{"Screen","EarnPaperclips"});

		// Restarts the drag cooldown so the camera stays still while it moves away.
		m_ActiveTimer = 0;
		m_bAllowDragging = false;
	}

	public void OnChangingRoomButtonPressed()
	{
		if(CameraMgr.instance.IsIdle() == false)
		{
			return;
		}
		
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnClick");
		}
		
		m_bButtonPressed = true;
		m_ButtonIndex = eButton.ChangingRoom;
		
		PanelChangingRoomManager.instance.SetPanelActive(true, true);
		CameraMgr.instance.StartTransition("ChangingRoom", CameraMgr.eTransitionType.MovementWithMidPoint);
		GoogleAnalytics.Client.SendScreenHit("ChangingRoom");
		FlurryWrapper.Log("GUI","Enter",new string[]{"Screen","ChangingRoom"});

		m_ActiveTimer = 0;
		m_bAllowDragging = false;
	}

	public void OnStickersButtonPressed()
	{
		if(CameraMgr.instance.IsIdle() == false)
		{
			return;
		}
		
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnClick");
		}
		
		m_bButtonPressed = true;
		m_ButtonIndex = eButton.Stickers;

		PanelExtraManager.instance.SetPanelActive(true);
		CameraMgr.instance.StartTransition("Stickers", CameraMgr.eTransitionType.MovementWithoutHeightCurve);
		GoogleAnalytics.Client.SendScreenHit("Stickers");
		FlurryWrapper.Log("GUI","Enter",new string[]{"Screen","Stickers"});

		m_ActiveTimer = 0;
		m_bAllowDragging = false;
	}
	
	/// <summary>
	/// Same action as the deals button.
	/// </summary>
	public void OnClipboardButton()
	{
		OnShopDealsButtonPressed();
	}

	public void OnShopDealsButtonPressed()
	{
		if(CameraMgr.instance.IsIdle() == false)
		{
			return;
		}
		
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnClick");
		}
		
		m_bButtonPressed = true;
		m_ButtonIndex = eButton.ShopDeals;

		PanelShopDealsManager.instance.SetPanelActive(true);
		CameraMgr.instance.StartTransition("ShopDeals", CameraMgr.eTransitionType.MovementWithoutHeightCurve);
		GoogleAnalytics.Client.SendScreenHit("IAPMenu");
		FlurryWrapper.Log("GUI","Enter",new string[]{"Screen","IAPMenu"});

		m_ActiveTimer = 0;
		m_bAllowDragging = false;
	}

	public void SetPanelActive(bool bActive)
	{
		if(bActive)
		{
			m_bButtonPressed = false;
			m_MainPanelObject.SetActive(true);
			m_PanelManager.BringIn("Shop");

			m_ActiveTimer = 0.0f;
			m_bAllowDragging = false;
			m_DestCamOffset = new Vector3(0.0f,0.0f,0.0f);
			m_CurrentCamOffset = new Vector3(0,0,0);

			m_Timer = 0.0f;

			// The notification sprite is shown only when new stickers exist; Update then blinks
			// it.
			if(PlayerManager.AreNewStickersAvailable())
			{
				m_SpriteNotificationStickers.gameObject.SetActive(true);
			}
			else
			{
				m_SpriteNotificationStickers.gameObject.SetActive(false);
			}
		}
		else
		{
			m_PanelManager.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);

			m_ActiveTimer = 0.0f;
			m_bAllowDragging = false;
		}
	}
	
	private void Start()
	{
	}
	
	private void Update()
	{
		m_Timer += Time.deltaTime;

		// Shown after one second on this panel, and only once across sessions because of the
		// PlayerPrefs flag.
		if (m_Timer>1.0f && Helpers.ArePopupsActive() == false && PopupCollectClips.instance != null && 
			PlayerPrefsWrapper.GetInt ("ShownCollectClipsPopup", 0) == 0)
		{
			PlayerPrefsWrapper.SetInt("ShownCollectClipsPopup",1);
			PopupCollectClips.instance.Show ();
		}

		// The stored version is written before Activate, so this version is not shown
		// automatically again.
		if(m_NewsFlashPopup.IsPopupReady() && m_NewsFlashPopup.GetPopupVersion() > PlayerPrefsWrapper.GetInt("NewsFlashVersion",0) && m_bNewsPopupAutoShown == false && Helpers.ArePopupsActive() == false)
		{
			m_bNewsPopupAutoShown = true;
			PlayerPrefsWrapper.SetInt("NewsFlashVersion", m_NewsFlashPopup.GetPopupVersion());
			
			m_NewsFlashPopup.Activate();
		}

		m_ActiveTimer += Time.deltaTime;
		if(m_ActiveTimer > m_ActiveTimerCooldown)
		{
			m_bAllowDragging = true;
		}
		// While dragging is off, both offsets are zeroed and the rest of Update, including the
		// camera rotation and the notification blink, is skipped.
		if(m_bAllowDragging == false)
		{
			m_bIsDragging = false;
			m_DestCamOffset = new Vector3(0.0f,0.0f,0.0f);
			m_CurrentCamOffset = new Vector3(0.0f,0.0f,0.0f);
			return;
		}

		if(m_bIsDragging)
		{
			if (Input.GetMouseButtonUp(0))
			{
				m_bIsDragging = false;
			}
			else
			{
				// Viewport coordinates run from 0 to 1, so the offset is a fraction of the screen;
				// dragging 0.1 of the width to the left gives MouseOffset.x 0.1 and a target x of
				// 9.5.
				Vector3 MouseOffset = m_DragStartPos - m_MainCamera.ScreenToViewportPoint(Input.mousePosition);
			
				m_DestCamOffset.x = MouseOffset.x * 95.0f;
				m_DestCamOffset.y = MouseOffset.y * 55.0f; 
				m_DestCamOffset.z = MouseOffset.z * 55.0f; 
			}
		}
		else
		{
			// When not dragging, the target goes back to zero so the camera settles back.
			m_DestCamOffset = new Vector3(0.0f,0.0f,0.0f);

			if (Input.GetMouseButtonDown(0))
			{
				m_bIsDragging = true;
				m_DragStartPos = m_MainCamera.ScreenToViewportPoint(Input.mousePosition);
			}
		}
		
		// Axes cross over: vertical drag feeds the x (pitch) target and horizontal drag the y
		// (yaw) target with its sign flipped, so the 9.5 above becomes a yaw target of -9.5
		// degrees.
		PreHelpers.DeltaTend(ref m_CurrentCamOffset.x, m_DestCamOffset.y, 8.0f, Time.deltaTime);
		PreHelpers.DeltaTend(ref m_CurrentCamOffset.y, -m_DestCamOffset.x, 8.0f, Time.deltaTime);
		
		// The rotation is rebuilt from the start transform each frame, so offsets never
		// accumulate.
		Quaternion NewRotation = m_CameraStartTransform.transform.rotation;
		NewRotation *= Quaternion.Euler(m_CurrentCamOffset);
		m_MainCamera.transform.rotation = NewRotation;
		
		if (m_SpriteNotificationStickers.gameObject.activeSelf)
		{
			// Alternates 0 and 1 every 0.2 seconds: m_Timer 0.45 gives 2 & 1 = 0, and 0.65 gives 3
			// & 1 = 1.
			int iFrame = (int)((m_Timer * 5.0f)) & 1;
			m_SpriteNotificationStickers.PlayAnim (iFrame);
		}
	}
}
