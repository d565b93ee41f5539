/*
 * Shows a modal pop-up that asks for typed text or a plain confirmation and hands the result to a
 * callback. Callers first store the texts, mode and callback in static fields with
 * SetSimpleInputUIValues, and DoVisualRefresh then copies them into the labels. Showing and hiding
 * are scale tweens whose completion handlers set the final tween state. Either button closes the
 * pop-up, but only the positive one runs the callback. Because the settings are static, the values
 * from the most recent call are the ones shown.
 */
using Prime31.ZestKit;
using System;
using System.Collections;
using TMPro;
using UnityEngine;

public class SimpleInputUI : BaseMenuUI
{
    #region CLASS MEMBERS

    TextMeshProUGUI headerLabel;

    TextMeshProUGUI bodyLabel1;
    TextMeshProUGUI bodyLabel2;

    TMP_InputField inputField;

    RectTransform confirmationField;

    TextMeshProUGUI positiveButtonLabel;
    TextMeshProUGUI negativeButtonLabel;

    /// <summary>
    /// Keeps the most recent scale tween so that a forced change can stop it while it is still
    /// running.
    /// </summary>
    ITween<Vector3> scaleUITween;

    #endregion

    #region STATIC DATA

    static string headerText = "You idiot!";

    static string bodyText1 = "You had one job.";
    static string bodyText2 = string.Empty;

    static string positiveButtonText;
    static string negativeButtonText;

    /// <summary>
    /// Shared hidden scale from the base class; the show tween grows the pop-up from this size.
    /// </summary>
    readonly static Vector3 hiddenScale = globalHiddenScaleVector3;
    /// <summary>
    /// Replaced in SetupMenu with the global scale factor, so the visible size does not depend on
    /// the screen size.
    /// </summary>
    static Vector3 visibleScale = Vector3.one;

    static int blackVeilLayer;

    static string initialText = string.Empty;
    /// <summary>
    /// Chooses which field is shown and which text the positive button passes on.
    /// </summary>
    static bool isConfirmationOnly = false;

    /// <summary>
    /// Cleared on every close, so a callback runs at most once for each time the pop-up is opened.
    /// </summary>
    static Action<string> positiveAction = null;

    #endregion

    /// <summary>
    /// The paths name children under this transform, so the prefab hierarchy must match them.
    /// </summary>
    protected override void FindOwnComponents()
    {
        headerLabel = FindComponent<TextMeshProUGUI>(transform, "HeaderLabel");

        bodyLabel1 = FindComponent<TextMeshProUGUI>(transform, "BodyLabelTop");
        bodyLabel2 = FindComponent<TextMeshProUGUI>(transform, "BodyLabelBottom");

        inputField = FindComponent<TMP_InputField>(transform, "InputField");

        confirmationField = FindComponent<RectTransform>(transform, "ConfirmationField");

        positiveButtonLabel = FindComponent<TextMeshProUGUI>(transform, "PositiveButton/PositiveLabel");
        negativeButtonLabel = FindComponent<TextMeshProUGUI>(transform, "NegativeButton/NegativeLabel");
    }

    protected override void SetupMenu(int width, int height)
    {
        // No matter what size screen we are at, simple input images are always the same size
        var clampedScaleFactor = globalScaleFactor;
        visibleScale = new Vector3(clampedScaleFactor, clampedScaleFactor, 1);
    }

    public override void DoVisualRefresh()
    {
        gameObject.SetActive(true);
        // The pop-up starts at the hidden scale, so the show tween always grows it from hidden.
        transform.localScale = hiddenScale;

        // Cleared first, so in confirmation mode the hidden input field does not keep text from an
        // earlier pop-up.
        inputField.text = string.Empty;

        if (!isConfirmationOnly)
        {
            inputField.gameObject.SetActive(true);
            confirmationField.gameObject.SetActive(false);

            inputField.text = initialText;
        }
        else
        {
            inputField.gameObject.SetActive(false);
            confirmationField.gameObject.SetActive(true);
            // In confirmation mode the initial value is shown as read-only text in the
            // confirmation field.
            confirmationField.GetComponentInChildren<TextMeshProUGUI>().text = initialText;
        }

        headerLabel.text = headerText;

        bodyLabel1.text = bodyText1;
        bodyLabel2.text = bodyText2;

        positiveButtonLabel.text = positiveButtonText;
        negativeButtonLabel.text = negativeButtonText;
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    public override int GetBlackVeilLayer()
    {
        return blackVeilLayer;
    }

    #region SHOW/HIDE ANIMATION(s)

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        yield return null; // gives the caller control flow back before completion is finished

        // The handler gets the menu back through the tween context that DefaultUIAnimation sets,
        // rather than capturing this.
        Action<ITween<Vector3>> completionAction = (tween) =>
        {
            SimpleInputUI menuUI = (SimpleInputUI)tween.context;

            menuUI.HideCompleted();
        };

        DefaultUIAnimation(hiddenScale, MenuTweenState.Hidden, false, completionAction);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null; // gives the caller control flow back before completion is finished

        Action<ITween<Vector3>> completionAction = (tween) =>
        {
            SimpleInputUI menuUI = (SimpleInputUI)tween.context;

            menuUI.ShowCompleted();
        };

        DefaultUIAnimation(visibleScale, MenuTweenState.Visible, false, completionAction);
    }

