/*
 * Shows the final confirmation popup of a player-to-player trade, with four slots for what the
 * player gives and four for what the partner gives. SetTradeConfirmationUIValues checks an
 * incoming trade status against the items cached by TradeOverlayUI and stores the arrays in static
 * fields, which PopulateSlots later draws into the slots. SetupMenu builds the slots once, and
 * DoVisualRefresh resets the lock state and redraws them for each new showing. Each side's
 * confirmation shows lock symbols over its slots. Cancelling, completing or changing the trade
 * goes through the static Close, which clears the stored arrays and hides the popup through
 * rootUI.
 */
using System.Collections;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Prime31.ZestKit;

using static AudioManager;
using static ConfigData;
using static UISpriteStorage;
using static RootUI;
using static ControllerHelper;
using static TextManager;
using static TradeUIUtility;

public class TradeConfirmationUI : BaseMenuUI
{
    private const int numberOfButtons = 4;

    private Button acceptButton = null;
    private RectTransform slotArea = null;

    /// <summary>
    /// Index i of each array is slot i+1 of that side; FindOwnComponents and CreateSlot fill them,
    /// so they are only usable after setup has run.
    /// </summary>
    private Button[] myItemButtons = new Button[numberOfButtons];
    private Button[] partnerItemButtons = new Button[numberOfButtons];
    private Image[] myTradeLockedSymbols = new Image[numberOfButtons];
    private Image[] partnerTradeLockedSymbols = new Image[numberOfButtons];

    /// <summary>
    /// True once that side has confirmed; ConfirmItems sets these and DoVisualRefresh and SetupMenu
    /// reset them to false.
    /// </summary>
    private bool myItemsLocked = false;
    private bool partnerItemsLocked = false;

    /// <summary>
    /// Static, so they outlive the instance; they stay null until SetTradeConfirmationUIValues
    /// accepts a status, and Close sets them back to null.
    /// </summary>
    private static PlayerData.InventoryKey[] myItems = null;
    private static int[] myAmounts = null;
    private static PlayerData.InventoryKey[] partnerItems = null;
    private static int[] partnerAmounts = null;

    /// <summary>
    /// Set true when the show animation starts and false when hiding starts or Close runs, so it
    /// can be true before the popup has finished growing.
    /// </summary>
    private static bool isOpen = false;

    private static readonly Vector3 hiddenScale = new Vector3(0.01f, 0.01f, 0.01f);
    /// <summary>
    /// Reassigned by SetupMenu to (globalScaleFactor, globalScaleFactor, 1); DoShowAnimation tweens
    /// to it.
    /// </summary>
    private static Vector3 visibleScale = Vector3.one;

    private ITween<Vector3> tradeConfirmationUITween;

    /// <summary>
    /// Distance from a slot to its lock symbol, measured once per SetupMenu from the first slot
    /// created and reused for every other slot on both sides.
    /// </summary>
    private Vector3 lockedSymbolsOffsetFromSlots;

