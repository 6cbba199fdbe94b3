/*
 * A focus override that refuses focus when customKeyboard is set and otherwise takes focus only if
 * the control is enabled.
 */
using UnityEngine;

public class EMS_UITextField : UITextField
{
    #region Public Methods
    public override bool GotFocus()
    {
        if (customKeyboard)
            return false;

        hasFocus = m_controlIsEnabled;

        return m_controlIsEnabled;
    }
    #endregion
}
