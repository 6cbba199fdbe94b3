/*
 * Reward panel that shows an amount and closes with a cash sound. Activate only writes the amount
 * text; Show must be called separately to display it. Hide turns off the camera and contents, asks
 * the shop board to refresh, then plays the sound. Unlike the other popups it raises no
 * input-blocking event.
 */
using UnityEngine;

public class PopupReward : MonoBehaviour
{
	#region Singleton
	public static PopupReward instance = null;
	#endregion
	
	#region Public editor set variables
	public Camera renderCamera;
	public SpriteText txtRewardInfo;
	#endregion
	
	#region Private variables
	private GameObject guiElements;
	private bool guiVisible = false;   
	#endregion
	
	#region Lifetime
    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }
    #endregion
    
	/// <summary>
	/// Writes the number into the text only, without opening the panel.
	/// </summary>
	public void Activate(int RewardAmount)
	{
		txtRewardInfo.Text = RewardAmount.ToString();
	}
	
	public void Show()
	{
		renderCamera.gameObject.SetActive(true);
        guiElements.SetActive(true);
        guiVisible = true;        
	}
	
	/// <summary>
	/// The shop board is refreshed only if its instance exists, so the reward can close in scenes
	/// without it.
	/// </summary>
	public void Hide()
	{		
     	guiVisible = false;    				
		renderCamera.gameObject.SetActive(false);
        guiElements.SetActive(false);
        
        if(ShopBoardRenderTexture.instance != null)
        {
			ShopBoardRenderTexture.instance.Refresh();
		}			        
        
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("CashRegister");	
		}
	}
	
	public void OnCollectButtonPressed()
    {
    	Hide();
    }    
	
	private void Update () 
	{		
	}
	
	#region Init
	/// <summary>
	/// Registers the singleton and hides the GuiElements child so the panel starts closed.
	/// </summary>
	private void Awake()
    {
        instance = this;

        guiElements = transform.FindChild("GuiElements").gameObject;
        if (null != guiElements)
        {
			guiElements.SetActive (false);
		}	
    }
    #endregion

    #region Event handlers
	

    /// <summary>
    ///   Called when a ButtonMessage is a collider and is clicked.
    ///   Panel captures clicks on itself so that it doesn't pass it down to dialog underneath.
    /// </summary>
    private void OnTapOutsidePanelEvent()
    {
		Hide();
    }
    #endregion
}
