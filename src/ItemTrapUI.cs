/*
 * A popup lets the player set a trap item's facing direction and launch sync step, then writes the
 * choice back to the trap and sends a world item update. A caller first stores the map point, item
 * and accept callback through the static SetItemTrapUIValues. SetupMenu sizes the menu for the
 * screen, and DoVisualRefresh copies the trap's direction, frequency type and sync index into
 * instance fields and draws the matching selection, arrow and sync highlight. Trap and sync
 * buttons change only those working fields and the visuals until Accept, which checks edit rights,
 * applies them to the trap, runs the callback and sends the message. Cancel, the back button and
 * the per-frame player check close the menu and clear the shared static data.
 */
using BasicTypes;
using Prime31.ZestKit;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using static World;

public class ItemTrapUI : BaseMenuUI
{
    //Serialized
    [SerializeField] private Button positiveButton;
    [SerializeField] private Button negativeButton;
    [SerializeField] private Button closeButton;
    [SerializeField] private Button trapSignButton1;
    [SerializeField] private Button trapSignButton2;
    [SerializeField] private Button trapSignButton3;
    [SerializeField] private Button trapSignButton4;
    /// <summary>
    /// Slots 1 to 4 mean Right, Up, Down, Left throughout: images, shadows and buttons are filled
    /// and read in that order by SetupMenu, MoveSelectionTo and TrapButtonClicked.
    /// </summary>
    private Image trapSignImage1;
    private Image trapSignImage2;
    private Image trapSignImage3;
    private Image trapSignImage4;
    /// <summary>
    /// Shadow copies of the four trap images, given the same sprites and shifted by
    /// InventoryControl.inventoryShadowOffset in SetupMenu.
    /// </summary>
    private Image trapSignShadowImage1;
    private Image trapSignShadowImage2;
    private Image trapSignShadowImage3;
    private Image trapSignShadowImage4;
    /// <summary>
    /// HighlightArrow sets all four to the white sprite, then only the one for the chosen direction
    /// to orange.
    /// </summary>
    private Image rightArrow;
    private Image upArrow;
    private Image downArrow;
    private Image leftArrow;
    /// <summary>
    /// Frame that is moved onto the button of the chosen direction.
    /// </summary>
    private Image selection;
    /// <summary>
    /// Parent of the trap buttons, images, arrows and selection, scaled apart from the menu itself
    /// so sprites follow the slot size.
    /// </summary>
    private RectTransform slotScaleGroup;
    [SerializeField] private TextMeshProUGUI topicText;
    [SerializeField] private TextMeshProUGUI bodyText;
    [SerializeField] private TextMeshProUGUI syncText;
    [SerializeField] private TextMeshProUGUI positiveText;
    [SerializeField] private TextMeshProUGUI negativeText;

    //Non-serialized
    //  Tweening
    private ITween<Vector3> itemTrapUITween;

    // Variables
    private BlockDirection blockDirection = BlockDirection.Left;
    private int frequencyType = 2;
    private int syncIndex = 0;
    /// <summary>
    /// FindOwnComponents does not look these up. The highlight is reparented under the button for
    /// the current sync index, buttons 0 to 4.
    /// </summary>
    public Transform syncIndexHighlightTransform;
    public Transform syncIndexButton0Transform;
    public Transform syncIndexButton1Transform;
    public Transform syncIndexButton2Transform;
    public Transform syncIndexButton3Transform;
    public Transform syncIndexButton4Transform;

    // Static
    private static string topic = string.Empty;
    private static string body = string.Empty;
    private static string sync = string.Empty;
    private static string positive = string.Empty;
    private static string negative = string.Empty;
    private static int screenWidth = 0;
    private static int screenHeight = 0;
    /// <summary>
    /// The menu is set to hiddenScale before showing, so the show tween grows from it to
    /// visibleScale.
    /// </summary>
    private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
    private static Vector3 visibleScale = Vector3.one;
    /// <summary>
    /// Set by SetItemTrapUIValues before the menu opens and reset after closing. DoVisualRefresh
    /// casts currentTrapData to ITrap, so by then it must be non-null and implement ITrap.
    /// </summary>
    private static WorldItemBase currentTrapData = null;
    private static Vector2i currentMapPoint = Vector2i.GetZero();
    private static System.Action positiveAction = null;

