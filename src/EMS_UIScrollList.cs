/*
 * A scroll list that raises its own static event on each tap and then forwards the pointer data,
 * received by value, to the base handler.
 */
using UnityEngine;

public class EMS_UIScrollList : UIScrollList
{
    #region Events
    public static event System.Action InterruptInputDetection;
    #endregion

    #region Public Methods
    public override void OnInput(POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            if (InterruptInputDetection != null)
            {
                InterruptInputDetection();
            }
        }
        base.OnInput(ptr);
    }
    #endregion
}
