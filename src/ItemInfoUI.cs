/*
 * Shows a popup that describes one inventory item. It shows the item's name, description,
 * complexity and tier, the two seeds it can be crossbred from, and a scaled sprite icon. Callers
 * store the item and a callback in static fields through SetItemInfoValues before the menu opens.
 * DoVisualRefresh then resets the scale to hidden and fills the texts and icon from that stored
 * item. Show and hide run a ZestKit scale tween whose completion handler sets tweenState, and the
 * hide handler also deactivates the object. The next and previous buttons step through the
 * player's inventory, ordered by item type, and wrap around at both ends.
 */
using Prime31.ZestKit;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemInfoUI : BaseMenuUI
{
    #region Private Properties

    private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
    private static Vector3 visibleScale = Vector3.one;
    /// <summary>
    /// Number of 32-pixel units in one slot, set in SetupMenu. It picks the menu scale factor and
    /// enlarges the icon's native size.
    /// </summary>
    private static int selectedBlockSizeMultiplier = 1;

    /// <summary>
    /// Kept static so it outlives the menu object between openings. SetItemInfoValues and the
    /// next/previous buttons replace it.
    /// </summary>
    private static PlayerData.InventoryKey currentItem = PlayerData.InventoryKey.GetNoneBlockKey();
    private static Action<int, PlayerData.InventoryKey> positiveAction = null;

    private RectTransform crossBreedInfoBG;
    private TextMeshProUGUI crossBredTitle;
    private TextMeshProUGUI seedsText;
    private TextMeshProUGUI complexityAndTier;
    private TextMeshProUGUI topicText;
    private TextMeshProUGUI infoText;
    private Image itemSlot;
    private Image spriteIcon;
    private Image spriteShadow;
    private TMP_InputField_Custom textInput;
    private ITween<Vector3> itemInfoUITween;

    #endregion

    protected override void FindOwnComponents()
    {
        crossBreedInfoBG = FindComponent<RectTransform>("CrossbreedInfoBG");
        crossBredTitle = FindComponent<TextMeshProUGUI>("CrossbredTitle");
        seedsText = FindComponent<TextMeshProUGUI>("SeedsText");
        complexityAndTier = FindComponent<TextMeshProUGUI>("ComplexityAndTier");
        topicText = FindComponent<TextMeshProUGUI>("HeaderText");
        infoText = FindComponent<TextMeshProUGUI>("InfoText");
        itemSlot = FindComponent<Image>("ItemSlot");
        spriteIcon = FindComponent<Image>("SpriteIcon");

        // The shadow image is looked up only when shadows are enabled. Every later use of
        // spriteShadow checks the same flag, so otherwise it stays null.
        if (ConfigData.useShadows)
        {
            spriteShadow = FindComponent<Image>("SpriteShadow");
        }
    }

    protected override void SetupMenu(int width, int height)
    {
        var sizeInPixels = GetDefaultSizeOfSlotInPixels(height);
        // Integer division, so 64 pixels gives 2 and 95 also gives 2. The next line indexes with
        // multiplier - 1, so the slot must be at least 32 pixels.
        selectedBlockSizeMultiplier = sizeInPixels / 32;

        var scaleFactor = menuScaleFactorsBasedOnSpriteMultipliers[selectedBlockSizeMultiplier - 1];
        var globalScale = globalScaleFactor;
        visibleScale = new Vector3(globalScale, globalScale, 1f);

        // Divided by the global scale because the whole menu is later scaled by visibleScale. The
        // net slot scale therefore comes out as scaleFactor: with scaleFactor 2 and globalScale
        // 1.5, the local scale is 1.333 and the net scale is 2.
        itemSlot.transform.localScale = Vector2.one * scaleFactor / globalScale;
        // Multiplies the icon's current scale rather than assigning one, which cancels the
        // menu-wide global scale on top of whatever scale the icon already had.
        spriteIcon.transform.localScale *= 1f / globalScale;

        if (ConfigData.useShadows)
        {
            spriteShadow.transform.localScale = spriteIcon.transform.localScale;
        }
    }

    public override void DoVisualRefresh()
    {
        // Starts from the hidden scale so the show tween grows the popup from it.
        transform.localScale = ItemInfoUI.hiddenScale;
        ChangeItemSelection();
    }

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        yield return null;

        // The handler gets the instance from tween.context, which setContext(this) supplies,
        // instead of capturing this.
        Action<ITween<Vector3>> doAfterTween = (tween) =>
        {
            ItemInfoUI instanceContext = (ItemInfoUI)tween.context;
            instanceContext.HideCompleted();
            return;
        };

        // Passes forced as false, so hiding always tweens even when doInstant is true.
        ItemInfoUIAnimation(hiddenScale, MenuTweenState.Hidden, false, doAfterTween);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;

        Action<ITween<Vector3>> doAfterTween = (tween) =>
        {
            ItemInfoUI instanceContext = (ItemInfoUI)tween.context;
            instanceContext.ShowCompleted();
            return;
        };

        ItemInfoUIAnimation(visibleScale, MenuTweenState.Visible, false, doAfterTween);
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    public override void SetPlayerMenuStatusIcon(bool iconOn)
    {
        // While a trade is open, closing this popup does not switch the player's menu status icon
        // off.
        if (!iconOn && InventoryControl.IsTradeOpen())
        {
            return;
        }

        base.SetPlayerMenuStatusIcon(iconOn);
    }

    /// <summary>
    /// When forced, the final state is set at once, any running tween is stopped and the scale
    /// jumps to the target. Otherwise the state stays Tweening until the completion handler sets
    /// the final state.
    /// </summary>
    private void ItemInfoUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
    {
        if (forced)
        {
            tweenState = newState;

            if (itemInfoUITween != null) itemInfoUITween.stop(true);

            transform.localScale = newLocalScale;
        }
        else
        {
            tweenState = MenuTweenState.Tweening;

            itemInfoUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
            itemInfoUITween.start();
        }
    }

    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        // The object is deactivated only after the hide tween finishes, so the shrink stays
        // visible.
        gameObject.SetActive(false);
    }

    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }

    /// <summary>
    /// Must run before the menu opens, because DoVisualRefresh reads currentItem.
    /// </summary>
    public static void SetItemInfoValues(PlayerData.InventoryKey toShow, Action<int, PlayerData.InventoryKey> doAfterPositive)
    {
        currentItem = toShow;
        positiveAction = doAfterPositive;
    }

    private void ClosePopup()
    {
        ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemInfoUI));
    }

    private void UpdateSpriteIconAndItsDimensions()
    {
        spriteIcon.sprite = ControllerHelper.genericStorage.GetSpriteForUI(ItemInfoUI.currentItem, BlockDirection.None);

        // Order matters here: SetNativeSize resets sizeDelta to the sprite's own pixel size, and
        // only then is it multiplied. A 16x16 sprite with multiplier 2 ends up 32x32.
        Functions.SetImageHSL(ItemInfoUI.currentItem.itemType, ItemInfoUI.currentItem.blockType, spriteIcon);
        spriteIcon.SetNativeSize();
        spriteIcon.rectTransform.sizeDelta *= ItemInfoUI.selectedBlockSizeMultiplier;

        if (ConfigData.useShadows)
        {
            spriteShadow.sprite = spriteIcon.sprite;
            spriteShadow.SetNativeSize();
            spriteShadow.rectTransform.sizeDelta = spriteIcon.rectTransform.sizeDelta;
        }
    }

    private void ChangeItemSelection()
    {
        UpdateTexts();
        UpdateSpriteIconAndItsDimensions();
    }

    private void UpdateTexts()
    {
        // For seeds, the localized word for seed is appended to the block name, for example name +
        // " " + "Seed".
        topicText.text = ItemInfoUI.currentItem.itemType != PlayerData.InventoryItemType.Seed ? TextManager.GetBlockTypeName(ItemInfoUI.currentItem.blockType) :
            TextManager.GetBlockTypeName(ItemInfoUI.currentItem.blockType) + " " + TextManager.GetText("Seed");
        infoText.text = TextManager.GetBlockTypeDescription(ItemInfoUI.currentItem.blockType);
        complexityAndTier.text = TextManager.GetText("Complexity: ") + ConfigData.GetBlockComplexity(ItemInfoUI.currentItem.blockType) + "\n" + TextManager.GetText("Tier: ") +
                                        TextManager.GetBlockTier(ItemInfoUI.currentItem.blockType);

        var blockTuple = Seeds.GetBlockTuple(ItemInfoUI.currentItem.blockType);
        // Crossbreed parents are listed only for non-seed items that have a seed pair. Seeds, and
        // blocks without a pair, show the cannot-be-crossbred text and hide seedsText.
        if (blockTuple == null || ItemInfoUI.currentItem.itemType == PlayerData.InventoryItemType.Seed)
        {
            crossBredTitle.text = TextManager.GetText("\n Cannot be Crossbred.");
            seedsText.gameObject.SetActive(false);
        }
        else
        {
            crossBredTitle.text = TextManager.GetText("Crossbred from these Seeds:");
            seedsText.gameObject.SetActive(true);
            seedsText.text = TextManager.GetBlockTypeName(blockTuple.first) + " + " + TextManager.GetBlockTypeName(blockTuple.second);
        }
    }

    public override void HardwareBackButtonPressed()
    {
        NegativeButtonClicked();
    }

    public void NegativeButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();
        ClosePopup();
        // Only the callback is cleared, so currentItem still holds the last item shown.
        ClearStaticDataAfterButtonPress();
    }

    private void ClearStaticDataAfterButtonPress()
    {
        ItemInfoUI.positiveAction = null;
    }

    public void NextItemButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlaySelectionClick();

        var nextItem = FindNextOrPreviousItemInInventory(StaticPlayer.playerData.GetInventoryAsOrderedByInventoryItemType(), true);

        // A None key means the current item is no longer in the inventory, so the selection stays
        // as it is.
        if (nextItem.blockType == World.BlockType.None)
        {
            return;
        }

        currentItem = nextItem;
        ChangeItemSelection();
    }

    public void PreviousItemButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlaySelectionClick();

        var nextItem = FindNextOrPreviousItemInInventory(StaticPlayer.playerData.GetInventoryAsOrderedByInventoryItemType(), false);

        if (nextItem.blockType == World.BlockType.None)
        {
            return;
        }

        currentItem = nextItem;
        ChangeItemSelection();
    }

    /// <summary>
    /// Finds currentItem with == and returns its neighbour, wrapping around. With 5 items, next
    /// from index 4 gives 0 and previous from index 0 gives 4. A one-item inventory returns the
    /// same item, and an item that is not found (including any item in an empty inventory) yields
    /// the None key.
    /// </summary>
    private PlayerData.InventoryKey FindNextOrPreviousItemInInventory(PlayerData.InventoryKey[] playerInventory, bool findNext)
    {
        var currentIndex = Array.FindIndex(playerInventory, item => item == currentItem);

        if (currentIndex < 0)
        {
            return PlayerData.InventoryKey.GetNoneBlockKey();
        }

        if (findNext)
        {
            currentIndex++;

            if (currentIndex >= playerInventory.Length)
            {
                currentIndex = 0;
            }
        }
        else
        {
            currentIndex--;

            if (currentIndex < 0)
            {
                currentIndex = playerInventory.Length - 1;
            }
        }

        return playerInventory[currentIndex];
    }
}
