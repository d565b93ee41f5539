using UnityEngine;

/// <summary>
/// Nine anchor points, ordered as column then row, from LeftTop at 0 to RightBottom at 8.
/// </summary>
public enum Pivot
{
    LeftTop,
	LeftMiddle,
	LeftBottom,
    CenterTop,
    CenterMiddle,
    CenterBottom,
    RightTop,
	RightMiddle,
	RightBottom,
}
