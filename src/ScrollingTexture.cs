/*
 * Scrolls this renderer's main texture offset over time, stopping during game pause without
 * jumping ahead on resume. The pause flag is static, so any instance's pause event pauses every
 * instance.
 */
using UnityEngine;

public class ScrollingTexture : MonoBehaviour
{
    public float scrollSpeed;
    public float scrollSpeed2 = 0.02f;


    private Material rendererMaterial;
    private float offset;
    private float offset2;
    private float startTime;
    private float pauseTime;
    private bool isStarted;

    private static bool isPaused = false;

    public void Reset()
    {
        isPaused = false;
    }

    void OnEnable()
    {
        isPaused = false;
        rendererMaterial = GetComponent<Renderer>().material;

        // A zero speed pins that axis's offset at 0.
        if (scrollSpeed == 0)
            offset = 0;

        if (scrollSpeed2 == 0)
            offset2 = 0;

        // Start subscribes the first time, so OnEnable subscribes only after Start has run, which
        // avoids a double subscription.
        if (isStarted && GameManager.instance != null)
            GameManager.instance.onPauseGame += new GameManager.PauseHandler(OnPauseGameEvent);
    }

    void Start()
    {
        if (GameManager.instance != null)
            GameManager.instance.onPauseGame += new GameManager.PauseHandler(OnPauseGameEvent);
        isStarted = true;
    }

    void OnDisable()
    {
        if (GameManager.instance != null)
            GameManager.instance.onPauseGame -= new GameManager.PauseHandler(OnPauseGameEvent);
    }
   
    void FixedUpdate()
    {
        if (isPaused == false)
        {

            // Both offsets wrap into [0, 1) for positive speeds, and the second speed drives the x
            // offset.
            if (scrollSpeed != 0)
                offset = ((Time.time - startTime) * scrollSpeed) % 1; 
            if (scrollSpeed2 != 0)
                offset2 = ((Time.time - startTime) * scrollSpeed2) % 1; 
            rendererMaterial.mainTextureOffset = new Vector2(offset2, -offset);
        }
    }

    private void OnPauseGameEvent(bool pause)
    {
        isPaused = pause;

        if (isPaused)
        {
            pauseTime = Time.time;
        }
        else
        {
            float timePaused = Time.time - pauseTime;
            // Moving the start time forward by the paused span resumes scrolling from the same
            // offset: a pause from 10 to 13 adds 3.
            startTime += timePaused;
        }
    }
}