    private readonly Vector3 trapSignShadowOffset = new Vector3(1.0f, -1.0f, 0.0f);

    /// <summary>
    /// Block type whose UI sprites fill the four slots; starts as SpikeTrap and is replaced with
    /// the trap's own type in SetItemTrapUIValues.
    /// </summary>
    private static BlockType thisMenuBlockType = BlockType.SpikeTrap;

    /// <summary>
    /// Runs each frame while the object is active, so the menu closes as on Cancel as soon as
    /// ShouldCloseMenuByPlayerValues returns true for the stored map point.
    /// </summary>
    void Update()
    {
        if (ShouldCloseMenuByPlayerValues(currentMapPoint))
        {
            CloseByNegative();
        }
    }

    protected override void FindOwnComponents()
    {
        positiveButton = FindComponent<Button>("PositiveButton");
        negativeButton = FindComponent<Button>("NegativeButton");
        closeButton = FindComponent<Button>("CloseButton");
        slotScaleGroup = FindComponent<RectTransform>("TrapScaleGroup");

        // Each name ends in the digit 1 to 4 that stands for Right, Up, Down, Left.
        trapSignButton1 = FindComponent<Button>("TrapScaleGroup/TrapButton1");
        trapSignButton2 = FindComponent<Button>("TrapScaleGroup/TrapButton2");
        trapSignButton3 = FindComponent<Button>("TrapScaleGroup/TrapButton3");
        trapSignButton4 = FindComponent<Button>("TrapScaleGroup/TrapButton4");

        trapSignImage1 = FindComponent<Image>("TrapScaleGroup/TrapImage1");
        trapSignImage2 = FindComponent<Image>("TrapScaleGroup/TrapImage2");
        trapSignImage3 = FindComponent<Image>("TrapScaleGroup/TrapImage3");
        trapSignImage4 = FindComponent<Image>("TrapScaleGroup/TrapImage4");

        trapSignShadowImage1 = FindComponent<Image>("TrapScaleGroup/TrapShadowImage1");
        trapSignShadowImage2 = FindComponent<Image>("TrapScaleGroup/TrapShadowImage2");
        trapSignShadowImage3 = FindComponent<Image>("TrapScaleGroup/TrapShadowImage3");
        trapSignShadowImage4 = FindComponent<Image>("TrapScaleGroup/TrapShadowImage4");

        rightArrow = FindComponent<Image>("TrapScaleGroup/RightArrow");
        upArrow = FindComponent<Image>("TrapScaleGroup/UpArrow");
        downArrow = FindComponent<Image>("TrapScaleGroup/DownArrow");
        leftArrow = FindComponent<Image>("TrapScaleGroup/LeftArrow");

        selection = FindComponent<Image>("TrapScaleGroup/Selection");

        topicText = FindComponent<TextMeshProUGUI>("HeaderText");
        bodyText = FindComponent<TextMeshProUGUI>("BodyText");
        syncText = FindComponent<TextMeshProUGUI>("TrapSyncText");
        positiveText = FindComponent<TextMeshProUGUI>("PositiveText");
        negativeText = FindComponent<TextMeshProUGUI>("NegativeText");
    }

