/*
 * Animates the horizontal bend of a curved-world shader by writing a sine-driven _NearCurve vector
 * into a set of materials each frame while the game is active. Reset aligns every material's far
 * curve and distance to the first material and zeroes the bend. Pause handling shifts the sine's
 * start time, so the bend continues from where it stopped.
 */
using UnityEngine;

public class TweakCurveShader : MonoBehaviour
{
    #region Vars
    public static TweakCurveShader instance = null;
    public Material[] materials;
    public float nearCurveX = 50;
    public float nearCurveY = -100;

    private float startTime;
    private float distanceMod;
    private Vector4 farCurve = Vector4.zero;
    private float targetCurveX;
    private float pauseTime;

    private bool isJustStarting = true;
    private bool isStarted;
    #endregion

    #region Accessors
    public float TargetCurveX
    {
        get { return targetCurveX; }
    }
    #endregion

    #region Public Methods
    public void Reset()
    {
        // With this flag set, the next active Update restarts the sine phase at zero.
        isJustStarting = true;

        // The first material is the reference, so materials must not be empty. Each material keeps
        // its own _FarCurve z.
        farCurve = materials[0].GetVector("_FarCurve");
        distanceMod = materials[0].GetFloat("_Dist");

        foreach (Material mat in materials)
        {
            mat.SetVector("_NearCurve", new Vector4(0, nearCurveY));
            float z = mat.GetVector("_FarCurve").z;
            mat.SetVector("_FarCurve", new Vector4(farCurve.x, farCurve.y, z, farCurve.w));
            mat.SetFloat("_Dist", distanceMod);
        }
    }
    #endregion

    #region Private Methods
    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        Reset();
        // On the first enable, Start has not run yet and subscribes on its own. Later enables
        // subscribe here, so each active period holds exactly one subscription.
        if (isStarted)
            GameManager.instance.onPauseGame += OnPauseGameEvent;
    }

    void Start()
    {
        GameManager.instance.onPauseGame += OnPauseGameEvent;
        isStarted = true;
    }

    private void OnDisable()
    {
        GameManager.instance.onPauseGame -= OnPauseGameEvent;
    }

    void Update()
    {
        if (GameManager.instance.IsGameActive)
        {
            if (isJustStarting)
            {
                startTime = Time.time;
                isJustStarting = false;
            }

            // The bend swings between -nearCurveX and +nearCurveX with a period of 2π/0.1, about
            // 62.8 s. At 15.7 s after the start it peaks at 50 with the default value.
            targetCurveX = Mathf.Sin((Time.time - startTime) * 0.1f) * nearCurveX;
            Vector4 cur = new Vector4(targetCurveX, nearCurveY);

            foreach (Material mat in materials)
            {
                mat.SetVector("_NearCurve", cur);
            }
        }
    }

    private void OnPauseGameEvent(bool pause)
    {
        if (pause)
        {
            pauseTime = Time.time;
        }
        else 
        {
            // The paused span is added to startTime: paused at 100 s and resumed at 110 s moves
            // startTime 10 s later, so the phase is unchanged.
            float delta = Time.time - pauseTime;
            startTime += delta;
        }
    }
    #endregion
}