    protected override void FindOwnComponents()
    {
        acceptButton = FindComponent<Button>(transform, "PositiveButton");
        slotArea = FindComponent<RectTransform>(transform, "SlotArea");

        for (int i = 0; i < numberOfButtons; i++)
        {
            // Symbols are looked up as Confirmed1Pos to Confirmed4Pos under the slot area and
            // start hidden until a side confirms.
            myTradeLockedSymbols[i] = FindComponent<Image>(slotArea, "Confirmed" + (i + 1) + "Pos").GetComponent<Image>();
            myTradeLockedSymbols[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < numberOfButtons; i++)
        {
            partnerTradeLockedSymbols[i] = FindComponent<Image>(slotArea, "PartnerConfirmed" + (i + 1) + "Pos").GetComponent<Image>();
            partnerTradeLockedSymbols[i].gameObject.SetActive(false);
        }
    }

    protected override void SetupMenu(int width, int height)
    {
        isOpen = false;
        myItemsLocked = false;
        partnerItemsLocked = false;

        float xScale = globalScaleFactor;
        float yScale = globalScaleFactor;
        float zScale = 1.0f;

        visibleScale = new Vector3(xScale, yScale, zScale);

        // A throwaway slot instance is made from the prefab for this screen size so its button
        // scale can be read, then used as the template for all eight slots and destroyed at the
        // end.
        int sizeItemSlot = GetSizeOfSlotInPixels(Screen.width, Screen.height);

        GameObject prefab = rootUI.GetItemSlotPrefab(sizeItemSlot);
        GameObject genericPrefab = Instantiate(prefab);
        ModifyItemSlot(genericPrefab, SlotType.Storage);

        var slotScale = genericPrefab.GetComponentInChildren<Button>().transform.localScale.x;

        for (int i = 0; i < numberOfButtons; i++)
        {
            myTradeLockedSymbols[i].rectTransform.localScale = Vector2.one * slotScale;
            partnerTradeLockedSymbols[i].rectTransform.localScale = Vector2.one * slotScale;
        }

        // calculate the offset from the slots to the locked symbols with current global scale
        // but since we are going to scale down the slotarea anyway we need to compensate the global scale in the offset
        lockedSymbolsOffsetFromSlots = Vector3.zero;
        // With globalScaleFactor 2 the slot area gets scale 0.5; CreateSlot doubles each slot
        // position, so a marker at (40,0) becomes (80,0) and still shows at (40,0) in the parent.
        slotArea.localScale = Vector2.one / xScale;

        for (int i = 0; i < numberOfButtons; i++)
        {
            // Player slots are created first, so the first GivePos slot sets the lock symbol
            // offset for both sides.
            CreateSlot(genericPrefab, myItemButtons, myTradeLockedSymbols, i, "GivePos", "GiveSlot", slotScale);
        }

        for (int i = 0; i < numberOfButtons; i++)
        {
            CreateSlot(genericPrefab, partnerItemButtons, partnerTradeLockedSymbols, i, "GetPos", "GetSlot", slotScale);
        }

        // PopulateSlots needs the static item arrays to be set already.
        PopulateSlots();
        Destroy(genericPrefab);
    }

    private void CreateSlot(GameObject prefab, Button[] array, Image[] tradeLockedSymbols, int index, string slotPosName, string destSlotName, float buttonScale)
    {
        int slotToUseAndDisplayed = index + 1;
        GameObject storageSlot = Instantiate(prefab);
        storageSlot.transform.SetParent(slotArea);
        array[index] = storageSlot.GetComponentInChildren<Button>();
        array[index].GetComponent<Image>().sprite = uiSpriteStorage.inventorySlotBGs[0];
        array[index].transform.localScale = new Vector3(buttonScale, buttonScale, 1);

        Transform nextPositionSlotTransform = slotArea.Find(slotPosName + (index + 1));

        // the correct offset between the myItemSlots and the lockedSymbols is calculated from the editor when the global scale is 1
        // so we have to multiply the offset with the scale we use for the slots
        if (lockedSymbolsOffsetFromSlots == Vector3.zero)
        {
            // Example: symbol at (50,10), marker at (40,0), button scale 0.8 gives an offset of
            // (8,8).
            lockedSymbolsOffsetFromSlots = tradeLockedSymbols[index].rectTransform.localPosition - nextPositionSlotTransform.localPosition;
            lockedSymbolsOffsetFromSlots *= buttonScale;
        }

        // This writes the doubled position back into the marker transform itself, and the symbol
        // and slot are then placed from it.
        nextPositionSlotTransform.localPosition *= globalScaleFactor;
        tradeLockedSymbols[index].rectTransform.localPosition = nextPositionSlotTransform.localPosition + lockedSymbolsOffsetFromSlots;

        storageSlot.transform.localPosition = nextPositionSlotTransform.localPosition;
        // SetParent keeps the world transform, which changes local scale under the scaled slot
        // area, so the scale is put back to one here.
        storageSlot.transform.localScale = Vector3.one;
        // Slots are named GiveSlot1 to GiveSlot4 and GetSlot1 to GetSlot4.
        storageSlot.name = destSlotName + slotToUseAndDisplayed.ToString();

        if (storageSlot.transform.Find("SpriteShadow") != null)
        {
            storageSlot.transform.Find("SpriteShadow").gameObject.SetActive(false);
        }
        storageSlot.transform.Find("Refresh").gameObject.SetActive(false);
        storageSlot.transform.Find("AmountText").GetComponent<TMPro.TextMeshProUGUI>().text = string.Empty;
        storageSlot.transform.Find("TapToAddText").GetComponent<TMPro.TextMeshProUGUI>().gameObject.SetActive(false);

        // The icon starts as the scale placeholder sprite; PopulateSlots sets the real item later.
        Image slotIcon = storageSlot.transform.Find("Sprite").GetComponent<Image>();
        slotIcon.sprite = uiSpriteStorage.GetMiscSprite(UISpriteStorage.MiscSprites.ScaleIcon);
        slotIcon.SetNativeSize();
    }
    private void PopulateSlots()
    {
        // Slot drawing and the info popup go through the gameplay UI's inventory control.
        InventoryControl inventoryHelper = rootUI.GetUIElementOfType<GameplayUI>().GetInventoryControl();

        // Loops over the length of the stored array, not the slot count, so it relies on myItems
        // having no more entries than there are slots.
        for (int i = 0; i < myItems.Length; i++)
        {
            if (myItems[i] != PlayerData.InventoryKey.GetNoneBlockKey())
            {
                inventoryHelper.AdjustSlot(myItemButtons[i].transform.parent, myItems[i], myAmounts[i]);
            }
            else
            {
                // Empty entries, equal to the none-block key, are drawn as an empty scaled slot
                // instead of an item.
                inventoryHelper.AdjustScaleSlot(myItemButtons[i].transform.parent.GetComponent<RectTransform>());
            }

            // The index is copied so each click lambda keeps its own slot and does not share the
            // loop variable.
            int slotIndex = i;
            myItemButtons[slotIndex].onClick.RemoveAllListeners();
            // The lambda reads the static array when clicked, not when added, so it shows whatever
            // is stored at that time.
            myItemButtons[slotIndex].onClick.AddListener(() => {
                if (myItems[slotIndex].blockType != World.BlockType.WorldKey)
                {
                    inventoryHelper.showoverControl.ShowItemInfoShowOver(myItemButtons[slotIndex].transform.position, myItems[slotIndex], "Cmpl: " + GetBlockComplexity(myItems[slotIndex].blockType));
                }
                else
                {
                    inventoryHelper.showoverControl.ShowItemInfoShowOver(myItemButtons[slotIndex].transform.position, myItems[slotIndex], GetText("Ownership of ") + worldController.world.worldName);
                }
            });
        }

        bool partnerHasWorldKey = TradeOverlayUI.PartnerHasWorldKey();
        int keyOffset = partnerHasWorldKey ? -1 : 0; // The keys should not change their indexes, they should be a "plus one" position to the player slot

        for (int i = 0; i < partnerItems.Length; i++)
        {          
            int slotIndex = i;
            partnerItemButtons[slotIndex].onClick.RemoveAllListeners();

            // When the partner offers the world key it always takes partner slot 0 and shows an
            // ownership text for the current world instead of a complexity value.
            if (partnerHasWorldKey && i == 0)
            {
                inventoryHelper.AdjustSlot(partnerItemButtons[0].transform.parent, new PlayerData.InventoryKey(World.BlockType.WorldKey, PlayerData.InventoryItemType.Block), 0);

                partnerItemButtons[slotIndex].onClick.AddListener(() => {
                    inventoryHelper.showoverControl.ShowItemInfoShowOver(partnerItemButtons[0].transform.position,
                    new PlayerData.InventoryKey(World.BlockType.WorldKey, PlayerData.InventoryItemType.Block),
                    GetText("Ownership of ") + worldController.world.worldName);
                });
                continue;
            }
            
            // With the world key present the offset is -1, so partner slot 1 shows
            // partnerItems[0], slot 2 shows partnerItems[1], and so on.
            if (partnerItems[i + keyOffset] != PlayerData.InventoryKey.GetNoneBlockKey())
            {
                inventoryHelper.AdjustSlot(partnerItemButtons[i].transform.parent, partnerItems[i + keyOffset], partnerAmounts[i + keyOffset]);
            }
            else
            {
                inventoryHelper.AdjustScaleSlot(partnerItemButtons[i].transform.parent.GetComponent<RectTransform>());
            }

            partnerItemButtons[slotIndex].onClick.AddListener(() => {
                inventoryHelper.showoverControl.ShowItemInfoShowOver(partnerItemButtons[slotIndex].transform.position, 
                    partnerItems[slotIndex + keyOffset], "Cmpl: " + GetBlockComplexity(partnerItems[slotIndex + keyOffset].blockType));
            });
        }

        for (int i = 0; i < numberOfButtons; i++)
        {
            // Moving the symbols to the end of the sibling list draws them above the slots created
            // after them.
            myTradeLockedSymbols[i].transform.SetAsLastSibling();
            partnerTradeLockedSymbols[i].transform.SetAsLastSibling();
        }
    }
    public override void DoVisualRefresh()
    {
        myItemsLocked = false;
        partnerItemsLocked = false;
        EnableAcceptButton();
        // Starting from the tiny hidden scale lets the show tween grow the popup from almost
        // nothing.
        transform.localScale = hiddenScale;

        for (int i = 0; i < numberOfButtons; i++)
        {
            myTradeLockedSymbols[i].gameObject.SetActive(false);
            partnerTradeLockedSymbols[i].gameObject.SetActive(false);
        }

        PopulateSlots();
    }

    /// <summary>
    /// myTradeSide true marks the player's slots as confirmed, false marks the partner's; the
    /// locked flag stays set until DoVisualRefresh or SetupMenu.
    /// </summary>
    public void ConfirmItems(bool myTradeSide)
    {
        if (myTradeSide)
        {
            myItemsLocked = true;

            for (int i = 0; i < numberOfButtons; i++)
            {
                myTradeLockedSymbols[i].gameObject.SetActive(true);
                myItemButtons[i].GetComponent<Image>().sprite = uiSpriteStorage.GetTradeStatusSlotSprite(true);
            }
        }
        else
        {
            partnerItemsLocked = true;

            for (int i = 0; i < numberOfButtons; i++)
            {
                partnerTradeLockedSymbols[i].gameObject.SetActive(true);
                partnerItemButtons[i].GetComponent<Image>().sprite = uiSpriteStorage.GetTradeStatusSlotSprite(true);
            }
        }

        // The sound plays only while at least one side is still unlocked, so the confirmation that
        // locks the second side plays nothing here.
        if (!myItemsLocked || !partnerItemsLocked)
        {
            audioManager.PlaySFX(SoundType.TradeAccept);
        }
    }

    private void EnableAcceptButton(bool enabled = true)
    {
        // This switches the Button component on or off and swaps the sprite to the lock image when
        // it is off.
        acceptButton.enabled = enabled;
        ButtonSprites sprite = enabled ? ButtonSprites.Normal : ButtonSprites.Lock;
        acceptButton.GetComponent<Image>().sprite = uiSpriteStorage.GetGenericButtonSprite(sprite);
    }

    /// MENU TRANSITION IMPLEMENTATIONS

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        // The tween starts one frame after the coroutine begins.
        yield return null;

        Vector3 newScale = hiddenScale;
        TradeConfirmationUIAnimation(newScale, MenuTweenState.Hidden, false, (tween) => {
            TradeConfirmationUI cp = (TradeConfirmationUI)tween.context;
            cp.HideCompleted();
        });

        // isOpen goes false as the tween starts, while HideCompleted later deactivates the object.
        isOpen = false;
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;

        Vector3 newScale =  visibleScale;
        TradeConfirmationUIAnimation(newScale, MenuTweenState.Visible, false, (tween) => {
            TradeConfirmationUI cp = (TradeConfirmationUI)tween.context;
            cp.ShowCompleted();
        });

        isOpen = true;
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    /// <summary>
    /// Forced sets the state and scale at once and stops any running tween; otherwise the state
    /// becomes Tweening until the completion handler, which gets this instance through the tween
    /// context, sets Visible or Hidden.
    /// </summary>
    private void TradeConfirmationUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, System.Action<ITween<Vector3>> doAfterTween)
    {
        if (forced)
        {
            tweenState = newState;

            if (tradeConfirmationUITween != null)
            {
                tradeConfirmationUITween.stop(true);
            }

            transform.localScale = newLocalScale;
        }
        else
        {
            tweenState = MenuTweenState.Tweening;

            tradeConfirmationUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements)
                                        .setContext(this)
                                        .setCompletionHandler(doAfterTween);

            tradeConfirmationUITween.start();
        }
    }

    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        gameObject.SetActive(false);
        isOpen = false;
    }

    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
        isOpen = true;
    }

    public static void PartnerCancelledTrade()
    {
        Close();
    }

    public static void PartnerConfirmedTrade()
    {
        // The instance is looked up through rootUI, so nothing happens if no confirmation popup
        // exists.
        TradeConfirmationUI tradeConfirmationUI = rootUI.GetUIElementOfType<TradeConfirmationUI>();

        if (tradeConfirmationUI != null)
        {
            tradeConfirmationUI.ConfirmItems(false);
        }
    }

    internal static void TradeWasConfirmed()
    {
        Close();
    }

    public static bool IsOpen()
    {
        return isOpen;
    }

    /// <summary>
    /// Order matters: the info popup is hidden and the stored arrays cleared before the popup
    /// closes.
    /// </summary>
    private static void Close()
    {
        isOpen = false;
        TradeConfirmationUI tradeConfirmationUI = rootUI.GetUIElementOfType<TradeConfirmationUI>();

        if (tradeConfirmationUI != null)
        {
            ShowOverUI.Hide();
            tradeConfirmationUI.ClearLocalVariables();
            tradeConfirmationUI.ClosePopup(tradeConfirmationUI.tweenState == MenuTweenState.Hidden);
        }
    }

    internal static void TradeItemsWereChanged()
    {
        if (isOpen)
        {
            CancelTrade(false, false);
            Close();
        }
    }

    public static bool SetTradeConfirmationUIValues(TradeStatus status, PlayerData.InventoryKey[] myTradeItems, 
        int[] myTradeAmounts, PlayerData.InventoryKey[] companionsTradeItems, int[] companionsTradeAmounts)
    {
        // Whoever started the trade owns the status's starter arrays, so the player's own items
        // are starterItems only when the player started it.
        bool weAreStarter = status.tradeStarterId == StaticPlayer.playerData.playerId;

        var theirItems = weAreStarter ? status.partnerItems : status.starterItems;
        var theirAmounts = weAreStarter ? status.partnerAmounts : status.starterAmounts;
        var ourItems = !weAreStarter ? status.partnerItems : status.starterItems;
        var ourAmounts = !weAreStarter ? status.partnerAmounts : status.starterAmounts;

        // Any difference in the other player's amounts or items from the copy TradeOverlayUI holds
        // counts as a change.
        bool theirItemsHaveBeenChanged = !Enumerable.SequenceEqual(theirAmounts, TradeOverlayUI.otherPlayerAmounts) ||
                                         !Enumerable.SequenceEqual(theirItems, TradeOverlayUI.otherPlayerItems);

        bool ourItemsHaveBeenChanged = !Enumerable.SequenceEqual(ourAmounts, TradeOverlayUI.myAmounts) ||
                                       !Enumerable.SequenceEqual(ourItems, TradeOverlayUI.myItems);

        // A lock-trade status is accepted even when items differ.
        if ((!theirItemsHaveBeenChanged && !ourItemsHaveBeenChanged) || status.isLockTrade)
        {
            // we don't have to update the UI with new values
        }
        else
        {
            // cancel our confirmation
            CancelTrade(false, true);
            return false;
        }

        // The arrays passed in are stored by reference, not copied.
        myItems = myTradeItems;
        myAmounts = myTradeAmounts;
        partnerItems = companionsTradeItems;
        partnerAmounts = companionsTradeAmounts;

        return true;
    }

    private void ClearLocalVariables()
    {
        myItems = null;
        myAmounts = null;
        partnerItems = null;
        partnerAmounts = null;
    }

    private void ClosePopup(bool doInstant = false)
    {
        // Any state but Visible, Tweening included, goes through the coroutine, which runs only
        // while the object is active.
        if (tweenState != MenuTweenState.Visible)
        {
            if (gameObject.activeSelf)
            {
                StartCoroutine(HideMenuWhenOpen());
            }
        }
        else
        {
            // With the popup fully shown, rootUI toggles it off.
            rootUI.OnOrOffMenu(typeof(TradeConfirmationUI));
        }
    }

    IEnumerator HideMenuWhenOpen()
    {
        // Polls every fixed update until the running tween ends.
        while (tweenState == MenuTweenState.Tweening)
        {
            yield return new WaitForFixedUpdate();
        }

        // Only a tween that ended Visible needs closing; one that ended Hidden has already hidden
        // the popup.
        if (tweenState == MenuTweenState.Visible)
        {
            rootUI.OnOrOffMenu(typeof(TradeConfirmationUI));
        }
    }

    ///  BUTTON LISTENERS

    public void ConfirmFinalTradeButtonClicked()
    {
        if (!ShouldWeHandleButtonPress()) return;

        // The trade confirmation is sent first, then the player's slots are shown as locked and
        // the accept button is disabled so it cannot be pressed twice.
        ConfirmTrade();
        ConfirmItems(true);
        EnableAcceptButton(false);
    }

    public void CancelFinalTradeButtonClicked()
    {
        if (!ShouldWeHandleButtonPress()) return;

        // Cancelling also closes the popup through Close, clearing the stored items.
        CancelTrade(false, false);
        Close();
    }

    public void TradeItemTouched(int slotNumber)
    {
        if (!ShouldWeHandleButtonPress()) return;
    }
}
