/*
 * Runs the continue popup shown when a run ends. OnShowPanel picks a container from the tutorial
 * state and, for the normal container, sets the price: it doubles on each show after the first and
 * is capped at 12800. Update counts down five 0.6 second steps, advancing the timer sprite, and
 * ends the game after the last step. Escape calls OnContinueGameEvent, which spends regular then
 * bonus paperclips or starts a purchase whose callback, PurchaseEventComplete, resumes or ends the
 * game. currentCost and numContinues persist between shows until OnRestartGameEvent or game over
 * resets them.
 */
using UnityEngine;

public class PopupContinue : MonoBehaviour 
{
	#region Constants

	/// <summary>
	/// Each countdown step lasts TIMER_DURATION / TIMER_STEPS = 0.6 seconds, so five steps give the
	/// full 3 seconds.
	/// </summary>
	private const float TIMER_DURATION	= 3.0f;
	private const int TIMER_STEPS		= 5;

	#endregion

	/// <summary>
	/// OFF, PAPERCLIPS, OFF_TIME_TRIAL and any other value all show the normal priced container;
	/// the three tutorial values show their own container with no price.
	/// </summary>
	public enum eTutorialState
	{
		OFF = 0,
		TUTORIAL_MOVE,
		TUTORIAL_JUMP,
		TUTORIAL_SLIDE,
		PAPERCLIPS,
		OFF_TIME_TRIAL
	}

	#region Public Variables

	/// <summary>
	/// Assigned in Awake, so it refers to the last instance to wake.
	/// </summary>
	public static PopupContinue instance			= null;
	public PackedSprite sprTimer;
	public SpriteText txtTutorialDescMove;
	public SpriteText txtCost;

	#endregion
	
	#region Private Variables

	/// <summary>
	/// Written only through the TutorialState setter and read only when the panel is shown.
	/// </summary>
	private eTutorialState tutorialState			= eTutorialState.OFF;
	private GameObject guiContainer					= null;
	private GameObject guiContainerNormal			= null;
	private GameObject guiContainerMove				= null;
	private GameObject guiContainerJump				= null;
	private GameObject guiContainerSlide			= null;
	private GameObject guiContainerPaperclips		= null;

	/// <summary>
	/// A positive value means the countdown is running; Update ignores zero, which is how every
	/// exit path stops it.
	/// </summary>
	private float timer								= 0;
	private int currentStep							= 0;
	private bool panelActive						= false;
	private int currentCost							= 0;
	/// <summary>
	/// Counts shows since the last reset, tutorial shows included; the first show keeps the current
	/// price.
	/// </summary>
	private int numContinues						= 0;
	/// <summary>
	/// Regular plus bonus paperclips, captured only when the normal container is shown;
	/// OnContinueGameEvent checks the price against this captured value.
	/// </summary>
	private int newTotalPaperclips					= 0;
	#endregion

	#region Public Variables

	/// <summary>
	/// Start replaces this with a value from settings chosen by game mode.
	/// </summary>
	public int defaultCharge						= 50;
	#endregion


	#region Accessors
	
	public eTutorialState TutorialState { set { tutorialState = value; }}
	
	#endregion

	#region Event Handling
	
	public void OnRestartGameEvent()
	{
		// reset cost of continue here
		currentCost = defaultCharge;
		numContinues = 0;
	}
	#endregion

	#region Unity Overrides
	
	void Awake()
	{
		instance 				= this;

		// Each lookup needs a child of exactly this name; a missing one throws here instead of
		// failing later.
		guiContainer			= this.transform.FindChild("Container").gameObject;
		guiContainerNormal		= guiContainer.transform.FindChild("ContainerNormal").gameObject;
		guiContainerMove		= guiContainer.transform.FindChild("ContainerMove").gameObject;
		guiContainerJump		= guiContainer.transform.FindChild("ContainerJump").gameObject;
		guiContainerSlide		= guiContainer.transform.FindChild("ContainerSlide").gameObject;
		guiContainerPaperclips	= guiContainer.transform.FindChild("ContainerPaperclips").gameObject;
	}
	
