/*
 * Shows a reward popup whose content lives in static fields. A caller first sets them with one of
 * the SetPopupValue overloads; when the menu is opened, DoVisualRefresh copies them into the
 * labels, buttons and prize image and plays the chosen sound. The show and hide coroutines scale
 * the popup between hiddenScale and visibleScale. tweenState stays Tweening until the completion
 * handler records the final state. A button press runs the stored action, then ClosePopup clears
 * the item and asks rootUI to switch the menu, and HideCompleted deactivates the object once it
 * has shrunk. Because the state is static, values persist from one showing to the next.
 */
using Prime31.ZestKit;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GenericClaimPopupUI : BaseMenuUI
{
    private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
    /// <summary>
    /// SetupMenu replaces this with the global scale factor on x and y; z stays 1.
    /// </summary>
    private static Vector3 visibleScale = Vector3.one;
    private static float scaleFactor = 1f;

    private ITween<Vector3> popupTween = null;

    private static string positiveButtonText;
    private static string negativeButtonText;

    private static string headerTextString;
    private static string prizeAmountTextString;

    private static Action positiveButtonAction;
    private static Action negativeButtonAction;
    private static AudioManager.SoundType popupSound;

    /// <summary>
    /// Only meaningful for Item rewards; the other overload and ClosePopup set it to the none block
    /// key.
    /// </summary>
    private static PlayerData.InventoryKey item;
    private static RewardClaimType rewardType;
    private static PopupMode mode;

    public enum RewardClaimType
    {
        Gems,
        XP,
        VIP,
        Item
    }

    private Button actionButton;

    private Button positiveButton;
    private Button negativeButton;

    private Image prizeImage;
    private Image prizeShadow;

    private TextMeshProUGUI actionButtonLabel;

    private TextMeshProUGUI positiveButtonLabel;
    private TextMeshProUGUI negativeButtonLabel;

    private TextMeshProUGUI headerText;
    private TextMeshProUGUI prizeAmountText;

    public Sprite xpSprite;
    public Sprite gemSprite;

    /// <summary>
    /// Set by SetPopupValue and reported by GetBlackVeilLayer.
    /// </summary>
    [SerializeField] private static int blackVeilLayer = 0;

    /// <summary>
    /// Default slot size in pixels divided by 32 with integer division: 96 gives 3, 80 gives 2.
    /// </summary>
    private static int selectedBlockSizeMultiplier = 0;

    protected override void FindOwnComponents()
    {
        headerText = this.FindComponent<TextMeshProUGUI>("HeaderText");
        prizeAmountText = this.FindComponent<TextMeshProUGUI>("BodyBG/BackgroundAnimation/PrizeAmountText");

        prizeImage = this.FindComponent<Image>("BodyBG/BackgroundAnimation/PrizeImage");

        actionButton = this.FindComponent<Button>("ActionButton");
        actionButtonLabel = this.FindComponent<TextMeshProUGUI>("ActionButton/ActionButtonText");

        positiveButton = this.FindComponent<Button>("PositiveButton");
        positiveButtonLabel = this.FindComponent<TextMeshProUGUI>("PositiveButton/PositiveButtonText");

        negativeButton = this.FindComponent<Button>("NegativeButton");
        negativeButtonLabel = this.FindComponent<TextMeshProUGUI>("NegativeButton/NegativeButtonText");

        prizeShadow = this.FindComponent<Image>("BodyBG/BackgroundAnimation/PrizeShadow");


    }

    /// <summary>
    /// The scale and multiplier set here are static and used by every later refresh and item
    /// sizing.
    /// </summary>
    protected override void SetupMenu(int width, int height)
    {
        scaleFactor = BaseMenuUI.globalScaleFactor;
        visibleScale = new Vector3(scaleFactor, scaleFactor, 1f);
        int defaultBlockSize = BaseMenuUI.GetDefaultSizeOfSlotInPixels(height);
        selectedBlockSizeMultiplier = defaultBlockSize / 32;
    }

    public override void DoVisualRefresh()
    {
        // Resetting to hiddenScale makes the show tween start from the hidden size on every
        // opening.
        transform.localScale = hiddenScale;

        headerText.text = headerTextString;

        if (mode == PopupMode.OkAndCancel)
        {
            positiveButton.gameObject.SetActive(true);
            negativeButton.gameObject.SetActive(true);

            positiveButtonLabel.text = positiveButtonText;
            negativeButtonLabel.text = negativeButtonText;

            actionButton.gameObject.SetActive(false);
        }
        else
        {
            // In JustAction and any other mode that is not OkAndCancel, only the single action
            // button shows. It is labelled with the positive text, and the negative text goes
            // unused.
            positiveButton.gameObject.SetActive(false);
            negativeButton.gameObject.SetActive(false);
            actionButton.gameObject.SetActive(true);

            actionButtonLabel.text = positiveButtonText;

        }

        SetupByType();

        if (popupSound != AudioManager.SoundType.NONE)
        {
            ControllerHelper.audioManager.PlaySFX(popupSound);
        }

    }

    private void SetupByType()
    {
        //Determine if the shadow will be displayed
        if (!ConfigData.useShadows || rewardType != RewardClaimType.Item)
        {
            // The shadow is hidden here for every non-Item reward or when shadows are off. For
            // Item rewards it is switched back on in UpdateSpriteIconAndItsDimensions.
            prizeShadow.gameObject.SetActive(false);
        }

        //Setup prize amount
        prizeAmountText.text = prizeAmountTextString;

        SetupPrizeIcon();



    }

    private void SetupPrizeIcon()
    {

        prizeImage.gameObject.SetActive(true);
        // Reset on every refresh so the enlarged scale from a previous Gems or VIP popup does not
        // carry over.
        prizeImage.transform.localScale = Vector3.one;

        switch (rewardType)
        {
            case RewardClaimType.Gems:
                prizeImage.sprite = gemSprite;
                prizeImage.SetNativeSize();
                // The gem sprite is shown at three times its native size and the VIP sprite below
                // at four times; XP stays at native size.
                prizeImage.transform.localScale = Vector3.one * 3;
                break;
            case RewardClaimType.VIP:
                prizeImage.sprite = ControllerHelper.uiSpriteStorage.GetStoreImages(UISpriteStorage.StoreSprites.VIP_GOLD).sprite;
                prizeImage.SetNativeSize();
                prizeImage.transform.localScale = Vector3.one * 4;
                break;
            case RewardClaimType.XP:
                prizeImage.sprite = xpSprite;
                prizeImage.SetNativeSize();
                break;
            case RewardClaimType.Item:
                UpdateSpriteIconAndItsDimensions();
                break;
            default:
                break;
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
        // Waits one frame before starting the tween.
        yield return null;

        // The completion handler gets the popup back from the tween's context, which
        // PopupAnimation sets to this.
        Action<ITween<Vector3>> doAfterTween = (tween) =>
        {
            GenericClaimPopupUI popupUI = (GenericClaimPopupUI)tween.context;
            popupUI.HideCompleted();
        };

        PopupAnimation(hiddenScale, MenuTweenState.Hidden, false, doAfterTween);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;

        Action<ITween<Vector3>> doAfterTween = (tween) =>
        {
            GenericClaimPopupUI popupUI = (GenericClaimPopupUI)tween.context;
            popupUI.ShowCompleted();
        };

        PopupAnimation(visibleScale, MenuTweenState.Visible, false, doAfterTween);
    }

    private void PopupAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
    {
        // Every call in this class passes forced as false, so the tween branch runs. The forced
        // branch would stop any running tween and snap straight to the target scale and state.
        if (forced)
        {
            tweenState = newState;

            if (popupTween != null)
            {
                popupTween.stop();
            }
            transform.localScale = newLocalScale;
        }
        else
        {
            // The state stays Tweening until the completion handler sets Hidden or Visible;
            // newState itself is only used by the forced branch.
            tweenState = MenuTweenState.Tweening;
            popupTween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
            popupTween.start();

        }

    }

    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        // Deactivated only after the shrink tween finishes; the world buttons are then refreshed
        // if that UI exists.
        gameObject.SetActive(false);
        if (ControllerHelper.worldButtonsUI != null) { ControllerHelper.worldButtonsUI.ForceUpdate(); }
    }

    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }

    public static void SetPopupValue(PlayerData.InventoryKey item, PopupMode type = PopupMode.JustAction, string topicText = "Congratulations",
    short amount = 1, string positiveButtonText = "Accept", string negativeButtonText = "Cancel", Action positiveButtonAction = null, Action negativeButtonAction = null,
    AudioManager.SoundType sfx = AudioManager.SoundType.ClaimPrizeShow, int blackVeilLayer = 0)
    {
        popupSound = sfx;
        GenericClaimPopupUI.rewardType = RewardClaimType.Item;

        GenericClaimPopupUI.item = item;
        GenericClaimPopupUI.headerTextString = topicText;
        // Amounts of 1 or less show no text, so a single item shows only its image. Larger amounts
        // go through TextManager.SeparateThousandsWithSpaces, and since amount is a short, the
        // most it can hold is 32767.
        GenericClaimPopupUI.prizeAmountTextString = amount <= 1 ? string.Empty : TextManager.SeparateThousandsWithSpaces(amount);
        GenericClaimPopupUI.mode = type;
        GenericClaimPopupUI.positiveButtonText = positiveButtonText;
        GenericClaimPopupUI.negativeButtonText = negativeButtonText;

        GenericClaimPopupUI.positiveButtonAction = positiveButtonAction;
        GenericClaimPopupUI.negativeButtonAction = negativeButtonAction;
        GenericClaimPopupUI.blackVeilLayer = blackVeilLayer; 
    }

    public static void SetPopupValue(RewardClaimType rewardType, PopupMode type = PopupMode.JustAction, string topicText = "Congratulations", 
        short amount = 1, string positiveButtonText = "Accept", string negativeButtonText = "Cancel", Action positiveButtonAction = null, Action negativeButtonAction = null, 
        AudioManager.SoundType sfx = AudioManager.SoundType.ClaimPrizeShow, int blackVeilLayer = 0)
    {
        popupSound = sfx;
        GenericClaimPopupUI.rewardType = rewardType;

        // Non-Item rewards clear the item, so a key left from an earlier Item popup is not reused.
        item = PlayerData.InventoryKey.GetNoneBlockKey();
        GenericClaimPopupUI.headerTextString = topicText;
        GenericClaimPopupUI.prizeAmountTextString = amount <= 1 ? string.Empty : TextManager.SeparateThousandsWithSpaces(amount);
        GenericClaimPopupUI.mode = type;
        GenericClaimPopupUI.positiveButtonText = positiveButtonText;
        GenericClaimPopupUI.negativeButtonText = negativeButtonText;

        GenericClaimPopupUI.positiveButtonAction = positiveButtonAction;
        GenericClaimPopupUI.negativeButtonAction = negativeButtonAction;
        GenericClaimPopupUI.blackVeilLayer = blackVeilLayer;
    }

    private void ClosePopup()
    {
        // The item is cleared before the menu is switched through rootUI; if rootUI is null, the
        // popup stays open.
        item = PlayerData.InventoryKey.GetNoneBlockKey();
        if(ControllerHelper.rootUI != null)
        {
            ControllerHelper.rootUI.OnOrOffMenu(typeof(GenericClaimPopupUI));
        }
    }

    private void UpdateSpriteIconAndItsDimensions()
    {
        // Dividing by scaleFactor cancels the popup's own visibleScale, so the item's size comes
        // from native size times the slot multiplier. A factor of 2 gives 0.5, and a 16-pixel
        // sprite with multiplier 3 ends at 48 pixels.
        prizeImage.transform.localScale = Vector3.one / scaleFactor;
        prizeImage.sprite = ControllerHelper.genericStorage.GetSpriteForUI(item);
        Functions.SetImageHSL(item.itemType, item.blockType, prizeImage);
        prizeImage.SetNativeSize();
        prizeImage.rectTransform.sizeDelta *= selectedBlockSizeMultiplier;
        if (ConfigData.useShadows)
        {
            prizeShadow.gameObject.SetActive(true);
            // The shadow copies the item's sprite, scale and final size so the two line up.
            prizeShadow.rectTransform.localScale = prizeImage.rectTransform.localScale;
            prizeShadow.sprite = prizeImage.sprite;
            prizeShadow.SetNativeSize();
            prizeShadow.rectTransform.sizeDelta = prizeImage.rectTransform.sizeDelta;
        }
    }


    public void PrizeImageClicked()
    {
        // Clicks show item details only for Item rewards; shards also pass the rarity from
        // TextManager.GetShardRarity.
        if (rewardType == RewardClaimType.Item)
        {
            if (!ShouldWeHandleButtonPress()) { return; }

            ControllerHelper.audioManager.PlayButtonClick();

            

            if (item.itemType == PlayerData.InventoryItemType.Shard)
            {
                ShowOverUI.Show(prizeImage.transform.position, item, TextManager.GetShardRarity(item.blockType));
            }
            else
            {
                ShowOverUI.Show(prizeImage.transform.position, item);
            }


        }
    }

    public override void HardwareBackButtonPressed()
    {
        // Back acts as Cancel in OkAndCancel mode and otherwise as the action button, which runs
        // the positive action.
        if (mode == PopupMode.OkAndCancel)
        {
            NegativeButtonClicked();
        }
        else
        {
            ActionButtonClicked();
        }
    }

    public void ActionButtonClicked()
    {
        if (!ShouldWeHandleButtonPress()) { return; }
        ControllerHelper.audioManager.PlayButtonClick();

        // The action runs before ClosePopup, while the popup is still open and its static values
        // are still set.
        if (positiveButtonAction != null)
            positiveButtonAction();

        ClosePopup();
    }

    /// <summary>
    /// Same steps as ActionButtonClicked, used by the two-button layout.
    /// </summary>
    public void PositiveButtonClicked()
    {
        if (!ShouldWeHandleButtonPress()) { return; }
        ControllerHelper.audioManager.PlayButtonClick();
        if (positiveButtonAction != null)
            positiveButtonAction();

        ClosePopup();
    }

    public void NegativeButtonClicked()
    {
        if (!ShouldWeHandleButtonPress()) { return; }

        ControllerHelper.audioManager.PlayButtonClick();
        if (negativeButtonAction != null)
            negativeButtonAction();

        ClosePopup();
    }



}
