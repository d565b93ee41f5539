/*
 * Shows a modal warning popup whose content is staged in static fields: callers fill them with
 * SetPopupValue, and DoVisualRefresh copies them into the header, body and button texts and picks
 * which buttons show for the mode. Show and hide are scale tweens between hiddenScale and
 * visibleScale, with tweenState set to Tweening until the completion handler marks it Visible or
 * Hidden and, on hide, deactivates the object. While visible, Update can hold the positive button
 * locked during an okTimer countdown. A button click runs its stored callback once, clears it, and
 * closes the popup through the root UI or, failing that, the main menu logic.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Prime31.ZestKit;
using System.Collections;

public class BluePopupUIForWarnings : BaseMenuUI
{
    /// <summary>
    /// Static so that SetPopupValue can configure the popup before any instance is shown; every
    /// instance reads the same values.
    /// </summary>
    private static PopupMode popupMode = PopupMode.OkAndCancel;
    private static PopupEvent positiveButtonAction = null;
    private static PopupEvent negativeButtonAction = null;
    public Sprite disabledButtonSprite;

    static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
    static Vector3 visibleScale = Vector3.one;
    static float scaleFactor = 1.0f;
    ITween<Vector3> popupTween;

    static string positiveButtonText;
    static string negativeButtonText;
    static string headerTextString;
    static string bodyTextString;
    static string bodyTextTopString;
    static string bodyTextBotString;
    /// <summary>
    /// Seconds the positive button stays locked once the popup is visible; zero means no lock.
    /// </summary>
    static float okTimer = 0f;
    /// <summary>
    /// Returned by GetBlackVeilLayer, so each SetPopupValue call picks the veil layer for the next
    /// showing.
    /// </summary>
    static int blackVeilLayer = 0;

    private Button positiveButton;
    private Button negativeButton;
    private Button actionButton;
    private TextMeshProUGUI positiveText;
    private TextMeshProUGUI negativeText;
    private TextMeshProUGUI actionText;
    private TextMeshProUGUI headerText;
    private TextMeshProUGUI bodyText;
    private TextMeshProUGUI bodyTextTop;
    private TextMeshProUGUI bodyTextBot;

    protected override void FindOwnComponents()
    {
        headerText = FindComponent<TextMeshProUGUI>("HeaderText");
        bodyText = FindComponent<TextMeshProUGUI>("BodyText");
        bodyTextTop = FindComponent<TextMeshProUGUI>("BodyTextTop");
        bodyTextBot = FindComponent<TextMeshProUGUI>("BodyTextBot");
        positiveButton = FindComponent<Button>("PositiveButton");
        negativeButton = FindComponent<Button>("NegativeButton");
        actionButton = FindComponent<Button>("ActionButton");
        positiveText = FindComponent<TextMeshProUGUI>("PositiveText");
        negativeText = FindComponent<TextMeshProUGUI>("NegativeText");
        actionText = FindComponent<TextMeshProUGUI>("ActionButtonText");
    }

    public void SetupForMainMenu()
    {
        visibleScale = Vector3.one;
        // Starts hidden and inactive, and resets visibleScale to one, undoing any scaling
        // SetupMenu applied.
        transform.localScale = hiddenScale;
        transform.localPosition = Vector3.zero;
        this.gameObject.SetActive(false);
    }

    protected override void SetupMenu(int width, int height)
    {
        scaleFactor = globalScaleFactor;
        // Z stays 1 so only the on-screen size changes; DoShowAnimation tweens to this scale.
        visibleScale = new Vector3(scaleFactor, scaleFactor, 1f);
    }

    void Update()
    {
        // The countdown only runs after the show tween finishes; while Tweening the timer is
        // frozen.
        if (tweenState == MenuTweenState.Visible && okTimer > 0f)
        {
            // The enabled check limits the sprite swap to one per countdown, because
            // ToggleButtonSprite swaps rather than sets.
            if (positiveButton.enabled)
            {
                positiveButton.enabled = false;
                ToggleButtonSprite(positiveButton.image);
            }

            // Rounds up so the label never reads 0 while locked: 2.3 seconds left shows 3, and 0.1
            // shows 1.
            positiveText.text = Mathf.CeilToInt(okTimer).ToString();
            okTimer -= Time.deltaTime;

            if (okTimer <= 0f)
            {
                if (!positiveButton.enabled)
                {
                    positiveButton.enabled = true;
                    ToggleButtonSprite(positiveButton.image);
                }

                // Clamped to zero so the countdown does not run again, and the label returns to
                // the caller's positive text.
                okTimer = 0f;
                positiveText.text = positiveButtonText;
            }
        }
    }

    /// <summary>
    /// This is used to set the sprite to whatever is in the variable disabledButtonSprite.
    /// If it is the active sprite, it sets the new active sprite to be disabledButtonSprite.
    /// If it is the disabled sprite, it sets the new disabled sprite to be disabledButtonSprite.
    /// 
    /// In all cases, the current sprite is put into disabledButtonSprite so that the next time
    /// this function is called, the sprite can be changed back.
    /// </summary>
    /// <param name="currentImage"></param>
    private void ToggleButtonSprite(Image currentImage)
    {
        Sprite currentSprite = disabledButtonSprite;
        disabledButtonSprite = currentImage.sprite;
        currentImage.sprite = currentSprite;
    }

    public override void DoVisualRefresh()
    {
        transform.localScale = hiddenScale;
        // Restores the button if it is still locked with no countdown left, such as after the
        // popup closed mid-countdown and the new setup has no timer; this keeps the swapped
        // sprites paired.
        if (okTimer <= 0f && !positiveButton.enabled)
        {
            positiveButton.enabled = true;
            ToggleButtonSprite(positiveButton.image);
        }

        switch (popupMode)
        {
            // Shows one action button labelled with the positive text; JustClose also lands here
            // because SetPopupValue stores it as JustAction.
            case PopupMode.JustAction:
                // just ok
                DisableButtons(negativeButton, positiveButton);
                DisableTexts(negativeText, positiveText);
                EnableButton(actionButton);
                EnableText(actionText);
                actionText.text = positiveButtonText;
                break;
            case PopupMode.OkAndCancel:
                DisableButton(actionButton);
                DisableText(actionText);
                EnableButtons(negativeButton, positiveButton);
                EnableTexts(negativeText, positiveText);
                positiveText.text = positiveButtonText;
                negativeText.text = negativeButtonText;
                break;
            // Handled the same way as OkAndCancel.
            case PopupMode.OkAndCancelAndClose:
                DisableButton(actionButton);
                DisableText(actionText);
                EnableButtons(negativeButton, positiveButton);
                EnableTexts(negativeText, positiveText);
                positiveText.text = positiveButtonText;
                negativeText.text = negativeButtonText;
                break;
        }
        bodyText.text = bodyTextString;
        bodyTextTop.text = bodyTextTopString;
        bodyTextBot.text = bodyTextBotString;
        headerText.text = headerTextString;
    }

    public override void SetPlayerMenuStatusIcon(bool iconOn)
    {
        base.SetPlayerMenuStatusIcon(iconOn);
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    public override int GetBlackVeilLayer()
    {
        return blackVeilLayer;
    }

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        yield return null;

        System.Action<ITween<Vector3>> onCompleteFunc; 
        // tween.context is this popup because PopupAnimation calls setContext(this) before
        // starting the tween.
        onCompleteFunc = (tween) => {(tween.context as BluePopupUIForWarnings).HideCompleted();};
        PopupAnimation(hiddenScale, MenuTweenState.Hidden, false, onCompleteFunc);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;

        System.Action<ITween<Vector3>> onCompleteFunc; 
        onCompleteFunc = (tween) => {(tween.context as BluePopupUIForWarnings).ShowCompleted();};
        PopupAnimation(visibleScale, MenuTweenState.Visible, false, onCompleteFunc);
    }

    private void PopupAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, System.Action<ITween<Vector3>> doAfterTween)
    {
        // The forced path sets tweenState at once, stops any running tween and snaps to the target
        // scale without animation.
        if (forced)
        {
            tweenState = newState;
            if (popupTween != null)
            {
                popupTween.stop(true);
            }
            transform.localScale = newLocalScale;
        }
        else
        {
            // Tweening holds off Update's countdown; the completion handler sets the final state.
            tweenState = MenuTweenState.Tweening;
            popupTween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
            popupTween.start();
        }
    }

    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        // Deactivating only after the shrink ends keeps the animation visible and the popup off
        // until the next show.
        this.gameObject.SetActive(false);
    }

    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }

    public static void SetPopupValue(PopupMode mode, string topicText = "placeholder", string bodyText = "more placeholder", string bodyTextTop = "more placeholder top", string bodyTextBot = "more placeholder bot", string positiveOrActionButtonText = "Ok", string negativeButtonText = "Cancel", PopupEvent positiveAction = null, PopupEvent negativeAction = null, float okTimer = 0f, int blackVeilLayer = 0)
    {
        popupMode = mode;
        // JustClose is stored as JustAction, so the rest of the class never sees JustClose.
        if(popupMode == PopupMode.JustClose)
            popupMode = PopupMode.JustAction;
        headerTextString = topicText;
        bodyTextString = bodyText;
        bodyTextTopString = bodyTextTop;
        bodyTextBotString = bodyTextBot;
        // A null action is allowed; the click then only closes the popup.
        positiveButtonAction = positiveAction;
        negativeButtonAction = negativeAction;

        BluePopupUIForWarnings.positiveButtonText = positiveOrActionButtonText;
        BluePopupUIForWarnings.negativeButtonText = negativeButtonText;
        BluePopupUIForWarnings.okTimer = okTimer;
        BluePopupUIForWarnings.blackVeilLayer = blackVeilLayer;
    }

    private void ClosePopup()
    {
        // If neither a root UI nor a MainMenuLogic exists, nothing closes the popup.
        if (ControllerHelper.rootUI != null)
        {
            ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUIForWarnings)); 
        }
        else // This will be the case for the main menu, but it needs to close itself instead
        {
            MainMenuLogic mml = FindObjectOfType<MainMenuLogic>();
            if (mml != null)
            {
                mml.HideGeneralPopupForWarnings();
            }
        }
    }

    public override void HardwareBackButtonPressed()
    {
        // use the negative button because that always closes the popup, whereas positive will trigger the intended action for most popups
        if (negativeButtonAction != null || popupMode != PopupMode.JustAction)
        {
            NegativeButtonClicked();
        }
        else
        {
            // Reached only in JustAction mode without a negative action, where the action button
            // is the one on screen.
            PositiveButtonClicked();
        }
    }

    public void PositiveButtonClicked()
    {
        // When ShouldWeHandleButtonPress refuses, there is no sound, callback or close.
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();
        if (positiveButtonAction != null)
        {
            positiveButtonAction();
            // Cleared after one run so a second call finds nothing to fire and no callback carries
            // into the next popup.
            positiveButtonAction = null;
        }

        ClosePopup();
    }

    public void NegativeButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();
        if (negativeButtonAction != null)
        {
            negativeButtonAction();
            // One-shot, like the positive action.
            negativeButtonAction = null;
        }

        ClosePopup();
    }



}
