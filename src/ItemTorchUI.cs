/*
 * A popup for choosing a torch's orientation (left, center or right) and saving it to a torch item
 * at a map point. A caller first stores the torch data, the map point and a callback in static
 * fields through SetItemTorchUIValues. DoVisualRefresh then copies the stored direction and flame
 * state into instance fields and places the selection marker. The direction buttons only change
 * the pending direction. The positive button writes it back, runs the callback and sends an update
 * message if the player has modification rights. Show and hide tween the root scale between
 * hiddenScale and visibleScale, and the static torch data and callback are cleared after either
 * button.
 */
using System.Collections;
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;
using static World;
using BasicTypes;
using TMPro;

public class ItemTorchUI : BaseMenuUI {

    #region PrivateInternalValues

    private Button positiveButton;
    private Button negativeButton;

    private RectTransform slotScaleGroup;

    private Button torchLeftButton;
    private Button torchMiddleButton;
    private Button torchRightButton;

    private Image torchLeftImage;
    private Image torchMiddleImage;
    private Image torchRightImage;

    private Image torchLeftShadowImage;
    private Image torchMiddleShadowImage;
    private Image torchRightShadowImage;

    private Image selection;

    private TextMeshProUGUI topicText;
    private TextMeshProUGUI bodyText;
    private TextMeshProUGUI positiveText;
    private TextMeshProUGUI negativeText;

    /// <summary>
    /// Holds the pending direction. DoVisualRefresh overwrites it from the torch data when data
    /// exists, and the direction buttons overwrite it on click.
    /// </summary>
    private BlockDirection blockDirection = BlockDirection.Left;

    private readonly Vector3 torchShadowOffset = new Vector3(1, -1, 0);
    #endregion

    /// <summary>
    /// The running scale tween is kept so that a forced show can stop it before snapping the scale.
    /// </summary>
    private ITween<Vector3> itemTorchUITween;

    #region StaticValues

    /// <summary>
    /// Localized strings are loaded in SetupMenu and only pushed into the text fields by
    /// DoVisualRefresh.
    /// </summary>
    private static string topic = string.Empty;
    private static string body = string.Empty;
    private static string positive = string.Empty;
    private static string negative = string.Empty;
    private static string burning = string.Empty;

    private static int screenWidth = 0;
    private static int screenHeight = 0;

    private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
    /// <summary>
    /// Replaced in SetupMenu by the global scale factor on x and y, which is the scale the show
    /// tween targets.
    /// </summary>
    private static Vector3 visibleScale = Vector3.one;

    /// <summary>
    /// The pending popup state is static, so SetItemTorchUIValues can fill it without a menu
    /// instance; it lasts until ClearStaticDataAfterButtonPress.
    /// </summary>
    private static Vector2i currentMapPoint;
    private static TorchData currentTorchData = null;
    private static System.Action positiveAction = null;

    /// <summary>
    /// The key used to fetch the torch sprites for each direction from generic storage.
    /// </summary>
    private static readonly PlayerData.InventoryKey thisMenuInventoryKey = new PlayerData.InventoryKey(BlockType.Torch, PlayerData.InventoryItemType.Block);

    private bool burningToggleState;
    private float basicScaleFactor;
    private int torchSpriteScaleFactor;
    #endregion

    // --------------------------------------------------------------------------------

    #region UnityAndSetupMethods

    private void Update()
    {
        // Runs every frame while the menu object is active; when the player values say the menu
        // should close for the stored point, it closes without applying changes.
        if (ShouldCloseMenuByPlayerValues(currentMapPoint))
            CloseByNegative();
    }

