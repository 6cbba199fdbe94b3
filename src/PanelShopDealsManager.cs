/*
 * Runs the in-app purchase screen for paperclip packs. Each of the four buttons calls
 * OnBuyPaperclips, which locks the view, registers PurchaseEventComplete as the IAPManager
 * callback and requests product "paperclips" plus the button index. The callback unlocks the view,
 * logs the result, credits the purchased quantity on success and refreshes the shop board either
 * way. The IAP button objects are shown only while the panel is active; Back or Escape returns to
 * the shop panel and its camera view.
 */
using UnityEngine;

public class PanelShopDealsManager : MonoBehaviour
{
	public enum eButton
	{
		Back,
	};
	
	public static PanelShopDealsManager instance;
	
	public GameObject		m_MainPanelObject;

	public UIPanelManager	m_PanelManager;
	
	public GameObject[]		m_IAPButtons;

	private	bool			m_bButtonPressed;
	private	bool			m_bPanelActive;
	private	eButton			m_ButtonIndex;
	
	
	private void Awake()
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

	/// <summary>
	/// For example index 2 requests "paperclips2". If IAPManager.instance is null, only the click
	/// sound plays and the view is not locked.
	/// </summary>
	private void OnBuyPaperclips(int PaperclipsIndex)
	{
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnClick");
		}
		
		if(IAPManager.instance != null)
		{
			Helpers.LockView(true);
			// A plain assignment, not +=, so this replaces any earlier callback;
			// PurchaseEventComplete clears it again.
			IAPManager.DelegatePurchaseCompleted = new IAPManager.IAPManagerPurchaseEventDelegate(PurchaseEventComplete);
			IAPManager.instance.PurchaseProduct("paperclips"+PaperclipsIndex);
		}
	}
	
	public void OnPaperclipsButton0()
	{
		OnBuyPaperclips(0);
	}
	
	public void OnPaperclipsButton1()
	{
		OnBuyPaperclips(1);
	}
	
	public void OnPaperclipsButton2()
	{
		OnBuyPaperclips(2);
	}
	
	public void OnPaperclipsButton3()
	{
		OnBuyPaperclips(3);
	}

	public void PurchaseEventComplete (bool bSuccess, IAPItem PurchasedItem, eIAPReturnCode ErrorCode)
	{
		IAPManager.DelegatePurchaseCompleted = null;
		// Releases the lock taken in OnBuyPaperclips, whatever the outcome.
		Helpers.LockView(false);
		
		FlurryWrapper.Log("GUI","Event",new string[]{"IAPComplete",(bSuccess)?"Success":"Failure"});
		
		if(bSuccess)
		{
			if(PurchasedItem != null)
			{
				FlurryWrapper.Log("GUI","Event",new string[]{"BuyIAP",PurchasedItem.Quantity.ToString(),"Location","ShopDeals"});

				// The amount credited comes from the item's Quantity, not from which button was
				// pressed.
				int paperclipsToAdd = PurchasedItem.Quantity;

				
				PlayerManager.AddPaperclips(paperclipsToAdd, true);

			}

			if(ShopBoardRenderTexture.instance != null)
			{
				ShopBoardRenderTexture.instance.Refresh();
			}

			if(SoundFXManager.instance != null)
			{
				SoundFXManager.instance.PlaySound("CashRegister");
			}
		}
		else
		{
			if(ShopBoardRenderTexture.instance != null)
			{
				ShopBoardRenderTexture.instance.Refresh();
			}
		}
	}

	public void OnBackButtonPressed()
	{
		m_bButtonPressed = true;
		m_ButtonIndex = eButton.Back;
		
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnClick");
		}

		foreach(GameObject btn in m_IAPButtons)
		{
			btn.SetActive(false);
		}
		PanelShopManager.instance.SetPanelActive(true);
		CameraMgr.instance.StartTransition("Shop", CameraMgr.eTransitionType.MovementWithoutHeightCurve);
	}

	private void OnApplicationPause(bool bPause)
	{
		// On resume (bPause false) the board render is refreshed.
		if(bPause == false)
		{
			if(ShopBoardRenderTexture.instance != null)
			{
				ShopBoardRenderTexture.instance.Refresh();
			}
		}
	}
	
	public void SetPanelActive(bool bActive)
	{
		if(bActive)
		{
			m_bButtonPressed = false;
			m_bPanelActive = true;
			m_MainPanelObject.SetActive(true);
			m_PanelManager.BringIn("ShopDeals");
			foreach(GameObject btn in m_IAPButtons)
			{
				btn.SetActive(true);
			}
		}
		else
		{
			m_bPanelActive = false;
			m_PanelManager.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
			foreach(GameObject btn in m_IAPButtons)
			{
				btn.SetActive(false);
			}
		}
	}
	
	private void Start()
	{
	}
	
	private void Update()
	{
		if(m_bPanelActive && Input.GetKeyDown(KeyCode.Escape))
		{
			OnBackButtonPressed();
		}
	}
}
