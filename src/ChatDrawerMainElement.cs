/*
 * The chat drawer itself. Above it hangs the chat background (ChatBackgroundContainerX/ChatBGX,
 * a sibling of the drawer), which reaches from the container at the top of the screen down to the
 * drawer: whenever the drawer moves, tweens or is dragged, the background's height follows, and it
 * is driven through its sizeDelta as a layout element of its own.
 */
using System;
using Prime31.ZestKit;
using UnityEngine;

public class ChatDrawerMainElement : UIDrawerLayoutElement<Vector3>
{
    private readonly RectTransform textContainerParent;
    private readonly UIDrawerLayoutElement<Vector2> textContainer;

    public ChatDrawerMainElement(RectTransform element, Action onTweenComplete, TweenFunction tweenFunction, Vector2 direction, ChatControl chatControl) : base(element, tweenFunction, direction)
    {
        SetOnTweenCompleteCallback(onTweenComplete);
        RectTransform chatBackground = BaseMenuUI.FindComponent<RectTransform>(element.parent, "ChatBackgroundContainerX/ChatBGX");
        textContainerParent = (RectTransform)chatBackground.parent;
        textContainer = new UIDrawerLayoutElement<Vector2>(chatBackground, ZestKitExtensions.ZKsizeDeltaTo, Vector2.up);
    }

    public UIDrawerLayoutElement<Vector2> GetTextContainer()
    {
        return textContainer;
    }

    // The background's height in screen pixels.
    public float GetTextContainerSize()
    {
        return textContainer.GetHeight() * ChatControl.chatScale;
    }

    public void ResizeTextContainerWindow()
    {
        textContainer.GetBaseElement().sizeDelta = GetTextContainerSizeFor(element.localPosition.y);
    }

    // Moves the drawer to a world position, as a drag does.
    public void Move(Vector3 position)
    {
        element.position = position;
        ResizeTextContainerWindow();
    }

    public override void TweenTo(Vector3 targetValue, bool callOnComplete = true, bool doInstant = false)
    {
        base.TweenTo(targetValue, callOnComplete, doInstant);
        textContainer.TweenTo(GetTextContainerSizeFor(targetValue.y), false, doInstant);
    }

    public override void Hide(bool instant = false)
    {
        base.Hide(instant);
        textContainer.TweenTo(GetTextContainerSizeFor(hiddenState.y), false, instant);
    }

    // The background's size when the drawer's local y is the given one: from the container's top
    // down to the drawer, never below zero.
    private Vector2 GetTextContainerSizeFor(float drawerLocalY)
    {
        float height = Mathf.Max(0, textContainerParent.localPosition.y - drawerLocalY);
        return new Vector2(textContainer.GetBaseElement().sizeDelta.x, height);
    }
}