    protected override void FindOwnComponents()
    {
        positiveButton = FindComponent<Button>("PositiveButton");
        negativeButton = FindComponent<Button>("NegativeButton");

        slotScaleGroup = FindComponent<RectTransform>("TorchScaleGroup");

        torchLeftButton = FindComponent<Button>("TorchScaleGroup/TorchLeftButton");
        torchMiddleButton = FindComponent<Button>("TorchScaleGroup/TorchMiddleButton");
        torchRightButton = FindComponent<Button>("TorchScaleGroup/TorchRightButton");

        torchLeftImage = FindComponent<Image>("TorchScaleGroup/TorchLeftImage");
        torchMiddleImage = FindComponent<Image>("TorchScaleGroup/TorchMiddleImage");
        torchRightImage = FindComponent<Image>("TorchScaleGroup/TorchRightImage");

        torchLeftShadowImage = FindComponent<Image>("TorchScaleGroup/TorchLeftShadowImage");
        torchMiddleShadowImage = FindComponent<Image>("TorchScaleGroup/TorchMiddleShadowImage");
        torchRightShadowImage = FindComponent<Image>("TorchScaleGroup/TorchRightShadowImage");

        selection = FindComponent<Image>("TorchScaleGroup/Selection");

        topicText = FindComponent<TextMeshProUGUI>("HeaderText");
        bodyText = FindComponent<TextMeshProUGUI>("BodyText");
        positiveText = FindComponent<TextMeshProUGUI>("PositiveText");
        negativeText = FindComponent<TextMeshProUGUI>("NegativeText");
    }

    protected override void SetupMenu(int width, int height)
    {
        screenWidth = width;
        screenHeight = height;

        int sizeOfSlotInPixels = GetSizeOfSlotInPixels(width, height);
        // Integer division by 32: a 96-pixel slot gives multiplier 3 and, on the next line, index
        // 2 into the scale table, so the slot must be at least 32 pixels.
        int spriteScaleMultiplier = sizeOfSlotInPixels / 32;

        float globalScaleFactor = BaseMenuUI.globalScaleFactor;
        float resizeScaleFactor = menuScaleFactorsBasedOnSpriteMultipliers[(sizeOfSlotInPixels / 32) - 1];
        // Dividing by the global factor offsets the root scale set at show time. For example, a
        // resize of 1.5 with a global factor of 3 gives a local 0.5, which is 1.5 once the root
        // reaches 3.
        slotScaleGroup.localScale = Vector2.one * resizeScaleFactor / globalScaleFactor;

        visibleScale = new Vector3(globalScaleFactor, globalScaleFactor, 1);
        
        topic = TextManager.GetText("Item Direction");
        body = TextManager.GetText("Choose the orientation you want this Torch to be placed in.");
        positive = TextManager.GetText("BUTTON_ACCEPT");
        negative = TextManager.GetText("BUTTON_CANCEL");
        burning = TextManager.GetText("burning");

        // Sprites and shadow positions are set only when generic storage exists; otherwise the
        // images keep whatever sprites they already had.
        if (ControllerHelper.genericStorage != null)
        { 
            torchLeftImage.sprite = ControllerHelper.genericStorage.GetSpriteForUI(thisMenuInventoryKey, BlockDirection.Left);
            torchMiddleImage.sprite = ControllerHelper.genericStorage.GetSpriteForUI(thisMenuInventoryKey, BlockDirection.Center);
            torchRightImage.sprite = ControllerHelper.genericStorage.GetSpriteForUI(thisMenuInventoryKey, BlockDirection.Right);


            torchLeftShadowImage.sprite = ControllerHelper.genericStorage.GetSpriteForUI(thisMenuInventoryKey, BlockDirection.Left);
            torchMiddleShadowImage.sprite = ControllerHelper.genericStorage.GetSpriteForUI(thisMenuInventoryKey, BlockDirection.Center);
            torchRightShadowImage.sprite = ControllerHelper.genericStorage.GetSpriteForUI(thisMenuInventoryKey, BlockDirection.Right);

            // Each shadow is placed at its torch image's position plus the inventory shadow offset
            // divided by the global factor, in the scale group's local space.
            torchLeftShadowImage.transform.localPosition = torchLeftImage.transform.localPosition + InventoryControl.inventoryShadowOffset / globalScaleFactor;
            torchMiddleShadowImage.transform.localPosition = torchMiddleImage.transform.localPosition + InventoryControl.inventoryShadowOffset / globalScaleFactor;
            torchRightShadowImage.transform.localPosition = torchRightImage.transform.localPosition + InventoryControl.inventoryShadowOffset / globalScaleFactor;
        }
        
        // Every image, shadow included, gets the same inverse scale and pixel sizing, so torches
        // and their shadows line up at the same size.
        ReverseScaleAndSetPixelSize(torchLeftImage, resizeScaleFactor, spriteScaleMultiplier);
        ReverseScaleAndSetPixelSize(torchMiddleImage, resizeScaleFactor, spriteScaleMultiplier);
        ReverseScaleAndSetPixelSize(torchRightImage, resizeScaleFactor, spriteScaleMultiplier);

        ReverseScaleAndSetPixelSize(torchLeftShadowImage, resizeScaleFactor, spriteScaleMultiplier);
        ReverseScaleAndSetPixelSize(torchMiddleShadowImage, resizeScaleFactor, spriteScaleMultiplier);
        ReverseScaleAndSetPixelSize(torchRightShadowImage, resizeScaleFactor, spriteScaleMultiplier);

        // Buttons and the selection marker keep unit scale, so they take the group's resize
        // directly, unlike the counter-scaled images.
        torchLeftButton.transform.localScale = Vector2.one;
        torchMiddleButton.transform.localScale = Vector2.one;
        torchRightButton.transform.localScale = Vector2.one;

        selection.transform.localScale = Vector2.one;
    }

