/*
 * A menu that slides out of the chat drawer (the input field, the expressions menu) behind a
 * RectMask2D. The mask clips the menu while it moves or is hidden; once the menu is fully shown,
 * the mask is turned off so the menu is drawn whole.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatDrawerMenuElement : UIDrawerLayoutElement<Vector3>
{
    private readonly RectMask2D mask;

    public ChatDrawerMenuElement(RectTransform element, TweenFunction tweenFunction, Vector2 direction, RectMask2D mask) : base(element, tweenFunction, direction)
    {
        this.mask = mask;
    }

    public override void Show()
    {
        mask.enabled = true;
        base.Show();
    }

    public override void Hide(bool instant = false)
    {
        mask.enabled = true;
        base.Hide(instant);
    }

    protected override void OnTweenComplete()
    {
        mask.enabled = !visible;
        base.OnTweenComplete();
    }
}