    /// <summary>
    /// The integer division turns the slot size into a whole sprite multiplier: a 96-pixel slot
    /// gives 96 / 32 = 3, which also picks entry 2 of menuScaleFactorsBasedOnSpriteMultipliers.
    /// </summary>
    protected override void SetupMenu(int width, int height)
    {
        screenWidth = width;
        screenHeight = height;
        int sizeOfSlotInPixels = GetSizeOfSlotInPixels(width, height);
        int pixelSpriteMultiplier = sizeOfSlotInPixels / 32;

        float resize = globalScaleFactor;
        visibleScale = new Vector3(resize, resize, 1.0f);
        transform.localScale = visibleScale;

        float resizeScaleGroup = menuScaleFactorsBasedOnSpriteMultipliers[sizeOfSlotInPixels / 32 - 1];
        // The group sits inside this menu, which already has scale resize, so dividing makes the
        // group's total scale equal resizeScaleGroup: with resize 2 and a group factor 3, the
        // local scale is 1.5 and 2 × 1.5 = 3.
        float resizeScaleFactor = resizeScaleGroup / resize;
        slotScaleGroup.localScale = Vector2.one * resizeScaleFactor;

        topic = TextManager.GetText("Item Direction");
        body = TextManager.GetText("Trap Direction:");
        sync = TextManager.GetText("Launch Time step:");
        positive = TextManager.GetText("Accept");
        negative = TextManager.GetText("Cancel");

        trapSignImage1.sprite = ControllerHelper.genericStorage.GetBlockUISprite(thisMenuBlockType, BlockDirection.Right);
        trapSignImage2.sprite = ControllerHelper.genericStorage.GetBlockUISprite(thisMenuBlockType, BlockDirection.Up);
        trapSignImage3.sprite = ControllerHelper.genericStorage.GetBlockUISprite(thisMenuBlockType, BlockDirection.Down);
        trapSignImage4.sprite = ControllerHelper.genericStorage.GetBlockUISprite(thisMenuBlockType, BlockDirection.Left);

        trapSignShadowImage1.sprite = ControllerHelper.genericStorage.GetBlockUISprite(thisMenuBlockType, BlockDirection.Right);
        trapSignShadowImage2.sprite = ControllerHelper.genericStorage.GetBlockUISprite(thisMenuBlockType, BlockDirection.Up);
        trapSignShadowImage3.sprite = ControllerHelper.genericStorage.GetBlockUISprite(thisMenuBlockType, BlockDirection.Down);
        trapSignShadowImage4.sprite = ControllerHelper.genericStorage.GetBlockUISprite(thisMenuBlockType, BlockDirection.Left);

        // Each shadow sits at its image's position plus the shared shadow offset, divided by
        // globalScaleFactor, the menu's own scale.
        trapSignShadowImage1.transform.localPosition = trapSignImage1.transform.localPosition + InventoryControl.inventoryShadowOffset / globalScaleFactor;
        trapSignShadowImage2.transform.localPosition = trapSignImage2.transform.localPosition + InventoryControl.inventoryShadowOffset / globalScaleFactor;
        trapSignShadowImage3.transform.localPosition = trapSignImage3.transform.localPosition + InventoryControl.inventoryShadowOffset / globalScaleFactor;
        trapSignShadowImage4.transform.localPosition = trapSignImage4.transform.localPosition + InventoryControl.inventoryShadowOffset / globalScaleFactor;

        // Every image and shadow cancels the group scale, then takes its native sprite size times
        // the pixel multiplier, so sprites draw at a whole multiple of their pixel size.
        ReverseScaleAndSetPixelSize(trapSignImage1, resizeScaleGroup, pixelSpriteMultiplier);
        ReverseScaleAndSetPixelSize(trapSignShadowImage1, resizeScaleGroup, pixelSpriteMultiplier);
        ReverseScaleAndSetPixelSize(trapSignImage2, resizeScaleGroup, pixelSpriteMultiplier);
        ReverseScaleAndSetPixelSize(trapSignShadowImage2, resizeScaleGroup, pixelSpriteMultiplier);
        ReverseScaleAndSetPixelSize(trapSignImage3, resizeScaleGroup, pixelSpriteMultiplier);
        ReverseScaleAndSetPixelSize(trapSignShadowImage3, resizeScaleGroup, pixelSpriteMultiplier);
        ReverseScaleAndSetPixelSize(trapSignImage4, resizeScaleGroup, pixelSpriteMultiplier);
        ReverseScaleAndSetPixelSize(trapSignShadowImage4, resizeScaleGroup, pixelSpriteMultiplier);
        
        // Buttons and the selection keep scale 1, so unlike the images they grow with the group.
        trapSignButton1.transform.localScale = Vector2.one;
        trapSignButton2.transform.localScale = Vector2.one;
        trapSignButton3.transform.localScale = Vector2.one;
        trapSignButton4.transform.localScale = Vector2.one;
        selection.transform.localScale = Vector2.one;

    }

