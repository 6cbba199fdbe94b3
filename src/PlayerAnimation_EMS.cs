/*
 * Drives the player's body and trail Animations as a state machine kept in flags. Jump, slide and
 * landing lock out other moves until their clip ends. Strafing runs through a turn clip, a looping
 * hold clip and a back-to-center clip, with currentPivotX tracking the lean. Public calls start
 * clips and set flags, and Update checks each frame whether the playing body clip has stopped and
 * moves on. Most calls use both Animation references, so init must have run first; gameOver and
 * reset switch between the death loop and the start pose.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class PlayerAnimation_EMS : MonoBehaviour 
{
	/// <summary>
	/// Clip names are looked up in both Animations. The trail skips StartLookAround, StartJump,
	/// Falling and both death clips.
	/// </summary>
	public string animIdle = "Idle";
	public string animJump = "Jump";
	public string animSlide = "Slide";
	public string animFalling = "Falling";
	public string animLanding = "Landing";
	public string animLandingLeft = "LandingLeft";
	public string animLandingRight = "LandingRight";
	public string animStartIdle = "StartIdle";
	public string animStartLookAround = "StartLookAround";
	public string animStartJump = "StartJump";
	public string animLeft = "MoveLeft";
	public string animLeftIdle = "MoveLeft_Idle";
	public string animLeftToCenter = "MoveLeft_Center";
	public string animRight = "MoveRight";
	public string animRightIdle = "MoveRight_Idle";
	public string animRightToCenter = "MoveRight_Center";
	public string animDeath = "ForwardDeath";
	public string animDeathIdle = "ForwardDeath_Idle";
	
	
	public float runTransitionTime;
	public float slowRunSpeed = 1.0f;
	public float fastRunSpeed = 1.0f;
	
	public AudioClip clipBoardNormal;
	public AudioClip clipBoardTurn;
	
	
	private Animation thisAnimation;
	
	private Animation trailAnimation;
	
	private bool isTurningLeft;
	private bool isTurningRight;
	private bool isCentering;
	
	/// <summary>
	/// Negative values lean left and positive values lean right. A value of 1 means a turn clip is
	/// playing, 2 means the looping hold clip has started, and 0 means centered.
	/// </summary>
	private int currentPivotX;
	
	private bool isSliding;
	private bool isJumping;
	private bool isLanding;

	/// <summary>
	/// Set when idle is asked for mid-turn, so Update plays the back-to-center clip and then idle.
	/// </summary>
	private bool isIdleQueued;
	
	private bool isDead;
	
	
	public void init(Animation playerTrail)
	{
		thisAnimation = GetComponent<Animation>();
		trailAnimation = playerTrail;
		
		// start 
		thisAnimation[animStartIdle].wrapMode = WrapMode.Default;
		thisAnimation[animStartLookAround].wrapMode = WrapMode.Default;
		thisAnimation[animStartJump].wrapMode = WrapMode.Default;

		// idle
		thisAnimation[animIdle].wrapMode = WrapMode.Loop;

		// left
		thisAnimation[animLeft].wrapMode = WrapMode.Default;
		// Loop clips never stop by themselves, so Update's isPlaying checks can only detect the
		// end of the other clips.
		thisAnimation[animLeftIdle].wrapMode = WrapMode.Loop;
		thisAnimation[animLeftToCenter].wrapMode = WrapMode.Default;

		// right
		thisAnimation[animRight].wrapMode = WrapMode.Default;
		thisAnimation[animRightIdle].wrapMode = WrapMode.Loop;
		thisAnimation[animRightToCenter].wrapMode = WrapMode.Default;

		// jump
		thisAnimation[animJump].wrapMode = WrapMode.Default;
		thisAnimation[animFalling].wrapMode = WrapMode.Loop;
		thisAnimation[animLanding].wrapMode = WrapMode.Default;
		
		// landing left/right
		thisAnimation[animLandingLeft].wrapMode = WrapMode.Default;
		thisAnimation[animLandingRight].wrapMode = WrapMode.Default;

		// slide
		thisAnimation[animSlide].wrapMode = WrapMode.Default;


		// death
		thisAnimation[animDeath].wrapMode = WrapMode.Default;
		thisAnimation[animDeathIdle].wrapMode = WrapMode.Loop;

		
		// trail
		// start
		trailAnimation[animStartIdle].wrapMode = WrapMode.Default;

		// idle
		trailAnimation[animIdle].wrapMode = WrapMode.Loop;

		// left
		trailAnimation[animLeft].wrapMode = WrapMode.Default;
		trailAnimation[animLeftIdle].wrapMode = WrapMode.Loop;
		trailAnimation[animLeftToCenter].wrapMode = WrapMode.Default;

		// right
		trailAnimation[animRight].wrapMode = WrapMode.Default;
		trailAnimation[animRightIdle].wrapMode = WrapMode.Loop;
		trailAnimation[animRightToCenter].wrapMode = WrapMode.Default;

		// jump
		trailAnimation[animJump].wrapMode = WrapMode.Default;
		trailAnimation[animLanding].wrapMode = WrapMode.Default;
		
		// landing left/right
		trailAnimation[animLandingLeft].wrapMode = WrapMode.Default;
		trailAnimation[animLandingRight].wrapMode = WrapMode.Default;

		// slide
		trailAnimation[animSlide].wrapMode = WrapMode.Default;
	}
	
	public void run()
	{
	}
	
	public void setRunSpeed(float speed, float t)
	{
	}
	
	public void strafe(bool right)
	{
	}

	
	public void jump()
	{
		// Ignored while a locked move is under way. A jump clears strafe state so Update's jump
		// branch runs alone until the clip ends.
		if (isJumping || isSliding || isLanding)
			return;

			
		thisAnimation.Play(animJump);
		trailAnimation.Play(animJump);
		
		isJumping = true;
		isLanding = false;
		isSliding = false;

		isCentering = false;
		isTurningLeft = false;
		isTurningRight = false;
		
		currentPivotX = 0;
	}
	
	public void slide()
	{
		if (isSliding || isJumping || isLanding)
			return;
			
		// Slide blends in over 0.15 seconds; the other moves cut straight to their clip.
		thisAnimation.CrossFade(animSlide, 0.15f);
		trailAnimation.CrossFade(animSlide, 0.15f);

		isSliding = true;		
		isJumping = false;
		isLanding = false;

		isCentering = false;
		isTurningLeft = false;
		isTurningRight = false;
		
		currentPivotX = 0;
	}
	
	public void idleStart()
	{		
		// Stopping first ensures no earlier clip keeps playing alongside the start pose.
		thisAnimation.Stop();
		thisAnimation.Play(animStartIdle);

		trailAnimation.Stop();
		trailAnimation.Play(animStartIdle);
	}

	public void idle()
	{
		// Declined during a locked move; when a slide ends, Update calls idle itself once the flag
		// is cleared.
		if (isSliding || isJumping || isLanding)
			return;

		isIdleQueued = false;
						
		// Lazy init reuses the stored trail reference, which only exists if init ran before.
		if (thisAnimation == null)
		{	
			init(trailAnimation);
		}

		// Mid-turn, idle is only queued; Update later returns to center and then plays idle.
		if (isTurningLeft || isTurningRight)
		{
			isIdleQueued = true;
		}
		else
		{
			thisAnimation.Play(animIdle);
			trailAnimation.Play(animIdle);
			
			isCentering = false;
			isTurningLeft = false;
			isTurningRight = false;
			
			currentPivotX = 0;
		}
	}
	
	public void landing()
	{
		// Refused during jump or slide but allowed while already landing, which restarts the clip.
		if (isJumping || isSliding)
			return;
			
		isLanding = true;
		isIdleQueued = false;
						
		if (thisAnimation == null)
		{
			init(trailAnimation);
		}
		
		thisAnimation.Play(animLanding);
		trailAnimation.Play(animLanding);
	}
	
	public void left(bool isLandingLeft = false)
	{
		if (isJumping || isSliding || isLanding)
			return;

		// Pressing left during a right turn first plays right-to-center and marks the turn as
		// left. Once centering ends, Update starts the left turn, and the pivot steps from 1 to 0
		// or from 2 to 1.
		if (isTurningRight)
		{
			thisAnimation.Play(animRightToCenter);
			trailAnimation.Play(animRightToCenter);

			isCentering = true;
			isTurningLeft = true;
			isTurningRight = false;
			
			currentPivotX--;
		}
		else if (currentPivotX >= 0)
		{
			if (isLandingLeft)
			{
				thisAnimation.Play(animLandingLeft);
				trailAnimation.Play(animLandingLeft);
			}
			else
			{
				thisAnimation.Play(animLeft);
				trailAnimation.Play(animLeft);
			}
	
			isTurningLeft = true;
			isTurningRight = false;
			
			isCentering = false;
			
			currentPivotX = -1;

			
			// Stop then Play restarts the turn sound from the beginning on each turn.
			GetComponent<AudioSource>().Stop();
			GetComponent<AudioSource>().clip = clipBoardTurn;
			GetComponent<AudioSource>().Play();
		}
		
		isIdleQueued = false;
	}
	
	public void right(bool isLandingRight = false)
	{
		if (isJumping || isSliding || isLanding)
			return;

		// Mirror of left: a right press during a left turn centers first, and a positive pivot
		// skips the new turn.
		if (isTurningLeft)
		{
			thisAnimation.Play(animLeftToCenter);
			trailAnimation.Play(animLeftToCenter);

			isCentering = true;
			isTurningLeft = false;
			isTurningRight = true;
			
			currentPivotX++;
		}
		else if (currentPivotX <= 0)
		{
			if (isLandingRight)
			{
				thisAnimation.Play(animLandingRight);
				trailAnimation.Play(animLandingRight);
			}
			else
			{
				thisAnimation.Play(animRight);
				trailAnimation.Play(animRight);
			}
			
			isTurningLeft = false;
			isTurningRight = true;

			isCentering = false;
			
			currentPivotX = 1;

			
			GetComponent<AudioSource>().Stop();
			GetComponent<AudioSource>().clip = clipBoardTurn;
			GetComponent<AudioSource>().Play();
		}
		
		isIdleQueued = false;
	}

	
	private void OnEnable()
	{
		GameManager.instance.onPauseGame += OnPauseGameEvent;
		isDead = false;
	}
	
	private void OnDisable()
	{
		GameManager.instance.onPauseGame -= OnPauseGameEvent;
	}
	
	private void Update()
	{
		if (isDead)
		{
			// if the death anim has stopped playing (current pivot stays 0 so state transition is locked in)
			if (!thisAnimation.isPlaying)
			{
				thisAnimation.Play(animDeathIdle);
			}
			
			return;
		}
		
		if (isJumping)
		{
			// if the Jump anim has stopped playing (current pivot stays 0 so state transition is locked in)
			if (!thisAnimation.isPlaying)
			{
				isJumping = false;	
				idleFalling();
				
				currentPivotX = 0;
			}
			else
			{
				return;
			}
		}
		else if (isLanding)
		{
			// if the Landing anim has stopped playing
			if (!thisAnimation.isPlaying)
			{
				// No idle is started here, and control falls through to the strafe checks in the
				// same frame.
				isLanding = false;					
				currentPivotX = 0;
			}
			else
			{
				return;
			}
		}
		else if (isSliding)
		{
			// if the Slide anim has stopped playing
			if (!thisAnimation.isPlaying)
			{
				isSliding = false;				
				// Called after the flag is cleared, so idle's own guard lets it through.
				idle();
				
				currentPivotX = 0;
			}
			else
			{
				return;
			}
		}
		
		if (isCentering)
		{
			// if the current centering animation is complete
			if (!thisAnimation.isPlaying)
			{
				isCentering = false;

				// A queued idle takes priority over a pending turn direction.
				if (isIdleQueued)
				{
					isCentering = false;					
					isIdleQueued = false;
					idle();
				}
				else if (isTurningLeft)
				{
					thisAnimation.Play(animLeft);
					trailAnimation.Play(animLeft);
					
					currentPivotX = -1;
					
					GetComponent<AudioSource>().Stop();
					GetComponent<AudioSource>().clip = clipBoardTurn;
					GetComponent<AudioSource>().Play();
				}
				else if (isTurningRight)
				{
					thisAnimation.Play(animRight);
					trailAnimation.Play(animRight);
					
					currentPivotX = 1;
					
					GetComponent<AudioSource>().Stop();
					GetComponent<AudioSource>().clip = clipBoardTurn;
					GetComponent<AudioSource>().Play();
				}
			}
		}
		else if (isTurningLeft)
		{
			bool doTransition = false;
			// When the turn clip ends, the body holds the LeftIdle loop at pivot -2, or heads back
			// to center if idle was queued.
			if (!thisAnimation.isPlaying)
			{
				if (!isIdleQueued)
				{
					thisAnimation.Play(animLeftIdle);
					trailAnimation.Play(animLeftIdle);
					
					currentPivotX = -2;
				}
				else
				{
					doTransition = true;
				}
			}
			else if ((currentPivotX == -2) && isIdleQueued)
			{
				doTransition = true;
			}
			
			if (doTransition)
			{
				thisAnimation.Play(animLeftToCenter);
				trailAnimation.Play(animLeftToCenter);
				
				// With the turn flag cleared and idle still queued, the centering branch calls
				// idle once this clip ends.
				isTurningLeft = false;
				isCentering = true;
				
				GetComponent<AudioSource>().Stop();
				// Returning to center switches back to the normal board sound.
				GetComponent<AudioSource>().clip = clipBoardNormal;
				GetComponent<AudioSource>().Play();
			}
		}
		else if (isTurningRight)
		{
			// Mirror of the left branch, with pivot 2 marking the hold loop.
			bool doTransition = false;
			if (!thisAnimation.isPlaying)
			{
				if (!isIdleQueued)
				{
					thisAnimation.Play(animRightIdle);
					trailAnimation.Play(animRightIdle);
					
					currentPivotX = 2;
				}
				else
				{
					doTransition = true;
				}
			}
			else if (currentPivotX == 2 && isIdleQueued)
			{
				doTransition = true;
			}
			
			if (doTransition)
			{
				thisAnimation.Play(animRightToCenter);
				trailAnimation.Play(animRightToCenter);
				
				isTurningRight = false;
				isCentering = true;
				
				GetComponent<AudioSource>().Stop();
				GetComponent<AudioSource>().clip = clipBoardNormal;
				GetComponent<AudioSource>().Play();
			}
		}
	}

	private void idleFalling()
	{
		// Only the body plays Falling; its loop runs until landing takes over.
		if (isSliding || isLanding)
			return;
					
		thisAnimation.Play(animFalling);
				
		isCentering = false;
		isTurningLeft = false;
		isTurningRight = false;
		
		currentPivotX = 0;
	}
	
	public void gameOver(eGameOverType gameOverType)
	{
		isDead = true;
		
		// Only the body plays the death clip. isDead makes Update switch to DeathIdle when it
		// stops.
		thisAnimation.Play(animDeath);
	}
	
    public void reset()
    {
		// Clears every flag so no locked move or turn carries into the next run.
		isDead = false;
		isJumping = false;
		isSliding = false;
		isLanding = false;
		isCentering = false;
		isTurningLeft = false;
		isTurningRight = false;
		isIdleQueued = false;
		currentPivotX = 0;
		
        thisAnimation.Play(animStartIdle);
		trailAnimation.Play(animStartIdle);
    }

	public void OnPauseGameEvent(bool paused)
	{
		// Only the body's states are changed, so the trail keeps playing. Speed 1 on resume
		// overwrites any other speed a state had.
		foreach (AnimationState state in thisAnimation)
		{
			state.speed = paused ? 0 : 1;
		}
	}
}
