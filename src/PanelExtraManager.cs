/*
 * Drives the sticker album screen. SetPanelActive(true) brings in the "Stickers" panel and
 * rebuilds a scroll list of sticker rows from StickerItemsManager, showing each sticker as owned
 * or not according to PlayerManager. Duplicate stickers get a sell callback that opens
 * PopupBuyItem; a successful sale pays paperclips, removes the sticker and rebuilds the list.
 * While the panel is flagged active, Update counts time since activation, shows a one-time rewards
 * popup after 1.5 seconds, and from 2 seconds unlocks the shop reward for a newly owned reward
 * sticker. Back, by button or Escape, hands control to PanelShopManager and moves the camera to
 * "Shop".
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelExtraManager : MonoBehaviour
{
	public enum eButton
	{
		Back,
	};
	
	/// <summary>
	/// Set in Awake, so other panels reach the most recently awakened instance.
	/// </summary>
	public static PanelExtraManager instance;
	
	public GameObject		m_MainPanelObject;

	public Camera			m_RenderCamera;
	public UIPanelManager	m_PanelManager;

	public GameObject m_pfbStickerRowScrollItem;
	public UIScrollList m_ScrollList;
	public SpriteText m_txtPaperclips;
	
	/// <summary>
	/// Sticker ids in the order SetupScrollList visited them; the index passed to
	/// OnStickerButtonPressed points into this list.
	/// </summary>
	public List<string>		m_StickerIDList = new List<string>();

	private	bool	m_bButtonPressed;
	private	bool	m_bPanelActive;
	/// <summary>
	/// Seconds since SetPanelActive(true); it gates the rewards popup and reward unlocking in
	/// Update.
	/// </summary>
	private float	m_PanelActiveTimer;
	private	eButton	m_ButtonIndex;
	
	
	private void Awake()
	{
		instance = this;
		m_bPanelActive = false;
		m_PanelActiveTimer = 0.0f;
	}
	
	/// <summary>
	/// Together with WasButtonPressed and GetButtonPressed this forms a polling interface;
	/// SetPanelActive(true) also clears the pressed flag.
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
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnClick");
		}
		
		// Stops Update from running its timers and Escape handling once the panel is left.
		m_bPanelActive = false;
		m_PanelActiveTimer = 0.0f;
		PlayerManager.ClearStickerIsNewFlags(eStickerType.NORMAL);
		
		if(ShopBoardRenderTexture.instance != null)
		{
			ShopBoardRenderTexture.instance.Refresh();
		}
		
		// Undoes the orthographic sort mode set on entry in SetPanelActive.
		m_RenderCamera.transparencySortMode = TransparencySortMode.Perspective;
		
		m_bButtonPressed = true;
		m_ButtonIndex = eButton.Back;

		PanelShopManager.instance.SetPanelActive(true);
		CameraMgr.instance.StartTransition("Shop", CameraMgr.eTransitionType.MovementWithoutHeightCurve);
	}
	
	public void SetPanelActive(bool bActive)
	{
		if(bActive)
		{
			m_bButtonPressed = false;
			m_MainPanelObject.SetActive(true);
			m_PanelManager.BringIn("Stickers");
			m_bPanelActive = true;
			m_PanelActiveTimer = 0.0f;
			m_RenderCamera.transparencySortMode = TransparencySortMode.Orthographic;
			SetupScrollList();
		}
		else
		{
			m_PanelManager.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
		}
	}
	
	private void Start()
	{
	}

	private void SetupScrollList()
	{
		// The list is fully rebuilt on each call, so the id list is cleared with it to keep
		// indices aligned with callbacks.
		m_ScrollList.ClearList(true);
		
		m_StickerIDList.Clear();

		int numPages = StickerItemsManager.GetMaxPages();
		UIListItemContainer lastContainer = null;
		int listIndex = 0;
		for(int pageIndex=0; pageIndex < numPages; ++pageIndex)
		{
			int numRows = StickerItemsManager.GetMaxRows(eStickerType.NORMAL, pageIndex);
			for(int index=0; index < numRows; ++index)
			{
				List<StickerItemData> items = StickerItemsManager.GetItemsByRow(index, pageIndex, eStickerType.NORMAL);
				lastContainer = (UIListItemContainer)m_ScrollList.CreateItem(m_pfbStickerRowScrollItem);
				bool isActive = lastContainer.transform.gameObject.activeInHierarchy;
				// The row is activated before GetComponentsInChildren, which by default skips
				// components on inactive objects.
				lastContainer.transform.gameObject.SetActive(true);
				ScrollItemStickerItem[] scripts = lastContainer.GetComponentsInChildren<ScrollItemStickerItem>();
				foreach(ScrollItemStickerItem script in scripts)
				{
					foreach(StickerItemData itemData in items)
					{
						int quantity = 0;
						bool isNew = false;
						// Fills quantity and isNew through ref.
						bool isOwned = PlayerManager.IsStickerOwned(itemData.id, ref quantity, ref isNew);
						// Only one of the two textures is loaded: owned stickers get the "_Active"
						// image, others the plain one, and the other slot is null.
						Texture2D inactiveTexture = (isOwned) ? null : GetStickerTexture(itemData.guiTexture2D, false);
						Texture2D activeTexture = (isOwned == false) ? null : GetStickerTexture(itemData.guiTexture2D, true);
						script.SetTextures(itemData.column, inactiveTexture, activeTexture);
						script.SetActiveState(itemData.column, isOwned, quantity, isNew);

						// Only duplicates can be sold, so a sticker held once (quantity 1) gets no
						// callback.
						if(quantity > 1)
						{
							script.SetCallback(itemData.column, this, "OnStickerButtonPressed", listIndex);
						}
						
						m_StickerIDList.Add(itemData.id);
						
						// Advances once per id added, so listIndex always equals the position of
						// itemData.id in m_StickerIDList.
						listIndex++;
					}
				}
			}
		}
	}
	
	public void OnStickerButtonPressed(int StickerIndex)
	{
		string itemID = m_StickerIDList[StickerIndex];
		StickerItemData item = StickerItemsManager.GetItem(itemID);
		if(item == null)
		{
			Debug.Log("Invalid sticker item");
			return;
		}
		
		// OnSellItemComplete unsubscribes this handler, so each subscription is consumed by one
		// completed sale.
		PopupBuyItem.BuyItemComplete += OnSellItemComplete;
		PopupBuyItem.instance.ActivateSell(itemID, item.paperclipsValue);
	}

	public void OnSellItemComplete(string ItemID, int ItemPrice, bool bSuccess)
	{
		Debug.Log("Sell item complete: " + bSuccess + " for " + ItemID);
		
		PopupBuyItem.BuyItemComplete -= OnSellItemComplete;

		if(bSuccess)
		{
			if(SoundFXManager.instance != null)
			{
				SoundFXManager.instance.PlaySound("CashRegister");
			}

			PlayerManager.AddPaperclips(ItemPrice, true);
			PlayerManager.RemoveSticker(ItemID);
			
			// Rebuilds the rows so the lowered quantity, and a sell button that may no longer
			// apply, are shown.
			SetupScrollList();
		}
	}

	/// <summary>
	/// For example "abc" with bActive true loads "StickerItems/GUI/abc_Active" and with false
	/// "StickerItems/GUI/abc"; Resources.Load gives null when nothing is at that path.
	/// </summary>
	private Texture2D GetStickerTexture(string GuiTexture2D, bool bActive)
	{
		string basePath = "StickerItems/GUI/" + GuiTexture2D;
		string textureResourcePath = basePath + ((bActive)?"_Active":string.Empty);
		Texture2D loadedTexture = Resources.Load(textureResourcePath, typeof(Texture2D)) as Texture2D;
		return (loadedTexture);
	}

	private void Update()
	{
		if(m_bPanelActive == false)
		{
			return;
		}
		
		m_PanelActiveTimer += Time.deltaTime;
		
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			OnBackButtonPressed();
		}
		
		if(m_PanelActiveTimer > 2.0f)
		{
			// Runs every frame after 2 seconds, so a reward is unlocked as soon as no popup is
			// open.
			UpdateRewardStickers();
		}
		
		// The PlayerPrefs flag makes this popup appear only once across sessions.
		if(m_PanelActiveTimer > 1.5f && Helpers.ArePopupsActive() == false && PopupCollectRewards.instance != null && PlayerPrefsWrapper.GetInt("ShownCollectRewardsPopup",0) == 0)
		{
			PlayerPrefsWrapper.SetInt("ShownCollectRewardsPopup",1);
			PopupCollectRewards.instance.Show();
		}

		// "#,##0" groups thousands, so 12345 shows as "12,345".
		m_txtPaperclips.Text = PlayerManager.GetPaperclips().ToString("#,##0");
	}
	
	public void OnInfoButtonPressed()
	{
		if(Helpers.ArePopupsActive() == false && PopupCollectRewards.instance != null)
		{
			PopupCollectRewards.instance.Show();
		}
	}
	
	/// <summary>
	/// Walks every page's reward slots from the last row down to index -1 and unlocks the first
	/// reward sticker that is owned and still flagged new, then saves and returns, so at most one
	/// unlock popup starts per call. While another popup is open the sticker keeps its new flag and
	/// is retried on a later frame.
	/// </summary>
	private void UpdateRewardStickers()
	{
		int quantity = 0;
		bool isNew = false;

		int numPages = StickerItemsManager.GetMaxPages();
		for(int pageIndex=0; pageIndex < numPages; ++pageIndex)
		{
			int numRows = StickerItemsManager.GetMaxRows(eStickerType.NORMAL, pageIndex);
			for(int index=numRows-1; index >= -1; --index)
			{
				StickerItemData itemData = StickerItemsManager.GetRewardItem(index, pageIndex);
				bool isOwned = PlayerManager.IsStickerOwned(itemData.id, ref quantity, ref isNew);
				if(isOwned)
				{
					if(isNew)
					{
						if(Helpers.ArePopupsActive() == false && PopupUnlockSticker.instance != null)
						{
							// Clearing the flag first keeps the next frame from granting the same
							// reward again.
							PlayerManager.SetStickerIsNew(itemData.id, false);
							PlayerManager.ShopItemPurchased(itemData.rewardItem, 0, false);
							
							ShopItemData item = ShopItemsManager.GetShopItem(itemData.rewardItem);
							if(item != null)
							{
								// A paired item is granted for free alongside the reward.
								if(string.IsNullOrEmpty(item.pairedItem) == false)
								{
									PlayerManager.ShopItemPurchased(item.pairedItem, 0, false);
								}

                                // For boards, every item GetSimilarItems returns for the same GUI
                                // texture is granted as well.
                                if(item.category == "Boards")
                                {
                                    List<ShopItemData> siblingItems = ShopItemsManager.GetSimilarItems(itemData.rewardItem, item.guiTexture2D);
                                    foreach(ShopItemData sibling in siblingItems)
                                    {
                                        Debug.Log("Similar item:"+sibling.id);
                                        PlayerManager.ShopItemPurchased(sibling.id, 0, false);
                                    }
                                }

								PopupUnlockSticker.instance.Show(item.character, item.category, item.texture2D);
							}
							PlayerManager.SavePlayerData();
							return;
						}
					}
				}
			}
		}
	}
}
