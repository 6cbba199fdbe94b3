/*
 * Runs the character-selection screen as a horizontal carousel of character models, with buttons
 * to play, buy, customise, go back and buy paperclips. Start spawns one model per entry in
 * CharacterManager.characters, 5 units apart along negative x. Each frame, Update eases a
 * fractional current index toward a destination index that is set by arrow buttons, controller
 * input or mouse swipes, and positions the camera from that index. The index is rounded and
 * clamped to pick the character whose text, buttons and price are shown. Button handlers set a
 * pressed flag and button code that other code polls, save the chosen index to player prefs and
 * start a fade transition.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PanelCharacterSelectionManager : MonoBehaviour {

	/// <summary>
	/// Button codes reported through GetButtonPressed after a handler sets m_bButtonPressed.
	/// </summary>
	public enum eButton
	{
		Back,
		OK,
		Shop,
	}
	private bool m_bActive = true;
	/// <summary>
	/// Every button handler except the arrow buttons returns early while this is false.
	/// </summary>
	private bool m_bPassedLock = true;

	public static PanelCharacterSelectionManager instance;
	
	public GameObject 		m_MainPanelObject;
	public Camera 			m_GUI2DCamera;
	public Camera			m_CharacterSelectionCamera;
	public GameObject 		m_CharacterStartPosition;
	public UIPanelManager 	m_PanelManager;
	public PopupNewsFlash	m_NewsFlashPopup;

	public GameObject		m_sprDiscount;
	public SpriteText		m_txtDiscount;
	public GameObject 		m_btnPlay;
	public SpriteText 		m_txtBuy;
	public SpriteText 		m_txtCustomise;
	public GameObject 		m_btnBuy;
	public GameObject 		m_btnCustomise;
	public GameObject 		m_btnPrevChar;
	public GameObject 		m_btnNextChar;
	public PackedSprite 	m_sprSpecialAbility;
	public GameObject 		m_sprSpecialAbilityBG;
	public GameObject 		m_txtSpecialAbility;
	public SpriteText		m_txtCharacterName;
	public SpriteText 		m_txtCharacterDescTop;
	public SpriteText 		m_txtCharacterDescBottom;
	public SpriteText 		m_txtNumPaperclips;
	
	/// <summary>
	/// Filled in Start in the same order as CharacterManager.instance.characters, so one index
	/// addresses both lists.
	/// </summary>
	private List<CharacterObject> m_CharacterList = new List<CharacterObject>();

	public GameObject		m_BackdropStandard;
	public GameObject		m_BackdropHalloween;
	
	public Color			m_NormalAmbientColour;
	public Color			m_HalloweenAmbientColour;
	
	public Color			m_NormalFogColour;
	public Color			m_HalloweenFogColour;
	
	/// <summary>
	/// Not read anywhere in this class; Helpers.IsHalloween decides the seasonal setup.
	/// </summary>
	public bool				m_EditorHalloweenSetting = false;
	
	private float m_LockTimer 				= 0.0f;
	
	private float m_Timer					= 0.0f;
	/// <summary>
	/// Extra camera slide applied at scene start; 1 means fully offset, and Update eases it down to
	/// 0.
	/// </summary>
	private float m_CharacterVisualOffset 	= 0.0f;
	
	/// <summary>
	/// Fractional carousel position, so 1.5 means halfway between the second and third characters;
	/// it drives the camera x.
	/// </summary>
	private float 	m_CurrentCharacterIndex		= 0.0f;
	/// <summary>
	/// Target that m_CurrentCharacterIndex eases toward; during a swipe it can overshoot the ends
	/// by up to 0.4.
	/// </summary>
	private float 	m_DestinationCharacterIndex	= 0.0f;
	
	private bool	m_bSwiping					= false;
	/// <summary>
	/// World-space x of the pointer in the GUI camera, recorded every frame while not swiping so
	/// that a new drag measures from its press position.
	/// </summary>
	private float	m_SwipingStartX				= 0.0f;
	private float	m_SwipingStartCharacterIndex = 0.0f;

	private string	m_GUIError = string.Empty;

	//adding support to Android MFI controller input
	private bool m_isMFIControllerActive = false;	
	
	void Awake()
	{
		instance = this;
		
		// Update turns these on again once the panel is active and the current index is known.
		m_btnPrevChar.SetActive( false );
		m_btnNextChar.SetActive( false );

		// Cleared per scene load, so the news flash can auto-show at most once per visit.
		m_bNewsPopupAutoShown = false;
	}
	
	/// <summary>
	/// Clears the polled button state back to Back with no press pending; callers read
	/// WasButtonPressed and then GetButtonPressed.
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
	
	/// <summary>
	/// Buys the item looked up as "paperclips0" through IAPManager. The view stays locked until
	/// PurchaseEventComplete runs through the static delegate set here.
	/// </summary>
	public void OnGetClipsButtonPressed()
	{
		if ( IAPManager.instance != null )
		{
			IAPItem Item = IAPManager.instance.GetIAPItem( "paperclips0" );
			if ( Item != null )
			{
				Debug.Log( "Found nearest IAP item: " + Item.GameID );
				Helpers.LockView( true );
				IAPManager.DelegatePurchaseCompleted = PurchaseEventComplete;
				IAPManager.instance.PurchaseProduct( Item.GameID );
			}
			else
			{
				Debug.Log( "Couldn't find lowest IAP item" );
			}			
		}
	}
	
	/// <summary>
	/// Clears the static delegate and unlocks the view before anything else, so failure and success
	/// both leave input usable. Paperclips are credited only on success with a non-null item, by
	/// that item's Quantity.
	/// </summary>
	public void PurchaseEventComplete( bool bSuccess, IAPItem PurchasedItem, eIAPReturnCode ErrorCode )
	{
		IAPManager.DelegatePurchaseCompleted = null;
		Helpers.LockView( false );

		FlurryWrapper.Log( "GUI", "Event", "IAPComplete", bSuccess ? "Success" : "Failure" );
		if ( bSuccess )
		{
			if(PurchasedItem != null)
			{
				GoogleAnalytics.Client.SendEventHit( "IAPSuccess", PurchasedItem.GameID, "Paperclips", PurchasedItem.Quantity);
				
				if ( SoundFXManager.instance != null )
				{
					SoundFXManager.instance.PlaySound( "CashRegister" );
				}
				
				FlurryWrapper.Log( "GUI", "Event", "BuyIAP", PurchasedItem.Quantity.ToString(), "Location", "CharacterSelection" );
				int Quantity = PurchasedItem.Quantity;
				PlayerManager.AddPaperclips( Quantity, true );
			}
		}
		else
		{
			Debug.Log( "Paperclip IAP was unsuccessful" );
		}
	}
	
	public void OnBackButtonPressed()
	{
		if ( !m_bPassedLock )
		{
			return;		
		}
		
		if ( SoundFXManager.instance != null )
		{
			SoundFXManager.instance.PlaySound( "BtnDoubleClick" );
		}
		
		m_bButtonPressed = true;
		m_ButtonIndex = eButton.Back;
		
		if ( MusicManager.instance != null )
		{
			MusicManager.instance.FadeMusicOut();
		}
		
		// The fade transition's name selects where the camera manager goes next; this handler only
		// starts it.
		CameraMgr.instance.StartTransition( "ExitToMainMenu", CameraMgr.eTransitionType.FadeExit );

		FlurryWrapper.Log( "GUI", "Enter", "Screen", "MainMenu" );
	}
	
	public void OnBuyButtonPressed()
	{
		if ( !m_bPassedLock )
		{
			return;		
		}
		
		if ( SoundFXManager.instance != null )
		{
			SoundFXManager.instance.PlaySound( "BtnSingleClick" );
		}
		
		// Price is looked up for the rounded, clamped carousel position, which matches the
		// character whose price label UpdateCharacterBoughtStatus shows.
		int CharacterIndex = GetCurrentCharacter();
		eCharacter ID = CharacterManager.instance.characters[ CharacterIndex ].id;
		
		bool bOwnsCharacter = false;
		int ItemPrice = 0;
		int discount = 0;
		string ItemID = GetCharacterPriceInfo( ID, out bOwnsCharacter, out ItemPrice, out discount );
		if ( !bOwnsCharacter )
		{
			// Subscribed here and removed in OnBuyItemComplete, so each popup result reaches this
			// handler once. The analytics event below is sent even when the character is already
			// owned.
			PopupBuyItem.BuyItemComplete += OnBuyItemComplete;
			PopupBuyItem.instance.Activate( "Character", ItemID, ItemPrice );
		}

		GoogleAnalytics.Client.SendEventHit( "CharacterSelect-BuyCharacter", ItemID, "Price", (float)ItemPrice);
		
		FlurryWrapper.Log( "GUI", "CharSel", "Buy", "Character" );
	}	
	
    public void OnBuyItemComplete( string ItemID, int ItemPrice, bool bSuccess )
    {
        Debug.Log( "Buy item complete:" + bSuccess );
        // Unsubscribes before checking the result so a cancelled or failed purchase does not leave
        // the handler attached.
        PopupBuyItem.BuyItemComplete -= OnBuyItemComplete;
 
        if ( bSuccess )
        {
			if ( SoundFXManager.instance != null )
			{
				SoundFXManager.instance.PlaySound( "CashRegister" );
			}
						
            PlayerManager.ShopItemPurchased( ItemID, ItemPrice, true );
        }
    }
		
	public void OnCustomiseButtonPressed()
	{
		if ( !m_bPassedLock )
		{
			return;		
		}
		
		if ( SoundFXManager.instance != null )
		{
			SoundFXManager.instance.PlaySound( "BtnDoubleClick" );
		}
		
		m_bButtonPressed = true;
		m_ButtonIndex = eButton.Shop;
		
		// The index must be saved before the transition because the next scene reads
		// "MainMenu_SelectedCharacter".
		StoreSelectedCharacter();
		
		if ( MusicManager.instance != null )
		{
			MusicManager.instance.FadeMusicOut();
		}
		
		// Flag read on the shop side to open in the changing room.
		PlayerPrefsWrapper.SetInt( "ShopStartInChangingRoom", 1 );
		CameraMgr.instance.StartTransition( "ExitToShop", CameraMgr.eTransitionType.FadeExit );

		FlurryWrapper.Log( "GUI", "Enter", "Screen", "Shop" );
	}
	
	public void OnOKButtonPressed()
	{
		// m_btnPlay is active only for owned characters (see UpdateCharacterBoughtStatus), so
		// controller A cannot start an unowned one.
		if ( !m_bPassedLock || !m_btnPlay.activeSelf )
		{
			return;		
		}
		
		if ( SoundFXManager.instance != null )
		{
			SoundFXManager.instance.PlaySound( "BtnDoubleClick" );
		}
		
		m_bButtonPressed = true;
		m_ButtonIndex = eButton.OK;
		
		StoreSelectedCharacter();
				
		if ( MusicManager.instance != null )
		{
			MusicManager.instance.FadeMusicOut();
		}
		
		CameraMgr.instance.StartTransition( "ExitToGame", CameraMgr.eTransitionType.FadeExit );
		
		// Reads back the value StoreSelectedCharacter just wrote.
		int CharacterIndex = PlayerPrefsWrapper.GetInt( "MainMenu_SelectedCharacter", 0 );
		
		// Marks the character in a bit mask; masking with 31 keeps the shift inside an int, so
		// index 3 sets bit value 8.
		PlayerManager.CharsUsed |= 1 << ( CharacterIndex & 31 );
		
		string CharacterIDAsString = CharacterManager.instance.characters[ CharacterIndex ].id.ToString();
		GoogleAnalytics.Client.SendEventHit( "CharacterSelect-PlayAsCharacter", CharacterIDAsString, "Index", (float)CharacterIndex);
		FlurryWrapper.Log( "GUI", "Enter", "Screen", "Game", "Character", CharacterIDAsString );
	}
		
	/// <summary>
	/// Rounds the fractional index to the nearest character and clamps it to the list. For example,
	/// 2.6 gives 3, and -0.4 gives (int)0.1 = 0. An empty list yields 0 after clamping.
	/// </summary>
	private int GetCurrentCharacter()
	{
		int CharacterIndex = (int)( m_CurrentCharacterIndex + 0.5f );
		if ( CharacterIndex >= m_CharacterList.Count )
		{
			CharacterIndex = m_CharacterList.Count - 1;
		}
		if ( CharacterIndex < 0 )
		{
			CharacterIndex = 0;	
		}
		
		return CharacterIndex;
	}
	
	private void StoreSelectedCharacter()
	{
		int CharacterIndex = GetCurrentCharacter();
		
		PlayerPrefsWrapper.SetInt( "MainMenu_SelectedCharacter", CharacterIndex );
	}
	
	/// <summary>
	/// When inactive, Update still refreshes the paperclip count and popups but skips the carousel,
	/// text and camera updates.
	/// </summary>
	public void SetPanelActive( bool bActive )
	{
		if ( bActive )
		{
			m_bActive = true;
		}
		else
		{
			m_bActive = false;
		}
	}
	
	private bool m_bNewsPopupAutoShown;
	private bool m_bButtonPressed;
	private eButton m_ButtonIndex;

	private WWW m_WWWCheck;
	
	/// <summary>
	/// Builds the carousel and restores the saved selection. The saved index is not clamped here;
	/// GetCurrentCharacter and the Update rounding clamp it where it is used.
	/// </summary>
	void Start()
	{
		FlurryWrapper.HideAd( "HomeScreen" );
		GoogleAnalytics.Client.SendScreenHit( "CharacterSelect" );
		
		m_CharacterList.Clear();
		
		GameObject CharacterIndicator =  GameObject.Find( "BoyChar" );
		
		foreach( CharacterManager.Character CharData in CharacterManager.instance.characters )
		{
			// Each model is spawned at the marker's current position. The marker is then moved 5
			// units left, so character i sits at marker x minus 5*i, which matches the camera math
			// in Update.
			GameObject PlayerModel = GameObject.Instantiate( CharData.pfbMenu,  CharacterIndicator.transform.position, CharacterIndicator.transform.rotation ) as GameObject;
			
			Vector3 CharPos = CharacterIndicator.transform.position;
			CharPos.x -= 5.0f;
			CharacterIndicator.transform.position = CharPos;
			
			CharacterObject PlayerObject = new CharacterObject();
			PlayerObject.SetGameObject( PlayerModel );
			
			m_CharacterList.Add( PlayerObject );
			
			// Skin is applied right after spawning so the model shows the costume for its
			// character id.
			CharacterSkinner.UpdateSkin( PlayerModel, CharData.id );
		}
		
		m_CurrentCharacterIndex			= 0.0f;
		m_DestinationCharacterIndex		= 0.0f;
		
		int CharacterIndex = PlayerPrefsWrapper.GetInt( "MainMenu_SelectedCharacter", 0 );
		
		m_CurrentCharacterIndex = m_DestinationCharacterIndex = CharacterIndex;
		
		// The intro camera slide plays only until the collect-clips popup has been shown once.
		if ( PlayerPrefsWrapper.GetInt( "ShownCollectClipsPopup", 0 ) == 0 )
		{
			m_CharacterVisualOffset = 1.0f;			
		}
		else
		{ 
			m_CharacterVisualOffset = 0.0f;
		}
		
		m_CharacterSelectionCamera.transform.position = m_CharacterStartPosition.transform.position;
		m_CharacterSelectionCamera.transform.rotation = m_CharacterStartPosition.transform.rotation;
		
		m_bPassedLock = true;
		m_LockTimer = 0.0f;
		
		m_Timer = 0.0f;
		
		// Controller input is enabled only if a joystick is already connected when the scene
		// starts.
		string[] joystickNames = Input.GetJoystickNames();
	    if (joystickNames != null && joystickNames.Length > 0)
		{
			m_isMFIControllerActive = true;			
		}	
		
		bool bIsHalloween = Helpers.IsHalloween();
		int MusicIndex = 0;
		if ( bIsHalloween )
		{
			m_BackdropStandard.SetActive( false );
			if ( m_BackdropHalloween != null )
			{
				m_BackdropHalloween.SetActive( true );
			}
			MusicIndex = 2;
		}
		else
		{
			m_BackdropStandard.SetActive( true );
			if ( m_BackdropHalloween != null )
			{
				m_BackdropHalloween.SetActive( false );
			}
			MusicIndex = 0;
		}
		
		LoadShadowMaps( bIsHalloween );

		if ( MusicManager.instance != null )
		{
			MusicManager.instance.PlayMusic( MusicIndex );
			MusicManager.instance.FadeMusicIn();
		}
	}
	
	/// <summary>
	/// Sets ambient and fog colours for the season. Only the Halloween branch swaps lightmaps; the
	/// normal branch returns and keeps the scene's baked maps.
	/// </summary>
	private void LoadShadowMaps( bool bIsHalloween )
	{
		string MapLocation = null;
		
		if ( bIsHalloween )
		{
			MapLocation = "LightMaps/_CharacterSelection/CharacterSelectionHalloween/";
			RenderSettings.ambientLight = m_HalloweenAmbientColour;
			RenderSettings.fogColor 	= m_HalloweenFogColour;
		}
		else
		{
			MapLocation = "LightMaps/_CharacterSelection/CharacterSelection/";
			RenderSettings.ambientLight = m_NormalAmbientColour;
			RenderSettings.fogColor 	= m_NormalFogColour;
			
			return;
		}
		
		LightmapData[] PreviousMaps = LightmapSettings.lightmaps;
		// Each existing lightmap slot N is replaced by resources named "LightmapFar-N" and
		// "LightmapNear-N" from the seasonal folder, so the slot count stays the same.
		for ( int LightMap = 0; LightMap < PreviousMaps.Length; LightMap++ )
		{
			LightmapData data = new LightmapData();
			
			data.lightmapFar 	= Resources.Load( MapLocation + "LightmapFar-" + LightMap.ToString(), typeof( Texture2D ) ) as Texture2D;
			data.lightmapNear 	= Resources.Load( MapLocation + "LightmapNear-" + LightMap.ToString(), typeof( Texture2D ) ) as Texture2D;
			
			PreviousMaps[ LightMap ] = data;
		}
		
		// The array is reassigned because setting LightmapSettings.lightmaps is what applies the
		// change.
		LightmapSettings.lightmaps = PreviousMaps;
	}
	
	private void OnPrevCharButtonPressed()
	{
		if ( SoundFXManager.instance != null )
		{
			SoundFXManager.instance.PlaySound( "BtnWoosh" );
		}
		
		// Steps from the nearest whole character, not the raw fraction: a current index of 2.4
		// gives Floor(2.9) - 1 = 1.
		m_DestinationCharacterIndex = Mathf.Floor( m_CurrentCharacterIndex + 0.5f ) - 1.0f;
		if ( m_DestinationCharacterIndex < 0.0f )
		{
			m_DestinationCharacterIndex = 0.0f;			
		}
	}
	
	private void OnNextCharButtonPressed()
	{
		if ( SoundFXManager.instance != null )
		{
			SoundFXManager.instance.PlaySound( "BtnWoosh" );
		}
		
		m_DestinationCharacterIndex = Mathf.Floor( m_CurrentCharacterIndex + 0.5f ) + 1.0f;
		// Clamped at the last index, so with 7 characters the target never exceeds 6.
		if ( m_DestinationCharacterIndex >= m_CharacterList.Count - 1 )
		{
			m_DestinationCharacterIndex = m_CharacterList.Count - 1;			
		}
	}
	
	/// <summary>
	/// Draws an error strip near the top of the screen only while m_GUIError holds text.
	/// </summary>
	private void OnGUI ()
	{
		if ( string.IsNullOrEmpty( m_GUIError ) )
		{
			return;
		}
		
		GUI.Box( new Rect( 45, 65, Screen.width - 100, 29 ), string.Empty );
		GUI.Label( new Rect( 50, 70, Screen.width - 100, 25 ), m_GUIError );
	}
	
	void Update()
	{		
		m_Timer += Time.deltaTime;
		
		if ( Input.GetKeyDown( KeyCode.Escape ) )
		{
			OnBackButtonPressed();
		}
		if ( m_isMFIControllerActive )
		{
			if ( Input.GetButtonDown( "Left" ) )
			{
				OnPrevCharButtonPressed();
			}
			if ( Input.GetButtonDown( "Right" ) )
			{
				OnNextCharButtonPressed();
			}
			if ( Input.GetButtonUp( "B" ) )
			{
				OnBackButtonPressed();
			}
			if ( Input.GetButtonUp( "A" ) )
			{
				OnOKButtonPressed();
			}			
		}
		//cheats!
		if ( Input.GetKeyDown( KeyCode.S ) )
		{
			PlayerManager.AddPaperclips( 2000, true );
		}
		
		//collect clips popup
		if ( m_Timer > 1.5f && !Helpers.ArePopupsActive() && PopupCollectClips.instance != null && PlayerPrefsWrapper.GetInt( "ShownCollectClipsPopup", 0 ) == 0 )
		{
			PlayerPrefsWrapper.SetInt( "ShownCollectClipsPopup", 1 );
			PopupCollectClips.instance.Show();
		}
		
		//News Flash popup
		if ( m_NewsFlashPopup.IsPopupReady() && m_NewsFlashPopup.GetPopupVersion() > PlayerPrefsWrapper.GetInt( "NewsFlashVersion", 0 ) && !m_bNewsPopupAutoShown && !Helpers.ArePopupsActive() )
		{
			m_bNewsPopupAutoShown = true;
			PlayerPrefsWrapper.SetInt( "NewsFlashVersion", m_NewsFlashPopup.GetPopupVersion() );
			m_NewsFlashPopup.Activate();
		}
		
		// Formats with thousands separators, so 12345 shows as "12,345".
		m_txtNumPaperclips.Text = PlayerManager.GetPaperclips().ToString("#,##0");
		
		if ( !m_bActive )
		{
			return;
		}
		
		// Uses the same rounding and clamping as GetCurrentCharacter.
		int CharacterIndex = (int)( m_CurrentCharacterIndex + 0.5f );
		if ( CharacterIndex >= m_CharacterList.Count )
		{
			CharacterIndex = m_CharacterList.Count - 1;
		}
		if ( CharacterIndex < 0 )
		{
			CharacterIndex = 0;	
		}
		
		string CharName = CharacterManager.instance.characters[ CharacterIndex ].id.ToString();
		
		// Indices 0, 1 and 6 hide the special-ability widgets and widen and raise the bottom
		// description to fill the space.
		if (CharacterIndex <= 1 || CharacterIndex == 6)
		{
			m_txtCharacterDescBottom.maxWidth = 430f;
			m_txtCharacterDescBottom.transform.localPosition = new Vector3 (-460f, -291f, -1.1f);
			m_txtSpecialAbility.SetActive( false );
			m_sprSpecialAbilityBG.SetActive( false );
			m_sprSpecialAbility.gameObject.SetActive( false );
		}
		else 
		{
			m_txtCharacterDescBottom.maxWidth = 289f;
			m_txtCharacterDescBottom.transform.localPosition = new Vector3 (-460f, -367f, -1.1f);
			m_txtSpecialAbility.SetActive( true );
			m_sprSpecialAbilityBG.SetActive( true );
			m_sprSpecialAbility.gameObject.SetActive( true );
			// The ability sprite's animation index is the character index itself.
			m_sprSpecialAbility.PlayAnim( CharacterIndex );
		}
		
		// Text keys are built from the character id name, so each eCharacter value needs matching
		// CHAR_NAME_, CHAR_DESCRIPTION_TOP_ and CHAR_DESCRIPTION_BOTTOM_ entries.
		m_txtCharacterName.Text			= TextManager.GetText( "CHAR_NAME_" 					+ CharName );
		m_txtCharacterDescTop.Text		= TextManager.GetText( "CHAR_DESCRIPTION_TOP_" 			+ CharName );
		m_txtCharacterDescBottom.Text	= TextManager.GetText( "CHAR_DESCRIPTION_BOTTOM_" 		+ CharName );
		
		m_btnPrevChar.SetActive( true );
		m_btnNextChar.SetActive( true );
		// first character
		if ( CharacterIndex == 0 )
		{
			m_btnPrevChar.SetActive( false );
		}
		// last character
		if ( CharacterIndex == m_CharacterList.Count - 1 )
		{
			m_btnNextChar.SetActive( false );	
		}
		
		UpdateCharacterBoughtStatus( CharacterManager.instance.characters[ CharacterIndex ].id );
		
		Vector3 CameraPosition = m_CharacterStartPosition.transform.position;
		// Camera x follows the fractional index at 5 units per character, the same spacing used
		// when spawning, so index 1.5 sits between two models.
		CameraPosition.x -= m_CurrentCharacterIndex * 5.0f;
		
		// The intro slide is 25 units at offset 1, since 1 - cos(90°) = 1, and 0 at offset 0. It
		// decays at 0.7 per second, so it ends after about 1.43 seconds.
		CameraPosition.x -= ( 1.0f - Mathf.Cos( m_CharacterVisualOffset * 90.0f * Mathf.Deg2Rad ) ) * 25.0f;
		
		m_CharacterSelectionCamera.transform.position = CameraPosition;
		
		if ( m_bSwiping )
		{
			Vector3 ScreenPos = m_GUI2DCamera.ScreenToWorldPoint( Input.mousePosition );
			float SwipingAmountX = ScreenPos.x - m_SwipingStartX;
			
			// Dragging right lowers the index. About 222 world units of drag (1 / 0.0045) moves
			// one character.
			m_DestinationCharacterIndex = m_SwipingStartCharacterIndex - SwipingAmountX * 0.0045f;
						
			float MinCharacterIndex = 0.0f;
			float MaxCharacterIndex = m_CharacterList.Count - 1;
			
			MinCharacterIndex -= 0.4f;
			MaxCharacterIndex += 0.4f;
			
			if ( m_DestinationCharacterIndex < MinCharacterIndex )
			{
				m_DestinationCharacterIndex = MinCharacterIndex;
			}
			if ( m_DestinationCharacterIndex > MaxCharacterIndex )
			{
				m_DestinationCharacterIndex = MaxCharacterIndex;
			}
			
			if ( Input.GetMouseButtonUp( 0 ) )
			{
				m_bSwiping = false;
				// On release, the target snaps to the nearest whole character; (int)(x + 0.5)
				// turns -0.4 into 0.
				m_DestinationCharacterIndex = ( int )( m_DestinationCharacterIndex + 0.5f );	
			}
		}
		else
		{
			// A swipe starts only when the press did not land on a UI control, so buttons still
			// work.
			if ( Input.GetMouseButtonDown( 0 ) && !UIManager.instance.DidAnyPointerHitUI() )
			{
				m_bSwiping = true;
			}

			//get the world coords and use those to calculate the clicking on and off.
			Vector3 ScreenPos = m_GUI2DCamera.ScreenToWorldPoint( Input.mousePosition );
			m_SwipingStartX = ScreenPos.x;
			m_SwipingStartCharacterIndex = m_DestinationCharacterIndex;
		
		}
		
		// The current index is passed by reference so the helper can move it toward the
		// destination each frame with rate 4.
		PreHelpers.DeltaTend( ref m_CurrentCharacterIndex, m_DestinationCharacterIndex, 4.0f, Time.deltaTime );
	
		
		m_CharacterVisualOffset -= Time.deltaTime * 0.7f;
		if ( m_CharacterVisualOffset < 0.0f )
		{
			m_CharacterVisualOffset = 0.0f;
		}
	}

	/// <summary>
	/// Shows Play and Customise for owned characters, or otherwise a Buy label with the price and
	/// an optional discount badge.
	/// </summary>
	private void UpdateCharacterBoughtStatus( eCharacter ID )
	{
		bool bOwnsCharacter = false;
		int ItemPrice = 0;
		int discount = 0;
		GetCharacterPriceInfo( ID, out bOwnsCharacter, out ItemPrice, out discount );

		if ( bOwnsCharacter )
		{			
			m_btnPlay.SetActive( true );
			m_btnCustomise.SetActive( true );
			m_btnBuy.SetActive( false );
			m_txtBuy.SetCharacterSize(80);
			m_sprDiscount.SetActive (false);
		}
		else
		{
			m_btnPlay.SetActive( false );
			m_btnCustomise.SetActive( false );
			m_btnBuy.SetActive( true );
			
			string ItemPriceString = TextManager.GetText( "CHARSEL_BUY" );
			// Replaces the "(Paperclips)" placeholder in the localised text with the formatted
			// price.
			ItemPriceString = ItemPriceString.Replace( "(Paperclips)", ItemPrice.ToString( "#,##0" ) );
			if(PreHelpers.GetLanguageCode() != "en")
			{
				m_txtBuy.SetCharacterSize(58);
			}
			else{
				m_txtBuy.SetCharacterSize(80);
			}
			m_txtBuy.Text = ItemPriceString;
			
			if(discount >0) {
				m_sprDiscount.SetActive (true);
				// A discount of 20 shows as "-20%".
				m_txtDiscount.Text = "-"+discount+"%";
			} 
			else 
			{
				m_sprDiscount.SetActive (false);
			}
			
		}
	}
	
	/// <summary>
	/// Walks every "Character" shop item for the id. The final ownership flag reflects the last
	/// item checked, while price, id and discount come from the last unowned item. An empty list
	/// returns not owned, price 0 and an empty id.
	/// </summary>
	private string GetCharacterPriceInfo( eCharacter ID, out bool bOwnsCharacter, out int ItemPrice, out int Discount )
	{
		List<ShopItemData> characterCostumes = ShopItemsManager.GetItemsByCharacter( ID, "Character" );
		
		bOwnsCharacter	= false;
		ItemPrice 		= 0;
		Discount 		= 0;
		string ItemID = string.Empty;
		for ( int i = 0; i < characterCostumes.Count; i++ )
		{
			ShopItemData DefaultCostume = characterCostumes[ i ];
			if ( PlayerManager.GetShopItemState( DefaultCostume.id ) == eItemState.OWNED )
			{
				bOwnsCharacter = true;
				continue;
			}
			else
			{
				bOwnsCharacter = false;
				ItemPrice = DefaultCostume.costInGame;
				ItemID = DefaultCostume.id;
				Discount = DefaultCostume.discount;
			}
		}
		return ItemID;
	}
}
