/*
 * Shows the daily challenge pop-up. Show turns on its camera and GUI and fills one row per
 * challenge from DailyChallengeManager, hiding rows past the challenge count. It pays the
 * paperclip reward once the whole set is completed. While visible, Update refreshes the time-left
 * text every frame and closes the pop-up on Escape or button A. Hide turns everything off and
 * raises CloseDailyChallengePopupEvent. Awake must run before Show, because Awake finds the
 * GuiElements child that Show activates.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PopupDailyChallenge : MonoBehaviour
{
	#region Singleton
	public static PopupDailyChallenge instance = null;
	#endregion
	
	#region Events
	public static event Action CloseDailyChallengePopupEvent;
	#endregion
	
	#region Public editor set variables
	public Camera renderCamera;
	public DailyChallengeItem[] challengeItems;
	public SpriteText txtTimeLeft;
	public SpriteText txtReward;
	#endregion
	
	#region Private variables
	private GameObject guiElements;
	private bool guiVisible = false;
	#endregion
	
	/// <summary>
	/// Lists today's challenges, one row each, and pays the reward the first time the whole set
	/// is seen completed.
	/// </summary>
	public void Show()
	{
		renderCamera.gameObject.SetActive(true);
		guiElements.SetActive(true);
		guiVisible = true;
		
		List<DailyChallengeData> challenges = DailyChallengeManager.ChallengeData;
		// Starts true only when there are challenges, so an empty list never counts as completed
		// and pays nothing.
		bool bAllCompleted = challenges.Count > 0;
		for (int i = 0; i < challengeItems.Length; i++)
		{
			if (i >= challenges.Count)
			{
				challengeItems[i].gameObject.SetActive(false);
				continue;
			}
			
			DailyChallengeData challenge = challenges[i];
			challengeItems[i].gameObject.SetActive(true);
			challengeItems[i].Init(TextManager.GetText("DAILYCHALLENGE_ITEM") + " " + (i + 1),
								   TextManager.GetText(challenge.Description),
								   TextManager.GetText("DAILYCHALLENGE_TARGET") + " " + challenge.Target,
								   challenge.Id,
								   DailyChallengeManager.GetCurrentCountForChallenge(challenge.Id),
								   challenge.IsCompleted);
			if (challenge.IsCompleted == false)
			{
				bAllCompleted = false;
			}
		}
		
		// Pays only while the manager does not yet report the set as completed; the preference
		// written next records that the reward was given.
		if (bAllCompleted && DailyChallengeManager.IsDailyChallengeCompleted() == false)
		{
			PlayerManager.AddPaperclips(DailyChallengeManager.RewardPaperclips, true);
			PlayerPrefsWrapper.SetInt("DailyChallengeRewardAwarded", 1);
		}
		
		// The label is chosen after any payout above, so it reads the manager's state at that
		// point.
		string RewardKey = DailyChallengeManager.IsDailyChallengeCompleted() ? "DAILYCHALLENGE_REWARD_AWARDED" : "DAILYCHALLENGE_REWARD";
		txtReward.Text = TextManager.GetText(RewardKey) + " " + DailyChallengeManager.RewardPaperclips;
		UpdateTimeLeft();
	}
	
	public void Hide()
	{
		if(SoundFXManager.instance != null)
		{
			SoundFXManager.instance.PlaySound("BtnSingleClick");
		}
		guiVisible = false;
		renderCamera.gameObject.SetActive(false);
		guiElements.SetActive(false);
		
		if(CloseDailyChallengePopupEvent != null)
		{
			CloseDailyChallengePopupEvent();
		}
	}
	
	private void UpdateTimeLeft()
	{
		txtTimeLeft.Text = TextManager.GetText("DAILYCHALLENGE_TIMELEFT") + " " + DailyChallengeManager.GetTimeRemaining();
	}
	
	private void Update()
	{
		// While hidden, nothing refreshes and no input is read, so Escape and A only close a shown
		// pop-up.
		if(guiVisible == false)
		{
			return;
		}
		
		UpdateTimeLeft();
		
		if(Input.GetKeyDown(KeyCode.Escape) || Input.GetButtonUp("A"))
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
			guiElements.SetActive(false);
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
