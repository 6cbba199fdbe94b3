/*
 * Popup announcing a sticker unlock, either an outfit shown with a generic sprite or a board shown
 * as a 3D model. For boards, Show creates a board instance, puts the unlocked texture on the
 * shared board material and moves the model onto a named layer. Hide destroys that instance. Input
 * is blocked through BlockInputEvent between Show and Hide.
 */
using UnityEngine;
using System;

public class PopupUnlockSticker : MonoBehaviour {
	#region Singleton
	public static PopupUnlockSticker instance = null;
	#endregion
	
	#region Events
	public static event Action<bool> BlockInputEvent;		
	#endregion
	
	#region Public editor set variables
	public Camera renderCamera;
	/// <summary>
	/// Not used by the methods shown here.
	/// </summary>
	public Camera snowboardRenderCamera;

	public GameObject pfb3DBoard;
	public Material matSnowboardUnlocks;
	
	public GameObject sprGenericOutfit;

	
	public SpriteText txtHeader;
	public SpriteText txtInfo;
	
	// PlayWorld Objects
	private GameObject curSnowboardObj = null;
	#endregion
	
	#region Private variables
	private GameObject guiElements;
	#endregion
	
	public void Show(eCharacter Character, string Category, string TextureName)
	{
		if(BlockInputEvent != null)
		{
			BlockInputEvent(true);
		}
		renderCamera.gameObject.SetActive(true);
        guiElements.SetActive(true);
        
        // Only "Outfits" and "Boards" set the text and visuals; any other category opens the panel
        // with whatever the previous call left.
        switch (Category)
        {
		case "Outfits":
			txtHeader.Text = TextManager.GetText("POPUP_STICKER_OUTFITUNLOCK");
			txtInfo.Text = TextManager.GetText("POPUP_STICKER_OUTFITUNLOCKINFO");
			sprGenericOutfit.SetActive(true);
			break;
		case "Boards":
			txtHeader.Text = TextManager.GetText("POPUP_STICKER_BOARDUNLOCK");
			txtInfo.Text = TextManager.GetText("POPUP_STICKER_BOARDUNLOCKINFO");
			// Fixed position and a 338-degree roll about z; the large z value keeps the model away
			// from the rest of the scene.
			curSnowboardObj = (GameObject)Instantiate(pfb3DBoard, new Vector3(-0.5f, -0.5f, 10001.6f), Quaternion.Euler(new Vector3(0, 0, 338)));
			
			// This changes the shared material asset's texture, so every renderer using it shows
			// the new board.
			matSnowboardUnlocks.mainTexture = CharacterSkinner.GetTexture(Character, Category, TextureName);
			
			// The whole hierarchy gets the layer, not just the root, because each child renders on
			// its own layer.
			SetLayerRecursively(curSnowboardObj, LayerMask.NameToLayer("CoinMagnet"));
			
			sprGenericOutfit.SetActive(false);
			break;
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
		// Removes the board model made by Show so repeated unlocks do not pile up instances.
		Destroy(curSnowboardObj);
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
    
    /// <summary>
    /// Depth-first: sets the object's layer, then recurses into each child transform.
    /// </summary>
    private void SetLayerRecursively(GameObject target, int newLayer) 
	{
		target.layer = newLayer;
		foreach(Transform child in target.transform) 
		{			
			SetLayerRecursively(child.gameObject, newLayer);
		}
	}
}
