/*
 * Simple notice that the video limit has been reached. Show and Hide only toggle the camera and
 * the GuiElements contents. Escape, the OK button and outside taps all close it. It plays no sound
 * and raises no input-blocking event.
 */
using UnityEngine;

public class PopupVideoLimitReached : MonoBehaviour
{
	#region Singleton
	public static PopupVideoLimitReached instance = null;
	#endregion

	#region Public editor set variables
	public Camera renderCamera;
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
    
	public void Activate()
	{
	}
	
	public void Show()
	{
		renderCamera.gameObject.SetActive(true);
        guiElements.SetActive(true);
        guiVisible = true;        
	}
	
	public void Hide()
	{	
     	guiVisible = false;    				
		renderCamera.gameObject.SetActive(false);
        guiElements.SetActive(false);
	}
	
    public void OnOKButtonPressed()
    {
		Hide();
	}	
    
	private void Update () 
	{	
		// Polled every frame; Escape closes the panel.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Hide();
		}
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
