/*
 * Runs the changing-room screen, where the player picks a character, browses that character's
 * outfits or boards, tries them on and buys them. Start and OnEnable rebuild the state from the
 * saved character index: the character model, the selected page and item, and both scroll lists
 * drawn by SetupGUI. Button handlers change the selected character, page or item, then redraw the
 * GUI and call the UpdateCharacter or UpdateSkin coroutines. These coroutines hold m_bGUILocked
 * while the curtain closes and the skin changes. Purchases go through PopupBuyItem or IAPManager
 * callbacks that subscribe and then unsubscribe themselves. The Play, Home and Back exits all
 * restore the worn-items list, save player data and start a camera transition.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PanelChangingRoomManager : MonoBehaviour
{
	//----------------------------------------------
	// Attributes:
	//----------------------------------------------
	
	public static PanelChangingRoomManager instance;
	public GameObject m_MainPanelObject;
	public GameObject m_CurtainObject;
	public GameObject m_RoomCharacterPosition;
	public UIPanelManager m_PanelManager;
	public GameObject m_sprDiscount;
	public SpriteText m_txtDiscount;
	public SpriteText m_txtPaperclips;
	public SpriteText m_txtSelectedCharName;
	public SpriteText m_txtSelectedItemName;
	public UIScrollList m_scrollListItems;
	public UIScrollList m_scrollListChars;
	public GameObject m_pfbScrollItem;
	public GameObject m_btnPurchased;
	public GameObject m_btnBuy;
	public SpriteText m_txtBuy;
	public GameObject m_radioPageOutfits;
	public GameObject m_radioPageBoards;
	
	/// <summary>
	/// Becomes true in the first Start, so that later OnEnable calls run Start again. Unity calls
	/// Start only once by itself.
	/// </summary>
	private bool m_bInitialised;
	/// <summary>
	/// Set only by a successful outfit or board purchase and cleared only in Awake. On any exit, a
	/// true value sets the matching worn count to 1 before saving.
	/// </summary>
	private bool m_bBoughtOutfit;
	private bool m_bBoughtBoard;

	private bool m_bButtonPressed;
	/// <summary>
	/// Together with m_bButtonPressed, exposed through GetButtonPressed and WasButtonPressed so
	/// other code can tell how the screen was left.
	/// </summary>
	private eButton m_ButtonIndex;
	/// <summary>
	/// True while UpdateCharacter or UpdateSkin is running. Every handler except Back returns early
	/// while it is set, so clicks can't start a second swap mid-animation.
	/// </summary>
	private bool m_bGUILocked;
	private ePage m_SelectedPage;
	private int m_SelectedCharacterIndex;
	/// <summary>
	/// Index into the item list for the current character and page. A value of -1 means no item is
	/// selected.
	/// </summary>
	private int m_SelectedItemIndex;
	private CharacterManager.Character m_SelectedCharacterInfo;
	private GameObject m_SelectedCharacterObj;
	private GameObject m_MirrorObj;
	
	//----------------------------------------------
	// Utility
	//----------------------------------------------
	public enum ePage{
		Boards,
		Outfits,
	}
	
	public enum eButton{
		Back,
		Play
	};
	
	//----------------------------------------------
	// Monobehaviour Methods:
	//----------------------------------------------
	void Awake()
	{
		// Singleton:
		PanelChangingRoomManager.instance = this;
		m_bBoughtOutfit = false;
		m_bBoughtBoard = false;
		// Looks the mirror up by scene name. It stays hidden until SetPanelActive(true) shows it,
		// and every later use checks it for null.
		m_MirrorObj = GameObject.Find("Mirror");
		if (m_MirrorObj != null) m_MirrorObj.SetActive(false);
	}
	
	public void Reset()
	{
		// reset the pressed flag and button index for if we load it again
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
	/// Leaves for character selection. Restoring the worn list first drops any item the player only
	/// tried on. Items bought here were already backed up, so they stay worn.
	/// </summary>
	public void OnPlayButtonPressed()
	{
		if(m_bGUILocked == true) return;
		
		if (SoundFXManager.instance != null) SoundFXManager.instance.PlaySound("BtnClick");
		
		// set the flag to say the button was pressed
		m_bButtonPressed = true;
		m_ButtonIndex = eButton.Play;
		
		PlayerManager.RestoreWornItemsList();
		if (m_bBoughtOutfit) {
			PlayerManager.NumOutfitsWorn = 1;
		}
		if (m_bBoughtBoard) {
			PlayerManager.NumBoardsWorn = 1;
		}
		PlayerManager.UpdateAchievements(eGameStage.NULL);
		PlayerManager.SavePlayerData();
		
		PanelShopManager.instance.SetPanelActive(true);
		
		// play the close curtain anim
		StartCoroutine(CloseCurtain());
				
		// stop the music
		if(MusicManager.instance != null) MusicManager.instance.FadeMusicOut();
		
		// transition to the game:
		CameraMgr.instance.StartTransition( "ExitToCharacterSelection", CameraMgr.eTransitionType.FadeExit );
		
	}
	
	/// <summary>
	/// Starts the purchase of a fixed IAP product. The view stays locked until
	/// PurchaseEventComplete runs, because that callback is the only place that unlocks it.
	/// </summary>
	public void OnGetClipsButtonPressed()
	{
		if (IAPManager.instance != null) {
			// Get the next IAP off
			IAPItem PurchaseItem = IAPManager.instance.GetIAPItem("paperclips0");
			
			if(PurchaseItem != null) {
				Debug.Log("Found nearest IAP item: " + PurchaseItem.GameID);
				
				Helpers.LockView(true);
				IAPManager.DelegatePurchaseCompleted = PurchaseEventComplete;
				IAPManager.instance.PurchaseProduct( PurchaseItem.GameID );
			}
			else {
				Debug.Log("Couldn't find lowest IAP item");
			}
		}
	}
	
	
	public void PurchaseEventComplete( bool bSuccess, IAPItem PurchasedItem, eIAPReturnCode ErrorCode )
	{
		// The delegate is cleared and the view unlocked before anything else. A failed purchase
		// therefore also releases the lock and the handler.
		IAPManager.DelegatePurchaseCompleted = null;
		Helpers.LockView(false);
		
		FlurryWrapper.Log("GUI", "Event", new string[]{ "IAPComplete", bSuccess ? "Success":"Failure" } );
		
		// if successful, add paperclips
		if (bSuccess){
			if (PurchasedItem != null) {
				GoogleAnalytics.Client.SendEventHit("IAPSuccess", PurchasedItem.GameID, "Paperclips", PurchasedItem.Quantity);
				FlurryWrapper.Log("GUI", "Event", new string[]{ "BuyIAP", PurchasedItem.Quantity.ToString(), "Location", "ChangingRoom"} );
				
				// The quantity is cast to int before it is credited.
				int NumPaperclips = (int)PurchasedItem.Quantity;
				PlayerManager.AddPaperclips( NumPaperclips, true );
				
				if (SoundFXManager.instance != null) SoundFXManager.instance.PlaySound( "CashRegister" );
			}
		}
		else 
		{
			Debug.Log ("Paperclip IAP was unsuccessful");
		}
	}
	
	/// <summary>
	/// Follows the same sequence as OnPlayButtonPressed, but the camera transition leads to the
	/// main menu.
	/// </summary>
	public void OnHomeButtonPressed()
	{
		if(m_bGUILocked == true) return;
		
		if (SoundFXManager.instance != null) SoundFXManager.instance.PlaySound("BtnClick");
		
		// set the flag to say the button was pressed
		m_bButtonPressed = true;
		m_ButtonIndex = eButton.Play;
		
		PlayerManager.RestoreWornItemsList();
		if (m_bBoughtOutfit) {
			PlayerManager.NumOutfitsWorn = 1;
		}
		if (m_bBoughtBoard) {
			PlayerManager.NumBoardsWorn = 1;
		}
		PlayerManager.UpdateAchievements(eGameStage.NULL);
		PlayerManager.SavePlayerData();
		
		PanelShopManager.instance.SetPanelActive(true);
		
		// play the close curtain anim
		StartCoroutine(CloseCurtain());
		
		// stop the music
		if(MusicManager.instance != null) MusicManager.instance.FadeMusicOut();
		
		// transition to the game:
		CameraMgr.instance.StartTransition( "ExitToMainMenu", CameraMgr.eTransitionType.FadeExit );
	}

	/// <summary>
	/// Not guarded by m_bGUILocked, so Escape from Update can leave while a swap is running. It
	/// also writes 0 to "ShopStartInChangingRoom" before the transition to the shop.
	/// </summary>
	public void OnBackButtonPressed()
	{
		if (SoundFXManager.instance != null) SoundFXManager.instance.PlaySound("BtnClick");

		// set the flag to say the button was pressed
		m_bButtonPressed = true;
		m_ButtonIndex = eButton.Back;
		
		PlayerManager.RestoreWornItemsList();
		
		// refresh board render tex if need be
		if (ShopBoardRenderTexture.instance != null) {
			ShopBoardRenderTexture.instance.Refresh();
		}
		
		if (m_bBoughtOutfit) {
			PlayerManager.NumOutfitsWorn = 1;
		}
		if (m_bBoughtBoard) {
			PlayerManager.NumBoardsWorn = 1;
		}
		PlayerManager.UpdateAchievements(eGameStage.NULL);
		PlayerManager.SavePlayerData();
		
		// refresh board render tex if need be
		if (ShopBoardRenderTexture.instance != null) {
			ShopBoardRenderTexture.instance.Refresh();
		}
		
		PanelShopManager.instance.SetPanelActive(true);
		
		// play the close curtain anim
		StartCoroutine(CloseCurtain());

		PlayerPrefsWrapper.SetInt( "ShopStartInChangingRoom", 0 );
		
		// transition to the game:
		CameraMgr.instance.StartTransition( "Shop", CameraMgr.eTransitionType.Fade );
	}
	
	
	/// <summary>
	/// Persists the character index so that the next Start, which reads
	/// "MainMenu_SelectedCharacter", reopens on this character.
	/// </summary>
	private void StoreSelectedCharacter()
	{
		int CharacterIdx = m_SelectedCharacterIndex;
		PlayerPrefsWrapper.SetInt( "MainMenu_SelectedCharacter", CharacterIdx );
	}
	
	
	//----------------------------------------------
	// Public Methods:
	//----------------------------------------------

	public void SetPanelActive( bool bActive )
	{
		SetPanelActive( bActive, true );
	}

	/// <summary>
	/// Opening the panel clears the pressed flag, unlocks the GUI and backs up the current worn
	/// items. The RestoreWornItemsList calls on exit and on page or character switches then return
	/// to this snapshot, or to a later one taken after a purchase.
	/// </summary>
	public void SetPanelActive( bool bActive, bool bOpenCurtain = true )
	{
		if (bActive)
		{
			// reset flag
			m_bButtonPressed = false;
			// Jump in:
			m_MainPanelObject.SetActive( true );
			m_PanelManager.BringIn("ChangingRoom");
			// Moves the panel to a fixed x position after BringIn.
			m_MainPanelObject.transform.position = new Vector3( -1500, 0, 0 );
			
			m_bGUILocked = false;
			// Open up the curtains:
			if (bOpenCurtain)
			{
				StartCoroutine( OpenCurtain() );
			}
			if (m_MirrorObj != null) m_MirrorObj.SetActive( true );
			
			PlayerManager.BackupWornItemsList();
		}
		else
		{
			// Jump Out:
			m_PanelManager.Dismiss();
		}
	}
	
	/// <summary>
	/// The sound plays first and the curtain animation starts 0.75 s later.
	/// </summary>
	IEnumerator OpenCurtain()
	{
		if (SoundFXManager.instance != null) SoundFXManager.instance.PlaySound( "CurtainOpenClose" );
		yield return new WaitForSeconds(0.75f);
		
		if (m_CurtainObject != null) m_CurtainObject.GetComponent<Animation>().Play("Curtain");
	}
	

	/// <summary>
	/// The curtain animation starts after 0.05 s and the sound after a further 0.2 s. Callers that
	/// wait 0.5 s therefore swap the model once the curtain is already moving.
	/// </summary>
	IEnumerator CloseCurtain()
	{
		yield return new WaitForSeconds(0.05f);
	
		if (m_CurtainObject != null) m_CurtainObject.GetComponent<Animation>().Play("Curtain");

		yield return new WaitForSeconds(0.2f);
		if (SoundFXManager.instance != null) SoundFXManager.instance.PlaySound( "CurtainOpenClose" );
	}
	

	//----------------------------------------------
	// Monobehaviour Methods:
	//----------------------------------------------
	void OnEnable()
	{
		// Skips the first enable, which happens before Start. Later re-enables rebuild everything
		// from saved data.
		if (m_bInitialised)
		{
			Start();
		}
	}

	void Start () 
	{
		m_bInitialised = true;
		// The page is set first, since SetupCharacter picks the worn item from its list.
		SetSelectedPage(ePage.Outfits);
		// Reads the saved index, which SetupCharacter clamps into range.
		SetupCharacter(PlayerPrefsWrapper.GetInt("MainMenu_SelectedCharacter"));
		
		if(m_CurtainObject == null)
		{
			m_CurtainObject = GameObject.Find("pfbCurtain");
		}
		
		// Needs m_SelectedCharacterInfo, which SetupCharacter has just set, and builds both lists
		// from scratch.
		SetupGUI(true, true);
		CharacterSkinner.UpdateSkin(m_SelectedCharacterObj, m_SelectedCharacterInfo.id);
	}
	
	/// <summary>
	/// Clamps the index, for example -3 becomes 0 and 7 with five characters becomes 4. It then
	/// replaces the model at the room position and chooses the selected item from what is worn.
	/// </summary>
	private void SetupCharacter(int Index)
	{
		// Sort out the character index:
		int CharacterIdx = Index;
		if( CharacterIdx < 0 )
		{
			CharacterIdx = 0;
		}
		if( CharacterIdx >= CharacterManager.instance.characters.Length )
		{
			CharacterIdx = CharacterManager.instance.characters.Length -1;
		}
		
		m_SelectedCharacterIndex = CharacterIdx;
		m_SelectedCharacterInfo = CharacterManager.instance.characters[CharacterIdx];
		if(m_SelectedCharacterObj != null)
		{
			GameObject.Destroy(m_SelectedCharacterObj);
			m_SelectedCharacterObj = null;
		}
		
		// if we're trying to load a locked character we have to reset back to the saved version otherwise it could crash
		ShopItemData CharacterItemData = GetCharacterItem(m_SelectedCharacterInfo.id);
		// Only an owned character is saved as the preferred one. A locked character can be viewed,
		// but the saved choice stays on the last owned one.
		if (CharacterItemData != null && PlayerManager.GetShopItemState(CharacterItemData.id) == eItemState.OWNED)
		{
			StoreSelectedCharacter();
		}
		
		// Must be -1 before the search below, because that search only runs while the index is
		// still -1.
		m_SelectedItemIndex = -1;
		SetSelectedItemFromWornItems();
		// The new model is created after the old one is destroyed. Its anim controller is switched
		// to the ChangingRoom mode straight away.
		m_SelectedCharacterObj = (GameObject)Instantiate( m_SelectedCharacterInfo.pfbMenu, m_RoomCharacterPosition.transform.position, m_RoomCharacterPosition.transform.rotation );
		MainMenuCharacterAnimController AnimController = m_SelectedCharacterObj.GetComponent(typeof(MainMenuCharacterAnimController )) as MainMenuCharacterAnimController;
		AnimController.SetCharacterAnimMode( MainMenuCharacterAnimController.eCharacterAnimMode.ChangingRoom );
	}
	
	/// <summary>
	/// Picks the first item, in list order, whose id appears in the worn list. For example, if
	/// items 2 and 4 are both worn, index 2 wins. If nothing matches or the worn list is null, the
	/// index stays as the caller left it.
	/// </summary>
	private void SetSelectedItemFromWornItems()
	{
		List<string> WornItems = PlayerManager.GetWornItems(m_SelectedCharacterInfo.id);
		if (WornItems != null)  
		{
			List<ShopItemData> ItemList = ShopItemsManager.GetItemsByCharacter(m_SelectedCharacterInfo.id, m_SelectedPage.ToString());
			for (int i = 0; i < ItemList.Count && m_SelectedItemIndex == -1; ++i)
			{
				foreach (string s in WornItems)
				{
					if (ItemList[i].id == s)
					{
						m_SelectedItemIndex = i;
						break;
					}
				}
			}
		}
	}
	
	
	/// <summary>
	/// The selected tab is given local z 3.3 and the other tab 4.3. Its radio button is also set,
	/// so the visuals and m_SelectedPage agree.
	/// </summary>
	private void SetSelectedPage(ePage NewPage)
	{
		m_SelectedPage = NewPage;
		switch(m_SelectedPage)
		{
		case ePage.Boards:
			{
				Vector3 VPos = m_radioPageBoards.transform.localPosition;
				VPos.z = 3.3f;
				m_radioPageBoards.transform.localPosition = VPos;
				
				VPos = m_radioPageOutfits.transform.localPosition;
				VPos.z = 4.3f;
				m_radioPageOutfits.transform.localPosition = VPos;
				
				(m_radioPageBoards.GetComponent(typeof(UIRadioBtn)) as UIRadioBtn).Value = true;
			}
			break;
			
		case ePage.Outfits:
			{
				Vector3 VPos = m_radioPageBoards.transform.localPosition;
				VPos.z = 4.3f;
				m_radioPageBoards.transform.localPosition = VPos;
				
				VPos = m_radioPageOutfits.transform.localPosition;
				VPos.z = 3.3f;
				m_radioPageOutfits.transform.localPosition = VPos;
				
				(m_radioPageOutfits.GetComponent(typeof(UIRadioBtn)) as UIRadioBtn).Value = true;
			}
			break;
		}
	}
	
	/// <summary>
	/// Analytics are logged before the lock check, so they also record presses ignored while
	/// locked. Reselecting the current page does nothing.
	/// </summary>
	private void OnPageOutfitsPressed()
	{
		GoogleAnalytics.Client.SendScreenHit("ChangingRoom-ViewOutfits");		
		FlurryWrapper.Log("GUI", "ChangingRoom", new string[]{"Action", "ViewOutfits"} );		

		if(m_bGUILocked) return;
		
		if(m_SelectedPage == ePage.Outfits)
		{
			return;
		}
		
		if (SoundFXManager.instance != null) SoundFXManager.instance.PlaySound( "BtnSingleClick" );
		
		// when switching between outfits/boards, restore to the list of items that are worn (from save data or last time switched between O and B?)
		PlayerManager.RestoreWornItemsList();
		
		SetSelectedPage(ePage.Outfits);
		m_SelectedItemIndex = -1;
		SetSelectedItemFromWornItems();
		// Keeps the character list and its scroll position, but rebuilds the item list, because
		// the page now lists other items.
		SetupGUI(false, true);
		CharacterSkinner.UpdateSkin( m_SelectedCharacterObj, m_SelectedCharacterInfo.id );
	}
	
	/// <summary>
	/// Mirrors OnPageOutfitsPressed for the boards page.
	/// </summary>
	private void OnPageBoardsPressed()
	{
		GoogleAnalytics.Client.SendScreenHit("ChangingRoom-ViewBoards");
		FlurryWrapper.Log("GUI", "ChangingRoom", new string[]{"Action", "ViewBoards"} );		

		if(m_bGUILocked) return;
		if(m_SelectedPage == ePage.Boards)
		{
			return;
		}
		
		if (SoundFXManager.instance != null) SoundFXManager.instance.PlaySound( "BtnSingleClick" );
		
		// when switching between outfits/boards, restore to the list of items that are worn (from save data or last time switched between O and B?)
		PlayerManager.RestoreWornItemsList();
		
		SetSelectedPage(ePage.Boards);
		m_SelectedItemIndex = -1;
		SetSelectedItemFromWornItems();
		SetupGUI(false, true);
		CharacterSkinner.UpdateSkin( m_SelectedCharacterObj, m_SelectedCharacterInfo.id );
	}
	
	/// <summary>
	/// Reselecting the current character is ignored. Otherwise the swap runs in UpdateCharacter
	/// behind the curtain.
	/// </summary>
	private void OnCharacterButtonPressed( int Idx )
	{
		FlurryWrapper.Log("GUI", "ChangingRoom", new string[]{"Action", "ChangeCharacter"} );		

		if(m_bGUILocked) return;
		if(Idx == m_SelectedCharacterIndex)
		{
			return;
		}
		
		if (SoundFXManager.instance != null) SoundFXManager.instance.PlaySound( "BtnSingleClick" );
		
		// when switching between characters, restore to the list of items that are worn (from save data or last time switched between characters?)
		PlayerManager.RestoreWornItemsList();

		StartCoroutine( UpdateCharacter(Idx) );
	}
	
	/// <summary>
	/// Try-on: the item is worn even when it is locked, so the player can preview it. Only owned
	/// items are backed up and saved, so a locked item is undone by the next RestoreWornItemsList.
	/// </summary>
	private void OnItemButtonPressed( int Idx )
	{
		FlurryWrapper.Log("GUI", "ChangingRoom", new string[]{"Action", "ChangeItem"} );		

		if(m_bGUILocked) return;
		
		if (SoundFXManager.instance != null) SoundFXManager.instance.PlaySound( "BtnSingleClick" );
		
		// find the character data as it could have changed
		ShopItemData CharacterItemData = GetCharacterItem(m_SelectedCharacterInfo.id);
		if (CharacterItemData == null) 
		{
			return;
		}
		
		// The early return stops a repeat click from replaying the skin swap. The index is stored
		// before SetupGUI so the new button is drawn as active.
		if (Idx == m_SelectedItemIndex) return;	
		m_SelectedItemIndex = Idx;
		SetupGUI(false, false); // button states
		
		// Bounds are checked after the GUI refresh. An out-of-range index still updates the
		// highlight but wears nothing.
		List<ShopItemData> ItemList = ShopItemsManager.GetItemsByCharacter(m_SelectedCharacterInfo.id, m_SelectedPage.ToString());
		if ( m_SelectedItemIndex < 0 ) return;
		if (m_SelectedItemIndex >= ItemList.Count ) return;
		
		ShopItemData ItemData = ItemList[m_SelectedItemIndex];
		PlayerManager.WearItem(m_SelectedCharacterInfo.id, ItemData.id, false);
		
		// paired category
		if (!string.IsNullOrEmpty(ItemData.pairedItem)) 
		{
			Debug.Log (ItemData.pairedItem);
			// A paired item is worn together with the chosen one, under the same character.
			PlayerManager.WearItem(m_SelectedCharacterInfo.id, ItemData.pairedItem, false);
		}
		
		// if it got bought, save instantly
		if (PlayerManager.GetShopItemState(ItemData.id) == eItemState.OWNED)
		{
			PlayerManager.BackupWornItemsList();
			PlayerManager.SavePlayerData();
		}
		StartCoroutine( UpdateSkin(m_SelectedCharacterInfo.id, ItemData.category) );
	}
	
	/// <summary>
	/// If the character is not owned, the popup offers the character. Otherwise it offers the
	/// selected item, and only when a valid item is selected.
	/// </summary>
	private void OnBuyButtonPressed()
	{
		if(m_bGUILocked) return;
		
		ShopItemData CharacterItemData = GetCharacterItem(m_SelectedCharacterInfo.id);
		if (CharacterItemData == null) 
		{
			return;
		}
		
		if (SoundFXManager.instance != null) SoundFXManager.instance.PlaySound( "BtnSingleClick" );
		
		// outfit/board
		if(PlayerManager.GetShopItemState(CharacterItemData.id) == eItemState.OWNED)
		{
			List<ShopItemData> ItemList = ShopItemsManager.GetItemsByCharacter(m_SelectedCharacterInfo.id, m_SelectedPage.ToString());
			if ( m_SelectedItemIndex < 0 ) return;
			if (m_SelectedItemIndex >= ItemList.Count) return;
			ShopItemData ItemData = ItemList[m_SelectedItemIndex];

			// Subscribes to a static event. The completion handler unsubscribes itself on both
			// success and failure, so each press adds one handler for one completion.
			PopupBuyItem.BuyItemComplete += OnBuyOutfitBoardItemComplete;
			PopupBuyItem.instance.Activate(ItemData.category, ItemData.id, ItemData.costInGame);
		}
		// character
		else
		{
			FlurryWrapper.Log("GUI", "ChangingRoom", new string[]{"Action", "BuyItem", "Character", m_SelectedCharacterInfo.id.ToString()} );		

			PopupBuyItem.BuyItemComplete += OnBuyCharacterComplete;
			PopupBuyItem.instance.Activate(CharacterItemData.category, CharacterItemData.id, CharacterItemData.costInGame);
		}
	}
	
	/// <summary>
	/// On success, marks the character bought, saves and redraws the buttons. The model and
	/// selection stay unchanged.
	/// </summary>
	public void OnBuyCharacterComplete(string ItemID, int ItemPrice, bool bSuccess)
	{
		PopupBuyItem.BuyItemComplete -= OnBuyCharacterComplete;
		if (bSuccess)
		{
			GoogleAnalytics.Client.SendEventHit("ChangingRoom-BuyCharacter", ItemID, "Price", ItemPrice);
			
			if (SoundFXManager.instance != null) SoundFXManager.instance.PlaySound( "CashRegister" );
			
			// set the purchased state
			PlayerManager.ShopItemPurchased(ItemID, ItemPrice);
			PlayerManager.SavePlayerData();
			
			// refresh the button states
			SetupGUI(false, false);
		}
	}
	
	/// <summary>
	/// On success, buys and wears the item and its paired item, at no cost for the paired one.
	/// Boards also unlock their similar items for free, and the worn list is backed up so that
	/// exits keep the purchase.
	/// </summary>
	public void OnBuyOutfitBoardItemComplete(string ItemID, int ItemPrice, bool bSuccess)
	{
		PopupBuyItem.BuyItemComplete -= OnBuyOutfitBoardItemComplete;
		if (bSuccess)
		{
			GoogleAnalytics.Client.SendEventHit("ChangingRoom-BuyItem", ItemID, "Price", ItemPrice);
			
			if (SoundFXManager.instance != null) SoundFXManager.instance.PlaySound( "CashRegister" );
			
			// set the purchased state
			ShopItemData ShopItem = ShopItemsManager.GetShopItem(ItemID);
			
			string PriceRange = "NULL";
			// Buckets are inclusive on the upper bound: 300 gives "<300", 600 gives "301-600" and
			// 1501 gives ">1500".
			if (ShopItem.costInGame <= 300) PriceRange = "<300";
			else if (ShopItem.costInGame <= 600) PriceRange = "301-600";
			else if (ShopItem.costInGame <= 850) PriceRange = "601-850";
			else if (ShopItem.costInGame <= 1500) PriceRange = "851-1500";
			else PriceRange = ">1500";
			FlurryWrapper.Log("GUI", "ChangingRoom", new string[]{"Action", "BuyItem", "Character", m_SelectedCharacterInfo.id.ToString(), "Item", ShopItem.id, "PriceRange", PriceRange} );		
			
			
			PlayerManager.ShopItemPurchased(ShopItem.id, ShopItem.costInGame);
			PlayerManager.WearItem(m_SelectedCharacterInfo.id, ShopItem.id);
			if (!string.IsNullOrEmpty(ShopItem.pairedItem)) 
			{
				PlayerManager.ShopItemPurchased(ShopItem.pairedItem, 0); // no cost on second item
				PlayerManager.WearItem(m_SelectedCharacterInfo.id, ShopItem.pairedItem);
			}
			if (ShopItem.category == "Boards") 
			{
				m_bBoughtBoard = true;
				
				// update any 'spreadsheet similar' items as well
				List<ShopItemData> SimilarList = ShopItemsManager.GetSimilarItems(ItemID, ShopItem.guiTexture2D);
				for (int i = 0; i < SimilarList.Count; ++ i)
				{
					PlayerManager.ShopItemPurchased(SimilarList[i].id, 0); // no cost on similar item
				}
				
			}
			else 
			{
				m_bBoughtOutfit = true;
			}
			// backup since we bought a new item
			PlayerManager.BackupWornItemsList();
			PlayerManager.SavePlayerData();
			
			// refresh the button states
			SetupGUI(false, false);
			StartCoroutine( UpdateSkin(m_SelectedCharacterInfo.id, ShopItem.category) );
		}
	}
	
	/// <summary>
	/// Redraws both scroll lists and the buy or purchased buttons from current ownership. With a
	/// rebuild flag set to false, the existing entries are reused by index, so that list must
	/// already have been built with the same count.
	/// </summary>
	private void SetupGUI(bool bRebuildCharacterList = true, bool bRebuildItemList = true)
	{
		// text
		m_txtSelectedCharName.Text = TextManager.GetText("CHAR_NAME_"+m_SelectedCharacterInfo.id) ;
		int CharacterIndexInPanel = 0;
		
		// buy/purchased
		m_btnBuy.SetActive(false);
		m_btnPurchased.SetActive(true);
		// Set when the selected character is locked. The item loop then leaves the Buy button on
		// the character offer.
		bool bLockedChar = false; // of selected character's state from update in world loop
		
		// scrollable char list
		if (bRebuildCharacterList)
		{
			m_scrollListChars.ClearList();
		}
			
		UIListItemContainer container = null;

		m_sprDiscount.SetActive(false);
		for(int Idx = 0; Idx < CharacterManager.instance.characters.Length; ++Idx)
		{
			CharacterManager.Character Char = CharacterManager.instance.characters[Idx];
			ShopItemData CharacterItemData = GetCharacterItem(Char.id);
			// Characters that have no shop entry are logged and get no list entry.
			if (CharacterItemData == null) 
			{
				Debug.Log ("Missing character info in spreadsheet: " + Char.id );
				continue;
			}
			bool bLocked = true;
			if (PlayerManager.GetShopItemState(CharacterItemData.id) == eItemState.OWNED)
			{
				bLocked = false;
			}
			else 
			{
				bLocked = true;
			}
			
			if (bRebuildCharacterList)
			{
				// NOTE: don't re-make the item if we're just updating it only (rebuild=false) because it lets us maintain scrolling postition
				container = (UIListItemContainer)m_scrollListChars.CreateItem(m_pfbScrollItem);
			}
			else 
			{
				container = (UIListItemContainer)m_scrollListChars.GetItem(Idx);
			}
			
			Texture2D NewTex = GetShopCharacterTexture(Char.id, false);
			Texture2D NewTexA = GetShopCharacterTexture(Char.id, true);
			
			// FIX: setActive(true) when setting textures so we don't get issues if scroll list setup is already done
			bool bWasActive = container.transform.gameObject.activeInHierarchy; // no idea why sometimes the gameobj is disabled(?) but this is the fix for now
			container.transform.gameObject.SetActive(true);
			ScrollItemShopItem[] Scripts = container.GetComponentsInChildren<ScrollItemShopItem>();
			foreach (ScrollItemShopItem Script in Scripts)
			{
				Script.SetTextures(NewTex, NewTexA);
				Script.SetCallback(this, "OnCharacterButtonPressed", Idx);
				
				if (Char.id == m_SelectedCharacterInfo.id)
				{
					// The selected character's entry is drawn as active, and its index is kept so
					// that a full rebuild can scroll to it.
					Script.SetActiveState(true, bLocked, CharacterItemData.newItem, CharacterItemData.discount);
					CharacterIndexInPanel = Idx;
					if (bLocked)
					{
						// buy
						m_btnBuy.SetActive(true);
						m_btnPurchased.SetActive(false);

						string Category = TextManager.GetText("SHOPITEM_CHARACTER");
						int Price = CharacterItemData.costInGame;
												
						if (CharacterItemData.discount > 0) 
						{
							m_sprDiscount.SetActive(true);
							// For example, a discount of 20 shows as "-20%". The discount sprite
							// was hidden before the loop, so it shows only when an offer has a
							// discount.
							m_txtDiscount.Text = "-" + CharacterItemData.discount.ToString() + "%";
						}
						// The price uses the "#,##0" format, for example 12500 shows as "12,500".
						m_txtBuy.Text = Category + "\n" + TextManager.GetText("SHOPITEM_UNLOCK") + " " + Price.ToString("#,##0");
						bLockedChar = true;
						
						// Russian text gets a fixed character size of 50.
						if (PreHelpers.GetLanguageCode() == "ru") {
							m_txtBuy.SetCharacterSize(50);
						}
						
					}
				}
				else
				{
					Script.SetActiveState(false, bLocked, CharacterItemData.newItem, CharacterItemData.discount);
				}
			}
			// Texture, callback and state are applied while the entry is forced active. The
			// entry's earlier active state is then put back.
			container.transform.gameObject.SetActive(bWasActive);
		}
		if (bRebuildCharacterList)
		{
			m_scrollListChars.ScrollToItem(CharacterIndexInPanel, 0 );	
		}
		
		// scrollable item list
		if (bRebuildItemList)
		{
			m_scrollListItems.ClearList();
		}
		m_txtSelectedItemName.Text = string.Empty;
		List<ShopItemData> ItemList = ShopItemsManager.GetItemsByCharacter(m_SelectedCharacterInfo.id, m_SelectedPage.ToString());
		// With no items in this category, neither Buy nor Purchased shows for items. The character
		// Buy button set above can still show.
		if (ItemList.Count == 0)
		{
			m_btnPurchased.SetActive(false);
		}
		for(int Idx = 0; Idx < ItemList.Count; ++Idx)
		{
			ShopItemData ItemData = ItemList[Idx];
			
			bool bLocked = true;
			if (PlayerManager.GetShopItemState(ItemData.id) == eItemState.OWNED)
			{
				bLocked = false;
			}
			else 
			{
				bLocked = true;
			}
			
			if (bRebuildItemList)
			{
				container = (UIListItemContainer)m_scrollListItems.CreateItem(m_pfbScrollItem);
			}
			else 
			{
				container = (UIListItemContainer)m_scrollListItems.GetItem(Idx);
			}
			
			
			Texture2D NewTex = GetShopItemTexture(ItemData.character, ItemData.category, ItemData.guiTexture2D, false);
			Texture2D NewTexA = GetShopItemTexture(ItemData.character, ItemData.category, ItemData.guiTexture2D, true);
			
			// FIX: setActive(true) when setting textures so we don't get issues if scroll list setup is already done
			bool bWasActive = container.transform.gameObject.activeInHierarchy; // no idea why sometimes the gameobj is disabled(?) but this is the fix for now
			container.transform.gameObject.SetActive(true);
			
			ScrollItemShopItem[] Scripts = container.GetComponentsInChildren<ScrollItemShopItem>();
			foreach (ScrollItemShopItem Script in Scripts)
			{
				Script.SetTextures(NewTex, NewTexA);
				// The callback passes the list index, which OnItemButtonPressed compares with
				// m_SelectedItemIndex.
				Script.SetCallback(this, "OnItemButtonPressed", Idx);
				
				if (Idx == m_SelectedItemIndex)
				{
					Script.SetActiveState(true, bLocked, ItemData.newItem, ItemData.discount);
					// A locked item offers Buy only when the character is owned.
					if (bLocked && !bLockedChar)
					{
						// buy
						
						m_btnBuy.SetActive(true);
						m_btnPurchased.SetActive(false);
						
						string Category = string.Empty;
						switch(ItemData.category)
						{
						case "Outfits":
							Category = TextManager.GetText("SHOPITEM_OUTFIT");
							break;
						case "Boards":
							Category = TextManager.GetText("SHOPITEM_BOARD");
							break;
						}
						if (ItemData.discount > 0) 
						{
							m_sprDiscount.SetActive(true);
							m_txtDiscount.Text = "-" + ItemData.discount.ToString() + "%";
						}
						m_txtBuy.Text = Category + "\n" + TextManager.GetText("SHOPITEM_UNLOCK") + " " + ItemData.costInGame.ToString("#,##0");;
						
						if (PreHelpers.GetLanguageCode() == "ru") {
							m_txtBuy.SetCharacterSize(50);
						}
						
					}
				}
				else
				{
					Script.SetActiveState(false, bLocked, ItemData.newItem, ItemData.discount);
				}
			}
			container.transform.gameObject.SetActive(bWasActive);
		}
	}
	
	
	/// <summary>
	/// Escape acts as Back. The paperclip count is redrawn every frame, so purchases show without
	/// an explicit refresh.
	/// </summary>
	void Update () 
	{
		// handle back command
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnBackButtonPressed();
		}
		
		m_txtPaperclips.Text = PlayerManager.GetPaperclips().ToString("#,##0");
		
		
		// Debug builds only: pressing S adds 2000 paperclips.
		if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.S))
		{
			PlayerManager.AddPaperclips(2000);
		}
	}
	
	//----------------------------------------------
	// Coroutines
	//----------------------------------------------
	IEnumerator UpdateCharacter( int CharacterIdx )
	{
		// lock gui until we're done
		m_bGUILocked = true;
		StartCoroutine( CloseCurtain() );
		yield return new WaitForSeconds(0.5f);

		m_SelectedItemIndex = 0;
		// SetupCharacter resets the item index to -1 and picks it again from the worn list.
		SetupCharacter( CharacterIdx );
		SetupGUI(false, true); // not rebuilding the scroll list, just updating the active states
		CharacterSkinner.UpdateSkin( m_SelectedCharacterObj, m_SelectedCharacterInfo.id );

		yield return new WaitForSeconds(0.5f);
		
		// Random.Range with int arguments excludes the upper bound, so the suffix is 0 to 3. For
		// example, a roll of 2 plays the character id followed by "2".
		int SoundIdx = Random.Range(0,4);
		if (SoundFXManager.instance != null) SoundFXManager.instance.PlaySound(m_SelectedCharacterInfo.id.ToString()+SoundIdx.ToString());
		yield return new WaitForSeconds(0.2f);
		
		// done
		m_bGUILocked = false;
	}
	
	/// <summary>
	/// Uses the same lock and curtain timing as UpdateCharacter, but keeps the model and only
	/// reapplies its skin. Category selects custom animation 1 for boards and 2 for outfits. Any
	/// other category plays no animation.
	/// </summary>
	IEnumerator UpdateSkin(eCharacter CharID, string Category)
	{
		// lock gui until we're done
		m_bGUILocked = true;
		StartCoroutine( CloseCurtain() );
		yield return new WaitForSeconds(0.5f);
		
		CharacterSkinner.UpdateSkin( m_SelectedCharacterObj, m_SelectedCharacterInfo.id );
		
		yield return new WaitForSeconds(0.5f);
		
		int SoundIdx = Random.Range(0,4);
		if (SoundFXManager.instance != null) SoundFXManager.instance.PlaySound(CharID.ToString()+SoundIdx.ToString());
		
		// play use it anim
		MainMenuCharacterAnimController AnimCmp = m_SelectedCharacterObj.GetComponent(typeof(MainMenuCharacterAnimController )) as MainMenuCharacterAnimController;
		if (Category == "Boards") 
		{
			AnimCmp.PlayCustomChangingRoomAnim( 1 );
		}
		else if (Category == "Outfits")
		{
			AnimCmp.PlayCustomChangingRoomAnim( 2 );
		}
		yield return new WaitForSeconds(0.2f);
		
		// done
		m_bGUILocked = false;
	}

	//----------------------------------------------
	// Private Methods:
	//----------------------------------------------
	private Texture2D GetShopCharacterTexture(eCharacter Character, bool bActive)
	{
		// For example, a character value C with bActive set loads "Skins/C/Icon_GUI_Active".
		// Resources.Load returns null when no texture exists at the path.
		string BasePath = "Skins/" + Character.ToString();
		string TexturePath = BasePath + (bActive ? "/Icon_GUI_Active":"/Icon_GUI");
		Texture2D TheTexture = Resources.Load( TexturePath, typeof(Texture2D)) as Texture2D;
		return TheTexture;
	}
	
	/// <summary>
	/// Normally builds "Skins/&lt;character&gt;/&lt;category&gt;/&lt;name&gt;", with "_Active"
	/// added for the active state.
	/// </summary>
	private Texture2D GetShopItemTexture(eCharacter Character, string Category, string TexName, bool bActive)
	{
		string BasePath = "Skins/" + Character.ToString() + "/" + Category;
		string TexturePath = BasePath + "/" + TexName + (bActive ? "_Active":string.Empty);
		
		// For shared board textures, the first ten characters (the length of "SHOPBOARDS") are
		// dropped and the rest is appended to "Skins/SHOPBOARDS". For example, "SHOPBOARDS_07"
		// becomes "Skins/SHOPBOARDS_07".
		if(TexName.Contains("SHOPBOARDS"))
		{
			BasePath = "Skins/SHOPBOARDS";
			BasePath += TexName.Substring(10, TexName.Length-10);
			TexturePath = BasePath + (bActive ? "_Active":string.Empty);
		}
		Texture2D TheTexture = Resources.Load( TexturePath, typeof(Texture2D)) as Texture2D;
		return TheTexture;
	}
	
	/// <summary>
	/// The shop entry for a character. Callers treat null as a character with no shop data and skip
	/// or abort.
	/// </summary>
	private ShopItemData GetCharacterItem( eCharacter ID )
	{
		ShopItemData ItemData = ShopItemsManager.GetShopCharacterItem(ID);
		return ItemData;
	}
}
