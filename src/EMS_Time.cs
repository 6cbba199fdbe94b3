/*
 * Keeps a moving average of the frame time over the last 30 frames, exposed through AverageDelta,
 * and stores the latest instance in a static field.
 */
using UnityEngine;

public class EMS_Time : MonoBehaviour
{
    #region Vars
    public static EMS_Time instance = null;
    #endregion

    #region Vars
    private int index;
    private float multiplier;
    float[] deltaTimes = new float[30];
    private float averageDelta;
    #endregion

    #region Accessors
    public float AverageDelta
    {
        get { return averageDelta; }
    }
    #endregion

    #region Private Methods
    void Awake()
    {
        instance = this;

        // Multiplying the sum by 1/30 gives the mean. Until 30 frames have passed, the zero
        // entries pull the average below the real frame time.
        multiplier = 1.0f / deltaTimes.Length;
        for (int i = 0; i < deltaTimes.Length; i++)
        {
            deltaTimes[i] = 0f;
        }
    }

    void Update()
    {
        deltaTimes[index] = Time.deltaTime;
        index++;
        // The index wraps to 0 after the last slot, so the oldest sample is overwritten.
        if (index >= deltaTimes.Length)
        {
            index = 0;
        }
        averageDelta = 0f;
        foreach (float sample in deltaTimes)
        {
            averageDelta += sample;
        }
        averageDelta *= multiplier;
    }
    #endregion
}