    public override void DoVisualRefresh()
    {
        // The refresh starts from the hidden scale, so the show tween always grows the menu from
        // hidden.
        transform.localScale = hiddenScale;

        topicText.text = topic;
        bodyText.text = body;
        positiveText.text = positive;
        negativeText.text = negative;

        // Without torch data, the direction, flame state and marker stay as they were left last
        // time.
        if (currentTorchData != null)
        {
            blockDirection = currentTorchData.blockDirection;
            burningToggleState = currentTorchData.isFlameOn;
            MoveSelectionTo(blockDirection);
        }
    }

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        // Wait one frame for other code to set values if needed.
        yield return null;

        System.Action<ITween<Vector3>> doAfterTween = delegate (ITween<Vector3> tween){
            // The tween's context is set to this menu in ItemTorchUIAnimation, which is why the
            // cast back is valid.
            ItemTorchUI itemTorchUI = (ItemTorchUI)tween.context;
            itemTorchUI.HideCompleted();
        };
        
        // Hide always passes false for forced, so doInstant is ignored and HideCompleted runs only
        // when the tween finishes.
        ItemTorchUIAnimation(hiddenScale, MenuTweenState.Hidden, false, doAfterTween);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        // Wait one frame for other code to set values if needed.
        yield return null;

        System.Action<ITween<Vector3>> doAfterTween = delegate (ITween<Vector3> tween){
            ItemTorchUI itemTorchUI = (ItemTorchUI)tween.context;
            itemTorchUI.ShowCompleted();
        };

