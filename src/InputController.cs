/*
 * Turns touches, a game controller and device tilt into actions for the shared
 * PlayerController_EMS. Vertical swipes call jump or slide. A held touch, held Left/Right buttons
 * or tilt steer through UpdateTarget and shift InfiniteObjectGenerator.instance.slotDistance.
 * Update runs only while isGameActive is set, which startGame, Pause, gameOver and OnEnable
 * toggle. Two fingers are tracked in finger01 and finger02, each with its own swipe flag, ignore
 * flag and timer, and each skips swipe evaluation while the other is checking.
 */
using UnityEngine;
using System;

public class InputController : MonoBehaviour {
	public static InputController instance;

	/// <summary>
	/// Static events, so listeners subscribe without holding the instance; each call is guarded by
	/// a null check, so having no listeners is fine.
	/// </summary>
	public	 static	event Action	OnInputStarted;
	public	 static	event Action	OnInputEnded;
	public	 static	event Action	OnSwipeStarted;

	public	 bool	 swipeToChangeSlots;
	/// <summary>
	/// While isCheckingForSwipe01 is set, both tilt and touch steering in Update are skipped for
	/// the frame.
	/// </summary>
	private	 bool	 isCheckingForSwipe01;
	private	 bool	 isCheckingForSwipe02;
	/// <summary>
	/// Set in startGame to 2.5% of each screen side; a swipe must travel farther than this vector's
	/// length. On a 1080x1920 screen it is (27, 48), so the squared threshold is 3033, about 55
	/// pixels.
	/// </summary>
	private	 Vector2 swipeDistance		 = Vector3.zero;
	/// <summary>
	/// Minimum |dy/dx| for a move to count as a swipe; 0.85 accepts moves steeper than roughly 40
	/// degrees from horizontal.
	/// </summary>
	private	 float	 swipeSensitivity	 = 0.85f;
	/// <summary>
	/// Countdown per finger started at touch-begin; when it runs out, that finger's swipes are
	/// ignored until it lifts or begins again.
	/// </summary>
	private	 float	 timerSwipe01;
	private	 float	 timerSwipe02;
	private	 bool	 ignoreSwipe01;
	private	 bool	 ignoreSwipe02;
	private	 bool	 isGameActive;
	public	 bool	 sameKeyForTurnChangeSlots;
	public	 bool	 moveMouseToChangeSlots;
	public	 float	 accelerometerRightSlotValue	 = 0.25f;
	public	 float	 accelerometerSensitivity		 = 0.1f;
	/// <summary>
	/// 8% of the screen width, set in startGame; touch steering only picks a direction when the
	/// pointer is farther than this from the player horizontally.
	/// </summary>
	private	 float	 minDelta;
	private	 bool	 isInputNew;
	private	 bool	 isTrackingInputX01;
	private	 bool	 isTrackingInputX02;
	/// <summary>
	/// Id -1 marks an empty finger slot.
	/// </summary>
	private	 TouchLocal finger01				 = new TouchLocal();
	private	 TouchLocal finger02				 = new TouchLocal();
	/// <summary>
	/// Seconds a finger has to produce a swipe; at 60 frames per second that is about 18 frames.
	/// </summary>
	private	 float	 timerSwipeDuration			 = 0.3f;
	public	 float	 mouseXDeltaValue			 = 100f;
	private	 PlayerController_EMS playerController;
	private	 bool	 isMFIControllerActive;
	private	 bool	 isAccelerometerActive;
	/// <summary>
	/// Tilt captured at calibration and subtracted from each reading, so the pose held at that
	/// moment counts as neutral.
	/// </summary>
	private	 Vector3 accelZero					 = Vector3.zero;
	private	 Vector3 accelCurrent				 = Vector3.zero;
	private	 float	 accelSensH					 = 7.5f;
	/// <summary>
	/// ResetAccelerationAxis overwrites both this and accelSensH with 10.
	/// </summary>
	private	 float	 accelSmooth				 = 8.5f;
	private	 float	 accelDeadZone				 = 0.25f;
	private	 float	 accelAxisH;

	/// <summary>
	/// Raises tilt gain by 0.5 with no upper bound and returns the new value.
	/// </summary>
	public float IncAccelSensitivity() {
		this.accelSensH += 0.5f;
		return this.accelSensH;
	}

