/*
 * The rest of ActionPopupUI (see ActionPopupItemsForPlayers.cs): when the popup would leave the
 * screen on the side its peak points away from, the peak moves to the opposite side so the popup
 * opens the other way from the same point.
 */
using UnityEngine;

public partial class ActionPopupUI
{
	/// <summary>
	/// Flips peakPos when needed and returns the peak to show.
	/// </summary>
	private PeakPosition CorrectPositionIfNeeded(ref PeakPosition peakPos, ref Vector2 screenPosWanted)
	{
		if (window == null)
		{
			return peakPos;
		}

		float popupWidth = window.rect.width * scaleFactor;
		float popupHeight = window.rect.height * scaleFactor;

		if (peakPos == PeakPosition.Left && screenPosWanted.x + popupWidth > screenWidth)
		{
			peakPos = PeakPosition.Right;
		}
		else if (peakPos == PeakPosition.Right && screenPosWanted.x - popupWidth < 0f)
		{
			peakPos = PeakPosition.Left;
		}
		else if (peakPos == PeakPosition.Top && screenPosWanted.y - popupHeight < 0f)
		{
			peakPos = PeakPosition.Bottom;
		}
		else if (peakPos == PeakPosition.Bottom && screenPosWanted.y + popupHeight > screenHeight)
		{
			peakPos = PeakPosition.Top;
		}

		return peakPos;
	}
}