    /// <summary>
    /// A forced change sets the state and scale at once. Otherwise the state stays Tweening until
    /// the 0.25-second tween's handler runs.
    /// </summary>
    private void DefaultUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
    {
        if (forced)
        {
            tweenState = newState;

            if (scaleUITween != null && scaleUITween.isRunning())
            {
                scaleUITween.stop(true, true);
            }

            transform.localScale = newLocalScale;
        }
        else
        {
            tweenState = MenuTweenState.Tweening;

            scaleUITween = transform.ZKlocalScaleTo(newLocalScale, .25f).setContext(this).setCompletionHandler(doAfterTween);
            scaleUITween.start();
        }
    }

    void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;

        // Deactivated once it is fully hidden; DoVisualRefresh activates it again before the next
        // show.
        gameObject.SetActive(false);
    }

    void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }

    #endregion

    #region PUBLIC CALLERS

    /// <summary>
    /// Call this before the menu is shown, because DoVisualRefresh reads these statics. Every call
    /// overwrites all of them, so parameters left out fall back to their defaults. For example,
    /// passing only a header and body gives Accept/Cancel buttons, an empty bottom text, input
    /// mode, veil layer 1 and no callback.
    /// </summary>
    public static void SetSimpleInputUIValues(
        string headerText,
        string bodyTextTop,
        string initialInputValue = "",

        Action<string> positiveAction = null,

        string positiveButtonText = "Accept",
        string negativeButtonText = "Cancel",

        string bodyTextBottom = "",

        bool isConfirmationOnly = false,

        int blackVeilLayer = 1
        )
    {
        SimpleInputUI.blackVeilLayer = blackVeilLayer;

        SimpleInputUI.headerText = headerText;
        SimpleInputUI.bodyText1 = bodyTextTop;
        SimpleInputUI.bodyText2 = bodyTextBottom;

        SimpleInputUI.initialText = initialInputValue;
        SimpleInputUI.isConfirmationOnly = isConfirmationOnly;

        SimpleInputUI.positiveButtonText = positiveButtonText;
        SimpleInputUI.negativeButtonText = negativeButtonText;

        SimpleInputUI.positiveAction = positiveAction;
    }

    #endregion

    void ClosePopup()
    {
        positiveAction = null;

        // Hands this menu's own type to the root UI to toggle it; the pop-up is open at this
        // point, so the toggle closes it.
        ControllerHelper.rootUI.OnOrOffMenu(GetType());
    }

    /// <summary>
    /// The back button behaves like Cancel, so the callback is not run.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        NegativeButtonPressed();
    }

    #region BUTTON CLICK LOGIC

    public void PositiveButtonPressed()
    {
        // When the base-class check says no, the method returns before any sound, callback or
        // close happens.
        if (!ShouldWeHandleButtonPress()) return;

        ControllerHelper.audioManager.PlayButtonClick();

        #region CALLBACK

        if (positiveAction != null)
        {
            // In input mode the callback gets whatever the player typed. In confirmation mode it
            // gets the initial value back, for example the name that was shown for confirming.
            string text = isConfirmationOnly ? initialText : inputField.text;

            positiveAction(text);
        }

        #endregion

        // The callback runs before the close, which clears it afterwards.
        ClosePopup();
    }

    public void NegativeButtonPressed()
    {
        if (!ShouldWeHandleButtonPress()) return;

        ControllerHelper.audioManager.PlayButtonClick();

        ClosePopup();
    }

    #endregion
}