	/// <summary>
	/// Lowers tilt gain by 0.5, clamping at 0, where every tilt falls inside the dead zone.
	/// </summary>
	public float DecAccelSensitivity() {
		this.accelSensH -= 0.5f;
		if (this.accelSensH < 0) {
			this.accelSensH = 0;
		}
		return this.accelSensH;
	}

	public float IncAccelSmooth() {
		this.accelSmooth += 0.5f;
		return this.accelSmooth;
	}

	public float DecAccelSmooth() {
		this.accelSmooth -= 0.5f;
		if (this.accelSmooth < 0) {
			this.accelSmooth = 0;
		}
		return this.accelSmooth;
	}

	public string GetAccelH() {
		if (this.isAccelerometerActive) {
			return "H: " + this.accelAxisH.ToString("0.00");
		} else {
			return "Accel OFF";
		}
	}

	public float AccelerationHorizontal {
		get { return this.accelAxisH; }
	}

	public bool IsTrackingInput {
		get { return this.isTrackingInputX01 || this.isTrackingInputX02; }
	}
	
	/// <summary>
	/// Resets per-round input state, recalibrates tilt and derives swipe thresholds from the screen
	/// size. The player reference is read once here, so PlayerController_EMS.instance needs to be
	/// set before this call.
	/// </summary>
	public void startGame() {
		this.isGameActive			= true;
		this.isMFIControllerActive	= false;
		this.isTrackingInputX01		= false;
		this.isTrackingInputX02		= false;
		this.ignoreSwipe01			= false;
		this.ignoreSwipe02			= false;
		this.timerSwipe01			= 0;
		this.timerSwipe02			= 0;
		this.finger02.Id			= -1;
		this.swipeDistance			= new Vector2(0.025f * Screen.width, 0.025f * Screen.height);
		this.minDelta				= 0.08f * Screen.width;
		this.playerController		= PlayerController_EMS.instance;
		
		// hacked here... should be in InputController.OnEnable but Start() for InputController is called AFTER GameControllers Start, so accelerometer state doesn't update properly
		this.ResetAccelerationAxis();
			
		// Any connected joystick at round start turns on controller buttons and turns off tilt
		// steering for the round.
		string[] controllers		= Input.GetJoystickNames();
		if (controllers.Length > 0) {
			this.isMFIControllerActive = true;
		}
		
		// Re-enables the component after gameOver disabled it. OnEnable then sets the game inactive,
		// so reset() leaves input off through the countdown until startGame is called again.
		this.enabled				= true;
	}

	public void reset() {
		this.startGame();
	}

	/// <summary>
	/// Disabling the component stops Update entirely; startGame turns it back on.
	/// </summary>
	public void gameOver() {
		this.isCheckingForSwipe01	= false;
		this.isCheckingForSwipe02	= false;
		this.isTrackingInputX01		= false;
		this.isTrackingInputX02		= false;
		this.isGameActive			= false;
		this.enabled				= false;
	}

	/// <summary>
	/// With resetTrackingInput, tilt is recalibrated to the current pose and all swipe and steering
	/// state is dropped, so a finger held across the pause does not resume steering.
	/// </summary>
	public void Pause(bool isPaused, bool resetTrackingInput = false) {
		this.isGameActive	= !isPaused;
		if (resetTrackingInput) {
			this.ResetAccelerationAxis();
			this.isCheckingForSwipe01	= false;
			this.isCheckingForSwipe02	= false;
			this.isTrackingInputX01		= false;
			this.isTrackingInputX02		= false;
		}
	}

	void Awake() {
		instance		= this;
	}

	void OnEnable() {
		this.isGameActive			= false;
		this.isTrackingInputX01		= false;
		this.isTrackingInputX02		= false;
	}

	void Start() {}
	
	private void ResetAccelerationAxis() {
		this.accelZero		= Input.acceleration;
		this.accelCurrent	= Vector3.zero;
		this.accelSensH		= 10f;
		this.accelSmooth	= 10f;
		this.isAccelerometerActive = PlayerManager.AccelerometerOn;
	}

