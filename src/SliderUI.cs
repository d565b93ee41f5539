/*
 * A modal slider menu for picking how many of one inventory item to move, trade, trash, drop, sell
 * or set as a custom number. One of the static SetSliderFor… methods must run first: it stores
 * texts, amounts, callbacks and the follow-up menu in static fields shared by every instance.
 * DoVisualRefresh then copies that state into the widgets, sets the slider range and starts
 * collapsed so the show tween can grow the menu. Moving the slider or pressing the step buttons
 * rewrites the source, target and floating labels. Accept or Cancel runs the stored callback once,
 * closes or swaps menus, and then resets part of the static state.
 */
using Prime31.ZestKit;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class SliderUI : BaseMenuUI
{
	
	/// <summary>
	/// Setup lives in static fields so the static setters can fill them before any instance is
	/// shown; DoVisualRefresh reads them later, and ClearValues resets some of them after Accept or
	/// Cancel.
	/// </summary>
	static string topic = String.Empty;
	static string item = String.Empty;
	static string body = String.Empty;
	static string positive = String.Empty;
	static string negative = String.Empty;
	static Action<PlayerData.InventoryKey,short> positiveButtonAction = null;
	static Action negativeButtonAction = null;
	/// <summary>
	/// For the stack setters, VerifyAmounts keeps minBlockAmount &lt;= initialBlockAmount &lt;=
	/// maxBlockAmount; SetSliderForCustom only clamps the initial amount.
	/// </summary>
	static short initialBlockAmount = 0;
	static short minBlockAmount = 0;
	static short maxBlockAmount = -1;
	static PlayerData.InventoryKey currentInventoryItem;
	static World.BlockType currentStorageBlockType;
	static ItemActionVerb currentActionVerb = ItemActionVerb.Pick;
	/// <summary>
	/// The menu to swap to after Accept or Cancel; when it is null, the slider is toggled off
	/// instead.
	/// </summary>
	static Type menuAfterOkOrCancel = typeof(SliderUI);
	static string sourceString = String.Empty;
	static string destinationString = String.Empty;
	/// <summary>
	/// Returned by GetBlackVeilLayer; every setter overwrites it.
	/// </summary>
	static int blackVeilLayer = 0;

    // How the slider's numbers read: plain, or a frequency with one decimal (1015 is 101.5)
    public enum SliderNumberFormatting
    {
        Standard,
        IntToFrequency
    }
    static SliderNumberFormatting numberFormatting = SliderNumberFormatting.Standard;
    static bool showItemSlot = true;

	private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
	/// <summary>
	/// SetupMenu replaces this with the global menu scale factor, so the show tween grows the menu
	/// to the scale its sizeDelta was computed for.
	/// </summary>
	private static Vector3 visibleScale = Vector3.one;
    /// <summary>
    /// The pixel size of a slot divided by 32 in whole numbers; block sprites are drawn at native
    /// size times this value.
    /// </summary>
    private int ourBlockSizeMultiplier;

    /// <summary>
    /// The slider's upper bound, used for the labels and for stepping. SetNewMax replaces it, so
    /// SetNewLimit can make it differ from maxBlockAmount.
    /// </summary>
    private int maxNum = ConfigData.maxItemsPerSlot;

	// Components
	Slider numberSlider;
	RectTransform slotPosition;
	GameObject itemSlot;

    Button positiveButton;
    TextMeshProUGUI topicText;
	Image headerBG;
	TextMeshProUGUI itemNameText;
	TextMeshProUGUI bodyText;
	TextMeshProUGUI targetAmountText;
	TextMeshProUGUI sourceAmountText;
	TextMeshProUGUI sliderFloatAmountText;
    TextMeshProUGUI sourceText;
    TextMeshProUGUI destinationText;
    TextMeshProUGUI positiveText;
    TextMeshProUGUI negativeText;

    /// <summary>
    /// Holds the last tween started, so a forced change can stop it.
    /// </summary>
    private ITween<Vector3> sliderUITween = null;

    float basicScaleFactor;


	#region Editable Variables
	/// <summary>
	/// Children are found by path relative to this menu, so these paths must match the prefab's
	/// hierarchy.
	/// </summary>
	protected override void FindOwnComponents()
	{
        slotPosition = this.FindComponent<RectTransform>("ItemSlotPosition");
        positiveButton = this.FindComponent<Button>("BottomItems/PositiveButton");
        positiveText = this.FindComponent<TextMeshProUGUI>("BottomItems/PositiveText");
        negativeText = this.FindComponent<TextMeshProUGUI>("BottomItems/NegativeText");
        topicText = this.FindComponent<TextMeshProUGUI>("TopItems/HeaderText");
		headerBG = this.FindComponent<Image>("TopItems/HeaderBG");
		itemNameText = this.FindComponent<TextMeshProUGUI>("ItemNameText");
		bodyText = this.FindComponent<TextMeshProUGUI>("BodyText");
		numberSlider = this.FindComponent<Slider>("SliderItems/Slider");
		targetAmountText = this.FindComponent<TextMeshProUGUI>("SliderItems/TargetAmountText");
		sourceAmountText = this.FindComponent<TextMeshProUGUI>("SliderItems/YourAmountText");
		sliderFloatAmountText = this.FindComponent<TextMeshProUGUI>("SliderItems/Slider/Handle Slide Area/Handle/FloatingAmountText");
        destinationText = this.FindComponent<TextMeshProUGUI>("SliderItems/DestinationText");
        sourceText = this.FindComponent<TextMeshProUGUI>("SliderItems/SourceText");
	}
	#endregion

	protected override void SetupMenu(int width, int height)
	{
        basicScaleFactor = globalScaleFactorForMenus;
        visibleScale = new Vector3(basicScaleFactor, basicScaleFactor, 1f);
        RectTransform ourRectTransform = GetComponent<RectTransform>();
        // The size is divided by the scale factor so that, once the visible scale is applied, the
        // menu covers width by height pixels; for example, width 800 with factor 2 gives 400.
        ourRectTransform.sizeDelta = new Vector2((float)width / basicScaleFactor, (float)height / basicScaleFactor);
        var slider = this.FindComponent<RectTransform>("SliderItems");
        var bottom = this.FindComponent<RectTransform>("BottomItems");

        // Dividing and then multiplying leaves these groups at dpiFactor times their former local
        // scale; under the parent's basicScaleFactor they appear at basicScaleFactor times
        // dpiFactor.
        slider.localScale /= basicScaleFactor;
        slider.localScale *= basicScaleFactor * dpiFactor;

        bottom.localScale /= basicScaleFactor;
        bottom.localScale *= basicScaleFactor * dpiFactor;

        positive = TextManager.GetText("BUTTON_ACCEPT");
        negative = TextManager.GetText("BUTTON_CANCEL");

        int blockSize = GetSizeOfSlotInPixels(Screen.width, Screen.height);
        // Integer division: 64 pixels gives 2 and 48 gives 1, while anything under 32 gives 0 and
        // shrinks block sprites to nothing.
        ourBlockSizeMultiplier = blockSize / 32;

        // we will use our storages in setup
        GameObject startGameObject = ControllerHelper.rootUI.GetItemSlotPrefab(blockSize);
		// Changes are made on a copy so the prefab handed out by rootUI is left as it was;
		// CreateSlot clones this copy again, and the temporary copy is then destroyed.
		GameObject prefab = Instantiate(startGameObject);
        RootUI.ModifyItemSlot(prefab, SlotType.Storage);

        // The button scale is read from the modified template so the slider's own slot button
        // matches it.
        float scalerFactor = prefab.GetComponentInChildren<Button>().transform.localScale.x;
        
        CreateSlot(prefab, slotPosition, scalerFactor);
        Destroy(prefab);
	}

	public override void DoVisualRefresh()
	{
        // The menu starts at the hidden scale so the show tween grows it from collapsed.
        transform.localScale = hiddenScale;
		topicText.text = topic;

        if (currentActionVerb == ItemActionVerb.Trash)
        {
            headerBG.sprite = ControllerHelper.uiSpriteStorage.GetMiscSprite(UISpriteStorage.MiscSprites.red_header_slider);
        }
        else
        {
            headerBG.sprite = ControllerHelper.uiSpriteStorage.GetMiscSprite(UISpriteStorage.MiscSprites.green_header_slider);
        }
        itemSlot.SetActive(showItemSlot);
        // Empty when the slot is hidden; for seeds the localized "Seed" text is appended to the
        // block name.
        string currentItem = !showItemSlot ? String.Empty : (currentInventoryItem.itemType != PlayerData.InventoryItemType.Seed) ? TextManager.GetBlockTypeName(currentInventoryItem.blockType) :
            TextManager.GetBlockTypeName(currentInventoryItem.blockType) + " " + TextManager.GetText("Seed");
        // item is used as a format string, so currentItem shows only where item holds a {0}
        // placeholder. The stack setters store the plain name, which shows unchanged, and the
        // custom setter stores an empty string.
        itemNameText.text = String.Format(item,currentItem);
		bodyText.text = body;
        positiveText.text = positive;
        negativeText.text = negative;
        sourceText.text = sourceString;
        destinationText.text = destinationString;

        // Adding min back gives the full requested amount: a request of 150 against a per-slot
        // limit of 99 becomes max 99 and min 51, and the slot shows 150.
        AdjustSlot(itemSlot.transform, currentInventoryItem, maxBlockAmount + minBlockAmount);

        // SetNewMax sets the range and the starting value first; NewSliderValueSet then fills the
        // three labels and the Accept sprite from that value.
        SetNewMax(maxBlockAmount);
        NewSliderValueSet();
	}


    /// <summary>
    /// While a trade is open, requests to switch the player status icon off are ignored; switching
    /// it on always passes to the base class.
    /// </summary>
    public override void SetPlayerMenuStatusIcon(bool iconOn)
    {

        // In the trading menu, we simply disable player UI ever being turned on, its okay to leave it on always.
        if (!iconOn && InventoryControl.IsTradeOpen())
        {
            return;
        }

        base.SetPlayerMenuStatusIcon(iconOn);
    }


	/// <summary>
	/// Waits one frame, then tweens to the hidden scale. The handler gets this instance back
	/// through the tween context set in SliderUIAnimation, and HideCompleted deactivates the
	/// object.
	/// </summary>
	protected override IEnumerator DoHideAnimation(bool doInstant=false)
	{
        yield return null;
        SliderUIAnimation(hiddenScale, MenuTweenState.Hidden, false, delegate (ITween<Vector3> tween)
        {
            SliderUI ourOwner = tween.context as SliderUI;
            ourOwner.HideCompleted();
        });
    }

    /// <summary>
    /// Waits one frame, then tweens to the visible scale; ShowCompleted marks the menu Visible when
    /// the tween ends.
    /// </summary>
    protected override IEnumerator DoShowAnimation(bool doInstant=false)
    {
        yield return null;
        SliderUIAnimation(visibleScale, MenuTweenState.Visible, false, delegate (ITween<Vector3> tween)
        {
            SliderUI ourOwner = tween.context as SliderUI;
            ourOwner.ShowCompleted();
        });
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }
    public override int GetBlackVeilLayer()
    {
        return blackVeilLayer;
    }

    /// <summary>
    /// Without force, the state stays Tweening until the completion handler sets Hidden or Visible.
    /// With force, the new state and scale are applied at once and any running tween is stopped.
    /// </summary>
    void SliderUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
    {
        // if it's forced then we stop any animation and go right to the change
        if (forced)
        {
            tweenState = newState;
            if (sliderUITween != null)
            {
                sliderUITween.stop(true);
            }
            transform.localScale = newLocalScale;
        }
        else
        {
            tweenState = MenuTweenState.Tweening;
            sliderUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
            sliderUITween.start();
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
    void CreateSlot(GameObject prefab, RectTransform slotPositionObject, float buttonScale)
	{
		itemSlot = GameObject.Instantiate(prefab);
		itemSlot.transform.SetParent(transform);
		itemSlot.GetComponentInChildren<Image>().sprite = ControllerHelper.uiSpriteStorage.inventorySlotBGs[0];
		Button button= itemSlot.GetComponentInChildren<Button>();
		button.transform.localScale = new Vector3(buttonScale, buttonScale, 1f);
		// The button is disabled, so this slot is only for display and does not react to taps.
		button.enabled = false;
		itemSlot.transform.localPosition = slotPositionObject.localPosition;
		// The inverse of basicScaleFactor cancels the menu's visible scale, so the slot keeps its
		// prefab size relative to the menu's parent.
		itemSlot.transform.localScale = Vector3.one / basicScaleFactor; 
        itemSlot.name = "ItemSlot";
        // SpriteShadow is optional, but Refresh, AmountText and TapToAddText must exist: Find
        // would return null and the next call would throw.
        if (itemSlot.transform.Find("SpriteShadow")!= null)
        {
            itemSlot.transform.Find("SpriteShadow").gameObject.SetActive(false);
        }
		itemSlot.transform.Find("Refresh").gameObject.SetActive(false);
		itemSlot.transform.Find("AmountText").GetComponent<TextMeshProUGUI>().text = String.Empty;
		itemSlot.transform.Find("TapToAddText").GetComponent<TextMeshProUGUI>().gameObject.SetActive(false);
	}
	
	
	/// <summary>
	/// Redraws the slot for one item: the background from the item's usage type, then the block
	/// sprite, its shadow and the amount text.
	/// </summary>
	public void AdjustSlot(Transform slot, PlayerData.InventoryKey ik, int amount)
    {

        // The slider refreshes before it is shown again, while still switched off: inactive children count.
        slot.GetComponentInChildren<Image>(true).sprite = ControllerHelper.uiSpriteStorage.GetInventoryButtonSpriteBasedOnBlockUsageType(ik);

        Transform blockSprite = slot.FindChild("Sprite");
        ModifyBlockSprite(blockSprite, ik);
        Transform shadowSprite = slot.FindChild("SpriteShadow");
        ModifyShadowSprite(shadowSprite, blockSprite, ik);
  

        slot.FindChild("AmountText").GetComponentInChildren<TextMeshProUGUI>(true).text = amount.ToString();

    }

    /// <summary>
    /// Hides the sprite for Empty blocks. Otherwise it sets the UI sprite and its HSL tint and
    /// sizes it to native size times ourBlockSizeMultiplier.
    /// </summary>
    public void ModifyBlockSprite(Transform blockSprite, PlayerData.InventoryKey ik)
    {
        if (ik.blockType == World.BlockType.Empty)
        {
            blockSprite.gameObject.SetActive(false);
            return;
        }
        blockSprite.gameObject.SetActive(true);

        blockSprite.GetComponent<Image>().sprite = ControllerHelper.genericStorage.GetSpriteForUI(ik, BlockDirection.None);

        Functions.SetImageHSL(ik.itemType, ik.blockType, blockSprite.GetComponent<Image>());

        blockSprite.GetComponent<Image>().SetNativeSize();
        // For example, a 16 by 16 native sprite with multiplier 2 becomes 32 by 32.
        blockSprite.GetComponent<RectTransform>().sizeDelta = blockSprite.GetComponent<RectTransform>().sizeDelta * ourBlockSizeMultiplier;
        // hide it if we don't have an ik sprite
        if (blockSprite.GetComponent<Image>().sprite == null)
        {
            blockSprite.gameObject.SetActive(false);
            return;
        }
    }

    /// <summary>
    /// Copies the block sprite, its position plus the inventory shadow offset, and its size onto
    /// the shadow, so ModifyBlockSprite must run first.
    /// </summary>
    public void ModifyShadowSprite(Transform shadowSprite, Transform blockSprite, PlayerData.InventoryKey ik)
    {
        // Set the sprite of the style to the size and position of the block we are displaying
        if (shadowSprite != null)
        {
            if (ConfigData.useShadows)
            {
                if (ik.blockType == World.BlockType.Empty)
                {
                    shadowSprite.gameObject.SetActive(false);
                    return;
                }

                shadowSprite.gameObject.SetActive(true);
                shadowSprite.GetComponent<Image>().sprite = blockSprite.GetComponent<Image>().sprite;
                shadowSprite.localPosition = blockSprite.localPosition + InventoryControl.inventoryShadowOffset;
                shadowSprite.GetComponent<RectTransform>().sizeDelta = blockSprite.GetComponent<RectTransform>().sizeDelta;

                // hide it if we don't have an ik sprite
                if (blockSprite.GetComponent<Image>().sprite == null)
                {
                    shadowSprite.gameObject.SetActive(false);
                    return;
                }
            }
            else
            {
                // With shadows off, the shadow object is destroyed. Once it is gone, FindChild
                // returns null and later refreshes skip this method's work.
                GameObject.Destroy(shadowSprite.gameObject);
            }
        }
    }

    /// <summary>
    /// Sets up a move into a storage block: the body template for the verb is filled with the
    /// storage block's name, which also labels the destination.
    /// </summary>
    public static void SetSliderForStorage(PlayerData.InventoryKey ik, short maxAmount, World.BlockType storageItem, ItemActionVerb actionVerb,
        Action<PlayerData.InventoryKey,short> positiveAction, Action negativeAction, Type menuAfterClose = null, short initialAmount = 0, int blackVeilLayer = 0)
	{
        topic = TextManager.GetSelectFromInventoryTopic(actionVerb);
        item = TextManager.GetBlockTypeName(ik.blockType);
        if (ik.itemType == PlayerData.InventoryItemType.Seed)
        {
            item += " Seed";
        }
        body = string.Format(TextManager.GetSelectFromInventoryBody(actionVerb),TextManager.GetBlockTypeName(storageItem));
        sourceString = "Your inventory:";
        destinationString = TextManager.GetBlockTypeName(storageItem) + ":";

	    currentInventoryItem = ik;
		initialBlockAmount = initialAmount;
		maxBlockAmount = maxAmount;
        currentStorageBlockType = storageItem;
        // VerifyAmounts must run after the initial and max amounts are stored, because it reads
        // and adjusts both.
        VerifyAmounts();
	    currentActionVerb = actionVerb;
		negativeButtonAction = negativeAction;
		positiveButtonAction = positiveAction;
		menuAfterOkOrCancel = menuAfterClose;
        SliderUI.blackVeilLayer = blackVeilLayer;
    }

    /// <summary>
    /// Like the storage setter, except that the body is used unformatted and the destination is
    /// labeled as the trade slot.
    /// </summary>
    public static void SetSliderForTrade(PlayerData.InventoryKey ik, short maxAmount, World.BlockType storageItem, ItemActionVerb actionVerb,
        Action<PlayerData.InventoryKey, short> positiveAction, Action negativeAction = null, Type menuAfterClose = null, short initialAmount = 0, int blackVeilLayer = 0)
	{
        topic = TextManager.GetSelectFromInventoryTopic(actionVerb);
		item = TextManager.GetBlockTypeName(ik.blockType);
        if (ik.itemType == PlayerData.InventoryItemType.Seed)
        {
            item += " Seed";
        }

        body = TextManager.GetSelectFromInventoryBody(actionVerb);
        sourceString = "Your inventory:";
        destinationString = "Trade slot:";

        currentInventoryItem = ik;
		initialBlockAmount = initialAmount;
		maxBlockAmount = maxAmount;
        VerifyAmounts();
        currentStorageBlockType = storageItem;
		currentActionVerb = actionVerb;
		negativeButtonAction = negativeAction;
		positiveButtonAction = positiveAction;
        menuAfterOkOrCancel = menuAfterClose;
        SliderUI.blackVeilLayer = blackVeilLayer;
    }

    /// <summary>
    /// Sets a fixed topic and no body or destination text. negativeButtonAction is not assigned
    /// here, so it keeps whatever ClearValues or an earlier setup left.
    /// </summary>
    public static void SetSliderForSellOMat(PlayerData.InventoryKey ik, short maxAmount, ItemActionVerb actionVerb,
        Action<PlayerData.InventoryKey, short> positiveAction, Type menuAfterClose, short initialAmount = 0, int blackVeilLayer = 0)
    {
        topic = TextManager.GetText("SELECT ITEM FOR SELL-O-MAT");
        item = TextManager.GetBlockTypeName(ik.blockType);
        if (ik.itemType == PlayerData.InventoryItemType.Seed)
        {
            item += " Seed";
        }

        body = String.Empty;
        sourceString = "Your inventory:";
        destinationString = String.Empty;

        currentInventoryItem = ik;
        initialBlockAmount = initialAmount;
        maxBlockAmount = maxAmount;
        VerifyAmounts();
        currentActionVerb = actionVerb;
        positiveButtonAction = positiveAction;
        menuAfterOkOrCancel = menuAfterClose;
        SliderUI.blackVeilLayer = blackVeilLayer;
    }

    /// <summary>
    /// Sets up discarding items; the Trash verb also makes DoVisualRefresh use the red header.
    /// </summary>
    public static void SetSliderForTrash(PlayerData.InventoryKey ik, short maxAmount, ItemActionVerb actionVerb,
        Action<PlayerData.InventoryKey, short> positiveAction, Type menuAfterClose, short initialAmount = 0, int blackVeilLayer = 0)
    {

        topic = TextManager.GetSelectFromInventoryTopic(actionVerb);
        item = TextManager.GetBlockTypeName(ik.blockType);
        if (ik.itemType == PlayerData.InventoryItemType.Seed)
        {
            item += " Seed";
        }

        body = TextManager.GetSelectFromInventoryBody(actionVerb);
        sourceString = "Your inventory:";
        destinationString = "Trash:";

        currentInventoryItem = ik;
        initialBlockAmount = initialAmount;
        maxBlockAmount = maxAmount;
        VerifyAmounts();
        currentActionVerb = actionVerb;
        positiveButtonAction = positiveAction;
        menuAfterOkOrCancel = menuAfterClose;
        SliderUI.blackVeilLayer = blackVeilLayer;
    }

    /// <summary>
    /// Sets up dropping items, with the destination labeled as the ground.
    /// </summary>
    public static void SetSliderForDrop(PlayerData.InventoryKey ik, short maxAmount, ItemActionVerb actionVerb,
        Action<PlayerData.InventoryKey, short> positiveAction, Type menuAfterClose, short initialAmount = 0, int blackVeilLayer = 0)
    {

        topic = TextManager.GetSelectFromInventoryTopic(actionVerb);
        item = TextManager.GetBlockTypeName(ik.blockType);
        if (ik.itemType == PlayerData.InventoryItemType.Seed)
        {
            item += " Seed";
        }

        body = TextManager.GetSelectFromInventoryBody(actionVerb);
        sourceString = "Your inventory:";
        destinationString = "Ground:";

        currentInventoryItem = ik;
        initialBlockAmount = initialAmount;
        maxBlockAmount = maxAmount;
        VerifyAmounts();
        currentActionVerb = actionVerb;
        positiveButtonAction = positiveAction;
        menuAfterOkOrCancel = menuAfterClose;
        SliderUI.blackVeilLayer = blackVeilLayer;
    }

    public static void SetSliderForPick(PlayerData.InventoryKey ik, short maxAmount, World.BlockType storageItem, ItemActionVerb actionVerb,
        Action<PlayerData.InventoryKey, short> positiveAction, Action negativeAction = null, Type menuAfterClose = null, short initialAmount = 0, int blackVeilLayer = 0)
    {
        // The topic always uses the Move verb, whatever actionVerb is.
        topic = TextManager.GetSelectFromInventoryTopic(ItemActionVerb.Move);
        item = TextManager.GetBlockTypeName(ik.blockType);
        if (ik.itemType == PlayerData.InventoryItemType.Seed)
        {
            item += " Seed";
        }
        sourceString = "Your inventory:";
        // Only Pick, Move and Trade set the body and destination; for any other verb both keep the
        // values from an earlier setup.
        switch (actionVerb)
        {
            case ItemActionVerb.Pick:
            case ItemActionVerb.Move:
                body = string.Format(TextManager.GetSelectFromInventoryBody(actionVerb), TextManager.GetBlockTypeName(storageItem));
                destinationString = TextManager.GetBlockTypeName(storageItem) + ":";
                break;
            case ItemActionVerb.Trade:
                body = TextManager.GetText("Select items to return to your inventory from the trade slots.");
                destinationString = "Trade slot:";
                break;

        }

        currentInventoryItem = ik;
        initialBlockAmount = initialAmount;
        maxBlockAmount = maxAmount;
        VerifyAmounts();
        currentActionVerb = actionVerb;
        positiveButtonAction = positiveAction;
        negativeButtonAction = negativeAction;
        menuAfterOkOrCancel = menuAfterClose;
        SliderUI.blackVeilLayer = blackVeilLayer;
    }

    /// <summary>
    /// A slider for any number from minAmount to maxAmount (not limited to a stack), with the
    /// caller's texts; the item slot shows only when showSlot is set.
    /// </summary>
    public static void SetSliderForCustom(PlayerData.InventoryKey ik, short minAmount, short maxAmount, World.BlockType storageItem, string topicText, string bodyText,
        string source, string destination, Action<PlayerData.InventoryKey, short> positiveAction, Action negativeAction, bool showSlot,
        Type menuAfterClose, short initialAmount = 0, int blackVeilLayer = 0, SliderNumberFormatting formatting = SliderNumberFormatting.Standard)
    {
        topic = topicText;
        item = String.Empty;
        body = bodyText;
        sourceString = source;
        destinationString = destination;

        currentInventoryItem = ik;
        minBlockAmount = minAmount;
        maxBlockAmount = maxAmount;
        // VerifyAmounts is not called here, so min stays as given and max is not capped at
        // maxItemsPerSlot; for example, min 875, max 1080 and initial 0 give a start of 875.
        initialBlockAmount = (short)Mathf.Clamp(initialAmount, minAmount, maxAmount);
        currentStorageBlockType = storageItem;
        currentActionVerb = ItemActionVerb.Move;
        positiveButtonAction = positiveAction;
        negativeButtonAction = negativeAction;
        menuAfterOkOrCancel = menuAfterClose;
        SliderUI.blackVeilLayer = blackVeilLayer;
        // These two are set only here; ClearValues restores their defaults so later stack setups
        // show the slot and plain numbers.
        showItemSlot = showSlot;
        numberFormatting = formatting;
    }

	/// <summary>
	/// Returns null once the Accept callback has been used or cleared, so callers can tell that no
	/// selection is pending.
	/// </summary>
	public short? GetSliderValue()
	{
		if (positiveButtonAction != null)
		{
			return (short)numberSlider.value;
		}
		return null;
	}

	/// <summary>
	/// Caps the slider at one stack and moves the excess into the minimum, so the slider picks how
	/// much stays beyond a full stack.
	/// </summary>
	private static void VerifyAmounts()
	{
        minBlockAmount = 0;
        // Min was just set to 0, so this logs only for a negative max, such as the field's default
        // of -1.
        if (minBlockAmount > maxBlockAmount)
		{
			Debug.LogError("Invalid slider setup!");
		}

	    // With a limit of 99 and a max of 150: adj is 51, max becomes 99 and min becomes 51, so
	    // the slider runs from 51 to 99.
	    if (maxBlockAmount > ConfigData.maxItemsPerSlot)
	    {
            int adj = maxBlockAmount - ConfigData.maxItemsPerSlot;
            maxBlockAmount = ConfigData.maxItemsPerSlot;
            minBlockAmount += (short)adj;
	    }

		// The initial amount is then clamped into the adjusted range: an initial of 20 becomes 51
		// in the example above.
		if (initialBlockAmount > maxBlockAmount)
		{
			initialBlockAmount = maxBlockAmount;
		}
		else if (initialBlockAmount < minBlockAmount)
		{
			initialBlockAmount = minBlockAmount;
		}
	}


    /// <summary>
    /// Acts only when the last setup used the Trade verb and a slider exists that is not hidden;
    /// OnOrOffMenu toggles it off.
    /// </summary>
    internal static void CloseIfTrading()
    {
        if (currentActionVerb == ItemActionVerb.Trade)
        {
            SliderUI sliderUI = ControllerHelper.rootUI.GetUIElementOfType<SliderUI>();
            if (sliderUI != null && sliderUI.tweenState != MenuTweenState.Hidden)
            {
                ControllerHelper.rootUI.OnOrOffMenu(typeof(SliderUI));
            }
        }
    }

    void ClosePopup()
	{
		ControllerHelper.rootUI.OnOrOffMenu(typeof(SliderUI));
	}

	/// <summary>
	/// Texts, initialBlockAmount, the verb, the storage type and the veil layer are left as they
	/// are; the next setter overwrites most of them.
	/// </summary>
	void ClearValues()
	{
		minBlockAmount = 0;
		maxBlockAmount = 0;
        currentInventoryItem = PlayerData.InventoryKey.GetNoneBlockKey();
		negativeButtonAction = null;
		positiveButtonAction = null;
        menuAfterOkOrCancel = null;
        showItemSlot = true;
        numberFormatting = SliderNumberFormatting.Standard;
    }

    /// <summary>
    /// Frequency format splits off the last digit: 1015 gives "101.5" and 7 gives "0.7".
    /// </summary>
    string FormatSliderNumber(int value)
    {
        if (numberFormatting == SliderNumberFormatting.IntToFrequency)
        {
            return (value / 10) + "." + (value % 10);
        }

        return value.ToString();
    }

    /// <summary>
    /// The hardware back button takes the same path as Cancel.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        NegativeButtonClicked();
    }

    public void PositiveButtonClicked()
	{
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        // Refuses values above maxBlockAmount and updates the Accept sprite in the same call.
        if (!CheckAndSetStateForPositiveButton())
        {
            return;
        }

        if (positiveButtonAction != null)
		{
			// The callback gets the stored item and the slider value cast to short. It is cleared
			// right after, so it runs at most once per setup.
			positiveButtonAction(currentInventoryItem,(short)numberSlider.value);
            positiveButtonAction = null;
		}
		if (menuAfterOkOrCancel != null)
		{
            ControllerHelper.rootUI.SwapToMenu(typeof(SliderUI), menuAfterOkOrCancel, false);
		}
		else
		{
			ControllerHelper.rootUI.OnOrOffMenu(typeof(SliderUI));
		}
        // Reset only after navigation, so the swap or toggle still sees menuAfterOkOrCancel.
        ClearValues();
	}

    /// <summary>
    /// Cancel skips the value check and runs the optional negative callback at most once before
    /// closing.
    /// </summary>
    public void NegativeButtonClicked()
	{
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        if (negativeButtonAction != null)
		{
			negativeButtonAction();
            negativeButtonAction = null;
		}
		if (menuAfterOkOrCancel != null)
		{
            ControllerHelper.rootUI.SwapToMenu(typeof(SliderUI), menuAfterOkOrCancel, false);
		}
		else
		{
			ControllerHelper.rootUI.OnOrOffMenu(typeof(SliderUI));
		}
        ClearValues();
	}

    /// <summary>
    /// The slider stops at maxNum, so this refuses a value only when SetNewLimit has raised maxNum
    /// above maxBlockAmount.
    /// </summary>
    bool CheckAndSetStateForPositiveButton()
    {
        if (numberSlider.value > maxBlockAmount)
        {
            positiveButton.image.sprite = ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(UISpriteStorage.ButtonSprites.InactiveButton);
            return false;
        }
        positiveButton.image.sprite = ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(UISpriteStorage.ButtonSprites.AcceptButton);
        return true;
    }

    public void SetNewLimit(string lim)
	{
		// int.Parse throws a FormatException for non-numeric text. SetNewMax also resets the
		// slider to initialBlockAmount.
		var limit = int.Parse(lim);
		SetNewMax(limit);
	}

	void SetNewMax(int newMax)
	{
        // The floating text shows the new max until NewSliderValueSet writes the current value
        // over it.
        maxNum = newMax;
		
		numberSlider.wholeNumbers = true;
		numberSlider.minValue = minBlockAmount;
        numberSlider.maxValue = maxNum;
		// Unity's Slider clamps this value into the min to max range just set.
		numberSlider.value = initialBlockAmount;

        sliderFloatAmountText.text = FormatSliderNumber(maxNum);
	}

    public void NewSliderValueSet()
    {
        var value = Mathf.RoundToInt(numberSlider.value);
        // Source and target add up to maxNum plus min: with max 99, min 51 and value 60, the
        // source shows 90 and the target 60, 150 in all; with max 10, min 0 and value 3, they show
        // 7 and 3.
        var left = maxNum - value + minBlockAmount;
        var right = value;
        sliderFloatAmountText.text = FormatSliderNumber(value);
        sourceAmountText.text = FormatSliderNumber(left);
        targetAmountText.text = FormatSliderNumber(right);

        // The Accept button is re-checked after every change, so its sprite follows the value.
        CheckAndSetStateForPositiveButton();
    }

	public void NextButtonPressed()
	{
        // Steps up by one only below maxNum; the labels refresh even when the value is already at
        // the limit.
        if (numberSlider.value < maxNum)
		{
			numberSlider.value++;
		}
        NewSliderValueSet();
    }

	public void PrevButtonPressed()
	{
		// Steps down by one only above minBlockAmount, then refreshes the labels and the Accept
		// state.
		if (numberSlider.value > minBlockAmount)
		{
			numberSlider.value--;
        }
        NewSliderValueSet();

    }
}
