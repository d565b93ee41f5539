/*
 * Shows text boxes over tree blocks in the world, using a pool of five boxes cloned from one
 * template and reused in ring order. QueryForTreesAtPlayerMapPoint drives it. Off a tree, or with
 * the player dead, all boxes fade out; on a tree that already has a box, nothing changes;
 * otherwise the next box in the ring is placed on that point. Fade callbacks keep visibleMessages
 * in step, and boxes rescale when the zoom level changes.
 */
using BasicTypes;
using UnityEngine;

public class ShowWorldItemTextUI : MonoBehaviour
{
    private const int maxVisibleMessages = 5;
    /// <summary>
    /// Index of the box the next new message goes to. It advances after each show and wraps at
    /// maxVisibleMessages.
    /// </summary>
    private int ringBufferIndex = 0;
    private int visibleMessages = 0;

    /// <summary>
    /// Static. It is set on each query, and CheckVisibilityAtPoint uses it to spare the box at the
    /// player's point from hiding.
    /// </summary>
    static Vector2i playerMapPoint = Vector2i.GetZero();

    public GameObject textBoxToClone;

    WorldItemText[] textItems;
    Vector2i[] textBoxPositionsVec2i;

    private void Start()
    {
        textItems = new WorldItemText[maxVisibleMessages];
        textBoxPositionsVec2i = new Vector2i[maxVisibleMessages];
        for (int i = 0; i < maxVisibleMessages; i++)
        {
            GameObject textInstance = Instantiate(textBoxToClone);
            textInstance.name = "WorldItemText" + i;
            textInstance.transform.SetParent(textBoxToClone.transform.parent);
            textInstance.transform.localPosition = Vector3.zero;
            textInstance.transform.localScale = textBoxToClone.transform.localScale;
            textItems[i] = textInstance.GetComponent<WorldItemText>();
            textItems[i].Init();
            // Each box starts at (-1000, -1000) until it is first shown.
            textBoxPositionsVec2i[i] = new Vector2i(-1000, -1000);
        }
        // The template is destroyed once the clones exist, so only the pooled copies remain.
        textBoxToClone.SetActive(false);
        Destroy(textBoxToClone);
        FloatingUIElementUtility.AddZoomLevelChangedEvent(new FloatingUIElementUtility.ZoomLevelChanged(ScaleWorldItemTexts));
    }

    public void ScaleWorldItemTexts()
    {
        for (int i = 0; i < maxVisibleMessages; i++)
        {
            textItems[i].UpdateScale();
        }
    }

    /// <summary>
    /// Refreshes the box shown last, which is the one before ringBufferIndex; from index 0 it wraps
    /// to 4.
    /// </summary>
    public void ForceTextBoxUpdate(Vector2i pos)
    {
        int previousIndex;
        if (ringBufferIndex - 1 < 0)
        {
            previousIndex = maxVisibleMessages - 1;
        }
        else
        {
            previousIndex = ringBufferIndex - 1;
        }
        textItems[previousIndex].DoTextUpdate(pos);
    }

    public void ShowTextBoxAtFor(Vector2i pos, int indexToEdit)
    {
        textBoxPositionsVec2i[indexToEdit] = pos;
        textItems[indexToEdit].SetTextAndFadeInIfNeeded(pos, IncrementVisibleMessagesCount);
    }

    public void IncrementVisibleMessagesCount()
    {
        // Passed to SetTextAndFadeInIfNeeded as its callback. It logs an error if the count
        // exceeds the pool size.
        visibleMessages++;
        if (visibleMessages > maxVisibleMessages)
        {
            Debug.LogError("Hide/Show animation mismatch, hiding more tree messages than were shown! This is a bug.");
        }
    }

    public void HideTextBoxFor(int index)
    {
        textItems[index].FadeOut(DecrementVisibleMessagesCount);
    }

    public void DecrementVisibleMessagesCount()
    {
        visibleMessages--;
        if (visibleMessages < 0)
        {
            Debug.LogError("Hide/Show animation mismatch, hiding more tree messages than were shown! This is a bug.");
        }
    }

    /// <summary>
    /// Returns true only for an active box at currentMapPoint. An active box elsewhere fades out
    /// unless it sits on playerMapPoint, and inactive boxes are left alone.
    /// </summary>
    public bool CheckVisibilityAtPoint(int index, Vector2i currentMapPoint)
    {
        if (textItems[index].gameObject.activeSelf == true)
        {
            if (textBoxPositionsVec2i[index] == currentMapPoint)
            {
                return true;
            }
            else
            {
                if (textBoxPositionsVec2i[index] != playerMapPoint)
                {
                    HideTextBoxFor(index);
                }
            }
        }
        return false;
    }

    internal void QueryForTreesAtPlayerMapPoint(Vector2i mapPoint)
    {
        playerMapPoint = mapPoint;
        QueryForTreesAtMapPointInternal(mapPoint);
    }

    private void QueryForTreesAtMapPointInternal(Vector2i mapPoint)
    {

        // check to see that the block is a Tree
        if (ControllerHelper.worldController.world.GetBlockType(mapPoint) != World.BlockType.Tree
            || (ControllerHelper.worldController.world.GetBlockType(mapPoint) == World.BlockType.Tree && ControllerHelper.worldController.GetTreeVisualization(mapPoint) == null)
            || ControllerHelper.worldController.player.IsPlayerDead())
        {
            // Skips the fade-outs when the count says nothing is visible.
            if (visibleMessages > 0)
            {
                for (int i = 0; i < maxVisibleMessages; i++)
                {
                    HideTextBoxFor(i);
                }
            }
            return;
        }
        else // do the tree text stuff
        {
            // Stops at the first box already at this point, so boxes after it are not checked or
            // hidden in this call.
            for (int i = 0; i < maxVisibleMessages; i++)
            {
                if (CheckVisibilityAtPoint(i, mapPoint) == true)
                {
                    // no updates or hiding required
                    return;
                }
            }
        }

        // show the message
        ShowTextBoxAtFor(mapPoint, ringBufferIndex);
        // Example: after a show at index 4, the next message goes to index 0.
        ringBufferIndex = (++ringBufferIndex) % maxVisibleMessages; ;
    }
}
