/*
 * Runs the change-password popup: three input fields, validation indicators with a helper bubble,
 * and a scale tween for showing and hiding. Start wires end-of-edit checks on the new and
 * re-entered passwords. SetupMenu wires the buttons and subscribes to UserIdent's password-change
 * result, and OnDestroy removes that subscription. Done sends the change only when the new and
 * re-entered texts match; it closes the window and shows a loading screen. The result handler then
 * hides the loading screen and shows a message; closing a success message hides this menu, while
 * closing an error message only regrows the content panel.
 */
using Prime31.ZestKit;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupChangePasswordUI : BaseMenuUI
{
    public TMP_InputField oldPasswordInput;

    public TMP_InputField newPasswordInput;

    public TMP_InputField reEnterPasswordInput;

    public MainMenuIndicator newPasswordIndicator;

    public MainMenuIndicator reEnterPasswordIndicator;

    public Button doneButton;

    public Button closeButton;

    public RectTransform content;

    public Button forgotMyPassword;

    private ITween<Vector3> actionPopupUITween;

    private Vector3 visibleScale = Vector3.one;

    /// <summary>
    /// Zero scale, applied in Start and used as the hide target, so the popup begins collapsed
    /// until shown.
    /// </summary>
    private Vector3 hiddenScale = Vector3.zero;

    /// <summary>
    /// The one pooled helper bubble currently shown beside an indicator, or null. Every path that
    /// shows a new bubble first returns this one to MainMenuPoolManager.
    /// </summary>
    private GameObject helperBubbleUserPassword;

    public PopupChangePasswordUI()
    {
    }

    /// <summary>
    /// With forced set, it applies the state, stops any existing tween and snaps the scale.
    /// Otherwise the state stays Tweening until the caller's completion handler runs.
    /// </summary>
    private void ActionPopupUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
    {
        if (forced)
        {
            this.tweenState = newState;
            if (this.actionPopupUITween != null)
            {
                this.actionPopupUITween.stop(true, false);
            }
            base.transform.localScale = newLocalScale;
            return;
        }
        this.tweenState = MenuTweenState.Tweening;
        this.actionPopupUITween = base.transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
        this.actionPopupUITween.start();
    }

    private void CloseButtonClicked()
    {
        if (!this.ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        MainMenuLogic.GetInstance().HideChangePasswordWindow();
    }

    /// <summary>
    /// Tweens only the inner content panel, with no completion handler and no change to tweenState.
    /// </summary>
    private void ContentAnimation(Vector3 scale)
    {
        ITween<Vector3> scaleTween = this.content.ZKlocalScaleTo(scale, tweenTimeForElements).setContext(this);
        scaleTween.start();
    }

    /// <summary>
    /// When the two texts differ, the click sound plays and nothing else happens; the strength
    /// checks run separately, on end of edit.
    /// </summary>
    private void DoneButtonClicked()
    {
        if (!this.ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        // CompareTo returns 0 for equal strings. For example, "abc" against "abc" sends the
        // request, while "abc" against "abd" does not.
        if (this.newPasswordInput.text.CompareTo(this.reEnterPasswordInput.text) == 0)
        {
            if (this.helperBubbleUserPassword != null)
            {
                MainMenuPoolManager.ReturnHelperBubble(this.helperBubbleUserPassword);
                this.helperBubbleUserPassword = null;
            }
            MainMenuLogic.GetInstance().HideChangePasswordWindow();
            // The loading screen stays up until HandleEmailChangeMessage hides it.
            LoadingScreenController.ShowLoading("Loading", false, string.Empty, 0f, true);
            UserIdent.ChangePassword(StaticPlayer.playerName, this.oldPasswordInput.text, this.newPasswordInput.text);
        }
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    /// <summary>
    /// Receives the result of UserIdent.ChangePassword. Success shows a message whose close hides
    /// this menu. A failure whose response contains the too-many-attempts marker gets its own error
    /// text. Every other failure is reported as a wrong old password. Both error messages only
    /// regrow the content panel when closed.
    /// </summary>
    private void HandleEmailChangeMessage(bool success, string response)
    {
        LoadingScreenController.HideLoading();
        if (success)
        {
            MainMenuLogic.GetInstance().ShowGeneralMessage("Password Change", "Password Changed Successfully!", this.MessageWindowClosed, false);
            return;
        }
        if (response.Contains("tooManyFailedAttempts"))
        {
            MainMenuLogic.GetInstance().ShowGeneralMessage("Password Change Error", "Too many failed attempts, try again later.", this.MessageWindowClosedOnError, false);
            return;
        }
        MainMenuLogic.GetInstance().ShowGeneralMessage("Password Change Error", "Wrong old password.", this.MessageWindowClosedOnError, false);
    }

    /// <summary>
    /// Also removes the black veil before deactivating, since this menu asks for one.
    /// </summary>
    private void HideCompleted()
    {
        this.tweenState = MenuTweenState.Hidden;
        MainMenuLogic.GetInstance().HideBlackVeil(false);
        base.gameObject.SetActive(false);
    }

    private void ShowCompleted()
    {
        this.tweenState = MenuTweenState.Visible;
    }

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        yield return null;
        // doInstant skips the tween and applies the hidden scale and the completion step at once.
        if (doInstant)
        {
            base.transform.localScale = this.hiddenScale;
            this.HideCompleted();
        }
        else
        {
            Action<ITween<Vector3>> action = (ITween<Vector3> tween) => {
                PopupChangePasswordUI context = (PopupChangePasswordUI)tween.context;
                context.HideCompleted();
            };
            this.ActionPopupUIAnimation(this.hiddenScale, MenuTweenState.Hidden, false, action);
        }
    }

    public override void HardwareBackButtonPressed()
    {
        this.CloseButtonClicked();
    }

    public void ForgotMyInfoClicked()
    {
        if (!this.ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        // Opens the lost-password address held by MainMenuLogin through the platform's URL
        // handler.
        Application.OpenURL(MainMenuLogin.lostPasswordUrl);
    }

    public override int GetBlackVeilLayer()
    {
        return base.GetBlackVeilLayer();
    }

    public override void DoVisualRefresh()
    {
        base.DoVisualRefresh();
        // The forgot-password button is shown only when the player has a non-empty email stored.
        if (StaticPlayer.email.Equals(string.Empty))
        {
            this.forgotMyPassword.gameObject.SetActive(false);
        }
        else
        {
            this.forgotMyPassword.gameObject.SetActive(true);
        }
    }

    private void MessageWindowClosed()
    {
        this.HideMenu(false);
    }

    /// <summary>
    /// After an error message closes, the content panel tweens to full scale, so the popup can be
    /// used for another try.
    /// </summary>
    private void MessageWindowClosedOnError()
    {
        this.ContentAnimation(Vector3.one);
    }

    private void OnDestroy()
    {
        UserIdent.OnUserPasswordChange -= this.HandleEmailChangeMessage;
    }

    /// <summary>
    /// Runs when editing of the new password ends. An invalid password marks the indicator negative
    /// and shows PasswordChecker's message. A valid one is positive while the re-entry field is
    /// empty, negative with a mismatch bubble when the two differ, and marks both indicators
    /// positive when they match.
    /// </summary>
    private void OnUserPasswordChanged(string _value)
    {
        NameValidity nameValidity = PasswordChecker.Validate(_value);
        if (this.helperBubbleUserPassword != null)
        {
            MainMenuPoolManager.ReturnHelperBubble(this.helperBubbleUserPassword);
            this.helperBubbleUserPassword = null;
        }
        if (nameValidity != NameValidity.Valid)
        {
            this.newPasswordIndicator.SetAsNegative();
            RectTransform rectTransform = this.newPasswordIndicator.GetComponent<RectTransform>();
            Vector2 rectPivot = MainMenuLogic.GetRectPivot(rectTransform, Pivot.RightMiddle);
            // The bubble is placed 5 units to the right of the indicator's right-middle pivot; for
            // example, a pivot at (200, 40) gives (205, 40, 0).
            this.helperBubbleUserPassword = MainMenuLogic.GetInstance().GetHelperBubble(PasswordChecker.GetErrorMessage(nameValidity), new Vector3(rectPivot.x + 5f, rectPivot.y, 0f));
            return;
        }
        if (this.reEnterPasswordInput.text.Length <= 0)
        {
            this.newPasswordIndicator.SetAsPositive();
        }
        else if (this.reEnterPasswordInput.text.CompareTo(_value) != 0)
        {
            this.newPasswordIndicator.SetAsNegative();
            RectTransform rectTransform = this.newPasswordIndicator.GetComponent<RectTransform>();
            Vector2 rectPivot = MainMenuLogic.GetRectPivot(rectTransform, Pivot.RightMiddle);
            this.helperBubbleUserPassword = MainMenuLogic.GetInstance().GetHelperBubble("Passwords do not match", new Vector3(rectPivot.x + 5f, rectPivot.y, 0f));
        }
        else
        {
            this.newPasswordIndicator.SetAsPositive();
            this.reEnterPasswordIndicator.SetAsPositive();
        }
    }

    /// <summary>
    /// Mirrors the check above from the re-entry side, except that an empty new-password field
    /// counts as a mismatch here instead of a pass.
    /// </summary>
    private void OnUserReEnterPasswordChanged(string _value)
    {
        NameValidity nameValidity = PasswordChecker.Validate(_value);
        if (this.helperBubbleUserPassword != null)
        {
            MainMenuPoolManager.ReturnHelperBubble(this.helperBubbleUserPassword);
            this.helperBubbleUserPassword = null;
        }
        if (nameValidity != NameValidity.Valid)
        {
            this.reEnterPasswordIndicator.SetAsNegative();
            RectTransform rectTransform = this.reEnterPasswordIndicator.GetComponent<RectTransform>();
            Vector2 rectPivot = MainMenuLogic.GetRectPivot(rectTransform, Pivot.RightMiddle);
            this.helperBubbleUserPassword = MainMenuLogic.GetInstance().GetHelperBubble(PasswordChecker.GetErrorMessage(nameValidity), new Vector3(rectPivot.x + 5f, rectPivot.y, 0f));
            return;
        }
        if (_value.CompareTo(this.newPasswordInput.text) != 0)
        {
            this.reEnterPasswordIndicator.SetAsNegative();
            RectTransform rectTransform = this.reEnterPasswordIndicator.GetComponent<RectTransform>();
            Vector2 rectPivot = MainMenuLogic.GetRectPivot(rectTransform, Pivot.RightMiddle);
            this.helperBubbleUserPassword = MainMenuLogic.GetInstance().GetHelperBubble("Passwords do not match", new Vector3(rectPivot.x + 5f, rectPivot.y, 0f));
        }
        else
        {
            this.reEnterPasswordIndicator.SetAsPositive();
            this.newPasswordIndicator.SetAsPositive();
        }
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;
        if (doInstant)
        {
            base.transform.localScale = this.visibleScale;
            this.ShowCompleted();
        }
        else
        {
            Action<ITween<Vector3>> action = (ITween<Vector3> tween) => {
                PopupChangePasswordUI context = (PopupChangePasswordUI)tween.context;
                context.ShowCompleted();
            };
            this.ActionPopupUIAnimation(this.visibleScale, MenuTweenState.Visible, false, action);
        }
    }

    /// <summary>
    /// Each call adds the result handler and both click listeners, and OnDestroy removes the result
    /// subscription.
    /// </summary>
    protected override void SetupMenu(int width, int height)
    {
        UserIdent.OnUserPasswordChange += this.HandleEmailChangeMessage;
        this.closeButton.onClick.AddListener(this.CloseButtonClicked);
        this.doneButton.onClick.AddListener(this.DoneButtonClicked);
    }

    public void SetupForMainMenu()
    {
        // On small screens, the visible scale is the smaller of 1.3 and 1 divided by
        // globalScaleFactor on each axis. For example, a factor of 0.5 gives min(1.3, 2) = 1.3,
        // and a factor of 1 gives 1. Other screens use 1.
        this.visibleScale = BaseMenuUI.IsSmallScreen() ? Vector3.Min(Vector3.one * 1.3f, Vector3.one / BaseMenuUI.globalScaleFactor) : new Vector3(1f, 1f, 1f);
    }

    /// <summary>
    /// The end-of-edit listeners validate only when a field loses focus or is submitted, not on
    /// every keystroke; the scale is set to hidden so the popup starts collapsed.
    /// </summary>
    public void Start()
    {
        this.newPasswordInput.onEndEdit.AddListener(this.OnUserPasswordChanged);
        this.reEnterPasswordInput.onEndEdit.AddListener(this.OnUserReEnterPasswordChanged);
        this.forgotMyPassword.onClick.AddListener(this.ForgotMyInfoClicked);
        base.transform.localScale = this.hiddenScale;
    }
}
