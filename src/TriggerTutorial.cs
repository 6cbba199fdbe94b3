/*
 * A tutorial trigger: the player's entry shows the popup for this trigger's tutorial type. Exit
 * closes that popup, or for GOOD_LUCK marks the tutorial completed in GameManager.
 */
using UnityEngine;

/// <summary>
/// RequireComponent makes Unity add a BoxCollider and a Rigidbody alongside this script.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(Rigidbody))]
public class TriggerTutorial : MonoBehaviour 
{
    public eTutorialType type = eTutorialType.NULL;
    private int playerLayer;

    #region Public Methods
    public void Awake()
    {
        playerLayer = LayerMask.NameToLayer("Player");
    }
    #endregion

    #region Private Methods
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == playerLayer)
        {
            if (PopupTutorial.instance != null)
            {
                PopupTutorial.instance.OnShowTutorial(type);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == playerLayer)
        {
            switch(type)
            {
                case eTutorialType.GOOD_LUCK:
                {
                    // The GOOD_LUCK exit does not call OnKillPanel, so that popup is not closed
                    // here.
                    GameManager.instance.OnTutorialCompleted();
                    break;
                }
                default:
                {
                    if (PopupTutorial.instance != null)
                    {
                        PopupTutorial.instance.OnKillPanel();
                    }
                    break;
                }
            }
        }
    }
    #endregion
}