    /// <summary>
    /// Starts at hidden scale so the show tween that follows grows the menu from nothing. Needs
    /// SetItemTrapUIValues to have run, since it reads currentTrapData.
    /// </summary>
    public override void DoVisualRefresh()
    {
        transform.localScale = hiddenScale;

        topicText.text = topic;
        bodyText.text = body;
        syncText.text = sync;
        positiveText.text = positive;
        negativeText.text = negative;

        trapSignImage1.sprite = ControllerHelper.genericStorage.GetBlockUISprite(thisMenuBlockType, BlockDirection.Right);
        trapSignImage2.sprite = ControllerHelper.genericStorage.GetBlockUISprite(thisMenuBlockType, BlockDirection.Up);
        trapSignImage3.sprite = ControllerHelper.genericStorage.GetBlockUISprite(thisMenuBlockType, BlockDirection.Down);
        trapSignImage4.sprite = ControllerHelper.genericStorage.GetBlockUISprite(thisMenuBlockType, BlockDirection.Left);

        trapSignShadowImage1.sprite = ControllerHelper.genericStorage.GetBlockUISprite(thisMenuBlockType, BlockDirection.Right);
        trapSignShadowImage2.sprite = ControllerHelper.genericStorage.GetBlockUISprite(thisMenuBlockType, BlockDirection.Up);
        trapSignShadowImage3.sprite = ControllerHelper.genericStorage.GetBlockUISprite(thisMenuBlockType, BlockDirection.Down);
        trapSignShadowImage4.sprite = ControllerHelper.genericStorage.GetBlockUISprite(thisMenuBlockType, BlockDirection.Left);

        // The trap's stored values replace whatever the previous opening left in the working
        // fields.
        blockDirection = currentTrapData.blockDirection;
        frequencyType = ((ITrap)currentTrapData).GetTrapFrequencyType();
        syncIndex = ((ITrap)currentTrapData).GetTrapSyncIndex();

        SetSyncIndexHighlightParent();
        MoveSelectionTo(blockDirection);
        HighlightArrow(blockDirection);

    }

    /// <summary>
    /// Waits one frame, then tweens to hidden scale. The handler gets the menu back from
    /// tween.context, which ItemTrapUIAnimation sets to this, so the lambda captures nothing.
    /// </summary>
    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        yield return null;
        System.Action<ITween<Vector3>> ItemTrapUIHideCompletion = (tween) =>
        {
            ItemTrapUI itemUI = (ItemTrapUI)tween.context;
            itemUI.HideCompleted();
        };

        ItemTrapUIAnimation(hiddenScale, MenuTweenState.Hidden, false, ItemTrapUIHideCompletion);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;
        System.Action<ITween<Vector3>> ItemTrapUIShowCompletion = (tween) =>
        {
            ItemTrapUI itemUI = (ItemTrapUI)tween.context;
            itemUI.ShowCompleted();
        };

