/*
 * Drives the right-hand in-game HUD: a leaf/snowflake score counter, the distance readout,
 * accelerometer tuning labels, and two slide-in panels for paperclip bonuses and stickers. Awake
 * caches child objects by name and records three panel positions. Start and the game-flow methods
 * (OnStartGame, OnContinueGame, OnPause, OnPreGameOver, OnGameOver, Reset) pick the counter for
 * the current game mode and move the panels in or out. A score update only sets a target, and
 * Update steps the shown count toward it at a fixed pace. A bonus or sticker event runs a
 * coroutine that slides a panel into the shared first slot or the mid slot, after which Update
 * pulses it and slides it back off, freeing the slot.
 */
using UnityEngine;
using System.Collections;
using Prime31;
using System.Collections.Generic;

public class GameMenuRight : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so it points at the most recently awoken instance.
	/// </summary>
	public static GameMenuRight instance = null;

	public SpriteText txtAccelH;
	public SpriteText txtAccelSensitivity;
	public SpriteText txtAccelSmooth;
	public GameObject accelSensitivityInc;
	public GameObject accelSensitivityDec;
	public GameObject accelSmoothInc;
	public GameObject accelSmoothDec;

	private ManagerSpecialAbility guiSpecialAbility = null;
	private GameObject guiContainer = null;
	private GameObject guiContainerModeNormal = null;
	private GameObject guiContainerModeTimeTrial = null;
	private GameObject guiContainerAccelerometer = null;
	private GameObject guiPaperclips = null;
	private SpriteText txtPaperclips = null;
	private GameObject guiStickers;
	private SpriteText txtLeafSnowflakeCounter = null;
	private PackedSprite sprLeafSnowflake = null;
	private PackedSprite sprLeafCounterTT = null;
	private SpriteText txtBest = null;
	private SpriteText txtDistance;
	/// <summary>
	/// leafSnowflakeCount is the value on screen and leafSnowflakeTarget is the score last set by
	/// OnUpdateScore; Update raises the count toward the target one step at a time.
	/// </summary>
	private int leafSnowflakeCount = 0;
    private int leafSnowflakeTarget = 0;
	/// <summary>
	/// Delay before the next counter step. Update only steps when it is exactly 0, which the clamp
	/// in Update ensures once it runs out.
	/// </summary>
	private float timerLeaf = 0.0f;
	private PackedSprite sprFreeLife;

	/// <summary>
	/// Step size that OnUpdateScore picks from the gap between target and count.
	/// </summary>
	private int incrementBy = 1;
	
	/// <summary>
	/// On-screen is the first slot, taken from the paperclip panel's scene position. Mid-screen is
	/// the second slot, taken from the sticker panel's scene position. Off-screen is 250 units
	/// right of the first slot. Both panels use all three positions.
	/// </summary>
	private Vector3 posPaperclipsOnScreen = Vector3.zero;
	private Vector3 posPaperclipsMidScreen = Vector3.zero;
	private Vector3 posPaperclipsOffScreen = Vector3.zero;
	/// <summary>
	/// Each panel timer runs in two phases. While its display flag is true it counts the 0.35 s
	/// before the pulse. Once the flag is false it counts the 0.75 s before the slide-off.
	/// </summary>
	private float timerPaperclips = 0.0f;
	private bool displayPaperclipBonus = false;
	private string nextPaperclipSFX = string.Empty;
	private float timerStickers = 0.0f;
	private bool displayStickerCollected = false;
	/// <summary>
	/// Ids of the slide-in tweens, kept so that a new event can cancel the running tween for that
	/// panel.
	/// </summary>
	private int tweenPaperclipBonusId = 0;
	private int tweenStickerCollectedId = 0;

	/// <summary>
	/// Records which panel holds the first slot. A panel arriving while the other panel holds the
	/// slot goes to the mid slot instead.
	/// </summary>
	private enum eGuiInFirstSlot
	{
		EMPTY,
		PAPERCLIP,
		STICKER,
	};

	private eGuiInFirstSlot guiInFirstSlot = eGuiInFirstSlot.EMPTY;

	private void Awake()
	{
		instance = this;

		guiContainer = transform.FindChild("Container").gameObject;
		guiSpecialAbility = guiContainer.transform.FindChild("ContainerSpecialAbility").GetComponent<ManagerSpecialAbility>();
		guiPaperclips = guiContainer.transform.FindChild("sprPaperclipsBg").gameObject;
		guiStickers = guiContainer.transform.FindChild("sprStickersBg").gameObject;
		txtPaperclips = guiPaperclips.GetComponentInChildren<SpriteText>();
		txtDistance = guiContainer.transform.FindChild ("txtDistance").GetComponent<SpriteText> ();

		guiContainerAccelerometer = guiContainer.transform.FindChild("ContainerAccelerometer").gameObject;

		guiContainerModeNormal = guiContainer.transform.FindChild("ContainerModeNormal").gameObject;
       		txtLeafSnowflakeCounter = guiContainerModeNormal.transform.FindChild("txtLeafSnowflakeCounter").GetComponent<SpriteText>();
		sprLeafSnowflake = guiContainerModeNormal.transform.FindChild("sprLeafSnowflake").GetComponent<PackedSprite>();
		sprFreeLife = guiContainerModeNormal.transform.FindChild("sprFreeLife").GetComponent<PackedSprite>();
		txtBest = sprLeafSnowflake.gameObject.GetComponentInChildren<SpriteText>();

		guiContainerModeTimeTrial = guiContainer.transform.FindChild("ContainerModeTimeTrial").gameObject;
		sprLeafCounterTT = guiContainerModeTimeTrial.transform.FindChild("sprLeafCounterTT").GetComponent<PackedSprite>();

		// Slot positions are read before the panels are moved, so both panels must start in the
		// scene at their slot positions.
		posPaperclipsOnScreen = guiPaperclips.transform.localPosition;
		posPaperclipsMidScreen = guiStickers.transform.localPosition;
		posPaperclipsOffScreen = new Vector3(posPaperclipsOnScreen.x + 250.0f, posPaperclipsOnScreen.y, posPaperclipsOnScreen.z);
		guiPaperclips.transform.localPosition = posPaperclipsOffScreen;
		guiStickers.transform.localPosition = posPaperclipsOffScreen;
		guiInFirstSlot = eGuiInFirstSlot.EMPTY;
	}

	void Start()
	{
		// Time trial and free mode show the sprite counter. Every other mode, and a missing
		// GameManager, shows the text counter.
		if (GameManager.instance != null && (GameManager.instance.GameMode == eGameMode.TIME_TRIAL || GameManager.instance.GameMode == eGameMode.FREE_MODE))
		{
			guiContainerModeNormal.SetActive (false);
			guiContainerModeTimeTrial.SetActive (true);

			sprLeafCounterTT.PlayAnim (0);
		}
		else
		{
			guiContainerModeNormal.SetActive (true);
			guiContainerModeTimeTrial.SetActive (false);

			txtLeafSnowflakeCounter.SetColor(Color.white);
			txtLeafSnowflakeCounter.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
			txtLeafSnowflakeCounter.Text = string.Empty + leafSnowflakeCount;
			sprLeafSnowflake.PlayAnim(0);
			sprFreeLife.PlayAnim(0);
			txtBest.gameObject.SetActive(false);
		}

		leafSnowflakeCount = 0;
        leafSnowflakeTarget = 0;

		if( PlayerManager.AccelerometerOn )
		{
			guiContainerAccelerometer.SetActive(true);
		}
		else
		{
			guiContainerAccelerometer.SetActive(false);
		}
	}

	void Update()
	{
		// The tilt label is refreshed every frame, but only while accelerometer control is on.
		if( PlayerManager.AccelerometerOn && InputController.instance != null )
		{
			txtAccelH.Text = InputController.instance.GetAccelH();
		}

		if (DataManager.instance != null)
		{
			// Distance is padded to five digits, so 42 shows as 00042.
			txtDistance.Text = DataManager.instance.getDistance (false).ToString ("00000");
		}

		if( timerLeaf > 0.0f )
		{
			timerLeaf -= Time.deltaTime;
			if( timerLeaf < 0.0f )
			{
				timerLeaf = 0.0f;
			}

		}

		// Each step adds incrementBy and clamps at the target. With count 5, target 12 and a step
		// of 2, the count goes 7, 9, 11, then 13 clamps to 12, one step every 0.35 s.
		if( timerLeaf == 0.0f && ( leafSnowflakeCount < leafSnowflakeTarget ) )
		{
            leafSnowflakeCount += incrementBy;
            if (leafSnowflakeCount > leafSnowflakeTarget)
            {
                leafSnowflakeCount = leafSnowflakeTarget;
            }

			if (GameManager.instance != null && ( GameManager.instance.GameMode == eGameMode.TIME_TRIAL || GameManager.instance.GameMode == eGameMode.FREE_MODE ) )
			{
				// The animation index is the last digit of the count, so a count of 23 plays
				// animation 3.
				sprLeafCounterTT.PlayAnim(leafSnowflakeCount % 10);
			}
			else
			{
				txtLeafSnowflakeCounter.Text = string.Empty + leafSnowflakeCount;
				// The ping-pong scale with two repeats gives a short bounce on each step. It runs
				// on LeanTween's estimated time rather than scaled game time.
				LeanTween.scale(txtLeafSnowflakeCounter.gameObject, new Vector3(1.25f, 1.5f, 1.0f), 0.15f).setEase(LeanTweenType.easeOutQuad).setLoopPingPong().setRepeat(2).setUseEstimatedTime(true);
			}

            timerLeaf = 0.35f;
		}

		// Phase one: the panel is arriving. When 0.35 s have passed it pulses four times, and
		// phase two starts with 0.75 s.
		if( timerPaperclips > 0.0f && displayPaperclipBonus )
		{
			timerPaperclips -= Time.deltaTime;
			if( timerPaperclips <= 0.0f )
			{
				LeanTween.scale(guiPaperclips, new Vector3(1.2f, 1.2f, 1.0f), 0.15f).setEase(LeanTweenType.easeOutQuad).setLoopPingPong().setRepeat(4).setUseEstimatedTime(true);
				timerPaperclips = 0.75f;
				displayPaperclipBonus = false;
			}
		}
		else if( timerPaperclips > 0.0f && !displayPaperclipBonus )
		{
			timerPaperclips -= Time.deltaTime;
			if( timerPaperclips <= 0.0f )
			{
				LeanTween.moveLocal(guiPaperclips, posPaperclipsOffScreen, 0.3f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);
				timerPaperclips = 0.0f;

				if( guiInFirstSlot == eGuiInFirstSlot.PAPERCLIP )
				{
					guiInFirstSlot = eGuiInFirstSlot.EMPTY;
				}
			}
		}

		// Same two-phase cycle as the paperclip panel, here for stickers.
		if( timerStickers > 0.0f && displayStickerCollected )
		{
			timerStickers -= Time.deltaTime;
			if( timerStickers <= 0.0f )
			{
				LeanTween.scale(guiStickers, new Vector3(1.2f, 1.2f, 1.0f), 0.15f).setEase(LeanTweenType.easeOutQuad).setLoopPingPong().setRepeat(4).setUseEstimatedTime(true);
				timerStickers = 0.75f;
				displayStickerCollected = false;
			}
		}
		else if( timerStickers > 0.0f && !displayStickerCollected )
		{
			timerStickers -= Time.deltaTime;
			if( timerStickers <= 0.0f )
			{
				LeanTween.moveLocal(guiStickers, posPaperclipsOffScreen, 0.3f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);
				timerStickers = 0.0f;

				if( guiInFirstSlot == eGuiInFirstSlot.STICKER )
				{
					guiInFirstSlot = eGuiInFirstSlot.EMPTY;
				}
			}
		}
	}

	/// <summary>
	/// Each tuning button forwards to InputController.instance, which must exist, and shows the new
	/// value it returns.
	/// </summary>
	public void IncAccelSensitivity()
	{
		txtAccelSensitivity.Text = InputController.instance.IncAccelSensitivity().ToString();
	}
	
	public void DecAccelSensitivity()
	{
		txtAccelSensitivity.Text = InputController.instance.DecAccelSensitivity().ToString();
	}
	
	public void IncAccelSmooth()
	{
		txtAccelSmooth.Text = InputController.instance.IncAccelSmooth().ToString();
	}
	
	public void DecAccelSmooth()
	{
		txtAccelSmooth.Text = InputController.instance.DecAccelSmooth().ToString();
	}

	/// <summary>
	/// Clearing the paperclip timer and flag stops any pending pulse or slide-off in Update.
	/// Pausing shows the paperclip total through OnPreGameOver. Resuming slides away any panel that
	/// is not already off-screen.
	/// </summary>
	public void OnPause(bool isPaused)
	{
		timerPaperclips = 0.0f;
		displayPaperclipBonus = false;

		if( isPaused )
		{
			OnPreGameOver();
		}
		else
		{
			if( guiPaperclips.transform.localPosition != posPaperclipsOffScreen )
			{
				LeanTween.moveLocal(guiPaperclips, posPaperclipsOffScreen, 0.3f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);
			}
			if( guiStickers.transform.localPosition != posPaperclipsOffScreen )
			{
				LeanTween.moveLocal(guiStickers, posPaperclipsOffScreen, 0.3f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);
			}
		}

		guiInFirstSlot = eGuiInFirstSlot.EMPTY;
	}

	/// <summary>
	/// Snaps both panels off-screen, then slides the paperclip panel into the first slot showing
	/// the total of paperclips plus bonus. For example, 1200 plus 34 shows as 1,234 with group
	/// separators.
	/// </summary>
	public void OnPreGameOver()
	{
		guiPaperclips.transform.localPosition = posPaperclipsOffScreen;
		guiStickers.transform.localPosition = posPaperclipsOffScreen;

		if( guiPaperclips.transform.localPosition != posPaperclipsOnScreen )
		{
			LeanTween.moveLocal(guiPaperclips, posPaperclipsOnScreen, 0.3f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);
		}
		if( guiStickers.transform.localPosition != posPaperclipsOffScreen )
		{
			LeanTween.moveLocal(guiStickers, posPaperclipsOffScreen, 0.3f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);
		}

		guiInFirstSlot = eGuiInFirstSlot.EMPTY;

		// Size 50 here, against 85 for the +N bonus text set in OnPaperclipBonus.
		txtPaperclips.SetCharacterSize(50.0f);
		txtPaperclips.Text = string.Empty + ( PlayerManager.GetPaperclips() + PlayerManager.GetPaperclipsBonus() ).ToString("#,##0");
	}

	public void OnFreeLifeEvent( bool isLifeAvailable )
	{
		// Plays animation 0 when a life is available and 1 otherwise.
		sprFreeLife.PlayAnim(isLifeAvailable ? 0 : 1);
	}

	/// <summary>
	/// In time trial or free mode, this drops the last digit of the target and returns it to the
	/// caller. For example, a target of 27 returns 7, and the count and target both become 20. In
	/// other modes it returns 0 and changes nothing.
	/// </summary>
	public int OnLeavesDroppedTT()
	{
		int leavesDropped = 0;

		if( GameManager.instance != null )
		{
			if( GameManager.instance.GameMode == eGameMode.TIME_TRIAL || GameManager.instance.GameMode == eGameMode.FREE_MODE )
			{
				sprLeafCounterTT.PlayAnim(0);

				leavesDropped = leafSnowflakeTarget % 10;
				leafSnowflakeTarget -= leavesDropped;
				leafSnowflakeCount = leafSnowflakeTarget;
				// With the delay cleared, the next score change starts stepping on the very next
				// frame.
				timerLeaf = 0;
			}
		}

		return leavesDropped;
	}

	public void OnShowSpecialAbilityGui()
	{
		guiSpecialAbility.ShowAbility();
	}

	/// <summary>
	/// Reactivates the container hidden by OnGameOver and restores the mode's counter look. A panel
	/// is sent off only when it rests exactly at the checked position: the first slot for
	/// paperclips, the mid slot for stickers. A panel still mid-tween is left alone.
	/// </summary>
	public void OnStartGame()
	{
		guiContainer.SetActive(true);

		if( GameManager.instance != null && ( GameManager.instance.GameMode == eGameMode.TIME_TRIAL || GameManager.instance.GameMode == eGameMode.FREE_MODE ) )
		{
			sprLeafCounterTT.PlayAnim(0);
		}
		else
		{
			sprLeafSnowflake.PlayAnim(0);
			sprFreeLife.PlayAnim(0);
			txtBest.gameObject.SetActive(false);
			txtLeafSnowflakeCounter.SetColor(Color.white);
		}

		if( guiPaperclips.transform.localPosition == posPaperclipsOnScreen )
		{
			LeanTween.moveLocal(guiPaperclips, posPaperclipsOffScreen, 0.3f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);
		}
		if( guiStickers.transform.localPosition == posPaperclipsMidScreen )
		{
			LeanTween.moveLocal(guiStickers, posPaperclipsOffScreen, 0.3f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);
		}
		guiInFirstSlot = eGuiInFirstSlot.EMPTY;
	}

	public void OnContinueGame()
	{
		if( guiPaperclips.transform.localPosition == posPaperclipsOnScreen )
		{
			LeanTween.moveLocal(guiPaperclips, posPaperclipsOffScreen, 0.3f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);
		}
		if( guiStickers.transform.localPosition == posPaperclipsMidScreen )
		{
			LeanTween.moveLocal(guiStickers, posPaperclipsOffScreen, 0.3f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);
		}
		guiInFirstSlot = eGuiInFirstSlot.EMPTY;
	}

	/// <summary>
	/// In time trial and free mode nothing is reset before the container is hidden.
	/// </summary>
	public void OnGameOver()
	{
		if( GameManager.instance != null && ( GameManager.instance.GameMode == eGameMode.TIME_TRIAL || GameManager.instance.GameMode == eGameMode.FREE_MODE ) )
		{
		}
		else
		{
			sprLeafSnowflake.PlayAnim(0);
			txtBest.gameObject.SetActive(false);
		}

		guiContainer.SetActive(false);
	}

	/// <summary>
	/// Only sets the target; Update does the counting. The step grows with the gap: over 10 gives
	/// 3, over 4 gives 2, otherwise 1. From count 5 to target 20 (a gap of 15) the display runs 8,
	/// 11, 14, 17, 20.
	/// </summary>
	public void OnUpdateScore(int count)
	{
        leafSnowflakeTarget = count;
		incrementBy = 1;
		if ((leafSnowflakeTarget - leafSnowflakeCount) > 10)
			incrementBy = 3;
		else if ((leafSnowflakeTarget - leafSnowflakeCount) > 4)
			incrementBy = 2;
	}

	/// <summary>
	/// In normal mode only, switches the counter icon to its best-score animation, shows the best
	/// label, tints the counter and plays the high-score sound. OnStartGame restores the plain
	/// look.
	/// </summary>
	public void OnBestScoreEvent()
	{
		if ( GameManager.instance != null && ( GameManager.instance.GameMode == eGameMode.TIME_TRIAL || GameManager.instance.GameMode == eGameMode.FREE_MODE ) )
		{
			return;
		}

		sprLeafSnowflake.PlayAnim(1);
		txtBest.gameObject.SetActive(true);
		txtLeafSnowflakeCounter.SetColor(new Color(1.0f, 232.0f/255.0f, 122.0f/255.0f));

		if( SoundFXManager.instance != null )
		{
			SoundFXManager.instance.PlaySound("HighScore");
		}
	}

	/// <summary>
	/// Cancels any running slide-in and snaps the panel off-screen, so each bonus slides in fresh.
	/// A bonus of exactly 1 picks the single-award sound. The sound plays when the coroutine starts
	/// the slide.
	/// </summary>
	public void OnPaperclipBonus(int bonus)
	{
		LeanTween.cancel(guiPaperclips, tweenPaperclipBonusId);
		guiPaperclips.transform.localPosition = posPaperclipsOffScreen;
		txtPaperclips.SetCharacterSize(85.0f);
		txtPaperclips.Text = "+" + bonus;
		if( bonus == 1 )
		{
			nextPaperclipSFX = "PaperclipAwardSingle";
		}
		else
		{
			nextPaperclipSFX = "PaperclipAward";
		}

		Debug.Log("OnPaperclipBonus");
		StartCoroutine("WaitForPaperclipBonus");
	}

	/// <summary>
	/// Restarts the sticker panel the same way as OnPaperclipBonus does for paperclips, with a 0.75
	/// s wait before it slides in.
	/// </summary>
	public void OnStickerCollected()
	{
		LeanTween.cancel(guiStickers, tweenStickerCollectedId);
		guiStickers.transform.localPosition = posPaperclipsOffScreen;
		StartCoroutine("WaitForStickerCollected");
	}

	/// <summary>
	/// Zeroes both counter values so no stepping remains, and snaps both panels off-screen without
	/// animation. The distance shows 00000 until Update next reads DataManager.
	/// </summary>
	public void Reset()
	{
		leafSnowflakeCount = 0;
		leafSnowflakeTarget = 0;

		txtDistance.Text = leafSnowflakeTarget.ToString ("00000");

		guiPaperclips.transform.localPosition = posPaperclipsOffScreen;
		guiStickers.transform.localPosition = posPaperclipsOffScreen;
		guiInFirstSlot = eGuiInFirstSlot.EMPTY;

		if( GameManager.instance != null && ( GameManager.instance.GameMode == eGameMode.TIME_TRIAL || GameManager.instance.GameMode == eGameMode.FREE_MODE ) )
		{
			sprLeafCounterTT.PlayAnim(0);
		}
		else
		{
			txtLeafSnowflakeCounter.SetColor(Color.white);
			txtLeafSnowflakeCounter.Text = leafSnowflakeCount.ToString( "0" );
		}
	}

	/// <summary>
	/// The flag is set first, but the timer stays 0 through the wait, so Update ignores the panel
	/// until then. The panel then takes the first slot unless a sticker holds it.
	/// </summary>
	private IEnumerator WaitForPaperclipBonus()
	{
		displayPaperclipBonus = true;
		yield return new WaitForSeconds(0.5f);

		if( guiInFirstSlot == eGuiInFirstSlot.STICKER )
		{
			tweenPaperclipBonusId = LeanTween.moveLocal(guiPaperclips, posPaperclipsMidScreen, 0.3f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true).id;
		}
		else
		{
			guiInFirstSlot = eGuiInFirstSlot.PAPERCLIP;
			tweenPaperclipBonusId = LeanTween.moveLocal(guiPaperclips, posPaperclipsOnScreen, 0.3f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true).id;
		}

		if( SoundFXManager.instance != null )
		{
			SoundFXManager.instance.PlaySound(nextPaperclipSFX);
		}
		
		// Starts phase one of the panel cycle in Update.
		timerPaperclips = 0.35f;
	}

	private IEnumerator WaitForStickerCollected()
	{
		displayStickerCollected = true;
		yield return new WaitForSeconds(0.75f);

		// Mirrors the paperclip coroutine: the sticker goes to the mid slot only while paperclips
		// hold the first slot.
		if( guiInFirstSlot == eGuiInFirstSlot.PAPERCLIP )
		{
			tweenStickerCollectedId = LeanTween.moveLocal(guiStickers, posPaperclipsMidScreen, 0.3f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true).id;
		}
		else
		{
			guiInFirstSlot = eGuiInFirstSlot.STICKER;
			tweenStickerCollectedId = LeanTween.moveLocal(guiStickers, posPaperclipsOnScreen, 0.3f).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true).id;
		}

		Debug.Log("OnStickerCollected");
		if( SoundFXManager.instance != null )
		{
			SoundFXManager.instance.PlaySound("StickerAward");
		}
		
		timerStickers = 0.35f;
	}
}
