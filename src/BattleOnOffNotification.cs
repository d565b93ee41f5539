/*
 * Slides a battle-on or battle-off banner into view, keeps it there for 1.5 seconds, and slides it
 * back. Setup must run first to find the banner and its two text images. While a menu other than
 * GameplayUI is on top, the requested state is held in waitingState and shown when a running hide
 * finishes.
 */
using Prime31.ZestKit;
using System;
using UnityEngine;
using UnityEngine.UI;

public class BattleOnOffNotification : MonoBehaviour
{
    private const float animationDuration = 0.2f;
    private const float revealedTimer = 1.5f;
    private ITween<Vector2> revealTween;
    private MenuTweenState tweenState = MenuTweenState.Hidden;

    private RectTransform rect;
    private Image textOn;
    private Image textOff;
    private float timer;
    /// <summary>
    /// 0 means nothing pending, 1 a pending off banner and 2 a pending on banner.
    /// </summary>
    private byte waitingState = 0;

    #region Standard

    public void Setup()
    {
        // The moving rect is a child named like this object, not this object's own transform.
        rect = BaseMenuUI.FindComponent<RectTransform>(transform, "BattleOnOffNotification");
        textOn = BaseMenuUI.FindComponent<Image>(rect, "TextOn");
        textOff = BaseMenuUI.FindComponent<Image>(rect, "TextOff");
        revealTween = null;
        tweenState = MenuTweenState.Hidden;
        waitingState = 0;
    }

    void Update()
    {
        if (tweenState == MenuTweenState.Visible)
        {
            if (timer > 0)
            {
                timer -= Time.deltaTime;
                if (timer <= 0)
                {
                    Hide();
                    timer = 0;
                }
            }
        }
    }

    #endregion


    #region Public

    public MenuTweenState GetTweenState()
    {
        return tweenState;
    }

    public void ShowWhenPossible(bool on, bool instant = false)
    {
        if (tweenState != MenuTweenState.Hidden)
        {
            Hide(instant);
        }
        Type tmt = ControllerHelper.rootUI.GetTopMostMenuItem();
        if (tmt == typeof(GameplayUI) && tweenState == MenuTweenState.Hidden)
        {
            Show(on, instant);
        }
        else
        {
            // A request that can't show during an instant call is dropped; otherwise it replaces
            // any earlier pending state.
            if (!instant)
                waitingState = on ? (byte)2 : (byte)1;
        }
    }

    public void Show(bool on, bool instant = false)
    {
        // Skipped only when it is already fully shown with the same text; a different on/off state
        // restarts the slide.
        if (tweenState == MenuTweenState.Visible && textOn.gameObject.activeSelf == on)
        {
            return;
        }
        if (revealTween != null)
        {
            if (revealTween.isRunning())
            {
                revealTween.stop(false, false);
            }
            revealTween = null;
        }

        textOn.gameObject.SetActive(on);
        textOff.gameObject.SetActive(!on);

        if (instant)
        {
            ShowComplete();
            return;
        }

        gameObject.SetActive(true);
        // Shown means anchored Y at minus the banner height, and hidden means Y at 0; ShowComplete
        // and HideComplete snap to these positions.
        revealTween = rect.ZKanchoredPositionTo(new Vector2(0.0f, -rect.sizeDelta.y), animationDuration);

        revealTween.setContext(this).setCompletionHandler(delegate (ITween<Vector2> tween)
        {
            ((BattleOnOffNotification)tween.context).ShowComplete();
        }).start();

        tweenState = MenuTweenState.Tweening;
    }

    public void Hide(bool instant = false)
    {
        if (tweenState == MenuTweenState.Hidden) return;

        if (revealTween != null)
        {
            if (revealTween.isRunning())
            {
                revealTween.stop(false, false);
            }
            revealTween = null;
        }

        if (instant)
        {
            HideComplete();
            return;
        }

        gameObject.SetActive(true);

        revealTween = rect.ZKanchoredPositionTo(new Vector2(0.0f, 0.0f), 0.1f);

        revealTween.setContext(this).setCompletionHandler(delegate (ITween<Vector2> tween)
        {
            ((BattleOnOffNotification)tween.context).HideComplete();
        }).start();

        tweenState = MenuTweenState.Tweening;
    }

    #endregion

    #region Private

    private void ShowComplete()
    {
        revealTween = null;
        tweenState = MenuTweenState.Visible;
        rect.anchoredPosition = new Vector2(0.0f, -rect.sizeDelta.y);
        gameObject.SetActive(true);
        timer = revealedTimer;
        waitingState = 0;
    }

    private void HideComplete()
    {
        revealTween = null;
        tweenState = MenuTweenState.Hidden;
        rect.anchoredPosition = new Vector2(0.0f, 0.0f);
        Type tmt = ControllerHelper.rootUI.GetTopMostMenuItem();
        // Shows the pending state as soon as the hide finishes and gameplay is on top;
        // ShowComplete then clears it to 0.
        if (tmt == typeof(GameplayUI) && waitingState > 0)
        {
            Show(waitingState == 2 ? true : false);
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    #endregion
}
