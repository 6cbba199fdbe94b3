/*
 * Drives scene lighting across game stages: ambient color, the character light and shadow
 * transforms, and the flare owned by LightFlareManager. StartStageTransition picks the target
 * entry from stageData and either applies it at once or arms a stepped blend, and Update advances
 * that blend one step per timer interval before snapping to the final values and returning to
 * NULL. GameOver separately starts a fade of the character light and ambient color to black, which
 * Update runs before the stage logic each frame. LightFlareManager.instance must be set before any
 * stage change.
 */
using UnityEngine;

public class LightManager : MonoBehaviour {
	public static LightManager instance = null;
	
	/// <summary>
	/// Lighting settings for one stage, filled in the Inspector: target transforms for the
	/// character light, shadow and flare, the ambient and character light colors, and the flare
	/// asset with an intensity limited to 0 to 3.
	/// </summary>
	[System.Serializable]
	public sealed class LightManagerStageData {
		public Transform lightTarget;
		public Transform shadowTarget;
		
		public eGameStage stage = eGameStage.NULL;
		public Color ambientColor = Color.white;
		public Color characterColor = Color.white;
		
		public Flare flare;
		public Transform flareTarget;
		[Range(0.0f, 3.0f)]
		public float flareIntensity = 1.0f;
	}
	
	public Transform characterLight;
	public Transform characterShadow;
	/// <summary>
	/// Expected in stage order: StartStageTransition treats the entry just before the matched one
	/// as the stage being left, and the first entry counts as its own predecessor.
	/// </summary>
	public LightManagerStageData[] stageData;
	public Transform characterMenu;				// used for the game over menu
	public Transform targetMenu;				// used for the game over menu
	
	private eGameStage currentStage = eGameStage.NULL;
	private LightManagerStageData lastStageData;
	private LightManagerStageData newStageData;
	/// <summary>
	/// duration and numSteps describe the active blend; timer counts down the seconds left in the
	/// current step, and currentStep counts down from numSteps to below zero.
	/// </summary>
	private float duration;
	private int numSteps;
	private float timer;
	private int currentStep;
	
	private Color currentAmbientColor;
	private Color currentCharacterColor;
	
	// fading for the game over screen
	private float characterLightIntensity = 0.5f;			// character light should ramp down when game is gone
	/// <summary>
	/// Seconds for the game-over fade; Update runs the fade while fadeStartedAt is non-zero and
	/// sets fadeStartedAt back to zero once the light intensity reaches zero.
	/// </summary>
	private float fadeDuration = 0.6f;
	private float fadeStartedAt = 0.0f;
	private Color fadeAmbientStartedAt = Color.white;
	
	#region Public Functions
	/// <summary>
	/// Moves the character light to the menu target and aims it at the menu character for the
	/// game-over screen.
	/// </summary>
	public void SetGameOverMenuLight() {
		characterLight.position = targetMenu.position;
		characterLight.LookAt(characterMenu.position);
	}
	/// <summary>
	/// Only records the start time and the current ambient color; the fade itself runs in Update
	/// over fadeDuration.
	/// </summary>
	public void GameOver() {
		// kick off our light fading
		fadeStartedAt = Time.time;
		
		fadeAmbientStartedAt = RenderSettings.ambientLight;
	}
	
