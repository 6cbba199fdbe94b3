/*
 * A reward message popup that Show opens by turning on its camera and GUI elements. Hide closes
 * both after a click sound, if the sound manager is present, and is reached by OK, by a tap
 * outside the panel or by Escape. Awake sets the instance and hides the popup.
 */
using UnityEngine;

public class PopupCollectRewards : MonoBehaviour
{
	#region Singleton
	public static PopupCollectRewards instance = null;
	#endregion
	
	#region Public editor set variables
	public Camera renderCamera;
	#endregion
	
	#region Private variables
	private GameObject guiElements;
	#endregion
	
	public void Show()
	{
		renderCamera.gameObject.SetActive(true);
		guiElements.SetActive(true);
	}
	
	public void Hide()
	{
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnSingleClick");
		}
		renderCamera.gameObject.SetActive(false);
		guiElements.SetActive(false);
	}
	
	private void Update()
	{
		// Checking activeSelf means a closed popup ignores Escape.
		if(guiElements.activeSelf && Input.GetKeyDown(KeyCode.Escape))
		{
			Hide();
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
	#endregion
	
	#region Event handlers
	private void OnOKButtonPressed()
	{
		Hide();
	}
	
	private void OnTapOutsidePanelEvent()
	{
		Hide();
	}
	#endregion
}
