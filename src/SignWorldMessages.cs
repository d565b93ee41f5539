/*
 * Shows sign texts as floating bubbles from a fixed pool of four, reused in ring order.
 * GetSignMessageParent builds the parent and the pool on first use, and it must run before any
 * query because only that path fills the messages array. A player-position query shows the text of
 * a sign at that cell, or hides bubbles when there is none. ShowMessageForFixedTime does the same
 * for a timed trigger and lets the bubble hide after the delay. A static visible count shared by
 * all bubbles tracks how many are showing and marks overflow with -1.
 */
using UnityEngine;
using System.Collections;

public class SignWorldMessages
{
    const int maxVisibleMessages = 4;
    /// <summary>
    /// Slot the next new bubble takes. It wraps around, so once all four are in use the oldest slot
    /// is reused.
    /// </summary>
    static int ringBufferIndex = 0;
    static GameObject signMessageParent = null;

    /// <summary>
    /// Last cell passed by the player query; a bubble at this cell is not hidden when some other
    /// cell is checked.
    /// </summary>
    static BasicTypes.Vector2i playerMapPoint = BasicTypes.Vector2i.GetZero();

    static readonly World.BlockType[] signTypes = new World.BlockType[]
        {
            World.BlockType.Sign,
            World.BlockType.LEDSign,
            World.BlockType.NoteBoard,
            World.BlockType.Whiteboard
        };

    class SignMessage
    {
        /// <summary>
        /// Shared by all pool entries. It rises when a hidden bubble is shown, falls through
        /// FullHide when a hide finishes, and is set to -1 when more than four would show.
        /// </summary>
        private static int visibleSigns = 0;

        GameObject obj;
        TextBubble signBubble;
        BasicTypes.Vector2i mapPoint;
        /// <summary>
        /// Number of timed shows still waiting for TimerEnded. While it is above zero Hide does
        /// nothing, and an untimed show clears it.
        /// </summary>
        int hideTimerCount;
        readonly int bufferIndex;

        public SignMessage(RectTransform parent, int index)
        {
            obj = GameObject.Instantiate(ControllerHelper.freeSpaceController.signBubblePrefab);
            signBubble = new TextBubble(obj.GetComponent<RectTransform>(), 0.1f);
            obj.transform.SetParent(parent);
            obj.transform.localPosition = Vector3.zero;
            obj.SetActive(false);
            mapPoint = BasicTypes.Vector2i.GetZero();
            bufferIndex = index;
            hideTimerCount = 0;
        }

        /// <summary>
        /// Does nothing while the bubble is already hiding or hidden, while timed shows are
        /// pending, or when the object is inactive. FullHide runs as the completion callback and
        /// lowers the shared count.
        /// </summary>
        public void Hide()
        {
            if (signBubble.tweenState != SimpleBubble.BubbleTweenState.Hiding &&
                signBubble.tweenState != SimpleBubble.BubbleTweenState.Hidden)
            {
                if (hideTimerCount <= 0)
                {
                    if (obj.activeSelf)
                    {
                        signBubble.Hide(false, FullHide);
                    }
                }
            }
        }

        public void ForceHide()
        {
            signBubble.Hide(true);
        }

        public static void SetVisibleCountToZero()
        {
            visibleSigns = 0;
        }

        private void FullHide()
        {
            visibleSigns--;
        }

        /// <summary>
        /// Clamped at zero so an extra timer end cannot push it negative; the bubble hides only
        /// when the last pending timer ends.
        /// </summary>
        public void TimerEnded()
        {
            hideTimerCount--;
            if (hideTimerCount < 0) { hideTimerCount = 0; }

            if (hideTimerCount == 0)
            {
                Hide();
            }
        }

