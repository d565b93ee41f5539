/*
 * User identity states: none yet, logged out, or success.
 */
using UnityEngine;

public enum UserIdentState
{
    Nothing,
    LoggedOut,
    Success,
}
