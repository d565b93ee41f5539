/*
 * Drives the bottom inventory drawer. It builds a scrolling grid of item slots sized to the screen
 * and keeps those slots in step with player data through listeners. Taps, double taps and
 * tap-and-holds become selection, equip, trash, drop, info, storage and trade actions. Dragging or
 * tapping the drawer button moves the drawer between positions kept in drawerStateLocalPos; after
 * a move, CheckElementPositions snaps it to a state, fades HUD buttons, pushes the chat drawer
 * clear and sets the camera offset. The same drawer hosts a four-slot trade overlay that is filled
 * by tapping inventory items while a trade slot waits. FindComponents must run before Setup, and
 * slot indices point into the cached item arrays, so those arrays are refreshed before slots are
 * rebuilt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static BaseMenuUI;

public class InventoryControl : UIDrawer
{
    /// <summary>
    /// Belt instance made in Setup from the resolution-specific prefab; it sits next to the draw
    /// button and is toggled together with the drawer.
    /// </summary>
    private BeltControl beltControl;
    /// <summary>
    /// Item info bubble fetched in FindComponents; it is hidden whenever a drag, a hold or a drawer
    /// tap begins.
    /// </summary>
    [NonSerialized, HideInInspector]
    public ShowOverUI showoverControl;

    private Transform inventoryTransform;
    private Image inventoryBG;
    private ScrollRect inventoryScroll;
    /// <summary>
    /// Content object of the scroll view. Every slot is parented here, and
    /// UpdateInventoryContainerSize sets its height so the scroll range matches the number of rows.
    /// </summary>
    private RectTransform cloneableInventorySlotParent;

    private GridLayoutGroup inventoryGridLayoutGroup;
    /// <summary>
    /// True while the full-inventory fade value passed to SetFullInventoryAlpha is above zero; it
    /// is only updated when no trade is open and the chat is not fading.
    /// </summary>
    public bool isFading { get; private set; }
    /// <summary>
    /// The trade overlay and its two sides, own items and partner items, both bound to this control
    /// in FindComponents.
    /// </summary>
    private RectTransform tradeOverlay;
    private TradeOverlayUI ownTradeItems;
    private TradeOverlayUI partnerTradeItems;

    private Button tradeAcceptButton;
    private Button tradeCancelButton;

    /// <summary>
    /// Number of grid columns, computed once in Setup from 90% of the screen width; it is also used
    /// to count rows when sizing the content and the drag limit.
    /// </summary>
    private int slotsPerRow;
    private int slotSizeInPixels;
    /// <summary>
    /// Fraction of the background height left around the scroll view; 0.06 after Setup. Scroll
    /// heights use half of it, a factor of 0.97, and CalculateYLimit turns it into a buffer of 1 /
    /// 0.06 * 2, about 33.3.
    /// </summary>
    private float magicInventoryViewportOffset;

    /// <summary>
    /// Local Y of the belt and draw button in their shown places, captured in Setup so
    /// TweenBeltAndButton can slide them back there.
    /// </summary>
    private float beltShownY;
    private float buttonShownY;

    /// <summary>
    /// One-shot flag. MoveByFullScreen sets it so the next FadeOrShowButtons call passes a forced
    /// alpha state to the HUD tweens, and that call clears it at its end.
    /// </summary>
    private bool forceButtonAlphaState;

    /// <summary>
    /// Pixel sizes doubled for the scroll view and the background, computed in Setup and reused
    /// when placing the scroll view.
    /// </summary>
    private Vector2 halfHeightInventorySize = Vector2.zero;
    private Vector2 halfHeightInventoryBgSize = Vector2.zero;
    private Vector2 fullHeightInventoryBgSize = Vector2.zero;

    private ChatControl chatRef;
    /// <summary>
    /// Background height read back after Setup has sized it.
    /// </summary>
    [NonSerialized, HideInInspector]
    public int halfInventoryHeightInPixels;

    /// <summary>
    /// Highest Y the drawer may be dragged to; -1 until CalculateYLimit sets it from the row count,
    /// belt height and buffer.
    /// </summary>
    private float maxInventoryY = -1f;
    /// <summary>
    /// Copy of BaseMenuUI.globalScaleFactor taken in Setup. Being static, it lets other code
    /// convert between scaled and screen positions.
    /// </summary>
    public static float inventoryScale { get; private set; }

    /// <summary>
    /// Last show state sent for each HUD button group, so FadeOrShowButtons only starts a tween
    /// when a group changes or when forced.
    /// </summary>
    private bool upperButtonsShown = true;
    private bool lowerTopButtonsShown = true;
    private bool actionButtonsShown = true;

    /// <summary>
    /// Slot pixel size divided by 32 with integer division, e.g. 64 gives 2 and 48 gives 1; native
    /// sprite sizes are multiplied by it.
    /// </summary>
    private int ourBlockSizeMultiplier;

    /// <summary>
    /// Slot transforms in creation order; slot i shows currentInventoryItems[i] while i is below
    /// the item count.
    /// </summary>
    private List<Transform> currentInventorySlots = new List<Transform>();
    /// <summary>
    /// Number of slots the player owns: from player data when the network client runs, otherwise
    /// the number of items held.
    /// </summary>
    private int playerSlotAmount;
    /// <summary>
    /// Child names looked up with Find on each slot; a prefab whose children are named differently
    /// makes those lookups return null.
    /// </summary>
    private readonly string slotName = "Item ";
    private readonly string slotButtonName = "Button";
    private readonly string slotSelectedName = "Selected";
    public readonly string slotAmountTextName = "AmountText";
    private readonly string slotUsageSymbolName = "UsageSymbol";
    public readonly string slotSpriteName = "Sprite";
    public readonly string slotSpriteShadowName = "SpriteShadow";
    /// <summary>
    /// Offset from the prefab's sprite to its shadow sprite, added to each block sprite position so
    /// the shadow keeps that offset after the sprite is moved.
    /// </summary>
    public static Vector3 inventoryShadowOffset = Vector3.zero;

    private GameObject currentInventorySelectionHighlight;
    /// <summary>
    /// One-based number of the selected item slot; 0 means none, so the selected item is
    /// currentInventoryItems[number - 1].
    /// </summary>
    private int currentInventorySelectionNumber;
    /// <summary>
    /// Zero-based item index chosen by a tap-and-hold, read by the trash, drop and info actions and
    /// set back to 0 after each of them.
    /// </summary>
    private int currentTapAndHoldSelectionNumber;
    /// <summary>
    /// Movement threshold passed to every tap-and-hold gesture check made by this control.
    /// </summary>
    const float tapAndHoldMovementThreshold = 75f;

    /// <summary>
    /// Snapshot of the player's items in item-type order, with their counts in a parallel array.
    /// RefreshInventoryCache rebuilds both, so an index is only valid until the next refresh.
    /// </summary>
    private PlayerData.InventoryKey[] currentInventoryItems;
    private short[] currentItemCounts;

    /// <summary>
    /// True for 3 seconds of real time after a tap. A repeat tap on the selected wearable or
    /// consumable inside that window acts on it.
    /// </summary>
    private bool isDoubleClickEnabled;

    private TapAndHoldGesture inventoryPointerGesture;

    /// <summary>
    /// Labels and callbacks for the action popup in matching order: Trash, Drop, Info.
    /// </summary>
    private Action[] actionPopupActions;
    private string[] actionPopupTexts;

    /// <summary>
    /// Storage state: whether the storage menu is open, whether a storage slot waits for an
    /// inventory item, and the callback that receives that item.
    /// </summary>
    private bool storageUIOpen;
    private bool storageWaitingForItem;
    private Action<PlayerData.InventoryKey> storageActionAfterSelection;

    /// <summary>
    /// True while the trade overlay is shown; it changes snapping, drag limits, fading and what a
    /// slot tap does.
    /// </summary>
    private bool tradeOverlayOpen;

    /// <summary>
    /// Trade slot waiting for an inventory item and its index; null and -1 when nothing waits.
    /// </summary>
    private RectTransform slotWaitingForItem;
    /// <summary>
    /// Slot currently pulsing; WaitingTradeSlotGlow stops as soon as this changes or becomes null.
    /// </summary>
    private RectTransform glowingSlot;
    /// <summary>
    /// Guard so only one glow coroutine animates at a time; a newer one waits until it clears.
    /// </summary>
    private bool glowAnimationPlaying;
    private int slotWaitingForItemIndex;

    /// <summary>
    /// Caches child components by path under this object and wraps the root in a drawer element
    /// that tweens its local position along the up axis.
    /// </summary>
    protected override void FindComponents()
    {
        RectTransform inventoryParent = GetComponent<RectTransform>();
        drawerParent = new UIDrawerLayoutElement<Vector3>(inventoryParent, Prime31.ZestKit.ZestKitExtensions.ZKlocalPositionTo, Vector2.up);
        // Every finished drawer tween runs CheckElementPositions, which may start another tween
        // toward a snap state.
        drawerParent.SetOnTweenCompleteCallback(CheckElementPositions);

        // ShowOverUI is switched with OnOrOffMenu before the lookup and again after it, so it is
        // on while its instance is fetched.
        ControllerHelper.rootUI.OnOrOffMenu(typeof(ShowOverUI));
        showoverControl = ControllerHelper.rootUI.GetUIElementOfType<ShowOverUI>();
        ControllerHelper.rootUI.OnOrOffMenu(typeof(ShowOverUI));

        // Paths are relative to the root; the grid layout and the slot parent are the same Content
        // object.
        inventoryTransform = FindComponent<Transform>(inventoryParent, "FullInventory");
        inventoryBG = FindComponent<Image>(inventoryParent, "FullInventory/FullInventoryBG");
        inventoryScroll = FindComponent<ScrollRect>(inventoryParent, "FullInventory/Scroll View");
        cloneableInventorySlotParent = FindComponent<RectTransform>(inventoryParent, "FullInventory/Scroll View/Viewport/Content");
        inventoryGridLayoutGroup = FindComponent<GridLayoutGroup>(inventoryParent, "FullInventory/Scroll View/Viewport/Content");

        tradeOverlay = FindComponent<RectTransform>(inventoryParent, "TradeOverlay");
        GameObject ownTradeItemGO = FindGameObject(inventoryParent, "TradeOverlay/OwnTradeItems");
        GameObject partnerTradeItemGO = FindGameObject(inventoryParent, "TradeOverlay/PartnerTradeItems");
        ownTradeItems = ownTradeItemGO.GetComponent<TradeOverlayUI>();
        partnerTradeItems = partnerTradeItemGO.GetComponent<TradeOverlayUI>();

        // Both sides get this control as owner; the boolean marks which one is the player's own
        // side.
        ownTradeItems.Setup(this, ownTradeItemGO.GetComponent<RectTransform>(), true);
        partnerTradeItems.Setup(this, partnerTradeItemGO.GetComponent<RectTransform>(), false);

        tradeAcceptButton = FindComponent<Button>(inventoryParent, "TradeOverlay/AcceptButton");
        tradeCancelButton = FindComponent<Button>(inventoryParent, "TradeOverlay/CancelButton");


    }

    /// <summary>
    /// The draw button is parented to the drawer root, so it moves with the drawer.
    /// </summary>
    protected override Transform ProvideDrawButtonParent()
    {
        return drawerParent.GetBaseElement().transform;
    }

    public override void SetupMenu()
    {
        base.SetupMenu();
    }

    /// <summary>
    /// Builds the layout for the current screen in dependent steps: park the drawer hidden, size
    /// the grid, create the belt from a temporary slot, size the backgrounds, cache items, create
    /// slots, place the scroll view, then subscribe to data events and set up trade. The belt must
    /// exist before UpdateInventoryContainerSize, which reads its height.
    /// </summary>
    protected override void Setup()
    {
        forceButtonAlphaState = false;

        inventoryScale = BaseMenuUI.globalScaleFactor;
        isFading = false;
        inventoryPointerGesture = ControllerHelper.rootUI.GetTapAndHoldObject();

        RectTransform mRectTransform = drawerParent.GetBaseElement();
        // Parks the drawer at minus half the screen height in scaled units and records that as its
        // hidden state.
        mRectTransform.localPosition = new Vector3(mRectTransform.localPosition.x, (-screenHeight / 2f) / BaseMenuUI.globalScaleFactor, mRectTransform.localPosition.z);
        drawerParent.SetHiddenStateToCurrent();

        float widthModifier = 0.9f;
        float heightModifier = 0.55f;

        // Each size is rounded and then raised to an even number, e.g. a 1080 px wide screen gives
        // 972 px for the grid.
        int widthForInventory = Mathf.RoundToInt(screenWidth * widthModifier);
        MathHelpers.RoundUpToEven(ref widthForInventory);
        int heightForInventory = Mathf.RoundToInt(screenHeight * heightModifier);
        MathHelpers.RoundUpToEven(ref heightForInventory);

        float gapModifier = 1.025f;

        int blockSizeWithThisResolution = GetSizeOfSlotInPixels((int)screenWidth, (int)screenHeight);
        // Integer division, e.g. 64 px slots give a multiplier of 2.
        ourBlockSizeMultiplier = blockSizeWithThisResolution / 32;
        GameObject beltPrefab = ControllerHelper.rootUI.GetBeltPrefab(blockSizeWithThisResolution);
        GameObject slotPrefab = ControllerHelper.rootUI.GetMainSlotPrefab(blockSizeWithThisResolution);
        GameObject itemSlotPrefab = ControllerHelper.rootUI.GetItemSlotPrefab(blockSizeWithThisResolution);
        // Modified copy of the slot prefab handed to the belt as a template; it is destroyed once
        // the belt is set up.
        GameObject tempObject = Instantiate(itemSlotPrefab);
        // Measured on the prefab itself, before any code has moved its children.
        inventoryShadowOffset = itemSlotPrefab.transform.Find(slotSpriteShadowName).localPosition - itemSlotPrefab.transform.Find(slotSpriteName).localPosition;
        RootUI.ModifyItemSlot(tempObject, SlotType.Inventory);
        //Get size for one slot:
        slotSizeInPixels = BaseMenuUI.GetWidthInPixels(itemSlotPrefab.transform.Find(slotButtonName).GetComponent<RectTransform>());

        // Worked example: a 64 px slot gives ceil(64 * 1.025) = 66 px; 972 / 66 floors to 14
        // columns, so widthInPixels is 14 * 66 = 924.
        int slotSizeWithGap = Mathf.CeilToInt(slotSizeInPixels * gapModifier);

        slotsPerRow = Mathf.FloorToInt((float)widthForInventory / (float)slotSizeWithGap);

        int widthInPixels = slotsPerRow * slotSizeWithGap;
        int height = widthInPixels;
        int heightInPixels = Mathf.RoundToInt(heightModifier * screenHeight);

        inventoryGridLayoutGroup.constraintCount = slotsPerRow;
        // The division and the multiplication by globalScaleFactor cancel, so both sizes come out
        // as twice the pixel values.
        halfHeightInventorySize = new Vector2(widthInPixels / BaseMenuUI.globalScaleFactor * BaseMenuUI.globalScaleFactor * 2f, heightInPixels / BaseMenuUI.globalScaleFactor * BaseMenuUI.globalScaleFactor * 2f);
        inventoryScroll.GetComponent<RectTransform>().sizeDelta = halfHeightInventorySize;

        // The background is 2% wider and 12% taller than the grid area.
        halfHeightInventoryBgSize = new Vector2(widthInPixels * 1.02f / BaseMenuUI.globalScaleFactor * BaseMenuUI.globalScaleFactor * 2f, heightInPixels * 1.12f / BaseMenuUI.globalScaleFactor * BaseMenuUI.globalScaleFactor * 2f);

        GameObject beltInstance = Instantiate(beltPrefab);

        // The belt goes right after the draw button in the same parent, so it draws above it and
        // moves with the drawer.
        beltInstance.transform.SetParent(drawButton.GetBaseElement().transform.parent);
        beltInstance.transform.SetSiblingIndex(drawButton.GetBaseElement().transform.GetSiblingIndex() + 1);

        beltControl = beltInstance.GetComponent<BeltControl>();

        int beltHeightInPixels = beltControl.SetupBelt(this, slotPrefab, tempObject);

        beltShownY = beltControl.transform.localPosition.y;
        buttonShownY = drawButton.GetLocalPos().y;

        // The belt is one of the objects the drawer toggles with its visibility.
        drawerParent.SetObjectsToToggle(new string[] { beltInstance.name });

        Destroy(tempObject);

        // Height left below the draw button and belt, doubled. Example: screen 1920, scale 1,
        // button 100, belt 150 gives (1920 - 250) * 2 = 3340.
        int bottomOffsetBelt = (int)(((screenHeight / BaseMenuUI.globalScaleFactor) - drawButton.GetHeight() - beltHeightInPixels) * BaseMenuUI.globalScaleFactor * 2f);

        fullHeightInventoryBgSize = new Vector2(widthInPixels * 1.02f / BaseMenuUI.globalScaleFactor * BaseMenuUI.globalScaleFactor * 2f, bottomOffsetBelt);

        BaseMenuUI.SetScaleAndSize(inventoryBG.rectTransform, fullHeightInventoryBgSize, BaseMenuUI.globalScaleFactor * 2f);

        RefreshInventoryCache();
        SetActionPopupActions();

        if (!ControllerHelper.worldController.isNetworkClientDisabled)
        {
            // With the network client running, the owned slot count comes from player data;
            // offline it equals the number of items held.
            playerSlotAmount = StaticPlayer.playerData.GetCurrentSlotsCount();
        }
        else
        {
            playerSlotAmount = currentInventoryItems.Length;
        }

        // One slot beyond the owned ones becomes the buy-more slot or is hidden.
        int slotsToCreate = playerSlotAmount + 1;

        //Create slots:

        CreateInventorySlot(slotsToCreate, true);

        magicInventoryViewportOffset = 0.06f;

        // Reads playerSlotAmount and slotsPerRow, so both must be set above.
        UpdateInventoryContainerSize();

        inventoryGridLayoutGroup.cellSize = new Vector2(slotSizeInPixels, slotSizeInPixels);
        inventoryTransform.localPosition = new Vector3(0, -beltHeightInPixels, 0);
        // Moves the scroll view down by half of the difference between 94% of the background
        // height and the scroll height, keeping it inside the background.
        inventoryScroll.transform.localPosition -= new Vector3(0, ((halfHeightInventoryBgSize.y * (1f - magicInventoryViewportOffset)) - halfHeightInventorySize.y) / 2f, 0);

        halfInventoryHeightInPixels = BaseMenuUI.GetHeightInPixels(inventoryBG.rectTransform);

        showoverControl.SetupItemInfoShowOver(blockSizeWithThisResolution, BaseMenuUI.globalScaleFactor);
        showoverControl.HideItemInfoShowOver();

        // Each listener added here is removed in OnDestroy.
        StaticPlayer.playerData.AddListenerForInventoryItemAddedOrRemoved(InventoryItemAddedOrRemovedCallback);
        StaticPlayer.playerData.AddListenerForInventoryItemAmountChanged(InventoryItemAmountChanged);
        StaticPlayer.AddListernerForPlayerDataChanged(ForceRefreshInventory);

        StaticPlayer.playerData.AddListenerNewItemSeen(InventoryItemSeenFirstTime);
        StaticPlayer.playerData.AddListenerNewItemHasSeen(InventoryItemHasSeen);

        // The chat may not exist yet; LinkToChat links it whenever it first appears.
        LinkToChat();
        if (chatRef != null) chatRef.AlignDrawButtonToInventory();

        SetupTradeOverlay(blockSizeWithThisResolution);
    }

    internal void LinkToChat()
    {
        // Links only the first time a chat is found; both sides are told about each other.
        ChatControl newChat = UIDrawer.parentUi.GetChatControl();
        if (newChat != null && chatRef == null)
        {
            chatRef = newChat;
            chatRef.LinkToInventory();
        }
    }

    public void InventoryItemSeenFirstTime(PlayerData.InventoryKey ik)
    {
        // The new item changes which slots need the highlight, so the whole grid is refreshed.
        Dictionary<int, short> uu = StaticPlayer.playerData.SeenItemsList();
        ForceRefreshInventory();
    }

    public void InventoryItemHasSeen(PlayerData.InventoryKey ik)
    {
        // Clears the new-item highlight only when the item has a slot.
        Transform slot = FindSlot(ik);

        if (slot != null)
            SetSlotNewImageHighlight(slot, false);
    }

    public void SetSlotNewImageHighlight(Transform slot, bool b)
    {
        if (slot == null)
            return;
        // Relies on each slot having a child named "NewItem".
        Transform newItemTransform = slot.FindChild("NewItem");
        newItemTransform.gameObject.SetActive(b);

    }

    public void StartCreateNewSlots(int amount)
    {
        // Adds slots after a slot purchase, then refreshes highlights and content so the new rows
        // show and scroll.
        CreateInventorySlot(amount, false);
        ForceRefreshInventory();
        UpdateInventoryContainerSize();
    }

    /// <summary>
    /// Appends wantedSlots slots to the grid and wires each one's click, hold and drag handlers.
    /// Slots are only added, never removed here.
    /// </summary>
    private void CreateInventorySlot(int wantedSlots, bool isInit)
    {
        AchievementUtility.InventorySlotsRefreshed();

        int blockSizeWithThisResolution = GetSizeOfSlotInPixels((int)screenWidth, (int)screenHeight);
        GameObject itemSlotPrefab = ControllerHelper.rootUI.GetItemSlotPrefab(blockSizeWithThisResolution);

        if (!ControllerHelper.worldController.isNetworkClientDisabled)
        {
            playerSlotAmount = StaticPlayer.playerData.GetCurrentSlotsCount();
        }
        else
        {
            playerSlotAmount = currentInventoryItems.Length;
        }

        for (int i = 0; i < wantedSlots; i++)
        {
            // Child count before this slot is parented, minus one; the code treats it as the
            // slot's zero-based index. Example: with 5 children the slot gets 4, is named "Item
            // 004", and its click passes 5, matching the one-based selection numbers.
            int buttonNumber = cloneableInventorySlotParent.transform.childCount - 1;
            GameObject itemSlot = Instantiate(itemSlotPrefab);

            RootUI.ModifyItemSlot(itemSlot, SlotType.Inventory);

            itemSlot.transform.SetParent(cloneableInventorySlotParent);
            itemSlot.transform.localScale = Vector3.one;

            itemSlot.name = slotName + buttonNumber.ToString("D3");

            Button itemSlotButton = itemSlot.transform.Find(slotButtonName).GetComponent<Button>();
            // buttonNumber is declared inside the loop, so each lambda keeps its own slot's
            // number.
            itemSlotButton.onClick.AddListener(() => { InventoryItemButtonClicked(buttonNumber+1); });
            // Drags on a slot button are forwarded to the scroll rect so dragging over slots still
            // scrolls.
            AddDragEvents(itemSlotButton.gameObject);

            // Pointer down and up feed the tap-and-hold gesture; the hold handler receives the
            // zero-based number.
            EventTrigger mEventTrigger = itemSlotButton.gameObject.AddComponent<EventTrigger>();

            EventTrigger.Entry onHoldDown = new EventTrigger.Entry();
            onHoldDown.eventID = EventTriggerType.PointerDown;

            EventTrigger.TriggerEvent mTriggerEvent;
            onHoldDown.callback = mTriggerEvent = new EventTrigger.TriggerEvent();
            mTriggerEvent.AddListener((eventData) => { OnHoldClick((PointerEventData)eventData, true, buttonNumber); });
            mEventTrigger.triggers.Add(onHoldDown);

            EventTrigger.Entry onHoldUp = new EventTrigger.Entry();
            onHoldUp.eventID = EventTriggerType.PointerUp;

            onHoldUp.callback = mTriggerEvent = new EventTrigger.TriggerEvent();
            mTriggerEvent.AddListener((eventData) => { OnHoldClick((PointerEventData)eventData, false, buttonNumber); });
            mEventTrigger.triggers.Add(onHoldUp);

            // The instruction handler is added only if an instruction listener exists when the
            // slot is created.
            if (InstructionEventListener.GetInstance() != null) itemSlotButton.onClick.AddListener(() => { CheckInstructionEventOnItemClick(buttonNumber); });

            currentInventorySlots.Add(itemSlot.transform);
            ModifySlot(itemSlot.transform, buttonNumber);

            // The new-item highlight is read from data only during initial creation; slots added
            // later start without it and StartCreateNewSlots refreshes them.
            if (isInit && (i < currentInventoryItems.Length))
            {
                PlayerData.InventoryKey ik = currentInventoryItems[i];

                if (StaticPlayer.playerData.IsItemNew(ik))
                {
                    SetSlotNewImageHighlight(itemSlot.transform, true);
                }
                else
                {
                    SetSlotNewImageHighlight(itemSlot.transform, false);
                }
            }
            else
            {
                SetSlotNewImageHighlight(itemSlot.transform, false);
            }

        }


    }

    private void AddDragEvents(GameObject draggableObject)
    {
        // Without these forwards the slot button would take the drag and the list would not
        // scroll.
        EventTrigger mEventTrigger = draggableObject.AddComponent<EventTrigger>();

        EventTrigger.Entry onBeginDrag = new EventTrigger.Entry();
        EventTrigger.Entry onDrag = new EventTrigger.Entry();
        EventTrigger.Entry onEndDrag = new EventTrigger.Entry();

        onBeginDrag.eventID = EventTriggerType.BeginDrag;
        onDrag.eventID = EventTriggerType.Drag;
        onEndDrag.eventID = EventTriggerType.EndDrag;

        onBeginDrag.callback.AddListener((eventData) => { inventoryScroll.OnBeginDrag((PointerEventData)eventData); });
        onDrag.callback.AddListener((eventData) => { inventoryScroll.OnDrag((PointerEventData)eventData); });
        onEndDrag.callback.AddListener((eventData) => { inventoryScroll.OnEndDrag((PointerEventData)eventData); });

        mEventTrigger.triggers.Add(onBeginDrag);
        mEventTrigger.triggers.Add(onDrag);
        mEventTrigger.triggers.Add(onEndDrag);
    }

    protected override void SetVisibilityStates()
    {
        // Resting position when closed. Example: screen 1920, button local Y -900, scale 1 gives
        // (-1920 - 900) * 0.5 = -1410.
        drawerStateLocalPos[1] = new Vector3(0, (-screenHeight + drawButton.GetLocalPos().y) * 0.5f * 1f / BaseMenuUI.globalScaleFactor, 0);
        // State 0 is one button height below the closed state.
        drawerStateLocalPos[0] = drawerStateLocalPos[1] - new Vector3(0, drawButton.GetHeight(), 0);
        // Quick state: the closed state raised by the belt height, so only the belt shows.
        drawerStateLocalPos[2] = drawerStateLocalPos[1] + new Vector3(0, beltControl.GetBeltHeightInPixels(), 0);

        var gemsButtonTransform = UIDrawer.parentUi.GetGemButtonTransform();
        var friendsButtonTransform = UIDrawer.parentUi.GetFriendsButtonTransform();

        // Full-screen state: top of the screen minus the button height.
        drawerStateLocalPos[6] = new Vector3(0, (screenHeight * 0.5f) / BaseMenuUI.globalScaleFactor - drawButton.GetHeight(), 0);
        // States 4 and 5 sit below the gems and friends HUD buttons; passing them changes which
        // HUD buttons stay visible.
        drawerStateLocalPos[4] = new Vector3(0, ((-screenHeight * 0.5f + gemsButtonTransform.position.y) / BaseMenuUI.globalScaleFactor - BaseMenuUI.GetHeightInPixels(gemsButtonTransform) - drawButton.GetHeight()), 0);
        drawerStateLocalPos[5] = new Vector3(0, ((-screenHeight * 0.5f + friendsButtonTransform.position.y) / BaseMenuUI.globalScaleFactor - BaseMenuUI.GetHeightInPixels(friendsButtonTransform) - drawButton.GetHeight()), 0);
    }

    private void UpdateInventoryContainerSize()
    {

        // Rows include the extra buy-more slot. Example: 30 owned slots, 14 columns: 31 / 14
        // rounds up to 3 rows, so height = 3 * 64 + 3 * spacing.y.
        float lines = Mathf.Ceil((playerSlotAmount + 1) / (float)slotsPerRow);
        float slotsHeight = lines * (slotSizeInPixels);
        float slotsGapHeight = lines * (inventoryGridLayoutGroup.spacing.y);
        float totalHeight = slotsHeight + slotsGapHeight;
        float heightForRect = totalHeight;

        cloneableInventorySlotParent.sizeDelta = new Vector2(cloneableInventorySlotParent.sizeDelta.x, heightForRect);

        CalculateYLimit();
    }

    private void CalculateYLimit()
    {
        // Same row count as the container, plus the scaled belt height and a buffer of 1 / 0.06 *
        // 2, about 33.3.
        float lines = Mathf.Ceil((playerSlotAmount + 1) / (float)slotsPerRow);
        float slotsHeight = lines * (slotSizeInPixels);
        float slotsGapHeight = lines * (inventoryGridLayoutGroup.spacing.y);
        float beltHeight = beltControl.GetBeltHeightInPixels() * BaseMenuUI.globalScaleFactor; // belt height in pixels is scaled according to block size, thus the need for this modifier
        float magicBufferForBigSlotsToWorkBelowDrawButton = 1f / magicInventoryViewportOffset * 2;
        float totalHeight = slotsHeight + beltHeight + slotsGapHeight + magicBufferForBigSlotsToWorkBelowDrawButton;
        maxInventoryY = totalHeight;
    }

    public float GetBeltHeight()
    {
        return beltControl.GetBeltHeightInPixels();
    }

    public float GetMaxInventoryY()
    {
        // Converts the drag limit into a scaled position measured from the screen centre.
        return (-screenHeight * 0.5f + maxInventoryY) / inventoryScale; //used by showover info for the screen scaled position
    }

    /// <summary>
    /// Runs after every drawer tween and drag; reads the resting position and snaps to Hidden,
    /// Quick or FullScreen, or leaves it Free, then updates HUD fades, chat and camera.
    /// </summary>
    public override void CheckElementPositions()
    {
        if (!drawerHiddenByUI)
        {
            // Snapping only happens while idle: no drag, no tween, and the chat not full screen.
            if (!isDragging && drawerParent != null && chatRef.GetVisibilityState() != UIDrawerVisibilityState.FullScreen && !drawerParent.IsTweening())
            {
                // Half the belt height is the tolerance around the snap points.
                float modifyQuickStateUpper = beltControl.GetBeltHeightInPixels() * 0.5f;

                // Below the closed state plus half a belt the drawer closes, unless a trade is
                // open.
                if ((drawerParent.GetLocalPos().y < (drawerStateLocalPos[1].y + modifyQuickStateUpper)) && drawerVisibilityState != UIDrawerVisibilityState.Hidden && !tradeOverlayOpen)
                {
                    if (chatRef.GetVisibilityState() != UIDrawerVisibilityState.FullScreen)
                    {
                        drawerParent.Hide(false);
                        drawerVisibilityState = UIDrawerVisibilityState.Hidden;
                    }
                }
                else if (drawerParent.GetLocalPos().y > drawerStateLocalPos[5].y &&
                    drawerVisibilityState != UIDrawerVisibilityState.FullScreen && !tradeOverlayOpen)
                {
                    // Above the friends-button state the drawer goes full screen, maximises the
                    // scroll view and fully hides the chat.
                    drawerParent.TweenTo(drawerStateLocalPos[6], true, false);
                    drawerVisibilityState = UIDrawerVisibilityState.FullScreen;
                    SetMaxScrollViewHeight();
                    chatRef.FullHide();
                }
                else if ((drawerParent.GetLocalPos().y > drawerStateLocalPos[2].y - modifyQuickStateUpper) && drawerVisibilityState != UIDrawerVisibilityState.Quick)
                {
                    // Snaps to Quick only inside a band around the quick state. Example: belt 160,
                    // quick Y -400: from -480 up to -400 + 80 * 1.25 = -300; above that it stays
                    // where it was released.
                    float upperLimit = (drawerStateLocalPos[2].y + modifyQuickStateUpper * 1.25f);

                    if (drawerParent.GetLocalPos().y < upperLimit) //Can't be more than base pos
                    {
                        drawerParent.TweenTo(drawerStateLocalPos[2], true, false);
                        drawerVisibilityState = UIDrawerVisibilityState.Quick;
                    }
                }
                // With a trade open the drawer cannot rest in a state ordered below Quick.
                if (drawerVisibilityState < UIDrawerVisibilityState.Quick && tradeOverlayOpen)
                {
                    drawerParent.TweenTo(drawerStateLocalPos[2], true, false);
                    drawerVisibilityState = UIDrawerVisibilityState.Quick;
                }
            }

            SetButtonArrow();

            // Outside full screen, a chat whose state is Hidden is still told to hide with
            // animation.
            if (drawerVisibilityState != UIDrawerVisibilityState.FullScreen && chatRef.GetVisibilityState() == UIDrawerVisibilityState.Hidden)
            {
                chatRef.HideWithAnimationIfVisible();
            }

            if (drawerVisibilityState == UIDrawerVisibilityState.Quick)
            {
                // In the quick state the chat is pushed clear of the drawer top.
                UpdateDrawerGap();
            }

            DoTweenBasedOnInventoryDrawerPos();
        }

        // While the storage menu is open this also runs when the drawer is hidden by UI.
        if (!drawerHiddenByUI || storageUIOpen)
        {
            if (storageUIOpen)
            {
                SetMaxScrollViewHeight();
                // Extends the content by the belt height so the belt area becomes part of the
                // scroll range.
                cloneableInventorySlotParent.sizeDelta = new Vector2(cloneableInventorySlotParent.sizeDelta.x, maxInventoryY + beltControl.GetBeltHeightInPixels()); // Moves the limit upper to fit the belt to part of the scroll region
            }

            // Camera Y offset follows the lerp value between the limits 2.30 and -2.30.
            ControllerHelper.jalvovikCamera.SetCameraOffsetY(GetDrawerYLerpValue(), 2.30f, -2.30f);
        }
    }

    private void UpdateDrawerGap(bool movingDown = false)
    {
        
        // Compares the chat's bottom, its position minus its menu offsets, with the inventory top
        // plus the scaled gap; the chat is only pushed while moving up and when it allows gap
        // updates.
        if ((chatRef.GetDrawerParent().GetPos().y - chatRef.GetMenuPositionOffsets() * ChatControl.chatScale) < (drawerParent.GetPos().y + drawerGap * inventoryScale) && !movingDown && chatRef.IsGapUpdateAllowed())
        {
            ((ChatDrawerMainElement)chatRef.GetDrawerParent()).Move(new Vector3(chatRef.GetDrawerParent().GetPos().x,
                drawerParent.GetPos().y + chatRef.GetMenuPositionOffsets() * ChatControl.chatScale + drawerGap * inventoryScale, 0));
            // A chat moved this way becomes Free rather than snapped.
            chatRef.SetDrawerVisibilityState(UIDrawerVisibilityState.Free);
        }

        ControllerHelper.jalvovikCamera.SetCameraOffsetY(GetDrawerYLerpValue(), 2.30f, -2.30f);

    }

    public float GetMenuPositionOffsets()
    {
        // Zero without a trade; with the overlay open, its height is added so position checks use
        // the top of the overlay.
        float menuOffsets = 0;

        if (tradeOverlayOpen)
        {
            menuOffsets += (tradeOverlay.localPosition.y / inventoryScale) + (ownTradeItems.GetElementHeight() * ownTradeItems.GetBGScale());
        }


        return menuOffsets * ownTradeItems.transform.localScale.y;
    }

    public override void HideWithAnimationIfVisible(bool instant = false)
    {
        // The instant path tweens straight to the closed state; both paths record Hidden.
        if (instant)
        {
            drawerParent.TweenTo(drawerStateLocalPos[1], false, true);
        }
        else
        {
            drawerParent.Hide(false);
        }
        drawerVisibilityState = UIDrawerVisibilityState.Hidden;
    }

    public override void MoveByFullScreen(bool show)
    {
        // Makes the next HUD fade push its state even if unchanged.
        forceButtonAlphaState = true;

        base.MoveByFullScreen(show);

        if (tradeOverlayOpen)
        {
            // An open trade forces at least the quick state.
            if (drawerVisibilityState < UIDrawerVisibilityState.Quick)
            {
                drawerParent.TweenTo(drawerStateLocalPos[2], true, true);
                drawerVisibilityState = UIDrawerVisibilityState.Quick;
            }

            // The trade survives only while the topmost menu is one of those listed; any other
            // topmost menu cancels it, otherwise the overlay follows the show flag.
            System.Type topMostMenu = ControllerHelper.rootUI.GetTopMostMenuItem();

            if (topMostMenu != typeof(GameplayUI) && topMostMenu != typeof(SliderUI) && topMostMenu != typeof(ItemInfoUI) && topMostMenu != typeof(TradeConfirmationUI)
                && topMostMenu != typeof(PopupUI))
            {
                TradeUIUtility.CancelTrade();
            }
            else
            {
                tradeOverlay.gameObject.SetActive(show);
            }
            
        }
        else if (storageUIOpen && !show && ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(ItemStorageUI))
        {
            // Closing while storage is topmost moves the drawer to state 7.
            drawerParent.TweenTo(drawerStateLocalPos[7], false, false);
        }
    }

    public override void FullHide()
    {
        base.FullHide();
    }

    public void SavePosition()
    {
        // When hidden by UI, the position saved before hiding is stored instead of the current
        // one.
        if (drawerHiddenByUI)
        {
            ConfigData.inventoryDrawerPosition = (int)drawerStateSavedLocalPos.y;
        }
        else
        {
            ConfigData.inventoryDrawerPosition = (int)drawerParent.GetLocalPos().y;
        }

        PlayerPrefs.SetInt(ConfigData.inventoryPosSettingSaveKey, ConfigData.inventoryDrawerPosition);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Restores the saved drawer Y, but only after the tutorial is completed. Example with quick at
    /// -400 and state 4 at 100: saved -1 goes to Quick; saved -500 hides instantly; saved -200
    /// rests Free at -200; saved 150 snaps to Quick.
    /// </summary>
    public void MoveToSavedPosition()
    {

        if (StaticPlayer.playerData.tutorialState == PlayerData.TutorialState.TutorialCompleted)
        {
            // -1 marks that no position was saved.
            if (ConfigData.inventoryDrawerPosition == -1)
            {
                ConfigData.inventoryDrawerPosition = (int)drawerStateLocalPos[2].y;
                drawerVisibilityState = UIDrawerVisibilityState.Quick;
                SetButtonArrow();
                drawerParent.TweenTo(new Vector3(0, ConfigData.inventoryDrawerPosition, 0), false, true);
                DoTweenBasedOnInventoryDrawerPos();
            }
            else
            {
                if (ConfigData.inventoryDrawerPosition < drawerStateLocalPos[2].y)
                {
                    HideWithAnimationIfVisible(true);
                    return;
                }
                if (ConfigData.inventoryDrawerPosition == drawerStateLocalPos[2].y || ConfigData.inventoryDrawerPosition > drawerStateLocalPos[4].y)
                {
                    ConfigData.inventoryDrawerPosition = (int)drawerStateLocalPos[2].y;
                    drawerVisibilityState = UIDrawerVisibilityState.Quick;
                }
                else
                {
                    drawerVisibilityState = UIDrawerVisibilityState.Free;
                }

                SetButtonArrow();
                drawerParent.TweenTo(new Vector3(0, ConfigData.inventoryDrawerPosition, 0), false, true);
                DoTweenBasedOnInventoryDrawerPos();
            }
        }
    }

    /// <summary>
    /// Slides belt and draw button over 0.3 seconds; on hide they are deactivated only after their
    /// tweens finish, so they stay visible while sliding.
    /// </summary>
    public void TweenBeltAndButton(bool show)
    {

        if (show)
        {
            drawButton.GetBaseElement().gameObject.SetActive(true);
            beltControl.gameObject.SetActive(true);

            beltControl.transform.ZKlocalPositionTo(new Vector3(beltControl.transform.localPosition.x, beltShownY, 0), 0.3f).start();
            drawButton.GetBaseElement().transform.ZKlocalPositionTo(new Vector3(drawButton.GetLocalPos().x, buttonShownY, 0), 0.3f).start();
        }
        else
        {
            beltControl.transform.ZKlocalPositionTo(new Vector3(beltControl.transform.localPosition.x, beltShownY - beltControl.GetBeltHeightInPixels(), 0), 0.3f).setCompletionHandler(delegate (Prime31.ZestKit.ITween<Vector3> context)
            {
                beltControl.gameObject.SetActive(false);
            }).start();
            // The button slides to one button height below the inventory transform.
            drawButton.GetBaseElement().transform.ZKlocalPositionTo(new Vector3(drawButton.GetLocalPos().x, inventoryTransform.localPosition.y - drawButton.GetHeight(), 0), 0.3f).setCompletionHandler(delegate (Prime31.ZestKit.ITween<Vector3> context)
            {
                drawButton.GetBaseElement().gameObject.SetActive(false);
            }).start();
        }


    }

    /// <summary>
    /// Mixes inventory and chat drawer positions into one value for the camera offset. Each
    /// position is clamped to its drawer's range and corrected by the other drawer's gap between
    /// closed and quick states; the sum is mapped so -fullRange gives 0, 0 gives 0.5 and fullRange
    /// gives 1.
    /// </summary>
    protected override float GetDrawerYLerpValue()
    {
        float inventoryDrawerY = drawerParent.GetLocalPos().y;
        inventoryDrawerY = Mathf.Max(inventoryDrawerY, GetUIDrawerStateLocalPosition(2).y); //Don't go past the minimum y!
        inventoryDrawerY += Mathf.Abs(chatRef.GetUIDrawerStateLocalPosition(1).y) - Mathf.Abs(chatRef.GetUIDrawerStateLocalPosition(2).y);   //Add the possible gap difference if needed
        inventoryDrawerY = Mathf.Min(inventoryDrawerY, GetUIDrawerStateLocalPosition(5).y);    //Don't go up when inventory is up!

        float chatReferenceY = chatRef.GetDrawerParent().GetLocalPos().y - chatRef.GetMenuPositionOffsets();
        chatReferenceY = Mathf.Min(chatReferenceY, chatRef.GetUIDrawerStateLocalPosition(2).y); //Don't go past the chat's quick state position

        chatReferenceY = chatReferenceY - (Mathf.Abs(GetUIDrawerStateLocalPosition(1).y) - Mathf.Abs(GetUIDrawerStateLocalPosition(2).y));  //Add the possible gap difference if needed
        chatReferenceY = Mathf.Max(chatReferenceY, chatRef.GetUIDrawerStateLocalPosition(5).y);

        float fullRange = Mathf.Abs(drawerStateLocalPos[2].y) + chatRef.GetUIDrawerStateLocalPosition(2).y;

        float lerp = (inventoryDrawerY + chatReferenceY + fullRange) / 2f / fullRange;
        return lerp;
    }

    public void UpdateCameraOffsetAfterZoom()
    {
        ControllerHelper.jalvovikCamera.SetCameraOffsetY(GetDrawerYLerpValue(), 2.30f, -2.30f);
    }

    public override void OnDrawerBeginDrag(BaseEventData eventData)
    {
        base.OnDrawerBeginDrag(eventData);
        chatRef.AllowGapUpdate();
        showoverControl.HideItemInfoShowOver();
    }

    public void OnInventoryDrag(BaseEventData eventData)
    {

        // Shows the toggled objects, such as the belt, while dragging.
        drawerParent.ActivateObjects(true);

        PointerEventData mPointerEventData = eventData as PointerEventData;

        // Screen-space Y: the pointer minus the offset recorded when the drag began.
        Vector3 newPos = new Vector3(drawerParent.GetPos().x, (mPointerEventData.position.y - dragStartYPos), 0);

        bool travelingDown = false;

        if (newPos.y < drawerParent.GetPos().y)
        {
            travelingDown = true;
        }

        // Full-screen state Y, used in the drag limits below.
        float actualDrag = drawerStateLocalPos[6].y;

        if (tradeOverlayOpen)
        {
            if (newPos.y < maxInventoryY)
            {
                // With a trade open the drawer cannot go below this point, and reaching it records
                // Quick.
                if (newPos.y < (actualDrag + drawerStateLocalPos[2].y + drawButton.GetHeight()) * inventoryScale)
                {
                    newPos.y = (actualDrag + drawerStateLocalPos[2].y + drawButton.GetHeight()) * inventoryScale;
                    drawerVisibilityState = UIDrawerVisibilityState.Quick;
                }
                else if (newPos.y > (actualDrag + actualDrag + drawButton.GetHeight() - GetMenuPositionOffsets()) * inventoryScale)
                {
                    // The top limit is lowered by the overlay height so the overlay stays on
                    // screen.
                    newPos.y = (actualDrag + actualDrag + drawButton.GetHeight() - GetMenuPositionOffsets()) * inventoryScale;
                }
            }
            else
            {
                // Nothing goes past maxInventoryY, with or without trade.
                newPos.y = maxInventoryY;
            }
        }
        else
        {
            if (newPos.y < maxInventoryY)
            {
                if (newPos.y > (actualDrag + actualDrag + drawButton.GetHeight()) * inventoryScale)
                {
                    newPos.y = (actualDrag + actualDrag + drawButton.GetHeight()) * inventoryScale;
                }
            }
            else
            {
                newPos.y = maxInventoryY;
            }

        }

        // Sets the world position, since newPos is in screen space; snapping waits for
        // CheckElementPositions.
        drawerParent.GetBaseElement().position = newPos;

        DoTweenBasedOnInventoryDrawerPos();
        // While moving down the chat is not pushed.
        UpdateDrawerGap(travelingDown);

    }

    public override void OnDrawerEndDrag(BaseEventData eventData)
    {
        base.OnDrawerEndDrag(eventData);
        // After the inventory settles the chat re-checks its own position.
        chatRef.CheckElementPositions();
    }

    /// <summary>
    /// Picks HUD visibility, action-button height, scroll height and the full-screen fade from the
    /// drawer's Y plus overlay offsets, in bands bounded by states 1, 2, 4, 5 and 6.
    /// </summary>
    public void DoTweenBasedOnInventoryDrawerPos()
    {
        float inventoryFullAlpha = 0;
        float localTween = 0;
        if (drawerParent.GetLocalPos().y < (drawerStateLocalPos[2].y))
        {
            // Example: closed Y -500, quick Y -400, drawer at -450 gives 0.5.
            inventoryFullAlpha = (((drawerParent.GetLocalPos().y) - (drawerStateLocalPos[1].y)) / ((drawerStateLocalPos[2].y) - (drawerStateLocalPos[1].y)));
            FadeOrShowButtons(true, true, true, forceButtonAlphaState); //Hides everything when closed
        }
        else if (drawerParent.GetLocalPos().y + GetMenuPositionOffsets() < (drawerStateLocalPos[4].y))
        {
            inventoryFullAlpha = 1.0f;
            localTween = 0.0f;
            FadeOrShowButtons(true, true, true, forceButtonAlphaState); //shows the topmost bars
        }
        else if (drawerParent.GetLocalPos().y + GetMenuPositionOffsets() < (drawerStateLocalPos[5].y))
        {
            inventoryFullAlpha = 1.0f;
            localTween = 0.0f;
            FadeOrShowButtons(true, false, true, forceButtonAlphaState);
        }
        else if (drawerParent.GetLocalPos().y + GetMenuPositionOffsets() < (drawerStateLocalPos[6].y))
        {
            inventoryFullAlpha = 1.0f;
            // Example: state 5 at 100, state 6 at 300, drawer plus offsets at 200 gives a fade of
            // 0.5.
            localTween = ((drawerParent.GetLocalPos().y + GetMenuPositionOffsets()) - (drawerStateLocalPos[5].y)) / ((drawerStateLocalPos[6].y) - (drawerStateLocalPos[5].y));
            FadeOrShowButtons(false, false, false, forceButtonAlphaState);
        }
        else
        {
            inventoryFullAlpha = 1.0f;
            localTween = 1.0f;
            // At full screen the hide state is always forced.
            FadeOrShowButtons(false, false, false, true);
        }

        // Below the quick state the action buttons stay at their base height.
        MoveActionButtons(inventoryFullAlpha != 1);
        AdjustItemBetweenMaxDragAndFull(localTween);
    }

    /// <summary>
    /// Starts a fade for each HUD group only when its state changes or when forced; the parent
    /// calls receive the one-shot forceButtonAlphaState field, not the forced argument.
    /// </summary>
    void FadeOrShowButtons(bool showUpper, bool showLower, bool showAction, bool forced = false)
    {
        if (upperButtonsShown != showUpper || forced)
        {
            upperButtonsShown = showUpper;
            UIDrawer.parentUi.SetFadeLevelForUpperTopHudButtonsTween((showUpper) ? 1f : 0f, showUpper, forceButtonAlphaState);
        }

        if (lowerTopButtonsShown != showLower || forced)
        {
            lowerTopButtonsShown = showLower;
            UIDrawer.parentUi.SetFadeLevelForLowerTopHudButtonsTween((showLower) ? 1f : 0f, showLower, forceButtonAlphaState);
        }

        if (actionButtonsShown != showAction || forced)
        {
            actionButtonsShown = showAction;
            UIDrawer.parentUi.SetFadeLevelForActionButtonsTween((showAction) ? 1f : 0f, showAction, forceButtonAlphaState);
        }

        forceButtonAlphaState = false;
    }

    void MoveActionButtons(bool forceZero)
    {
        float activeValue = 0;
        // Example: quick Y -400, full Y 200, drawer at -100: activeValue 0.5, maxValue 600, so the
        // buttons rise 300 * scale, the drawer's own rise above quick.
        if (!forceZero) activeValue = (((drawerParent.GetLocalPos().y) - drawerStateLocalPos[2].y) / ((drawerStateLocalPos[6].y) - drawerStateLocalPos[2].y));
        float maxValue = drawerStateLocalPos[6].y - drawerStateLocalPos[2].y;
        float maxY = maxValue * activeValue * inventoryScale;

        UIDrawer.parentUi.SetYForMovementAndActionButtons(maxY);
    }

    void AdjustItemBetweenMaxDragAndFull(float delta)
    {
        // Scroll height follows the drawer's distance from the quick state times 0.97. Example:
        // quick -400, drawer 100, scale 1 gives 485.
        Vector2 newSize = new Vector2(inventoryScroll.GetComponent<RectTransform>().sizeDelta.x, System.Math.Abs(drawerStateLocalPos[2].y - drawerParent.GetLocalPos().y) * inventoryScale * (1.0f - magicInventoryViewportOffset / 2));
        inventoryScroll.GetComponent<RectTransform>().sizeDelta = newSize;

        // The full-inventory fade is skipped during trades and while the chat itself fades.
        if (!tradeOverlayOpen && !chatRef.isFading)
        {
            isFading = (delta > 0f);
            UIDrawer.parentUi.SetFullInventoryAlpha(delta);
        }
    }

    void SetMaxScrollViewHeight()
    {
        // Same formula with the drawer at the full-screen state, giving the largest scroll height.
        Vector2 newSize = new Vector2(inventoryScroll.GetComponent<RectTransform>().sizeDelta.x, System.Math.Abs(drawerStateLocalPos[2].y - drawerStateLocalPos[6].y) * inventoryScale * (1.0f - magicInventoryViewportOffset / 2));
        inventoryScroll.GetComponent<RectTransform>().sizeDelta = newSize;
    }

    public override void DrawerButtonClicked()
    {
        // Ignored while presses are not handled, while tweening or during a drag.
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        if (drawerParent.IsTweening())
        {
            return;
        }

        if (isDragging)
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();

        // Hidden and full screen both go to Quick; Quick closes unless a trade is open, which
        // keeps it at Quick.
        if (drawerVisibilityState == UIDrawerVisibilityState.Hidden || drawerVisibilityState == UIDrawerVisibilityState.FullScreen)
        {
            drawerParent.TweenTo(drawerStateLocalPos[2], true, false);
            drawerVisibilityState = UIDrawerVisibilityState.Quick;
            SetButtonArrow();
        }
        else if (drawerVisibilityState == UIDrawerVisibilityState.Quick && !tradeOverlayOpen)
        {
            drawerParent.Hide(false);
            drawerVisibilityState = UIDrawerVisibilityState.Hidden;
            SetButtonArrow();
        }
        else
        {
            drawerParent.TweenTo(drawerStateLocalPos[2], true, false);
            drawerVisibilityState = UIDrawerVisibilityState.Quick;
            SetButtonArrow();
        }
        showoverControl.HideItemInfoShowOver();
    }

    /// <summary>
    /// Chooses the slot's look from its zero-based index. Example with 10 items and 20 owned slots:
    /// 0 to 9 show items, 10 to 19 are empty, 20 is buy-more or hidden when no upgrade exists, and
    /// 21 or more are ghosts.
    /// </summary>
    private void ModifySlot(Transform slot, int zeroBasedIndex)
    {

        if (zeroBasedIndex < currentInventoryItems.Length)
        {
            AdjustSlot(slot.transform, currentInventoryItems[zeroBasedIndex], currentItemCounts[zeroBasedIndex]);
        }
        else if (zeroBasedIndex < playerSlotAmount)
        {
            AdjustEmptySlot(slot.transform);
        }
        else if (zeroBasedIndex == playerSlotAmount)
        {
            bool levelAvailable = InventorySlotUpgrades.IsThereUpgradeLevelAvailable(StaticPlayer.playerData.GetCurrentSlotsCount());

            if (levelAvailable)
            {
                TurnSlotToBuyMore(slot.transform);
            }
            else
            {
                slot.gameObject.SetActive(false);
            }

        }
        else
        {
            TurnSlotToGhost(slot.transform);
        }
    }

    public void AdjustSlot(Transform slot, PlayerData.InventoryKey ik, int amount)
    {
        // Button background depends on the item's usage type, and the selection frame is reset.
        slot.Find(slotButtonName).GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetInventoryButtonSpriteBasedOnBlockUsageType(ik);
        slot.Find(slotButtonName).GetComponent<Button>().interactable = true;
        slot.Find(slotSelectedName).gameObject.SetActive(false);

        Transform blockSprite = slot.Find(slotSpriteName);
        ModifyBlockSprite(blockSprite, ik);

        Transform shadowSprite = slot.Find(slotSpriteShadowName);
        ModifyShadowSprite(shadowSprite, blockSprite, ik);

        AdjustUsageSymbol(slot.Find(slotUsageSymbolName), ik);
        SetAmountText(slot, amount);
    }

    private void AdjustEmptySlot(Transform slot)
    {
        slot.Find(slotButtonName).GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetInventoryButtonSpriteBasedOnBlockUsageType(PlayerData.InventoryKey.GetNoneBlockKey());
        // Scale is reset in case the slot showed the buy-more sprite before.
        slot.Find(slotSpriteName).GetComponent<RectTransform>().localScale = Vector2.one;
        slot.Find(slotButtonName).GetComponent<Button>().interactable = false;
        DisableFollowingChildren(slot, slotSelectedName, slotSpriteName, slotSpriteShadowName, slotUsageSymbolName); //make sure children are disabled

        slot.Find(slotAmountTextName).GetComponent<TextMeshProUGUI>().text = string.Empty;
    }

    public void ModifyBlockSprite(Transform blockSprite, PlayerData.InventoryKey ik)
    {
        // The None block has no sprite, so the image is hidden.
        if (ik.blockType == World.BlockType.None)
        {
            blockSprite.gameObject.SetActive(false);
            return;
        }

        blockSprite.gameObject.SetActive(true);

        blockSprite.GetComponent<Image>().sprite = ControllerHelper.genericStorage.GetSpriteForUI(ik, BlockDirection.None);
        Functions.SetImageHSL(ik.itemType, ik.blockType, blockSprite.GetComponent<Image>());
        blockSprite.localPosition = ControllerHelper.genericStorage.GetBlockSpriteOffset(ik.blockType, BlockDirection.None);

        // Native size times the block multiplier, e.g. a 16 by 16 sprite with multiplier 2 becomes
        // 32 by 32.
        blockSprite.GetComponent<Image>().SetNativeSize();
        blockSprite.GetComponent<RectTransform>().sizeDelta *= ourBlockSizeMultiplier;

        // Items without a UI sprite leave the image hidden.
        if (blockSprite.GetComponent<Image>().sprite == null)
        {
            blockSprite.gameObject.SetActive(false);
        }
    }

    public void ModifyShadowSprite(Transform shadowSprite, Transform blockSprite, PlayerData.InventoryKey ik)
    {
        // Shadows are copied from the block sprite so they match its size and position.
        if (shadowSprite != null)
        {
            if (ConfigData.useShadows)
            {
                if (ik.blockType == World.BlockType.None)
                {
                    shadowSprite.gameObject.SetActive(false);
                    return;
                }

                shadowSprite.gameObject.SetActive(true);

                shadowSprite.GetComponent<Image>().sprite = blockSprite.GetComponent<Image>().sprite;
                shadowSprite.localPosition = blockSprite.localPosition + inventoryShadowOffset;
                shadowSprite.GetComponent<RectTransform>().sizeDelta = blockSprite.GetComponent<RectTransform>().sizeDelta;

                if (blockSprite.GetComponent<Image>().sprite == null)
                {
                    shadowSprite.gameObject.SetActive(false);
                }
            }
            else
            {
                // With shadows off the shadow child is destroyed, so later Find calls return null,
                // which is why other methods check it for null.
                Destroy(shadowSprite.gameObject);
            }
        }
    }

    private void TurnSlotToBuyMore(Transform slot)
    {

        Transform ourButton = slot.Find(slotButtonName);

        // Uses the None block background and a buy-more icon at 80% of the button size.
        ourButton.GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetInventoryButtonSpriteBasedOnBlockUsageType(new PlayerData.InventoryKey(World.BlockType.None, PlayerData.InventoryItemType.Block));
        ourButton.GetComponent<Button>().interactable = true;
        slot.Find(slotSelectedName).gameObject.SetActive(false);
        Transform ourSprite = slot.Find(slotSpriteName);
        ourSprite.gameObject.SetActive(true);
        ourSprite.localPosition = Vector2.zero;
        ourSprite.localScale = ourButton.localScale;
        ourSprite.GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.buyMoreSlots;
        ourSprite.GetComponent<RectTransform>().sizeDelta = 0.8f * ourButton.GetComponent<RectTransform>().sizeDelta;
        if (slot.Find(slotSpriteShadowName) != null) slot.Find(slotSpriteShadowName).gameObject.SetActive(false);
        slot.Find(slotUsageSymbolName).gameObject.SetActive(false);

        slot.Find(slotAmountTextName).GetComponent<TextMeshProUGUI>().text = string.Empty;


    }

    private void TurnSlotToGhost(Transform slot)
    {
        // Ghost slots beyond the extra slot keep their background but are not interactive and show
        // nothing.
        slot.Find(slotButtonName).GetComponent<Button>().interactable = false;
        DisableFollowingChildren(slot, slotSelectedName, slotSpriteName, slotSpriteShadowName, slotUsageSymbolName); //make sure children are disabled

        slot.Find(slotAmountTextName).GetComponent<TextMeshProUGUI>().text = string.Empty;
    }

    private void AdjustUsageSymbol(Transform symbol, PlayerData.InventoryKey ik)
    {
        // Only weapons and wearables get a symbol, and its sprite depends on whether the item is
        // currently worn.
        if (ik.itemType == PlayerData.InventoryItemType.Weapon || ik.itemType == PlayerData.InventoryItemType.WearableItem)
        {
            symbol.gameObject.SetActive(true);
            symbol.GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetInventoryUsageSymbol(ik, StaticPlayer.playerData.DoPlayerWearWearable(ik.blockType));
            symbol.GetComponent<Image>().SetNativeSize();
            return;
        }

        symbol.gameObject.SetActive(false);
    }

    public void SetAmountText(Transform slot, int amount, bool isTradingSituation = false)
    {
        string amountText = string.Empty;

        // A count of 0 shows nothing, except in trading, where "0" shows that the whole stack was
        // offered.
        if (amount > 0 || isTradingSituation)
            amountText = amount.ToString();

        slot.Find(slotAmountTextName).GetComponent<TextMeshProUGUI>().text = amountText;
    }

    public void SetAmountTextForInventoryAndBelt(Transform slot, PlayerData.InventoryKey ik, int amount, bool isTradingSituation = false)
    {
        string amountText = string.Empty;
        if (amount > 0 || isTradingSituation)
            amountText = amount.ToString();

        slot.Find(slotAmountTextName).GetComponent<TextMeshProUGUI>().text = amountText;
        // The belt gets the same amount when it holds this item.
        beltControl.UpdateBeltItemAmountIfNeeded(ik, (short)amount, isTradingSituation);
    }

    private void SetActionPopupActions()
    {
        actionPopupTexts = new string[] { "Trash", "Drop", "Info" };
        // Same order as the texts, so the popup's buttons map one to one.
        actionPopupActions = new Action[] { () => { InventoryTrashOrRecycleButtonClicked(); }, () => { InventoryDropButtonClicked(); }, () => { InventoryInfoButtonClicked(); } };
    }

    private void RefreshInventoryCache()
    {
        StaticPlayer.playerData.GetCurrentSlotsCount();
        // Rebuilds the item snapshot and reads each item's count into the parallel array.
        currentInventoryItems = StaticPlayer.playerData.GetInventoryAsOrderedByInventoryItemType();
        currentItemCounts = new short[currentInventoryItems.Length];

        for (int i = 0; i < currentItemCounts.Length; i++)
        {
            currentItemCounts[i] = StaticPlayer.playerData.GetCount(currentInventoryItems[i]);
        }
    }

    public PlayerData.InventoryKey[] GetInventoryItems()
    {
        return currentInventoryItems;
    }

    public PlayerData.InventoryKey GetCurrentSelection()
    {
        // The selection number is one-based; 0 returns the None key.
        if (currentInventorySelectionNumber > 0)
        {
            return currentInventoryItems[currentInventorySelectionNumber - 1];
        }
        else
        {
            return PlayerData.InventoryKey.GetNoneBlockKey();
        }
    }

    public Transform GetTransformWithInventoryKey(PlayerData.InventoryKey ik)
    {
        int index = FindFromInventory(ik);

        // An item that is not found falls back to the first slot.
        if (index > 0)
        {
            return currentInventorySlots[index];
        }
        else
        {
            return currentInventorySlots[0];
        }
    }

    public int GetIndexWithInventoryKey(PlayerData.InventoryKey ik)
    {
        return FindFromInventory(ik);
    }

    /// <summary>
    /// Runs when an item enters or leaves the inventory. The selected item is remembered by key,
    /// since the refresh moves items between indices, and reselected afterwards; when the belt asks
    /// for reselection its belt item is used instead.
    /// </summary>
    private void InventoryItemAddedOrRemovedCallback(PlayerData.InventoryKey ik)
    {
        beltControl.InventoryItemAddedOrRemovedCallback(ik);
        PlayerData.InventoryKey itemInQuestion = PlayerData.InventoryKey.GetNoneBlockKey();

        if (beltControl.beltItemNeedsToBeReselected)
        {
            itemInQuestion = StaticPlayer.playerData.GetBeltItem();
            currentInventorySelectionNumber = 0;
            beltControl.beltItemNeedsToBeReselected = false;
        }
        else if (currentInventorySelectionNumber > 0)
        {
            itemInQuestion = currentInventoryItems[currentInventorySelectionNumber - 1];
            currentInventorySelectionNumber = 0;
        }

        ForceRefreshInventory();

        // A newly added item is reported as seen for the first time, which refreshes highlights.
        if (StaticPlayer.playerData.IsItemNew(ik)) StaticPlayer.playerData.CallNewItemSeen(ik);

        //Inventory:
        for (int i = 0; i < playerSlotAmount; i++)
        {
            ModifySlot(currentInventorySlots[i], i);
        }

        //Select the right slot needed with the belt:

        bool itemNotFound = true;

        // The None key means nothing to reselect.
        if (itemInQuestion.blockType != World.BlockType.None)
        {
            for (int i = 0; i < currentInventoryItems.Length; i++)
            {
                if (currentInventoryItems[i] == itemInQuestion)
                {
                    itemNotFound = false;
                    currentInventorySelectionNumber = i + 1;
                    SwapInventoryHighlightSelection(currentInventorySlots[i].Find(slotSelectedName).gameObject);
                    break;
                }
            }
        }

        if (itemNotFound)
        {
            // If the item is not in the grid but is on the belt, the belt takes the selection and
            // the grid selection is cleared.
            if (StaticPlayer.playerData.SeekFromBelt(ik))
            {
                beltControl.SetLastBeltSelection(ik);
                ResetInventorySelection();
            }
        }

        // With none of the item left, its info bubble is hidden.
        if (StaticPlayer.playerData.GetCount(ik) == 0)
        {
            showoverControl.HideItemInfoShowOver();
        }
        else
        {
            AchievementUtility.InventoryItemAddedOrRemoved(ik);
        }

    }

    private void InventoryItemAmountChanged(PlayerData.InventoryKey ik, short newAmount, int difference)
    {
        // The belt is updated even when the item has no slot.
        beltControl.UpdateBeltItemAmountIfNeeded(ik, newAmount);

        int invIndex = FindFromInventory(ik);

        // A missing item gives -1, FindSlot returns null, and nothing else changes.
        Transform tempSlot = FindSlot(invIndex);

        if (tempSlot == null)
            return;

        currentItemCounts[invIndex] = newAmount;

        SetAmountText(tempSlot, newAmount);
    }

    /// <summary>
    /// Linear search returning the first matching index, or -1 for no items or no match.
    /// </summary>
    private int FindFromInventory(PlayerData.InventoryKey ik)
    {
        int index = -1;

        if (currentInventoryItems == null || currentInventoryItems.Length < 1)
        {
            return index;
        }

        for (int i = 0; i < currentInventoryItems.Length; i++)
        {
            if (currentInventoryItems[i] == ik)
            {
                index = i;
                break;
            }

        }

        return index;
    }

    private Transform FindSlot(PlayerData.InventoryKey seekKey)
    {
        Transform slotFound = null;

        int index = FindFromInventory(seekKey);

        if (index > -1)
        {
            slotFound = FindSlot(index);
        }

        return slotFound;
    }

    private Transform FindSlot(int zeroBasedIndex)
    {
        // Out-of-range indices, including -1, return null.
        if (zeroBasedIndex < 0 || zeroBasedIndex >= currentInventorySlots.Count)
        {
            return null;
        }

        return currentInventorySlots[zeroBasedIndex];
    }

    /// <summary>
    /// Refreshes the cache, then the highlight and look of the first playerSlotAmount slots, then
    /// the gem amount.
    /// </summary>
    public void ForceRefreshInventory()
    {
        RefreshInventoryCache();

        for (int i = 0; i < playerSlotAmount; i++)
        {
            if (i < currentInventoryItems.Length)
            {
                if (StaticPlayer.playerData.IsItemNew(currentInventoryItems[i]))
                {
                    SetSlotNewImageHighlight(currentInventorySlots[i], true);
                }
                else
                {
                    SetSlotNewImageHighlight(currentInventorySlots[i], false);
                }
            }

            if (i >= currentInventoryItems.Length)
            {
                SetSlotNewImageHighlight(currentInventorySlots[i], false);
            }

            ModifySlot(currentInventorySlots[i], i);
        }

        UIDrawer.parentUi.ForceUpdateGemAmount();
    }

    void OnDestroy()
    {
        // An open trade is cancelled and closed before the listeners are removed.
        if (tradeOverlayOpen)
        {
            TradeUIUtility.CancelTrade(true, false);
            ActivateTradeOverlay(false, false, false, "Unknown", true);
        }

        StaticPlayer.playerData.RemoveListenerFromInventoryItemAddedOrRemoved(InventoryItemAddedOrRemovedCallback);
        StaticPlayer.playerData.RemoveListenerFromInventoryItemAmountChanged(InventoryItemAmountChanged);
        StaticPlayer.RemoveListernerFromPlayerDataChanged(ForceRefreshInventory);
        StaticPlayer.playerData.RemoveListenerNewItemSeen(InventoryItemSeenFirstTime);
        StaticPlayer.playerData.RemoveListenerNewItemHasSeen(InventoryItemHasSeen);
    }

    public void InventoryShopButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
    }

    /// <summary>
    /// Opens a slider for the amount of the held item; a positive amount then asks for
    /// confirmation, and only confirming trashes it.
    /// </summary>
    public void InventoryTrashOrRecycleButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();
        // Needs a valid held item index.
        if (currentTapAndHoldSelectionNumber != -1 && currentTapAndHoldSelectionNumber < currentInventoryItems.Length)
        {
            PlayerData.InventoryKey itemToTrashOrRecycle = currentInventoryItems[currentTapAndHoldSelectionNumber]; //Item slots start from index 0
            SliderUI.SetSliderForTrash(itemToTrashOrRecycle, StaticPlayer.playerData.GetCount(itemToTrashOrRecycle), ItemActionVerb.Trash, delegate (PlayerData.InventoryKey ik, short amount)
            {
                if (amount > 0)
                {
                    // Example: trashing 1 seed ends "Seed?\n It will be gone forever!", while 5
                    // items end "s?\n They will be gone forever!".
                    string popupText = "Are you sure you want to trash \n" + amount + " " + TextManager.GetBlockTypeName(ik.blockType) + ((ik.itemType == PlayerData.InventoryItemType.Seed) ? " Seed" : string.Empty) + ((amount == 1) ? "?\n It " : "s?\n They ") + "will be gone forever!";
                    PopupUI.SetPopupValue(PopupMode.OkAndCancelAndClose, TextManager.GetText("Trashing Confirmation"), popupText,
                        TextManager.GetText("Trash"), TextManager.GetText("Cancel"), delegate { ActualTrashOrRecycleAction(itemToTrashOrRecycle, amount); });
                    ControllerHelper.rootUI.OnOrOffMenu(typeof(PopupUI));
                }

            },
                null,
                StaticPlayer.playerData.GetCount(itemToTrashOrRecycle));
            ControllerHelper.rootUI.OnOrOffMenu(typeof(SliderUI));
            currentTapAndHoldSelectionNumber = 0;
        }
    }

    void ActualTrashOrRecycleAction(PlayerData.InventoryKey ik, short trashAmount)
    {
        int trashed = ControllerHelper.worldController.player.TrashItems(ik, trashAmount);

        // When the selection can no longer hold the item, the belt returns to the fist and a worn
        // item of this kind is taken off.
        if (FindFromInventory(ik) == -1 || (trashed == 0)) //items run out, or there is no place to drop (such as inside a storage)
        {
            ResetInventorySelection();
            beltControl.ToolSlotButtonPressed(BeltControl.BeltToolSelection.Fist); //Selects "Fist"

            if (ik.itemType == PlayerData.InventoryItemType.WearableItem)
            {
                if (StaticPlayer.playerData.DoPlayerWearWearable(ik.blockType))
                {
                    ControllerHelper.worldController.player.ChangeWearableToDefault(ik.blockType, true);
                }
            }
            else if (ik.itemType == PlayerData.InventoryItemType.Weapon)
            {
                if (StaticPlayer.playerData.DoPlayerWearWearable(ik.blockType))
                {
                    ControllerHelper.worldController.player.ChangeWeapon(World.BlockType.None);
                }
            }
        }

        // The trade side is told, then the grid is refreshed.
        ownTradeItems.ItemsDroppedOrTrashed(ik);
        ForceRefreshInventory();
    }

    public void InventoryDropButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();

        // The drop checks run before the slider and again when it is confirmed, because the world
        // can change while it is open.
        BasicTypes.Vector2i nextNonBlock = ControllerHelper.worldController.player.GetNextUNSAFEPlayerPositionBasedOnLookDirection(0);

        if (!ControllerHelper.worldController.world.IsValidItemDropPoint(nextNonBlock))
        {
            ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.InvalidDropPosition, UIDrawer.parentUi.transform);
            return;
        }

        if (ControllerHelper.worldController.world.IsCollectableAmountFull())
        {
            ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.ItemLimitReached, UIDrawer.parentUi.transform);
            return;
        }

        if (ControllerHelper.worldController.world.IsCollectableAmountFullInMapPoint(nextNonBlock))
        {
            ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.ItemLimitReachedInMapPoint, UIDrawer.parentUi.transform);
            return;
        }

        if (currentTapAndHoldSelectionNumber < currentInventoryItems.Length)
        {
            PlayerData.InventoryKey itemToDrop = currentInventoryItems[currentTapAndHoldSelectionNumber];
            SliderUI.SetSliderForDrop(itemToDrop, StaticPlayer.playerData.GetCount(itemToDrop), ItemActionVerb.Drop, ActualDropButtonAction,
                null,
                StaticPlayer.playerData.GetCount(itemToDrop));
            ControllerHelper.rootUI.OnOrOffMenu(typeof(SliderUI));
            currentTapAndHoldSelectionNumber = 0;
        }
    }

    private void ActualDropButtonAction(PlayerData.InventoryKey ik, short dropAmount)
    {
        BasicTypes.Vector2i nextNonBlock = ControllerHelper.worldController.player.GetNextUNSAFEPlayerPositionBasedOnLookDirection(0);

        if (!ControllerHelper.worldController.world.IsValidItemDropPoint(nextNonBlock))
        {
            ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.InvalidDropPosition, UIDrawer.parentUi.transform);
            return;
        }

        if (ControllerHelper.worldController.world.IsCollectableAmountFull())
        {
            ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.ItemLimitReached, UIDrawer.parentUi.transform);
            return;
        }

        if (ControllerHelper.worldController.world.IsCollectableAmountFullInMapPoint(nextNonBlock))
        {
            ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.ItemLimitReachedInMapPoint, UIDrawer.parentUi.transform);
            return;
        }
        // Unlike trashing, no grid refresh follows here; the inventory listeners update the slots.
        int items = ControllerHelper.worldController.player.DropItems(ik, dropAmount);
        if (FindFromInventory(ik) == -1 || (items == 0)) //items run out, or there is no place to drop (such as inside a storage)
        {
            ResetInventorySelection();
            beltControl.ToolSlotButtonPressed(BeltControl.BeltToolSelection.Fist);

            if (ik.itemType == PlayerData.InventoryItemType.WearableItem)
            {
                if (StaticPlayer.playerData.DoPlayerWearWearable(ik.blockType))
                {
                    ControllerHelper.worldController.player.ChangeWearableToDefault(ik.blockType, true);
                }
            }
            else if (ik.itemType == PlayerData.InventoryItemType.Weapon)
            {
                if (StaticPlayer.playerData.DoPlayerWearWearable(ik.blockType))
                {
                    ControllerHelper.worldController.player.ChangeWeapon(World.BlockType.None);
                }
            }
        }

        ownTradeItems.ItemsDroppedOrTrashed(ik);

    }

    public void InventoryInfoButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();
        if (currentTapAndHoldSelectionNumber < currentInventoryItems.Length)
        {
            PlayerData.InventoryKey ik = currentInventoryItems[currentTapAndHoldSelectionNumber]; //Item slots start from index 0
            // Familiars have their own info screen fed with their inventory data.
            if (ik.itemType == PlayerData.InventoryItemType.Familiar)
            {
                // A familiar's info is its own screen: level, food, name.
                FamiliarInfoUI.SetFamiliarInfoUIValues(ik, StaticPlayer.playerData.GetInventoryData(ik));
                ControllerHelper.rootUI.OnOrOffMenu(typeof(FamiliarInfoUI));
            }
            else
            {
                ItemInfoUI.SetItemInfoValues(ik, null);
                ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemInfoUI));
            }
            currentTapAndHoldSelectionNumber = 0;
        }
    }

    public void InventoryItemButtonClicked(int slotNumber)
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        // A tap ended by moving or by a completed hold is not a click.
        if (inventoryPointerGesture.WasCanceledByMovement() || inventoryPointerGesture.WasTriggered())
        {
            return;
        }

        ControllerHelper.audioManager.PlaySelectionClick();
        // slotNumber is one-based, so the slot lies at slotNumber - 1.
        InventorySlotActualAction(slotNumber, currentInventorySlots[slotNumber - 1]);
    }

    internal bool IsBeltButtonPressAllowed()
    {
        // Belt presses are refused under the same gesture conditions as slot clicks.
        return !(inventoryPointerGesture.WasCanceledByMovement() || inventoryPointerGesture.WasTriggered());
    }

    public void ResetInventorySelection()
    {
        currentInventorySelectionNumber = 0;
        SwapInventoryHighlightSelection(null);
        showoverControl.HideItemInfoShowOver();
    }

    public void ResetInventorySelectionAndSelectBelt(BeltControl.BeltToolSelection mode = BeltControl.BeltToolSelection.Fist)
    {
        ResetInventorySelection();
        beltControl.ToolSlotButtonPressed(mode);
    }

    /// <summary>
    /// Runs a slot tap: non-item slots may open the upgrade shop; item slots are marked seen, may
    /// feed a trade or storage, then either become selected or, on a repeat tap of the selected
    /// slot, are used. slotNumber is one-based.
    /// </summary>
    private void InventorySlotActualAction(int slotNumber, Transform slot, bool selectFromBelt = true)
    {
        if (slot == null)
            return;

        if (ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(ActionPopupUI))
        {
            return; //Don't do anything if an action popup is visible
        }

        // Example: with 10 items, slot 11 and above hold no item.
        if (slotNumber >= currentInventoryItems.Length + 1)
        {
            bool levelAvailable = InventorySlotUpgrades.IsThereUpgradeLevelAvailable(StaticPlayer.playerData.GetCurrentSlotsCount());

            if (levelAvailable)
            {
                ControllerHelper.rootUI.OnOrOffMenu(typeof(InventoryShopUI));
            }

            return;
        }

        PlayerData.InventoryKey inventoryKeyAtButtonPlace = currentInventoryItems[slotNumber - 1];

        StaticPlayer.playerData.MarkItemAsSeen(inventoryKeyAtButtonPlace);

        // A trade slot waiting for an item takes the tap, and nothing else happens.
        bool slotActionWasDoneAlready = CheckItemForTrading(inventoryKeyAtButtonPlace);
        if (slotActionWasDoneAlready) return;

        if (storageUIOpen)
        {
            // A waiting storage slot receives the item and ends the tap; otherwise the storage
            // menu is told about it and the tap goes on.
            if (storageWaitingForItem)
            {
                if (storageActionAfterSelection != null)
                {
                    storageActionAfterSelection(inventoryKeyAtButtonPlace);
                    return;
                }
            }
            else
            {
                ItemStorageUI.InventoryItemSelected(inventoryKeyAtButtonPlace);
            }
        }

        if (!selectFromBelt)
        {
            showoverControl.HideItemInfoShowOver();
        }
        else
        {
            // The bubble is shown for a new selection, or again when the selected slot is tapped
            // while the bubble is hidden.
            if ((currentInventorySelectionNumber != slotNumber) || !showoverControl.IsVisible())
            {
                showoverControl.ShowItemInfoShowOver(slot.transform.position, inventoryKeyAtButtonPlace, ("Cmpl: " + ConfigData.GetBlockComplexity(inventoryKeyAtButtonPlace.blockType)));
            }
        }

        //Set selection:

        if (currentInventorySelectionNumber != slotNumber)
        {
            // The first tap only selects; later branches act on a repeat tap.
            currentInventorySelectionNumber = slotNumber;
            SwapInventoryHighlightSelection(slot.Find(slotSelectedName).gameObject);
        }
        else
        {
            if (inventoryKeyAtButtonPlace.itemType == PlayerData.InventoryItemType.Weapon)
            {
                // Repeat tap toggles the weapon; swapping also updates the old weapon's symbol.
                if (StaticPlayer.playerData.DoPlayerWearWearable(inventoryKeyAtButtonPlace.blockType))
                {
                    ControllerHelper.worldController.player.ChangeWeapon(World.BlockType.None);
                }
                else
                {
                    World.BlockType oldBT = ControllerHelper.worldController.player.ChangeWeapon(inventoryKeyAtButtonPlace.blockType);
                    PlayerData.InventoryKey oldik = new PlayerData.InventoryKey(oldBT, PlayerData.InventoryItemType.Weapon);
                    Transform oldSlot = FindSlot(oldik);
                    if (oldSlot != null) AdjustUsageSymbol(oldSlot.Find(slotUsageSymbolName), oldik);
                }

                AdjustUsageSymbol(slot.Find(slotUsageSymbolName), inventoryKeyAtButtonPlace);
            }
            else if (inventoryKeyAtButtonPlace.itemType == PlayerData.InventoryItemType.WearableItem)
            {
                // Wearables toggle only inside the double-tap window; every replaced wearable's
                // symbol is updated.
                if (isDoubleClickEnabled)
                {
                    if (StaticPlayer.playerData.DoPlayerWearWearable(inventoryKeyAtButtonPlace.blockType))
                    {
                        ControllerHelper.worldController.player.ChangeWearableToDefault(inventoryKeyAtButtonPlace.blockType, true);
                    }
                    else
                    {
                        List<World.BlockType> oldBT = ControllerHelper.worldController.player.ChangeWearable(inventoryKeyAtButtonPlace.blockType);
                        for (int i = 0; i < oldBT.Count; i++)
                        {
                            PlayerData.InventoryKey oldik = new PlayerData.InventoryKey(oldBT[i], ConfigData.GetBlockTypeInventoryItemType(oldBT[i]));
                            Transform oldSlot = FindSlot(oldik);
                            if (oldSlot != null) AdjustUsageSymbol(oldSlot.Find(slotUsageSymbolName), oldik);
                        }
                    }

                    AdjustUsageSymbol(slot.Find(slotUsageSymbolName), inventoryKeyAtButtonPlace);
                }
            }
            else if (inventoryKeyAtButtonPlace.itemType == PlayerData.InventoryItemType.Consumable)
            {

                if (isDoubleClickEnabled) //double click enabled only about 3 seconds after the first click
                {
                    PlayerData.InventoryKey itemInSlot = inventoryKeyAtButtonPlace;
                    // The key is copied so the popup callback uses this item.
                    PopupUI.SetPopupValue(PopupMode.OkAndCancel, TextManager.GetText("Confirm Item Use"), TextManager.GetConsumableWarningText(inventoryKeyAtButtonPlace.blockType), "Use", "Cancel",
                    delegate { UseConsumable(itemInSlot); });
                    ControllerHelper.rootUI.OnOrOffMenu(typeof(PopupUI));
                }
            }
        }

        // The timer starts only if not already running, so the window counts from the tap that
        // opened it.
        if (!isDoubleClickEnabled)
        {
            StartCoroutine(WatchDoubleClickTimer());
        }

        // Selection from the grid is mirrored on the belt unless the call came from the belt.
        if (selectFromBelt) beltControl.SelectFromBelt(inventoryKeyAtButtonPlace);

    }

    void UseConsumable(PlayerData.InventoryKey ik)
    {
        // Only background-changing consumables do anything here, and the world lock decides
        // whether the player may use them.
        if (ConfigData.IsConsumableChangeBackground(ik.blockType))
        {
            if (ControllerHelper.worldController.world.CanPlayerChangeBackgroundLockCheck(StaticPlayer.playerData.playerId))
            {
                ControllerHelper.worldController.ChangeBackground(ConfigData.GetWorldBackgroundTypeByBlockType(ik.blockType));
                ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.ChangeBackground, ik.blockType);
                ControllerHelper.particleManager.DoChangeBackgroundEffect(ControllerHelper.worldController.player.transform);
                OutgoingMessages.SendChangeBackgroundMessage(ConfigData.GetWorldBackgroundTypeByBlockType(ik.blockType));
                // Without an active network client, the trash flow is started for the used item,
                // with its index set as the held item.
                if (!ControllerHelper.networkClient.isActiveAndEnabled)
                {
                    currentTapAndHoldSelectionNumber = FindFromInventory(ik);
                    InventoryTrashOrRecycleButtonClicked();
                }
            } else
            {
                ControllerHelper.notificationController.MakeNotification(NotificationController.NotificationType.BackgroundChangeFailedNoRights, ControllerHelper.worldController.player.GetPlayerMapPoint());
            }
        }
    }

    IEnumerator WatchDoubleClickTimer()
    {
        isDoubleClickEnabled = true;
        // Real time, so the window is unaffected by Time.timeScale.
        yield return new WaitForSecondsRealtime(3f);
        isDoubleClickEnabled = false;
    }

    public void CheckInstructionEventOnItemClick(int slotNumber)
    {
        if (!ShouldWeHandleButtonPress()) return;

        // Here slotNumber is zero-based and indexes the items directly.
        if (!tradeOverlayOpen && currentTapAndHoldSelectionNumber == 0 && slotNumber < currentInventoryItems.Length)
        {
            PlayerData.InventoryKey inventoryKeyAtButtonPlace = currentInventoryItems[slotNumber]; //Item slots start from index 0
            InstructionEventListener.InventoryItemButtonClicked(inventoryKeyAtButtonPlace);
        }
    }

    public void SelectFromInventory(PlayerData.InventoryKey ik)
    {

        int index = FindFromInventory(ik);

        if (index < 0)
        {
            return;
        }

        // Passes false so no bubble is shown and the belt is not selected again.
        InventorySlotActualAction(index + 1, FindSlot(index), false);

    }

    public int GetAmountTextForInventoryKey(PlayerData.InventoryKey ik)
    {
        int index = FindFromInventory(ik);

        if (index < 0)
        {
            return index;
        }

        int amount;
        // Reads the shown text: -1 when the item is absent, 0 when the text is empty or not a
        // number.
        if (int.TryParse(FindSlot(index).Find(slotAmountTextName).GetComponent<TextMeshProUGUI>().text, out amount))
        {
            return amount;
        }
        else
        {
            return 0;
        }
    }

    public void LevelEditorBlockPicker(World.BlockType blockType)
    {
        PlayerData.InventoryKey culIk = new PlayerData.InventoryKey(blockType, ConfigData.GetBlockTypeInventoryItemType(blockType));
        beltControl.SelectFromBelt(culIk);
    }

    public void OnHoldClick(PointerEventData eventData, bool pointerDown, int slotNumber)
    {
        showoverControl.HideItemInfoShowOver();

        int savedSlotNumber = slotNumber;

        // slotNumber is zero-based; the condition is slotNumber < item count, so only item slots
        // respond.
        if (slotNumber - 1 < currentInventoryItems.Length - 1)
        {

            // The gesture runs the callback when the hold completes later, and returning true acts
            // now.
            if (inventoryPointerGesture.Triggered(pointerDown, false, this.gameObject, tapAndHoldMovementThreshold, () => TapAndHoldAction(savedSlotNumber)))
            {
                TapAndHoldAction(savedSlotNumber);
            }
        }
    }

    public void TapAndHoldAction(int slotNumber)
    {
        currentTapAndHoldSelectionNumber = slotNumber;
        // slotNumber is zero-based here, indexing both slots and items.
        StartCoroutine(ShowActionPopupForItemIfAllowed(slotNumber, currentInventorySlots[slotNumber].position));
    }

    public void OnBeltHoldClick(bool pointerDown, Vector2 slotPosition)
    {
        showoverControl.HideItemInfoShowOver();


        // The held belt item is mapped to its inventory index; an item not found gives -1 and
        // nothing happens.
        int slotNumber = FindFromInventory(StaticPlayer.playerData.GetBeltItem());
        Vector2 savedSlotPosition = slotPosition;

        if (slotNumber >= 0 && slotNumber - 1 < currentInventoryItems.Length - 1)
        {
            if (inventoryPointerGesture.Triggered(pointerDown, false, this.gameObject, tapAndHoldMovementThreshold, () => TapAndHoldBeltAction(slotNumber, savedSlotPosition)))
            {
                TapAndHoldBeltAction(slotNumber, savedSlotPosition);
            }
        }
    }

    public void TapAndHoldBeltAction(int slotNumber, Vector2 slotPosition)
    {
        currentTapAndHoldSelectionNumber = slotNumber;
        StartCoroutine(ShowActionPopupForItemIfAllowed(slotNumber, slotPosition));
    }

    IEnumerator ShowActionPopupForItemIfAllowed(int slotNumber, Vector2 slotPosition)
    {
        // The popup opens one fixed update after the hold.
        yield return new WaitForFixedUpdate();

        {
            // Seeds get the word "Seed" after the block name.
            string itemCustomName = (currentInventoryItems[slotNumber].itemType == PlayerData.InventoryItemType.Seed) ?
            TextManager.GetBlockTypeName(currentInventoryItems[slotNumber].blockType) + " " + TextManager.GetText("Seed") : TextManager.GetBlockTypeName(currentInventoryItems[slotNumber].blockType);
            // One sprite per popup button in the Trash, Drop, Info order: a negative one for
            // Trash.
            UISpriteStorage.ButtonSprites[] buttonSprites = new UISpriteStorage.ButtonSprites[] { UISpriteStorage.ButtonSprites.NegativeButtonFloat,
                UISpriteStorage.ButtonSprites.OrangeButtonFloat, UISpriteStorage.ButtonSprites.OrangeButtonFloat };
            ActionPopupUI.SetActionPopupUI(slotPosition, PeakPosition.Bottom, itemCustomName, actionPopupTexts, actionPopupActions, buttonSprites);
            System.Type actionPopupUI = typeof(ActionPopupUI);
            ControllerHelper.rootUI.OnOrOffMenu(actionPopupUI);

        }
    }

    /// <summary>
    /// Only one highlight is active at a time; null just clears the old one.
    /// </summary>
    private void SwapInventoryHighlightSelection(GameObject newHighlightObject)
    {
        if (currentInventorySelectionHighlight != null)
        {
            currentInventorySelectionHighlight.SetActive(false);
        }

        currentInventorySelectionHighlight = newHighlightObject;

        if (currentInventorySelectionHighlight != null)
        {
            currentInventorySelectionHighlight.SetActive(true);
        }
    }

    public bool IsStorageOpen()
    {
        return storageUIOpen;
    }

    public static bool IsStorageOpenStatic()
    {
        // False when there is no gameplay UI or inventory control.
        if (ControllerHelper.gameplayUI != null && ControllerHelper.gameplayUI.GetInventoryControl() != null)
        {
            return ControllerHelper.gameplayUI.GetInventoryControl().storageUIOpen;
        }
        else
        {
            return false;
        }
    }

    public void StorageUIOpened()
    {
        storageUIOpen = true;
        ResetStorageVariables();
    }

    public void StorageUIClosed()
    {
        storageUIOpen = false;
        ResetStorageVariables();
        // The content is resized because CheckElementPositions extended it while storage was open.
        UpdateInventoryContainerSize();
    }

    public void ShowBeltAndButton(bool show)
    {
        beltControl.gameObject.SetActive(show);
        drawButton.GetBaseElement().gameObject.SetActive(show);
    }

    /// <summary>
    /// With no storage slot selected, the grid selection is cleared too.
    /// </summary>
    public void PrepareForStorageItemSelection(bool storageSlotSelected, Action<PlayerData.InventoryKey> storageActionAfterSelection = null)
    {
        storageWaitingForItem = storageSlotSelected;
        this.storageActionAfterSelection = storageActionAfterSelection;

        if (!storageSlotSelected) ResetInventorySelection();
    }

    void ResetStorageVariables()
    {
        storageWaitingForItem = false;
        storageActionAfterSelection = null;
    }


    /// <summary>
    /// Allocates four-entry static arrays for both trade sides, resets the waiting state, creates
    /// slots and places the buttons, then closes the overlay without tweening.
    /// </summary>
    void SetupTradeOverlay(int blockSizeWithThisResolution)
    {
        TradeOverlayUI.myItems = new PlayerData.InventoryKey[4];
        TradeOverlayUI.myAmounts = new int[4];

        TradeOverlayUI.otherPlayerItems = new PlayerData.InventoryKey[4];
        TradeOverlayUI.otherPlayerAmounts = new int[4];

        slotWaitingForItem = null;
        glowingSlot = null;
        glowAnimationPlaying = false;
        slotWaitingForItemIndex = -1;

        ownTradeItems.CreateSlots(blockSizeWithThisResolution, true);
        partnerTradeItems.CreateSlots(blockSizeWithThisResolution, false);

        tradeOverlay.sizeDelta = new Vector2(screenWidth / BaseMenuUI.globalScaleFactor, 0);

        float beltStartPoint = beltControl.GetBeltWidthInPixels() / 2;
        float middle = screenWidth / 2f;
        // Halfway between the belt's edge and the screen edge. Example: width 1080, belt 600: 300
        // + (540 - 300) / 2 = 420, then scaled and shifted by half a button width.
        float moveDist = ((middle - beltStartPoint) / 2f) + beltStartPoint;
        float togglePoint = moveDist / BaseMenuUI.globalScaleFactor - tradeAcceptButton.GetComponent<RectTransform>().sizeDelta.x / 2;

        float ownTradeItemHeight = beltControl.transform.localPosition.y - tradeOverlay.transform.localPosition.y;
        tradeAcceptButton.transform.localPosition = new Vector3(togglePoint, ownTradeItemHeight);
        // Cancel mirrors Accept on the other side.
        tradeCancelButton.transform.localPosition = new Vector3(-togglePoint, ownTradeItemHeight);

        ActivateTradeOverlay(false, false, true, "Unknown", false, false);
    }

    public bool IsTradeOverlayOpen()
    {
        return tradeOverlayOpen;
    }

    public void ToggleTradeOverlay()
    {
        tradeOverlayOpen = !tradeOverlayOpen;
        ActivateTradeOverlay(tradeOverlayOpen);
    }

    public static void ActivateTradeOverlayStatic(bool openTrade, bool tween = true, bool acceptButtonAvailable = true, string partnerName = "Unknown", bool isWorldTrade = false)
    {

        // Does nothing when the overlay is already in the requested state.
        if (IsTradeOpen() == openTrade)
        {
            return;
        }

        InventoryControl mInventoryControl = ControllerHelper.rootUI.GetUIElementOfType<GameplayUI>().GetInventoryControl();
        if (mInventoryControl != null)
        {
            mInventoryControl.ActivateTradeOverlay(openTrade, tween, acceptButtonAvailable, partnerName, true, isWorldTrade);
        }

    }

    /// <summary>
    /// Shows or hides the trade overlay. With tween it also resets trade selection, brings the
    /// drawer between the quick and state 4 positions, and updates the status icon and control
    /// buttons.
    /// </summary>
    public void ActivateTradeOverlay(bool openTrade, bool tween = true, bool acceptButtonAvailable = true, string partnerName = "Unknown", bool updateIcon = true, bool isWorldTrade = false)
    {
        tradeOverlayOpen = openTrade;


        if (tween)
        {
            EnableTradeAcceptButton(false);
            ClearTradeItemSelection(false);

            if (drawerParent.GetTweenState() != MenuTweenState.Tweening)
            {
                // Drawers below quick rise to quick; those above state 4 drop to it and record
                // FadePoint.
                if (drawerParent.GetLocalPos().y < drawerStateLocalPos[2].y)
                {
                    drawerParent.TweenTo(drawerStateLocalPos[2], true, false);
                    drawerVisibilityState = UIDrawerVisibilityState.Quick;
                }
                else if (drawerParent.GetLocalPos().y > drawerStateLocalPos[4].y)
                {
                    drawerParent.TweenTo(drawerStateLocalPos[4], true, false);
                    drawerVisibilityState = UIDrawerVisibilityState.FadePoint;
                }
            }

            ControllerHelper.playerNamesManager.UpdateMyStatusIcon(openTrade ? PlayerNamesManager.StatusIconType.Trade : PlayerNamesManager.StatusIconType.None);
            UIDrawer.parentUi.ActivateControlButtons(!openTrade);
        }
        tradeOverlay.gameObject.SetActive(openTrade);

        if (!openTrade)
        {
            ownTradeItems.WasClosed();
            partnerTradeItems.WasClosed();


            // On close, inventory and belt texts go back to the cached counts, since trading
            // showed remaining amounts.
            for (int i = 0; i < currentInventoryItems.Length; i++)
            {
                Transform slot = FindSlot(currentInventoryItems[i]);
                if (slot != null) SetAmountTextForInventoryAndBelt(slot, currentInventoryItems[i], currentItemCounts[i]);
                else Debug.LogError("Slot not found for " + currentInventoryItems[i]);

            }
        }
        else
        {
            //Trade opened:
            ownTradeItems.TradeOpened();
            partnerTradeItems.SetPartnerName(partnerName);

            // In a world trade, the side belonging to the lock owner is set up for it.
            if (isWorldTrade)
            {
                TradeOverlayUI.SetAsWorldTrade();
                string loggedInPlayersPlayerId = ControllerHelper.worldController.world.GetLockWorldHelper().GetPlayerWhoOwnsLockId();

                if (loggedInPlayersPlayerId.Equals(StaticPlayer.playerData.playerId))
                {
                    ownTradeItems.SetupForWorldTrade();
                }
                else
                {
                    partnerTradeItems.SetupForWorldTrade();
                }
            }
        }

    }

    public void EnableTradeAcceptButton(bool enabled)
    {
        tradeAcceptButton.enabled = enabled;
        UISpriteStorage.ButtonSprites buttonSprite = enabled ? UISpriteStorage.ButtonSprites.AcceptButton : UISpriteStorage.ButtonSprites.ReadyndDisabledGrayButton;
        tradeAcceptButton.GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(buttonSprite);

        // The partner side is told every time, for both states.
        partnerTradeItems.TradeRequestAccepted();
    }

    public bool CheckItemForTrading(PlayerData.InventoryKey ik)
    {
        // Returns true only when a waiting trade slot took the item; otherwise the slot for it
        // starts glowing.
        if (tradeOverlayOpen)
        {
            if (slotWaitingForItem != null)
            {
                AdjustTradeSlot(ik, GetTransformWithInventoryKey(ik));
                return true;
            }
            else
            {
                GlowTradeSlot(ik);
            }
        }

        return false;
    }

    public void GlowTradeSlot(PlayerData.InventoryKey ik, RectTransform slot = null)
    {
        int itemsAlreadyInTrade = ownTradeItems.ConvertWaitingItemsToExisting(ref slotWaitingForItem, ref slotWaitingForItemIndex, ref ik);

        if (itemsAlreadyInTrade > 0)
        {
            // An item already offered with fewer than two left clears the selection instead of
            // glowing.
            if (StaticPlayer.playerData.GetCount(ik) < 2)
            {
                ClearTradeItemSelection(false); //Prevent stuck trade slots
                return;
            }
            else
            {
                glowingSlot = slotWaitingForItem;
            }
        }
        else
        {
            if (slot == null)
            {
                // A new item glows the given slot, or the first empty one.
                glowingSlot = ownTradeItems.GetFirstEmptySlot();
            }
            else
            {
                glowingSlot = slot;
            }

        }

        if (glowingSlot != null)
        {
            ownTradeItems.ActivateSelectionBorder(glowingSlot);
            StartCoroutine(WaitingTradeSlotGlow());
        }
    }

    public void AdjustScaleSlot(RectTransform slotButton)
    {
        if (slotButton.Find("SpriteShadow") != null)
        {
            slotButton.Find("SpriteShadow").gameObject.SetActive(false);
        }

        slotButton.Find("Refresh").gameObject.SetActive(false);
        slotButton.Find("AmountText").GetComponent<TextMeshProUGUI>().text = string.Empty;

        slotButton.Find("Button").GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetEmptySlotGraphic();

        Image spriteImage = slotButton.Find("Sprite").GetComponent<Image>();

        spriteImage.sprite = ControllerHelper.uiSpriteStorage.GetMiscSprite(UISpriteStorage.MiscSprites.ScaleIcon);
        spriteImage.SetNativeSize();

        float tempScale = BaseMenuUI.GetSizeOfSlotInPixels((int)UIDrawer.screenWidth, (int)UIDrawer.screenHeight);


        // Scales the icon so its width matches the slot. Example: a 32 px icon in a 64 px slot
        // gives 0.5, and the size is divided by it, becoming 64.
        float currentScale = spriteImage.sprite.rect.width / tempScale;

        spriteImage.color = Color.white;
        spriteImage.material = null;
        spriteImage.GetComponent<RectTransform>().sizeDelta /= currentScale;
    }

    public void AdjustKeySlot(RectTransform slotButton)
    {
        if (slotButton.Find("SpriteShadow") != null)
        {
            slotButton.Find("SpriteShadow").gameObject.SetActive(true);
        }

        slotButton.Find("Refresh").gameObject.SetActive(false);
        slotButton.Find("AmountText").GetComponent<TextMeshProUGUI>().text = string.Empty;

        slotButton.Find("Button").GetComponent<Image>().sprite = ControllerHelper.uiSpriteStorage.GetEmptySlotGraphic();


        // The key slot shows the world key block with its shadow.
        PlayerData.InventoryKey keyItem = new PlayerData.InventoryKey(World.BlockType.WorldKey, PlayerData.InventoryItemType.Block);

        Transform blockSprite = slotButton.Find("Sprite");
        ModifyBlockSprite(blockSprite, keyItem);

        Transform shadowSprite = slotButton.Find(slotSpriteShadowName);
        ModifyShadowSprite(shadowSprite, blockSprite, keyItem);

        int blockSizeWithThisResolution = GetSizeOfSlotInPixels((int)screenWidth, (int)screenHeight);
    }

    internal void WaitForItem(RectTransform rectTransform, int slotIndex, bool activate)
    {
        if (activate)
        {
            // Marks the slot as waiting and starts it glowing.
            slotWaitingForItemIndex = slotIndex;
            slotWaitingForItem = rectTransform;
            glowingSlot = slotWaitingForItem;
            StartCoroutine(WaitingTradeSlotGlow());
        }
        else
        {
            ClearTradeItemSelection(false);
        }
    }

    public void ClearTradeItemSelection(bool calledByBelt = false)
    {
        slotWaitingForItemIndex = -1;
        slotWaitingForItem = null;
        glowingSlot = null;
        ownTradeItems.ClearSelection();
        // Called from the belt, the belt is not pressed again.
        if (!calledByBelt)
        {
            beltControl.ToolSlotButtonPressed(BeltControl.BeltToolSelection.Fist);
        }
        ResetInventorySelection();
    }

    private void AdjustTradeSlot(PlayerData.InventoryKey ik, Transform inventorySlot)
    {
        // Finds whether the item is already in the trade; an amount of one already offered, or an
        // invalid slot, clears the selection.
        int itemsAlreadyInTrade = ownTradeItems.ConvertWaitingItemsToExisting(ref slotWaitingForItem, ref slotWaitingForItemIndex, ref ik);
        bool statusOfSlotAdjustment = ownTradeItems.IsSlotAdjustmentValid(slotWaitingForItemIndex, ik);

        if (itemsAlreadyInTrade == 1 || !statusOfSlotAdjustment)
        {
            ClearTradeItemSelection(false); //Prevent stuck trade slots
            return;
        }

        short tempCount = StaticPlayer.playerData.GetCount(ik);

        // A single item goes straight in, and the inventory shows 0.
        if (tempCount == 1)
        {
            AdjustSlot(slotWaitingForItem, ik, tempCount);
            ownTradeItems.SetSlotItems(slotWaitingForItemIndex, ik, tempCount, itemsAlreadyInTrade == 0);
            SetAmountTextForInventoryAndBelt(inventorySlot, ik, 0, true);
            ClearTradeItemSelection(false);
        }
        else
        {
            if (itemsAlreadyInTrade > 0)
            {
                // Keeps the glow when an item already offered is being changed.
                GlowTradeSlot(ik, slotWaitingForItem); //Makes sure that if already existing item than the glow keeps up somewhat even if previous is changed
            }

            // The slider starts at the amount already offered, or 0 for a new item.
            SliderUI.SetSliderForTrade(ik, tempCount, ik.blockType, ItemActionVerb.Trade, (PlayerData.InventoryKey key, short amount) =>
            {
                // Zero for a new item just closes the slider; otherwise the slot is filled. The
                // inventory shows owned minus offered, e.g. 10 and 3 give 7.
                if (amount < 1 && itemsAlreadyInTrade < 1)
                {
                    ControllerHelper.rootUI.OnOrOffMenu(typeof(SliderUI));
                    SetAmountTextForInventoryAndBelt(inventorySlot, ik, tempCount - amount, true);
                }
                else
                {
                    AdjustSlot(slotWaitingForItem, key, amount);
                    ownTradeItems.SetSlotItems(slotWaitingForItemIndex, ik, amount, itemsAlreadyInTrade == 0);
                    SetAmountTextForInventoryAndBelt(inventorySlot, ik, tempCount - amount, true);
                }

                ClearTradeItemSelection(false);
            }, delegate { ClearTradeItemSelection(false); }, null, itemsAlreadyInTrade == 0 ? (short)0 : (short)itemsAlreadyInTrade);
            ControllerHelper.rootUI.OnOrOffMenu(typeof(SliderUI));

        }
    }


    /// <summary>
    /// Pulses the glowing slot's alpha between its colour and 0.5 until the glowing slot changes,
    /// then restores the colour. The loop at its start waits for an earlier glow to finish.
    /// </summary>
    IEnumerator WaitingTradeSlotGlow()
    {
        while (glowAnimationPlaying) yield return null;

        if (glowingSlot != null)
        {
            glowAnimationPlaying = true;

            Image slotBG = glowingSlot.transform.Find("Button").GetComponent<Image>();
            float time = 1.4f / 2f;
            float t = 0;
            float direction = 1f;
            Color startColor = slotBG.color;
            Color endColor = startColor;
            endColor.a = 0.5f;

            var currentSlot = glowingSlot;

            while (glowingSlot != null && glowingSlot == currentSlot)
            {
                // t moves 0.7 per second, so one fade takes about 1.43 s before it reverses.
                t += time * Time.deltaTime * direction;
                slotBG.color = Color.Lerp(startColor, endColor, t);

                if (t > 1f || t < 0) { t = Mathf.Clamp01(t); direction *= -1; }

                yield return null;
            }

            glowAnimationPlaying = false;
            slotBG.color = startColor;
        }

    }

    public void OnTradeAcceptClicked()
    {
        ownTradeItems.SetReady();
    }

    public void OnTradeCancelClicked()
    {
        TradeUIUtility.CancelTrade();
        ActivateTradeOverlay(false);
    }

    internal void HandleIllegalTradeState(string starterId, string partnerId, AfterTradeIllegalState state, List<PlayerData.InventoryKey> problematicItemsForStarter,
        List<PlayerData.InventoryKey> problematicItemsForPartner)
    {
        // The roles of starter and partner are mapped to this player so each message and highlight
        // falls on the right side.
        bool weAreTheTradeStarter = (starterId == StaticPlayer.playerData.playerId);

        string playerOne = weAreTheTradeStarter ? "You" : "Trade partner";
        string playerTwo = !weAreTheTradeStarter ? "You" : "Trade partner";

        // Both sides are unlocked before the alert.
        ownTradeItems.Unlock(TradeOverlayUI.myItems, TradeOverlayUI.myAmounts, false);
        partnerTradeItems.Unlock(TradeOverlayUI.otherPlayerItems, TradeOverlayUI.otherPlayerAmounts, false);

        string alertText = string.Empty;
        switch (state)
        {
            case AfterTradeIllegalState.StarterHasNotEnoughSpace:
                alertText = weAreTheTradeStarter ? TextManager.GetText("you don't have enough inventory space") : TextManager.GetText("partner does not have enough inventory space");
                break;
            case AfterTradeIllegalState.PartnerHasNotEnoughSpace:
                alertText = !weAreTheTradeStarter ? TextManager.GetText("you don't have enough inventory space") : TextManager.GetText("partner does not have enough inventory space");
                break;
            case AfterTradeIllegalState.BothPlayersNotEnoughSpace:
                alertText = TextManager.GetText("players don't have enough inventory space");
                break;
            case AfterTradeIllegalState.StarterWouldHaveTooMuch:
                alertText = weAreTheTradeStarter ? TextManager.GetText("your item stack is full"): TextManager.GetText("partner item stack is full");
                // Items the starter would receive are on the partner's side, so the other side
                // from the starter is highlighted.
                TradeOverlayUI overlayToHighlightForStarter = !weAreTheTradeStarter ? ownTradeItems : partnerTradeItems;
                overlayToHighlightForStarter.SetItemsAsProblematic(problematicItemsForStarter);
                break;
            case AfterTradeIllegalState.PartnerWouldHaveTooMuch:
                alertText = !weAreTheTradeStarter ? TextManager.GetText("your item stack is full") : TextManager.GetText("partner item stack is full");
                TradeOverlayUI overlayToHighlightForPartner = weAreTheTradeStarter ? ownTradeItems : partnerTradeItems;
                overlayToHighlightForPartner.SetItemsAsProblematic(problematicItemsForPartner);
                break;
            case AfterTradeIllegalState.BothPlayersWouldHaveTooMuch:
                alertText = TextManager.GetText("players' item stacks are full");
                ownTradeItems.SetItemsAsProblematic(!weAreTheTradeStarter ? problematicItemsForStarter : problematicItemsForPartner);
                partnerTradeItems.SetItemsAsProblematic(weAreTheTradeStarter ? problematicItemsForStarter : problematicItemsForPartner);
                break;
            default:
                Debug.LogError("Unknown trade illegality state");
                break;
        }

        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.TradeWarning);
        InfoPopupUI.SetupInfoPopup(TextManager.GetText("Trade failed"), alertText);
        InfoPopupUI.ForceShowMenu();

        EnableTradeAcceptButton(true); //InfoPopup uses the same screen as the topmost menu and old written buttons are visible
    }

    internal void RemoteTradeItemsChanged(TradeStatus tradeStatus)
    {
        AudioManager.SoundType soundToPlay;
        bool confirmationReset;
        // Without an update, or when confirmation resets, the own side unlocks; a reset also
        // resends own items and notifies the confirmation menu.
        bool updateHappened = partnerTradeItems.SetRemoteSlotItems(tradeStatus, out confirmationReset, out soundToPlay);
        if (!updateHappened || confirmationReset)
        {
            ownTradeItems.Unlock(TradeOverlayUI.myItems, TradeOverlayUI.myAmounts, true);
            if (confirmationReset)
            {
                OutgoingMessages.UpdateMyTradeItems(TradeOverlayUI.myItems, TradeOverlayUI.myAmounts); //Automatic item resetting
                TradeConfirmationUI.TradeItemsWereChanged();
            }
        }

        // No sound on a reset.
        if (soundToPlay != AudioManager.SoundType.NONE && !confirmationReset) ControllerHelper.audioManager.PlaySFX(soundToPlay);
    }

    internal static bool IsTradeOpen()
    {
        // False when there is no gameplay UI or inventory control.
        if (ControllerHelper.gameplayUI != null && ControllerHelper.gameplayUI.GetInventoryControl() != null)
        {
            return ControllerHelper.gameplayUI.GetInventoryControl().tradeOverlayOpen;
        }
        else
        {
            return false;
        }
    }

}
