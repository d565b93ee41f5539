/*
 * Scales a bubble UI element in and out with ZestKit tweens and tracks progress in tweenState.
 * Show activates the object and tweens bubbleBase to shownScale times the button text zoom. Hide
 * tweens it to zero, or snaps there when forced. Each completion handler gets the bubble back from
 * the tween context and sets the final state before running the caller's callback. Zoom changes
 * rescale the bubble unless it is hidden or hiding.
 */
using System;
using UnityEngine;
using I2.Loc;
using Prime31.ZestKit;

public class SimpleBubble
{
    /// <summary>
    /// Root that is scaled and switched active; the "Bubble" and "Arrow" children are looked up
    /// under it.
    /// </summary>
    protected RectTransform bubbleBase;
    protected RectTransform bubble;
    private readonly float animationSpeed;
    protected ITween<Vector3> bubbleTween = null;
    protected static readonly Vector3 hiddenScale = Vector3.zero;
    /// <summary>
    /// Base shown size before zoom; by default dpiFactor on every axis, so a dpiFactor of 2 gives
    /// (2,2,2).
    /// </summary>
    protected Vector3 shownScale;

    public enum BubbleTweenState
    {
        Unknown,
        Showing,
        Hiding,
        Shown,
        Hidden
    };

    public SimpleBubble(RectTransform parent, float animationSpeed = 0.25f, Vector3? customScale = null)
    {
        tweenState = BubbleTweenState.Unknown;
        this.bubbleBase = parent;
        bubble = bubbleBase.gameObject.transform.FindChild("Bubble").GetComponent<RectTransform>();
                    
        var arrow = bubbleBase.gameObject.transform.FindChild("Arrow").gameObject;
        this.animationSpeed = animationSpeed;

        if (customScale == null) 
            shownScale = Vector3.one * BaseMenuUI.dpiFactor;
        else
            shownScale = (Vector3)customScale;

        FloatingUIElementUtility.AddZoomLevelChangedEvent(UpdateScaleOnZoom);
    }

    public BubbleTweenState tweenState { get; protected set; }

    public void SetLocalPos(Vector3 position)
    {
        bubbleBase.localPosition = position;
    }

    public virtual void UpdateScaleOnZoom()
    {
        // Hidden and Hiding are skipped so a zoom change cannot pop a closing bubble back to full
        // size.
        if (tweenState != BubbleTweenState.Hidden && tweenState != BubbleTweenState.Hiding)
            bubbleBase.localScale = shownScale * FloatingUIElementUtility.GetTextZoomScale(FloatingUIElementUtility.FloatTextTypes.Buttons);
    }

    public virtual void Show(Action doAfterTween = default(Action))
    {
        if (tweenState == BubbleTweenState.Hiding)
        {
            // The handler is cleared before stopping, so the stopped hide tween cannot run
            // HideCompleted and deactivate the bubble that is now showing.
            bubbleTween.setCompletionHandler(null);
            bubbleTween.stop(true);
            bubbleTween = null;
        }

        tweenState = BubbleTweenState.Showing;

        // A hidden bubble is inactive, so it must be activated before the grow tween can be seen.
        bubbleBase.gameObject.SetActive(true);

        Action<ITween<Vector3>> showCompleted;
        if (doAfterTween != null)
            showCompleted = tween => {
                var bubble = (SimpleBubble)tween.context;
                bubble.ShowCompleted();
                doAfterTween();
            };
        else
            showCompleted = tween => {
                var bubble = (SimpleBubble)tween.context;
                bubble.ShowCompleted();
            };
        SimpleBubbleTweenAnimation(shownScale * FloatingUIElementUtility.GetTextZoomScale(FloatingUIElementUtility.FloatTextTypes.Buttons), showCompleted);
    }
    protected void SimpleBubbleTweenAnimation(Vector3 newLocalScale, Action<ITween<Vector3>> doAfterTween)
    {
        if (this != null)
        {
            // The context lets the completion lambdas cast back to this bubble.
            bubbleTween = bubbleBase.transform.ZKlocalScaleTo(newLocalScale ,animationSpeed).setContext(this);
            if (doAfterTween != null) bubbleTween.setCompletionHandler(doAfterTween);
            bubbleTween.start();
        }
    }

    internal void Hide(bool forced = false, Action doAfterTween = default(Action))
    {
        if (tweenState == BubbleTweenState.Showing && bubbleTween != null)
        {
            bubbleTween.setCompletionHandler(null);
            bubbleTween.stop(true);
            bubbleTween = null;
        }

        tweenState = BubbleTweenState.Hiding;

        if (forced)
        {
            // The forced path jumps straight to zero and finishes at once; doAfterTween is not
            // called here.
            bubbleBase.localScale = hiddenScale;
            HideCompleted();
        }
        else
        {
            Action<ITween<Vector3>> hideCompleted;
            if (doAfterTween != null)
                hideCompleted = tween => {
                    var bubble = (SimpleBubble)tween.context;
                    bubble.HideCompleted();
                    doAfterTween();
                };
            else
                hideCompleted = tween => {
                    var bubble = (SimpleBubble)tween.context;
                    bubble.HideCompleted();
                };
            SimpleBubbleTweenAnimation(hiddenScale, hideCompleted);
        }
    }

    protected virtual void ShowCompleted()
    {
        tweenState = BubbleTweenState.Shown;
    }

    public virtual void HideCompleted()
    {
        // Deactivating here is what Show later undoes with SetActive(true).
        tweenState = BubbleTweenState.Hidden;
        bubbleBase.gameObject.SetActive(false);
    }
}
