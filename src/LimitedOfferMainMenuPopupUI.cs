/*
 * Shows a modal popup for a limited-time offer, scaled between a hidden and a full-size scale by a
 * ZestKit tween. Callers first store the offer, texts and two button callbacks in static fields
 * through SetPopupValue. DoVisualRefresh then copies those values onto the images and labels that
 * FindOwnComponents looked up, so the values must be set before the refresh runs. The show and
 * hide coroutines start the scale tween, and its completion handler sets the final tween state;
 * when hiding, it also deactivates the object. Each button callback fires at most once per
 * SetPopupValue call, because it is cleared after it runs.
 */
using Prime31.ZestKit;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class LimitedOfferMainMenuPopupUI : BaseMenuUI
{
    private ITween<Vector3> popupTween;

    /// <summary>
    /// Taken from BaseMenuUI so this popup hides to the same scale as other menus; SetupForMainMenu
    /// and DoVisualRefresh both reset to it.
    /// </summary>
    private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;

    private static Vector3 visibleScale = Vector3.one;

    /// <summary>
    /// The static fields below are shared by every instance and keep whatever the last
    /// SetPopupValue call stored until it is called again.
    /// </summary>
    private static LimitedOfferType offer;

    private static string positiveButtonText;

    private static string negativeButtonText;

    private static string leftBadgeText;

    private static string rightBadgeText;

    private static string headerTextString;

    /// <summary>
    /// Each callback is set to null after it runs, so a second click does nothing until
    /// SetPopupValue supplies a new one.
    /// </summary>
    private static PopupEvent positiveButtonAction = null;

    private static PopupEvent negativeButtonAction = null;

    private Image mainImage;

    private Image titleImage;

    private TextMeshProUGUI positiveButtonLabel;

    private TextMeshProUGUI negativeButtonLabel;

    private TextMeshProUGUI headerLabel;

    private TextMeshProUGUI leftBadgeLabel;

    private TextMeshProUGUI rightBadgeLabel;

    public LimitedOfferMainMenuPopupUI()
    {
    }

    protected override void FindOwnComponents()
    {
        // Paths are relative to this menu's transform; the two button labels sit one level deeper,
        // under their buttons.
        this.mainImage = base.FindComponent<Image>("MainImage");
        this.titleImage = base.FindComponent<Image>("HeaderImage");
        this.headerLabel = base.FindComponent<TextMeshProUGUI>("HeaderText");
        this.leftBadgeLabel = base.FindComponent<TextMeshProUGUI>("LeftBadgeLabel");
        this.rightBadgeLabel = base.FindComponent<TextMeshProUGUI>("RightBadgeLabel");
        this.positiveButtonLabel = base.FindComponent<TextMeshProUGUI>("PositiveButton/PositiveText");
        this.negativeButtonLabel = base.FindComponent<TextMeshProUGUI>("NegativeButton/NegativeText");
    }

    /// <summary>
    /// Parks the popup at its parent's origin, shrunk to the hidden scale and inactive, so a later
    /// show tween grows it from nothing.
    /// </summary>
    public void SetupForMainMenu()
    {
        LimitedOfferMainMenuPopupUI.visibleScale = Vector3.one;
        base.transform.localScale = LimitedOfferMainMenuPopupUI.hiddenScale;
        base.transform.localPosition = Vector3.zero;
        base.gameObject.SetActive(false);
    }

    public override void DoVisualRefresh()
    {
        // Resetting to the hidden scale first means the show tween always grows from hidden, even
        // if a refresh happens while the popup is visible.
        base.transform.localScale = LimitedOfferMainMenuPopupUI.hiddenScale;
        this.mainImage.sprite = LimitedOfferResourceLoader.LoadReminderPopupMainGraphic(LimitedOfferMainMenuPopupUI.offer);
        this.titleImage.sprite = LimitedOfferResourceLoader.LoadTitleTextGraphic(LimitedOfferMainMenuPopupUI.offer);
        // An image with no sprite for this offer is disabled rather than drawn as an empty box.
        this.mainImage.enabled = this.mainImage.sprite != null;
        this.titleImage.enabled = this.titleImage.sprite != null;
        this.headerLabel.text = LimitedOfferMainMenuPopupUI.headerTextString;
        this.leftBadgeLabel.text = LimitedOfferMainMenuPopupUI.leftBadgeText;
        this.rightBadgeLabel.text = LimitedOfferMainMenuPopupUI.rightBadgeText;
        this.positiveButtonLabel.text = LimitedOfferMainMenuPopupUI.positiveButtonText;
        this.negativeButtonLabel.text = LimitedOfferMainMenuPopupUI.negativeButtonText;
    }

    public override void SetPlayerMenuStatusIcon(bool iconOn)
    {
        base.SetPlayerMenuStatusIcon(iconOn);
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    /// <summary>
    /// Closes through the root UI's menu toggle when a root UI exists. Otherwise it falls back to
    /// the main menu logic's general-popup hide, and with neither present nothing happens.
    /// </summary>
    private void ClosePopup()
    {
        if (ControllerHelper.rootUI != null)
        {
            ControllerHelper.rootUI.OnOrOffMenu(typeof(LimitedOfferMainMenuPopupUI));
            return;
        }
        MainMenuLogic mainMenuLogic = UnityEngine.Object.FindObjectOfType<MainMenuLogic>();
        if (mainMenuLogic != null)
        {
            mainMenuLogic.HideGeneralPopup();
        }
    }

    /// <summary>
    /// Completion step for hiding: the object is deactivated only here, so it stays active and
    /// visible for the whole shrink.
    /// </summary>
    private void HideCompleted()
    {
        this.tweenState = MenuTweenState.Hidden;
        base.gameObject.SetActive(false);
    }

    /// <summary>
    /// The device back button acts exactly like the negative button, including its once-only
    /// callback.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        this.NegativeButtonClicked();
    }

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        // Waits one frame before the tween starts.
        yield return null;
        Action<ITween<Vector3>> action = (ITween<Vector3> tween) => {
            // The tween's context is set to this menu in PopupAnimation, so the cast recovers the
            // instance without the lambda capturing it.
            LimitedOfferMainMenuPopupUI context = (LimitedOfferMainMenuPopupUI)tween.context;
            context.HideCompleted();
        };
        this.PopupAnimation(LimitedOfferMainMenuPopupUI.hiddenScale, MenuTweenState.Hidden, false, action);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;
        Action<ITween<Vector3>> action = (ITween<Vector3> tween) => {
            LimitedOfferMainMenuPopupUI context = (LimitedOfferMainMenuPopupUI)tween.context;
            context.ShowCompleted();
        };
        this.PopupAnimation(LimitedOfferMainMenuPopupUI.visibleScale, MenuTweenState.Visible, false, action);
    }

    public void NegativeButtonClicked()
    {
        // When ShouldWeHandleButtonPress refuses, neither the click sound nor the callback runs.
        if (!this.ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        if (LimitedOfferMainMenuPopupUI.negativeButtonAction != null)
        {
            LimitedOfferMainMenuPopupUI.negativeButtonAction();
            // Cleared after the call so the same action cannot run twice from repeated clicks.
            LimitedOfferMainMenuPopupUI.negativeButtonAction = null;
        }
    }

    public void PositiveButtonClicked()
    {
        if (!this.ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        if (LimitedOfferMainMenuPopupUI.positiveButtonAction != null)
        {
            LimitedOfferMainMenuPopupUI.positiveButtonAction();
            LimitedOfferMainMenuPopupUI.positiveButtonAction = null;
        }
    }

    /// <summary>
    /// With forced set, it applies newState at once, stops any existing tween and snaps the scale.
    /// Otherwise it marks the menu Tweening and starts a tween over tweenTimeForElements; in that
    /// case the final state comes only from doAfterTween, and newState is not used.
    /// </summary>
    private void PopupAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
    {
        if (forced)
        {
            this.tweenState = newState;
            if (this.popupTween != null)
            {
                this.popupTween.stop(true, false);
            }
            base.transform.localScale = newLocalScale;
            return;
        }
        this.tweenState = MenuTweenState.Tweening;
        // setContext(this) is what lets the completion lambdas find this instance through
        // tween.context.
        this.popupTween = base.transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
        this.popupTween.start();
    }

    /// <summary>
    /// Stops a running tween and then hides without animation; HideCompleted runs even when no
    /// tween exists.
    /// </summary>
    public void ForceHideMenu()
    {
        if (this.popupTween != null && this.popupTween.isRunning())
        {
            this.popupTween.stop(true, true);
        }
        this.HideCompleted();
    }

    /// <summary>
    /// Only stores the values; nothing on screen changes until DoVisualRefresh runs. Passing null
    /// for a callback makes that button play the click sound and do nothing else.
    /// </summary>
    public static void SetPopupValue(LimitedOfferType offer, string headerText, string positiveButtonText, string negativeButtonText, string leftBadgeText, string rightBadgeText, PopupEvent positiveButtonAction, PopupEvent negativeButtonAction)
    {
        LimitedOfferMainMenuPopupUI.offer = offer;
        LimitedOfferMainMenuPopupUI.headerTextString = headerText;
        LimitedOfferMainMenuPopupUI.positiveButtonText = positiveButtonText;
        LimitedOfferMainMenuPopupUI.negativeButtonText = negativeButtonText;
        LimitedOfferMainMenuPopupUI.leftBadgeText = leftBadgeText;
        LimitedOfferMainMenuPopupUI.rightBadgeText = rightBadgeText;
        LimitedOfferMainMenuPopupUI.positiveButtonAction = positiveButtonAction;
        LimitedOfferMainMenuPopupUI.negativeButtonAction = negativeButtonAction;
    }

    private void ShowCompleted()
    {
        this.tweenState = MenuTweenState.Visible;
    }
}