	void Start()
	{
		timer			= 0;
		currentStep		= 0;

		guiContainer.SetActive(false);
		guiContainerNormal.SetActive(false);
		guiContainerMove.SetActive(false);
		guiContainerJump.SetActive(false);
		guiContainerSlide.SetActive(false);
		guiContainerPaperclips.SetActive(false);

		if( GameManager.instance.GameMode == eGameMode.TIME_TRIAL || GameManager.instance.GameMode == eGameMode.FREE_MODE )
		{
			defaultCharge = System.Convert.ToInt32(SettingsManager.GetSettingsItem("TIME_TRIAL_MODE_CONTINUE",-1));
		}
		else
		{
			defaultCharge = System.Convert.ToInt32(SettingsManager.GetSettingsItem("NORMAL_MODE_CONTINUE",-1));
		}

			// The price starts at the mode's base charge and grows from there.
			currentCost = defaultCharge;

		// reset # continues, # double cost etc


		numContinues = 0;
	}
	
	#endregion


	#region Public Functions
	
	public void OnShowPanel()
	{
		panelActive = true;
		guiContainer.SetActive(true);
		guiContainerNormal.SetActive(false);
		guiContainerMove.SetActive(false);
		guiContainerJump.SetActive(false);
		guiContainerSlide.SetActive(false);
		guiContainerPaperclips.SetActive(false);
		
		// Counted before the switch, so the doubling check below already includes this show.
		numContinues++;
		
		switch( tutorialState )
		{
		// default is OFF
		default:
		case eTutorialState.OFF:
		case eTutorialState.PAPERCLIPS:
		case eTutorialState.OFF_TIME_TRIAL:
			guiContainerNormal.SetActive(true);

			// With a base charge of 50 the shows cost 50, 100, 200, and so on; the ninth show
			// reaches 50 × 256 = 12800 and the cap holds it there.
			if( numContinues > 1 )
			{
				currentCost = currentCost * 2;
			}

			if( currentCost > 12800 )
			{
				currentCost = 12800;
			}

			// The format adds group separators, so 12800 is shown as "12,800" in cultures that use
			// commas.
			txtCost.Text = "" + currentCost.ToString("#,##0");
			newTotalPaperclips = PlayerManager.GetPaperclips() + PlayerManager.GetPaperclipsBonus();

			sprTimer.gameObject.SetActive(true);
			sprTimer.PlayAnim(0);


			if( GameManager.instance.GameMode == eGameMode.TIME_TRIAL || GameManager.instance.GameMode == eGameMode.FREE_MODE )
			{
				GoogleAnalytics.Client.SendScreenHit("Continue - CC");
			}
			else
			{
				GoogleAnalytics.Client.SendScreenHit("Continue - ES");
			}
			break;
		case eTutorialState.TUTORIAL_MOVE:
			guiContainerMove.SetActive(true);

			string currentLanguage = PreHelpers.GetLanguageCode();
			// French and Russian get a smaller font size than other languages.
			if( currentLanguage == "fr" || currentLanguage == "ru" )
			{
				txtTutorialDescMove.SetCharacterSize(24);
			}
			else
			{
				txtTutorialDescMove.SetCharacterSize(28);
			}

			GoogleAnalytics.Client.SendEventHit("Tutorial", "Move Left / Right","Fail",1);
			break;
		case eTutorialState.TUTORIAL_JUMP:
			guiContainerJump.SetActive(true);
			GoogleAnalytics.Client.SendEventHit("Tutorial", "Jump","Fail",1);
			break;
		case eTutorialState.TUTORIAL_SLIDE:
			guiContainerSlide.SetActive(true);
			GoogleAnalytics.Client.SendEventHit("Tutorial", "Slide","Fail",1);
			break;
		}
		
		currentStep		= 0;
		// The countdown restarts for every state, so tutorial panels also lead to game over after
		// 3 seconds.
		timer = TIMER_DURATION / (float)TIMER_STEPS;
	}
	