	/// <summary>
	/// Debug counters: UpdateTouchData counts a new input as left, right or on-player from its
	/// direction, and WriteToConsole prints all six.
	/// </summary>
	private sealed class TouchData {
		// Used for debugging
		private int numTouchPauseBtn  = 0;
		private int numTouchBeganOnPlayer  = 0;
		private int numTouchBeganLeft = 0;
		private int numTouchBeganRight = 0;
		private int numJumps = 0;
		private int numSlides = 0;
		
		public int NumTouchPauseBtn {
			get { return this.numTouchPauseBtn; }
		}

		public int NumTouchBeganOnPlayer {
			get { return this.numTouchBeganOnPlayer; }
		}

		public int NumTouchBeganLeft {
			get { return this.numTouchBeganLeft; }
		}

		public int NumTouchBeganRight {
			get { return this.numTouchBeganRight; }
		}

		public int NumJumps {
			get { return this.numJumps; }
		}

		public int NumSlides {
			get { return this.numSlides; }
		}

		public void Reset() {
			this.numTouchPauseBtn  = 0;
			this.numTouchBeganOnPlayer  = 0;
			this.numTouchBeganLeft = 0;
			this.numTouchBeganRight = 0;
			this.numJumps = 0;
			this.numSlides = 0;
		}

		public void UpdatePauses() {
			this.numTouchPauseBtn++;
		}

		public void UpdateJumps() {
			this.numJumps++;
		}

		public void UpdateSlides() {
			this.numSlides++;
		}

		/// <summary>
		/// Only newInput and direction are read; x, y and z have no effect.
		/// </summary>
		public void UpdateTouchData(bool newInput, int direction, float x = 0F, float y = 0F, float z = 0F) {
			if (newInput) {
				switch (direction) {
				case -1:  this.numTouchBeganLeft++;		 break;
				case 1:	  this.numTouchBeganRight++;	 break;
				default:  this.numTouchBeganOnPlayer++;	 break;
				}
			}
		}

		public void WriteToConsole() {
			Debug.Log("********* Touch Data *********");
			Debug.Log("numTouchPauseBtn: " + this.numTouchPauseBtn);
			Debug.Log("numTouchBeganOnPlayer: " + this.numTouchBeganOnPlayer);
			Debug.Log("numTouchBeganLeft: " + this.numTouchBeganLeft);
			Debug.Log("numTouchBeganRight: " + this.numTouchBeganRight);
			Debug.Log("numJumps: " + this.numJumps);
			Debug.Log("numSlides: " + this.numSlides);
			Debug.Log("******************************");
		}
	}

