/*
 * Lets the player choose one of four directions for an arrow sign. Before the menu opens,
 * SetItemArrowSignUIValues stores the map point, the sign data and a callback in static fields.
 * DoVisualRefresh reads the stored direction into the selection, and each arrow button click
 * changes the pending direction. Accept writes that direction to the data, runs the callback and
 * sends a world item update. Cancel, the Update check and a denied permission instead close the
 * menu and clear the statics. Show and hide tween the whole menu's scale between a hidden and a
 * visible value.
 */
using BasicTypes;
using Prime31.ZestKit;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemArrowSignUI : BaseMenuUI
{
    private Button arrowSignButton1;

    private Button arrowSignButton2;

    private Button arrowSignButton3;

    private Button arrowSignButton4;

    private Image arrowSignImage1;

    private Image arrowSignImage2;

    private Image arrowSignImage3;

    private Image arrowSignImage4;

    private Image arrowSignShadowImage1;

    private Image arrowSignShadowImage2;

    private Image arrowSignShadowImage3;

    private Image arrowSignShadowImage4;

    private Image selection;

    private RectTransform slotScaleGroup;

    private TextMeshProUGUI topicText;

    private TextMeshProUGUI bodyText;

    private TextMeshProUGUI positiveText;

    private TextMeshProUGUI negativeText;

    private readonly Vector3 arrowSignShadowOffset = new Vector3(1f, -1f, 0f);

    /// <summary>
    /// Localized texts filled in SetupMenu and copied to the labels on each DoVisualRefresh;
    /// because they are static, all instances share them.
    /// </summary>
    private static string topic = string.Empty;

    private static string body = string.Empty;

    private static string positive = string.Empty;

    private static string negative = string.Empty;

    private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;

    /// <summary>
    /// Set to the global scale factor in SetupMenu and used as the show tween's target.
    /// </summary>
    private static Vector3 visibleScale = Vector3.one;

    /// <summary>
    /// Set by SetItemArrowSignUIValues and cleared to null after every button outcome; while it is
    /// null, accepting changes nothing and sends nothing.
    /// </summary>
    private static ArrowSignData currentArrowSignData = null;

    /// <summary>
    /// ClearStaticDataAfterButtonPress resets this to zero, and Update keeps checking whatever
    /// point is stored here.
    /// </summary>
    private static Vector2i currentMapPoint = Vector2i.GetZero();

    /// <summary>
    /// Run after the new direction is stored and before the update message is sent; it is invoked
    /// with no null test, so SetItemArrowSignUIValues must receive a non-null action.
    /// </summary>
    private static Action positiveAction = null;

    private static readonly World.BlockType thisMenuBlockType = World.BlockType.ArrowSign;

    /// <summary>
    /// Pending choice. It starts as Left and carries over from the previous opening when no sign
    /// data is set.
    /// </summary>
    private BlockDirection blockDirection = BlockDirection.Left;

    private ITween<Vector3> itemArrowSignUITween;

    /// <summary>
    /// Runs every frame and closes the menu as a cancel when ShouldCloseMenuByPlayerValues reports
    /// true for the stored map point.
    /// </summary>
    private void Update()
    {
        if (ShouldCloseMenuByPlayerValues(currentMapPoint))
        {
            this.CloseByNegative();
        }
    }

    protected override void FindOwnComponents()
    {
        // The four buttons, images, shadows and the selection all live under ArrowScaleGroup,
        // which SetupMenu rescales as one unit.
        this.slotScaleGroup = this.FindComponent<RectTransform>("ArrowScaleGroup");
        this.arrowSignButton1 = this.FindComponent<Button>("ArrowScaleGroup/ArrowSignButton1");
        this.arrowSignButton2 = this.FindComponent<Button>("ArrowScaleGroup/ArrowSignButton2");
        this.arrowSignButton3 = this.FindComponent<Button>("ArrowScaleGroup/ArrowSignButton3");
        this.arrowSignButton4 = this.FindComponent<Button>("ArrowScaleGroup/ArrowSignButton4");
        this.arrowSignImage1 = this.FindComponent<Image>("ArrowScaleGroup/ArrowSignImage1");
        this.arrowSignImage2 = this.FindComponent<Image>("ArrowScaleGroup/ArrowSignImage2");
        this.arrowSignImage3 = this.FindComponent<Image>("ArrowScaleGroup/ArrowSignImage3");
        this.arrowSignImage4 = this.FindComponent<Image>("ArrowScaleGroup/ArrowSignImage4");
        this.arrowSignShadowImage1 = this.FindComponent<Image>("ArrowScaleGroup/ArrowSignShadowImage1");
        this.arrowSignShadowImage2 = this.FindComponent<Image>("ArrowScaleGroup/ArrowSignShadowImage2");
        this.arrowSignShadowImage3 = this.FindComponent<Image>("ArrowScaleGroup/ArrowSignShadowImage3");
        this.arrowSignShadowImage4 = this.FindComponent<Image>("ArrowScaleGroup/ArrowSignShadowImage4");
        this.selection = this.FindComponent<Image>("ArrowScaleGroup/Selection");
        this.topicText = this.FindComponent<TextMeshProUGUI>("HeaderText");
        this.bodyText = this.FindComponent<TextMeshProUGUI>("BodyText");
        this.positiveText = this.FindComponent<TextMeshProUGUI>("PositiveText");
        this.negativeText = this.FindComponent<TextMeshProUGUI>("NegativeText");
    }

    protected override void SetupMenu(int width, int height)
    {
        // The slot size divided by 32 gives the sprite pixel multiplier and, minus one, the index
        // into menuScaleFactorsBasedOnSpriteMultipliers. For example, 64 gives multiplier 2 and
        // entry 1. A slot size below 32 would give index -1.
        int sizeOfSlotInPixels = BaseMenuUI.GetSizeOfSlotInPixels(width, height);
        int pixelMultiplier = sizeOfSlotInPixels / 32;
        float globalScaleFactor = BaseMenuUI.globalScaleFactor;
        float menuScaleFactor = menuScaleFactorsBasedOnSpriteMultipliers[sizeOfSlotInPixels / 32 - 1];
        // The whole menu is shown at the global factor g, so dividing by g leaves this group at
        // the menu scale factor m overall.
        this.slotScaleGroup.localScale = Vector2.one * menuScaleFactor / globalScaleFactor;
        ItemArrowSignUI.visibleScale = new Vector3(globalScaleFactor, globalScaleFactor, 1f);
        ItemArrowSignUI.topic = TextManager.GetText("Item Direction");
        ItemArrowSignUI.body = TextManager.GetText("Choose the direction you want this Arrow Sign to point towards.");
        ItemArrowSignUI.positive = TextManager.GetText("Accept");
        ItemArrowSignUI.negative = TextManager.GetText("Cancel");
        // Sprites and shadow positions are set only when generic storage exists; the sizing below
        // runs either way, using whatever sprite each image already has.
        if (ControllerHelper.genericStorage != null)
        {
            this.arrowSignImage1.sprite = ControllerHelper.genericStorage.GetBlockUISprite(ItemArrowSignUI.thisMenuBlockType, BlockDirection.Right);
            this.arrowSignImage2.sprite = ControllerHelper.genericStorage.GetBlockUISprite(ItemArrowSignUI.thisMenuBlockType, BlockDirection.Up);
            this.arrowSignImage3.sprite = ControllerHelper.genericStorage.GetBlockUISprite(ItemArrowSignUI.thisMenuBlockType, BlockDirection.Down);
            this.arrowSignImage4.sprite = ControllerHelper.genericStorage.GetBlockUISprite(ItemArrowSignUI.thisMenuBlockType, BlockDirection.Left);
            this.arrowSignShadowImage1.sprite = ControllerHelper.genericStorage.GetBlockUISprite(ItemArrowSignUI.thisMenuBlockType, BlockDirection.Right);
            this.arrowSignShadowImage2.sprite = ControllerHelper.genericStorage.GetBlockUISprite(ItemArrowSignUI.thisMenuBlockType, BlockDirection.Up);
            this.arrowSignShadowImage3.sprite = ControllerHelper.genericStorage.GetBlockUISprite(ItemArrowSignUI.thisMenuBlockType, BlockDirection.Down);
            this.arrowSignShadowImage4.sprite = ControllerHelper.genericStorage.GetBlockUISprite(ItemArrowSignUI.thisMenuBlockType, BlockDirection.Left);
            // Each shadow sits at its image's position plus the inventory shadow offset; the
            // offset is divided by the global factor because it is applied inside the menu, which
            // is itself scaled by that factor.
            this.arrowSignShadowImage1.transform.localPosition = this.arrowSignImage1.transform.localPosition + InventoryControl.inventoryShadowOffset / BaseMenuUI.globalScaleFactor;
            this.arrowSignShadowImage2.transform.localPosition = this.arrowSignImage2.transform.localPosition + InventoryControl.inventoryShadowOffset / BaseMenuUI.globalScaleFactor;
            this.arrowSignShadowImage3.transform.localPosition = this.arrowSignImage3.transform.localPosition + InventoryControl.inventoryShadowOffset / BaseMenuUI.globalScaleFactor;
            this.arrowSignShadowImage4.transform.localPosition = this.arrowSignImage4.transform.localPosition + InventoryControl.inventoryShadowOffset / BaseMenuUI.globalScaleFactor;
        }
        // Each image gets scale 1/m, so the chain g times m/g times 1/m leaves it at scale 1
        // relative to the menu's parent; its size then comes only from the sprite's native size
        // and the pixel multiplier.
        this.ReverseScaleAndSetPixelSize(this.arrowSignImage1, menuScaleFactor, pixelMultiplier);
        this.ReverseScaleAndSetPixelSize(this.arrowSignShadowImage1, menuScaleFactor, pixelMultiplier);
        this.ReverseScaleAndSetPixelSize(this.arrowSignImage2, menuScaleFactor, pixelMultiplier);
        this.ReverseScaleAndSetPixelSize(this.arrowSignShadowImage2, menuScaleFactor, pixelMultiplier);
        this.ReverseScaleAndSetPixelSize(this.arrowSignImage3, menuScaleFactor, pixelMultiplier);
        this.ReverseScaleAndSetPixelSize(this.arrowSignShadowImage3, menuScaleFactor, pixelMultiplier);
        this.ReverseScaleAndSetPixelSize(this.arrowSignImage4, menuScaleFactor, pixelMultiplier);
        this.ReverseScaleAndSetPixelSize(this.arrowSignShadowImage4, menuScaleFactor, pixelMultiplier);
        // Buttons and the selection keep scale one, so they follow the group's overall scale m.
        this.arrowSignButton1.transform.localScale = Vector2.one;
        this.arrowSignButton2.transform.localScale = Vector2.one;
        this.arrowSignButton3.transform.localScale = Vector2.one;
        this.arrowSignButton4.transform.localScale = Vector2.one;
        this.selection.transform.localScale = Vector2.one;
    }

    public override void DoVisualRefresh()
    {
        // Starting from the hidden scale gives the show tween a fixed starting point.
        base.transform.localScale = ItemArrowSignUI.hiddenScale;
        this.topicText.text = ItemArrowSignUI.topic;
        this.bodyText.text = ItemArrowSignUI.body;
        this.positiveText.text = ItemArrowSignUI.positive;
        this.negativeText.text = ItemArrowSignUI.negative;
        // With no sign data, the pending direction and the selection stay as they last were.
        if (ItemArrowSignUI.currentArrowSignData != null)
        {
            this.blockDirection = ItemArrowSignUI.currentArrowSignData.blockDirection;
            this.MoveSelectionTo(this.blockDirection);
        }
    }

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        yield return null;
        // The completion handler gets the menu back from the tween's context instead of capturing
        // this.
        Action<ITween<Vector3>> example1 = delegate (ITween<Vector3> tween)
        {
            ItemArrowSignUI itemArrowSignUI = (ItemArrowSignUI)tween.context;
            itemArrowSignUI.HideCompleted();
        };
        // Hiding always tweens, whatever doInstant is.
        this.ItemArrowSignUIAnimation(ItemArrowSignUI.hiddenScale, MenuTweenState.Hidden, false, example1);
        yield break;
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;
        Action<ITween<Vector3>> example1 = delegate (ITween<Vector3> tween)
        {
            ItemArrowSignUI itemArrowSignUI = (ItemArrowSignUI)tween.context;
            itemArrowSignUI.ShowCompleted();
        };
        this.ItemArrowSignUIAnimation(ItemArrowSignUI.visibleScale, MenuTweenState.Visible, doInstant, example1);
        yield break;
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    /// <summary>
    /// When forced, any stored tween is stopped first so it cannot keep animating, and then the
    /// state and scale are set at once. Otherwise the state stays Tweening until a completion
    /// handler runs.
    /// </summary>
    private void ItemArrowSignUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
    {
        if (forced)
        {
            this.tweenState = newState;
            if (this.itemArrowSignUITween != null)
            {
                this.itemArrowSignUITween.stop(true);
            }
            base.transform.localScale = newLocalScale;
            return;
        }
        this.tweenState = MenuTweenState.Tweening;
        // The context is this menu; the completion handlers cast it back.
        this.itemArrowSignUITween = base.transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
        this.itemArrowSignUITween.start();
    }

    private void HideCompleted()
    {
        this.tweenState = MenuTweenState.Hidden;
        // Deactivating the object also stops Update, and with it the distance check, while the
        // menu is hidden.
        base.gameObject.SetActive(false);
    }

    private void ShowCompleted()
    {
        this.tweenState = MenuTweenState.Visible;
    }

    /// <summary>
    /// Must be called before the menu is shown. A wib that is not an ArrowSignData makes the cast
    /// throw InvalidCastException.
    /// </summary>
    public static void SetItemArrowSignUIValues(Vector2i mapPoint, WorldItemBase wib, Action doAfterPositive)
    {
        ItemArrowSignUI.currentMapPoint = mapPoint;
        ItemArrowSignUI.currentArrowSignData = (ArrowSignData)wib;
        ItemArrowSignUI.positiveAction = doAfterPositive;
    }

    private void ClosePopup()
    {
        ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemArrowSignUI));
    }

    /// <summary>
    /// Directions map to buttons as in ArrowSignButtonClicked: 1 Right, 2 Up, 3 Down, 4 Left. Any
    /// other value leaves the selection where it is.
    /// </summary>
    private void MoveSelectionTo(BlockDirection direction)
    {
        if (direction == BlockDirection.Left)
        {
            this.selection.transform.localPosition = this.arrowSignButton4.transform.localPosition;
            return;
        }
        if (direction == BlockDirection.Right)
        {
            this.selection.transform.localPosition = this.arrowSignButton1.transform.localPosition;
            return;
        }
        if (direction == BlockDirection.Up)
        {
            this.selection.transform.localPosition = this.arrowSignButton2.transform.localPosition;
            return;
        }
        if (direction == BlockDirection.Down)
        {
            this.selection.transform.localPosition = this.arrowSignButton3.transform.localPosition;
        }
    }

    /// <summary>
    /// Cancels the group's scale, then sizes the image to its sprite's native pixels times the
    /// multiplier; a 32 by 32 sprite with multiplier 2 becomes 64 by 64.
    /// </summary>
    private void ReverseScaleAndSetPixelSize(Image imageToAdjust, float regularScale, int pixelMultiplier)
    {
        float inverseScale = 1f / regularScale;
        imageToAdjust.transform.localScale = new Vector3(inverseScale, inverseScale, inverseScale);
        imageToAdjust.SetNativeSize();
        imageToAdjust.rectTransform.sizeDelta *= (float)pixelMultiplier;
    }

    public void PositiveButtonClicked()
    {
        if (!this.ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        // The menu closes before the permission check, so it closes whether or not the change is
        // allowed.
        this.ClosePopup();
        // Without modify rights, the pending direction is dropped and nothing is sent.
        if (!ControllerHelper.worldController.world.DoesPlayerHaveRightToModifyItemData(ItemArrowSignUI.currentMapPoint, StaticPlayer.playerData))
        {
            this.ClearStaticDataAfterButtonPress();
            return;
        }
        if (ItemArrowSignUI.currentArrowSignData != null)
        {
            ItemArrowSignUI.currentArrowSignData.blockDirection = this.blockDirection;
            ItemArrowSignUI.positiveAction();
            // The update is sent with the wrench as the acting tool.
            OutgoingMessages.SendWorldItemUpdateMessage(ItemArrowSignUI.currentMapPoint, ItemArrowSignUI.currentArrowSignData, PlayerTool.WrenchTool);
            this.ClearStaticDataAfterButtonPress();
        }
    }

    public void NegativeButtonClicked()
    {
        if (!this.ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        this.CloseByNegative();
    }

    private void CloseByNegative()
    {
        this.ClosePopup();
        this.ClearStaticDataAfterButtonPress();
    }

    private void ClearStaticDataAfterButtonPress()
    {
        ItemArrowSignUI.currentMapPoint = Vector2i.GetZero();
        ItemArrowSignUI.currentArrowSignData = null;
        ItemArrowSignUI.positiveAction = null;
    }

    /// <summary>
    /// The digit comes from the last character of the button's GameObject name, so ArrowSignButton3
    /// gives 3 and Down. int.Parse throws FormatException if that character is not a digit, and
    /// digits outside 1 to 4 keep the previous direction.
    /// </summary>
    public void ArrowSignButtonClicked(GameObject buttonGO)
    {
        if (!this.ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlaySelectionClick();
        string name = buttonGO.name;
        string value = name.Substring(name.Length - 1);
        int buttonNumber = int.Parse(value);
        if (buttonNumber == 1)
        {
            this.blockDirection = BlockDirection.Right;
        }
        else if (buttonNumber == 2)
        {
            this.blockDirection = BlockDirection.Up;
        }
        else if (buttonNumber == 3)
        {
            this.blockDirection = BlockDirection.Down;
        }
        else if (buttonNumber == 4)
        {
            this.blockDirection = BlockDirection.Left;
        }
        this.MoveSelectionTo(this.blockDirection);
    }
}
