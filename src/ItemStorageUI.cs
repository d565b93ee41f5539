/*
 * Shows and edits the contents of a world storage item as a popup row of up to ten slots, moving
 * items between that storage and the local player's inventory. SetItemStorageUIValues is called
 * before the menu opens: it records the target storage in static fields and requests an edit lock,
 * and isLocalPlayerUsing gates every edit until the lock result arrives. SetupMenu builds the slot
 * objects once, and DoVisualRefresh lays out and fills them on each opening. Slot clicks either
 * open the slider to take items or route the inventory selection into the first empty slot. Every
 * close path ends in ClearStaticDataAfterButtonPress, which releases the lock and resets the
 * shared state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;
using BasicTypes;

public class ItemStorageUI : BaseMenuUI
{
	/// <summary>
	/// Offset from an item sprite to its drop shadow: one unit right and one unit down.
	/// </summary>
	readonly Vector3	itemShadowOffset                    = new Vector3(1f,-1f, 0f);
	static readonly 	Vector3	hiddenScale                 = globalHiddenScaleVector3;
    /// <summary>
    /// Static, so the scale computed in SetupMenu is shared by every instance and reused by the
    /// show tween.
    /// </summary>
    static Vector3      visibleScale                        = Vector3.one;

	static string 		topic                               = string.Empty;
    static string 		tapToAdd                            = string.Empty;
	static string 		positive                            = string.Empty;

	/// <summary>
	/// Set by DoVisualRefresh and cleared on close; UpdateSlotsIfOpen redraws only while it is
	/// true.
	/// </summary>
	static bool         storageOpen                         = false;
	static int 			screenWidth                         = 0;
	static int 			screenHeight                        = 0;

    /// <summary>
    /// The storage being edited is kept twice: once as the world item (for its block type and
    /// messages) and once as its IStorage view (for slot queries). SetItemStorageUIValues and
    /// UpdateSlotsIfOpen assign both together.
    /// </summary>
    static WorldItemBase       currentStorageData                  = null;
    static IStorage            currentStorage                      = null;
    static Vector2i     currentMapPoint                     = Vector2i.GetZero();
    /// <summary>
    /// Slot that the current take or store applies to; it stays -1 until a slot is clicked or an
    /// empty slot is prepared.
    /// </summary>
    static int          lastClickedStorageSlotIndex         = -1;
    static World.BlockType currentStorageType                  = World.BlockType.None;
    /// <summary>
    /// Index of the first empty slot, the only one that shows the "tap to add" text. Stores always
    /// go into this slot, and UpdateSlotsIfOpen leaves it at -1 when every slot is filled.
    /// </summary>
    static int          emptySlotButtonIndex                = 0;
    /// <summary>
    /// Number of slots the current storage offers; only this many of the maxStorageSlots prebuilt
    /// slot objects are shown and laid out.
    /// </summary>
    private static int 			currentSlotsAmount					= 10;
    private static readonly int 		maxStorageSlots						= 10;

    /// <summary>
    /// True only after the server has granted the edit lock; highlight, store and slot-click
    /// handlers return early while it is false.
    /// </summary>
    static bool 		isLocalPlayerUsing                  = false;

    readonly string     slotButtonName                      = "Button";
    readonly string     storageSlotName                     = "StorageSlot ";

    /// <summary>
    /// Integer ratio of the slot size to 32 pixels; SetupSlotButton multiplies each sprite's native
    /// size by it.
    /// </summary>
    float               ourBlockSizeMultiplier              = 0;
    Button              positiveButton                      = null;
    RectTransform       blueBG                              = null;
    RectTransform       bodyBG                              = null;
    RectTransform       popupBG                             = null;
    RectTransform       slotScaleGroup                      = null;
    TextMeshProUGUI     topicText                           = null;
    TextMeshProUGUI     positiveText                        = null;
    Transform[]         storageSlots                        = null;
    RectTransform       selectionBorder                     = null;

    ITween<Vector3>     itemStorageUITween;
    static int 			finalBlockSizeInPixels              = 0;
    Transform           selectedSlot                        = null;
    bool				glowAnimationPlaying                = false;
    /// <summary>
    /// Screen-space Y derived from the close button plus the inventory belt height; DoVisualRefresh
    /// uses it to cap how far the inventory may rise.
    /// </summary>
    float				maxInventoryY						= 0f;
    float 				minBlueBGWidth;
    InventoryControl	inventoryRef						= null;

	/// <summary>
	/// Closes the popup every frame in which the base class check for the stored map point says the
	/// menu should no longer stay open, for example when the player leaves it.
	/// </summary>
	void Update()
	{
		if(ShouldCloseMenuByPlayerValues(currentMapPoint) )
		{
			CloseByNegative();
		}
	}

    /// <summary>
    /// Looks up child components by fixed hierarchy paths; the slot array is only allocated here
    /// and is filled later by SetupMenu.
    /// </summary>
    protected override void FindOwnComponents ()
	{
        positiveButton              = FindComponent<Button>(transform, "PopupBG/PositiveButton");
        blueBG                      = FindComponent<RectTransform>(transform, "PopupBG/BodyBG/StorageBlueBG");
        bodyBG                      = FindComponent<RectTransform>(transform, "PopupBG/BodyBG");
        popupBG                     = FindComponent<RectTransform>(transform, "PopupBG");
        slotScaleGroup              = FindComponent<RectTransform>(transform, "PopupBG/BodyBG/StorageBlueBG/StorageScaleGroup");
        topicText                   = FindComponent<TextMeshProUGUI>(transform, "PopupBG/HeaderText");
        positiveText                = FindComponent<TextMeshProUGUI>(transform, "PopupBG/PositiveText");
        storageSlots                = new Transform[maxStorageSlots];
        selectionBorder             = FindComponent<RectTransform>(transform, "PopupBG/BodyBG/StorageBlueBG/StorageScaleGroup/SelectionBorder");
	}

    /// <summary>
    /// Builds the ten slot objects and sizes the backgrounds for the given screen size.
    /// inventoryRef must be assigned before the final ClearSelection call, because that call uses
    /// it.
    /// </summary>
    protected override void SetupMenu(int width, int height)
    {
		screenWidth = width;
		screenHeight = height;

		int blockSizeInPixels       = GetSizeOfSlotInPixels(width, height);
		// Integer division: a 64-pixel slot gives a ratio of 2, and a 48-pixel slot gives 1.
		int blockSizeRatio          = blockSizeInPixels / 32;
		float scaleFactor           = globalScaleFactor;
		visibleScale                = new Vector3(scaleFactor, scaleFactor, 1f);
		ourBlockSizeMultiplier      = blockSizeRatio;

        // Undoes the popup's global scale inside the slot group so the slots keep their pixel size
        // once the root is scaled to visibleScale.
        slotScaleGroup.localScale   = Vector2.one / scaleFactor;

        tapToAdd                    = TextManager.GetText("Tap to add items");
        positive                    = TextManager.GetText("Close");

		GameObject itemSlotPrefabForThisScreen  = ControllerHelper.rootUI.GetItemSlotPrefab(blockSizeInPixels);
        // The first slot is made from the prefab, and the other nine are cloned from it. Each one
        // gets its own click listener and parent through ModifyStorageSlotButtonTransform.
        GameObject firstStorageSlot             = Instantiate<GameObject>(itemSlotPrefabForThisScreen);
        RootUI.ModifyItemSlot(firstStorageSlot, SlotType.Storage);
        ModifyStorageSlotButtonTransform(firstStorageSlot.transform, 0, slotScaleGroup);
        storageSlots[0] = firstStorageSlot.transform;
		// Pixel width of the prefab's button; all later slot spacing and background sizes derive
		// from it.
		finalBlockSizeInPixels      = GetWidthInPixels(itemSlotPrefabForThisScreen.transform.Find(slotButtonName).GetComponent<RectTransform>());

        selectionBorder.localScale  = itemSlotPrefabForThisScreen.transform.Find(slotButtonName).localScale;

        for (int i = 1; i < maxStorageSlots; ++i)
        {
            GameObject newStorageSlot     = Instantiate<GameObject>(firstStorageSlot);
            RootUI.ModifyItemSlot(newStorageSlot, SlotType.Storage);
            ModifyStorageSlotButtonTransform(newStorageSlot.transform, i, slotScaleGroup);
            storageSlots[i] = newStorageSlot.transform;
        }

        inventoryRef = ControllerHelper.rootUI.GetUIElementOfType<GameplayUI>().GetInventoryControl();

        transform.localScale = visibleScale;

        // Moves the popup down by half its own height plus half a slot.
        popupBG.localPosition       = new Vector2(popupBG.localPosition.x
                                                , -popupBG.sizeDelta.y / 2f - blockSizeInPixels / 2
                                                );

        // The designed width of the blue background becomes a floor that DoVisualRefresh will not
        // go below.
        minBlueBGWidth = blueBG.sizeDelta.x;


		int blueBgWidthInPixels     = Mathf.RoundToInt(dpiFactor * 1.1f * currentSlotsAmount * finalBlockSizeInPixels);
		int blueBgHeightInPixels    = Mathf.RoundToInt(slotScaleGroup.localScale.y * finalBlockSizeInPixels * 1.25f);
		ScaleMenuBgs(blueBgWidthInPixels, blueBgHeightInPixels);

        RectTransform posButton  = positiveButton.GetComponent<RectTransform>();
        // The button's world Y is divided by the global scale to get back to unscaled units before
        // the belt height is added.
        float posButtonY         = posButton.position.y / BaseMenuUI.globalScaleFactor;

        maxInventoryY            = posButtonY + inventoryRef.GetBeltHeight();

        // Moved to the last sibling so the selection border draws above every slot in the group.
        selectionBorder.SetAsLastSibling();
        ClearSelection();
    }

    /// <summary>
    /// Runs each time the menu is shown: it sets the texts, positions the popup relative to the
    /// inventory, sizes the backgrounds for currentSlotsAmount, and fills the slots from
    /// currentStorage. It needs SetItemStorageUIValues to have run first so that currentStorage is
    /// set.
    /// </summary>
    public override void DoVisualRefresh()
    {
		topicText.text                      = topic;
		positiveText.text                   = positive;
		storageOpen                         = true;

		inventoryRef.StorageUIOpened();

		// customY is the smaller of maxInventoryY and the inventory's own maximum plus the belt
		// height. The popup is then raised by half the difference, converted by the global scale.
		float customY = maxInventoryY > inventoryRef.GetMaxInventoryY() + inventoryRef.GetBeltHeight() ? inventoryRef.GetMaxInventoryY() + inventoryRef.GetBeltHeight() : maxInventoryY;
		inventoryRef.SetCustomVisibilityStateValue(customY);
		transform.localPosition     = new Vector2(0, screenHeight / 2 - ((maxInventoryY - customY) / 2) * globalScaleFactor );
		// Starts at the hidden scale so the show tween can grow it to visibleScale.
		transform.localScale        = hiddenScale;

		int blueBgWidthInPixels     = Mathf.RoundToInt(dpiFactor * 1.1f * currentSlotsAmount * finalBlockSizeInPixels);
		int blueBgHeightInPixels    = Mathf.RoundToInt(slotScaleGroup.localScale.y * finalBlockSizeInPixels * 1.25f);

		// The minimum width keeps storages with few slots from shrinking the background below its
		// designed size.
		if(blueBgWidthInPixels < minBlueBGWidth)
		{
			blueBgWidthInPixels = (int)minBlueBGWidth;
		}

		ScaleMenuBgs(blueBgWidthInPixels, blueBgHeightInPixels);

		// All ten slots exist, and only the first currentSlotsAmount are enabled.
		for (int i = 0; i < maxStorageSlots; ++i)
		{
			if (i < currentSlotsAmount)
			{
				storageSlots[i].gameObject.SetActive(true);
			}
			else
			{
				storageSlots[i].gameObject.SetActive(false);
			}
		}

		// Spacing is 2.5% wider than a slot; for example, a 39-pixel slot gives RoundToInt(39.975)
		// = 40.
		int slotSizeInPixels = Mathf.RoundToInt(1.025f * finalBlockSizeInPixels);

		//we need to count initial item position this way for it to be correct for both even and odd amount of storage slots
        int initialSlotsXPosition = 0;

        // With a 40-pixel step, 4 slots start at -RoundToInt(1.5 * 40) = -60 and sit at -60, -20,
        // 20, 60. With 5 slots, the integer path starts at -(5/2) * 40 = -80 and runs to 80, so
        // the row is centred either way.
        if(currentSlotsAmount % 2 == 0)
        {
            initialSlotsXPosition = -Mathf.RoundToInt(((currentSlotsAmount - 1) / 2f) * slotSizeInPixels);
        }
        else
        {
            initialSlotsXPosition = -(currentSlotsAmount / 2) * slotSizeInPixels;
        }

        int initialSlotsYPosition = 0;

        for (int i = 0; i < currentSlotsAmount; ++i)
        {
            storageSlots[i].transform.localPosition = new Vector3(initialSlotsXPosition + i * slotSizeInPixels, initialSlotsYPosition);
            // Storage slots are filled in order, so indexes below the item count are occupied and
            // the rest are shown empty.
            if (i < currentStorage.GetNumberOfItems())
            {
                SetupSlotButton(storageSlots[i], currentStorage.GetInventoryKeyOfSlot(i), currentStorage.GetInventoryAmountOfSlot(i));
            }
            else
            {
                SetupEmptySlotButton(i);
            }
        }
    }

    /// <summary>
    /// Sizes the three nested backgrounds from the inner one outward. For a 400x50 blue area: the
    /// body is 424x68, and with a 40-pixel-tall button the popup is 424+56 = 480 by 68+72 = 140.
    /// </summary>
    void ScaleMenuBgs(int blueBgWidthInPixels, int blueBgHeightInPixels)
    {
        SetScaleAndSize(blueBG, blueBgWidthInPixels, blueBgHeightInPixels);

        int bodyBGWidth  = Mathf.RoundToInt(blueBgWidthInPixels * 1.06f);
        int bodyBGHeight = Mathf.RoundToInt(blueBgHeightInPixels * 1.36f);
        SetScaleAndSize(bodyBG, bodyBGWidth, bodyBGHeight);

        int popupBGWidth  = Mathf.RoundToInt(bodyBGWidth  + positiveButton.GetComponent<RectTransform>().sizeDelta.y * 1.4f);
        int popupBGHeight = Mathf.RoundToInt(bodyBGHeight + positiveButton.GetComponent<RectTransform>().sizeDelta.y * 1.8f);
        SetScaleAndSize(popupBG, popupBGWidth, popupBGHeight);
    }

    /// <summary>
    /// Cancels the given scale on an image, then sizes it to its sprite's native size times an
    /// integer pixel multiplier.
    /// </summary>
    void ReverseScaleAndSetPixelSize(Image imageToAdjust, float regularScale, int pixelMultiplier)
    {
        imageToAdjust.transform.localScale        *= 1f / regularScale;
        imageToAdjust.SetNativeSize();
        imageToAdjust.rectTransform.sizeDelta     *= pixelMultiplier;
    }

    /// <summary>
    /// Waits one frame, then tweens the popup down to the hidden scale while the inventory belt and
    /// button tween back. The completion handler reaches the instance through the tween context and
    /// deactivates it in HideCompleted.
    /// </summary>
    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        yield return null;
        Action<ITween<Vector3>> hideCompletedDelegate = tween =>
            {
                var t = (ItemStorageUI)tween.context;
                t.HideCompleted();
            };

        //hide itself
        ItemStorageUIAnimation(hiddenScale, MenuTweenState.Hidden, false, hideCompletedDelegate);

		inventoryRef.TweenBeltAndButton(true);
    }

    /// <summary>
    /// Waits one frame, then tweens the popup up to visibleScale and tweens the inventory belt and
    /// button the other way.
    /// </summary>
    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;
        Action<ITween<Vector3>> showCompletedDelegate = tween =>
            {
                var t = (ItemStorageUI)tween.context;
                t.ShowCompleted();
            };

        //animate itself to show
        ItemStorageUIAnimation(visibleScale, MenuTweenState.Visible, false, showCompletedDelegate);

		inventoryRef.TweenBeltAndButton(false);

        GameplayUI ui = ControllerHelper.rootUI.GetUIElementOfType<GameplayUI>();
        if(ui != null)
        {
            // Puts the gameplay UI just below this popup in sibling order, clamped at index 0.
            ui.transform.SetSiblingIndex(Math.Max(0, transform.GetSiblingIndex()-1));
        }
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    /// <summary>
    /// When forced, the running tween is stopped and the scale and state are set at once. Otherwise
    /// the state stays Tweening until the completion handler sets Hidden or Visible.
    /// </summary>
    void ItemStorageUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
    {
        if (forced)
        {
            tweenState = newState;
            if (itemStorageUITween != null)
            {
                itemStorageUITween.stop(true);
            }
            transform.localScale = newLocalScale;
        }
        else
        {
            tweenState = MenuTweenState.Tweening;

            // The context is this instance, so the static lambdas in the show and hide coroutines
            // can cast it back and call the completion methods.
            itemStorageUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
            itemStorageUITween.start();
        }
    }

    void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        gameObject.SetActive(false);
    }


    void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }

    /// <summary>
    /// Reparents a slot without keeping its world position, flattens its local Y and Z to 0, wires
    /// its button to StorageSlotButtonClicked with this slot's index, and names it with a two-digit
    /// suffix (index 3 becomes "StorageSlot 03").
    /// </summary>
    void ModifyStorageSlotButtonTransform(Transform ourStorageSlot, int slotButtonNumber, Transform newParent)
    {
        ourStorageSlot.SetParent(newParent, false);
        ourStorageSlot.localPosition = new Vector3(ourStorageSlot.localPosition.x, 0f, 0f);
        // slotButtonNumber is a parameter, so each listener captures its own index rather than a
        // shared loop variable.
        ourStorageSlot.Find(slotButtonName).GetComponent<Button>().onClick.AddListener(() => { StorageSlotButtonClicked(slotButtonNumber); });

        ourStorageSlot.name = storageSlotName + slotButtonNumber.ToString("D2");
    }

    /// <summary>
    /// Fills one slot with an item's sprite, colour, offset and amount. The sprite is first set to
    /// native size and then scaled by ourBlockSizeMultiplier, so calling this again on the same
    /// slot gives the same size.
    /// </summary>
    void SetupSlotButton(Transform slotButton, PlayerData.InventoryKey ik, short amount)
    {
        //-- init
		Transform spriteRenderer = slotButton.Find("Sprite");
		Transform spriteShadow = slotButton.Find("SpriteShadow");

		if (spriteShadow     != null) spriteShadow.gameObject.SetActive(true);
		spriteRenderer.gameObject.SetActive(true);

		//-- set values
        slotButton.Find("AmountText").GetComponent<TextMeshProUGUI>().text  = amount.ToString();
        slotButton.Find("TapToAddText").GetComponent<TextMeshProUGUI>().text            = string.Empty;

		spriteRenderer.GetComponent<Image>().sprite         = ControllerHelper.genericStorage.GetSpriteForUI(ik, BlockDirection.None);
        Functions.SetImageHSL(ik.itemType, ik.blockType, spriteRenderer.GetComponent<Image>());
        spriteRenderer.localPosition                        = ControllerHelper.genericStorage.GetBlockSpriteOffset(ik.blockType, BlockDirection.None);

        spriteRenderer.GetComponent<Image>().SetNativeSize();
		// Applied after SetNativeSize, so a ratio of 2 doubles the sprite's native width and
		// height.
		spriteRenderer.GetComponent<RectTransform>().sizeDelta *= ourBlockSizeMultiplier;

		// No UI sprite for this key: the image is hidden but the amount text stays.
		if (spriteRenderer.GetComponent<Image>().sprite == null)
		{
			spriteRenderer.gameObject.SetActive(false);
		}

        if (spriteShadow != null)
        {
			spriteShadow.GetComponent<Image>().sprite   = ControllerHelper.genericStorage.GetSpriteForUI(ik, BlockDirection.None);
            // The shadow copies the sprite, its offset plus itemShadowOffset, and its final size,
            // so it always lines up with the sprite.
            spriteShadow.localPosition                  = spriteRenderer.localPosition + itemShadowOffset;
			spriteShadow.GetComponent<RectTransform>().sizeDelta = spriteRenderer.GetComponent<RectTransform>().sizeDelta;
        }

		if (spriteRenderer.GetComponent<Image>().sprite == null && spriteShadow != null)
		{
			spriteShadow.gameObject.SetActive(false);
		}
    }

    /// <summary>
    /// Redraws every slot from a changed storage item while the popup is open, for example after a
    /// network update. Any open slider is dismissed first, because the amounts it was built from
    /// may no longer hold.
    /// </summary>
    static public void UpdateSlotsIfOpen(WorldItemBase wib)
    {
		// The `as` check skips world items that are not storages.
		if (storageOpen && wib as IStorage != null)
		{
			ItemStorageUI itemStorageUI = ControllerHelper.rootUI.GetUIElementOfType<ItemStorageUI>();
			if (itemStorageUI != null)
			{
                if(ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(SliderUI) )
                {
                    SliderUI slider = ControllerHelper.rootUI.GetUIElementOfType<SliderUI>();
                    slider.NegativeButtonClicked();
                }
                // Reset so the loop below can record the first empty index; a full storage leaves
                // it at -1 and no slot shows the "tap to add" text.
                emptySlotButtonIndex = -1;
                currentStorage = wib as IStorage;
                currentStorageData = wib;
                currentStorageType = wib.blockType;
                // Runs over all ten slot objects, including disabled ones, so slots beyond
                // currentSlotsAmount are cleared too.
                for (int i = 0; i < maxStorageSlots; ++i)
                {
                    if (i < currentStorage.GetNumberOfItems())
                    {
                        itemStorageUI.SetupSlotButton(itemStorageUI.storageSlots[i], currentStorage.GetInventoryKeyOfSlot(i), currentStorage.GetInventoryAmountOfSlot(i));
                    }
                    else
                    {
                        if (emptySlotButtonIndex == -1)
                        {
                            emptySlotButtonIndex = i;
                        }
                        itemStorageUI.SetupEmptySlotButton(i);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Blanks a slot's sprite, shadow and amount, and shows the "tap to add" text only when this is
    /// the first empty slot. Indexes outside 0..9 are ignored, which covers emptySlotButtonIndex
    /// stepping past the last slot.
    /// </summary>
    void SetupEmptySlotButton(int slotNumber)
    {
        if(slotNumber >= 0 && slotNumber < maxStorageSlots)
        {
            Transform slotButton = storageSlots[slotNumber];

            if(slotButton != null)
            {
                if(slotButton.Find("SpriteShadow") != null)
                {
                    slotButton.Find("SpriteShadow").gameObject.SetActive(false);
                }
                slotButton.Find("Sprite").gameObject.SetActive(false);
				slotButton.Find("AmountText").GetComponent<TextMeshProUGUI>().text       = string.Empty;
				slotButton.Find("TapToAddText").GetComponent<TextMeshProUGUI>().text             = slotNumber == emptySlotButtonIndex ? tapToAdd : string.Empty;
            }
        }
    }

    /// <summary>
    /// Moves the selection border onto a slot and starts its glow. With overrideExisting false, a
    /// glow that is already running is left alone; both the lock and the slot range are checked
    /// first.
    /// </summary>
    void HighlightSlot(int slotIndex, bool overrideExisting = true)
    {
        if(!isLocalPlayerUsing)
        {
            return;
        }
        if(slotIndex >= 0 && slotIndex < currentSlotsAmount)
        {
            if(!glowAnimationPlaying || overrideExisting)
            {
                selectedSlot                            = storageSlots[slotIndex];
                selectionBorder.gameObject.SetActive(true);
                selectionBorder.localPosition           = selectedSlot.localPosition;
                StartCoroutine(WaitingSlotGlow());
            }
        }
    }

    /// <summary>
    /// Drops the selected slot, which also ends any running glow loop, and tells the inventory to
    /// stop routing its next selection into storage.
    /// </summary>
    void ClearSelection()
    {
        selectedSlot                = null;
        selectionBorder.gameObject.SetActive(false);
        glowAnimationPlaying        = false;

		inventoryRef.PrepareForStorageItemSelection(false, null);
    }

    /// <summary>
    /// Pulses the selected slot's button alpha between its start value and 0.5. The rate of 0.5/0.7
    /// per second makes one sweep take about 1.4 seconds. The sweep reverses when t leaves 0..1,
    /// and the original colour is restored once the selection changes or is cleared.
    /// </summary>
    IEnumerator WaitingSlotGlow()
    {
        if(!glowAnimationPlaying)
        {
            glowAnimationPlaying                    = true;
            Image   slotBG                          = selectedSlot.Find("Button").GetComponent<Image>();
            float   time                            = 0.5f * (1f / 0.7f);
            float   t                               = 0f;
            float   direction                       = 1f;
            Color   startColor                      = slotBG.color;
            Color   endColor                        = startColor;
            endColor.a = 0.5f;
            Transform currentSlot                   = selectedSlot;
            while(selectedSlot != null && selectedSlot == currentSlot)    // as long as slot is selected and it's the slot that started this animation
            {
                t                                  += time * Time.deltaTime * direction;
                slotBG.color                        = Color.Lerp(startColor, endColor, t);

                if (t > 1f || t < 0f)
                {
                    t                               = Mathf.Clamp01(t);
                    direction *= -1f;
                }
                yield return null;
            }
            glowAnimationPlaying                    = false;
            slotBG.color                            = startColor;
        }
    }

    /// <summary>
    /// Removes storeAmount of an item from the inventory and adds it to storage, then notifies the
    /// server. If lastClickedStorageSlotIndex points at an occupied slot, the amount is added to
    /// that stack; otherwise a new stack is appended. The call does nothing without modify rights,
    /// when the amount is zero, or when the inventory cannot transfer that much.
    /// </summary>
    void MoveFromInventoryToStorage(PlayerData.InventoryKey ik, short storeAmount)
    {
		if (!ControllerHelper.worldController.world.DoesPlayerHaveRightToModifyItemData(currentMapPoint, StaticPlayer.playerData) || storeAmount == 0)
		{
			return;
		}
		if (StaticPlayer.playerData.CanTransfer(ik, storeAmount))
		{

			//add/adjust amount
			if (lastClickedStorageSlotIndex < currentStorage.GetNumberOfItems())
			{
				//store into existing amount
				if (ik == currentStorage.GetInventoryKeyOfSlot(lastClickedStorageSlotIndex))
				{
					short amount    = currentStorage.GetInventoryAmountOfSlot(lastClickedStorageSlotIndex);
					currentStorage.AdjustAmountInStorage(lastClickedStorageSlotIndex, (short)(amount + storeAmount));
				}
				else
				{
					Debug.LogError("InventoryKey mismatch, attempted to adjust amount of the wrong item.");
				}
			}else{
				//not existing amount
				currentStorage.AddItemToStorage(ik, storeAmount);
			}

			// Moving the whole inventory count of a worn wearable or held weapon first unequips
			// it, before it leaves the inventory.
			if (storeAmount == StaticPlayer.playerData.GetCount(ik))
			{
				//change to default if you just moved the last one you are wearing
				if (ik.itemType == PlayerData.InventoryItemType.WearableItem)
				{
					if (StaticPlayer.playerData.DoPlayerWearWearable(ik.blockType) )
					{
						ControllerHelper.worldController.player.ChangeWearableToDefault(ik.blockType);
					}
				}
				else if(ik.itemType == PlayerData.InventoryItemType.Weapon)
				{
					if (StaticPlayer.playerData.DoPlayerWearWearable(ik.blockType))
					{
						ControllerHelper.worldController.player.ChangeWeapon(World.BlockType.None);
					}
				}
			}

			StaticPlayer.playerData.RemoveItemsFromInventory(ik, storeAmount);

			ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.MoveItemToContainer);
            OutgoingMessages.SendMoveFromInventoryToStorageMessage(currentMapPoint, (WorldItemBase)currentStorage, PlayerTool.WrenchTool);
		}
    }

    /// <summary>
    /// The value passed in is treated as the amount that should remain in the slot, and the
    /// difference is what moves. With 7 stored: passing 3 takes 4, passing 9 stores 2 more through
    /// MoveFromInventoryToStorage, and passing 0 takes all 7. Before taking, it checks inventory
    /// space, the key and amount match, and modify rights.
    /// </summary>
    void MoveFromStorageToInventory(PlayerData.InventoryKey ik, short pickAmount)
    {
		short currentAmount = currentStorage.GetInventoryAmountOfSlot(lastClickedStorageSlotIndex);
		pickAmount = (short)(currentAmount - pickAmount);

		if (pickAmount == 0)
		{
			return;
		}

		if (pickAmount < 0)
		{
			MoveFromInventoryToStorage(ik, (short)(- pickAmount));
		}
		else
		{
			if (StaticPlayer.playerData.CanPlayerPick(ik, pickAmount, false) == PickUpResult.All)
			{
				if (currentStorage.GetInventoryKeyOfSlot(lastClickedStorageSlotIndex) != ik)
				{
					Debug.LogError("item does NOT match pick up request. " + currentStorage.GetInventoryKeyOfSlot(lastClickedStorageSlotIndex) + " vs " + ik);
					return;
				}

				if (pickAmount > currentAmount)
				{
					Debug.LogError("amount does NOT match pick up request. " + currentAmount + " < " + pickAmount);
					return;
				}

				if (!ControllerHelper.worldController.world.DoesPlayerHaveRightToModifyItemData(currentMapPoint, StaticPlayer.playerData))
				{
					return;
				}

                //remove from storage
                if (pickAmount == currentAmount)
                {
                    // Taking the whole stack removes the slot and moves the empty index back by
                    // one. UpdateSlotsIfOpen then redraws every slot, because the items after it
                    // shift and the first empty index is recomputed.
                    currentStorage.RemoveItemFromStorage(lastClickedStorageSlotIndex);
                    StaticPlayer.playerData.AddItemToInventory(ik, pickAmount);
                    SetupEmptySlotButton(lastClickedStorageSlotIndex);
                    emptySlotButtonIndex--;
                    if (emptySlotButtonIndex < 0)
                    {
                        Debug.LogError("Storage empty slot index underflow!");
                    }

                    UpdateSlotsIfOpen(currentStorageData);
                }
                else
                {
                    // A partial take keeps the slot and only redraws it with the new remainder.
                    currentStorage.AdjustAmountInStorage(lastClickedStorageSlotIndex, (short)(currentAmount - pickAmount));
                    StaticPlayer.playerData.AddItemToInventory(ik, pickAmount);
                    SetupSlotButton(storageSlots[lastClickedStorageSlotIndex], ik, (short)(currentAmount - pickAmount));
                }
				ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.TakeItemFromContainer);
                OutgoingMessages.SendMoveFromStorageToInventoryMessage(currentMapPoint, (WorldItemBase)currentStorage, PlayerTool.WrenchTool);
			}
            else
            {
                Debug.LogError("Player don't have space for: " + ik + " amount: " + pickAmount);
            }
		}
    }

    /// <summary>
    /// Must be called before the menu opens. It records the target storage and map point, sets the
    /// empty index to the current item count (the first free slot), and starts with editing
    /// disabled. With a network client, the edit lock is requested and the result arrives through
    /// the client callback. Without one, the result is false at once. In both cases the caller's
    /// optional action receives the same result.
    /// </summary>
    static public void SetItemStorageUIValues(Vector2i mapPoint, WorldItemBase wib, Action<bool> lockRequestResultAction = null)
    {
        currentStorage          = wib as IStorage;
        currentStorageData      = wib;
        currentStorageType      = wib.blockType;
        topic                   = TextManager.GetBlockTypeName(wib.blockType);
        currentSlotsAmount      = currentStorage.GetMaxNumberOfItems();
        currentMapPoint         = mapPoint;
        emptySlotButtonIndex    = currentStorage.GetNumberOfItems();

        isLocalPlayerUsing      = false;

        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.OpenWrenchMenu, currentStorageType);

        if(ControllerHelper.networkClient != null)
        {
            ControllerHelper.networkClient.actionManagedToLockWorldItemForEditing = (res) => {
                                                                                                        ItemLockResult(res);
                                                                                                        if (lockRequestResultAction != null)
                                                                                                        {
                                                                                                            lockRequestResultAction.Invoke(res);
                                                                                                        }
                                                                                                    };
            OutgoingMessages.TryToSecureWorldItemForEditing(currentMapPoint);
        }
        else
        {
            ItemLockResult(false);
            if (lockRequestResultAction != null)
            {
                lockRequestResultAction.Invoke(false);
            }
        }
    }

    static private void ItemLockResult(bool canUse)
    {
        isLocalPlayerUsing = canUse;
    }

    /// <summary>
    /// Ends an editing session: it drops the lock callback, releases the world item, resets the
    /// shared static state, and tells the inventory the storage is closed. Each close path runs it
    /// after ClosePopup.
    /// </summary>
    void ClearStaticDataAfterButtonPress()
    {
        if(ControllerHelper.networkClient != null)
        {
            ControllerHelper.networkClient.actionManagedToLockWorldItemForEditing = null;
            OutgoingMessages.ReleaseWorldItem();
        }
        currentMapPoint             = Vector2i.GetZero();
        currentStorageData          = null;
		storageOpen                 = false;
		isLocalPlayerUsing          = false;
		inventoryRef.StorageUIClosed();
    }

    void ClosePopup()
    {
        ClearSelection();
        ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemStorageUI));
    }

    /// <summary>
    /// Handles a click on an empty slot; the store always goes to emptySlotButtonIndex, whatever
    /// slot number was clicked. If the inventory already has a selection, it is stored straight
    /// away. Otherwise the inventory is told to pass its next pick to
    /// EmptySlotClickedWithSelection, and the target slot is highlighted.
    /// </summary>
    public void PrepareInventoryForStorage(int slotNumber)
    {
        if(!isLocalPlayerUsing)
        {
            return;
        }

        if(slotNumber < currentStorage.GetNumberOfItems() )
        {
            Debug.LogError("Can't store to a non-empty slot, wrong function!");
        }

        PlayerData.InventoryKey currentInventorySelection = inventoryRef.GetCurrentSelection();

        if (currentInventorySelection != PlayerData.InventoryKey.GetNoneBlockKey())
        {
            short amount                                    = StaticPlayer.playerData.GetCount(currentInventorySelection);
            lastClickedStorageSlotIndex                     = emptySlotButtonIndex;
            EmptySlotClickedWithSelection(currentInventorySelection);
        }
        else
        {
            lastClickedStorageSlotIndex                     = emptySlotButtonIndex;
            inventoryRef.PrepareForStorageItemSelection(true, EmptySlotClickedWithSelection);
            HighlightSlot(lastClickedStorageSlotIndex);
        }
    }

	/// <summary>
	/// Stores the chosen inventory item into the first empty slot. A single item is moved directly;
	/// if the inventory count is unchanged afterwards, no transfer happened and only the selection
	/// is cleared. Larger counts open the slider, and its exit callback either returns to this menu
	/// (amount below 1) or stores the chosen amount and advances the empty index.
	/// </summary>
	void EmptySlotClickedWithSelection(PlayerData.InventoryKey currentInventorySelection)
	{
        if(!isLocalPlayerUsing)
        {
            return;
        }

        if(!currentStorage.IsAllowedToStoreItem(currentInventorySelection) )
        {
            // Items the storage refuses raise a notification anchored on the empty slot, and
            // nothing is moved.
            ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.WearablesOnly, storageSlots[emptySlotButtonIndex]);
            return;
        }

		short amount = StaticPlayer.playerData.GetCount(currentInventorySelection);
		if (amount == 1)
		{
			MoveFromInventoryToStorage(currentInventorySelection, amount);
			if (StaticPlayer.playerData.GetCount(currentInventorySelection) == amount)
			{
				ClearSelection();
				return;
			}
			SetupSlotButton(storageSlots[emptySlotButtonIndex], currentInventorySelection, amount);
			emptySlotButtonIndex++;
			SetupEmptySlotButton(emptySlotButtonIndex);

			inventoryRef.PrepareForStorageItemSelection(false, null);
            ClearSelection();

			if (currentInventorySelection.itemType == PlayerData.InventoryItemType.WearableItem)
			{
				if (StaticPlayer.playerData.DoPlayerWearWearable(currentInventorySelection.blockType) )
				{
					ControllerHelper.worldController.player.ChangeWearableToDefault(currentInventorySelection.blockType);
				}
			}
			else if(currentInventorySelection.itemType == PlayerData.InventoryItemType.Weapon)
			{
				if (StaticPlayer.playerData.DoPlayerWearWearable(currentInventorySelection.blockType))
				{
					ControllerHelper.worldController.player.ChangeWeapon(World.BlockType.None);
				}
			}
		}
		else
		{
			Action<PlayerData.InventoryKey, short> OnSlideUIExit = (key, amountStored) =>
			{
				if (amountStored < 1)
				{
					ControllerHelper.rootUI.SwapToMenu(typeof(SliderUI), typeof(ItemStorageUI));
				}
				else
				{
					MoveFromInventoryToStorage(key, amountStored);
					SetupSlotButton(storageSlots[emptySlotButtonIndex], key, amountStored);
					emptySlotButtonIndex++;
					SetupEmptySlotButton(emptySlotButtonIndex);
				}
			};
            ClearSelection();
            inventoryRef.FullHide();
			// The slider starts at the full inventory count and goes back to this menu type when
			// it exits.
			SliderUI.SetSliderForStorage(currentInventorySelection, amount, currentStorageType, ItemActionVerb.Store, OnSlideUIExit, null, typeof(ItemStorageUI), amount);
			ControllerHelper.rootUI.SwapToMenu(typeof(ItemStorageUI), typeof(SliderUI));
		}
	}

    /// <summary>
    /// Called from the inventory when an item is picked; it highlights the first empty slot without
    /// restarting a glow that is already running.
    /// </summary>
    static internal void InventoryItemSelected(PlayerData.InventoryKey ik)
    {
        ItemStorageUI itemStorageUI = ControllerHelper.rootUI.GetUIElementOfType<ItemStorageUI>();
        if(itemStorageUI != null)
        {
            itemStorageUI.HighlightSlot(emptySlotButtonIndex, false);
        }
    }

    /// <summary>
    /// The permission check does not change the outcome here: both branches clear the shared state
    /// after the popup is closed.
    /// </summary>
    public void PositiveButtonClicked()
    {
        if(!ShouldWeHandleButtonPress() )
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();
        ClosePopup();

		if (!ControllerHelper.worldController.world.DoesPlayerHaveRightToModifyItemData(currentMapPoint, StaticPlayer.playerData))
		{
			ClearStaticDataAfterButtonPress();
			return;
		}

        ClearStaticDataAfterButtonPress();
    }

    public void NegativeButtonClicked()
    {
        if(!ShouldWeHandleButtonPress() )
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();
		CloseByNegative();
    }

	public override void HardwareBackButtonPressed()
    {
		NegativeButtonClicked();
	}

	void CloseByNegative()
	{
		ClosePopup();
		ClearStaticDataAfterButtonPress();
	}

    /// <summary>
    /// Occupied slots open a take flow. A click on or after the first empty slot opens a store
    /// flow. A click on an empty slot before it is only logged. Nothing happens without the edit
    /// lock or when the base class declines the button press.
    /// </summary>
    public void StorageSlotButtonClicked(int slotNumber)
    {
        if(!ShouldWeHandleButtonPress() )
        {
            return;
        }
        if(!isLocalPlayerUsing)
        {
            return;
        }

		ControllerHelper.audioManager.PlayButtonClick();

        lastClickedStorageSlotIndex = slotNumber;
        if (slotNumber < currentStorage.GetNumberOfItems())
        {
            ClearSelection();
            PlayerData.InventoryKey ik      = currentStorage.GetInventoryKeyOfSlot(lastClickedStorageSlotIndex);
            short amountInStorage                  = currentStorage.GetInventoryAmountOfSlot(lastClickedStorageSlotIndex);
            // The slider range covers the stored amount plus what the player already carries,
            // starting from the amount currently in the slot.
            short amountTotal                       = (short)(amountInStorage + StaticPlayer.playerData.GetCount(ik));

            //same item that doesn't exist in your inventory workaround
            if (amountTotal == 1) 
            {
                // With exactly one item in total there is nothing to choose: passing 0 as the
                // amount to keep takes that single item.
                MoveFromStorageToInventory(ik, 0);
            }
            else
            {
                inventoryRef.FullHide();
                SliderUI.SetSliderForPick(ik, amountTotal, currentStorageType, ItemActionVerb.Move, MoveFromStorageToInventory, null, typeof(ItemStorageUI), amountInStorage);
                ControllerHelper.rootUI.SwapToMenu(typeof(ItemStorageUI), typeof(SliderUI));
            }
        }
        else if(emptySlotButtonIndex <= slotNumber)
        {
            PrepareInventoryForStorage(slotNumber);
        }
        else
        {
            Debug.LogError("Treated reserved slot as empty!");
        }
    }
}
