/*
 * Runs snow and wind particle weather for stage transitions. StartStageTransition picks the
 * effects for STAGE_03 or STAGE_04, and any other stage resets. Update then raises each system's
 * maxParticles in steps from 0 to a quality-dependent cap, replays wind sounds at random
 * intervals, and keeps the emitter a set height above the ground found by a downward raycast.
 * Reset turns everything off at offscreenHeight, OnPauseGameEvent pauses and resumes running
 * systems, and Update needs Start to have cached GameManager.instance.
 */
using UnityEngine;

public class WeatherManager : MonoBehaviour
{
	#region Constants
	/// <summary>
	/// These are the caps at full quality. Quality levels 0 to 2 use half: 150 snow and 15 wind.
	/// </summary>
	private const int MAX_SNOW_PARTICLES = 300;
	private const int MAX_WIND_PARTICLES = 30;
	#endregion

    #region Vars
    public static WeatherManager instance = null;

	public ParticleSystem snowHeavy;
	public ParticleSystem snowLight;
	public ParticleSystem windLight;

    private Transform thisTransform;
    /// <summary>
    /// Heights above the raycast ground point: defaultHeight while weather shows, offscreenHeight
    /// while hidden.
    /// </summary>
    private float defaultHeight = 5f;
    private float offscreenHeight = 50;

    private eGameStage currentStage = eGameStage.NULL;
    private ParticleSystem currentSnow;
    private GameManager gameManager;
    private bool isWeatherActive;
    private bool isPaused;

    /// <summary>
    /// Ramp state: timer counts down one step of duration/numSteps, currentStep counts down from
    /// numSteps, and timerDelay holds the ramp back before it starts.
    /// </summary>
    private float duration;
    private int numSteps;
    private float timer;
    private float timerDelay;

    private int currentStep;
    private int currentNumSnowParticles;
    private int maxSnowParticlesTarget;
    private int currentNumWindParticles;
    private int maxWindParticlesTarget;

    /// <summary>
    /// Seconds until the next wind sound, and the lower bound of the random gap between sounds.
    /// </summary>
    private float timerWindSFX;
    private float windInterval;

    private float targetHeight;
    private int platformLayer;
    private float ySmoothStep = 0.1f;
    private float currentTargetY;
    #endregion

    #region Public Methods
    public void StartStageTransition(eGameStage stage, float transDuration, int transSteps)
    {
        currentStage = stage;
        timerWindSFX = 0;
        // Caps start at 0 in both stages and Update raises them. The first raise comes one step
        // after this call in STAGE_03, and one step after the delay in STAGE_04.
        switch (currentStage)
        {
            case eGameStage.STAGE_03:
            {
                // STAGE_03 brings the emitter straight to defaultHeight with heavy snow and no
                // wind. A wind target of 0 keeps Update from touching the wind system.
                targetHeight = defaultHeight;
                duration = transDuration;
                numSteps = transSteps;
                currentStep = numSteps;
                timer = duration / numSteps;
                if (QualitySettings.GetQualityLevel() <= 2)
                {
                    maxSnowParticlesTarget = (int)(MAX_SNOW_PARTICLES * 0.5f);
                }
                else 
                {
                    maxSnowParticlesTarget = MAX_SNOW_PARTICLES;
                }
                maxWindParticlesTarget = 0;
                currentSnow = snowHeavy;
                currentSnow.enableEmission = true;
                currentSnow.maxParticles = 0;
                currentSnow.Play();
                windLight.enableEmission = false;
                if (SoundFXManager.instance != null)
                {
                    SoundFXManager.instance.PlaySound("StrongWind");
					// StrongWind replays 14 to 19 s later, and the timer is armed only when a
					// SoundFXManager exists.
					windInterval = 14;
                    timerWindSFX = Random.Range(windInterval, (windInterval + 5f));
                }
                isWeatherActive = true;
                break;
            }
            case eGameStage.STAGE_04:
            {
                duration = transDuration;
                numSteps = transSteps;
                currentStep = numSteps;
                timer = duration / numSteps;
                if (QualitySettings.GetQualityLevel() <= 2)
                {
                    maxSnowParticlesTarget = (int)(MAX_SNOW_PARTICLES * 0.5f);
                }
                else
                {
                    maxSnowParticlesTarget = MAX_SNOW_PARTICLES;
                }
                if (QualitySettings.GetQualityLevel() <= 2)
                {
                    maxWindParticlesTarget = (int)(MAX_WIND_PARTICLES * 0.5f);
                }
                else
                {
                    maxWindParticlesTarget = MAX_WIND_PARTICLES;
                }
                // Stops the previous snow system before switching to light snow.
                if (currentSnow != null)
                {
                    currentSnow.enableEmission = false;
                    currentSnow.maxParticles = 0;
                    currentSnow.Stop();
                }
                // The emitter stays at offscreenHeight for the whole transition duration. Update
                // lowers it to defaultHeight when timerDelay runs out, and only then does the
                // particle ramp begin.
                targetHeight = offscreenHeight;
                timerDelay = duration;

                currentSnow = snowLight;
                currentSnow.enableEmission = true;
                currentSnow.maxParticles = 0;
                currentSnow.Play();
                windLight.enableEmission = true;
                windLight.maxParticles = 0;
                windLight.Play();
                if (SoundFXManager.instance != null)
                {
                    SoundFXManager.instance.PlaySound("GentleBreeze");
                    windInterval = 25f;
                    // GentleBreeze repeats every 25 to 30 s.
                    timerWindSFX = Random.Range(windInterval, (windInterval + 5f));
                }
                isWeatherActive = true;
                break;
            }
            default:
            {
                // Any other stage, NULL included, turns the weather off.
                Reset();
                break;
            }
        }
    }