        // A forced show never starts a tween, so ShowCompleted is not called; the forced branch
        // sets tweenState itself.
        ItemTorchUIAnimation(visibleScale, MenuTweenState.Visible, doInstant, doAfterTween);
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    private void ItemTorchUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, System.Action<ITween<Vector3>> doAfterTween) 
    {
        if (forced)
        {
            // The forced path jumps straight to the final state and scale.
            tweenState = newState;

            if (itemTorchUITween != null)
                itemTorchUITween.stop(true);

            transform.localScale = newLocalScale;
        }

        else
        { 
            // While the state is Tweening, the completion handler is what moves it to Hidden or
            // Visible.
            tweenState = MenuTweenState.Tweening;

            itemTorchUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements)
                                 .setContext(this)
                                 .setCompletionHandler(doAfterTween);

            itemTorchUITween.start();
        }
    }

    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        // Deactivating the object also stops Update, so the close check runs only while the menu
        // is shown.
        gameObject.SetActive(false);
    }

    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }
    #endregion

    // --------------------------------------------------------------------------------

    #region PopupSpecificMethods

    public static void SetItemTorchUIValues(WorldItemBase wib, Vector2i mapPoint, System.Action doAfterPositive)
    {
        // The explicit cast throws if the item is not TorchData. A null item is stored as null,
        // and DoVisualRefresh then leaves the previous values in place.
        ItemTorchUI.currentTorchData = (TorchData)wib;
        ItemTorchUI.positiveAction = doAfterPositive;
        ItemTorchUI.currentMapPoint = mapPoint;
    }

    private void ClosePopup()
    {
        ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemTorchUI));
    }

    private void MoveSelectionTo(BlockDirection direction)
    {
        // The marker snaps onto the button for the direction; any other direction leaves it where
        // it is.
        if (direction == BlockDirection.Left)
            selection.transform.localPosition = torchLeftButton.transform.localPosition;
        else if (direction == BlockDirection.Center)
            selection.transform.localPosition = torchMiddleButton.transform.localPosition;
        else if (direction == BlockDirection.Right)
            selection.transform.localPosition = torchRightButton.transform.localPosition;
    }

    private void ReverseScaleAndSetPixelSize(Image imageToAdjust, float regularScale, int pixelMultiplier)
    {
        // Cancels the group's resize so the sprite is drawn at its native size times the
        // multiplier. For example, a resize of 1.5 gives 0.667 here, and a 16-pixel sprite with
        // multiplier 3 becomes 48 pixels.
        float backwardsScale = 1 / regularScale;
        imageToAdjust.transform.localScale = new Vector3(backwardsScale, backwardsScale, backwardsScale);

        imageToAdjust.SetNativeSize();
        imageToAdjust.rectTransform.sizeDelta *= pixelMultiplier;

    }

    #endregion

    // --------------------------------------------------------------------------------

    #region ButtonDelegates
    public void PositiveButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
            return;

        ControllerHelper.audioManager.PlayButtonClick();

        // The popup closes before the rights check, so a refused edit still closes the menu but
        // applies nothing.
        ClosePopup();

        if (!ControllerHelper.worldController.world.DoesPlayerHaveRightToModifyItemData(currentMapPoint, StaticPlayer.playerData))
        {
            ClearStaticDataAfterButtonPress();
            return;
        }

        if(currentTorchData != null)
        {
            // Changes are applied to the shared torch data object first; the callback and the
            // outgoing update come after that.
            currentTorchData.blockDirection = blockDirection;
            currentTorchData.isFlameOn = burningToggleState;

            // Throws if SetItemTorchUIValues was given a null callback.
            positiveAction.Invoke();

            // The update is sent with the wrench tool, after the callback has run on the modified
            // data.
            OutgoingMessages.SendWorldItemUpdateMessage(currentMapPoint, currentTorchData, PlayerTool.WrenchTool);
            ClearStaticDataAfterButtonPress();
        }
    }

    public void NegativeButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
            return;

        ControllerHelper.audioManager.PlayButtonClick();

        CloseByNegative();
    }
    
    public override void HardwareBackButtonPressed()
    {
        // The hardware back button goes through the same guard and click sound as the cancel
        // button.
        NegativeButtonClicked();
    }

    /// <summary>
    /// Used both by the cancel path and by Update. It closes and clears without the button guard or
    /// a sound.
    /// </summary>
    private void CloseByNegative()
    {
        ClosePopup();
        ClearStaticDataAfterButtonPress();
    }

    private void ClearStaticDataAfterButtonPress()
    {
        // The map point is not cleared, so the Update check keeps using the last stored point.
        currentTorchData = null;
        positiveAction = null;    
    }

    public void LeftTorchButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
            return;

        // The direction buttons change only the pending direction and the marker; nothing reaches
        // the torch data until the positive button is pressed.
        ControllerHelper.audioManager.PlaySelectionClick();

        //goes left
        blockDirection = BlockDirection.Left;
        MoveSelectionTo(blockDirection);
    }
    
    public void MiddleTorchButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
            return;

        ControllerHelper.audioManager.PlaySelectionClick();

        //goes middle
        blockDirection = BlockDirection.Center;
        MoveSelectionTo(blockDirection);
    }
    
    public void RightTorchButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
            return;

        ControllerHelper.audioManager.PlaySelectionClick();

        //goes right
        blockDirection = BlockDirection.Right;
        MoveSelectionTo(blockDirection);
    }

    #endregion
}
