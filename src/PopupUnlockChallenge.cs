/*
 * Popup for challenge unlocking that shows either the unlocked message or the locked message with
 * how many leaves are still needed. Show raises BlockInputEvent(true), enables the camera and
 * contents, then sets the sprites and text for the chosen state. Hide reverses this with a click
 * sound. The "A" button closes it only while the contents are active.
 */
using UnityEngine;
using System;

public class PopupUnlockChallenge : MonoBehaviour
{
	#region Singleton
	public static PopupUnlockChallenge instance = null;
	#endregion
	
	#region Events
	public static event Action<bool> BlockInputEvent;		
	#endregion
	
	#region Public editor set variables
	public Camera renderCamera;
	public GameObject sprLocked;
	public GameObject sprUnlocked;
	public SpriteText txtHeader;
	public SpriteText txtInfo;
	#endregion
	
	#region Private variables
	private GameObject guiElements;
	#endregion
	
	/// <summary>
	/// Without an argument the locked state is shown.
	/// </summary>
	public void Show(bool isUnlocked = false)
	{
		if(BlockInputEvent != null)
		{
			BlockInputEvent(true);
		}			
		renderCamera.gameObject.SetActive(true);
        guiElements.SetActive(true);
        
        if (isUnlocked)
        {
        	sprLocked.SetActive(false);
            sprUnlocked.SetActive(true);
            txtHeader.Text = TextManager.GetText("POPUP_CHALLENGE_UNLOCKED_TITLE");
			txtInfo.Text = TextManager.GetText("POPUP_CHALLENGE_UNLOCKED_INFO");
		}
        else
        {
        	sprLocked.SetActive(true);
        	sprUnlocked.SetActive(false);
        	// The setting defaults to -1 when missing; it is converted to an int for the
        	// subtraction below.
        	int leavesNeededForUnlock = Convert.ToInt32(SettingsManager.GetSettingsItem("LEAVES_NEEDED_FOR_CHALLENGE_UNLOCK", -1));
        	txtHeader.Text = TextManager.GetText("POPUP_CHALLENGE_LOCKED_TITLE");
			string infoText = TextManager.GetText("POPUP_CHALLENGE_LOCKED_INFO");
			// Example: a requirement of 50 leaves and a player total of 35 replaces "(NumLeaves)"
			// with 15.
			infoText = infoText.Replace("(NumLeaves)", (leavesNeededForUnlock - PlayerManager.TotalLeaves).ToString());
			txtInfo.Text = infoText;
		}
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
		renderCamera.gameObject.SetActive(false);
        guiElements.SetActive(false);					
	}
	
	private void Update () 
	{
		// The activeSelf check keeps the "A" button from calling Hide while the popup is closed.
		if(guiElements.activeSelf && Input.GetButtonUp("A"))
		{
			OnOKButtonPressed();
		}
	}	
	
	#region Init
	/// <summary>
	/// Registers the singleton and hides the GuiElements child so the popup starts closed.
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