    public void Reset()
    {
        // The emitter jumps to offscreenHeight at once, without smoothing.
        thisTransform.position = new Vector3(0f, offscreenHeight, 0f);
        if (currentSnow != null)
        {
            // Each system ends stopped, with emission off and a cap of 0, whatever its prior
            // state.
            currentSnow.Play();
            currentSnow.enableEmission = false;
            currentSnow.maxParticles = 0;
            currentSnow.Stop();
        }
        windLight.Play();
        windLight.enableEmission = false;
        windLight.maxParticles = 0;
        windLight.Stop();
        targetHeight = offscreenHeight;
        isWeatherActive = false;
        currentNumSnowParticles = 0;
        maxSnowParticlesTarget = 0;
        currentNumWindParticles = 0;
        maxWindParticlesTarget = 0;
        // Clearing timer and timerDelay halts the ramp in Update until a new transition starts.
        currentStep = 0;
        timer = 0;
        timerDelay = 0;
        isPaused = false;
    }

    public void OnPauseGameEvent(bool pause)
    {
        // Only a change of state acts, so repeated pause or resume calls are ignored.
        if (isPaused != pause)
        {
            isPaused = pause;
            if (isPaused)
            {
                // A cap above 0 marks a system the ramp has started. Systems still at 0 are left
                // alone.
                if (currentSnow != null && currentSnow.maxParticles > 0)
                {
                    currentSnow.Pause();
                }
                if (windLight.maxParticles > 0)
                {
                    windLight.Pause();
                }
            }
            else
            {
                if (currentSnow != null && currentSnow.maxParticles > 0)
                {
                    currentSnow.Play();
                }
                if (windLight.maxParticles > 0)
                {
                    windLight.Play();
                }
            }
        }
    }

    public void transitionHeight(float amount)
    {
        Vector3 pos = thisTransform.position;
        // The emitter and the cached target move by the same amount, keeping their gap, and Update
        // recomputes currentTargetY from the next raycast.
        pos.y -= amount;
        thisTransform.position = pos;
        currentTargetY -= amount;
    }
    #endregion

    #region Private Methods
    private void Awake()
    {
        instance = this;
        thisTransform = transform;
        // A bit mask of the Platform, PlatformJump and Floor layers, which limits the ground
        // raycast to them.
        platformLayer = 1 << LayerMask.NameToLayer("Platform") | 
            1 << LayerMask.NameToLayer("PlatformJump") | 
            1 << LayerMask.NameToLayer("Floor");
    }

