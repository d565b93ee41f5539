/*
 * Camera zoom steps from ExtraFar at 0 up to ExtraNear at 4.
 */
using UnityEngine;

public enum CameraZoomLevel
{
    ExtraFar,
    Far,
    Normal,
    Near,
    ExtraNear
}
