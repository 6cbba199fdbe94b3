/*
 * Sets up the shop scene on start by hiding the home screen ad, sending a Shop screen hit and
 * starting music. A player-pref flag picks the entry. At 1, the intro camera path is turned off
 * and the changing room panel opens. Otherwise the shop panel opens when the camera path animation
 * finishes. OnDisable always resets the flag to 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShopMenuManager : MonoBehaviour 
{
	public static ShopMenuManager instance;

	public GameObject IntroCameraPath;
			
	void Awake() 
	{
		// Points to whichever instance ran Awake last.
		instance = this;
	}
	
	void Start() 
	{
		FlurryWrapper.HideAd("HomeScreen");
        GoogleAnalytics.Client.SendScreenHit("Shop");
		Debug.Log("*"+PlayerPrefsWrapper.GetInt("ShopStartInChangingRoom",0));
		if (PlayerPrefsWrapper.GetInt("ShopStartInChangingRoom",0) == 1)
		{
			IntroCameraPath.SetActive(false);
            CameraMgr.instance.m_InitialSrcPanel = 1;
			CameraMgr.instance.Reset();
			StartCoroutine(StartChangingRoomPanel());
		}
		else
		{
			CameraPathEvent.AddListener(CameraPathEvent.ANIMATION_FINISHED, OnAnimationFinished);
			bListenerActive = true;
		    
			if(SoundFXManager.instance != null)
		    	SoundFXManager.instance.PlaySound("DoorOpening");
		}
		if(MusicManager.instance != null)
		{
			MusicManager.instance.PlayMusic(1);
			MusicManager.instance.FadeMusicIn();
		}
	}

	/// <summary>
	/// True only when Start registered the animation listener, so OnDisable removes only a listener
	/// that was added.
	/// </summary>
	bool bListenerActive = false;
	void OnDisable()
	{
		// no matter what, even if it doesn't start in the changing room, make it start in the wardrobe next time
		Debug.Log("Remove camera listener");
		PlayerPrefsWrapper.SetInt("ShopStartInChangingRoom", 0);

		if(bListenerActive)
			CameraPathEvent.RemoveListener(CameraPathEvent.ANIMATION_FINISHED, OnAnimationFinished);
	}

    IEnumerator StartChangingRoomPanel()
    {
        // Opens the changing room panel a tenth of a second after the camera reset in Start.
        yield return new WaitForSeconds(0.1f);
        PanelChangingRoomManager.instance.SetPanelActive(true, false);
    }

	void OnAnimationFinished()
	{
		PanelShopManager.instance.SetPanelActive(true);			
	}
}
