/*
 * Tells the player's PlayerController_EMS that a trick jump is available on the first Player-layer
 * entry after each enable, and unavailable on every exit.
 */
using UnityEngine;

public class TriggerTrickJump : MonoBehaviour
{
    private bool isTrickJumpActivated;

    #region Private Methods
    private void OnEnable()
    {
        isTrickJumpActivated = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!isTrickJumpActivated && other.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
			// The entering object must carry PlayerController_EMS, since the GetComponent result
			// is used directly.
			other.gameObject.GetComponent<PlayerController_EMS>().OnTrickJumpAvailable(true);

            isTrickJumpActivated = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
			other.gameObject.GetComponent<PlayerController_EMS>().OnTrickJumpAvailable(false);
        }
    }
    #endregion
}
