/*
 * Counts a hoop once per enable: the first Player-layer collider to enter calls IncHoops, and the
 * flag blocks further counts until the object is enabled again.
 */
using UnityEngine;

public class TriggerHoop : MonoBehaviour
{
    private bool isHoopActivated;

    #region Private Methods
    private void OnEnable()
    {
        isHoopActivated = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!isHoopActivated && other.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            GameManager.instance.IncHoops();
            isHoopActivated = true;
        }
    }
    #endregion
}
