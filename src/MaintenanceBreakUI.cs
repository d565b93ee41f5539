/*
 * Shows a maintenance notice whose panel slides down into place while its label counts down, every
 * frame, to the maintenance start time. SetupMenu parks the item root at y 320.5, the same point
 * the show animation starts from, so the slide begins without a jump.
 */
using UnityEngine;
using Prime31.ZestKit;
using TMPro;

public class MaintenanceBreakUI : BaseMenuUI
{
    public TextMeshProUGUI maintenanceCounter;

    public RectTransform itemRoot;

    protected override void SetupMenu(int width, int height)
    {
        //setup all positions with the size that is available
        transform.localScale = Vector3.one;
        var backGround = GetComponent<RectTransform>();
        backGround.sizeDelta = Vector3.zero;

        itemRoot.transform.localScale = Vector3.one * globalScaleFactor;
        itemRoot.anchoredPosition = new Vector2(0, 320.5f);
    }

    protected override System.Collections.IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;
        var rectToAnimate = itemRoot;
        var animation = rectToAnimate.ZKanchoredPositionTo(Vector2.zero, 0.3f);
        animation.setFrom(new Vector2(0, 320.5f));
        animation.start();
    }

    public override void SetPlayerMenuStatusIcon(bool iconOn) { }

    public override bool IsPartOfMenuStack()
    {
        return false;
    }

    void Update()
    {
        // Recomputed every frame from the stored start time and the current clock, so the label
        // keeps ticking without any timer state of its own.
        var timeLeft = AsynchronousClient.maintenanceStartTime - JalvovikTime.Get();
        maintenanceCounter.text = "Starting in: " + TextManager.ParseTimespan(timeLeft, 2, true, true, true, true);
    }
}
