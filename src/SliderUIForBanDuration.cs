using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Prime31.ZestKit;

/// <summary>
/// A BaseMenuUI-inheriting class for managing a popup for assigning a ban time.
/// </summary>
public class SliderUIForBanDuration : BaseMenuUI
{
    static string topic         = "SET BAN TIME";
    static string body          = string.Empty;
    static int maxAmount        = 0;
    static int minAmount        = 0;
    static int initialAmount    = 0;
    static string reasonTextValue = "Ban reason: ";
    static string recommentedBanTimeTextValue = "recommended Ban time: ";

    private TextMeshProUGUI reasonText;
    private TextMeshProUGUI recommentedBanTimeText;
    [SerializeField]
    private Slider numberSlider;
    [SerializeField]
    private TextMeshProUGUI topicText;
    [SerializeField]
    private TextMeshProUGUI maxAmountText;
    [SerializeField]
    private TextMeshProUGUI minAmountText;
    [SerializeField]
    private TextMeshProUGUI sliderFloatAmountText;

    private readonly static Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
    private static Vector3 visibleScale         = Vector3.one;

    private ITween<Vector3> sliderUITween;
    private float basicScaleFactor;
    private static GameObject callerMenu;

    public Sprite[] hoursAndDaysButtonImages;
    private Button switchToHoursButton, switchToDaysButton;
    private GameObject switchToHoursButtonObject, switchToDaysButtonObject;
    private GameObject switchToHoursButtonTextObject, switchToDaysButtonTextObject;
    private static int blackVeilLayer = 0;
    private static bool userIsMod = false;

    /// <summary>
    /// Find components from the UI hierarchy that are to be used
    /// with the other methods of this class.
    /// 
    /// Let's not do it elsewhere.
    /// </summary>
    protected override void FindOwnComponents() {
        this.topicText = FindComponent<TextMeshProUGUI>("TopItems/HeaderText");
        this.reasonText = FindComponent<TextMeshProUGUI>("ReasonText");
        this.recommentedBanTimeText = FindComponent<TextMeshProUGUI>("RecommentedBanTimeText");

        this.switchToDaysButton =  FindComponent<Button>("SliderItems/DaysButton");
        this.switchToHoursButton = FindComponent<Button>("SliderItems/HoursButton");

        this.switchToHoursButtonObject = FindGameObject("SliderItems/HoursButton");
        this.switchToDaysButtonObject = FindGameObject("SliderItems/DaysButton");

        this.switchToHoursButtonTextObject = FindGameObject("SliderItems/HoursButtonText");
        this.switchToDaysButtonTextObject = FindGameObject("SliderItems/DaysButtonText");

        this.numberSlider = FindComponent<Slider>("SliderItems/Slider");
        this.maxAmountText = FindComponent<TextMeshProUGUI>("SliderItems/MaxAmountText");
        this.minAmountText = FindComponent<TextMeshProUGUI>("SliderItems/MinAmountText");

        this.sliderFloatAmountText = FindComponent<TextMeshProUGUI>("SliderItems/Slider/Handle Slide Area/Handle/FloatingAmountText");
    }

    /// <summary>
    /// Called from the base init method.  It does additional
    /// width and height setting operations, as well as initial scaling.
    /// 
    /// I should not have intial scaling operations elsewhere.
    /// </summary>
    /// <param name="width"></param>
    /// <param name="height"></param>
    protected override void SetupMenu(int width, int height) {
        this.basicScaleFactor = globalScaleFactorForMenus;

        visibleScale.x = basicScaleFactor;
        visibleScale.y = basicScaleFactor;

        RectTransform baseTransform = GetComponent<RectTransform>();
        baseTransform.sizeDelta = new Vector2(width / this.basicScaleFactor, height / this.basicScaleFactor);
        RectTransform transOne = FindComponent<RectTransform>("SliderItems");
        RectTransform transTwo = FindComponent<RectTransform>("BottomItems");

        transOne.localScale /= this.basicScaleFactor;
        transOne.localScale *= this.basicScaleFactor * dpiFactor;

        transTwo.localScale /= this.basicScaleFactor;
        transTwo.localScale *= this.basicScaleFactor * dpiFactor;

        this.SwitchButtonImagesForDaysAndHours(1, 0);
    }

