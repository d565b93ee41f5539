using UnityEngine;

/// <summary>
/// Planet colors from Blue at 0 to Red at 4.
/// </summary>
public enum PlanetColor
{
    Blue,
    Green,
    Orange,
    Purple,
    Red
}
