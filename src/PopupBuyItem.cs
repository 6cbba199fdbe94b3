/*
 * A buy-or-sell confirmation popup. Activate and ActivateSell both go through Show, which stores
 * the item and price, shows the matching sprite and the price, and turns on the popup's camera and
 * GUI. Confirm, cancel and an outside tap all end in Hide, which plays a click, turns both off and
 * raises the static BuyItemComplete with the stored item, price and outcome. Selling always
 * reports success.
 */
using UnityEngine;
using System;

public class PopupBuyItem : MonoBehaviour
{
	#region Singleton
	public static PopupBuyItem instance = null;
	#endregion
	
	#region Events
	public static event Action<string, int, bool> BuyItemComplete;
	#endregion
	
	#region Public editor set variables
	public Camera renderCamera;
	public GameObject sprBuy;
	public GameObject sprSell;
	public SpriteText txtPrice;
	#endregion
	
	#region Private variables
	private GameObject guiElements;
	private string itemID;
	private int itemPrice;
	private bool isSelling;
	#endregion
	
	public void Activate(string Category, string ItemID, int ItemPrice)
	{
		Show(ItemID, ItemPrice, false);
	}
	
	public void ActivateSell(string ItemID, int ItemPrice)
	{
		Show(ItemID, ItemPrice, true);
	}
	
	private void Show(string ItemID, int ItemPrice, bool bSell)
	{
		itemID = ItemID;
		itemPrice = ItemPrice;
		isSelling = bSell;
		
		sprBuy.SetActive(!bSell);
		sprSell.SetActive(bSell);
		// Digits are grouped with the current culture's separator, so 12500 shows as "12,500" and
		// 0 shows as "0".
		txtPrice.Text = ItemPrice.ToString("#,##0");
		
		renderCamera.gameObject.SetActive(true);
		guiElements.SetActive(true);
	}
	
	private void Hide(bool bSuccess)
	{
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnSingleClick");
		}
		renderCamera.gameObject.SetActive(false);
		guiElements.SetActive(false);
		
		if(BuyItemComplete != null)
		{
			BuyItemComplete(itemID, itemPrice, bSuccess);
		}
	}
	
	#region Init
	private void Awake()
	{
		instance = this;
		
		guiElements = transform.FindChild("GuiElements").gameObject;
		if (null != guiElements)
		{
			guiElements.SetActive(false);
		}
	}
	
	private void OnDestroy()
	{
		// The event is static, so its subscribers would outlive this popup; clearing it drops all
		// of them, including handlers other objects added.
		BuyItemComplete = null;
	}
	#endregion
	
	#region Event handlers
	private void OnConfirmButtonPressed()
	{
		// A purchase goes through only when the paperclips cover it; the caller charges them.
		Hide(isSelling || PlayerManager.GetPaperclips() >= itemPrice);
	}
	
	private void OnCancelButtonPressed()
	{
		Hide(false);
	}
	
	private void OnTapOutsidePanelEvent()
	{
		Hide(false);
	}
	#endregion
}
