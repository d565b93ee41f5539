/*
 * Numbers the on-screen action buttons starting at 1, so no button takes the default value 0.
 */
using UnityEngine;

// Current set of action buttons
public enum UIActionButtonName
{
    /// <summary>
    /// Later members count up from here: MoveLeftButton is 2, JumpButton 3 and UseButton 4.
    /// </summary>
    MoveRightButton = 1,
    MoveLeftButton,
    JumpButton,
    UseButton
}