        ItemTrapUIAnimation(visibleScale, MenuTweenState.Visible, false, ItemTrapUIShowCompletion);
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    /// <summary>
    /// The forced branch sets the final state at once, stops any running tween and snaps the scale.
    /// The other branch marks the state Tweening until the completion handler sets Hidden or
    /// Visible. Both callers here pass false.
    /// </summary>
    private void ItemTrapUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, System.Action<ITween<Vector3>> doAfterTween)
    {
        if (forced)
        {
            tweenState = newState;
            if (itemTrapUITween != null)
                itemTrapUITween.stop(true);

            transform.localScale = newLocalScale;
        }
        else
        {
            tweenState = MenuTweenState.Tweening;
            itemTrapUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements)
                                .setContext(this)
                                .setCompletionHandler(doAfterTween);
            itemTrapUITween.start();
        }
    }

    /// <summary>
    /// Deactivating the object also stops Update's per-frame close check.
    /// </summary>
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
    /// Must run before the menu is opened. wib must be non-null, because its blockType is read
    /// here, and doAfterPositive must be set, because Accept invokes it without a check.
    /// </summary>
    public static void SetItemTrapUIValues(Vector2i mapPoint, WorldItemBase wib, System.Action doAfterPositive)
    {
        currentMapPoint = mapPoint;
        currentTrapData = wib;
        positiveAction = doAfterPositive;
        thisMenuBlockType = currentTrapData.blockType;
    }

    /// <summary>
    /// Asks rootUI to switch this menu by its type.
    /// </summary>
    private void ClosePopup()
    {
        ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemTrapUI));
    }

    /// <summary>
    /// Maps a direction to its slot button: Left to 4, Right to 1, Up to 2, Down to 3. Any other
    /// value leaves the selection where it was.
    /// </summary>
    private void MoveSelectionTo(BlockDirection direction)
    {
        if (direction == BlockDirection.Left)
        {
            selection.transform.localPosition = trapSignButton4.transform.localPosition;
        }
        else if (direction == BlockDirection.Right)
        {
            selection.transform.localPosition = trapSignButton1.transform.localPosition;
        }
        else if (direction == BlockDirection.Up)
        {
            selection.transform.localPosition = trapSignButton2.transform.localPosition;
        }
        else if (direction == BlockDirection.Down)
        {
            selection.transform.localPosition = trapSignButton3.transform.localPosition;
        }
    }

    private void HighlightArrow(BlockDirection direction)
    {
        rightArrow.sprite = ControllerHelper.uiSpriteStorage.GetArrowSprite(UISpriteStorage.ArrowSprites.ArrowWhite);
        upArrow.sprite = ControllerHelper.uiSpriteStorage.GetArrowSprite(UISpriteStorage.ArrowSprites.ArrowWhite);
        downArrow.sprite = ControllerHelper.uiSpriteStorage.GetArrowSprite(UISpriteStorage.ArrowSprites.ArrowWhite);
        leftArrow.sprite = ControllerHelper.uiSpriteStorage.GetArrowSprite(UISpriteStorage.ArrowSprites.ArrowWhite);

        Image chosenArrow = null;
        if (direction == BlockDirection.Left)
        {
            chosenArrow = leftArrow;
        }
        else if (direction == BlockDirection.Right)
        {
            chosenArrow = rightArrow;
        }
        else if (direction == BlockDirection.Up)
        {
            chosenArrow = upArrow;
        }
        else if (direction == BlockDirection.Down)
        {
            chosenArrow = downArrow;
        }

        chosenArrow.sprite = ControllerHelper.uiSpriteStorage.GetArrowSprite(UISpriteStorage.ArrowSprites.ArrowActiveOrange);
    }

    /// <summary>
    /// localScale is multiplied, not set, so each call compounds on the image's current scale.
    /// </summary>
    private void ReverseScaleAndSetPixelSize(Image imageToAdjust, float regularScale, int pixelMultiplier)
    {
        imageToAdjust.transform.localScale *= (1.0f / regularScale);
        imageToAdjust.SetNativeSize();
        imageToAdjust.rectTransform.sizeDelta *= pixelMultiplier;
    }

    /// <summary>
    /// Index 0 to 4 picks the matching button. Any other value keeps the current parent, but the
    /// highlight is still recentered on it.
    /// </summary>
    private void SetSyncIndexHighlightParent()
    {
        switch (syncIndex)
        {
            case 0:
                syncIndexHighlightTransform.SetParent(syncIndexButton0Transform);
                break;
            case 1:
                syncIndexHighlightTransform.SetParent(syncIndexButton1Transform);
                break;
            case 2:
                syncIndexHighlightTransform.SetParent(syncIndexButton2Transform);
                break;
            case 3:
                syncIndexHighlightTransform.SetParent(syncIndexButton3Transform);
                break;
            case 4:
                syncIndexHighlightTransform.SetParent(syncIndexButton4Transform);
                break;
            default:
                break;
        }
        syncIndexHighlightTransform.localPosition = Vector3.zero;
    }

    // UI
    public void PositiveButtonClicked()
    {
        // The menu closes before the rights check, so on refusal it still closes and the static
        // data is cleared without touching the trap.
        if (ShouldWeHandleButtonPress() == false) { return; }
        ControllerHelper.audioManager.PlayButtonClick();
        ClosePopup();
        if (!ControllerHelper.worldController.world.DoesPlayerHaveRightToModifyItemData(currentMapPoint, StaticPlayer.playerData))
        {
            ClearStaticDataAfterButtonPress();
            return;
        }

        // Direction, frequency and sync index go onto the item first, so positiveAction and the
        // outgoing message both see the new values. With no trap data set, nothing is sent and the
        // static data is left as it was.
        if (currentTrapData != null)
        {
            currentTrapData.blockDirection = blockDirection;
            ((ITrap)currentTrapData).SetTrapFrequencyType(frequencyType);
            ((ITrap)currentTrapData).SetTrapSyncIndex(syncIndex);
            positiveAction();
            OutgoingMessages.SendWorldItemUpdateMessage(currentMapPoint, currentTrapData, PlayerTool.WrenchTool);
            ClearStaticDataAfterButtonPress();
        }
    }

    public void NegativeButtonClicked()
    {
        if (ShouldWeHandleButtonPress() == false) { return; }
        ControllerHelper.audioManager.PlayButtonClick();
        CloseByNegative();
    }

    public override void HardwareBackButtonPressed()
    {
        NegativeButtonClicked();
    }

    /// <summary>
    /// Shared by Cancel and by Update's player check; no trap values are written.
    /// </summary>
    private void CloseByNegative()
    {
        ClosePopup();
        ClearStaticDataAfterButtonPress();
    }

    /// <summary>
    /// thisMenuBlockType is not reset here; the next SetItemTrapUIValues call replaces it.
    /// </summary>
    private void ClearStaticDataAfterButtonPress()
    {
        currentMapPoint = Vector2i.GetZero();
        currentTrapData = null;
        positiveAction = null;
    }

    public void TrapButtonClicked(GameObject buttonGO)
    {
        if (ShouldWeHandleButtonPress() == false) { return; }
        ControllerHelper.audioManager.PlaySelectionClick();
        // The last character of the clicked object's name is the slot: "TrapButton3" gives 3,
        // which means Down. A non-digit makes int.Parse throw. A digit outside 1 to 4 keeps the
        // direction but still redraws.
        int trapIndex = int.Parse(buttonGO.name.Substring(buttonGO.name.Length - 1));
        if (trapIndex == 1)
        {
            blockDirection = BlockDirection.Right;
        }
        else if (trapIndex == 2)
        {
            blockDirection = BlockDirection.Up;
        }
        else if (trapIndex == 3)
        {
            blockDirection = BlockDirection.Down;
        }
        else if (trapIndex == 4)
        {
            blockDirection = BlockDirection.Left;
        }
        MoveSelectionTo(blockDirection);
        HighlightArrow(blockDirection);
    }

    public void TrapSyncButtonClicked(GameObject buttonGO)
    {
        if (ShouldWeHandleButtonPress() == false) { return; }
        ControllerHelper.audioManager.PlaySelectionClick();
        // A single character parses to 0 to 9 at most, and the result is clamped to
        // ConfigData.trapMaxSyncIndex: with a maximum of 4, a name ending in 7 gives 4.
        int chosenIndex = int.Parse(buttonGO.name.Substring(buttonGO.name.Length - 1));
        if (chosenIndex < 0)
        {
            chosenIndex = 0;
        }
        else if (chosenIndex > ConfigData.trapMaxSyncIndex)
        {
            chosenIndex = ConfigData.trapMaxSyncIndex;
        }
        syncIndex = chosenIndex;

        SetSyncIndexHighlightParent();
        // Direction is unchanged; the selection and arrow are redrawn with the current value.
        MoveSelectionTo(blockDirection);
        HighlightArrow(blockDirection);
    }

}
