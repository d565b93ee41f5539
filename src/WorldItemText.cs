/*
 * Shows a floating label over one map point, with a name line and a second line that holds either
 * fixed text or a countdown kept by a TextTimerUpdater. Callers run Init once, then
 * SetTextAndFadeInIfNeeded to fade the label in at a point and FadeOut to fade it away. Each of
 * these starts three tweens: two text alphas and one background colour. Only the tree-text tween's
 * completion handler moves tweenState on. Text is read from WorldItemTextStorage under the same
 * map point. While visible, Update projects the stored world position to UI space every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Prime31.ZestKit;
using System;
using System.Collections;
using BasicTypes;

public class WorldItemText : MonoBehaviour
{
    /// <summary>
    /// Tracks the fade. Hidden makes the next fade-in run the caller's callback, and Hiding or
    /// Hidden make FadeOut return at once.
    /// </summary>
    private enum WorldItemTextTweenState
    {
        Unknown = 0,
        Showing = 1,
        Hiding = 2,
        Shown = 3,
        Hidden = 4,
    }

    private TextMeshProUGUI ourTreeText;
    private TextMeshProUGUI ourTimeText;
    private Image ourBgImage;

    private ITween<float> ourTreeTextAlphaTween;
    private ITween<float> ourTimeTextAlphaTween;
    private ITween<Color> ourBGColorTween;

    /// <summary>
    /// World position of the shown map point. It is set at fade-in and projected to local UI space
    /// every frame by UpdatePosition.
    /// </summary>
    private Vector3 posIn3d = Vector3.zero;
    private Transform toFollow;
    private Camera mainCam;
    private bool isVisible;
    /// <summary>
    /// Map point whose stored content the label shows; DoTextUpdate ignores calls for any other
    /// point.
    /// </summary>
    private Vector2i mapPoint;
    private readonly float boxFadeInTime = 0.2f;
    private readonly float boxFadeOutTime = 0.2f;
    private WorldItemTextTweenState tweenState;

    private Color visibleBGColor = Color.white;
    private Color hiddenColor = Color.clear;

    public void Init()
    {
        ourTreeText = transform.Find("Bg/TreeText").GetComponent<TextMeshProUGUI>();
        ourTimeText = transform.Find("Bg/TimeText").GetComponent<TextMeshProUGUI>();
        ourBgImage = transform.Find("Bg").GetComponent<Image>();

        // Starting transparent with a clear background lets the first fade-in tween up from
        // nothing.
        ourTreeText.alpha = 0f;
        ourTimeText.alpha = 0f;

        ourBgImage.color = hiddenColor;

        mainCam = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
        // This scale holds only until SetVisible, which replaces it through UpdateScale.
        transform.localScale = Vector2.one * BaseMenuUI.globalScaleFactor * BaseMenuUI.dpiFactor;

        // SetInvisible also sets tweenState to Hidden, so the first fade-in runs its callback.
        SetInvisible();
    }

    void Update()
    {
        if (!isVisible)
            return;

        UpdatePosition();
    }

    /// <summary>
    /// From Hidden, the caller's callback runs and the label is already transparent. From any other
    /// state, running tweens are stopped and everything is reset to alpha zero, so the fade always
    /// starts from nothing. SetVisible must come before DoTextUpdate, which returns early while
    /// isVisible is false.
    /// </summary>
    public void SetTextAndFadeInIfNeeded(Vector2i pos, Action doIfTextWasHidden)
    {
        mapPoint = pos;

        if (tweenState == WorldItemTextTweenState.Hidden)
        {
            doIfTextWasHidden.Invoke();
        }
        else
        {
            StopCurrentTweensIfNeeded();

            ourTreeText.alpha = 0f;
            ourTimeText.alpha = 0f;

            Color temp = visibleBGColor;
            temp.a = 0f;

            ourBgImage.color = temp;
        }

        tweenState = WorldItemTextTweenState.Showing;

        SetVisible();
        DoTextUpdate(pos);

        ourTreeTextAlphaTween = PropertyTweens.floatPropertyTo(ourTreeText, "alpha", 1f, boxFadeInTime);
        // Only the tree-text tween has a handler. The other two share its duration, so its
        // completion marks the whole label Shown.
        ourTreeTextAlphaTween.setCompletionHandler(
            (tween) =>
            {
                tweenState = WorldItemTextTweenState.Shown;
            }
        );
        ourTreeTextAlphaTween.start();

        ourTimeTextAlphaTween = PropertyTweens.floatPropertyTo(ourTimeText, "alpha", 1f, boxFadeInTime);
        ourTimeTextAlphaTween.start();

        ourBGColorTween = ourBgImage.ZKcolorTo(visibleBGColor, boxFadeInTime);
        ourBGColorTween.start();

        posIn3d = ControllerHelper.worldController.ConvertMapPointToWorldPoint(pos);
    }

    /// <summary>
    /// Shows nothing new if storage has no entry for pos, leaving the current text. An endTime
    /// other than default(DateTime) picks the countdown overload; otherwise the fixed extra text is
    /// shown.
    /// </summary>
    public void DoTextUpdate(Vector2i pos)
    {
        if (!isVisible)
            return;

        if (pos != mapPoint)
            return;

        WorldItemTextContent content = WorldItemTextStorage.GetItem(pos);
        if (content != null)
        {
            if (content.endTime != default(DateTime))
            {
                UpdateText(content.normalText, content.endTime);
            }
            else
            {
                UpdateText(content.normalText, content.additionalText);
            }
        }
    }

    private void UpdateText(string newText, string additionalText)
    {
        ourTreeText.text = newText;
        ourTimeText.text = additionalText;

        // Removing the timer component stops it from overwriting the fixed text just set.
        TextTimerUpdater timeTextUpdater = ourTimeText.GetComponent<TextTimerUpdater>();
        if (timeTextUpdater != null)
        {
            Destroy(timeTextUpdater);
        }

        StartCoroutine(SetBgSettings());
    }

    private void UpdateText(string newText, DateTime textEndTime)
    {
        ourTreeText.text = newText;
        TextTimerUpdater timeTextUpdater = ourTimeText.GetComponent<TextTimerUpdater>();
        // The timer component is added once and then reused, with only its end time changed on
        // later updates.
        if (timeTextUpdater == null)
        {
            timeTextUpdater = ourTimeText.gameObject.AddComponent<TextTimerUpdater>();
            timeTextUpdater.Init(false);
        }

        timeTextUpdater.SetNewEndTime(textEndTime, false);

        StartCoroutine(SetBgSettings());
    }

    IEnumerator SetBgSettings()
    {
        yield return null;
    }

    /// <summary>
    /// doAfterTween runs from the tree-text tween's handler, after the label has been deactivated.
    /// If a fade-out is already running or the label is hidden, the method returns and doAfterTween
    /// is never invoked.
    /// </summary>
    public void FadeOut(Action doAfterTween)
    {
        if (tweenState == WorldItemTextTweenState.Hiding || tweenState == WorldItemTextTweenState.Hidden)
            return;

        // In Shown the fade-in tree tween has already completed, so only a fade-in still in
        // progress is stopped.
        if (tweenState == WorldItemTextTweenState.Showing)
            StopCurrentTweensIfNeeded();

        tweenState = WorldItemTextTweenState.Hiding;

        ourTreeTextAlphaTween = PropertyTweens.floatPropertyTo(ourTreeText, "alpha", 0f, boxFadeOutTime);
        ourTreeTextAlphaTween.setCompletionHandler((tween) =>
        {
            SetInvisible();
            doAfterTween.Invoke();
        });
        ourTreeTextAlphaTween.start();

        ourTimeTextAlphaTween = PropertyTweens.floatPropertyTo(ourTimeText, "alpha", 0f, boxFadeOutTime);
        ourTimeTextAlphaTween.start();

        ourBGColorTween = ourBgImage.ZKcolorTo(hiddenColor, boxFadeOutTime);
        ourBGColorTween.start();
    }

    /// <summary>
    /// Each tween's handler is removed before stop(true), so a handler from the interrupted fade
    /// cannot later change tweenState or hide the label. Each reference is then nulled so the tween
    /// is not stopped twice. The return value tells whether any tween was running.
    /// </summary>
    private bool StopCurrentTweensIfNeeded()
    {
        bool anyWasStopped = false;

        if (ourTreeTextAlphaTween != null)
        {
            ourTreeTextAlphaTween.setCompletionHandler(null);
            ourTreeTextAlphaTween.stop(true);
            ourTreeTextAlphaTween = null;

            anyWasStopped = true;
        }

        if (ourTimeTextAlphaTween != null)
        {
            ourTimeTextAlphaTween.setCompletionHandler(null);
            ourTimeTextAlphaTween.stop(true);
            ourTimeTextAlphaTween = null;

            anyWasStopped = true;
        }

        if (ourBGColorTween != null)
        {
            ourBGColorTween.setCompletionHandler(null);
            ourBGColorTween.stop(true);
            ourBGColorTween = null;

            anyWasStopped = true;
        }

        return anyWasStopped;
    }

    private void UpdatePosition()
    {
        transform.localPosition = FloatingUIElementUtility.GetFloatingUILocalPos(posIn3d) * BaseMenuUI.globalScaleFactor;
    }

    public void UpdateScale()
    {
        transform.localScale = Vector2.one * FloatingUIElementUtility.GetTextZoomScale(FloatingUIElementUtility.FloatTextTypes.Trees);
    }

    private void SetVisible()
    {
        UpdateScale();

        // Moving to the last sibling draws this label above the other children of its parent.
        transform.SetAsLastSibling();
        gameObject.SetActive(true);

        isVisible = true;
    }

    private void SetInvisible()
    {
        tweenState = WorldItemTextTweenState.Hidden;

        gameObject.SetActive(false);
        isVisible = false;
    }

    public bool IsVisible()
    {
        return isVisible;
    }
}