    private void Start()
    {
        gameManager = GameManager.instance;
        isWeatherActive = false;
        targetHeight = offscreenHeight;
        thisTransform.position = new Vector3(0f, offscreenHeight, 0f);
    }

    private void OnDisable()
    {
    }

    private void Update()
    {
        if (gameManager.IsGameActive)
        {
            // The delay and the ramp never advance in the same frame, because the ramp counts only
            // once timerDelay is 0.
            if (timerDelay > 0)
            {
                timerDelay -= Time.deltaTime;
                if (timerDelay <= 0)
                {
                    timerDelay = 0;
                    targetHeight = defaultHeight;
                }
            }
            else if (timer > 0)
            {
                timer -= Time.deltaTime;
                if (timer <= 0)
                {
                    // With numSteps 4 and a snow cap of 300, successive steps give lerp 0.25, 0.5,
                    // 0.75 and 1, so caps of 75, 150, 225 and 300. One more expiry takes
                    // currentStep to -1 and ends the ramp.
                    currentStep--;
                    if (currentStep >= 0)
                    {
                        timer = duration / numSteps;
                        float lerp = 1f - ((float)currentStep / (float)numSteps);
                        if (maxSnowParticlesTarget > 0)
                        {
                            currentNumSnowParticles = (int)Mathf.Lerp(0, maxSnowParticlesTarget, lerp);
                            if (currentSnow != null)
                            {
                                currentSnow.maxParticles = currentNumSnowParticles;
                            }
                        }

                        if (maxWindParticlesTarget > 0)
                        {
                            currentNumWindParticles = (int)Mathf.Lerp(0, maxWindParticlesTarget, lerp);
                            windLight.maxParticles = currentNumWindParticles;
                        }
                    }
                    else
                    {
                        // Sets the caps to their full targets and leaves timer at 0, so no further
                        // steps run.
                        timer = 0;
                        if (maxSnowParticlesTarget > 0 && currentSnow != null)
                        {
                            currentSnow.maxParticles = maxSnowParticlesTarget;
                        }

                        if (maxWindParticlesTarget > 0)
                        {
                            windLight.maxParticles = maxWindParticlesTarget;
                        }
                    }
                }
            }

            if (timerWindSFX > 0)
            {
                timerWindSFX -= Time.deltaTime;
                if (timerWindSFX <= 0)
                {
                    // Only STAGE_03 and STAGE_04 re-arm the timer. Any other stage lets the wind
                    // sound stop.
                    if (currentStage == eGameStage.STAGE_03)
                    {
                        SoundFXManager.instance.PlaySound("StrongWind");
                        timerWindSFX = Random.Range(windInterval, (windInterval + 5f));
                    }
                    else if (currentStage == eGameStage.STAGE_04)
                    {
                        SoundFXManager.instance.PlaySound("GentleBreeze");
                        timerWindSFX = Random.Range(windInterval, (windInterval + 5f));
                    }
                }
            }
            

            bool isPlatformHit = false;
            float targetY = 0;
            RaycastHit hit;
            // Casts straight down from the emitter with unlimited range against the platform
            // layers only. With no hit, the emitter stays where it is.
            if (Physics.Raycast(thisTransform.position, -Vector3.up, out hit, Mathf.Infinity, platformLayer))
            {
                // An exact match means the emitter already sits targetHeight above the ground, so
                // it is not moved.
                if (hit.distance != targetHeight)
                {
                    isPlatformHit = true;
                    currentTargetY = hit.point.y + targetHeight;
                    // With t = 0.1, SmoothStep covers 2.8% of the gap per frame. From y 50 toward
                    // a target of 5 the next y is 48.74, so the approach slows as it closes in.
                    targetY = Mathf.SmoothStep(thisTransform.position.y, currentTargetY, ySmoothStep);
                }
            }
            if (isPlatformHit)
            {
                // x and z are pinned to 0, so only the height follows the ground.
                thisTransform.position = new Vector3(0f, targetY, 0f);
            }
        }
    }
    #endregion
}
