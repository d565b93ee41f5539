using UnityEngine;

/// <summary>
/// Byte-sized states of a menu tween: hidden, moving or visible.
/// </summary>
public enum MenuTweenState : byte
{
    Hidden,
    Tweening,
    Visible
}
