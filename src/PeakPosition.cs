/*
 * Sides where a peak can sit, with None last at 4.
 */
using UnityEngine;

public enum PeakPosition
{
    Left,
    Top,
    Right,
    Bottom,
    None
}
