using UnityEngine;

/// <summary>
/// Pixel-perfect zoom modes: a constant zoom or a target height.
/// </summary>
public enum PixelPerfectZoomMode
{
    ConstantZoom,
    TargetHeight
}