    /// <summary>
    /// Do not call this directly, let VisualUIManager call it.
    /// </summary>
    public override void DoVisualRefresh() {
        transform.localScale = hiddenScale;
        topicText.text = topic;
        reasonText.text = reasonTextValue;
        recommentedBanTimeText.text = recommentedBanTimeTextValue;
        numberSlider.minValue = minAmount;
        numberSlider.maxValue = maxAmount;
        maxAmountText.text = "" + maxAmount;
        minAmountText.text = "" + minAmount;
        numberSlider.value = initialAmount;
        sliderFloatAmountText.text = "" + initialAmount;
        NewSliderValueSet();

        if (userIsMod)
        {
            this.switchToHoursButtonObject.SetActive(false);
            this.switchToDaysButtonObject.SetActive(false);

            this.switchToHoursButtonTextObject.SetActive(false);
            this.switchToDaysButtonTextObject.SetActive(false);
        }
        else
        {
            this.switchToHoursButtonObject.SetActive(true);
            this.switchToDaysButtonObject.SetActive(true);

            this.switchToHoursButtonTextObject.SetActive(true);
            this.switchToDaysButtonTextObject.SetActive(true);
        }
    }

    /// <summary>
    /// This is the main way this popup should be controlled.
    /// Call this to set it up.
    /// </summary>
    /// <param name="maxAmount"></param>
    /// <param name="caller"></param>
    /// <param name="reasonForBan"></param>
    /// <param name="recommendedBanTime"></param>
    /// <param name="isMod"></param>
    /// <param name="minAmount"></param>
    /// <param name="blackVeilLayer"></param>
    public static void SetSliderForBanDuration(int maxAmount, GameObject caller, string reasonForBan, 
        string recommendedBanTime, bool isMod,
        int minAmount = 1, int blackVeilLayer = 1) {
        callerMenu = caller;
        reasonTextValue += reasonForBan;
        recommentedBanTimeTextValue += recommendedBanTime;
        SliderUIForBanDuration.maxAmount     = maxAmount;
        SliderUIForBanDuration.minAmount     = minAmount;
        string[] split = recommendedBanTime.Split(' ');

        // Recommended Ban time
        initialAmount  = Convert.ToInt32(split[0]);
        SliderUIForBanDuration.blackVeilLayer = blackVeilLayer;
        userIsMod = isMod;
    }

    /// <summary>
    /// Call this to close the popup.
    /// </summary>
    private void ClosePopup() {
        ControllerHelper.rootUI.OnOrOffMenu(typeof(SliderUIForBanDuration));
        this.ClearValues();
    }

    /// <summary>
    /// Reset the static values to default.
    /// 
    /// I don't really like this, as I am not a fan of static values overall, but at moment this works.
    /// </summary>
    private void ClearValues() {
        reasonTextValue = "Ban reason: ";
        recommentedBanTimeTextValue = "recommended Ban time: ";
        maxAmount     = 24;
        minAmount     = 1;
        userIsMod = false;

        numberSlider.minValue = minAmount;
        numberSlider.maxValue = maxAmount;
        maxAmountText.text = "" + maxAmount;
        minAmountText.text = "" + minAmount;
        SwitchButtonImagesForDaysAndHours(1, 0);
}

    /// <summary>
    /// Call this when a hardware back button is pressed.
    /// </summary>
    public override void HardwareBackButtonPressed() {
        this.NegativeButtonClicked();
    }

    #region Button responses

    /// <summary>
    /// Response for a positive button if one is used.
    /// </summary>
    public void PositiveButtonClicked() {
        if (!ShouldWeHandleButtonPress()) {
            return;
        }

        if (!CheckAndSetStateForPositiveButton()) {
            return;
        }

        if (callerMenu != null)
        {
            int banDurationValue = Convert.ToInt32(sliderFloatAmountText.text);
            bool bannedDurationIsInHours = true;
            if (DoesButtonEqualsIndex(switchToHoursButton.image.sprite, 1))
            {
                bannedDurationIsInHours = false;
            }

            callerMenu.GetComponent<AdminToolsBanPlayerFromGameUI>().BanPlayersAndClosePopup(banDurationValue, bannedDurationIsInHours);
        }

        this.ClosePopup();
    }

    /// <summary>
    /// Response for a negative button if one is used.
    /// </summary>
    public void NegativeButtonClicked() {
        if (!ShouldWeHandleButtonPress()) {
            return;
        }
        this.ClosePopup();
    }