	/// <summary>
	/// Stepped stages split duration into transSteps equal steps, so transSteps needs to be
	/// positive there; the START and NULL branches overwrite timer with zero.
	/// </summary>
	public void StartStageTransition(eGameStage transStage, float transDuration, int transSteps) {
		currentStage = transStage;
		
		duration = transDuration;
		numSteps = transSteps;
		currentStep = numSteps;
		timer = duration / numSteps;
		
		// find next stage data
		for(int i = 0; i < stageData.Length; i++) {
            if (stageData[i].stage == currentStage) {
                newStageData = stageData[i];
				
				if(i > 0)			// this is the stage we are going to so i -1 is the previous
					lastStageData = stageData[i-1];
				else								// this is the first one and we have no previous stage 
					lastStageData = newStageData;
				
				break;
            }
        }
		
		if(newStageData != null) {
			switch(currentStage) {
				// no transitions from game start or null
				case eGameStage.START:
				// No blend here: values apply at once, the light intensity returns to 0.5 to undo
				// any game-over fade, and InitFlare restarts the flare at zero so
				// LightFlareManager fades it in.
				case eGameStage.NULL: {
					timer = 0.0f;
					
					// set our stage data immediately
					RenderSettings.ambientLight = newStageData.ambientColor;
					
					characterLightIntensity = 0.5f;			// reapply engine default
					characterLight.GetComponent<Light>().intensity = characterLightIntensity;
					
					characterLight.GetComponent<Light>().color = newStageData.characterColor;
					
					characterLight.position = newStageData.lightTarget.position;
					characterShadow.position = newStageData.shadowTarget.position;
					characterLight.LookAt(Vector3.zero);
					characterShadow.LookAt(Vector3.zero);
					
					LightFlareManager.instance.InitFlare(newStageData.flare, newStageData.flareIntensity);
					LightFlareManager.instance.Position = newStageData.flareTarget.position;
					break;
				}
				// no transitions between stage 1 up through stage 3, but stage 4 is a game over
				case eGameStage.STAGE_01:
				case eGameStage.STAGE_02:
				// These stages start from the previous stage's look; Update's default branch then
				// blends colors and positions toward newStageData.
				case eGameStage.STAGE_03: {
					currentAmbientColor = lastStageData.ambientColor;
					RenderSettings.ambientLight = currentAmbientColor;
					
					characterLight.position = lastStageData.lightTarget.position;
					characterShadow.position = lastStageData.shadowTarget.position;
					characterLight.LookAt(Vector3.zero);
					characterShadow.LookAt(Vector3.zero);
					
					LightFlareManager.instance.Position = lastStageData.flareTarget.position;
					// A zero intensity makes LightFlareManager fade the flare out; it only comes
					// back through InitFlare when the blend finishes.
					LightFlareManager.instance.Intensity = 0.0f;
					break;
				}
				// Applies fixed colors right away and sets timer to the full duration, so Update's
				// STAGE_04 branch waits that long and then snaps to this stage's data in one go,
				// without stepping.
				case eGameStage.STAGE_04: {
					// set our stage data immediately
					RenderSettings.ambientLight = new Color(0.40392157f, 0.41960785f, 0.59607846f, 1.0f);
					
					characterLight.GetComponent<Light>().color = new Color(0.7019608f, 0.7372549f, 0.75686276f, 1.0f);
					
					// sending timer = 0.0f will trigger the game over light to the menu camera
					timer = duration;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// The START branch replaces the timer computed from zero steps with zero, so this reapplies
	/// the START entry immediately.
	/// </summary>
	public void Reset() {
		// re-apply our starting values
		StartStageTransition(eGameStage.START, 0.0f, 0);
	}
	#endregion
	
	#region Unity Lifecycle
	void Awake() {
		instance = this;
	}
	
	// Use this for initialization
	void Start () {
		// The fade starts from the intensity the light has in the scene until a START transition
		// sets it to 0.5.
		characterLightIntensity = characterLight.GetComponent<Light>().intensity;
		fadeStartedAt = 0.0f;
	}
	
	// Update is called once per frame
	void Update () {
		// fade out the light and the ambient light for character and game over screen
		if(fadeStartedAt != 0.0f) {
			// Progress is elapsed / fadeDuration; for example 0.3 s into a 0.6 s fade from 0.5
			// gives intensity 0.25, and the ambient channels are halved the same way.
			characterLight.GetComponent<Light>().intensity = Mathf.Lerp(characterLightIntensity, 0.0f, ((Time.time - fadeStartedAt) / fadeDuration));
			
			currentAmbientColor = new Color(
				Mathf.Lerp(fadeAmbientStartedAt.r, 0.0f, ((Time.time - fadeStartedAt) / fadeDuration)),
				Mathf.Lerp(fadeAmbientStartedAt.g, 0.0f, ((Time.time - fadeStartedAt) / fadeDuration)),
				Mathf.Lerp(fadeAmbientStartedAt.b, 0.0f, ((Time.time - fadeStartedAt) / fadeDuration)),
				1.0f);
			RenderSettings.ambientLight = currentAmbientColor;

			if(characterLight.GetComponent<Light>().intensity <= 0.0f)
				fadeStartedAt = 0.0f;
		}
		
		// all but the game over stage
		switch(currentStage) {
			// no transitions from game start - no work to do
			case eGameStage.START:
			case eGameStage.NULL: {
				break;
			}	
			case eGameStage.STAGE_04: {
				timer -= Time.deltaTime;
				if(timer <= 0.0f) {
					// set our stage data immediately
					RenderSettings.ambientLight = newStageData.ambientColor;
					
					characterLight.GetComponent<Light>().color = newStageData.characterColor;
					
					characterLight.position = newStageData.lightTarget.position;
					characterShadow.position = newStageData.shadowTarget.position;
					characterLight.LookAt(Vector3.zero);
					characterShadow.LookAt(Vector3.zero);
					
					LightFlareManager.instance.InitFlare(newStageData.flare, newStageData.flareIntensity);
					LightFlareManager.instance.Position = newStageData.flareTarget.position;
					
					currentStage = eGameStage.NULL;
					currentStep = 0;
					timer = 0.0f;
				}
				break;
			}
			default: {
				timer -= Time.deltaTime;
				if(timer <= 0.0f) {
					currentStep--;
					if(currentStep >= 0) {
						timer = duration / numSteps;
						
						// With numSteps 4 and duration 2, each step lasts 0.5 s and t goes 0.25,
						// 0.5, 0.75, 1.0; one more 0.5 s then passes before the else branch snaps
						// and restarts the flare, 2.5 s in all.
						float t = 1.0f - (currentStep / (float)numSteps);
						Color lastColor;
						Color newColor;
						
						lastColor = lastStageData.ambientColor;
						newColor = newStageData.ambientColor;
						currentAmbientColor = new Color(
							Mathf.Lerp(lastColor.r, newColor.r, t),
							Mathf.Lerp(lastColor.g, newColor.g, t),
							Mathf.Lerp(lastColor.b, newColor.b, t),
							1.0f);
						RenderSettings.ambientLight = currentAmbientColor;
						
						lastColor = lastStageData.characterColor;
						newColor = newStageData.characterColor;
						currentCharacterColor = new Color(
							Mathf.Lerp(lastColor.r, newColor.r, t),
							Mathf.Lerp(lastColor.g, newColor.g, t),
							Mathf.Lerp(lastColor.b, newColor.b, t),
							1.0f);
						characterLight.GetComponent<Light>().color = currentCharacterColor;
						
						Vector3 lastPos;
						Vector3 newPos;
						
						lastPos = lastStageData.lightTarget.position;
						newPos = newStageData.lightTarget.position;
						characterLight.position = new Vector3(
							Mathf.Lerp(lastPos.x, newPos.x, t),
							Mathf.Lerp(lastPos.y, newPos.y, t),
							Mathf.Lerp(lastPos.z, newPos.z, t));
						
						lastPos = lastStageData.shadowTarget.position;
						newPos = newStageData.shadowTarget.position;
						characterShadow.position = new Vector3(
							Mathf.Lerp(lastPos.x, newPos.x, t),
							Mathf.Lerp(lastPos.y, newPos.y, t),
							Mathf.Lerp(lastPos.z, newPos.z, t));
						
						characterLight.LookAt(Vector3.zero);
						characterShadow.LookAt(Vector3.zero);
						
						lastPos = lastStageData.flareTarget.position;
						newPos = newStageData.flareTarget.position;
						LightFlareManager.instance.Position = new Vector3(
							Mathf.Lerp(lastPos.x, newPos.x, t),
							Mathf.Lerp(lastPos.y, newPos.y, t),
							Mathf.Lerp(lastPos.z, newPos.z, t));
					}
					else {
						// set our stage data immediately
						RenderSettings.ambientLight = newStageData.ambientColor;
						
						characterLight.GetComponent<Light>().color = newStageData.characterColor;
						
						characterLight.position = newStageData.lightTarget.position;
						characterShadow.position = newStageData.shadowTarget.position;
						characterLight.LookAt(Vector3.zero);
						characterShadow.LookAt(Vector3.zero);
						
						LightFlareManager.instance.InitFlare(newStageData.flare, newStageData.flareIntensity);
						LightFlareManager.instance.Position = newStageData.flareTarget.position;
						
						// Returning to NULL stops all stage work in Update until the next
						// transition.
						currentStage = eGameStage.NULL;
						currentStep = 0;
						timer = 0.0f;
					}
				}
				break;
			}
		}
	}
	#endregion
}
