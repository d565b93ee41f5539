/*
 * Runs the popup for a world item that produces familiar food: a scrolling top row with one slot
 * per food, and a body that shows the selected food's materials, the produce/collect button,
 * crafting progress and an instant buy price. The static SetFFMUIValues must run before the menu
 * opens, because it stores the map point and machine data that every instance method reads.
 * SetupMenu builds the slots once, and DoVisualRefresh re-syncs the display with the machine each
 * time the menu is shown. Update then polls the machine's remaining ticks every frame. Button
 * handlers send outgoing messages and show a loader; the public completion methods re-read the
 * machine from the world and refresh the display; ClearData releases the lock and resets the
 * shared state when the menu closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Prime31.ZestKit;

public partial class FFMUI : BaseMenuUI {
    //Important references
    public GameObject materialRequirementPrefab;
    /// <summary>
    /// SetupTopFoodList instantiates this prefab once per familiar food into the top scroll
    /// content. SetupProductionSlots instantiates the requirement prefab above just once, into
    /// notCraftingGroup.
    /// </summary>
    public GameObject topLevelSlotPrefab;
    TextMeshProUGUI headerLabel;
    //Children
    RectTransform popupBG;
    RectTransform bodyBG;
    RectTransform scrollBG;
    HorizontalLayoutGroup topScrollContent;
    /// <summary>
    /// Re-parented onto whichever top slot is selected, so it moves with that slot in the scroll
    /// view.
    /// </summary>
    RectTransform selectionBorder;
    /// <summary>
    /// Not found by path: SetupProductionSlots creates it at runtime from
    /// materialRequirementPrefab.
    /// </summary>
    MaterialRequirementSlotGridUI productionAreaSlotContainer;
    RectTransform craftableIconArea;
    Image craftableMainIcon;
    Button buyNowButton;
    TextMeshProUGUI buyNowButtonLabel;
    TextMeshProUGUI buyNowLabel;
    HorizontalLayoutGroup materialAnimationGroup;
    TextMeshProUGUI craftableTitleLabel;
    RectTransform productionArea;
    Button produceButton;
    TextMeshProUGUI produceButtonLabel;
    Image produceButtonGemIcon;
    RectTransform craftingGroup;
    RectTransform notCraftingGroup;
    TextMeshProUGUI timeRequiredForCraftingLabel;
    /// <summary>
    /// The body's progress bar. Update writes to it only while productionAreaCraftingVisible is
    /// true; it is set to 1 once crafting finishes.
    /// </summary>
    Progressbar mainProgress;
    /// <summary>
    /// Shown only while crafting is running and unfinished; hidden on completion and when the
    /// finished state is drawn.
    /// </summary>
    Image progressBarAnimation;
    TextMeshProUGUI productionInProgressLabel;
    TextMeshProUGUI timeLeftTitleLabel;
    TextMeshProUGUI timeLeftLabel;
    TextMeshProUGUI finishNowLabel;
    TextMeshProUGUI productionCompleteLabel;
    /// <summary>
    /// Holds exactly three images, found as FlyingBlock1..FlyingBlock3. SetupMaterialAnimationGroup
    /// and the flying coroutine index this array by material-group child index, so that group must
    /// not have more than three children.
    /// </summary>
    Image[] flyingBlocks;
    //Variables
    readonly string headerText = TextManager.GetText("Familiar Food Machine");
    /// <summary>
    /// Scale of the hidden menu. DoVisualRefresh snaps to it before the show tween grows the menu
    /// to visibleScale.
    /// </summary>
    static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
    /// <summary>
    /// Static and overwritten in SetupMenu with the global scale factor on x and y, while z stays
    /// 1. Later setup steps read it, so it must be set first.
    /// </summary>
    static Vector3 visibleScale = Vector3.one;
    /// <summary>
    /// Zero until the first top slot computes it. slotScale below is also zero until then, and
    /// SetupTopFoodList uses that zero to mean "not computed yet".
    /// </summary>
    Vector3 itemScale = Vector3.zero;
    /// <summary>
    /// Static so that the static SetFFMUIValues can set it before any instance is shown. ClearData
    /// resets it to zero.
    /// </summary>
    static BasicTypes.Vector2i currentMapPoint = BasicTypes.Vector2i.GetZero();
    /// <summary>
    /// The machine being edited, shared statically across instances. It is null after ClearData,
    /// which stops Update from polling, and it is replaced by a fresh world lookup in each
    /// completion callback.
    /// </summary>
    static IFAMFoodMachine ffmData;
    /// <summary>
    /// Local cache of the food type the machine is crafting; None means the machine is idle.
    /// DoVisualRefresh loads it from ffmData, and the completion callbacks change it.
    /// </summary>
    World.BlockType itemBeingCrafted;
    Vector3 slotScale;
    /// <summary>
    /// Null until the first selection. UpdateProductionArea, UpdateMainIconArea, the button
    /// handlers and Update's completion branch all dereference it.
    /// </summary>
    FamiliarFoodDatas.FamiliarFoodData selectedFood;
    ITween<Vector3> scaleUITween;
    float slotHeight;
    /// <summary>
    /// Pixel size of one block at this resolution, capped at slotSizes[2]. Sprite sizes are
    /// multiplied by this value divided by 32 using integer division.
    /// </summary>
    int blockSizeWithThisResolution;
    /// <summary>
    /// True only while the crafting group is shown for an unfinished production. It gates the
    /// per-frame update of the body progress bar and the gem price in Update.
    /// </summary>
    bool productionAreaCraftingVisible;
    /// <summary>
    /// The main icon's pump tween, shared by all flying-block coroutines so that only one pump runs
    /// at a time.
    /// </summary>
    ITween<Vector3> craftingPump;
    /// <summary>
    /// Length of one flight in seconds. It is also the stagger between blocks: block i starts after
    /// i × 0.75 s.
    /// </summary>
    const float flyingBlockAnimDuration = 0.75f;
    /// <summary>
    /// Sideways peak offset of a flight path, scaled with the UI. Block 0 uses it mirrored, block 1
    /// flies straight, and block 2 uses it as is.
    /// </summary>
    readonly Vector3 flyingBlockAnimBend = new Vector3(10f, 0f, 0f) * globalScaleFactor;
    /// <summary>
    /// When a block lands, the main icon is scaled up to 107.5 % and back.
    /// </summary>
    const float mainIconPumpAfterAnim = 1.075f;

    #region Setup
    /// <summary>
    /// Looks up every child by its path in the prefab hierarchy, relative to this transform.
    /// Renaming or moving a node in the prefab makes the matching lookup fail.
    /// </summary>
    protected override void FindOwnComponents() {
        headerLabel = FindComponent<TextMeshProUGUI>(transform, "PopupBG/HeaderText");
        popupBG = FindComponent<RectTransform>(transform, "PopupBG");
        bodyBG = FindComponent<RectTransform>(transform, "PopupBG/MainGroup/BodyBG");
        scrollBG = FindComponent<RectTransform>(transform, "PopupBG/MainGroup/ScrollBG");
        topScrollContent = FindComponent<HorizontalLayoutGroup>(transform, "PopupBG/MainGroup/ScrollBG/Viewport/Content");
        selectionBorder = FindComponent<RectTransform>(transform, "PopupBG/MainGroup/ScrollBG/Viewport/SelectionBorder");
        craftableIconArea = FindComponent<RectTransform>(transform, "PopupBG/MainGroup/BodyBG/CraftableIconArea");
        craftableMainIcon = FindComponent<Image>(transform, "PopupBG/MainGroup/BodyBG/CraftableIconArea/CraftableIconBG/CraftableItemMainImage");
        buyNowButton = FindComponent<Button>(transform, "PopupBG/MainGroup/BodyBG/CraftableIconArea/BuyNowButton");
        buyNowButtonLabel = FindComponent<TextMeshProUGUI>(transform, "PopupBG/MainGroup/BodyBG/CraftableIconArea/BuyNowButton/BuyNowButtonLabel");
        buyNowLabel = FindComponent<TextMeshProUGUI>(transform, "PopupBG/MainGroup/BodyBG/CraftableIconArea/BuyNowLabel");
        materialAnimationGroup = FindComponent<HorizontalLayoutGroup>(transform, "PopupBG/MainGroup/BodyBG/CraftableIconArea/MaterialAnimationGroup");
        craftableTitleLabel = FindComponent<TextMeshProUGUI>(transform, "PopupBG/MainGroup/BodyBG/CraftableTitleBG/CraftableTitleLabel");
        productionArea = FindComponent<RectTransform>(transform, "PopupBG/MainGroup/BodyBG/ProductionArea");
        produceButton = FindComponent<Button>(transform, "PopupBG/MainGroup/BodyBG/ProductionArea/ProduceButton");
        produceButtonLabel = FindComponent<TextMeshProUGUI>(transform, "PopupBG/MainGroup/BodyBG/ProductionArea/ProduceButton/ProduceButtonLabel");
        produceButtonGemIcon = FindComponent<Image>(transform, "PopupBG/MainGroup/BodyBG/ProductionArea/ProduceButton/GemIcon");
        craftingGroup = FindComponent<RectTransform>(transform, "PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup");
        notCraftingGroup = FindComponent<RectTransform>(transform, "PopupBG/MainGroup/BodyBG/ProductionArea/NotCraftingGroup");
        timeRequiredForCraftingLabel = FindComponent<TextMeshProUGUI>(transform, "PopupBG/MainGroup/BodyBG/ProductionArea/NotCraftingGroup/TimeRequiredGroup/TimeRequiredLabel");
        mainProgress = FindComponent<Progressbar>(transform, "PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup/Progress");
        progressBarAnimation = FindComponent<Image>(transform, "PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup/Progress/ProgressBar/ProgressBarAnimation");
        productionInProgressLabel = FindComponent<TextMeshProUGUI>(transform, "PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup/ProductionInProgressLabel");
        timeLeftTitleLabel = FindComponent<TextMeshProUGUI>(transform, "PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup/TimeLeftTitleLabel");
        timeLeftLabel = FindComponent<TextMeshProUGUI>(transform, "PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup/TimeLeftLabel");
        finishNowLabel = FindComponent<TextMeshProUGUI>(transform, "PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup/FinishNowLabel");
        productionCompleteLabel = FindComponent<TextMeshProUGUI>(transform, "PopupBG/MainGroup/BodyBG/ProductionArea/CraftingGroup/ProductionCompleteLabel");
        // One flying image per material slot. They sit directly under this transform, not inside
        // the material group.
        flyingBlocks = new Image[3];
        for (int a = 0; a < flyingBlocks.Length; a++) {
            flyingBlocks[a] = FindComponent<Image>(transform, "FlyingBlock" + (a + 1));
        }
    }

    /// <summary>
    /// The order here matters. visibleScale must be set before SetupTopFoodList, which also sets
    /// blockSizeWithThisResolution and slotScale. SetupProductionSlots and
    /// SetupMaterialAnimationGroup then read those values.
    /// </summary>
    protected override void SetupMenu(int width, int height) {
        // This local copies the static base value and hides the inherited name for the line below.
        float globalScaleFactor = BaseMenuUI.globalScaleFactor;
        visibleScale = new Vector3(globalScaleFactor, globalScaleFactor, 1f);
        SetupTopFoodList(out TopLevelSlotWithProgress slotLeftMost, out PlayerData.InventoryKey ikLeftMost);
        SetupProductionSlots();
        SetupMaterialAnimationGroup();
        //Pre-select first available
        selectedFood = null;
        craftableMainIcon.enabled = false;
        materialAnimationGroup.gameObject.SetActive(false);
        // With no familiar foods at all, nothing gets selected and selectedFood stays null.
        if (slotLeftMost != null) {
            // The forced path only places the border and sets selectedFood. The body is filled
            // later, when DoVisualRefresh runs.
            TopFoodListSlotClicked(slotLeftMost, ikLeftMost, true);
        }
    }

    /// <summary>
    /// Creates the requirement grid inside notCraftingGroup, so it is shown only while the selected
    /// food is not being crafted.
    /// </summary>
    void SetupProductionSlots() {
        productionAreaSlotContainer = Instantiate(materialRequirementPrefab, notCraftingGroup).GetComponent<MaterialRequirementSlotGridUI>();
        // Matches the grid's width to the production area and starts it at zero height;
        // DoInitialResize then sizes it for the block size and scale.
        productionAreaSlotContainer.GetComponent<RectTransform>().sizeDelta = new Vector2(productionArea.sizeDelta.x, 0f);
        productionAreaSlotContainer.DoInitialResize(blockSizeWithThisResolution, visibleScale, productionArea);
    }

    /// <summary>
    /// Sizes each material frame and its item and shadow images. Each flying block is then given
    /// its item's world scale and position and hidden. Because flyingBlocks[a] is indexed per
    /// child, this needs at most three children.
    /// </summary>
    void SetupMaterialAnimationGroup() {
        for (int a = 0; a < materialAnimationGroup.transform.childCount; a++) {
            Image frameImage = materialAnimationGroup.transform.GetChild(a).GetComponent<Image>();
            Image mainItemImage = FindComponent<Image>(materialAnimationGroup.transform.GetChild(a), "ItemSprite");
            Image shadowItemImage = FindComponent<Image>(materialAnimationGroup.transform.GetChild(a), "ItemShadow");
            // Halves the frame after scaling it by slotScale; for example, a 100×100 frame with
            // slotScale 1.2 becomes 60×60.
            frameImage.rectTransform.sizeDelta = new Vector2(frameImage.rectTransform.sizeDelta.x * slotScale.x * 0.5f, frameImage.rectTransform.sizeDelta.y * slotScale.y * 0.5f);
            // Dividing by the global scale factor cancels the scale that the parent canvas already
            // applies, leaving the item at half size.
            mainItemImage.rectTransform.localScale = Vector3.one * 0.5f / globalScaleFactor;
            if (ConfigData.useShadows) {
                shadowItemImage.gameObject.SetActive(true);
                shadowItemImage.transform.localScale = mainItemImage.transform.localScale;
            } else {
                shadowItemImage.gameObject.SetActive(false);
            }
            // lossyScale is the world scale, so the block, which has a different parent, appears
            // the same size as the item it copies.
            flyingBlocks[a].rectTransform.localScale = mainItemImage.rectTransform.lossyScale;
            flyingBlocks[a].rectTransform.position = mainItemImage.rectTransform.position;
            flyingBlocks[a].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// One slot in the top list for each familiar food there is; the left-most slot and its food
    /// come back for the first selection.
    /// </summary>
    void SetupTopFoodList(out TopLevelSlotWithProgress slotLeftMost, out PlayerData.InventoryKey ikLeftMost) {
        slotLeftMost = null;
        ikLeftMost = PlayerData.InventoryKey.GetNoneBlockKey();
        // Uses the default slot size for the current screen height, but never more than
        // slotSizes[2].
        blockSizeWithThisResolution = Mathf.Min(BaseMenuUI.GetDefaultSizeOfSlotInPixels(Screen.height), BaseMenuUI.slotSizes[2]);
        // Creates one slot per key of the familiar food table. The left-most slot is the first key
        // enumerated.
        foreach (World.BlockType foodBlockType in FamiliarFoodDatas.GetAllFamiliarFoodDatas().Keys) {
            TopLevelSlotWithProgress slot = Instantiate(topLevelSlotPrefab, topScrollContent.transform).GetComponent<TopLevelSlotWithProgress>();
            // Only the first slot computes slotScale and itemScale. Every later slot reuses them,
            // because slotScale is no longer zero.
            if (slotScale == Vector3.zero) {
                slot.CalculateScales(topScrollContent.transform, visibleScale, out slotScale, out itemScale, blockSizeWithThisResolution);
            }
            PlayerData.InventoryKey ik = new PlayerData.InventoryKey(foodBlockType, ConfigData.GetBlockTypeInventoryItemType(foodBlockType));
            slot.UpdateItem(slotScale, itemScale, ik);
            slot.HideProgress();
            // slot and ik are declared inside the loop body, so each listener captures its own
            // slot and key.
            slot.GetComponentInChildren<Button>().onClick.AddListener(delegate { TopFoodListSlotClicked(slot, ik); });
            if (slotLeftMost == null) {
                slotLeftMost = slot;
                ikLeftMost = ik;
            }
        }
        // The window is resized only when at least one slot exists; its height comes from the
        // first slot.
        if (slotLeftMost != null) {
            slotHeight = slotLeftMost.GetUnscaledHeight();
            ResizeWindowBasedOnSlotSize(slotHeight);
        }
    }

    /// <summary>
    /// Grows the scroll area, icon area, production area and body to fit a slot, then sets the
    /// canvas and popup heights from them. It reads the field this.slotHeight, which the caller has
    /// just set to the same value.
    /// </summary>
    void ResizeWindowBasedOnSlotSize(float slotHeight) {
        RectTransform canvasRectTransform = bodyBG.parent.GetComponent<RectTransform>();
        // Reserves four times the layout group's top-plus-bottom padding around the slot row.
        float verticalPadding = (topScrollContent.padding.top + topScrollContent.padding.bottom) * 4;
        //Scroll BG extend
        scrollBG.sizeDelta = new Vector2(scrollBG.sizeDelta.x, this.slotHeight + verticalPadding);
        //Extend Production Area lower
        productionArea.sizeDelta = new Vector2(productionArea.sizeDelta.x, productionArea.sizeDelta.y + this.slotHeight / 2f);
        // Each of these areas grows by half a slot height; for example, a slot of 80 adds 40 to
        // the production area, the icon area and the body.
        craftableIconArea.sizeDelta = new Vector2(craftableIconArea.sizeDelta.x, craftableIconArea.sizeDelta.y + this.slotHeight / 2f);
        //Extend Body BG
        bodyBG.sizeDelta = new Vector2(bodyBG.sizeDelta.x, bodyBG.sizeDelta.y + this.slotHeight / 2f);
        float totalHeight = scrollBG.sizeDelta.y + bodyBG.sizeDelta.y;
        // Keeps the popup's existing margin over the canvas. For example, popup 700 and canvas 600
        // give 100, so a new total of 650 makes the popup 750.
        float extraForPopupBG = popupBG.sizeDelta.y - canvasRectTransform.sizeDelta.y;
        canvasRectTransform.sizeDelta = new Vector2(canvasRectTransform.sizeDelta.x, totalHeight);
        popupBG.sizeDelta = new Vector2(popupBG.sizeDelta.x, totalHeight + extraForPopupBG);
        //If below or on negative y axis, move up accordingly
        RectTransform positiveButton = FindComponent<RectTransform>(transform, "PopupBG/PositiveButton");
        // If the bottom edge of the positive button falls below minus half the screen height, the
        // button is pulled back to anchored y 0.
        if (positiveButton.position.y - (positiveButton.sizeDelta.y / 2f * visibleScale.y) < -Screen.height / 2) {
            positiveButton.anchoredPosition = new Vector2(positiveButton.anchoredPosition.x, 0f);
        }
    }

    /// <summary>
    /// Runs every frame while the machine crafts anything, even when a different food is selected.
    /// It refreshes the time label, both progress bars and the skip price.
    /// </summary>
    void Update() {
        //Update remote locked timer
        if (ffmData != null && ffmData.GetBlockTypeOfItemBeingCrafted() != World.BlockType.None) {
            FamiliarFoodDatas.FamiliarFoodData itemBeingCrafted = FamiliarFoodDatas.GetFamiliarFoodData(ffmData.GetBlockTypeOfItemBeingCrafted());
            long ticksLeft = ffmData.GetTimeLeftInTicks();
            if (ticksLeft > 0) {
                TimeSpan timeRemaining = new TimeSpan(ticksLeft);
                timeLeftLabel.text = TextManager.ParseTimespan(timeRemaining, 2, true, true, true, true);
                // The total craft time, converted from hours to ticks.
                double totalTicksForCrafting = new TimeSpan(itemBeingCrafted.GetTotalTimeRequiredToCraftInHours(), 0, 0).Ticks;
                float progressPercentage = 1f;
                if (totalTicksForCrafting != 0) {
                    // long divided by double is a double division. For example, with 2 hours total
                    // and 30 minutes left, progress is 1 − 0.25 = 0.75. A zero total leaves
                    // progress at 1.
                    progressPercentage = 1f - ((float)(ticksLeft / totalTicksForCrafting));
                }
                UpdateTopLevelProgressBar(progressPercentage);
                // The body bar and the skip price are shown only when the crafting group for the
                // running food is visible.
                if (productionAreaCraftingVisible && itemBeingCrafted != null) {
                    mainProgress.SetProgress(progressPercentage);
                    produceButtonLabel.text = FamiliarFoodDatas.GetPriceForTimeReduction(ticksLeft).ToString();
                }
            } else {
                // This branch runs only once after completion, because setting the bar to 1 makes
                // the check false on later frames. It needs selectedFood to be non-null.
                if (mainProgress.currentValue != 1f) {
                    //Just in case
                    progressBarAnimation.gameObject.SetActive(false);
                    mainProgress.SetProgress(1f);
                    UpdateTopLevelProgressBar(1f);
                    //Refresh UI
                    PlayerData.InventoryKey showingProductKey = new PlayerData.InventoryKey(selectedFood.GetFoodBlockType(), PlayerData.InventoryItemType.blueprintsItem);
                    // Redraws the body in its finished state, which switches the button to Collect
                    // and stops the ingredient animations.
                    UpdateProductionArea(showingProductKey);
                    UpdateMainIconArea(showingProductKey);
                }
            }
        }
    }

    /// <summary>
    /// Requires SetFFMUIValues to have set ffmData first. The object is activated at hidden scale
    /// so that the show tween can grow it.
    /// </summary>
    public override void DoVisualRefresh() {
        gameObject.SetActive(true);
        transform.localScale = hiddenScale;
        headerLabel.text = headerText;
        // Re-syncs the cached crafting type from the machine before the display logic compares it
        // with selectedFood.
        itemBeingCrafted = ffmData.GetBlockTypeOfItemBeingCrafted();
        if (selectedFood != null) {
            PlayerData.InventoryKey showingProductKey = new PlayerData.InventoryKey(selectedFood.GetFoodBlockType(), PlayerData.InventoryItemType.blueprintsItem);
            UpdateProductionArea(showingProductKey);
            UpdateMainIconArea(showingProductKey);
        }
        if (ffmData.HasCraftingFinished()) {
            UpdateTopLevelProgressBar(1f);
        } else {
            // Uses the default progress of 0 for an unfinished production. Update writes the real
            // value on the next frame.
            UpdateTopLevelProgressBar();
        }
    }

    public override bool DoesMenuNeedBlackVeil() {
        return true;
    }

    /// <summary>
    /// Waits one frame, then tweens down to hidden scale. The completion handler finds this
    /// instance through the tween context that DefaultUIAnimation sets.
    /// </summary>
    protected override IEnumerator DoHideAnimation(bool doInstant = false) {
        yield return null;
        Action<ITween<Vector3>> doAfterTween = (tween) => {
            FFMUI target = (FFMUI)tween.context;
            target.HideCompleted();
        };
        DefaultUIAnimation(hiddenScale, MenuTweenState.Hidden, false, doAfterTween);
    }

    /// <summary>
    /// Mirrors the hide path; ShowCompleted marks the menu Visible, which releases the waiting
    /// flying-block coroutines.
    /// </summary>
    protected override IEnumerator DoShowAnimation(bool doInstant = false) {
        yield return null;
        Action<ITween<Vector3>> doAfterTween = (tween) => {
            FFMUI target = (FFMUI)tween.context;
            target.ShowCompleted();
        };
        DefaultUIAnimation(visibleScale, MenuTweenState.Visible, false, doAfterTween);
    }

    /// <summary>
    /// Both callers pass forced as false, so the menu stays in the Tweening state until the
    /// completion handler sets its final state. The forced branch snaps the scale and stops a
    /// running tween.
    /// </summary>
    void DefaultUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween) {
        if (forced) {
            tweenState = newState;
            if (scaleUITween != null && scaleUITween.isRunning()) {
                scaleUITween.stop(true, true);
            }
            transform.localScale = newLocalScale;
        } else {
            tweenState = MenuTweenState.Tweening;
            scaleUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
            scaleUITween.start();
        }
    }

    /// <summary>
    /// Deactivating the GameObject also stops every coroutine running on this component, including
    /// the flying blocks.
    /// </summary>
    void HideCompleted() {
        tweenState = MenuTweenState.Hidden;
        gameObject.SetActive(false);
    }

    void ShowCompleted() {
        tweenState = MenuTweenState.Visible;
    }
    #endregion

    #region AnimationCrafting
    /// <summary>
    /// StopAllCoroutines ends every coroutine on this component, not only the flight coroutines.
    /// The pump is stopped and cleared so the next impact can start a new one, and all flying
    /// blocks are hidden.
    /// </summary>
    void StopAllFlyingAnimations() {
        StopAllCoroutines();
        if (craftingPump != null && craftingPump.isRunning()) {
            craftingPump.stop(true, true);
        }
        craftingPump = null;
        for (int a = 0; a < flyingBlocks.Length; a++) {
            flyingBlocks[a].gameObject.SetActive(false);
        }
    }

    void PrepareFlyingAnimationForIndex(int i, Image item) {
        // Copies the index into a local before handing it to the coroutine.
        int index = i;
        StartCoroutine(MoveFlyingBlockCurved(index, item));
    }

    /// <summary>
    /// Waits until the menu is Visible, then waits index × 0.75 s, so the blocks start at 0, 0.75
    /// and 1.5 s. Each block then loops forever: it flies from its ingredient to the main icon in
    /// 0.75 s, triggers a pump, hides, and waits 1.5 s. That gives a 2.25 s cycle in which one
    /// block flies at a time.
    /// </summary>
    IEnumerator MoveFlyingBlockCurved(int index, Image item) {
        //Check if and wait for until ui visible
        yield return new WaitUntil(() => { return tweenState == MenuTweenState.Visible; });
        yield return new WaitForSeconds(flyingBlockAnimDuration * index);
        Image slotItem = item;
        Image flyingBlock = flyingBlocks[index];
        //Set flying block properties
        flyingBlock.rectTransform.position = slotItem.rectTransform.position;
        flyingBlock.sprite = slotItem.sprite;
        flyingBlock.rectTransform.sizeDelta = slotItem.rectTransform.sizeDelta;
        flyingBlock.rectTransform.localRotation = Quaternion.Euler(Vector3.zero);
        flyingBlock.gameObject.SetActive(true);
        Vector3 startPos = flyingBlock.rectTransform.position;
        Vector3 endPos = craftableMainIcon.rectTransform.position;
        // Captured before the first flight; the pump handler restores the icon to this scale.
        Vector2 defaultItemScale = craftableMainIcon.rectTransform.localScale;
        Vector3 bend = flyingBlockAnimBend;
        // Block 0 curves with the bend mirrored, block 1 flies in a straight line, and block 2
        // curves the other way.
        if (index == 0) {
            bend.x *= -1f;
        } else if (index == 1) {
            bend.x = 0f;
        }
        //(Re-)move from block to main icon
        while (true) {
            float timer = flyingBlockAnimDuration;
            do {
                // The value rises from 0 toward 1 as the timer counts down. The sine term peaks at
                // 0.5, where the full bend is applied, and is 0 at both ends.
                float distance = 1f - (timer / flyingBlockAnimDuration);
                Vector3 currentPos = Vector3.Lerp(startPos, endPos, distance);
                currentPos.x += (bend.x * Mathf.Sin(Mathf.Clamp01(distance) * Mathf.PI));
                currentPos.y += (bend.y * Mathf.Sin(Mathf.Clamp01(distance) * Mathf.PI));
                currentPos.z += (bend.z * Mathf.Sin(Mathf.Clamp01(distance) * Mathf.PI));
                // Spins the block one full turn over the flight.
                flyingBlock.rectTransform.localEulerAngles = new Vector3(0, 0, distance * 360);
                flyingBlock.rectTransform.position = currentPos;
                yield return null;
                timer -= Time.deltaTime;
            } while (timer > 0);
            //Pump main icon upon impact
            if (craftingPump == null || (craftingPump != null && !craftingPump.isRunning())) {
                // Scales the icon to 1.075 times its captured scale over 0.3 s, ping-pongs back
                // once, and the completion handler then forces the exact captured scale.
                craftingPump = craftableMainIcon.rectTransform.ZKlocalScaleTo(defaultItemScale * mainIconPumpAfterAnim, 0.3f);
                craftingPump.setLoops(LoopType.PingPong, 1, 0f).setEaseType(EaseType.ExpoOut).setTimeScale(1.5f).setContext(this).setCompletionHandler((tween) => {
                    if (tween != null && tween.context != null) {
                        FFMUI target = (FFMUI)tween.context;
                        if (target != null) {
                            target.craftableMainIcon.rectTransform.localScale = defaultItemScale;
                        }
                    }
                }).start();
            }
            //Reset flying block
            flyingBlock.rectTransform.localRotation = Quaternion.Euler(Vector3.zero);
            flyingBlock.rectTransform.position = startPos;
            flyingBlock.gameObject.SetActive(false);
            // Stays hidden for the other two blocks' flight time, 0.75 × 2 = 1.5 s, before showing
            // again at the start position.
            yield return new WaitForSeconds(flyingBlockAnimDuration * (flyingBlocks.Length - 1));
            flyingBlock.gameObject.SetActive(true);
        }
    }
    #endregion

    #region Outside
    /// <summary>
    /// Static entry point that runs before the menu opens. It stores the map point and casts the
    /// world item to the machine interface. It then asks the server to lock the item for editing,
    /// or reports false at once when there is no network client.
    /// </summary>
    public static void SetFFMUIValues(BasicTypes.Vector2i mapPoint, WorldItemBase wib, Action<bool> lockRequestResultAction = null) {
        currentMapPoint = mapPoint;
        ffmData = (IFAMFoodMachine)wib;
        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.OpenWrenchMenu, World.BlockType.FAMFoodMachine);
        if (ControllerHelper.networkClient != null) {
            // The callback is registered before the request is sent, so the server's answer
            // reaches ItemLockResult and the caller's optional action.
            ControllerHelper.networkClient.actionManagedToLockWorldItemForEditing = (res) => {
                ItemLockResult(res);
                lockRequestResultAction?.Invoke(res);
            };
            OutgoingMessages.TryToSecureWorldItemForEditing(currentMapPoint);
        } else {
            ItemLockResult(false);
            lockRequestResultAction?.Invoke(false);
        }
    }

    /// <summary>
    /// Has no body, so the lock result reaches callers only through lockRequestResultAction.
    /// </summary>
    static void ItemLockResult(bool canUse) {
    }

    /// <summary>
    /// Draws the selected food's icon. When the machine crafts that food, the icon area shows the
    /// ingredient animation; otherwise it shows the buy-now button and price. selectionKept lets a
    /// running animation continue.
    /// </summary>
    void UpdateMainIconArea(PlayerData.InventoryKey foodType, bool selectionKept = false) {
        craftableMainIcon.enabled = true;
        FamiliarFoodDatas.FamiliarFoodData foodData = FamiliarFoodDatas.GetFamiliarFoodData(foodType.blockType);
        craftableMainIcon.sprite = ControllerHelper.genericStorage.GetSpriteForUI(foodType);
        Functions.SetImageHSL(foodType.itemType, foodType.blockType, craftableMainIcon);
        craftableMainIcon.SetNativeSize();
        // Integer division sets the multiplier: a block size of 64 gives 2, 48 gives 1, and values
        // below 32 give 0.
        craftableMainIcon.rectTransform.sizeDelta *= blockSizeWithThisResolution / 32;
        // Compares against selectedFood, not the argument, so selectedFood must already be set.
        bool isCrafting = this.itemBeingCrafted == selectedFood.GetFoodBlockType();
        buyNowButton.gameObject.SetActive(!isCrafting);
        buyNowLabel.gameObject.SetActive(!isCrafting);
        materialAnimationGroup.gameObject.SetActive(isCrafting);
        if (!isCrafting) {
            StopAllFlyingAnimations();
            buyNowButtonLabel.text = TextManager.SeparateThousandsWithSpaces(foodData.GetInstantBuyPriceWithTimeAdded());
        } else {
            // An unfinished production animates its ingredients; a finished one calls the group
            // update with crafting false, which hides the ingredient images and stops the flights.
            if (!ffmData.HasCraftingFinished()) {
                UpdateMaterialAnimationGroup(foodData, true, selectionKept);
            } else {
                UpdateMaterialAnimationGroup(foodData, false);
            }
        }
    }

    /// <summary>
    /// Fills the body for the selected food. When that food is not in the machine, it shows the
    /// material grid and a produce button enabled only when materials suffice. When it is in the
    /// machine, it shows a Collect state if finished, or a blue gem-priced button while time is
    /// left.
    /// </summary>
    void UpdateProductionArea(PlayerData.InventoryKey foodType) {
        FamiliarFoodDatas.FamiliarFoodData foodData = FamiliarFoodDatas.GetFamiliarFoodData(foodType.blockType);
        craftableTitleLabel.text = TextManager.GetBlockTypeName(foodType.blockType);
        timeRequiredForCraftingLabel.text = TextManager.ParseTimespan(new TimeSpan(foodData.GetTotalTimeRequiredToCraftInHours(), 0, 0), 2, true, true, false, false);
        bool isCrafting = itemBeingCrafted == selectedFood.GetFoodBlockType();
        notCraftingGroup.gameObject.SetActive(!isCrafting);
        craftingGroup.gameObject.SetActive(isCrafting);
        // Reset on every redraw; it becomes true again only in the unfinished-crafting branch
        // below.
        productionAreaCraftingVisible = false;
        if (!isCrafting) {
            productionAreaSlotContainer.UpdateInfo(foodData);
            bool craftable;
            bool materialsMet = MaterialRequirementsMet(foodData);
            // The button is disabled when any material is short, and its sprite switches to the
            // inactive one.
            produceButton.enabled = materialsMet;
            craftable = materialsMet;
            produceButtonLabel.text = TextManager.GetText("Produce");
            if (craftable) {
                produceButton.image.sprite = ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(UISpriteStorage.ButtonSprites.GreenButton);
            } else {
                produceButton.image.sprite = ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(UISpriteStorage.ButtonSprites.InactiveButtonFloat);
            }
            produceButtonGemIcon.gameObject.SetActive(false);
        } else {
            // Always clickable while this food is in the machine, for either Collect or finish
            // with gems.
            produceButton.enabled = true;
            long ticksLeft = ffmData.GetTimeLeftInTicks();
            bool craftingFinished = ticksLeft <= 0;
            productionCompleteLabel.gameObject.SetActive(craftingFinished);
            productionInProgressLabel.gameObject.SetActive(!craftingFinished);
            timeLeftTitleLabel.gameObject.SetActive(!craftingFinished);
            timeLeftLabel.gameObject.SetActive(!craftingFinished);
            finishNowLabel.gameObject.SetActive(!craftingFinished);
            if (craftingFinished) {
                produceButton.image.sprite = ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(UISpriteStorage.ButtonSprites.GreenButton);
                produceButtonLabel.text = TextManager.GetText("Collect");
                produceButtonGemIcon.gameObject.SetActive(false);
                mainProgress.SetProgress(1f);
                progressBarAnimation.gameObject.SetActive(false);
            } else {
                // The button label is not set here; Update writes the skip price into it each
                // frame.
                productionAreaCraftingVisible = true;
                progressBarAnimation.gameObject.SetActive(true);
                produceButtonGemIcon.gameObject.SetActive(true);
                produceButton.image.sprite = ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(UISpriteStorage.ButtonSprites.BlueButton);
            }
        }
    }

    /// <summary>
    /// Only the slot whose food matches the machine's crafting type shows a bar, and every other
    /// slot's bar is hidden. When the machine is idle, no food slot matches, so every bar is
    /// hidden.
    /// </summary>
    void UpdateTopLevelProgressBar(float progress = 0f) {
        for (int a = 0; a < topScrollContent.transform.childCount; a++) {
            TopLevelSlotWithProgress slot = topScrollContent.transform.GetChild(a).GetComponent<TopLevelSlotWithProgress>();
            if (slot.GetItemType().blockType == ffmData.GetBlockTypeOfItemBeingCrafted()) {
                slot.SetProgress(progress);
            } else {
                slot.HideProgress();
            }
        }
    }

    /// <summary>
    /// True only if every requirement has at least its required count in the player's inventory. An
    /// empty requirement list returns true, and the check stops at the first shortfall.
    /// </summary>
    bool MaterialRequirementsMet(FamiliarFoodDatas.FamiliarFoodData foodData) {
        List<FamiliarFoodDatas.FoodRequirementTuple> requirements = foodData.GetItemRequirements();
        for (int a = 0; a < requirements.Count; a++) {
            if (StaticPlayer.playerData.GetCount(requirements[a].itemType) < requirements[a].requiredAmount) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Shows one child per requirement and hides the rest, with item and shadow images visible only
    /// while crafting. Unless keepAnimation is set, it stops existing flights and starts a new one
    /// for each shown ingredient.
    /// </summary>
    void UpdateMaterialAnimationGroup(FamiliarFoodDatas.FamiliarFoodData foodData, bool crafting, bool keepAnimation = false) {
        if (!keepAnimation) {
            StopAllFlyingAnimations();
        }
        List<FamiliarFoodDatas.FoodRequirementTuple> requirements = foodData.GetItemRequirements();
        for (int a = 0; a < materialAnimationGroup.transform.childCount; a++) {
            RectTransform container = materialAnimationGroup.transform.GetChild(a).GetComponent<RectTransform>();
            if (a < requirements.Count) {
                container.gameObject.SetActive(true);
                Image mainItemImage = FindComponent<Image>(container, "ItemSprite");
                Image shadowItemImage = FindComponent<Image>(container, "ItemShadow");
                mainItemImage.gameObject.SetActive(crafting);
                shadowItemImage.gameObject.SetActive(crafting);
                if (crafting) {
                    PlayerData.InventoryKey ingredientIK = requirements[a].itemType;
                    mainItemImage.sprite = ControllerHelper.genericStorage.GetSpriteForUI(ingredientIK);
                    Functions.SetImageHSL(ingredientIK.itemType, ingredientIK.blockType, mainItemImage);
                    mainItemImage.SetNativeSize();
                    int correctScaleMp = blockSizeWithThisResolution / 32;
                    mainItemImage.rectTransform.sizeDelta *= correctScaleMp;
                    if (ConfigData.useShadows) {
                        shadowItemImage.sprite = mainItemImage.sprite;
                        shadowItemImage.SetNativeSize();
                        // The shadow copies the item's final size, so both images match after the
                        // integer scale is applied.
                        shadowItemImage.rectTransform.sizeDelta = mainItemImage.rectTransform.sizeDelta;
                    }
                    if (!keepAnimation) {
                        PrepareFlyingAnimationForIndex(a, mainItemImage);
                    }
                } else {
                    // Reached when crafting has finished; the flights stop and only the empty
                    // frames stay visible.
                    StopAllFlyingAnimations();
                }
            } else {
                container.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Called after production has been confirmed. It re-reads the machine from the world by map
    /// point, takes it as the source of the crafting food, and removes each required material from
    /// the local inventory, casting the amount to short. It then redraws the body and icon.
    /// </summary>
    public void CraftingStarted() {
        ffmData = ControllerHelper.worldController.world.GetWorldItemData(currentMapPoint) as IFAMFoodMachine;
        PlayerData.InventoryKey foodType = new PlayerData.InventoryKey(ffmData.GetBlockTypeOfItemBeingCrafted(), PlayerData.InventoryItemType.blueprintsItem);
        FamiliarFoodDatas.FamiliarFoodData foodData = FamiliarFoodDatas.GetFamiliarFoodData(foodType.blockType);
        List<FamiliarFoodDatas.FoodRequirementTuple> requirements = foodData.GetItemRequirements();
        for (int a = 0; a < requirements.Count; a++) {
            StaticPlayer.playerData.RemoveItemsFromInventory(requirements[a].itemType, (short)requirements[a].requiredAmount);
        }
        itemBeingCrafted = foodType.blockType;
        UpdateProductionArea(foodType);
        UpdateMainIconArea(foodType);
    }

    /// <summary>
    /// Marks the machine idle locally and adds the collected food to the inventory. It then
    /// redraws, hides every top progress bar because no slot matches an idle machine, and opens a
    /// claim popup.
    /// </summary>
    public void FoodCollected(PlayerData.InventoryKey collectedType) {
        ffmData = ControllerHelper.worldController.world.GetWorldItemData(currentMapPoint) as IFAMFoodMachine;
        itemBeingCrafted = World.BlockType.None;
        StaticPlayer.playerData.AddItemToInventory(collectedType);
        UpdateProductionArea(collectedType);
        UpdateMainIconArea(collectedType);
        UpdateTopLevelProgressBar();
        GenericClaimPopupUI.SetPopupValue(collectedType, PopupMode.JustAction, TextManager.GetBlockTypeName(collectedType.blockType) + " Produced!", 1, TextManager.GetText("Collect"), "Cancel");
        ControllerHelper.rootUI.OnOrOffMenu(typeof(GenericClaimPopupUI));
    }

    /// <summary>
    /// The local named itemBeingCrafted holds food data and hides the field of the same name. With
    /// enough gems, it shows a loader and sends the skip-time message, closing the top-most menu
    /// when called from a popup. Otherwise it offers a buy-more-gems popup.
    /// </summary>
    void FinishProductionWithGems(bool calledFromPopup) {
        FamiliarFoodDatas.FamiliarFoodData itemBeingCrafted = FamiliarFoodDatas.GetFamiliarFoodData(ffmData.GetBlockTypeOfItemBeingCrafted());
        int priceToFinishNow = FamiliarFoodDatas.GetPriceForTimeReduction(ffmData.GetTimeLeftInTicks());
        bool doesPlayerHaveEnoughGems = StaticPlayer.playerData.DoesPlayerHaveEnoughFor(priceToFinishNow);
        if (doesPlayerHaveEnoughGems) {
            //Show loading
            LoadingScreenController.ShowLoading(TextManager.GetText("Purchasing"));
            OutgoingMessages.SendSkipWaitingTimeMessage(currentMapPoint, ffmData as WorldItemBase, new PlayerData.InventoryKey(itemBeingCrafted.GetFoodBlockType(), PlayerData.InventoryItemType.blueprintsItem));
            //Send close
            if (calledFromPopup) {
                ControllerHelper.rootUI.OnOrOffMenu(ControllerHelper.rootUI.GetTopMostMenuItem());
            }
        } else {
            PopupBuyMoreGems.SetupInformation("Not Enough Gems!", "You don't have enough Gems for immediate Production.", "", "Get more!", () => {
                ControllerHelper.audioManager.PlayButtonClick();
                ControllerHelper.rootUI.OnOrOffMenu(typeof(PopupBuyMoreGems));
                // Replaces this menu with the shop and opens shop category 1.
                ControllerHelper.rootUI.SwapToMenu(typeof(FFMUI), typeof(MainMenuShop), false);
                MainMenuShop shop = (MainMenuShop)ControllerHelper.rootUI.GetMenufromCache(typeof(MainMenuShop));
                if (shop) {
                    MainMenuShopLogic logic = shop.GetComponent<MainMenuShopLogic>();
                    logic.LoadCategory(1);
                }
            });
            if (calledFromPopup) {
                // From a popup, the gem popup takes the calling popup's place; otherwise it opens
                // on top of this menu.
                ControllerHelper.rootUI.SwapToMenu(ControllerHelper.rootUI.GetTopMostMenuItem(), typeof(PopupBuyMoreGems), false);
            } else {
                ControllerHelper.rootUI.OnOrOffMenu(typeof(PopupBuyMoreGems));
            }
        }
    }

    /// <summary>
    /// Charges the gems and adds the item to the local inventory, then shows a claim popup. The
    /// machine's own state is not touched.
    /// </summary>
    public void BuyNowComplete(int actualPrice, PlayerData.InventoryKey boughtItem) {
        StaticPlayer.playerData.UseGemsIfPossible(actualPrice);
        StaticPlayer.playerData.AddItemToInventory(boughtItem);
        GenericClaimPopupUI.SetPopupValue(boughtItem, PopupMode.JustAction, TextManager.GetBlockTypeName(boughtItem.blockType) + " Produced!", 1, TextManager.GetText("Collect"), "Cancel");
        ControllerHelper.rootUI.OnOrOffMenu(typeof(GenericClaimPopupUI));
    }

    /// <summary>
    /// Re-reads the machine and sets the cached crafting type from the key, then redraws for the
    /// currently selected food.
    /// </summary>
    public void BuyTimeSkipComplete(PlayerData.InventoryKey ik) {
        ffmData = ControllerHelper.worldController.world.GetWorldItemData(currentMapPoint) as IFAMFoodMachine;
        itemBeingCrafted = ik.blockType;
        PlayerData.InventoryKey showingProductKey = new PlayerData.InventoryKey(selectedFood.GetFoodBlockType(), PlayerData.InventoryItemType.blueprintsItem);
        UpdateProductionArea(showingProductKey);
        UpdateMainIconArea(showingProductKey);
        UpdateTopLevelProgressBar();
    }
    #endregion

    #region Buttons
    /// <summary>
    /// Drops the lock callback and releases the item on the server, stops the animations, and
    /// resets the shared static state. After this, ffmData is null, so Update stops polling.
    /// </summary>
    void ClearData() {
        ShowOverUI.Hide();
        if (ControllerHelper.networkClient != null) {
            ControllerHelper.networkClient.actionManagedToLockWorldItemForEditing = null;
            //Release world item for other users
            OutgoingMessages.ReleaseWorldItem();
        }
        StopAllFlyingAnimations();
        currentMapPoint = BasicTypes.Vector2i.GetZero();
        ffmData = null;
        productionAreaCraftingVisible = false;
    }

    /// <summary>
    /// The forced path from SetupMenu skips the input gate, the click sound and the body redraw,
    /// and only moves the border and sets the selection.
    /// </summary>
    void TopFoodListSlotClicked(TopLevelSlotWithProgress slot, PlayerData.InventoryKey foodType, bool forced = false) {
        ShowOverUI.Hide();
        if (forced) {
            selectionBorder.gameObject.SetActive(true);
            selectionBorder.SetParent(slot.transform);
            selectionBorder.localScale = slotScale;
            selectionBorder.anchoredPosition = Vector2.zero;
            selectedFood = FamiliarFoodDatas.GetFamiliarFoodData(foodType.blockType);
        } else {
            if (!ShouldWeHandleButtonPress()) {
                return;
            }
            ControllerHelper.audioManager.PlayButtonClick();
            selectionBorder.gameObject.SetActive(true);
            selectionBorder.SetParent(slot.transform);
            selectionBorder.localScale = slotScale;
            selectionBorder.anchoredPosition = Vector2.zero;
            FamiliarFoodDatas.FamiliarFoodData temp = FamiliarFoodDatas.GetFamiliarFoodData(foodType.blockType);
            // Re-clicking the food that is already selected keeps the running flights instead of
            // restarting them.
            bool keepAnims = selectedFood == temp;
            selectedFood = temp;
            UpdateProductionArea(foodType);
            UpdateMainIconArea(foodType, keepAnims);
        }
    }

    /// <summary>
    /// The buy path depends on the cached machine state, not on the selected food. An idle machine
    /// allows an instant purchase after checks for gems and inventory space. A busy machine shows
    /// either the running-production popup or the collect-first popup.
    /// </summary>
    public void BuyNowButtonPressed() {
        ShowOverUI.Hide();
        if (!ShouldWeHandleButtonPress()) {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        PlayerData.InventoryKey selectedFoodIK = new PlayerData.InventoryKey(selectedFood.GetFoodBlockType(), PlayerData.InventoryItemType.blueprintsItem);
        //Check if ffm is idle
        if (itemBeingCrafted == World.BlockType.None) {
            int actualPrice = selectedFood.GetInstantBuyPriceWithTimeAdded();
            bool doesPlayerHaveEnoughGems = StaticPlayer.playerData.DoesPlayerHaveEnoughFor(actualPrice);
            if (doesPlayerHaveEnoughGems) {
                //Confirm with player
                PickUpResult pur = StaticPlayer.playerData.CanPlayerPick(selectedFoodIK, 1, false);
                // All and Partial both count as room for one item. NoSpace gets a popup, and any
                // other result shows a brief stack-full notice at the buy button.
                if (pur == PickUpResult.All || pur == PickUpResult.Partial) {
                    //Error check passed 
                    BluePopupUI.SetPopupValue(PopupMode.OkAndCancel, TextManager.GetText("Confirm Purchase"), TextManager.GetText("Are you sure you want to purchase <#bcf910>") + TextManager.GetBlockTypeName(selectedFoodIK.blockType) + TextManager.GetText("</color> for ") + TextManager.SeparateThousandsWithSpaces(actualPrice) + " Gems?", TextManager.GetText("Buy"), TextManager.GetText("Close"), () => {
                        //Show loading
                        LoadingScreenController.ShowLoading(TextManager.GetText("Producing"));
                        //Send buying message
                        OutgoingMessages.SendInstantBuyFAMFoodMessage(currentMapPoint, (WorldItemBase)ffmData, selectedFoodIK);
                    });
                    ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
                } else if (pur == PickUpResult.NoSpace) {
                    BluePopupUI.SetPopupValue(PopupMode.JustAction, TextManager.GetText("Inventory is Full"), TextManager.GetText("Your inventory is full, please make room for one item and try again!"), TextManager.GetText("Close"), "Cancel");
                    ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
                } else {
                    //Small flash "stack full"
                    ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.StackFull, FindComponent<Transform>(buyNowButton.transform, "Hitbox"));
                }
            } else {
                PopupBuyMoreGems.SetupInformation("Not Enough Gems!", "You don't have enough Gems to buy <#bcf910>" + TextManager.GetBlockTypeName(selectedFoodIK.blockType) + TextManager.GetText("</color>") + ".", "", "Get more!", () => {
                    ControllerHelper.audioManager.PlayButtonClick();
                    ControllerHelper.rootUI.OnOrOffMenu(typeof(PopupBuyMoreGems));
                    ControllerHelper.rootUI.SwapToMenu(typeof(FFMUI), typeof(MainMenuShop), false);
                    MainMenuShop shop = (MainMenuShop)ControllerHelper.rootUI.GetMenufromCache(typeof(MainMenuShop));
                    if (shop) {
                        MainMenuShopLogic logic = shop.GetComponent<MainMenuShopLogic>();
                        logic.LoadCategory(1);
                    }
                });
                ControllerHelper.rootUI.OnOrOffMenu(typeof(PopupBuyMoreGems));
            }
        } else {
            // While another production is still running, the popup offers to finish it with gems
            // through FinishProductionWithGems, called from the popup.
            if (!ffmData.HasCraftingFinished()) {
                //Crafting another is going on
                ProductionRunningUI.SetProductionRunningValues(TextManager.GetText("Production Running"), TextManager.GetText("Only one production can run at a time."), TextManager.GetText("Finish the previous production with Gems?"), ffmData as WorldItemBase, () => {
                    FinishProductionWithGems(true);
                }, null, 1);
                ControllerHelper.rootUI.OnOrOffMenu(typeof(ProductionRunningUI));
            } else {
                //Crafting is finished, finish it first
                BluePopupUI.SetPopupValue(PopupMode.JustAction, TextManager.GetText("Collect First!"), TextManager.GetText("Only one item can be produced at a time, collect your <#bcf910>") + TextManager.GetBlockTypeName(itemBeingCrafted) + TextManager.GetText("</color> to continue!"), TextManager.GetText("Close"), "Cancel");
                ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
            }
        }
    }

    /// <summary>
    /// When the machine is idle, it confirms and sends a craft request if materials suffice, and
    /// does nothing otherwise. When the selected food is in the machine, it collects the food or
    /// offers to finish with gems. When a different food is in the machine, it shows the same
    /// popups as the buy path.
    /// </summary>
    public void ProduceButtonPressed() {
        ShowOverUI.Hide();
        if (!ShouldWeHandleButtonPress()) {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        PlayerData.InventoryKey selectedFoodIK = new PlayerData.InventoryKey(selectedFood.GetFoodBlockType(), PlayerData.InventoryItemType.blueprintsItem);
        if (itemBeingCrafted == World.BlockType.None) {
            //Start production or notify of res missing
            if (MaterialRequirementsMet(selectedFood)) {
                BluePopupUI.SetPopupValue(PopupMode.OkAndCancel, TextManager.GetText("Confirm Production"), TextManager.GetText("Are you sure you want to spend the resources and start producing <#bcf910>") + TextManager.GetBlockTypeName(selectedFoodIK.blockType) + TextManager.GetText("</color>") + "?", TextManager.GetText("Produce"), TextManager.GetText("Cancel"), () => {
                    //Send production start request
                    OutgoingMessages.SendCraftFAMFoodMessage(currentMapPoint, (WorldItemBase)ffmData, selectedFoodIK);
                    //Show loader
                    LoadingScreenController.ShowLoading(TextManager.GetText("Producing"));
                });
                ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
            }
        } else {
            // Both the cached type and the machine's own type must equal the selected food before
            // a collect or a gem finish is allowed.
            if (selectedFood.GetFoodBlockType() == itemBeingCrafted && ffmData.GetBlockTypeOfItemBeingCrafted() == selectedFood.GetFoodBlockType()) {
                if (ffmData.HasCraftingFinished()) {
                    //Give item
                    PickUpResult pur = StaticPlayer.playerData.CanPlayerPick(selectedFoodIK, 1, false);
                    // Collecting needs room for one item; the food arrives through FoodCollected
                    // after the server answers.
                    if (pur == PickUpResult.All || pur == PickUpResult.Partial) {
                        OutgoingMessages.SendCollectFAMFoodMessage(currentMapPoint, (WorldItemBase)ffmData, selectedFoodIK);
                        //Show loader
                        LoadingScreenController.ShowLoading(TextManager.GetText("Producing"));
                    } else if (pur == PickUpResult.NoSpace) {
                        BluePopupUI.SetPopupValue(PopupMode.JustAction, TextManager.GetText("Inventory is Full"), TextManager.GetText("Your inventory is full, please make room for one item and try again!"), TextManager.GetText("Close"), "Cancel");
                        ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
                    } else {
                        //Small flash "stack full"
                        ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.StackFull, produceButtonLabel.transform);
                    }
                } else {
                    //Pay for finish instantly
                    BluePopupUI.SetPopupValue(PopupMode.OkAndCancel, TextManager.GetText("Confirm Purchase"), TextManager.GetText("Are you sure you want to produce <#bcf910>") + TextManager.GetBlockTypeName(itemBeingCrafted) + TextManager.GetText("</color> immediately for ") + TextManager.SeparateThousandsWithSpaces(FamiliarFoodDatas.GetPriceForTimeReduction(ffmData.GetTimeLeftInTicks())) + " Gems?", TextManager.GetText("Buy"), TextManager.GetText("Close"), () => {
                        // Called with false because this confirmation is a plain popup, so no
                        // top-most menu is closed on success.
                        FinishProductionWithGems(false);
                    });
                    ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
                }
            } else {
                if (!ffmData.HasCraftingFinished()) {
                    //Crafting another is going on
                    ProductionRunningUI.SetProductionRunningValues(TextManager.GetText("Production Running"), TextManager.GetText("Only one production can run at a time."), TextManager.GetText("Finish the previous production with Gems?"), ffmData as WorldItemBase, () => {
                        FinishProductionWithGems(true);
                    }, null, 1);
                    ControllerHelper.rootUI.OnOrOffMenu(typeof(ProductionRunningUI));
                } else {
                    //Crafting is finished, finish it first
                    BluePopupUI.SetPopupValue(PopupMode.JustAction, TextManager.GetText("Collect First!"), TextManager.GetText("Only one item can be produced at a time, collect your <#bcf910>") + TextManager.GetBlockTypeName(itemBeingCrafted) + TextManager.GetText("</color> to continue!"), TextManager.GetText("Close"), "Cancel");
                    ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
                }
            }
        }
    }

    /// <summary>
    /// The hardware back button closes the menu the same way the positive button does.
    /// </summary>
    public override void HardwareBackButtonPressed() {
        PositiveButtonPressed();
    }

    /// <summary>
    /// Subject to the same input gate; it clears the shared data and releases the lock before
    /// toggling this menu off.
    /// </summary>
    public void PositiveButtonPressed() {
        if (!ShouldWeHandleButtonPress()) {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        ClearData();
        ControllerHelper.rootUI.OnOrOffMenu(typeof(FFMUI));
    }
    #endregion
}
