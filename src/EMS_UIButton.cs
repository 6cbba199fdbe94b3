/*
 * A button that raises a static, class-wide event on every tap, before passing the input on to the
 * base button handling.
 */
using UnityEngine;

public class EMS_UIButton : UIButton
{
    #region Events
    public static event System.Action InterruptInputDetection;
    #endregion

    #region Public Methods
    public override void OnInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            if (InterruptInputDetection != null)
            {
                InterruptInputDetection();
            }
        }
        base.OnInput(ref ptr);
    }
    #endregion
}