	/// <summary>
	/// Per frame, touches are handled first, then controller buttons, then steering from tilt or a
	/// held pointer; any early return skips everything after it.
	/// </summary>
	void Update() {
		if (!this.isGameActive) {
			return;
		}
		// Cleared each frame so UpdateTarget hears of a new input only in the frame it began.
		this.isInputNew = false;
		// With three or more touches the touch block is skipped, though steering below still runs
		// on the existing flags.
		if ((Input.touchCount == 1) || (Input.touchCount == 2)) {
			// Update timers, disable ignores
			if (this.timerSwipe01 > 0) {
				this.timerSwipe01 -= Time.deltaTime;
				// Set to 0.3 at touch-begin; once the frames' deltaTime adds up to 0.3, checking
				// stops and the ignore flag blocks further swipes from this finger.
				if (this.timerSwipe01 <= 0) {
					this.isCheckingForSwipe01 = false;
					this.ignoreSwipe01 = true;
					Debug.Log("IGNORE SWIPE 01");
				}
			}
			if (this.timerSwipe02 > 0) {
				this.timerSwipe02 -= Time.deltaTime;
				if (this.timerSwipe02 <= 0) {
					this.isCheckingForSwipe02 = false;
					this.ignoreSwipe02 = true;
					Debug.Log("IGNORE SWIPE 02");
				}
			}

			Touch t1 = Input.GetTouch(0);
			if (t1.phase == TouchPhase.Began) {
				this.finger01.Id			= t1.fingerId;
				this.finger01.LastPosition	= t1.position;
				
				// Touches starting in the top-left 100-pixel square are left to the GUI; the
				// return leaves Update for this frame, skipping the second touch, controller and
				// steering.
				if (this.IgnoreGuiArea(this.finger01.LastPosition.x, this.finger01.LastPosition.y)) {
					return;
				}
							
				this.isTrackingInputX01		= true;
				this.isCheckingForSwipe01	= false;
				this.isCheckingForSwipe02	= false;
				this.ignoreSwipe01			= false;
				this.timerSwipe01			= this.timerSwipeDuration;
				this.isInputNew				= true;
				if (InputController.OnInputStarted != null) {
					InputController.OnInputStarted();
				}
			} else if (t1.phase == TouchPhase.Moved) {
				// Finger02 has moved off of the screen... for some reason this creates a pesky condition
				// where nothing seems to work for a while (indeterminate)... so just clean it up here
				if (t1.fingerId == this.finger02.Id) {
					// Finger02's id at index 0 means the earlier finger lifted, so its state moves
					// into the finger01 slot and finger02's slot is freed.
					this.finger01.Copy(this.finger02);
					this.isTrackingInputX01		= true;
					this.isCheckingForSwipe01	= this.isCheckingForSwipe02;
					this.ignoreSwipe01			= this.ignoreSwipe02;
					
					// Clean up finger02 immediately
					this.finger02.Id			= -1;
					this.isCheckingForSwipe02	= false;
					this.isTrackingInputX02		= false;
				}
				if (!this.ignoreSwipe01) {
					if (!this.isCheckingForSwipe02) {
						// Validate that this is a swipe
						Vector2 swipeDelta		= t1.position - this.finger01.LastPosition;
						// Guard against division by zero
						if (swipeDelta.x == 0) {
							swipeDelta.x = 1;
						}
						// With x zero replaced by 1, a straight vertical move of 30 pixels gives
						// slope 30 and passes.
						float swipeSlope		= Mathf.Abs(swipeDelta.y / swipeDelta.x);
						if (swipeSlope >= this.swipeSensitivity) {
							// This is probably a swipe...
							if (!this.isCheckingForSwipe01) {
								// swipeDelta was computed before this reset, so this frame's
								// distance test uses the old reference; later frames measure
								// cumulatively from here.
								this.finger01.LastPosition = t1.position;
								this.isCheckingForSwipe01	= true;
								if (InputController.OnSwipeStarted != null) {
									InputController.OnSwipeStarted();
								}
							}
							if (this.isCheckingForSwipe01) {
								Debug.Log("Diff SQR Mag (1): " + swipeDelta.sqrMagnitude + " : " + this.swipeDistance.sqrMagnitude);
								// Only the sign of y picks the action. After firing, checking
								// stops, so the next action needs a fresh steep move.
								if (swipeDelta.sqrMagnitude > this.swipeDistance.sqrMagnitude) {
									if (swipeDelta.y > 0) {
										this.playerController.jump(false);
									} else if (swipeDelta.y < 0) {
										// Sliding can only be done when the character is on the ground
										if (!this.playerController.IsSliding) {
											this.playerController.slide();
										}
									}
									this.isCheckingForSwipe01	= false;
								}
							}
						} else {
							this.isCheckingForSwipe01	= false;
						}
					}
				}
			} else if (t1.phase == TouchPhase.Stationary) {
				this.isCheckingForSwipe01	= false;
			} else if ((t1.phase == TouchPhase.Ended) || (t1.phase == TouchPhase.Canceled)) {
				this.finger01.Id			= -1;
				this.isCheckingForSwipe01	= false;
				this.ignoreSwipe01			= false;
				this.timerSwipe01			= 0;
				// Only when this was the last touch does all steering end and the player's target
				// update get interrupted.
				if (Input.touchCount == 1) {
					// Same as pausing, but without the pause dialog
					this.isTrackingInputX01		= false;
					this.isCheckingForSwipe02	= false;
					this.isTrackingInputX02		= false;
					this.playerController.InterruptUpdateTarget();
					// Only purpose of accelerometer is to detect if you are playing the game... so don't stop your beats
					// If an MFI controller is being used, don't stop your beats as well...
					if (this.isAccelerometerActive && !this.isMFIControllerActive) {
						this.isInputNew = false;
					}
					if (InputController.OnInputEnded != null) {
						InputController.OnInputEnded();
					}
				}
			}

			// Mirrors the first touch, but never fires OnInputStarted or OnSwipeStarted, and a
			// swipe starting here restarts finger01's timer.
			if (Input.touchCount > 1) {
				Touch t2 = Input.GetTouch(1);
				if (t2.phase == TouchPhase.Began) {
					this.finger02.Id			= t2.fingerId;
					this.finger02.LastPosition	= t2.position;
					
					if (this.IgnoreGuiArea(this.finger02.LastPosition.x, this.finger02.LastPosition.y)) {
						return;
					}
					
					this.isTrackingInputX02		= true;
					this.isCheckingForSwipe02	= false;
					this.ignoreSwipe02			= false;
					this.timerSwipe02			= this.timerSwipeDuration;
				} else if (t2.phase == TouchPhase.Moved) {
					if (!this.ignoreSwipe02) {
						if (!this.isCheckingForSwipe01) {
							// Validate that this is a swipe
							Vector2 swipeDelta		= t2.position - this.finger02.LastPosition;
							// Guard against division by zero
							if (swipeDelta.x == 0) {
								swipeDelta.x = 1;
							}
							float swipeSlope		= Mathf.Abs(swipeDelta.y / swipeDelta.x);
							if (swipeSlope >= this.swipeSensitivity) {
								// This is probably a swipe...
								if (!this.isCheckingForSwipe02) {
									this.finger02.LastPosition = t2.position;
									this.isCheckingForSwipe02	= true;
									
									// Restart the timer for finger01
									this.timerSwipe01 = this.timerSwipeDuration;
								}
								if (this.isCheckingForSwipe02) {
									if (swipeDelta.sqrMagnitude > this.swipeDistance.sqrMagnitude) {
										if (swipeDelta.y > 0) {
											this.playerController.jump(false);
										} else if (swipeDelta.y < 0) {
											// Sliding can only be done when the character is on the ground
											if (!this.playerController.IsSliding) {
												this.playerController.slide();
											}
										}
										this.isCheckingForSwipe02 = false;
									}
								}
							} else {
								this.isCheckingForSwipe02 = false;
							}
						}
					}
				} else if (t2.phase == TouchPhase.Stationary) {
					this.isCheckingForSwipe02 = false;
				} else if ((t2.phase == TouchPhase.Ended) || (t2.phase == TouchPhase.Canceled)) {
					this.finger02.Id			= -1;
					this.isCheckingForSwipe02	= false;
					this.ignoreSwipe02			= false;
					this.timerSwipe02			= 0;
					this.isTrackingInputX02		= false;
					if (Input.touchCount == 1) {
						// Just finished finger01 (finger01 was released before finger02)
						this.isCheckingForSwipe01 = false;
						this.isTrackingInputX01 = false;
						this.playerController.InterruptUpdateTarget();
					}
				}
			}
		}
		// Jump and Slide act and then return, skipping steering for the frame. A Left or Right
		// press starts steering as new input and its release ends it.
		if (this.isMFIControllerActive) {
			if (Input.GetButtonDown("Jump")) {
				this.playerController.jump(false);
				return;
			} else if (Input.GetButtonDown("Slide")) {
				if (!this.playerController.IsSliding) {
					this.playerController.slide();
				}
				return;
			} else if ((Input.GetButtonDown("Left") || Input.GetButtonDown("Right")) && !this.isTrackingInputX01) {
				this.isTrackingInputX01 = true;
				this.isInputNew = true;
				if (InputController.OnInputStarted != null) {
					InputController.OnInputStarted();
				}
			} else if (Input.GetButtonUp("Left") || Input.GetButtonUp("Right")) {
				if (this.isTrackingInputX01) {
					this.isTrackingInputX01 = false;
					this.playerController.InterruptUpdateTarget();
					if (InputController.OnInputEnded != null) {
						InputController.OnInputEnded();
					}
				}
			}
			if (Input.GetButtonUp("Pause")) {
				GameMenuLeft.instance.OnPause(true);
			}
		} 
		int direction		= 0;
		// Tilt passes 5 x 8% = 0.4 of the screen width to UpdateTarget.
		float minSwipeNormalizationValue = this.minDelta * 5;
		if (this.isAccelerometerActive && !this.isMFIControllerActive && !this.isCheckingForSwipe01) {
			// Lerp factor is deltaTime times accelSmooth; at 60 fps and smoothing 10, each frame
			// moves about a sixth of the way toward the new reading.
			this.accelCurrent = Vector3.Lerp(this.accelCurrent, Input.acceleration - this.accelZero, Time.deltaTime * this.accelSmooth);
			// With accelSensH 10, a tilt of x = 0.05 past the start's angle gives 0.5 and steers
			// right; x = 0.02 gives 0.2 and stays inside the 0.25 dead zone.
			this.accelAxisH = Mathf.Clamp(this.accelCurrent.x * this.accelSensH, -1f, 1f);
			// Deadzone
			if (Mathf.Abs(this.accelAxisH) >= this.accelDeadZone) {
				// New only in the first frame tilt leaves the dead zone, so OnInputStarted is not
				// repeated.
				this.isInputNew = !this.isTrackingInputX01 ? true : false;
				if (this.isInputNew) {
					this.isTrackingInputX01 = true;
					if (InputController.OnInputStarted != null) {
						InputController.OnInputStarted();
					}
				}
				direction = this.accelAxisH <= -this.accelDeadZone ? -1 : 1;
			} else {
				// OnInputEnded fires on every frame spent inside the dead zone, not just on
				// entering it.
				this.isInputNew = false;
				this.isTrackingInputX01 = false;
				this.playerController.InterruptUpdateTarget();
				if (InputController.OnInputEnded != null) {
					InputController.OnInputEnded();
				}
			}
			if (this.playerController.IsInputReversed) {
				direction		*= -1;
			}
			// Moves slotDistance 0.2 per frame in the steering direction, and not at all when
			// direction is 0.
			InfiniteObjectGenerator.instance.slotDistance += 0.2f * direction;
			this.playerController.UpdateTarget(this.isInputNew, direction, minSwipeNormalizationValue / Screen.width);
		} else if (this.isTrackingInputX01 || this.isTrackingInputX02) {
			if (!this.isCheckingForSwipe01) {
				bool isMFIAction	= false;
				if (this.isMFIControllerActive) {
					if (Input.GetButton("Left")) {
						isMFIAction		= true;
						direction		= -1;
					} else if (Input.GetButton("Right")) {
						isMFIAction		= true;
						direction		= 1;
					}
				}
				if (!isMFIAction) {
					Vector3 playerScreenPos		= CameraController.instance.ThisCamera.WorldToScreenPoint(this.playerController.Position);
					Vector3 input				= Input.mousePosition;
					// On a 1080-wide screen minDelta is 86.4; a pointer 300 pixels right of the
					// player gives direction 1 and passes 300/1080, about 0.28. Within 86.4
					// pixels, direction stays 0.
					minSwipeNormalizationValue	= Mathf.Abs(playerScreenPos.x - input.x);
					if (minSwipeNormalizationValue > this.minDelta) {
						if (input.x > playerScreenPos.x) {
							direction = 1;
						} else {
							direction = -1;
						}
					}
				}
				if (this.playerController.IsInputReversed) {
					direction		*= -1;
				}
				InfiniteObjectGenerator.instance.slotDistance += 0.2f * direction;
				this.playerController.UpdateTarget(this.isInputNew, direction, minSwipeNormalizationValue / Screen.width);
			} 
		}
	}
	
	/// <summary>
	/// Screen y grows upward, so this matches x below 100 within 100 pixels of the top edge.
	/// </summary>
	private bool IgnoreGuiArea(float x, float y) {
		if ((x < 100) && (y > (Screen.height - 100))) {
			return true;
		}
		return false;
	}
	
	private class TouchLocal {
		public int Id		 {get; set;}
		public Vector2 LastPosition {get; set;}
		
		/// <summary>
		/// A null source leaves this record unchanged.
		/// </summary>
		public void Copy(TouchLocal finger) {
			if (finger != null) {
				this.Id				= finger.Id;
				this.LastPosition	= finger.LastPosition;
			}
		}
	}
}
