/*
 * Turns the vignette object off at quality levels 0 to 2 and on above that, each time this
 * component is enabled.
 */
using UnityEngine;

public class VignetteManager : MonoBehaviour
{
    #region Vars
    public GameObject vignette;
    #endregion

    #region Private Methods
    void OnEnable()
    {
        if (QualitySettings.GetQualityLevel() <= 2)
        {
            vignette.SetActive(false);
        }
        else 
        {
            vignette.SetActive(true);
        }
    }
    #endregion
}
