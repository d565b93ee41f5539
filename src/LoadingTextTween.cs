/*
 * Tween that cycles a TextMeshPro label through one, two and three dots. SetTextElement must be
 * called before the first text change.
 */
using UnityEngine;
using Prime31.ZestKit;
using TMPro;

public class LoadingTextTween : AbstractTweenable
{
    private static readonly string[] dotsArray = new[] {".", "..", "..."};
    private int tickCount;
    private TextMeshProUGUI textToEdit;
    private int dotsToShow = 1;

    public void SetTextElement(TextMeshProUGUI textElement)
    {
        textToEdit = textElement;
    }

    public override bool tick()
    {
        if (_isPaused)
        {
            return false;
        }

        // The count must exceed 15, so the text changes every 16 unpaused ticks; the 16th tick
        // turns one dot into "..".
        tickCount++;
        if (tickCount > 15)
        {
            tickCount = 0;

            dotsToShow++;
            if (dotsToShow > 3)
            {
                dotsToShow = 1;
            }

            textToEdit.text = dotsArray[dotsToShow - 1];
        }

        return false;
    }
}
