using UnityEngine;

/// <summary>
/// Byte states of a drawer's visibility, from Invisible at 0 to Custom at 7. END equals 8, the
/// state count.
/// </summary>
public enum UIDrawerVisibilityState : byte
{
    Invisible,
    Hidden,
    Quick,
    Free,
    FadePoint,
    MaxDrag,
    FullScreen,
    Custom,
    END,
    // The chat drawer's names for the MaxDrag slot.
    ZeroFadeLevel = MaxDrag,
    ActionButtons = MaxDrag
}
