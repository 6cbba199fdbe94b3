/*
 * Runs the end-of-run results screen. OnShowPanel reads the finished run from GameManager and
 * decides whether it beats the stored best. It saves records and lifetime stats, works out a
 * paperclip reward and starts a count-up that Update advances each frame. The fields
 * paperclipCount, paperclipsAwarded, paperclipIncrement and timerPaperclips tie every reward
 * source (run bonus, purchase, rewarded video, leaderboard registration) to that count-up. Friends
 * and global tabs send an unregistered player to a connect tab and remember the target in nextTab
 * so that a successful registration returns to it. Scoreboard and registration results come back
 * through static events that are subscribed just before each request and unsubscribed on either
 * outcome.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PopupGameOver : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so it refers to the most recently awoken instance.
	/// </summary>
	public static PopupGameOver instance;
	/// <summary>
	/// Recomputed on every OnShowPanel and passed on to the daily challenge data at the end of that
	/// method.
	/// </summary>
	public bool IsHighScore {get; set;}
	
	public GameObject pfbPopupDailyChallenge;
	
	public GameObject characterCamera;
	
	public GameObject pfbItemPlayerScore;
	public GameObject pfbItemGlobalScore;
	public GameObject pfbItemGlobalStage;
	
	public GameObject paperclipsBg;
	
	public UIScrollList scrollListFriendScores;
	public UIScrollList scrollListGlobalScores;
	public UIScrollList scrollListGlobalStages;
	
	public EMS_UIRadioBtn rBtnPersonal;
	public EMS_UIRadioBtn rBtnFriends;
	public EMS_UIRadioBtn rBtnGlobal;
	
	public UIButton btnViewAds;
	
	public PackedSprite sprGlobalStageBg;
	
	public PackedSprite sprPaperclipIcon;
	public PackedSprite sprHighScoreIcon;
	public PackedSprite sprScoreIcon;
	public PackedSprite sprScoreBestIcon;
	public PackedSprite sprScoreIconTT;
	public PackedSprite sprScoreBestIconTT;
	
	public PackedSprite sprExclamationShare;
	public PackedSprite sprExclamationChallenge;
	public PackedSprite sprExclamationFriends;
	public PackedSprite sprExclamationGlobal;
	public PackedSprite sprExclamationSticker;
	public PackedSprite sprSharePaperclip;
	
	public SpriteText txtErrorMsg;
	public SpriteText txtScoreTitle;
	public SpriteText txtScore;
	public SpriteText txtScoreBest;
	public SpriteText txtPaperclips;
	public SpriteText txtPaperclipsTotal;
	public SpriteText txtConnectReward;
	public SpriteText txtScoreMetres;
	public SpriteText txtScoreBestMetres;
	
	private GameObject guiContainer;
	private GameObject characterContainer;
	private GameObject character;
	
	private GameObject containerPersonal;
	private GameObject containerFriends;
	private GameObject containerGlobal;
	private GameObject containerConnect;
	private GameObject containerShare;
	
	/// <summary>
	/// One-based index of the stage shown on the global tab, kept between 1 and curNumStages by
	/// OnSelectStageEvent.
	/// </summary>
	private int currentGlobalStage = 1;
	
	private eGameStage stage;
	/// <summary>
	/// Score of the finished run in the active mode; kept in a field so OnRegistrationSuccessEvent
	/// can submit it after a later registration.
	/// </summary>
	private int score;
	/// <summary>
	/// Count shown in txtPaperclips; Update raises it toward paperclipsAwarded.
	/// </summary>
	private int paperclipCount;
	/// <summary>
	/// Target of the count-up; every reward source adds to it.
	/// </summary>
	private int paperclipsAwarded;
	private int paperclipTotal;
	/// <summary>
	/// Balance snapshot taken when the panel opens; the total label shows this plus the counted
	/// amount.
	/// </summary>
	private int playerPaperclips;
	
	/// <summary>
	/// Seconds until the next count-up step; paperclipIncrement is the size of each step.
	/// </summary>
	private float timerPaperclips;
	private int paperclipIncrement;
	
	/// <summary>
	/// Set by a first registration and consumed by the next Update, which grants the registration
	/// reward.
	/// </summary>
	private bool isAddSocialAwardQueued;
	
	/// <summary>
	/// Replaced in Awake by the colour txtScoreBest has in the scene; used to tint a new high
	/// score.
	/// </summary>
	private Color bestScoreColor = Color.white;
	
	/// <summary>
	/// SHARING_CONNECT is only set by OnShowConnectTab; OnShowTab has no case for it.
	/// </summary>
	private enum eTabType
	{
		PERSONAL,
		FRIENDS,
		GLOBAL,
		SHARING_CONNECT,
		SHARING
	}
	
	private eTabType currentTab;
	/// <summary>
	/// Remembers FRIENDS or GLOBAL while the connect tab is shown, so a successful registration can
	/// open that tab.
	/// </summary>
	private eTabType nextTab;
	/// <summary>
	/// Number of stages listed on the global tab, chosen per mode in OnShowPanel.
	/// </summary>
	private int curNumStages;
	
	/// <summary>
	/// One count-up step every 1/30 s; since the step size is the award divided by 30, a count-up
	/// takes about 30 steps. For example, 150 clips gives steps of 5.
	/// </summary>
	private float intervalPaperclips = 1.0f / 30.0f;
	
	/// <summary>
	/// Row of the local player in the last built score list, or -1 when that player is not in it;
	/// used to scroll to them.
	/// </summary>
	private int topListEntryIndex = -1;
	
	/// <summary>
	/// Real values are set in Awake; OnShowPanel moves the score labels between the normal and
	/// checkpoint layouts.
	/// </summary>
	private Vector3 posScoreNormal = Vector3.zero;
	private Vector3 posScoreBestNormal = Vector3.zero;
	private Vector3 posScoreTimeTrial = Vector3.zero;
	private Vector3 posScoreBestTimeTrial = Vector3.zero;
	
	/// <summary>
	/// Hides the results GUI and its ad while the daily challenge popup is open; the close handler
	/// restores both.
	/// </summary>
	private void OnOpenDailyChallengePopup()
	{
		sprExclamationChallenge.gameObject.SetActive(false);
		
		guiContainer.SetActive(false);
		
		FlurryWrapper.HideAd("GameOverScreen");
		
		pfbPopupDailyChallenge.SetActive(true);
		
		if (PopupDailyChallenge.instance != null) {
			PopupDailyChallenge.instance.Show();
			// Subscribed only when the popup instance exists; otherwise nothing brings the hidden
			// GUI back through this path.
			PopupDailyChallenge.CloseDailyChallengePopupEvent += OnCloseDailyChallengePopup;
		}
		
		GoogleAnalytics.Client.SendEventHit("Game Over", "-> Daily Challenge", "Empty", 0);
	}
	
	/// <summary>
	/// Unsubscribes itself so each opening gets exactly one close callback.
	/// </summary>
	private void OnCloseDailyChallengePopup()
	{
		if (PopupDailyChallenge.instance != null) {
			PopupDailyChallenge.CloseDailyChallengePopupEvent -= OnCloseDailyChallengePopup;
		}
		
		guiContainer.SetActive(true);
		
		FlurryWrapper.ShowAd("GameOverScreen");
	}
	
	/// <summary>
	/// Credits the player's store at once and then adds the same amount to the count-up target.
	/// Counting resumes from the current paperclipCount. The step is the amount divided by 30 with
	/// a minimum of 1: 50 gives 1, and 20 gives 0, which becomes 1.
	/// </summary>
	public void OnAddSocialAward(int socialAward)
	{
		PlayerManager.AddPaperclips(socialAward, true);
		
		paperclipsAwarded += socialAward;
		
		timerPaperclips = intervalPaperclips;
		
		paperclipIncrement = socialAward / 30;
		if (paperclipIncrement <= 0) {
			paperclipIncrement = 1;
		}
	}
	
	/// <summary>
	/// Lowers the target and snaps the shown count to it with no animation. The total is recomputed
	/// from the balance snapshot; PlayerManager is not touched here.
	/// </summary>
	public void OnDeductSocialAward(int socialAward)
	{
		paperclipsAwarded -= socialAward;
		paperclipCount = paperclipsAwarded;
		
		txtPaperclips.Text = "" + paperclipsAwarded;
		txtPaperclipsTotal.Text = "" + (playerPaperclips + paperclipsAwarded).ToString("#,##0");
	}
	
	/// <summary>
	/// Entry point for showing the results. It must run after Awake because it uses the containers
	/// found there. The order matters: work out the high score, save records, then compute the
	/// reward, then open the personal tab, then update stats and choose follow-up popups.
	/// </summary>
	public void OnShowPanel()
	{
		guiContainer.SetActive(true);
		
		// Label used only in analytics events; checkpoint and free modes share one label.
		string strGameType = "Endless Runner";
		if (GameManager.instance.GameMode == eGameMode.TIME_TRIAL ||
			GameManager.instance.GameMode == eGameMode.FREE_MODE) {
			strGameType = "Checkpoint Challenge";
		}
			
		curNumStages = 0;
		if (GameManager.instance.GameMode == eGameMode.TIME_TRIAL ||
			GameManager.instance.GameMode == eGameMode.FREE_MODE) {
			curNumStages = System.Convert.ToInt32(SettingsManager.GetSettingsItem("MAX_STAGES_TT", -1));
		} else {
			curNumStages = System.Convert.ToInt32(SettingsManager.GetSettingsItem("MAX_STAGES", -1));
		}
		
		// Falls back when the setting is missing or not positive: 6 stages for the checkpoint
		// modes and 5 otherwise.
		if (curNumStages <= 0) {
			curNumStages = (GameManager.instance.GameMode == eGameMode.TIME_TRIAL ||
							GameManager.instance.GameMode == eGameMode.FREE_MODE) ?
							6 : 5;
		}
		
		sprExclamationShare.gameObject.SetActive(false);
		sprExclamationChallenge.gameObject.SetActive(false);
		sprExclamationFriends.gameObject.SetActive(false);
		sprExclamationGlobal.gameObject.SetActive(false);
		sprExclamationSticker.gameObject.SetActive(false);
		sprHighScoreIcon.gameObject.SetActive(false);
		
		btnViewAds.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		
		FlurryWrapper.ShowAd("GameOverScreen");
		
		txtErrorMsg.Text = string.Empty;
		
		// The menu character is created once and reused on later shows; its menu animation
		// controller is disabled so this screen can drive its animation clips.
		if (character == null && DataManager.instance != null) {
			character = Instantiate(CharacterManager.instance.GetCharacterSelected(eLocation.MAIN_MENU));
			character.GetComponent<MainMenuCharacterAnimController>().enabled = false;
			character.transform.parent = characterContainer.transform;
			character.transform.localPosition = Vector3.zero;
			character.transform.rotation = Quaternion.Euler(new Vector3(0, 150, 0));
			CharacterSkinner.UpdateSkin(character, CharacterManager.instance.GetCharacterSelectedID());
		}
		
		characterCamera.SetActive(true);
		
		// Stage reached in the run, used for the endless high score rule and the rating prompt.
		stage = PlatformTransitionManager.instance.CurrentStageInGame;
		
		eGameStage bestStage = eGameStage.START;
		int bestScore = 0;
		
		// The checkpoint modes use the TT score, best values and icons, and a right-aligned layout
		// with metres labels. Endless uses the centred layout and may flag a collected sticker.
		if (GameManager.instance.GameMode == eGameMode.TIME_TRIAL ||
			GameManager.instance.GameMode == eGameMode.FREE_MODE) {
			bestStage = PlayerManager.HighStageTT;
			score = GameManager.instance.ScoreTT;
			bestScore = PlayerManager.HighScoreTT;
							
			sprScoreIcon.gameObject.SetActive(false);
			sprScoreBestIcon.gameObject.SetActive(false);
			sprScoreIconTT.gameObject.SetActive(true);
			sprScoreBestIconTT.gameObject.SetActive(true);
			
			txtScore.transform.localPosition = posScoreTimeTrial;
			txtScore.Anchor = SpriteText.Anchor_Pos.Middle_Right;
			txtScore.SetAlignment(SpriteText.Alignment_Type.Right);
			txtScore.SetCharacterSize(80);
			
			txtScore.Text = "" + score;	
			
			txtScoreBest.transform.localPosition = posScoreBestTimeTrial;
			txtScoreBest.Anchor = SpriteText.Anchor_Pos.Middle_Right;
			txtScoreBest.SetAlignment(SpriteText.Alignment_Type.Right);
			txtScoreBest.SetCharacterSize(80);
			
			txtScoreMetres.gameObject.SetActive(true);
			txtScoreBestMetres.gameObject.SetActive(true);
		} else {
			bestStage = PlayerManager.HighStage;
			score = GameManager.instance.Score;
			bestScore = PlayerManager.HighScore;
			
			sprScoreIcon.gameObject.SetActive(true);
			sprScoreBestIcon.gameObject.SetActive(true);
			sprScoreIconTT.gameObject.SetActive(false);
			sprScoreBestIconTT.gameObject.SetActive(false);
			
			txtScore.transform.localPosition = posScoreNormal;
			txtScore.Anchor = SpriteText.Anchor_Pos.Middle_Center;
			txtScore.SetAlignment(SpriteText.Alignment_Type.Center);
			txtScore.SetCharacterSize(95);
			
			txtScore.Text = "" + score;
			
			txtScoreBest.transform.localPosition = posScoreBestNormal;
			txtScoreBest.Anchor = SpriteText.Anchor_Pos.Middle_Center;
			txtScoreBest.SetAlignment(SpriteText.Alignment_Type.Center);
			txtScoreBest.SetCharacterSize(95);
			
			txtScoreMetres.gameObject.SetActive(false);
			txtScoreBestMetres.gameObject.SetActive(false);
			
			if (GameManager.instance.IsStickerCollected()) {
				sprExclamationSticker.gameObject.SetActive(true);
			}
		}
		
		// Checkpoint modes compare score only. Endless compares the stage first: with best stage
		// 3, reaching stage 4 is a high score even with a lower score, and stage 2 never is. The
		// same stage needs a higher score. eGameStage.NULL means no best stage is stored yet.
		IsHighScore = false;
		
		if (GameManager.instance.GameMode == eGameMode.TIME_TRIAL ||
			GameManager.instance.GameMode == eGameMode.FREE_MODE) {
			if (score > bestScore) {
				IsHighScore = true;
			}
		} else {
			if (bestStage == eGameStage.NULL || stage == bestStage) {
				if (score > bestScore) {
					IsHighScore = true;
				}
			} else {
				// Relies on the eGameStage declaration order matching progression order.
				if (stage > bestStage) {
					IsHighScore = true;
				}
			}
		}
		
		if (IsHighScore) {
			// The best label shows the new score, because the stored best is overwritten just
			// below.
			txtScoreBest.Text = "" + score;
			txtScoreTitle.Text = TextManager.GetText("POPUP_GO_NEW_HIGH_SCORE");
			txtScore.SetColor(bestScoreColor);
			txtScoreMetres.SetColor(bestScoreColor);
			
			sprExclamationShare.gameObject.SetActive(true);
			sprExclamationFriends.gameObject.SetActive(true);
			sprExclamationGlobal.gameObject.SetActive(true);
			sprHighScoreIcon.gameObject.SetActive(true);
			
			sprExclamationShare.PlayAnim();
			sprExclamationFriends.PlayAnim();
			sprExclamationGlobal.PlayAnim();
			
			sprHighScoreIcon.PlayAnim();
			
			// The character exists only if DataManager.instance was non-null when it was created
			// above. Otherwise this line and the HighscoreFailLoop line below would dereference null.
			character.GetComponent<Animation>().Play("HighscoreCelebrateLoop");
			
			if (SoundFXManager.instance != null) {
				SoundFXManager.instance.PlayCharacterCelebrate();
			}
			
			if (GameManager.instance.GameMode == eGameMode.TIME_TRIAL ||
				GameManager.instance.GameMode == eGameMode.FREE_MODE) {
				// Stage and score are saved together, so an endless best can hold a lower score
				// than before when it was won by stage.
				PlayerManager.HighStageTT = stage;
				PlayerManager.HighScoreTT = score;
			} else {
				PlayerManager.HighStage = stage;
				PlayerManager.HighScore = score;
			}
			
			if (ScoreboardManager.instance != null) {
				if (ScoreboardManager.instance.IsPlayerRegistered()) {
					// Maps the continue count to a bucket: 0 gives 1, 1 gives 2, 2 gives 3, more
					// than 10 gives 4, and 3 to 10 stay 0.
					int continuesBucket = 0;
					
					if (GameManager.instance.NumContinues > 10) {
						continuesBucket = 4;
					} else {
						switch (GameManager.instance.NumContinues) {
							case 0: { continuesBucket = 1; break; }
							case 1: { continuesBucket = 2; break; }
							case 2: { continuesBucket = 3; break; }
						}
					}
					
					ScoreboardManager.instance.SubmitScore(score,
													(int)GameManager.instance.GameMode,
													CharacterManager.instance.GetCharacterSelectedIndex(),
													(int)PlatformTransitionManager.instance.CurrentStageInGame,
													GameManager.instance.Distance,
													continuesBucket);
					
					// Counted only when a score is actually submitted.
					PlayerManager.NumScoresShared++;
				} else {
					// Unregistered players get analytics events instead;
					// OnRegistrationSuccessEvent submits the run score later if they register from
					// this screen.
					Debug.Log("PopupGameOver->Show: player not registered - score not submitted.");
					
					GoogleAnalytics.Client.SendEventHit("Game Over", "Score - HS(No Sub)", strGameType, score);
					GoogleAnalytics.Client.SendEventHit("Game Over", "Character - HS(No Sub)", strGameType, CharacterManager.instance.GetCharacterSelectedIndex());
					GoogleAnalytics.Client.SendEventHit("Game Over", "Stage - HS(No Sub)", strGameType, (int)PlatformTransitionManager.instance.CurrentStageInGame);
					GoogleAnalytics.Client.SendEventHit("Game Over", "Distance - HS(No Sub)", strGameType, GameManager.instance.Distance);
					GoogleAnalytics.Client.SendEventHit("Game Over", "NumContinues - HS(No Sub)", strGameType, GameManager.instance.NumContinues);
				}
			}
		} else {
			txtScoreBest.Text = "" + bestScore;
			txtScoreTitle.Text = TextManager.GetText("POPUP_GO_SCORE");
			txtScore.SetColor(Color.white);
			txtScoreMetres.SetColor(Color.white);
			
			character.GetComponent<Animation>().Play("HighscoreFailLoop");
			
			if (SoundFXManager.instance != null) {
				SoundFXManager.instance.PlayCharacterLose();
			}
			
			GoogleAnalytics.Client.SendEventHit("Game Over", "Score", strGameType, score);
			GoogleAnalytics.Client.SendEventHit("Game Over", "Character", strGameType, CharacterManager.instance.GetCharacterSelectedIndex());
			GoogleAnalytics.Client.SendEventHit("Game Over", "Stage", strGameType, (int)PlatformTransitionManager.instance.CurrentStageInGame);
			GoogleAnalytics.Client.SendEventHit("Game Over", "Distance", strGameType, GameManager.instance.Distance);
			GoogleAnalytics.Client.SendEventHit("Game Over", "NumContinues", strGameType, GameManager.instance.NumContinues);
		}
		
		// Snapshots the balance before this run's award and moves the stored bonus into the award,
		// resetting it to 0 so it is not granted twice.
		playerPaperclips = PlayerManager.GetPaperclips();
		paperclipCount = 0;
		paperclipsAwarded = PlayerManager.GetPaperclipsBonus();
		PlayerManager.SetPaperclipsBonus(0);
				
		// Uses the pre-update bestScore local and ignores stages. An endless run that wins on
		// stage with a lower score gets no bonus, and a higher score on an earlier stage still
		// earns one.
		if (score > bestScore) {
			float multiplier = 0.0f;
			
			if (GameManager.instance.GameMode == eGameMode.TIME_TRIAL ||
				GameManager.instance.GameMode == eGameMode.FREE_MODE) {
				// Checkpoint modes: a score of 2450 rounds down to 2000, so the multiplier is 3
				// and the bonus is 2450 × 0.03 = 73 after truncation.
				int scoreToThousand = score - (score % 1000);
				int thousandsPlusOne = (scoreToThousand / 1000) + 1;
				multiplier = thousandsPlusOne;
			} else {
				// Endless: a score of 345 rounds down to 300, so the multiplier is 4 × 10 = 40 and
				// the bonus is 345 × 0.4 = 138. A score of 650 gives 70 and 455, which the clamp
				// cuts to 200.
				int scoreToHundred = score - (score % 100);
				int hundredsPlusOne = (scoreToHundred / 100) + 1;
				multiplier = hundredsPlusOne * 10.0f;
			}
			
			int bonusPaperclips = (int)(score * (multiplier / 100.0f));
			
			bonusPaperclips = Mathf.Clamp(bonusPaperclips, 0, 200);
			paperclipsAwarded += bonusPaperclips;
			
			Debug.Log("Bonus Paperclips: " + bonusPaperclips);
		}
		
		if (GameManager.instance.GameMode == eGameMode.TIME_TRIAL ||
			GameManager.instance.GameMode == eGameMode.FREE_MODE) {
			if (GameManager.instance.IsTimeTrialCompleted) {
				// Added after the clamp, so the completion award is not capped at 200.
				paperclipsAwarded += System.Convert.ToInt32(SettingsManager.GetSettingsItem("TIME_TRIAL_AWARD_COMPLETION", -1));
			}
		}
		
		// The count-up starts from 0 against the old balance; Update raises both labels.
		txtPaperclips.Text = "" + paperclipCount;
		txtPaperclipsTotal.Text = "" + playerPaperclips.ToString("#,##0");
		
		if (GameManager.instance.GameMode == eGameMode.TIME_TRIAL ||
			GameManager.instance.GameMode == eGameMode.FREE_MODE) {
			txtPaperclips.SetCharacterSize(80);
		} else {
			txtPaperclips.SetCharacterSize(95);
		}
		
		// The animation starts only when something was awarded; a zero award leaves both labels as
		// set above.
		if (paperclipsAwarded > 0) {
			sprPaperclipIcon.PlayAnim();
			
			timerPaperclips = intervalPaperclips;
			
			paperclipIncrement = paperclipsAwarded / 30;
			if (paperclipIncrement <= 0) {
				paperclipIncrement = 1;
			}
		}
		
		currentTab = eTabType.PERSONAL;
		nextTab = currentTab;
		// Always opens on the personal tab, resetting any tab left from a previous show.
		OnShowTab(currentTab);
		
		LightManager.instance.SetGameOverMenuLight();
		
		if (GameManager.instance.GameMode == eGameMode.TIME_TRIAL ||
			GameManager.instance.GameMode == eGameMode.FREE_MODE) {
			PlayerManager.TotalRunsTT++;
			
			// Checkpoint runs add GameManager.instance.Score to the lifetime leaves, not the
			// ScoreTT value used as score above.
			PlayerManager.TotalLeaves += GameManager.instance.Score;
			
			if (GameManager.instance.Distance > PlayerManager.LongestRunTT) {
				PlayerManager.LongestRunTT = GameManager.instance.Distance;
			}
		} else {
			PlayerManager.TotalRuns++;
			
			PlayerManager.TotalLeaves += score;
			
			if (GameManager.instance.Distance > PlayerManager.LongestRun) {
				PlayerManager.LongestRun = GameManager.instance.Distance;
			}
			
			if (GameManager.instance.TotalFeathersCollected > PlayerManager.MaxFeathersInRun) {
				PlayerManager.MaxFeathersInRun = GameManager.instance.TotalFeathersCollected;
			}
		}
		
		// Trick and acorn stats are updated in every mode.
		PlayerManager.TotalTricks += GameManager.instance.NumTrickJumps;
		
		if (GameManager.instance.NumTrickJumps > PlayerManager.MaxTricksInRun) {
			PlayerManager.MaxTricksInRun = GameManager.instance.NumTrickJumps;
		}
		
		if (GameManager.instance.NumAcorns > PlayerManager.MaxAcornsInRun) {
			PlayerManager.MaxAcornsInRun = GameManager.instance.NumAcorns;
		}
		
		FlurryWrapper.Log("Game", "Event", new string[] {"TotalFeatherCollected", "" + GameManager.instance.TotalFeathersCollected});
		
		PlayerManager.UpdateAchievements(eGameStage.NULL);
		
		// Passes the full award: the stored bonus, run bonus and any completion award.
		GameManager.instance.OnUpdatePaperclips(paperclipsAwarded, false);
		
		PlayerManager.UpdateDailyChallengeData(GameManager.instance.Score,
											   GameManager.instance.NumAcorns,
											   GameManager.instance.NumOwls,
											   GameManager.instance.NumTrickJumps,
											   GameManager.instance.NumIceReversals,
											   GameManager.instance.TotalFeathersCollected,
											   GameManager.instance.NumBonusLeavesUnlocked,
											   IsHighScore,
											   true);
		
		GoogleAnalytics.Client.SendEventHit("Game Over", "Paperclips Awarded", strGameType, paperclipsAwarded);
		GoogleAnalytics.Client.SendEventHit("Game Over", "Acorns", strGameType, GameManager.instance.NumAcorns);
		GoogleAnalytics.Client.SendEventHit("Game Over", "Owls", strGameType, GameManager.instance.NumOwls);
		GoogleAnalytics.Client.SendEventHit("Game Over", "Trick Jumps", strGameType, GameManager.instance.NumTrickJumps);
		GoogleAnalytics.Client.SendEventHit("Game Over", "Ice Reversals", strGameType, GameManager.instance.NumIceReversals);
		
		if (GameManager.instance.GameMode == eGameMode.ENDLESS) {
			GoogleAnalytics.Client.SendEventHit("Game Over", "Feather Collected", strGameType, GameManager.instance.TotalFeathersCollected);
			GoogleAnalytics.Client.SendEventHit("Game Over", "Bonus Leaves", strGameType, GameManager.instance.NumBonusLeavesUnlocked);
		}
		
		// Runs only until the unlock flag is stored as 1. When lifetime leaves pass the threshold,
		// the method shows the unlock popup, stores the flag and returns early. That skips the
		// daily challenge popup, the rating prompt and the final screen hit for this show.
		if (!PlayerPrefsWrapper.HasKey("CHECKPOINT_CHALLENGE_UNLOCKED") ||
			PlayerPrefsWrapper.GetInt("CHECKPOINT_CHALLENGE_UNLOCKED", 0) != 1) {
			int totalLeavesNeeded = System.Convert.ToInt32(SettingsManager.GetSettingsItem("LEAVES_NEEDED_FOR_CHALLENGE_UNLOCK", -1));
			
			if (PlayerManager.TotalLeaves > totalLeavesNeeded) {
				if (PopupUnlockChallenge.instance != null) {
					PopupUnlockChallenge.instance.Show(true);
				}
				
				PlayerPrefsWrapper.SetInt("CHECKPOINT_CHALLENGE_UNLOCKED", 1);
				
				GoogleAnalytics.Client.SendEventHit("Game Over", "Unlocked Checkpoint Challenge", "Total Runs", PlayerManager.TotalRuns);
				
				return;
			}
		}
		
		bool isShowingOtherPopup = false;
		
		// An open daily challenge popup takes precedence over the rating prompt.
		if (!DailyChallengeManager.IsDailyChallengeCompleted()) {
			if (DailyChallengeManager.CheckDailyChallenge()) {
				OnOpenDailyChallengePopup();
				isShowingOtherPopup = true;
			}
		}
		
		// The prompt is offered only from COTTAGE onward in stage order. The event is sent even
		// when the prompt is skipped because this version was already rated.
		if (!isShowingOtherPopup && stage >= eGameStage.COTTAGE) {
			if (UniRate.Instance != null) {
				if (!UniRate.Instance.ratedThisVersion) {
					UniRate.Instance.ShowPrompt();
				}
			}
			
			GoogleAnalytics.Client.SendEventHit("Game Over", "-> Rate Us", "Empty", 0);
		}
		
		GoogleAnalytics.Client.SendScreenHit("Game Over");
	}
	
	/// <summary>
	/// Hides the ad, character camera and GUI; the spawned character is kept for the next show.
	/// </summary>
	public void OnKillPanel()
	{
		FlurryWrapper.HideAd("GameOverScreen");
		
		characterCamera.SetActive(false);
		guiContainer.SetActive(false);
	}
	
	// EVENTS
	// --------------------------------------------------------------------------
	void Awake()
	{
		// The child objects are looked up by name, so these names must match the prefab hierarchy;
		// a missing one throws when .gameObject is read.
		instance = this;
		
		guiContainer = transform.FindChild("Container").gameObject;
		characterContainer = characterCamera.transform.FindChild("Container").gameObject;
		
		containerPersonal = guiContainer.transform.FindChild("ContainerPersonal").gameObject;
		containerFriends = guiContainer.transform.FindChild("ContainerFriends").gameObject;
		containerGlobal = guiContainer.transform.FindChild("ContainerGlobal").gameObject;
		containerConnect = guiContainer.transform.FindChild("ContainerConnect").gameObject;
		containerShare = guiContainer.transform.FindChild("ContainerShare").gameObject;
		
		// Taken from the scene before any code recolours the labels.
		bestScoreColor = txtScoreBest.Color;
		
		isAddSocialAwardQueued = false;
		
		// Local positions of the score labels for each layout; the checkpoint layout moves both
		// labels to the right.
		posScoreNormal = new Vector3(-50.0f, 18, -3.0f);
		posScoreBestNormal = new Vector3(160.0f, 18, -3.0f);
		posScoreTimeTrial = new Vector3(11.0f, 18, -3.0f);
		posScoreBestTimeTrial = new Vector3(232.0f, 18, -3.0f);
	}
	
	// Use this for initialization
	void Start()
	{
		// The screen starts hidden until OnShowPanel is called.
		guiContainer.SetActive(false);
		characterCamera.SetActive(false);
		
		currentTab = eTabType.PERSONAL;
		nextTab = currentTab;
	}
	
	// Update is called once per frame
	void Update()
	{
		// The registration reward is granted on the frame after registration succeeds, using 50
		// when the setting is empty. A value that is not an integer makes int.Parse throw.
		if (isAddSocialAwardQueued) {
			isAddSocialAwardQueued = false;
			
			string paperclipsReward = SettingsManager.GetSettingsItem("REGISTER_FOR_LEADERBOARD", -1);
			if (string.IsNullOrEmpty(paperclipsReward)) {
				paperclipsReward = "50";
			}
			
			OnAddSocialAward(int.Parse(paperclipsReward));
		}
		
		// Count-up: each time the timer runs out, paperclipCount grows by one step. For an award
		// of 100 the step is 3; the 34th step reaches 102, which is snapped to 100, and then both
		// labels pulse.
		if (paperclipCount < paperclipsAwarded) {
			timerPaperclips -= Time.deltaTime;
			
			if (timerPaperclips <= 0) {
				paperclipCount += paperclipIncrement;
				
				if (paperclipCount >= paperclipsAwarded) {
					paperclipCount = paperclipsAwarded;
					timerPaperclips = 0;
					
					// Scales the background and total up to 1.2 and back in a ping-pong loop;
					// estimated time keeps the tween running independent of Time.timeScale.
					LeanTween.scale(paperclipsBg, new Vector3(1.2f, 1.2f, 1), 0.15f).setEase(LeanTweenType.easeOutQuad).setLoopPingPong().setRepeat(4).setUseEstimatedTime(true);
					LeanTween.scale(txtPaperclipsTotal.gameObject, new Vector3(1.2f, 1.2f, 1), 0.15f).setEase(LeanTweenType.easeOutQuad).setLoopPingPong().setRepeat(4).setUseEstimatedTime(true);
				} else {
					timerPaperclips = intervalPaperclips;
				}
				
				txtPaperclips.Text = "" + paperclipCount;
				txtPaperclipsTotal.Text = "" + (playerPaperclips + paperclipCount).ToString("#,##0");
			}
		}
		
		// Escape restarts the run only while the results GUI is visible.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if (guiContainer.activeSelf) {
				OnExitPanel();
			}
		}
	}
	
	/// <summary>
	/// In the editor it only logs. Elsewhere it buys the store item closest to quantity 1 and locks
	/// the view until PurchaseEventComplete runs.
	/// </summary>
	private void OnBuyPaperclips()
	{
		if (Application.isEditor) {
			Debug.Log("Buy Paperclips");
			return;
		}
		
		if (IAPManager.instance != null) {
			IAPItem item = IAPManager.instance.GetIAPItemToNearestQuantity(1);
			
			if (item != null) {
				Helpers.LockView(true);
				// Assigned rather than added, so it replaces any earlier purchase callback.
				IAPManager.DelegatePurchaseCompleted = PurchaseEventComplete;
				IAPManager.instance.PurchaseProduct(item.GameID);
			} else {
				GoogleAnalytics.Client.SendEventHit("GameOver", "Buy Paperclips", "Nearest Quantity Item Not Found", 0);
			}
		} else {
			GoogleAnalytics.Client.SendEventHit("GameOver", "Buy Paperclips", "IAPManager Available", 0);
		}
	}
	
	/// <summary>
	/// Always clears the callback and unlocks the view, whatever the outcome. On success it credits
	/// the item quantity and animates it the same way as OnAddSocialAward.
	/// </summary>
	private void PurchaseEventComplete(bool bSuccess, IAPItem PurchasedItem, eIAPReturnCode ErrorCode)
	{
		IAPManager.DelegatePurchaseCompleted = null;
		Helpers.LockView(false);
		
		FlurryWrapper.Log("GUI", "Event", new string[] {"IAPComplete",bSuccess ? "Success" : "Failure"});
		
		if (bSuccess) {
			if (PurchasedItem != null) {
				FlurryWrapper.Log("GUI", "Event", new string[] {"BuyIAP",PurchasedItem.Quantity+"","Location","PopupContinue"});
				
				int reward = PurchasedItem.Quantity;
				
				PlayerManager.AddPaperclips(reward, true);
				
				paperclipsAwarded += reward;
				
				timerPaperclips = intervalPaperclips;
				
				paperclipIncrement = reward / 30;
				if (paperclipIncrement <= 0) {
					paperclipIncrement = 1;
				}
			}
		}
		
		GoogleAnalytics.Client.SendEventHit("Game Over", "Buy Paperclips", "Success", bSuccess ? 1 : 0);
	}
	
	private void OnExitPanel()
	{
		FlurryWrapper.HideAd("GameOverScreen");
		
		if (SoundFXManager.instance != null) {
			SoundFXManager.instance.PlaySound("BtnClickDouble");
		}
		// Restarts through GameManager; OnKillPanel is not called here.
		GameManager.instance.OnStartReset();
	}

	private void OnGoToMainMenu()
	{
		FlurryWrapper.HideAd("GameOverScreen");
		
		if (SoundFXManager.instance != null) {
			SoundFXManager.instance.PlaySound("BtnClickDouble");
		}
		GameManager.instance.OnGoToMainMenu();
		
		GoogleAnalytics.Client.SendEventHit("Game Over", "-> Main Menu", "Empty", 0);
	}
	
	private void OnGoToCharacterMenu()
	{
		FlurryWrapper.HideAd("GameOverScreen");
		
		if (SoundFXManager.instance != null) {
			SoundFXManager.instance.PlaySound("BtnClickDouble");
		}
		GameManager.instance.OnGoToCharacterMenu();
		
		GoogleAnalytics.Client.SendEventHit("Game Over", "-> Character Menu", "Empty", 0);
	}
	
	private void OnGoToShopMenu()
	{
		FlurryWrapper.HideAd("GameOverScreen");
		
		if (SoundFXManager.instance != null) {
			SoundFXManager.instance.PlaySound("BtnClickDouble");
		}
		GameManager.instance.OnGoToShopMenu();
		
		GoogleAnalytics.Client.SendEventHit("Game Over", "-> Shop", "Empty", 0);
	}
	
	private string GetADCZone ()
	{
		return "YOUR_ADCOLONY_ZONE_ID";
	}

	private void OnViewAds()
	{
		if (SoundFXManager.instance != null) {
			SoundFXManager.instance.PlaySound("BtnClickSingle");
		}

		FlurryWrapper.Log("GUI", "Enter", new string[] {"Screen","WatchVideo"});

		// Callbacks are assigned, not added, before the video is requested, so each request
		// replaces the previous handlers.
		AdColony.OnVideoStarted = OnVideoStarted;
		AdColony.OnVideoFinished = OnVideoFinished;
		AdColony.OnV4VCResult = OnV4VCResult;

		AdColony.ShowV4VC (false, GetADCZone());
	}

	/// <summary>
	/// Music is stopped while the video plays, and OnVideoFinished starts it again.
	/// </summary>
	private void OnVideoStarted()
	{
		if (AudioManager.instance != null) {
            AudioManager.instance.playBackgroundMusic(false, false, false);
		}

		GoogleAnalytics.Client.SendEventHit("Game Over", "AdColony Video Started", "Success", 1);
	}

	private void OnVideoFinished(bool bAdShown)
	{
		if (AudioManager.instance != null) {
			AudioManager.instance.playBackgroundMusic(true, true, false);
		}
	}
	
	/// <summary>
	/// The reward comes from the settings, with 20 as the default; the amount passed in is not
	/// used. The result callback is cleared after one result.
	/// </summary>
	public void OnV4VCResult(bool success, string name, int amount)
	{
		if (success) {
			string paperclipsReward = SettingsManager.GetSettingsItem("SHOP_ADVERT_ADCOLONY", -1);
			if (string.IsNullOrEmpty(paperclipsReward)) {
				paperclipsReward = "20";
			}
			
			OnAddSocialAward(int.Parse(paperclipsReward));
			FlurryWrapper.Log("GUI", "Event", new string[] {"EarnPaperclips",PanelAdvertsManager.eAdvertType.AdColony.ToString()});
		}
		
		GoogleAnalytics.Client.SendEventHit("Game Over", "AdColony", "Success", success ? 1 : 0);

		AdColony.OnV4VCResult = null;
	}
	
	private void OnShowSocialPopup()
	{
		sprExclamationShare.gameObject.SetActive(false);
		OnShowTab(eTabType.SHARING);
		
		if (SoundFXManager.instance != null) {
			SoundFXManager.instance.PlaySound("BtnClickDouble");
		}
	}
	
	/// <summary>
	/// SHARING uses the personal radio button. SHARING_CONNECT has no case, so passing it does
	/// nothing.
	/// </summary>
	private void OnShowTab(eTabType type)
	{
		switch (type) {
			case eTabType.PERSONAL: {
				OnShowPersonalTab();
				
				rBtnPersonal.controlIsEnabled = true;
				rBtnPersonal.SetState(0);
				rBtnPersonal.ResetRadioButtonsInGroup();
				
				GoogleAnalytics.Client.SendScreenHit("Game Over -> Personal");
				
				break;
			}
			case eTabType.FRIENDS: {
				sprExclamationFriends.gameObject.SetActive(false);
				OnShowFriendsTab();
				
				rBtnFriends.controlIsEnabled = true;
				rBtnFriends.SetState(0);
				rBtnFriends.ResetRadioButtonsInGroup();
				
				GoogleAnalytics.Client.SendScreenHit("Game Over -> Friends");
				
				break;
			}
			case eTabType.GLOBAL: {
				sprExclamationGlobal.gameObject.SetActive(false);
				OnShowGlobalTab();
				
				rBtnGlobal.controlIsEnabled = true;
				rBtnGlobal.SetState(0);
				rBtnGlobal.ResetRadioButtonsInGroup();
				
				GoogleAnalytics.Client.SendScreenHit("Game Over -> Global");
				
				break;
			}
			case eTabType.SHARING: {
				OnShowShareTab();
				
				rBtnPersonal.controlIsEnabled = true;
				rBtnPersonal.SetState(0);
				rBtnPersonal.ResetRadioButtonsInGroup();
				
				GoogleAnalytics.Client.SendScreenHit("Game Over -> Sharing");
				
				break;
			}
		}
	}
	
	/// <summary>
	/// Clears all three scroll lists so that earlier results are discarded when returning to the
	/// personal tab.
	/// </summary>
	private void OnShowPersonalTab()
	{
		currentTab = eTabType.PERSONAL;
		
		scrollListFriendScores.ClearList(true);
		scrollListGlobalScores.ClearList(true);
		scrollListGlobalStages.ClearList(true);
		
		containerPersonal.SetActive(true);
		containerFriends.SetActive(false);
		containerGlobal.SetActive(false);
		containerConnect.SetActive(false);
		containerShare.SetActive(false);
		
		// Restarts the icon animation only if the count-up is still running.
		if (paperclipCount < paperclipsAwarded) {
			sprPaperclipIcon.PlayAnim();
		}
		
		txtErrorMsg.Text = string.Empty;
		
		if (SoundFXManager.instance != null) {
			SoundFXManager.instance.PlaySound("BtnClickSingle");
		}
	}
	
	/// <summary>
	/// An unregistered player is sent to the connect tab with FRIENDS remembered. Without a
	/// scoreboard manager, the friends container opens with an error message.
	/// </summary>
	private void OnShowFriendsTab()
	{
		if (ScoreboardManager.instance != null) {
			if (!ScoreboardManager.instance.IsPlayerRegistered()) {
				nextTab = eTabType.FRIENDS;
				
				OnShowConnectTab();
				
				return;
			}
		}
		
		currentTab = eTabType.FRIENDS;
		
		sprExclamationFriends.gameObject.SetActive(false);
		
		containerPersonal.SetActive(false);
		containerFriends.SetActive(true);
		containerGlobal.SetActive(false);
		containerConnect.SetActive(false);
		containerShare.SetActive(false);
		
		txtErrorMsg.Text = string.Empty;
		
		if (ScoreboardManager.instance != null) {
			if (ScoreboardManager.instance.IsPlayerRegistered()) {
				// Both handlers are subscribed before the request, and each handler removes both,
				// so only one outcome is handled.
				ScoreboardManager.GetScoreboardSuccessEvent += OnGetScoreboardSuccessEvent;
				ScoreboardManager.GetScoreboardFailEvent += OnGetScoreboardFailEvent;
				ScoreboardManager.instance.GetScoreboard((int)GameManager.instance.GameMode,
														 true,
														 ScoreboardManager.eScoreTime.AllTime,
														 1,
														 10,
														 -1);
			} else {
				// do nothing - registration needed
			}
		} else {
			txtErrorMsg.Text = TextManager.GetText("POPUP_ERROR_NO_FRIENDS_LIST");
		}
		
		if (SoundFXManager.instance != null) {
			SoundFXManager.instance.PlaySound("BtnClickSingle");
		}
	}
	
	/// <summary>
	/// Resets to stage 1 and rebuilds the stage list. OnSelectStageEvent(0) then steps back, is
	/// clamped to 1, and requests the stage 1 scores.
	/// </summary>
	private void OnShowGlobalTab()
	{
		if (ScoreboardManager.instance != null) {
			if (!ScoreboardManager.instance.IsPlayerRegistered()) {
				nextTab = eTabType.GLOBAL;
				
				OnShowConnectTab();
				
				return;
			}
		}
		
		currentTab = eTabType.GLOBAL;
		
		sprExclamationGlobal.gameObject.SetActive(false);
		
		containerPersonal.SetActive(false);
		containerFriends.SetActive(false);
		containerGlobal.SetActive(true);
		containerConnect.SetActive(false);
		containerShare.SetActive(false);
		
		currentGlobalStage = 1;
		
		BuildScrollListStages();
		
		OnSelectStageEvent(0);
		
		if (SoundFXManager.instance != null) {
			SoundFXManager.instance.PlaySound("BtnClickSingle");
		}
	}
	
	/// <summary>
	/// Opens the sharing container only; it makes no scoreboard request.
	/// </summary>
	private void OnShowShareTab()
	{
		currentTab = eTabType.SHARING;
		
		containerPersonal.SetActive(false);
		containerFriends.SetActive(false);
		containerGlobal.SetActive(false);
		containerConnect.SetActive(false);
		containerShare.SetActive(true);
		
		txtErrorMsg.Text = string.Empty;
		
		if (SoundFXManager.instance != null) {
			SoundFXManager.instance.PlaySound("BtnClickSingle");
		}
	}
	
	/// <summary>
	/// The reward text uses the setting, with 20 shown when it is empty.
	/// </summary>
	private void OnShowConnectTab()
	{
		currentTab = eTabType.SHARING_CONNECT;
		
		containerPersonal.SetActive(false);
		containerFriends.SetActive(false);
		containerGlobal.SetActive(false);
		containerConnect.SetActive(true);
		containerShare.SetActive(false);
		
		txtErrorMsg.Text = string.Empty;
		
		string paperclipsReward = SettingsManager.GetSettingsItem("SOCIALSHARING_PAPERCLIP_AWARD", -1);
		if (string.IsNullOrEmpty(paperclipsReward)) {
			paperclipsReward = "20";
		}
		
		txtConnectReward.Text = TextManager.GetText("POPUP_GO_BTN_CONNECT_02") + " " + paperclipsReward;
		
		Resources.UnloadUnusedAssets();
		
		if (SoundFXManager.instance != null) {
			SoundFXManager.instance.PlaySound("BtnClickSingle");
		}
	}
	
	/// <summary>
	/// Input stays blocked until a registration event arrives. Both handlers are subscribed before
	/// Register is called.
	/// </summary>
	private void OnConnectToLeaderboard()
	{
		if (ScoreboardManager.instance != null) {
			UIManager.instance.blockInput = true;
			
			ScoreboardManager.instance.LogEventCounters();
			
			ScoreboardManager.RegistrationSuccessEvent += OnRegistrationSuccessEvent;
			ScoreboardManager.RegistrationFailEvent += OnRegistrationFailEvent;
			
			GoogleAnalytics.Client.SendEventHit("Game Over", "Leaderboard - Registration Attempt", "Empty", 0);
			
			ScoreboardManager.instance.Register();
		}
	}
	
	/// <summary>
	/// Unsubscribes both handlers and unblocks input. The reward is queued only on the first
	/// registration, as guarded by the stored flag. The run score is then submitted whether or not
	/// it was a high score, and the remembered tab is opened.
	/// </summary>
	private void OnRegistrationSuccessEvent()
	{
		ScoreboardManager.instance.LogEventCounters();
		
		ScoreboardManager.RegistrationSuccessEvent -= OnRegistrationSuccessEvent;
		ScoreboardManager.RegistrationFailEvent -= OnRegistrationFailEvent;
		
		UIManager.instance.blockInput = false;
		
		if (!PlayerManager.RegisteredForLeaderboard) {
			PlayerManager.RegisteredForLeaderboard = true;
			isAddSocialAwardQueued = true;
		}
		
		int continuesBucket = 0;
		
		if (GameManager.instance.NumContinues > 10) {
			continuesBucket = 4;
		} else {
			switch (GameManager.instance.NumContinues) {
				case 0: { continuesBucket = 1; break; }
				case 1: { continuesBucket = 2; break; }
				case 2: { continuesBucket = 3; break; }
			}
		}
		
		ScoreboardManager.instance.SubmitScore(score,
											(int)GameManager.instance.GameMode,
											CharacterManager.instance.GetCharacterSelectedIndex(),
											(int)PlatformTransitionManager.instance.CurrentStageInGame,
											GameManager.instance.Distance,
											continuesBucket);
		
		if (nextTab == eTabType.FRIENDS) {
			OnShowFriendsTab();
		} else if (nextTab == eTabType.GLOBAL) {
			OnShowGlobalTab();
		}
		
		GoogleAnalytics.Client.SendEventHit("Game Over", "Leaderboard - Registration Success", "Empty", 0);
	}
	
	/// <summary>
	/// On failure it unsubscribes, unblocks input and returns to the personal tab; nextTab keeps
	/// its old value.
	/// </summary>
	private void OnRegistrationFailEvent(string error)
	{
		ScoreboardManager.RegistrationSuccessEvent -= OnRegistrationSuccessEvent;
		ScoreboardManager.RegistrationFailEvent -= OnRegistrationFailEvent;
		
		UIManager.instance.blockInput = false;
		
		OnShowPersonalTab();
		
		GoogleAnalytics.Client.SendEventHit("Game Over", "Leaderboard - Registration Fail", "Empty", 0);
	}
	
	/// <summary>
	/// Builds the list for whichever tab is current; any tab other than FRIENDS is handled as
	/// global. It scrolls to the player's row if found, otherwise to the top.
	/// </summary>
	private void OnGetScoreboardSuccessEvent(int totalScores, List<PlayerScore> scores)
	{
		ScoreboardManager.GetScoreboardSuccessEvent -= OnGetScoreboardSuccessEvent;
		ScoreboardManager.GetScoreboardFailEvent -= OnGetScoreboardFailEvent;
		
		BuildScrollList(scores);
		
		if (currentTab == eTabType.FRIENDS) {
			scrollListFriendScores.controlIsEnabled = true;
			scrollListGlobalScores.controlIsEnabled = false;
			
			if (topListEntryIndex != -1) {
				scrollListFriendScores.ScrollToItem(topListEntryIndex, 0.4f);
			} else {
				scrollListFriendScores.ScrollListTo(0);
			}
			
			GoogleAnalytics.Client.SendEventHit("Game Over", "Get Friends Scoreboard", "Success", 1);
		} else {
			scrollListFriendScores.controlIsEnabled = false;
			scrollListGlobalScores.controlIsEnabled = true;
			
			if (topListEntryIndex != -1) {
				scrollListGlobalScores.ScrollToItem(topListEntryIndex, 0.4f);
			} else {
				scrollListGlobalScores.ScrollListTo(0);
			}
			
			GoogleAnalytics.Client.SendEventHit("Game Over", "Get Global Scoreboard", "Success", 1);
		}
	}
	
	private void OnGetScoreboardFailEvent()
	{
		ScoreboardManager.GetScoreboardSuccessEvent -= OnGetScoreboardSuccessEvent;
		ScoreboardManager.GetScoreboardFailEvent -= OnGetScoreboardFailEvent;
		
		scrollListFriendScores.ClearList(true);
		scrollListGlobalScores.ClearList(true);
		
		txtErrorMsg.Text = TextManager.GetText("POPUP_ERROR_NO_FRIENDS_LIST");
		
		if (currentTab == eTabType.FRIENDS) {
			GoogleAnalytics.Client.SendEventHit("Game Over", "Get Friends Scoreboard", "Success", 0);
		} else {
			GoogleAnalytics.Client.SendEventHit("Game Over", "Get Global Scoreboard", "Success", 0);
		}
	}
	
	/// <summary>
	/// Rebuilds the list from scratch; a null or empty list leaves both lists cleared and
	/// topListEntryIndex at -1.
	/// </summary>
	private void BuildScrollList(List<PlayerScore> scores)
	{
		scrollListFriendScores.ClearList(true);
		scrollListGlobalScores.ClearList(true);
		
		UIListItemContainer item = null;
		
		topListEntryIndex = -1;
		
		if (scores != null) {
			if (scores.Count > 0) {
				for (int i = 0; i < scores.Count; i++) {
					if (currentTab == eTabType.FRIENDS) {
						item = (UIListItemContainer) scrollListFriendScores.CreateItem(pfbItemPlayerScore);
						
						ScrollListItemPlayerScore entry = item.transform.FindChild("Manager").GetComponent<ScrollListItemPlayerScore>();
						
						bool isPlayer = false;
						
						// The row is marked as the player when its id matches the stored
						// scoreboard id; only the first match sets the scroll target.
						string playerID = PlayerPrefsWrapper.GetString("ScoreboardManager_PlayerID", string.Empty);
						if (playerID == scores[i].playerid) {
							isPlayer = true;
							
							if (topListEntryIndex == -1) {
								topListEntryIndex = i;
							}
						}
						
						entry.Init(scores[i].fields.GetInt("character"),
								   (int)scores[i].rank,
								   scores[i].playername,
								   scores[i].fields.GetInt("stage"),
								   (int)scores[i].points,
								   isPlayer,
								   scores[i].fields.GetInt("numContinues"));
					} else {
						item = (UIListItemContainer) scrollListGlobalScores.CreateItem(pfbItemGlobalScore);
						
						ScrollListItemGlobalScore entry = item.transform.FindChild("Manager").GetComponent<ScrollListItemGlobalScore>();
						
						bool isPlayer = false;
						
						string playerID = PlayerPrefsWrapper.GetString("ScoreboardManager_PlayerID", string.Empty);
						if (playerID == scores[i].playerid) {
							isPlayer = true;
							
							if (topListEntryIndex == -1) {
								topListEntryIndex = i;
							}
						}
						
						// Global rows take the same values as friend rows except the stage.
						entry.Init(scores[i].fields.GetInt("character"),
								   (int)scores[i].rank,
								   scores[i].playername,
								   (int)scores[i].points,
								   isPlayer,
								   scores[i].fields.GetInt("numContinues"));
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Checkpoint modes leave the last item unlabelled: with 6 stages the items read STAGE 01 to
	/// STAGE 05 followed by one blank. Endless with 5 stages lists STAGE 01 to STAGE 05.
	/// </summary>
	private void BuildScrollListStages()
	{
		scrollListGlobalStages.ClearList(true);
		
		UIListItem item = null;
		
		if (GameManager.instance.GameMode == eGameMode.TIME_TRIAL ||
			GameManager.instance.GameMode == eGameMode.FREE_MODE) {
			for (int i = 1; i <= curNumStages; i++) {
				item = (UIListItem) scrollListGlobalStages.CreateItem(pfbItemGlobalStage);
				
				if (i < curNumStages) {
					item.Text = "STAGE " + i.ToString("00");
				} else {
					item.Text = string.Empty;
				}
			}
		} else {
			for (int i = 1; i <= curNumStages; i++) {
				item = (UIListItem) scrollListGlobalStages.CreateItem(pfbItemGlobalStage);
				
				item.Text = "STAGE " + i.ToString("00");
			}
		}
	}
	
	/// <summary>
	/// Direction 0 steps back and any other value steps forward, clamped to 1..curNumStages. The
	/// stage is one-based, so the list item and sprite frame use the stage minus 1.
	/// </summary>
	private void OnSelectStageEvent(int direction)
	{
		if (direction == 0) {
			currentGlobalStage--;
			if (currentGlobalStage < 1) {
				currentGlobalStage = 1;
			}
		} else {
			currentGlobalStage++;
			if (currentGlobalStage > curNumStages) {
				currentGlobalStage = curNumStages;
			}
		}
		
		scrollListGlobalStages.ScrollToItem(currentGlobalStage - 1, 0.3f);
		
		sprGlobalStageBg.PlayAnim(currentGlobalStage - 1);
		
		txtErrorMsg.Text = string.Empty;
		
		if (ScoreboardManager.instance != null) {
			if (ScoreboardManager.instance.IsPlayerRegistered()) {
				int stageFilter = currentGlobalStage;
				
				if (GameManager.instance.GameMode == eGameMode.TIME_TRIAL ||
					GameManager.instance.GameMode == eGameMode.FREE_MODE) {
					// In checkpoint modes the final, unlabelled entry requests filter 12 instead
					// of its position.
					if (currentGlobalStage == curNumStages) {
						stageFilter = 12;
					}
				}
				
				ScoreboardManager.GetScoreboardSuccessEvent += OnGetScoreboardSuccessEvent;
				ScoreboardManager.GetScoreboardFailEvent += OnGetScoreboardFailEvent;
				ScoreboardManager.instance.GetScoreboard((int)GameManager.instance.GameMode,
														 false,
														 ScoreboardManager.eScoreTime.AllTime,
														 1,
														 10,
														 stageFilter);
			} else {
				// do nothing - registration needed
			}
		} else {
			txtErrorMsg.Text = TextManager.GetText("POPUP_ERROR_NO_FRIENDS_LIST");
		}
		
		if (SoundFXManager.instance != null) {
			SoundFXManager.instance.PlaySound("BtnClickSingle");
		}
	}
}