	public void OnKillPanel()
	{
		panelActive = false;

		guiContainer.SetActive(false);
		guiContainerNormal.SetActive(false);
		guiContainerMove.SetActive(false);
		guiContainerJump.SetActive(false);
		guiContainerSlide.SetActive(false);
		guiContainerPaperclips.SetActive(false);
	}
	
	public bool IsPanelActive()
	{
		return panelActive;
	}
	
	#endregion

	#region Update and Related Functions

	void Update()
	{
		if( timer > 0 )
		{
			timer -= Time.deltaTime;

			if( timer <= 0 )
			{
				// Steps 0 to 3 move on to the next timer frame; when step 4 runs out, the game
				// ends.
				if( currentStep < (TIMER_STEPS - 1) )
				{
					currentStep ++;
					timer = TIMER_DURATION / (float)TIMER_STEPS;

					// Timer frames advance wherever the normal container, which holds the timer,
					// shows; the tutorial states show no timer.
					if( guiContainerNormal.activeSelf )
					{
						sprTimer.PlayAnim(currentStep);
					}
				}
				// Last one, kill popup and game!
				else
				{
					timer = 0;

					// The tutorial containers have no timer sprite to hide.
					if( guiContainerNormal.activeSelf )
					{
						sprTimer.gameObject.SetActive(false);
					}

					GoToGameOverPanel();
				}
			}
		}

		if( Input.GetKeyDown(KeyCode.Escape) )
		{
			// Only acts while the popup is visible.
			if( guiContainer.activeSelf )
			{
				OnContinueGameEvent();
			}
		}
	}
	
	void GoToGameOverPanel()
	{
		timer				= 0;
		currentStep			= 0;

		// Resets the price so the next run starts again at the base charge.
		currentCost = defaultCharge;
		numContinues = 0;
		
		OnKillPanel();
		GameManager.instance.GameOver(eGameOverType.QUIT, false, false);
		
		// play click sound
		if( SoundFXManager.instance != null )
		{
			SoundFXManager.instance.PlaySound("BtnClickDouble");
		}
	}
	
	#endregion


	#region Private Functions

