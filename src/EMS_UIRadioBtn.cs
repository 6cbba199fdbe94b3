/*
 * A radio button that raises its own static event on every tap before the base handling. It also
 * exposes the base method that pops the other buttons in its group.
 */
using UnityEngine;

public class EMS_UIRadioBtn : UIRadioBtn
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

    public void ResetRadioButtonsInGroup()
    {
        PopOtherButtonsInGroup();
    }
    #endregion
}
