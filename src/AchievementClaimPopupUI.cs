/*
 * Shows a modal popup that either announces an achievement reward with a prize icon or shows a
 * plain info message, each with one action button. Callers first pass content through the static
 * SetPopupValue, and DoVisualRefresh copies the stored values into the scene objects and resets
 * the popup to its hidden scale so the show animation can grow it. Show and hide are 0.25 second
 * scale tweens whose completion handlers set the final tween state, and finishing a hide
 * deactivates the object. The button or the hardware back button runs the stored action, clears
 * the reward and asks the root UI to toggle this menu.
 */
using Prime31.ZestKit;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AchievementClaimPopupUI : BaseMenuUI
{
    public enum ClaimPopupType
    {
        Claim,
        GenericInfo
    }

    public Sprite xpSprite;
    public Sprite gemSprite;

    /// <summary>
    /// These are the two end scales of the popup tween; the visible one is recalculated from the
    /// global scale factor in SetupMenu.
    /// </summary>
    private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
    private static Vector3 visibleScale = Vector3.one;
    private ITween<Vector3> popupTween;

    private static float scaleFactor = 1;
    private static int blackVeilLayer = 0;

    /// <summary>
    /// Static so SetPopupValue can fill them before any instance exists; they keep their values
    /// until the next call.
    /// </summary>
    private static string actionButtonText;
    private static string headerTextString;
    private static string bodyTextString;
    private static string prizeTextString;

    private static PlayerData.AchievementState.AchievementReward reward;
    private static ClaimPopupType popupType;
    private static System.Action buttonAction;

    private PlayerData.InventoryKey prizeItem;

    private Button actionButton;
    private Image prizeImage;
    private Image prizeShadow;
    private TextMeshProUGUI buttonText;
    private TextMeshProUGUI headerText;
    private TextMeshProUGUI bodyText;
    private TextMeshProUGUI prizeText;
    private TextMeshProUGUI infoText;

    private static int selectedBlockSizeMultiplier;

    /// <summary>
    /// The shadow image is looked up only when shadows are on, so every later use of prizeShadow
    /// sits behind the same check.
    /// </summary>
    protected override void FindOwnComponents()
    {
        headerText = FindComponent<TextMeshProUGUI>("HeaderText");
        bodyText = FindComponent<TextMeshProUGUI>("BodyText");
        prizeText = FindComponent<TextMeshProUGUI>("BodyBG/PrizeText");
        infoText = FindComponent<TextMeshProUGUI>("InfoText");
        prizeImage = FindComponent<Image>("BodyBG/PrizeText/PrizeImage");
        actionButton = FindComponent<Button>("ActionButton");
        buttonText = FindComponent<TextMeshProUGUI>("ActionButton/ActionButtonText");
        if (ConfigData.useShadows)
        {
            prizeShadow = FindComponent<Image>("BodyBG/PrizeText/PrizeShadow");
        }
    }

    protected override void SetupMenu(int width, int height)
    {
        scaleFactor = globalScaleFactor;
        visibleScale = new Vector3(scaleFactor, scaleFactor, 1);

        int blockSliderIndex = BaseMenuUI.GetDefaultSizeOfSlotInPixels(height);
        // Integer division drops the remainder: a 96 pixel slot gives 3, and an 80 pixel slot
        // gives 2.
        selectedBlockSizeMultiplier = blockSliderIndex / 32;
    }

    public override void DoVisualRefresh()
    {
        transform.localScale = hiddenScale;
        headerText.text = headerTextString;
        buttonText.text = actionButtonText;
        SetupByType();
    }

    private void SetupByType()
    {
        // The shadow starts hidden on every refresh; only the item branch of SetupPrizeIcon turns
        // it back on.
        if (ConfigData.useShadows)
        {
            prizeShadow.gameObject.SetActive(false);
        }

        // Claim shows the body and prize texts plus the icon; GenericInfo hides both and puts
        // bodyTextString into the info text instead.
        if (popupType == ClaimPopupType.Claim)
        {
            infoText.gameObject.SetActive(false);
            bodyText.gameObject.SetActive(true);
            prizeText.gameObject.SetActive(true);
            bodyText.text = bodyTextString;
            prizeText.text = prizeTextString;
            SetupPrizeIcon();
        }
        else if (popupType == ClaimPopupType.GenericInfo)
        {
            bodyText.gameObject.SetActive(false);
            prizeText.gameObject.SetActive(false);
            infoText.gameObject.SetActive(true);
            infoText.text = bodyTextString;
        }
    }

    private void SetupPrizeIcon()
    {
        if (reward == null)
        {
            prizeImage.gameObject.SetActive(false);
        }
        else
        {
            prizeImage.gameObject.SetActive(true);
            // Reset because an earlier reward may have left the image at 6 times or at
            // 1/scaleFactor; the XP case relies on this reset and keeps scale 1.
            prizeImage.transform.localScale = Vector2.one;
            switch (reward.type)
            {
                case PlayerData.AchievementState.AchievementReward.AchievementRewardType.Gem:
                    prizeImage.sprite = gemSprite;
                    prizeImage.SetNativeSize();
                    prizeImage.transform.localScale = Vector2.one * 6;
                    break;
                case PlayerData.AchievementState.AchievementReward.AchievementRewardType.VIP:
                    prizeImage.sprite = ControllerHelper.uiSpriteStorage.GetStoreImages(UISpriteStorage.StoreSprites.VIP_GOLD).sprite;
                    prizeImage.SetNativeSize();
                    prizeImage.transform.localScale = Vector2.one * 6;
                    break;
                case PlayerData.AchievementState.AchievementReward.AchievementRewardType.XP:
                    prizeImage.sprite = xpSprite;
                    prizeImage.SetNativeSize();
                    break;
                case PlayerData.AchievementState.AchievementReward.AchievementRewardType.Item:
                    UpdateSpriteIconAndItsDimensions();
                    break;
            }
        }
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
        // Yielding null defers the tween by one frame. The handler gets the popup back from the
        // tween's context, which PopupAnimation sets, and calls HideCompleted, which deactivates
        // the object.
        yield return null;
        System.Action<ITween<Vector3>> hideCompletedAction = (tween) =>
        {
            AchievementClaimPopupUI popup = (AchievementClaimPopupUI)tween.context;
            popup.HideCompleted();
        };

        PopupAnimation(hiddenScale, MenuTweenState.Hidden, false, hideCompletedAction);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;
        System.Action<ITween<Vector3>> showCompletedAction = (tween) =>
        {
            AchievementClaimPopupUI popup = (AchievementClaimPopupUI)tween.context;
            popup.ShowCompleted();
        };

        PopupAnimation(visibleScale, MenuTweenState.Visible, false, showCompletedAction);
    }

    /// <summary>
    /// With forced set, state and scale jump straight to the target and any running tween is
    /// stopped; otherwise the state stays Tweening until the handler passed in sets Visible or
    /// Hidden. Both animations here pass false.
    /// </summary>
    private void PopupAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, System.Action<ITween<Vector3>> doAfterTween)
    {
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
            tweenState = MenuTweenState.Tweening;
            popupTween = ZestKitExtensions.ZKlocalScaleTo(transform, newLocalScale, 0.25f)
                .setContext(this)
                .setCompletionHandler(doAfterTween);

            popupTween.start();
        }
    }

    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        gameObject.SetActive(false);
    }

    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }

    /// <summary>
    /// bodyText is used as a format string only for a Claim with a reward: "You got {0}" with
    /// amount 50 becomes "You got 50". prizeTextString is filled from the reward only in that case,
    /// and is cleared otherwise.
    /// </summary>
    public static void SetPopupValue(ClaimPopupType type = ClaimPopupType.Claim, string topicText = "Achievement", string bodyText = "Claim your prize.", PlayerData.AchievementState.AchievementReward reward = null, string buttonText = "Ok", System.Action buttonAction = null, int blackVeilLayer = 0)
    {
        AchievementClaimPopupUI.popupType = type;
        AchievementClaimPopupUI.reward = reward;

        headerTextString = topicText;
        if (reward != null && type == ClaimPopupType.Claim)
        {
            bodyTextString = string.Format(bodyText, reward.amount);
            prizeTextString = AchievementsUI.GetPrizeText(reward);
        }
        else
        {
            bodyTextString = bodyText;
            prizeTextString = string.Empty;
        }

        actionButtonText = buttonText;

        AchievementClaimPopupUI.blackVeilLayer = blackVeilLayer;
        AchievementClaimPopupUI.buttonAction = buttonAction;
    }

    private void ClosePopup()
    {
        // Clearing the reward means a refresh before the next SetPopupValue call hides the prize
        // icon.
        reward = null;
        if (ControllerHelper.rootUI != null)
        {
            ControllerHelper.rootUI.OnOrOffMenu(typeof(AchievementClaimPopupUI));
        }
    }

    private void UpdateSpriteIconAndItsDimensions()
    {
        // Dividing by scaleFactor undoes the popup's own scale on this image: with a factor of 2,
        // a local scale of 0.5 leaves the sprite at its native size, which is then multiplied by
        // the block size multiplier. The shadow copies scale, sprite and size so it lines up with
        // the icon.
        prizeImage.rectTransform.localScale = Vector2.one / scaleFactor;
        prizeImage.sprite = ControllerHelper.genericStorage.GetSpriteForUI(reward.itemRewardType, BlockDirection.None);
        Functions.SetImageHSL(reward.itemRewardType.itemType, reward.itemRewardType.blockType, prizeImage);
        prizeImage.SetNativeSize();
        prizeImage.rectTransform.sizeDelta *= selectedBlockSizeMultiplier;

        if (ConfigData.useShadows)
        {
            prizeShadow.gameObject.SetActive(true);
            prizeShadow.rectTransform.localScale = prizeImage.rectTransform.localScale;
            prizeShadow.sprite = prizeImage.sprite;
            prizeShadow.SetNativeSize();
            prizeShadow.rectTransform.sizeDelta = prizeImage.rectTransform.sizeDelta;
        }
    }

    public override void HardwareBackButtonPressed()
    {
        // The back button takes the same path as a click, so it also runs the stored action and
        // closes the popup.
        ActionButtonClicked();
    }

    public void ActionButtonClicked()
    {
        // Returns early when ShouldWeHandleButtonPress is false; otherwise the stored action runs
        // before ClosePopup.
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        if (buttonAction != null) {
            buttonAction();
        }
        ClosePopup();
    }
}