        /// <summary>
        /// True only for an active bubble at this cell that is not hiding. As a side effect, an
        /// active bubble at a different cell is asked to hide, unless it sits at the player's cell.
        /// </summary>
        public bool CheckVisibilityAtPoint(BasicTypes.Vector2i currentMapPoint)
        {
            if (obj.gameObject.activeSelf)
            {
                if (mapPoint == currentMapPoint)
                {
                    if (signBubble.tweenState == SimpleBubble.BubbleTweenState.Hiding)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    if (mapPoint != playerMapPoint)
                    {
                        Hide();
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only a fully hidden bubble is counted, so re-showing a visible one never counts twice.
        /// Example: with four counted, a fifth gives 5 &gt; 4, so the count becomes -1 and nothing
        /// is shown. The next query at a non-sign cell then force-hides all bubbles and resets the
        /// count to 0.
        /// </summary>
        public void ShowAtMapPoint(BasicTypes.Vector2i newMapPoint, string signText, bool timed = false)
        {
            if (signBubble.tweenState == SimpleBubble.BubbleTweenState.Hidden)
            {
                visibleSigns++;
                if (visibleSigns > maxVisibleMessages)
                {
                    visibleSigns = -1; // Indicates we cannot handle this
                    return;
                }
            }
            signBubble.Show(signText);
            mapPoint = newMapPoint;
            if (timed) { hideTimerCount++; } else { hideTimerCount = 0; }
            UpdateLocalPosition();
        }

        public void UpdateLocalPosition()
        {
            obj.transform.localPosition = FloatingUIElementUtility.GetFloatingUILocalPos(ControllerHelper.worldController.ConvertMapPointToWorldPoint(mapPoint));
        }

        public static int GetVisibleSignsTotal()
        {
            return visibleSigns;
        }
    }

    static SignMessage[] messages = new SignMessage[maxVisibleMessages];

    /// <summary>
    /// The field is assigned before Populate runs, so Populate's own call back into this method
    /// returns the new parent instead of recursing.
    /// </summary>
    public static GameObject GetSignMessageParent()
    {
        if (signMessageParent == null)
        {
            ringBufferIndex = 0;
            signMessageParent = new GameObject("SignWorldMessagesParent");
            signMessageParent.AddComponent<RectTransform>();
            signMessageParent.transform.localScale = new Vector3(BaseMenuUI.globalScaleFactor, BaseMenuUI.globalScaleFactor, BaseMenuUI.globalScaleFactor);
            Populate();
        }
        return signMessageParent;
    }

    private static void Populate()
    {
        RectTransform parent = GetSignMessageParent().GetComponent<RectTransform>();
        for (int i = 0; i < maxVisibleMessages; i++)
        {
            messages[i] = new SignMessage(parent, i);
        }
    }

    /// <summary>
    /// HelloBot counts as a sign only for timed triggers; the types in signTypes count for both
    /// kinds of trigger.
    /// </summary>
    private static bool BlockTypeIsSign(World.BlockType blockType, bool timedTrigger)
    {
        if (blockType == World.BlockType.HelloBot && timedTrigger) { return true; }

        for (int i = 0; i < signTypes.Length; i++)
        {
            if (blockType == signTypes[i])
            {
                return true;
            }
        }
        return false;
    }

    internal static void QueryForSignsAtPlayerMapPoint(BasicTypes.Vector2i mapPoint)
    {
        playerMapPoint = mapPoint;
        QueryForSignsAtMapPointInternal(mapPoint, false);
    }

    /// <summary>
    /// Stops at once when no bubble was used. Otherwise, after the delay, it releases one timed
    /// hold on the returned slot.
    /// </summary>
    internal static IEnumerator ShowMessageForFixedTime(BasicTypes.Vector2i mapPoint, float showForSeconds)
    {
        int activatedMessage = QueryForSignsAtMapPointInternal(mapPoint, true);
        if (activatedMessage < 0) { yield break; }
        yield return new WaitForSeconds(showForSeconds);
        messages[activatedMessage].TimerEnded();
    }

    /// <summary>
    /// Returns the pool index showing the sign, or -1. An already visible bubble is reused;
    /// otherwise the text from the cell's item data takes the ring slot, and after slot 3 the index
    /// wraps to (3 + 1) % 4 = 0. Empty text shows nothing. A timed trigger on a visible sign shows
    /// it again to add a timer hold. At a non-sign cell, visible bubbles are hidden normally, or
    /// after an overflow all are force-hidden and the count reset.
    /// </summary>
    private static int QueryForSignsAtMapPointInternal(BasicTypes.Vector2i mapPoint, bool timed)
    {
        int returnMessageBufferIndex = -1;
        if (BlockTypeIsSign(ControllerHelper.worldController.world.GetBlockType(mapPoint), timed))
        {
            bool signIsAlreadyVisible = false;
            for (int i = 0; i < maxVisibleMessages; i++)
            {
                SignMessage checkMessage = messages[i];
                // The loop continues past a match so that every other bubble still gets its hide
                // check; the last matching index is the one kept.
                if (checkMessage.CheckVisibilityAtPoint(mapPoint))
                {
                    signIsAlreadyVisible = true;
                    returnMessageBufferIndex = i;
                }
            }

            if (!signIsAlreadyVisible)
            {
                if (ControllerHelper.worldController.world.worldItemsData[mapPoint.x][mapPoint.y] != null)
                {
                    string signText = ((ISign)ControllerHelper.worldController.world.worldItemsData[mapPoint.x][mapPoint.y]).GetText();
                    if (signText == string.Empty) { return returnMessageBufferIndex; }
                    messages[ringBufferIndex].ShowAtMapPoint(mapPoint, signText, timed);
                    returnMessageBufferIndex = ringBufferIndex;
                    ringBufferIndex = (ringBufferIndex + 1) % maxVisibleMessages;
                }
            }
            else if (timed) // If sign is already visible and we have to do a timed message
            {
                string signText = ((ISign)ControllerHelper.worldController.world.worldItemsData[mapPoint.x][mapPoint.y]).GetText();
                if (signText == string.Empty) { return returnMessageBufferIndex; }
                messages[returnMessageBufferIndex].ShowAtMapPoint(mapPoint, signText, timed);
            }
        }
        else
        {
            int alreadyVisibleSigns = SignMessage.GetVisibleSignsTotal();
            if (alreadyVisibleSigns > 0)
            {
                for (int i = 0; i < maxVisibleMessages; i++)
                {
                    messages[i].Hide();
                }
            }
            else if (alreadyVisibleSigns < 0)
            {
                for (int i = 0; i < maxVisibleMessages; i++)
                {
                    messages[i].ForceHide();
                }
                SignMessage.SetVisibleCountToZero();
            }
        }
        return returnMessageBufferIndex;
    }

    /// <summary>
    /// Runs only while the count is positive, and then repositions all four slots, hidden ones
    /// included.
    /// </summary>
    internal static void UpdateMessagePositions()
    {
        if (SignMessage.GetVisibleSignsTotal() > 0)
        {
            for (int i = 0; i < maxVisibleMessages; i++)
            {
                messages[i].UpdateLocalPosition();
            }
        }
    }
}
