/*
 * Drives one side of a four-slot trade overlay. One instance with isMyTradeSide true edits the
 * local offer, and another mirrors the partner's offer; both share the static item, amount and
 * ready-flag arrays. Setup must run first, then CreateSlots builds the slot buttons, and clicks
 * flow through TradeSlotClicked or PartnerSlotClicked into the InventoryControl held in
 * inventoryRef. Local edits go through SetSlotItems and TakeItemsFromSlot, which keep filled slots
 * packed from index 0, drop any ready state via Unlock and send the new offer through
 * ItemsChangedStatic. Incoming TradeStatus data reaches SetRemoteSlotItems, which either marks the
 * deal ready or redraws the mirrored slots, and UpdateInventoryAfterTrade finally moves the traded
 * items in the player's inventory.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TradeOverlayUI : MonoBehaviour
{
    /// <summary>
    /// Set only by SetupForWorldTrade and cleared by Reset; together with the static isWorldTrade
    /// it selects the one-slot offset for the world key in the redraw and click code.
    /// </summary>
    bool isKeyTradeSide = false;
    /// <summary>
    /// Chosen in Setup; it decides which static arrays this instance edits or mirrors, whether
    /// clicks go to TradeSlotClicked or PartnerSlotClicked, and whether ItemsChanged sends an
    /// update.
    /// </summary>
    public bool isMyTradeSide = true;  // if false, we are on partner side
    /// <summary>
    /// Static, so both instances see the same ready state; SetReady raises these flags, while
    /// Unlock, ItemsChangedStatic and Reset clear them.
    /// </summary>
    public static bool myTradeIsReady = false;
    public static bool partnerTradeIsReady = false;
    /// <summary>
    /// Raised by ItemsChangedStatic and lowered again in Update by the instance of the matching
    /// side.
    /// </summary>
    public static bool myItemsHaveChanged = false;
    public static bool otherPlayerItemsHaveChanged = false;
    /// <summary>
    /// Every slot loop and all per-slot arrays assume this count; when a world key takes slot 0,
    /// three slots remain for items.
    /// </summary>
    public const int numberOfButtons = 4;

    /// <summary>
    /// Shared by both instances: the local offer lives in myItems and myAmounts, the mirrored
    /// partner offer in otherPlayerItems and otherPlayerAmounts, and an empty slot holds the
    /// none-block key with amount 0. Reset and CreateSlots write indices 0 to 3, so each array
    /// needs at least numberOfButtons elements before they run.
    /// </summary>
    public static PlayerData.InventoryKey[] myItems;
    public static PlayerData.InventoryKey[] otherPlayerItems;
    public static int[] myAmounts;
    public static int[] otherPlayerAmounts;

    // trade inventory slot 0 reserved for world key
    private const int keyIndex = 0;

    /// <summary>
    /// Index of the next slot to fill. Filled slots stay packed from 0, so this also marks where
    /// the filled run ends. A value of numberOfButtons means no slot is free: GetFirstEmptySlot
    /// then returns null and SetActiveEmptySlot hides every hint.
    /// </summary>
    private int emptySlotButtonIndex = 0;
    /// <summary>
    /// Static, so the InventoryControl from the most recent Setup call serves both instances and
    /// the static forwarding methods.
    /// </summary>
    private static InventoryControl inventoryRef;

    /// <summary>
    /// Evaluated once when the component is created; SetupEmptySlotButton writes it into each
    /// slot's hint text.
    /// </summary>
    private readonly string tapToAddText = TextManager.GetText("Tap to add items");

    RectTransform[] itemSlots = new RectTransform[numberOfButtons];
    Button[] itemButtons = new Button[numberOfButtons];
    RectTransform baseObjectTransform;
    RectTransform tradeBG;
    Image[] tradeLockedSymbols = new Image[numberOfButtons];
    TextMeshProUGUI statusText;
    RectTransform selectionBorder;
    string tradePartnerName = "Unknown";
    /// <summary>
    /// TextMeshPro rich-text colour tags placed around the partner's name and the word accept in
    /// status lines.
    /// </summary>
    const string nameColor = "<#E7E38FFF>";
    const string acceptText = "<#9BD43DFF>accept</color>";
    private static bool isWorldTrade = false;

    private static System.Action agg;

    /// <summary>
    /// Must run before CreateSlots, which reads the tradeBG and baseObjectTransform found here. The
    /// root scale is divided by BaseMenuUI.globalScaleFactor on every call, so calling this twice
    /// on the same transform shrinks it twice.
    /// </summary>
    public void Setup(InventoryControl inventory, RectTransform baseObjectTransform, bool ownItems)
    {
        inventoryRef = inventory;
        isMyTradeSide = ownItems;
        this.baseObjectTransform = baseObjectTransform;
        this.baseObjectTransform.localScale /= BaseMenuUI.globalScaleFactor;
        FindMyComponents();
    }

    /// <summary>
    /// Looks up the background, the status text and the four lock icons named Confirmed1Pos to
    /// Confirmed4Pos. The icons stay hidden until SetReady, Unlock or SetItemsAsProblematic changes
    /// them.
    /// </summary>
    private void FindMyComponents()
    {
        tradeBG = BaseMenuUI.FindComponent<RectTransform>(baseObjectTransform, "OverlayBG");
        statusText = tradeBG.Find("InfoGraphics/StatusText").GetComponent<TextMeshProUGUI>();

        for (int i = 0; i < numberOfButtons; i++)
        {
            tradeLockedSymbols[i] = tradeBG.Find("InfoGraphics/Confirmed" + (i + 1) + "Pos").GetComponent<Image>();
            tradeLockedSymbols[i].gameObject.SetActive(false);
        }
    }

    public float GetBGScale()
    {
        return tradeBG.localScale.y;
    }

    public float GetElementHeight()
    {
        return BaseMenuUI.GetHeightInPixels(tradeBG);
    }

    /// <summary>
    /// Resets the shared trade state; only the local side also closes an open trade slider.
    /// </summary>
    internal void WasClosed()
    {
        Reset();

        if (isMyTradeSide)
        {
            SliderUI.CloseIfTrading();
        }
    }

    /// <summary>
    /// Clears both sides' static arrays and ready flags, whichever instance calls it, then turns
    /// every slot back into an empty button with the hint on slot 0. It needs itemSlots, which
    /// CreateSlots fills.
    /// </summary>
    private void Reset()
    {
        isKeyTradeSide = false;
        isWorldTrade = false;

        // reset trade ready values
        myTradeIsReady = false;
        partnerTradeIsReady = false;

        for (int i = 0; i < numberOfButtons; i++)
        {
            // The chained assignment gives both arrays the none-block key in the same slot.
            myItems[i] = otherPlayerItems[i] = PlayerData.InventoryKey.GetNoneBlockKey();
            myAmounts[i] = otherPlayerAmounts[i] = 0;

            tradeLockedSymbols[i].gameObject.SetActive(false);

            // reset slot buttons
            SetupEmptySlotButton(itemSlots[i]);

        }//for(int i = 0; i < numberOfButtons; i++)

        // set active empty slot button
        emptySlotButtonIndex = 0;
        SetActiveEmptySlot();
    }

    /// <summary>
    /// Reserves slot 0 for the world key. The slot is drawn as a key slot, and the next free slot
    /// becomes 1. The key is also stored in slot 0 of this side's array, so the packing logic
    /// counts it as a filled slot.
    /// </summary>
    public void SetupForWorldTrade()
    {
        isKeyTradeSide = true;

        SetupKeySlot(itemSlots[keyIndex]);
        emptySlotButtonIndex = keyIndex + 1;

        if (isMyTradeSide)
        {
            myItems[keyIndex] = new PlayerData.InventoryKey(World.BlockType.WorldKey, PlayerData.InventoryItemType.Block);
        }
        else
        {
            otherPlayerItems[keyIndex] = new PlayerData.InventoryKey(World.BlockType.WorldKey, PlayerData.InventoryItemType.Block);
        }

        SetActiveEmptySlot();
    }

    public static void SetAsWorldTrade()
    {
        isWorldTrade = true;
    }

    /// <summary>
    /// Returns true only in a world trade where slot 0 of myItems holds something other than the
    /// world key, including the none key; a world key there gives false.
    /// </summary>
    public static bool PartnerHasWorldKey()
    {
        if (!isWorldTrade)
        {
            return false;
        }

        PlayerData.InventoryKey opponentsKey = myItems[keyIndex];//since we're mirroring the opponents inventory, our key means opponents key over here
        return opponentsKey.blockType != World.BlockType.WorldKey;
    }

    internal void TradeOpened()
    {
        statusText.text = TextManager.GetText("Select items You want to trade.");
    }

    /// <summary>
    /// Builds the waiting line from two translated pieces with the coloured name between them; the
    /// local acceptText here is the translated phrase and hides the const field of the same name.
    /// </summary>
    internal void SetPartnerName(string partnerName)
    {
        tradePartnerName = partnerName;
        string coloredName = nameColor + tradePartnerName + "</color>";

        string waitingText = TextManager.GetText("Waiting for ");
        string acceptText = TextManager.GetText(" to accept trading");
        statusText.text = waitingText + coloredName + acceptText;
    }

    /// <summary>
    /// Uses the stored partner name, so without an earlier SetPartnerName the default Unknown
    /// appears.
    /// </summary>
    internal void TradeRequestAccepted()
    {
        string coloredName = nameColor + tradePartnerName + "'s</color>";
        statusText.text = coloredName + " offer.";
    }

    /// <summary>
    /// Clears both sides' arrays, then clones one prepared template per slot position. The
    /// background is scaled up by the template button's scale, and each slot root by its inverse.
    /// For example, with a button scale of 2 the background doubles and each slot root gets 0.5.
    /// </summary>
    public void CreateSlots(int blockSizeWithThisResolution, bool hasSelectionBorder = false)
    {
        for (int i = 0; i < numberOfButtons; i++)
        {
            myItems[i] = otherPlayerItems[i] = PlayerData.InventoryKey.GetNoneBlockKey();
            myAmounts[i] = otherPlayerAmounts[i] = 0;
        }
        emptySlotButtonIndex = 0;

        GameObject itemSlotPrefab = ControllerHelper.rootUI.GetItemSlotPrefab(blockSizeWithThisResolution);

        GameObject duplicateCopy = Instantiate(itemSlotPrefab);
        RootUI.ModifyItemSlot(duplicateCopy, SlotType.Storage);

        // Read after ModifyItemSlot, so the storage-slot version of the button decides the
        // background factor.
        float buttonLocalScale = duplicateCopy.GetComponentInChildren<Button>().transform.localScale.x;
        tradeBG.localScale *= buttonLocalScale;

        for (int i = 0; i < numberOfButtons; i++)
        {
            int buttonNumber = i + 1;

            // The clone is parented to the background, but its localPosition and localScale are
            // overwritten below anyway.
            GameObject obj = Instantiate(duplicateCopy);
            obj.transform.SetParent(tradeBG);

            itemButtons[i] = obj.GetComponentInChildren<Button>();
            // A per-iteration copy; a lambda capturing i itself would see the single loop
            // variable, which ends at 4.
            int slotIndex = i;
            if (isMyTradeSide)
            {

                itemButtons[i].onClick.AddListener(() =>
                {
                    TradeSlotClicked(slotIndex);
                });
            }
            else {
                itemButtons[i].onClick.AddListener(() =>
                {
                    PartnerSlotClicked(itemSlots[slotIndex], slotIndex);
                });
            }


            itemButtons[i].GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetEmptySlotGraphic();

            // Each clone takes its place from the matching Slot1Pos to Slot4Pos marker under the
            // background.
            obj.transform.localPosition = tradeBG.Find("Slot" + (i + 1) + "Pos").localPosition;
            obj.transform.localScale = Vector3.one / buttonLocalScale;

            obj.name = "slot" + buttonNumber;

            itemSlots[i] = obj.GetComponent<RectTransform>();

            // Partner slots never show the tap hint; SetActiveEmptySlot also returns early on the
            // partner side.
            if (!isMyTradeSide)
            {
                itemSlots[i].Find("TapToAddText").GetComponent<TextMeshProUGUI>().gameObject.SetActive(false);
            }

            SetupEmptySlotButton(itemSlots[i]);
        }

        SetActiveEmptySlot();

        // Moved last so the lock icons and status text draw above the slot clones, which were
        // added after it.
        baseObjectTransform.Find("OverlayBG/InfoGraphics").SetAsLastSibling();

        // SetSlotItems, TakeItemsFromSlot, TradeSlotClicked, ActivateSelectionBorder and
        // ClearSelection all use selectionBorder without a check, so the local side needs this
        // flag set.
        if (hasSelectionBorder)
        {
            selectionBorder = BaseMenuUI.FindComponent<RectTransform>(tradeBG, "SelectionBorder");
            selectionBorder.gameObject.SetActive(false);
            selectionBorder.sizeDelta = itemButtons[0].GetComponent<RectTransform>().sizeDelta;
            selectionBorder.SetAsLastSibling();
        }

        // The template only served for cloning and for reading the button scale.
        Destroy(duplicateCopy);
    }

    /// <summary>
    /// Returns the slot that the next added item goes into, or null once all four are filled.
    /// </summary>
    internal RectTransform GetFirstEmptySlot()
    {
        if (emptySlotButtonIndex < numberOfButtons)
        {
            return itemSlots[emptySlotButtonIndex];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// On the local side, only the first call does the full lock: it sets the flag, disables the
    /// accept button, sends the lock message and plays a sound. On the partner side the flag and
    /// sound repeat on every call. Both sides then show the confirmed icon and ready sprite on all
    /// four slots, empty ones included.
    /// </summary>
    internal void SetReady()
    {
        if (isMyTradeSide)
        {
            if (!myTradeIsReady)
            {
                myTradeIsReady = true;

                // disable accept button
                inventoryRef.EnableTradeAcceptButton(false);

                statusText.text = TextManager.GetText("Waiting for other Player to accept the deal.");

                OutgoingMessages.LockTradeItems();

                ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.TradeAccept);
            }
        }
        else
        {
            partnerTradeIsReady = true;
            ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.TradeAccept);
        }

        for (int i = 0; i < numberOfButtons; i++)
        {
            tradeLockedSymbols[i].gameObject.SetActive(true);
            tradeLockedSymbols[i].sprite = ControllerHelper.uiSpriteStorage.GetMiscSprite(UISpriteStorage.MiscSprites.TradeIconConfirmed);
            itemButtons[i].GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetTradeStatusSlotSprite(true);
        }
    }

    /// <summary>
    /// Passes the current shared arrays, and toggles the confirmation menu only when the values
    /// were accepted.
    /// </summary>
    public static void OpenConfirmationMenu(TradeStatus tradeStatus)
    {
        // Set values for confirmation ui
        if (TradeConfirmationUI.SetTradeConfirmationUIValues(tradeStatus, myItems, myAmounts,
                                                             otherPlayerItems, otherPlayerAmounts))
        {
            ControllerHelper.rootUI.OnOrOffMenu(typeof(TradeConfirmationUI));
        }
    }

    /// <summary>
    /// Moves the border onto the given slot by copying its local position, which works because both
    /// sit under the same background.
    /// </summary>
    public void ActivateSelectionBorder(RectTransform slot)
    {
        selectionBorder.gameObject.SetActive(true);
        selectionBorder.localPosition = slot.localPosition;
    }

    internal void ClearSelection()
    {
        selectionBorder.gameObject.SetActive(false);
    }

    /// <summary>
    /// Looks for the key in the local slots and returns the amount in the first matching slot, or 0
    /// when no slot holds it. When the player owns more than one, the ref slot and index are
    /// redirected to that slot, so the item adds to it instead of opening a new slot. With a count
    /// of 1 the amount is still returned, but the refs stay unchanged.
    /// </summary>
    internal int ConvertWaitingItemsToExisting(ref RectTransform slotWaitingForItem, ref int slotWaitingForItemIndex, ref PlayerData.InventoryKey ik)
    {
        // check if we want to re-add an item that was in a trade slot
        for (int i = 0; i < numberOfButtons; i++)
        {
            if (myItems[i] == ik)
            {
                if (StaticPlayer.playerData.GetCount(ik) > 1)
                {
                    slotWaitingForItem = itemSlots[i];
                    slotWaitingForItemIndex = i;
                }
                return myAmounts[i];
            }
        }
        return 0;
    }

    /// <summary>
    /// A slot may take the key only when it is empty or already holds the same key. Any other key
    /// there would be overwritten, so that case returns false.
    /// </summary>
    internal bool IsSlotAdjustmentValid(int slotWaitingForItemIndex, PlayerData.InventoryKey ik)
    {
        // Make sure the adjustment does not override another item that might be in the slot
        if (myItems[slotWaitingForItemIndex] == PlayerData.InventoryKey.GetNoneBlockKey())
        {
            return true;
        }
        else if (myItems[slotWaitingForItemIndex] == ik)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Stores amount as the slot's new total. isTaking compares against the old total before it is
    /// overwritten: going from 5 to 3 plays the take sound, and from 3 to 5 the add sound. An
    /// amount of 0 removes the slot entirely through TakeItemsFromSlot.
    /// </summary>
    internal void SetSlotItems(int slotWaitingForItemIndex, PlayerData.InventoryKey ik, int amount, bool incrementEmptySlot = true)
    {
        statusText.text = TextManager.GetText("When ready, press ") + acceptText + ".";
        ClearSelection();

        bool isTaking = myAmounts[slotWaitingForItemIndex] > amount;
        myItems[slotWaitingForItemIndex] = ik;
        myAmounts[slotWaitingForItemIndex] = amount;

        if (amount == 0)
        {
            TakeItemsFromSlot(slotWaitingForItemIndex);
        }

        // Callers that only resize an existing slot pass false, so the free index does not advance
        // past a slot already counted.
        if (emptySlotButtonIndex < numberOfButtons && incrementEmptySlot)
        {
            emptySlotButtonIndex++;
            SetActiveEmptySlot();
        }

        // The slot sound plays only when ItemsChanged reports no ready deal was unlocked;
        // otherwise the deal-changed popup is shown instead.
        bool changed = ItemsChanged(true);
        if (!changed)
        {
            if (isTaking)
            {
                ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.TradeTakeItemFromSlot);
            }
            else
            {
                ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.TradeAddItemToSlot);
            }
        }
    }

    /// <summary>
    /// Returns true when the status leaves the deal ready. That happens either when the partner has
    /// locked an unchanged offer, in which case SetReady runs, or when the local side is locked and
    /// the offer is unchanged. In every other case it copies the partner's offer into the shared
    /// partner arrays, redraws the slots and reports through dealChanged whether a ready deal was
    /// unlocked.
    /// </summary>
    internal bool SetRemoteSlotItems(TradeStatus status, out bool dealChanged, out AudioManager.SoundType allowAddRemoveSounds)
    {
        // Set slot items for other player
        bool iAmTradeStarter = status.tradeStarterId == StaticPlayer.playerData.playerId;

        bool tradeReady = false;
        dealChanged = false;
        allowAddRemoveSounds = AudioManager.SoundType.NONE;

        // TradeStatus stores offers by role, so the trade starter reads the partner arrays and the
        // partner reads the starter arrays.
        PlayerData.InventoryKey[] partnerItems = iAmTradeStarter ? status.partnerItems : status.starterItems;
        int[] partnerAmounts = iAmTradeStarter ? status.partnerAmounts : status.starterAmounts;
        // Compared element by element with the last mirrored offer; only an unchanged offer lets a
        // lock stand.
        var dealIsSomehowTheSameAsWeHadBefore = partnerAmounts.SequenceEqual(otherPlayerAmounts) &&
                                                partnerItems.SequenceEqual(otherPlayerItems);

        var myState = iAmTradeStarter ? status.starterStatus : status.partnerStatus;
        var partnersState = iAmTradeStarter ? status.partnerStatus : status.starterStatus;

        // If the server no longer has the local items locked while this side still counts as
        // ready, the ready state is dropped silently, with showInfo false.
        if (myState != TraderState.ItemsLocked && isMyTradeSide && myTradeIsReady)
        {
            Unlock(myItems, myAmounts, false);
        }

        if (partnersState == TraderState.ItemsLocked && dealIsSomehowTheSameAsWeHadBefore)
        {
            SetReady();
            tradeReady = true;
            // In both locked branches the offers matched, so dealChanged comes out false and
            // allowAddRemoveSounds stays NONE.
            dealChanged = !dealIsSomehowTheSameAsWeHadBefore;
        }
        else if (myState == TraderState.ItemsLocked && dealIsSomehowTheSameAsWeHadBefore)
        {
            // We are frozen but the deal was basically undone
            tradeReady = true;
            dealChanged = !dealIsSomehowTheSameAsWeHadBefore;

        }
        else
        {
            // we are not frozen to teh slots or that displayed items got changed
            // so let's update slot items
            if (!isWorldTrade || !isKeyTradeSide)
            {
                // Plain mirror: slot i shows partner entry i, and the free index ends one past the
                // last filled entry.
                for (int i = 0; i < numberOfButtons; i++)
                {
                    otherPlayerItems[i] = partnerItems[i];
                    otherPlayerAmounts[i] = partnerAmounts[i];

                    if (partnerItems[i] != PlayerData.InventoryKey.GetNoneBlockKey())
                    {
                        // set active empty button, so next item will be placed there
                        emptySlotButtonIndex = i + 1;
                        inventoryRef.AdjustSlot(itemSlots[i], partnerItems[i], partnerAmounts[i]);
                    }
                    else
                    {
                        SetupEmptySlotButton(itemSlots[i]);
                    }

                }//for(int i = 0; i < numberOfButtons; i++)
            }
            else
            {
                // Offset mirror for the key side: partner entry i-1 appears in slot i, so slot 0
                // keeps the key and the last partner entry is not copied. For example, a partner
                // offer of A, B, none, none puts A in slot 1 and B in slot 2, and leaves
                // emptySlotButtonIndex at 3.
                for (int i = 1; i < numberOfButtons; i++)//this time 1 position offset due to key at 0
                {
                    otherPlayerItems[i - 1] = partnerItems[i - 1];
                    otherPlayerAmounts[i - 1] = partnerAmounts[i - 1];

                    if (partnerItems[i - 1] != PlayerData.InventoryKey.GetNoneBlockKey())
                    {
                        // set active empty button, so next item will be placed there
                        emptySlotButtonIndex = i + 1;
                        inventoryRef.AdjustSlot(itemSlots[i], partnerItems[i - 1], partnerAmounts[i - 1]);
                    }
                    else if (i != 0)
                    {
                        SetupEmptySlotButton(itemSlots[i]);
                    }
                }
            }

            // On the partner instance this unlocks a ready deal with a warning; on the local
            // instance it also sends the local offer again.
            dealChanged = ItemsChanged();
            TradeConfirmationUI.TradeItemsWereChanged();
        }

        return tradeReady;
    }

    /// <summary>
    /// Each problematic key marks every slot of this side's array holding it with the error icon
    /// and the error slot sprite.
    /// </summary>
    internal void SetItemsAsProblematic(List<PlayerData.InventoryKey> problematicItems)
    {
        var items = isMyTradeSide ? myItems : otherPlayerItems;

        for (int i = 0; i < problematicItems.Count; i++)
        {
            for (int j = 0; j < items.Length; j++)
            {
                if (items[j] == problematicItems[i])
                {
                    tradeLockedSymbols[j].gameObject.SetActive(true);
                    tradeLockedSymbols[j].sprite = ControllerHelper.uiSpriteStorage.GetMiscSprite(UISpriteStorage.MiscSprites.TradeIconError);
                    itemButtons[j].GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetTradeStatusSlotSprite(false);
                }
            }
        }
    }

    /// <summary>
    /// Redraws the slot as empty and sets its hint text; whether the hint shows is left to
    /// SetActiveEmptySlot.
    /// </summary>
    private void SetupEmptySlotButton(RectTransform slotButton)
    {
        inventoryRef.AdjustScaleSlot(slotButton);
        slotButton.Find("TapToAddText").GetComponent<TextMeshProUGUI>().text = tapToAddText;
    }

    private void SetupKeySlot(RectTransform slotButton)
    {
        inventoryRef.AdjustKeySlot(slotButton);
    }

    /// <summary>
    /// Shows the hint on the next free slot only, so exactly one local slot invites a tap until all
    /// are filled.
    /// </summary>
    private void SetActiveEmptySlot()
    {
        if (!isMyTradeSide)
        {
            return;
        }
        for (int i = 0; i < numberOfButtons; i++)
        {
            if (i == emptySlotButtonIndex)
            {
                itemSlots[i].Find("TapToAddText").GetComponent<TextMeshProUGUI>().gameObject.SetActive(true);
            }
            else
            {
                itemSlots[i].Find("TapToAddText").GetComponent<TextMeshProUGUI>().gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Checks run in this order. A key slot on the key side shows ownership info. With an inventory
    /// item selected, an empty or matching slot starts waiting for it. Otherwise an empty slot
    /// toggles the selection border, and a filled slot opens the amount slider or returns its
    /// single item.
    /// </summary>
    private void TradeSlotClicked(int slotNumber)
    {
        if (isWorldTrade && isKeyTradeSide)
        {
            if (myItems[slotNumber].blockType == World.BlockType.WorldKey && slotNumber == keyIndex)
            {
                inventoryRef.showoverControl.ShowItemInfoShowOver(itemSlots[slotNumber].transform.position, myItems[slotNumber], 
                    TextManager.GetText("Ownership of ") + ControllerHelper.worldController.world.worldName);
                return;
            }
        }

        // currently dragging an item?
        if (inventoryRef.GetCurrentSelection() != PlayerData.InventoryKey.GetNoneBlockKey())
        {
            // A new item always goes into the first free slot, not the clicked one, which keeps
            // filled slots packed from 0.
            if (myItems[slotNumber] == PlayerData.InventoryKey.GetNoneBlockKey())
            {
                inventoryRef.WaitForItem(itemSlots[emptySlotButtonIndex], emptySlotButtonIndex, true);
                inventoryRef.CheckItemForTrading(inventoryRef.GetCurrentSelection());
                return;
            }
            else if (myItems[slotNumber] == inventoryRef.GetCurrentSelection())
            {
                inventoryRef.WaitForItem(itemSlots[slotNumber], emptySlotButtonIndex, true);
                inventoryRef.CheckItemForTrading(inventoryRef.GetCurrentSelection());
                return;
            }
        }

        // did we select an empty slot button?
        if (myItems[slotNumber] == PlayerData.InventoryKey.GetNoneBlockKey())
        {
            // Works as a toggle: while the border is hidden, waiting starts at the first free slot
            // and the border moves there; a second click stops waiting and hides it.
            bool activeSelf = selectionBorder.gameObject.activeSelf;

            inventoryRef.WaitForItem(itemSlots[emptySlotButtonIndex], emptySlotButtonIndex, !activeSelf);
            selectionBorder.gameObject.SetActive(!activeSelf);
            if (!activeSelf)
            {
                selectionBorder.localPosition = itemSlots[emptySlotButtonIndex].localPosition;
            }
        }
        else if (myItems[slotNumber] != PlayerData.InventoryKey.GetNoneBlockKey())
        {

            // inventoryCount is read once here; the slider callback below works from this value
            // even if it runs later.
            PlayerData.InventoryKey ik = myItems[slotNumber];
            short inventoryCount = StaticPlayer.playerData.GetCount(ik);
            Transform currentSlot = inventoryRef.GetTransformWithInventoryKey(ik);

            // The slider opens when the slot or the inventory holds more than one of the key; a
            // lone item goes straight back to the inventory.
            if (myAmounts[slotNumber] > 1 || inventoryCount > 1)
            {
                // A pending inventory selection is dropped, so the slider's result applies to this
                // trade slot.
                if (inventoryRef.GetCurrentSelection() != PlayerData.InventoryKey.GetNoneBlockKey())
                {
                    // override with trade slot
                    inventoryRef.ResetInventorySelection();
                    inventoryRef.GlowTradeSlot(ik, itemSlots[slotNumber]);
                }

                // amount is the total to keep in the slot, and the inventory text shows the count
                // minus that total. With 5 in the slot, choosing 5 just closes the slider,
                // choosing 0 returns all 5 through TakeItemsFromSlot, and choosing 3 sets the slot
                // to 3 and shows the count minus 3.
                System.Action<PlayerData.InventoryKey, short> take = (key, amount)=>
                {
                    //we need to take amount away from this key
                    int changedAmount = myAmounts[slotNumber] - amount;
                    if (changedAmount == 0)
                    {
                        ControllerHelper.rootUI.OnOrOffMenu(typeof(SliderUI));//closes slider UI
                        inventoryRef.SetAmountTextForInventoryAndBelt(currentSlot, myItems[slotNumber], inventoryCount - amount, true);
                    }
                    else if (changedAmount == myAmounts[slotNumber])//means that we're actually taking all of it back
                    {
                        TakeItemsFromSlot(slotNumber);// This method also handles total item amount on key
                        inventoryRef.SetAmountTextForInventoryAndBelt(currentSlot, myItems[slotNumber], inventoryCount, true);
                    }
                    else
                    {
                        // Passing false whenever the key already sits in a slot keeps the free
                        // index where it is, since this only resizes that slot.
                        bool shouldIncrementEmptySlot = false;
                        for (int i = 0; i < numberOfButtons; i++)
                        {

                            if (myItems[i] == ik)
                            {
                                shouldIncrementEmptySlot = true;
                            }
                        }
                        SetSlotItems(slotNumber, ik, amount, !shouldIncrementEmptySlot);
                        inventoryRef.AdjustSlot(itemSlots[slotNumber], key, amount);
                        inventoryRef.SetAmountTextForInventoryAndBelt(currentSlot, myItems[slotNumber], inventoryCount - amount, true);
                    }

                    inventoryRef.ClearTradeItemSelection();
                };

                //we need to offer to take away all of that inventory key
                var key = ik;
                short inventoryAmount = inventoryCount;
                World.BlockType blockType = ik.blockType;
                ItemActionVerb verb = ItemActionVerb.Trade;
                System.Action<PlayerData.InventoryKey, short> onSave = take;
                System.Action onCancel = () =>
                { inventoryRef.ClearTradeItemSelection(); };
                // The current slot total is handed to the slider alongside the owned total.
                short slotAmount = (short)myAmounts[slotNumber];

                SliderUI.SetSliderForTrade(key, inventoryAmount, blockType, verb, onSave, onCancel, null, slotAmount);
                ControllerHelper.rootUI.OnOrOffMenu(typeof(SliderUI));
            }
            else
            {
                // Only one item, put back
                inventoryRef.ClearTradeItemSelection();
                TakeItemsFromSlot(slotNumber);
                inventoryRef.SetAmountTextForInventoryAndBelt(currentSlot, ik, inventoryCount, true);
            }
        }
    }

    /// <summary>
    /// Removes the item in slotNumber and keeps filled slots packed. With A, B and C in slots 0 to
    /// 2 and emptySlotButtonIndex at 3, removing slot 0 copies B into slot 0 and C into slot 1,
    /// then clears slot 2 and leaves the free index at 2. Afterwards both ready flags are dropped
    /// and the new offer is sent through ItemsChanged.
    /// </summary>
    private void TakeItemsFromSlot(int slotNumber)
    {
        // False only for slot 3 when it is not the last filled slot. In every other case the shift
        // loop runs, and it does nothing when the removed slot is already the last filled one.
        bool lastButtonWasClicked = slotNumber != 3 || slotNumber == (emptySlotButtonIndex - 1);

        if (lastButtonWasClicked)
        {
            // take items over
            for (int i = slotNumber; i < (emptySlotButtonIndex - 1); i++)
            {
                // Each step pulls the next slot down; slotNumber then points at the last filled
                // slot, which is the one cleared below.
                myItems[i] = myItems[i + 1];
                myAmounts[i] = myAmounts[i + 1];
                inventoryRef.AdjustSlot(itemSlots[i], myItems[i], myAmounts[i]);
                slotNumber = (emptySlotButtonIndex - 1);
            }
        }

        myItems[slotNumber] = PlayerData.InventoryKey.GetNoneBlockKey();
        myAmounts[slotNumber] = 0;

        // delete slot button
        itemButtons[slotNumber].GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.inventorySlotBGs[0];
        SetupEmptySlotButton(itemSlots[slotNumber]);

        // update active slot button
        emptySlotButtonIndex--;
        // Redraws the hint on the new first free slot.
        SetActiveEmptySlot();

        // deactivate selection
        selectionBorder.gameObject.SetActive(false);

        // make sure to unlock acceptance for this client
        Unlock(myItems, myAmounts);

        // make sure to unlock acceptance for other client
        Unlock(otherPlayerItems, otherPlayerAmounts);

        // send update via serverless connection
        bool changed = ItemsChanged(true);

        // The two Unlock calls above have already cleared both ready flags, so ItemsChanged finds
        // no ready state and the take sound plays.
        if (!changed)
        {
            ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.TradeTakeItemFromSlot);
        }
    }

    /// <summary>
    /// A local change marks the local side not ready and sends the offer; a remote change only
    /// marks the partner side not ready.
    /// </summary>
    public static void ItemsChangedStatic(bool local)
    {
        if (local)
        {
            myItemsHaveChanged = true;
            myTradeIsReady = false;

            // With the world key in local slot 0, the offer is sent shifted left by one without
            // the key. For example, key, A, B, none goes out as A, B, none, none.
            if (isWorldTrade && myItems[keyIndex].blockType == World.BlockType.WorldKey)
            {
                //key trade on local side. MEans we modify items while this is our key, it shows what partner can take from us
                //we adjust their item slot by sending 1 less item
                PlayerData.InventoryKey[] adjustedPartnerItems = new PlayerData.InventoryKey[myItems.Length];
                int[] adjustedPartnerAmounts = new int[myAmounts.Length];
                for (int i = 0; i < numberOfButtons - 1; i++)
                {
                    adjustedPartnerItems[i] = myItems[i + 1];
                    adjustedPartnerAmounts[i] = myAmounts[i + 1];
                }
                adjustedPartnerItems[numberOfButtons - 1] = PlayerData.InventoryKey.GetNoneBlockKey();
                adjustedPartnerAmounts[numberOfButtons - 1] = 0;
                OutgoingMessages.UpdateMyTradeItems(adjustedPartnerItems, adjustedPartnerAmounts);
            }
            else
            {
                OutgoingMessages.UpdateMyTradeItems(myItems, myAmounts);
            }
        }
        else
        {
            otherPlayerItemsHaveChanged = true;
            partnerTradeIsReady = false;
        }
    }

    /// <summary>
    /// Only the local side reacts, and only the first slot holding the key is emptied.
    /// </summary>
    public void ItemsDroppedOrTrashed(PlayerData.InventoryKey ik)
    {
        if (isMyTradeSide)
        {
            for (int i = 0; i < numberOfButtons; i++)
            {
                if (myItems[i] == ik)
                {
                    TakeItemsFromSlot(i);
                    break;
                }
            }
        }
    }

    //returns if a potentially dangerous trade item was changed. 
    public bool Unlock(PlayerData.InventoryKey[] items, int[] amounts, bool showInfo = true, bool changedByMe = false)
    {
        // Becomes true only when a ready flag was set and showInfo is on. In that case the accept
        // button comes back and the deal-changed popup shows; the warning sound is skipped for the
        // local player's own edits.
        bool changed = false;

        // if state is a ready state, unlock again
        if (myTradeIsReady || partnerTradeIsReady) 
        {
            if (showInfo)
            {
                if (!changedByMe)
                {
                    //"Trade is no longer safe in case we're getting a trade status early confirmation but the other has already changed
                    //their deal and hasn't issues the UpdateItems call yet. Otherwise  that sound would play with every update as the icon got removed"
                    ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.TradeWarning);
                }
                inventoryRef.EnableTradeAcceptButton(true);
                InfoPopupUI.SetupInfoPopup(TextManager.GetText("The deal has changed"), TextManager.GetText("press accept again to confirm the trade"));
                InfoPopupUI.ForceShowMenu();

                if (isMyTradeSide)
                {
                    statusText.text = TextManager.GetText("Deal changed, confirm new deal with ") + acceptText + ".";
                }

                changed = true;
            }
        }

        // The arrays are compared by reference, so only the array belonging to this instance's
        // side is redrawn. For example, TakeItemsFromSlot's Unlock with the partner arrays on the
        // local instance only clears the flags.
        if ((items == myItems && isMyTradeSide) || (items == otherPlayerItems && !isMyTradeSide))
        {
            // The offset branch below is taken only by the partner-side instance on the key side
            // of a world trade.
            if (!isWorldTrade || !isKeyTradeSide || isMyTradeSide)//in world trade the keyItem should always be displayed for opponent, rest gets changed though, hence isMyTrade
            {
                for (int i = 0; i < numberOfButtons; i++)
                {
                    tradeLockedSymbols[i].gameObject.SetActive(false);

                    if (items[i] == PlayerData.InventoryKey.GetNoneBlockKey())
                    {
                        SetupEmptySlotButton(itemSlots[i]);
                    }
                    else
                    {
                        inventoryRef.AdjustSlot(itemSlots[i], items[i], amounts[i]);
                    }
                }
            }
            else//trading the world key. World key should always be on left in own list, key never to be changed until trade is finished and world is taken away
            {
                // Slot 0 keeps its key drawing and only loses its lock icon; entry i-1 of the
                // array is drawn in slot i, so the last entry is not shown.
                tradeLockedSymbols[keyIndex].gameObject.SetActive(false);
                for (int i = 1; i < numberOfButtons; i++)//this time 1 position offset due to key at 0
                {
                    tradeLockedSymbols[i].gameObject.SetActive(false);

                    if (items[i - 1] == PlayerData.InventoryKey.GetNoneBlockKey())
                    {
                        if (i != keyIndex)
                        {
                            SetupEmptySlotButton(itemSlots[i]);
                        }
                    }
                    else
                    {
                        inventoryRef.AdjustSlot(itemSlots[i], items[i - 1], amounts[i - 1]);
                    }
                }
            }
        }//if (items == myItems && isMyTradeSide || items == otherPlayerItems && !isMyTradeSide)

        // Both flags end cleared even when showInfo is false or nothing was redrawn.
        myTradeIsReady = false;
        partnerTradeIsReady = false;

        return changed;
    }

    /// <summary>
    /// On the local side a ready deal is unlocked with changedByMe passed through, so the local
    /// player's own edits skip the warning sound. On the partner side Unlock always runs with the
    /// warning. ItemsChangedStatic then records the change, and the local side sends its offer. The
    /// result tells whether a ready deal was unlocked.
    /// </summary>
    private bool ItemsChanged(bool changedByMe = false)
    {
        bool dealChanged = false;
        if (isMyTradeSide)
        {
            // if state is a ready state, unlock again
            if (myTradeIsReady)
            {
                dealChanged = Unlock(myItems, myAmounts, true, changedByMe);
            }
        }
        else
        {
            //unlocking at this point is slightly useless, but if partner had put an item at the edge of the safe zone our side will revert back until
            //we get their base status packet of tradeIsReady = false which also triggers the changedInfo call, but this wastes some battery power
            dealChanged = Unlock(otherPlayerItems, otherPlayerAmounts);
        }
        // The side flag picks the branch: true sends the local offer, false only resets the
        // partner's ready state.
        ItemsChangedStatic(isMyTradeSide);
        return dealChanged;
    }

    /// <summary>
    /// Shows info for the tapped partner slot. On the key side slot 0 describes the world key, and
    /// slot i describes partner entry i-1, matching the offset drawing.
    /// </summary>
    private void PartnerSlotClicked(RectTransform itemSlot, int slotIndex)
    {
        if (isWorldTrade && isKeyTradeSide)
        {
            //we're mirroring the opponents inventory. Hence slot 0 always showing the world key
            if (slotIndex == keyIndex)
            {
                inventoryRef.showoverControl.ShowItemInfoShowOver(itemSlots[slotIndex].transform.position, 
                    new PlayerData.InventoryKey(World.BlockType.WorldKey, PlayerData.InventoryItemType.Block), 
                    TextManager.GetText("Ownership of ") + ControllerHelper.worldController.world.worldName);
                return;
            }
            else
            {
                inventoryRef.showoverControl.ShowItemInfoShowOver(itemSlot.transform.position, otherPlayerItems[slotIndex - 1],
                    "Cmpl: " + ConfigData.GetBlockComplexity(otherPlayerItems[slotIndex - 1].blockType));
            }
        }
        else
        {
            inventoryRef.showoverControl.ShowItemInfoShowOver(itemSlot.transform.position, otherPlayerItems[slotIndex],
                "Cmpl: " + ConfigData.GetBlockComplexity(otherPlayerItems[slotIndex].blockType));
        }
    }

    /// <summary>
    /// Each instance clears only its own side's changed flag, on the frame after ItemsChangedStatic
    /// raised it.
    /// </summary>
    private void Update()
    {
        if (isMyTradeSide)
        {
            if (myItemsHaveChanged)
            {
                myItemsHaveChanged = false;
            }
        }

        if (!isMyTradeSide)
        {
            if (otherPlayerItemsHaveChanged)
            {
                otherPlayerItemsHaveChanged = false;
            }
        }
    }

    /// <summary>
    /// Forwards to the shared InventoryControl, so Setup must have run on some instance first.
    /// </summary>
    public static void RemoteTradeItemsChanged(TradeStatus tradeStatus)
    {
        inventoryRef.RemoteTradeItemsChanged(tradeStatus);
    }

    internal static void HandleIllegalTradeState(string starterId, string partnerId, AfterTradeIllegalState state, List<PlayerData.InventoryKey> problematicItemsForStarter, List<PlayerData.InventoryKey> problematicItemsForPartner)
    {
        inventoryRef.HandleIllegalTradeState(starterId, partnerId, state, problematicItemsForStarter, problematicItemsForPartner);
    }

    /// <summary>
    /// The local myItems and myAmounts hide the static fields and hold what the local player
    /// receives, while partnerItems holds what the local player gave away. All given items are
    /// removed before any received items are added.
    /// </summary>
    public static void UpdateInventoryAfterTrade(TradeStatus status)
    {
        bool iAmTradeStarter = status.tradeStarterId == StaticPlayer.playerData.playerId;

        PlayerData.InventoryKey[] myItems = iAmTradeStarter ? status.partnerItems : status.starterItems;
        int[] myAmounts = iAmTradeStarter ? status.partnerAmounts : status.starterAmounts;
        PlayerData.InventoryKey[] partnerItems = !iAmTradeStarter ? status.partnerItems : status.starterItems;
        int[] partnerAmounts = !iAmTradeStarter ? status.partnerAmounts : status.starterAmounts;

        // remove traded items from own inventory
        for (int i = 0; i < partnerItems.Length; i++)
        {
            // Entries whose block type is Null are skipped; the rest are removed in the offered
            // amounts.
            if (partnerItems[i].blockType != World.BlockType.Null)
            {
                StaticPlayer.playerData.RemoveItemsFromInventory(partnerItems[i], (short)partnerAmounts[i]);

                // Once none of the given key are left, a worn wearable is swapped for the default,
                // and a weapon that the same wear check reports is replaced by None.
                if (StaticPlayer.playerData.GetCount(partnerItems[i]) < 1)
                {
                    if (partnerItems[i].itemType == PlayerData.InventoryItemType.WearableItem)
                    {
                        var currentActiveWearable = StaticPlayer.playerData.DoPlayerWearWearable(partnerItems[i].blockType);
                        if (currentActiveWearable)
                        {
                            // the worn item is gone, so put the default wearable back on
                            ControllerHelper.worldController.player.ChangeWearableToDefault(partnerItems[i].blockType, true);
                        }
                    }
                    else if (partnerItems[i].itemType == PlayerData.InventoryItemType.Weapon)
                    {
                        var currentWeapon = StaticPlayer.playerData.DoPlayerWearWearable(partnerItems[i].blockType);
                        if (currentWeapon)
                        {
                            // the held weapon is gone, so clear it
                            ControllerHelper.worldController.player.ChangeWeapon(World.BlockType.None);
                        }
                    }

                }

            }
        }

        // add trade items to own inventory
        for (int i = 0; i < myItems.Length; i++)
        {
            // Received entries are added in their offered amounts, with the same Null check.
            if (myItems[i].blockType != World.BlockType.Null)
            {
                StaticPlayer.playerData.AddItemToInventory(myItems[i], (short)myAmounts[i]);
            }
        }
    }
}
