/*
 * The speech bubble over a player: a TextBubble that shows what the player said and follows the
 * player as they move. Each Show starts a timer (Player starts WaitForBubbleTimer), and the bubble
 * hides when the last running timer ends, so a newer line keeps it up for its own time.
 */
using System.Collections;
using UnityEngine;

public class SpeechBubble : MonoBehaviour
{
    private Player player;
    private TextBubble bubble;
    private int runningTimers;

    private static float defaultY = 90f;

    public void Init(RectTransform baseObject)
    {
        player = null;
        runningTimers = 0;
        baseObject.localScale = new Vector3(BaseMenuUI.globalScaleFactor, BaseMenuUI.globalScaleFactor, BaseMenuUI.globalScaleFactor);

        bubble = new TextBubble(baseObject, 0.25f);

        baseObject.SetParent(SpeechBubbleManager.GetSpeechBubbleParent().transform);
        baseObject.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Free to be handed to another player: hidden and owned by nobody.
    /// </summary>
    public bool IsFree()
    {
        return player == null && bubble.tweenState == SimpleBubble.BubbleTweenState.Hidden;
    }

    /// <summary>
    /// Updates bubble location according to player walking motion.
    /// </summary>
    void Update()
    {
        if (player != null && bubble.tweenState != SimpleBubble.BubbleTweenState.Hidden)
        {
            bubble.SetLocalPos(FloatingUIElementUtility.GetFloatingUILocalPos(player.transform.localPosition)
                                + new Vector3(0, defaultY, 0));
        }
    }

    internal void Show(Player owner, string bubbleText)
    {
        player = owner;
        runningTimers++;
        bubble.Show(bubbleText);
        Update();
    }

    internal void Hide(bool forced = false)
    {
        bubble.Hide(forced, HideCompleted);

        if (forced)
        {
            HideCompleted();
        }
    }

    internal IEnumerator WaitForBubbleTimer(float seconds)
    {
        yield return new WaitForSeconds(seconds);

        runningTimers--;
        if (runningTimers <= 0)
        {
            runningTimers = 0;
            if (bubble.tweenState == SimpleBubble.BubbleTweenState.Showing || bubble.tweenState == SimpleBubble.BubbleTweenState.Shown)
            {
                Hide();
            }
        }
    }

    private void HideCompleted()
    {
        runningTimers = 0;
        if (player != null)
        {
            player.ClearSpeechBubble();
            player = null;
        }
    }
}