	void OnContinueGameEvent()
	{
		// Compared with the captured total of regular plus bonus paperclips.
		if( currentCost <= newTotalPaperclips )
		{
			timer				= 0;
			currentStep			= 0;

			OnKillPanel();
			
			// if this is still false AND we go negative here
			//   thats bad. it either means we have no IAP or no internet and should never happen to people playing.
			if( currentCost <= PlayerManager.GetPaperclips() )
			{
				if( GameManager.instance.GameMode == eGameMode.TIME_TRIAL || GameManager.instance.GameMode == eGameMode.FREE_MODE )
				{
					GoogleAnalytics.Client.SendEventHit("Continue - CC", "Use Paperclips","Cost",currentCost);
					GoogleAnalytics.Client.SendEventHit("Continue - CC", "Use Paperclips","User Total",PlayerManager.GetPaperclips());
				}
				else
				{
					GoogleAnalytics.Client.SendEventHit("Continue - ES", "Use Paperclips","Cost",currentCost);
					GoogleAnalytics.Client.SendEventHit("Continue - ES", "Use Paperclips","User Total",PlayerManager.GetPaperclips());
				}

				GameManager.instance.OnUpdatePaperclips(-currentCost,false);
			}
			else
			{
				// use up paperclips first, then do the calculations to see what's leftover
				int paperclipsUsed = ( currentCost - PlayerManager.GetPaperclips() );
				int paperclipsRemaining = PlayerManager.GetPaperclipsBonus() - paperclipsUsed;

				GameManager.instance.OnUpdatePaperclips( paperclipsUsed, true );
				GameManager.instance.OnUpdatePaperclips(-currentCost,false);
				GameManager.instance.OnUpdatePaperclipBonus( paperclipsRemaining );
			}

			// Reached from both spending branches; the purchase callback makes the same two calls
			// in the opposite order.
			ManagerSpecialAbility.instance.OnContinue();
			
			GameManager.instance.OnContinue();
		}
		else
		{
			// The price can't be paid from the captured total, so the popup is hidden and a
			// purchase is tried.
			timer				= 0;
			currentStep			= 0;
			
			guiContainerNormal.SetActive(false);
			guiContainerMove.SetActive(false);
			guiContainerJump.SetActive(false);
			guiContainerSlide.SetActive(false);
			guiContainerPaperclips.SetActive(false);

			guiContainer.SetActive(false);

			// In the editor no purchase is attempted and the game ends at once.
			if (Application.isEditor ) 
			{
				GoToGameOverPanel();
				return;
			} 
			else 
			{
				// check to see if the purchase button should be enabled
				if( IAPManager.instance != null )
				{
					// The shortfall is passed to the IAP manager to pick a product.
					int paperclipsNeeded = ( currentCost - newTotalPaperclips );
					IAPItem iapItem = IAPManager.instance.GetIAPItemToNearestQuantity( paperclipsNeeded );

					if( iapItem != null )
					{
						Debug.Log("Found nearest IAP item: " + iapItem.GameID );

						Helpers.LockView(true);
						// The callback is set before the purchase starts so the result reaches
						// PurchaseEventComplete.
						IAPManager.DelegatePurchaseCompleted = PurchaseEventComplete;
						IAPManager.instance.PurchaseProduct( iapItem.GameID );
					}
					else
					{
						Debug.Log("Couldn't find nearest IAP item for quantity: " + paperclipsNeeded );

						// no paperclip IAP found, go back to menu :(
						guiContainer.SetActive(true);
						// Timer is already 0 here, so this out-of-paperclips screen stays open and
						// panelActive remains true.
						guiContainerPaperclips.SetActive(true);
					}
				}
				else
				{
					guiContainer.SetActive(true);
					guiContainerPaperclips.SetActive(true);
				}
			}
		}


		// play click sound
		if( SoundFXManager.instance != null )
		{
			// Every path except the editor return plays this single click; game over plays its own
			// double click.
			SoundFXManager.instance.PlaySound("BtnClickSingle");
		}
	}

	void PurchaseEventComplete( bool bSuccess, IAPItem PurchasedItem, eIAPReturnCode ErrorCode )
	{
		// The callback is cleared and the view unlocked first, whatever the result.
		IAPManager.DelegatePurchaseCompleted = null;
		Helpers.LockView(false);
		
		FlurryWrapper.Log( "GUI", "Event", "IAPComplete", bSuccess ? "Success" : "Failure"  );

		if( bSuccess )
		{
			if( PurchasedItem != null )
			{
				FlurryWrapper.Log( "GUI", "Event", "BuyIAP", PurchasedItem.Quantity.ToString(), "Location", "PopupContinue"  );

				int credits = PurchasedItem.Quantity;
				// Credits the purchased quantity before the price is deducted below.
				PlayerManager.AddPaperclips(credits, true); // show notification
			}

			OnKillPanel();

			// zero out bonus
			GameManager.instance.OnUpdatePaperclips( PlayerManager.GetPaperclipsBonus(), true );
			// The full price is taken from regular paperclips after the purchase credit.
			GameManager.instance.OnUpdatePaperclips( -currentCost, false );

			GameManager.instance.OnContinue();
			ManagerSpecialAbility.instance.OnContinue();
		}
		else
		{
			Debug.Log("Paperclip IAP was unsuccessful" );

			// no paperclip IAP, we go to game over.
			GoToGameOverPanel();
		}

		// The result is reported to analytics for success and failure alike, tagged by game mode.
		if( GameManager.instance.GameMode == eGameMode.TIME_TRIAL || GameManager.instance.GameMode == eGameMode.FREE_MODE )
		{
			GoogleAnalytics.Client.SendEventHit("Continue - CC", "Buy Paperclips","Success",bSuccess ? 1 : 0);
		}
		else
		{
			GoogleAnalytics.Client.SendEventHit("Continue - ES", "Buy Paperclips","Success",bSuccess ? 1 : 0);
		}
	}
	
	#endregion
}
