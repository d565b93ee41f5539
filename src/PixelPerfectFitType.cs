using UnityEngine;

/// <summary>
/// Pixel-perfect fit styles: Retro at 0 and Smooth at 1.
/// </summary>
public enum PixelPerfectFitType
{
    Retro,
    Smooth
}
