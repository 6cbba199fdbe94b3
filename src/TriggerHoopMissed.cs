/*
 * Resets the hoop count when an object tagged JumpHoop enters, then ignores further entries for
 * half a second.
 */
using UnityEngine;
using System.Collections;

public class TriggerHoopMissed : MonoBehaviour
{
    private bool isHoopMissTriggered;

    #region Private Methods
    private void OnEnable()
    {
        isHoopMissTriggered = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!isHoopMissTriggered && other.gameObject.tag == "JumpHoop")
        {
            GameManager.instance.ResetHoops();
            isHoopMissTriggered = true;
            // The coroutine clears the flag after 0.5 s. OnEnable clears it too, so a deactivation
            // during the wait cannot leave it set.
            StartCoroutine(Reset());
        }
    }

    private IEnumerator Reset()
    {
        yield return new WaitForSeconds(0.5f);
        isHoopMissTriggered = false;
    }
    #endregion
}