    public void SwitchToHoursButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        SetNewMax(24);
        SwitchButtonImagesForDaysAndHours(1, 0);
    }

    public void SwitchToDaysButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        SetNewMax(365);
        SwitchButtonImagesForDaysAndHours(0, 1);
    }

    private void SwitchButtonImagesForDaysAndHours(int index1, int index2)
    {
        this.switchToHoursButton.image.sprite = hoursAndDaysButtonImages[index1];
        this.switchToDaysButton.image.sprite = hoursAndDaysButtonImages[index2];
    }

    private bool DoesButtonEqualsIndex(Sprite spriteToTest, int index)
    {
        if (spriteToTest == hoursAndDaysButtonImages[index])
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// This method is used to set state related to values
    /// if right things are available.
    /// </summary>
    /// <returns></returns>
    private bool CheckAndSetStateForPositiveButton() {
        if (numberSlider.value > maxAmount) {
            return false;
        }
        return true;
    }

    private void SetNewMax(int newMax)
    {
        maxAmount = newMax;
        numberSlider.minValue = minAmount;
        numberSlider.maxValue = newMax;
        numberSlider.value = initialAmount;
        NewSliderValueSet();
        maxAmountText.text = "" + newMax;
        minAmountText.text = "" + minAmount;
    }

    /// <summary>
    /// This is not really a button, but a way to manage the UI for the selection.
    /// </summary>
    public void NewSliderValueSet() {
        int roundedValue          = Mathf.RoundToInt(numberSlider.value);
        sliderFloatAmountText.text = ""+ roundedValue;
    }

    public void NextButtonPressed()
    {
        if (numberSlider.value < maxAmount)
        {
            numberSlider.value++;
        }
        this.NewSliderValueSet();
    }

    public void PrevButtonPressed()
    {
        if (numberSlider.value > minAmount)
        {
            numberSlider.value--;
        }
        this.NewSliderValueSet();
    }

    #endregion

    #region Visibility handling

    /// <summary>
    /// Standard visibility changer for popup type UI
    /// to hide it.
    /// </summary>
    /// <param name="doInstant"></param>
    /// <returns></returns>
    protected override IEnumerator DoHideAnimation(bool doInstant = false) {
        yield return null;

        Action<ITween<Vector3>> onCompletion = (tween) => {
            SliderUIForBanDuration context = (SliderUIForBanDuration)tween.context;
            context.HideCompleted();
        };

        this.SliderUIAnimation(hiddenScale, MenuTweenState.Hidden, false, onCompletion);
    }

    /// <summary>
    /// Standard visibility changer for popup type UI
    /// to show it.
    /// </summary>
    /// <param name="doInstant"></param>
    /// <returns></returns>
    protected override IEnumerator DoShowAnimation(bool doInstant = false) {
        yield return null;

        Action<ITween<Vector3>> onCompletion = (tween) => {
            SliderUIForBanDuration context = (SliderUIForBanDuration)tween.context;
            context.ShowCompleted();
        };

        this.SliderUIAnimation(visibleScale, MenuTweenState.Visible, false, onCompletion);
    }

    /// <summary>
    /// Let's use a black veil, as at the moment this is for ban alert.
    /// </summary>
    /// <returns></returns>
    public override bool DoesMenuNeedBlackVeil() {
        return true;
    }

    public override int GetBlackVeilLayer() {
        return SliderUIForBanDuration.blackVeilLayer;
    }

    /// <summary>
    /// Call this to do basic scaling tween animation.
    /// </summary>
    private void SliderUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween) {
        if (!forced) {
            this.tweenState = MenuTweenState.Tweening;

            this.sliderUITween = base.transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
            this.sliderUITween.start();
        }
        else {
            this.tweenState = newState;
            if (sliderUITween != null) {
                sliderUITween.stop(true);
            }
            base.transform.localScale = newLocalScale;
        }
    }

    /// <summary>
    /// Do these when hiding is completed.
    /// </summary>
    private void HideCompleted() {
        this.tweenState = MenuTweenState.Hidden;
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Do these things when showing is completed.
    /// </summary>
    private void ShowCompleted() {
        this.tweenState = MenuTweenState.Visible;
    }

    #endregion
}
