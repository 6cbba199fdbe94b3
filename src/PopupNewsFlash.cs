/*
 * Polls a remote news file about every ten minutes, fills one of three popup layouts from its
 * JSON, and fetches its graphic and any newer game-data package. Update drives everything: it
 * counts down to RequestNewsFlash, shows the panel when Activate has queued it, and hands a
 * finished download to SetupNewsFlash. SetupNewsFlash starts the GetNewsGFX and GetLiveData
 * coroutines. GetNewsGFX sets bPopupReady once the graphic is in place. Versions saved in player
 * prefs decide whether graphics and data are downloaded again or reused from disk.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;

public class PopupNewsFlash : MonoBehaviour
{
	#region Singleton
	/// <summary>
	/// Set to the most recently woken instance in Awake, so only one news popup is expected in a
	/// scene.
	/// </summary>
	public static PopupNewsFlash instance = null;
	#endregion
	
	#region Events
	/// <summary>
	/// Raised with true when the panel opens and false when it closes, so listeners can suspend
	/// input behind it.
	/// </summary>
	public static event Action<bool> BlockInputEvent;		
	#endregion
	
	#region Public editor set variables
	public Camera renderCamera;
	public GameObject sprBlueRibbon;
	public GameObject sprGfxHeavy1;
	public SpriteText txtGfxHeavyText1;
	public SpriteText txtGfxHeavyText2;
	public SpriteText txtGfxHeavyText3;
	public GameObject sprGfxLight1;
	public SpriteText txtGfxLightText1;
	public SpriteText txtGfxLightText2;
	public SpriteText txtGfxLightText3;
	public GameObject sprTextHeavy1;
	public SpriteText txtTextHeavyText1;
	public SpriteText txtTextHeavyText2;
	
	#endregion
	
	#region Private variables
	/// <summary>
	/// Child object named GuiElements, found in Awake; toggling it shows or hides the panel's
	/// contents.
	/// </summary>
	private GameObject guiElements;
	private bool guiVisible = false;   
	private bool bNewsFlashRequested = false;
	/// <summary>
	/// Seconds until the next fetch; OnEnable sets it to 1 so the first request goes out about a
	/// second after enabling.
	/// </summary>
	private float newsFlashTimeRequestTimer;
	
	/// <summary>
	/// Set only by GetNewsGFX when its image step had no download error; OnEnable clears it.
	/// </summary>
	private bool bPopupReady = false;
	/// <summary>
	/// Set when the received version is higher than the saved graphics version; stays true until
	/// OnEnable clears it.
	/// </summary>
	private bool bPopupNew = false;
	/// <summary>
	/// Version from the last parsed news file, read by GetPopupVersion and saved once its graphic
	/// has downloaded.
	/// </summary>
	private int PopupVersion = 0;
	private	int CheatTaps = 0;
	private	int CheatTapsGM = 0;
	private	int CheatTapsQC = 0;
	/// <summary>
	/// Queued by Activate and consumed by Update on the next hidden frame, which then calls Show.
	/// </summary>
	private bool bActivatePopup = false;
	#endregion		
	
	#region WWW
    /// <summary>
    /// In-flight news download; null means none is pending, which lets RequestNewsFlash start a new
    /// one.
    /// </summary>
    private WWW NewsRequestWWW;
    #endregion
    
    #region Lifetime
    /// <summary>
    /// Resets the timer and flags each time the component is enabled, so readiness must be earned
    /// again after re-enabling.
    /// </summary>
    private void OnEnable()
    {
		newsFlashTimeRequestTimer = 1.0f;
		bActivatePopup = false;
		bPopupReady = false;
		bPopupNew = false;
		CheatTaps = 0;
		CheatTapsGM = 0;
		CheatTapsQC = 0;
    }

    private void OnDisable()
    {
    }
    #endregion
    	
	public bool IsPopupReady()
	{
		return bPopupReady;
	}
	
	public bool IsPopupNew()
	{
		return bPopupNew;
	}
	
	public int GetPopupVersion()
	{
		return PopupVersion;
	}
	
	/// <summary>
	/// Only queues the popup when Helpers reports no other popup active, then runs Update at once
	/// so Show happens in the same call while the panel is hidden.
	/// </summary>
	public void Activate()
	{
		Debug.Log(Helpers.ArePopupsActive());
		if(!Helpers.ArePopupsActive())
		{
			bActivatePopup = true;
			Update();
		}
	}
	
    /// <summary>
    /// Starts a download only if none is in flight; Update clears NewsRequestWWW when it finishes,
    /// which re-arms this method.
    /// </summary>
    private void RequestNewsFlash()
    {
		bNewsFlashRequested = true;
		Debug.Log("Requesting news flash");
		if(NewsRequestWWW == null)
		{
            // The random query value, from 1000 to 999998, makes each request's address differ
            // from the last.
            NewsRequestWWW = new WWW("https://news.example/android/newsinfo.txt?r=" + UnityEngine.Random.Range((int)1e3, 999999));
        }
    }
    
	/// <summary>
	/// Raises BlockInputEvent(true) before enabling the camera and contents, then logs an analytics
	/// open event for this page.
	/// </summary>
	public void Show()
	{
		if(BlockInputEvent != null)
		{
			BlockInputEvent(true);
		}
		renderCamera.gameObject.SetActive(true);
        guiElements.SetActive(true);
        guiVisible = true;
        
		FlurryWrapper.Log("UI", "Open", new string[2] {"Page", "NewsFlash"});
	}
	
	/// <summary>
	/// Mirror of Show: plays the click sound, releases input through BlockInputEvent(false), then
	/// turns off the camera and contents.
	/// </summary>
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
    
	public void OnCollectButtonPressed()
    {
    }   
    	
	/// <summary>
	/// The timer runs only while the panel is hidden, so no fetch starts while the player is
	/// reading it.
	/// </summary>
	private void Update () 
	{	
		if(guiVisible == false)
		{
			newsFlashTimeRequestTimer -= Time.deltaTime;
			
			if(newsFlashTimeRequestTimer < 0.0f)
			{
				RequestNewsFlash();
				// Re-arms the countdown at 600 seconds, so later fetches happen every ten minutes
				// of hidden time.
				newsFlashTimeRequestTimer = 60 * 10; // Pull every 10 mins
			}
			
			if(bActivatePopup == true)
			{
				bActivatePopup = false;
				Show();
			}
		}		
		
        // The result is handled whether or not it failed, then disposed and nulled so the next
        // timer expiry can start a new request.
        if(NewsRequestWWW != null && NewsRequestWWW.isDone)
        {
            if(String.IsNullOrEmpty(NewsRequestWWW.error))
            {
				Debug.Log("Update news flash OK");	
		 		SetupNewsFlash(NewsRequestWWW.text);
            }
            else
            {
				Debug.Log("Update news flash failed");	
            }

            NewsRequestWWW.Dispose();
            NewsRequestWWW = null;
        }		        
	}   
	
	/// <summary>
	/// Parses the news JSON, hides every layout element, then re-enables and fills only the layout
	/// named by "type" and starts the graphic coroutine for it.
	/// </summary>
	private void SetupNewsFlash(string InputText)
	{				
		JSON jsonContainer = new JSON();		
		jsonContainer.serialized = InputText;
		
		// Reset
		sprBlueRibbon.SetActive(false);
		sprGfxHeavy1.SetActive(false);
		txtGfxHeavyText1.gameObject.SetActive(false);
		txtGfxHeavyText2.gameObject.SetActive(false);
		txtGfxHeavyText3.gameObject.SetActive(false);		
		sprGfxLight1.SetActive(false);
		txtGfxLightText1.gameObject.SetActive(false);
		txtGfxLightText2.gameObject.SetActive(false);
		txtGfxLightText3.gameObject.SetActive(false);			
		sprTextHeavy1.SetActive(false);
		txtTextHeavyText1.gameObject.SetActive(false);
		txtTextHeavyText2.gameObject.SetActive(false);
		
		JSON newsData = jsonContainer.ToJSON("newsData");				
		PopupVersion = newsData.ToInt("version");	
		int LiveDataVersion = newsData.ToInt("liveDataVersion");
			
		Debug.Log(InputText);										
		Debug.Log("NF PopupVersion: " + PopupVersion);						
		Debug.Log("NF LiveDataVersion: " + LiveDataVersion);
		
		bool bGetGFX = false;
		// Example: a saved graphics version of 3 and a received version of 4 marks the popup new
		// and forces a fresh image download; receiving 4 again reuses the saved PNG.
		if(PopupVersion > PlayerPrefsWrapper.GetInt("NewsFlashGfxVersion", 0))
		{
			bPopupNew = true;
			bGetGFX = true;
		}		
		
		// When no live-data version has been saved, the version built into the game is the
		// baseline, so only a higher server version triggers a download.
		if(LiveDataVersion > PlayerPrefsWrapper.GetInt("LiveDataVersion", Helpers.GetLiveDataVersion()))
		{		
			Debug.Log("Updating live data!");
			StartCoroutine(GetLiveData(LiveDataVersion, newsData.ToString("liveDataURL")));
		}		
				
		string NewsType = newsData.ToString("type");		
		switch(NewsType)
		{
			// The image only, no blue ribbon, with two text lines.
			case "textHeavy": 
			{
				sprTextHeavy1.SetActive(true);
				txtTextHeavyText1.gameObject.SetActive(true);
				txtTextHeavyText2.gameObject.SetActive(true);		
				
				string Text1 = newsData.ToString("text1");
				string Text2 = newsData.ToString("text2");	
				
				string LanguageCode = PreHelpers.GetLanguageCode();
				// The presence of a localized "text1_" key alone selects localized text; the other
				// localized keys are then read without checking.
				if(newsData.ContainsJSON("text1_" + LanguageCode))
				{
					Text1 = newsData.ToString("text1_" + LanguageCode);
					Text2 = newsData.ToString("text2_" + LanguageCode);
				}
				
    			txtTextHeavyText1.Text = Text1;
    			txtTextHeavyText2.Text = Text2;
								
				// Only the first image slot is used; the second URL and sprite are passed as null
				// so GetNewsGFX skips them.
				StartCoroutine(GetNewsGFX(PopupVersion, bGetGFX, 
										  newsData.ToString("gfx1"), sprTextHeavy1, 
										  null, null));
			} break;
			// Ribbon, large image and three text lines.
			case "gfxHeavy": 
			{
				sprBlueRibbon.SetActive(true);
				sprGfxHeavy1.SetActive(true);
				txtGfxHeavyText1.gameObject.SetActive(true);
				txtGfxHeavyText2.gameObject.SetActive(true);
				txtGfxHeavyText3.gameObject.SetActive(true);		
				
				string Text1 = newsData.ToString("text1");
				string Text2 = newsData.ToString("text2");	
				string Text3 = newsData.ToString("text3");	
				
				string LanguageCode = PreHelpers.GetLanguageCode();
				if(newsData.ContainsJSON("text1_" + LanguageCode))
				{
					Text1 = newsData.ToString("text1_" + LanguageCode);					
					Text2 = newsData.ToString("text2_" + LanguageCode);
					Text3 = newsData.ToString("text3_" + LanguageCode);
				}
				
    			txtGfxHeavyText1.Text = Text1;
    			txtGfxHeavyText2.Text = Text2;
    			txtGfxHeavyText3.Text = Text3;
				
				StartCoroutine(GetNewsGFX(PopupVersion, bGetGFX, 
										  newsData.ToString("gfx1"), sprGfxHeavy1, 
										  null, null));
			} break;
			// Same three-line, ribbon-and-image layout as gfxHeavy but using the light image
			// sprite and its text objects.
			case "gfxLight": 
			{
				sprBlueRibbon.SetActive(true);
				sprGfxLight1.SetActive(true);
				txtGfxLightText1.gameObject.SetActive(true);
				txtGfxLightText2.gameObject.SetActive(true);
				txtGfxLightText3.gameObject.SetActive(true);		
				
				string Text1 = newsData.ToString("text1");
				string Text2 = newsData.ToString("text2");	
				string Text3 = newsData.ToString("text3");	
				
				string LanguageCode = PreHelpers.GetLanguageCode();
				if(newsData.ContainsJSON("text1_" + LanguageCode))
				{
					Text1 = newsData.ToString("text1_" + LanguageCode);					
					Text2 = newsData.ToString("text2_" + LanguageCode);
					Text3 = newsData.ToString("text3_" + LanguageCode);
				}
				
    			txtGfxLightText1.Text = Text1;
    			txtGfxLightText2.Text = Text2;
    			txtGfxLightText3.Text = Text3;
				
				StartCoroutine(GetNewsGFX(PopupVersion, bGetGFX, 
										  newsData.ToString("gfx1"), sprGfxLight1, 
										  null, null));
			} break;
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
    private void OnItemSelectedEvent()
    {
    }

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
   	
   	#region Live Game Data
	/// <summary>
	/// Downloads a game-data package and writes it to disk only when its checksum equals the one
	/// carried in the URL, then saves the version and reloads game data.
	/// </summary>
	private IEnumerator GetLiveData(int Version, string URL)
	{
		WWW GameDataWWW = new WWW(URL);
		yield return GameDataWWW;
		
		uint NewGameDataChecksum = 0;
		// The expected checksum is the eight hex digits right after the eight-character marker in
		// the URL; if parsing fails it stays 0.
		int ChecksumIndex = URL.IndexOf("shredit_");
		if(ChecksumIndex != -1)
		{
			try
			{
				NewGameDataChecksum = uint.Parse(URL.Substring(ChecksumIndex + 8, 8), System.Globalization.NumberStyles.HexNumber);
			}		
			catch
			{
				NewGameDataChecksum = 0;
			}
		}
        		
		// A failed or empty download leaves the saved LiveDataVersion unchanged, so the next news
		// file with the same version tries again.
		if(string.IsNullOrEmpty(GameDataWWW.error) && GameDataWWW.bytes != null)
		{
			Debug.Log("Updated Game Data OK");
			
			uint Checksum = HelperChecksum.GetChecksum(GameDataWWW.bytes);
			if(Checksum == NewGameDataChecksum)
			{
				string DocPath = Helpers.GetFileFolderPath();
				
				string FilePath = DocPath + "shredit.zip";
				
				FileStream fs = null;
				try
				{
					// FileMode.Create overwrites any earlier package at the same path.
					fs = new FileStream(FilePath, FileMode.Create);				
				}
				catch
				{					
					Debug.Log("GameData file creation exception: " + FilePath);
				}
				
				if(fs != null)
				{
					// Save latest version
					PlayerPrefsWrapper.SetInt("LiveDataVersion", Version);	
					
					// Save new file
					BinaryWriter CurFile = new BinaryWriter(fs);
					CurFile.Write(GameDataWWW.bytes);
					CurFile.Close();
					fs.Close();
																
					// Called after both streams are closed so the loader reads the completed file.
					Helpers.LoadGameDataUpdate();
				}					            				
			}
			else
			{
				Debug.Log("Game Data update checksum mismatch: " + Checksum.ToString("X")  + " " + NewGameDataChecksum.ToString("X"));
			}
		}
		else
		{
			Debug.Log("Game Data updated error: " + GameDataWWW.error);
		}
		GameDataWWW.Dispose();
	}
   	#endregion
   	
	#region News GFX
	/// <summary>
	/// When bDownloadGfx is set, each non-null URL is fetched, saved as gfx1.png or gfx2.png and
	/// applied to its sprite's material; otherwise the saved PNGs are loaded instead.
	/// </summary>
	private IEnumerator GetNewsGFX(int PopupVersion, bool bDownloadGfx, string URL1, GameObject Spr1, string URL2, GameObject Spr2)
    {
		// Only download failures set this; loading from disk never does, so reused graphics always
		// end with bPopupReady set.
		bool bErrors = false;
		
		if(bDownloadGfx)
		{					
			Texture2D Image1 = null;
			if(URL1 != null)
			{
				// A random query value makes each image request's address differ, as for the news
				// file.
				WWW imagewww = new WWW(URL1 + "?r=" + UnityEngine.Random.Range((int)1e3, 999999));	
				yield return imagewww;
						
				Image1 = string.IsNullOrEmpty(imagewww.error) ? imagewww.texture : null;
				if(Image1 != null)
				{	
					// Re-encoding to PNG gives the local copy that the no-download path later
					// reads back.
					byte[] bytes = Image1.EncodeToPNG();
					Helpers.WriteAllBytes(Helpers.GetFileFolderPath() + "gfx1.png", bytes);
					
	            	(Spr1.GetComponent(typeof(MeshRenderer)) as MeshRenderer).material.mainTexture = Image1;
				}
				else
				{
					bErrors = true;
				}
				imagewww.Dispose();
			}
			
			Texture2D Image2 = null;
			if(URL2 != null)
			{
				WWW imagewww = new WWW(URL2 + "?r=" + UnityEngine.Random.Range((int)1e3, 999999));	
				yield return imagewww;
		        
				Image2 = string.IsNullOrEmpty(imagewww.error) ? imagewww.texture : null;
				if(Image2 != null)
				{	
					byte[] bytes = Image2.EncodeToPNG();
					Helpers.WriteAllBytes(Helpers.GetFileFolderPath() + "gfx2.png", bytes);
					
	           		(Spr2.GetComponent(typeof(MeshRenderer)) as MeshRenderer).material.mainTexture = Image2;
				}
				else
				{
					bErrors = true;
				}
				imagewww.Dispose();
			}	
        }
		else
		{
			// Old GFX, load from PNG
			if(URL1 != null)
			{
				// Reads the image saved by an earlier successful download of this slot.
				Texture2D Image1 = LoadLocalPNG("gfx1.png");
				(Spr1.GetComponent(typeof(MeshRenderer)) as MeshRenderer).material.mainTexture = Image1;
			}
			
			if(URL2 != null)
			{
				Texture2D Image2 = LoadLocalPNG("gfx2.png");
				(Spr2.GetComponent(typeof(MeshRenderer)) as MeshRenderer).material.mainTexture = Image2;
			}		
		}
				 	
		// The version is saved only after a fully successful download, so a failed image is
		// fetched again on the next news update.
		if(!bErrors)
		{					
			// Save latest version
			if(bDownloadGfx)
			{
				PlayerPrefsWrapper.SetInt("NewsFlashGfxVersion", PopupVersion);	
			}
			bPopupReady = true;
		}
    }   	
    
    /// <summary>
    /// Reads a PNG from the app's file folder into a new texture, or returns null and logs when the
    /// file does not exist.
    /// </summary>
    private Texture2D LoadLocalPNG(string PNGName)
	{	
		string PngFilePath = Helpers.GetFileFolderPath() + PNGName;
		
		if(File.Exists(PngFilePath))
		{					
			FileStream fs = new FileStream(PngFilePath,FileMode.Open);
			BinaryReader br = new BinaryReader(fs);
			int numBytes = (int)fs.Length;
			byte[] buff = br.ReadBytes(numBytes);
			br.Close();
			fs.Close();
			
			// The 8x8 size is only a starting size; LoadImage resizes the texture to the PNG's own
			// dimensions.
			Texture2D pngTS = new Texture2D(8, 8, TextureFormat.ARGB32, false);
			pngTS.LoadImage(buff);
			pngTS.Apply();
			return pngTS;			
		}		
		Debug.Log(PngFilePath + " not found locally");
		return null;
	}
   	#endregion
   
}
