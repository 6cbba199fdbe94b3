/*
 * Modal panel reporting how a purchase restore ended, with one success and one failure sprite.
 * Show raises BlockInputEvent(true), turns on the camera and contents, and picks the sprite from
 * its argument. Hide reverses that and plays a click. Escape, the "A" button, the OK button and
 * taps outside the panel all close it through OnOKButtonPressed.
 */
using UnityEngine;
using System;

public class PopupRestorePurchase : MonoBehaviour
{
	#region Singleton
	public static PopupRestorePurchase instance = null;
	#endregion
	
	#region Events
	/// <summary>
	/// Raised with true on Show and false on Hide so listeners can suspend input under the panel.
	/// </summary>
	public static event Action<bool> BlockInputEvent;		
	#endregion
	
	#region Public editor set variables
	public Camera renderCamera;
	public PackedSprite sprRestoreSuccess;
	public PackedSprite sprRestoreFailure;
	
	#endregion
	
	#region Private variables
	/// <summary>
	/// Child named GuiElements, found in Awake and hidden there so the panel starts closed.
	/// </summary>
	private GameObject guiElements;
	private bool guiVisible = false;   
	#endregion
	
	public void Show(bool bSuccess)
	{
		if(BlockInputEvent != null)
		{
			BlockInputEvent(true);
		}			
		renderCamera.gameObject.SetActive(true);
        guiElements.SetActive(true);
        
        // Both sprites are cleared first so exactly one shows, even when the popup is reopened
        // with the other result.
        sprRestoreSuccess.gameObject.SetActive(false);
        sprRestoreFailure.gameObject.SetActive(false);
        if(bSuccess)
        {
        	sprRestoreSuccess.gameObject.SetActive(true);
        }
        else
        {
        	sprRestoreFailure.gameObject.SetActive(true);
        }	        
        
        guiVisible = true;        
	}
	
	public void Hide()
	{		
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnSingleClick");
		} 		
 		if(BlockInputEvent != null)
        {
			BlockInputEvent(false);
        }
		guiVisible = false;    				
		renderCamera.gameObject.SetActive(false);
        guiElements.SetActive(false);					
	}
	
	/// <summary>
	/// Polled every frame; either Escape or releasing the "A" button closes the panel.
	/// </summary>
	private void Update () 
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			OnOKButtonPressed();
		}
			
		if(Input.GetButtonUp("A"))
		{
			OnOKButtonPressed();
		}
	}	
	
	#region Init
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
    ///   Called when a ButtonMessage button is clicked.
    ///   OK button pressed goes here.
    /// </summary>
    private void OnOKButtonPressed()
    {
		Hide();
    }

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
