/*
 * Shows a fuse menu in which the player trades a fixed number of shards of one rarity for one
 * random shard of the next rarity. The shard to fuse is set through a static setter before the
 * menu opens. DoVisualRefresh then picks the placeholder sprite, text and counts from it.
 * DoConvert checks the shard count and free slots, registers HandleShardConversion as the network
 * callback and sends the request. The server reply updates the inventory and opens the claim menu.
 * Show and hide are scale tweens whose completion handlers set tweenState.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;
using Prime31.ZestKit;
using Kernys.Bson;

public class ConvertShardsUI : BaseMenuUI
{
    /// <summary>
    /// Static, so all instances share it; it is recomputed in SetupMenu and used both as a size
    /// multiplier and, minus one, as an index into the scale table.
    /// </summary>
    private static int selectedBlockSizeMultiplier = 1; //1 for x32, 2 for x64

    public TextMeshProUGUI titleTextMesh;
    public TextMeshProUGUI descriptionTextMesh;
    public TextMeshProUGUI buttonTextMesh;

    public TextMeshProUGUI fromAmountText;
    public TextMeshProUGUI toAmountText;

    public Image fromItemImage;
    public Image fromItemShadow;
    public Image toItemImage;
    public Image toItemShadow;

    public Sprite uncommonUnknownShard;
    public Sprite rareUnknownShard;
    public Sprite ultraRareUnknownShard;

    /// <summary>
    /// Chosen per refresh from the next rarity, and also handed to the claim menu after a
    /// successful fuse.
    /// </summary>
    private Sprite emptyShardSprite;
    private Vector3 visibleScale = Vector3.one;
    private Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;

    /// <summary>
    /// Static and read by every refresh and by the convert path, so SetShardConversionUIValues must
    /// run before the menu is shown.
    /// </summary>
    private static PlayerData.InventoryKey currentShardIk;
    private ITween<Vector3> windowAnimation;
    private static PopupEvent aif;


    //Toggling the UI
    override protected void SetupMenu(int width, int height)
    {
        //We have an issue with files in kernys where Screen dimensions are used like the code below, this is a quick hack around with little effort
        int blockSizeOfSlotInPixels = BaseMenuUI.GetDefaultSizeOfSlotInPixels(height);
        // Integer division, so a 64 px slot gives 2, a 32 px slot gives 1 and a 48 px slot also
        // gives 1.
        selectedBlockSizeMultiplier = blockSizeOfSlotInPixels / 32;

        var globalUIScale = BaseMenuUI.menuScaleFactorsBasedOnSpriteMultipliers[selectedBlockSizeMultiplier - 1];
        var globalScaleFactor = BaseMenuUI.globalScaleFactor;
        visibleScale = new Vector3(globalScaleFactor, globalScaleFactor, 1);

		if(!ConfigData.useShadows)
		{
			fromItemShadow.gameObject.SetActive(false);
			toItemShadow.gameObject.SetActive(false);
		}

		UpdateSpriteIconAndItsDimensions(currentShardIk, fromItemImage, fromItemShadow);
		UpdateSpriteIconAndItsDimensions(new PlayerData.InventoryKey(World.BlockType.ShardMagic, PlayerData.InventoryItemType.Shard), toItemImage, toItemShadow);
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

	public override void DoVisualRefresh()
	{
        //This needs to be enabled to it can be (re)shown
        gameObject.SetActive(true);
        
        //This is a bit of a hack since menus that are transparent are slow to hide due to the standard scale=0 way we hide them 
        transform.localScale = hiddenScale;

        // Reset on each refresh because UpdateCounts only ever turns the colour red.
        fromAmountText.color = Color.white;

        //Update Visuals
        var currentRarity = ConfigData.GetShardRarity(currentShardIk.blockType);
		// Relies on the rarity enum values being consecutive; a value past the known cases falls
		// to the default branch and shows the uncommon placeholder.
		var nextRarity = (ShardRarity) (currentRarity + 1);
        switch (nextRarity)
        {
            case ShardRarity.Uncommon:
                emptyShardSprite = uncommonUnknownShard;
                break;
            case ShardRarity.Rare:
                emptyShardSprite = rareUnknownShard;
                break;
            case ShardRarity.UltraRare:
                emptyShardSprite = ultraRareUnknownShard;
                break;
            default:
                emptyShardSprite = uncommonUnknownShard;
                break;
        }

		SetUnknownShardSprite();

        //Update localizable text
		descriptionTextMesh.text = TextManager.GetText("Fuse " + ConfigData.shardConversionRate + " " + TextManager.GetRarityText(currentRarity) + " to 1 random " + TextManager.GetRarityText(nextRarity) + ":");
		buttonTextMesh.text = TextManager.GetText("Fuse");
        titleTextMesh.text = TextManager.GetText("Fuse Shards");

	    UpdateCounts();
        UpdateSpriteIconAndItsDimensions(currentShardIk, fromItemImage, fromItemShadow);
	}

    void UpdateCounts()
    {
        // When the player holds at least the rate, the rate is shown rather than the full stack.
        // For example, with a rate of 10, holding 25 shows 10 in white and holding 7 shows 7 in
        // red.
        var fromCount = StaticPlayer.playerData.GetCount(currentShardIk);

        //How we handle a low-on-shard player
        if (fromCount < ConfigData.shardConversionRate)
        {
           fromAmountText.color = Color.red;
		   fromAmountText.text = fromCount.ToString();
        }
        else
            fromAmountText.text = ConfigData.shardConversionRate.ToString();

        toAmountText.text = 1.ToString();
    }

	void UpdateSpriteIconAndItsDimensions(PlayerData.InventoryKey itemIk, Image item, Image itemShadow)
	{
		var globalUIScale = BaseMenuUI.menuScaleFactorsBasedOnSpriteMultipliers[selectedBlockSizeMultiplier - 1];
        // Inverse of the window's visible scale, so the icon keeps its pixel size inside the
        // scaled window. For example, a global factor of 2 gives the child a scale of 0.5. Until
        // SetupMenu runs, visibleScale is one and this is a no-op.
        var axisCorrectionVector = Vector2.one / visibleScale.x;
        item.transform.localScale = axisCorrectionVector;
		item.sprite = ControllerHelper.genericStorage.GetSpriteForUI(itemIk, BlockDirection.None);
		Functions.SetImageHSL(itemIk.itemType, itemIk.blockType, item);
		item.SetNativeSize();
		// Applied after SetNativeSize so the multiplier acts on the sprite's own size, for example
		// doubling it at multiplier 2.
		item.rectTransform.sizeDelta *= selectedBlockSizeMultiplier;

		if (ConfigData.useShadows)
		{
			// The shadow copies the icon's scale, sprite and final size so the two stay exactly
			// overlaid.
			itemShadow.transform.localScale = item.transform.localScale;
			itemShadow.sprite = item.sprite;
			itemShadow.SetNativeSize();
			itemShadow.rectTransform.sizeDelta = item.rectTransform.sizeDelta;
		}
	}

	void SetUnknownShardSprite()
	{
		toItemImage.sprite = emptyShardSprite;
		toItemImage.SetNativeSize ();
        // Same sizing as the icons, so the unknown-shard placeholder matches the slot size.
        toItemImage.rectTransform.sizeDelta *= selectedBlockSizeMultiplier;
        
		if (ConfigData.useShadows)
		{
			toItemShadow.sprite = toItemImage.sprite;
			toItemShadow.SetNativeSize ();
			toItemShadow.rectTransform.sizeDelta = toItemImage.rectTransform.sizeDelta;
		}
	}

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        // Yields one frame before starting the tween.
        yield return null;
        System.Action<ITween<Vector3>> doAfter = (tween) =>
        {
            // The context is the menu itself, set through setContext in DoAnimation, so this cast
            // always holds for tweens started here.
            var a_this = (ConvertShardsUI)tween.context;
            a_this.HideCompleted();
        };
        DoAnimation(hiddenScale, MenuTweenState.Visible, false, doAfter);
    }

    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        gameObject.SetActive(false);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;
        System.Action<ITween<Vector3>> doAfter = (tween) =>
        {
            var a_this = (ConvertShardsUI)tween.context;
            a_this.ShowCompleted();
        };
        DoAnimation(visibleScale, MenuTweenState.Visible, false, doAfter);
    }

    /// <summary>
    /// Only stores the key; nothing is redrawn until the menu's next visual refresh.
    /// </summary>
    public static void SetShardConversionUIValues(PlayerData.InventoryKey baseShard)
    {
        //The the info of what shard we're going to convert to show UI and provide data for events
        currentShardIk = baseShard;
    }

	public override void HardwareBackButtonPressed()
	{
		DoCancel();
	}

    public void DoCancel()
    {
        // Shared guard used by every button handler here; when it returns false the press is
        // ignored without a sound.
        if (ShouldWeHandleButtonPress() == false)
            return;
               
        ControllerHelper.audioManager.PlayButtonClick();
        ShowOverUI.Hide();
        ControllerHelper.rootUI.OnOrOffMenu(typeof(ConvertShardsUI));
    }

    public void DoConvert()
    {
        if (ShouldWeHandleButtonPress() == false)
            return;
               
        ShowOverUI.Hide();
        ControllerHelper.audioManager.PlayButtonClick();
        var count = StaticPlayer.playerData.GetCount(currentShardIk);
        
        if(count >= ConfigData.shardConversionRate)
        {
            int slots = StaticPlayer.playerData.GetCurrentFreeSlotsCount();
            // Free slots are required unless the stack is exactly the rate, in which case the
            // whole stack is used up by the fuse.
            if (slots > 0 || StaticPlayer.playerData.GetCount(currentShardIk) == ConfigData.shardConversionRate)
            {
                //Set network action, show loading, send network message
                ControllerHelper.networkClient.actionShardsConverted = HandleShardConversion;
                LoadingScreenController.ShowLoading("Loading");
                OutgoingMessages.ConvertShards(currentShardIk);
            }
            else
            {
                //No Free slots
                ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PurchaseFail);
                BluePopupUI.SetPopupValue(PopupMode.JustAction, 
                    TextManager.GetText("Inventory is Full"),
                    TextManager.GetText("Your inventory is full, please make room for one item and try again!"), 
                    "Ok", 
                    "Cancel", 
                    null, 
                    null);
                // The popup replaces this menu; it gets no action, so nothing else happens on
                // confirm.
                ControllerHelper.rootUI.SwapToMenu (typeof (ConvertShardsUI), typeof (BluePopupUI));
            }
        }
        else
        {
            //Not Enough Shards Popup
            ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PurchaseFail);
            BluePopupUI.SetPopupValue(PopupMode.Action, 
                TextManager.GetText("Not Enough Shards"),
                TextManager.GetText(ConfigData.shardConversionRate + " Shards Needed!” "), 
                "Ok", 
                "Cancel", 
                new PopupEvent(() =>
                {
                    //Close UIs
                    ControllerHelper.rootUI.OnOrOffMenu(typeof(ConvertShardsUI));
                }),  
                null);

            // Unlike the full-inventory case, confirming this popup also toggles this menu off
            // through the attached event.
            ControllerHelper.rootUI.SwapToMenu (typeof (ConvertShardsUI), typeof (BluePopupUI));
        }
    }

    void HandleShardConversion(BSONObject currentMessage)
    {
        // Loading is hidden and the callback cleared whatever the reply holds. A reply without the
        // inventory key leaves the inventory untouched.
        LoadingScreenController.HideLoading();
        ControllerHelper.networkClient.actionShardsConverted = null;

        if(currentMessage.ContainsKey(NetStrings.InventoryKey))
        {
            //The reason I don't use the key we send earlier is because if there was a problem on the server, this wouldn't show fewer sharcx
            var baseIk = PlayerData.InventoryKey.IntToInventoryKey((int)currentMessage[NetStrings.InventoryKey]);
            // The removed amount is the fixed rate under the local key, while the added item is
            // the key the server returned.
            StaticPlayer.playerData.RemoveItemsFromInventory(currentShardIk, (short)(ConfigData.shardConversionRate));
            StaticPlayer.playerData.AddItemToInventory(baseIk);
            ConvertShardsClaimUI.SetValues(currentShardIk, baseIk, emptyShardSprite);
            ControllerHelper.rootUI.OnOrOffMenu(typeof(ConvertShardsClaimUI));
            // Refreshes the counts, so reopening over this menu shows the reduced stack.
            UpdateCounts();
        }
    }

    void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }

    /// <summary>
    /// With doInstant, any running tween is stopped, the scale snaps and the given state is set at
    /// once. Otherwise the state is Tweening for the 0.25 s tween, and the completion handler sets
    /// the final state.
    /// </summary>
    void DoAnimation(Vector3 scale, MenuTweenState tweenState, bool doInstant, System.Action<ITween<Vector3>> doAfter = null)
    {
        if (doInstant)
        {
            this.tweenState = tweenState;
            if (windowAnimation != null)
                windowAnimation.stop(true, false);
            transform.localScale = scale;

            return;
        }

        this.tweenState = MenuTweenState.Tweening;
        windowAnimation = transform.ZKlocalScaleTo(scale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfter);
        windowAnimation.start();
    }

    public void LeftSlotPressed()
    {
        if (ShouldWeHandleButtonPress() == false)
        return;
                        
        // Tooltip for the input slot, showing the real shard key and its rarity.
        ShowOverUI.Show(fromItemImage.transform.position, currentShardIk, TextManager.GetShardRarity(currentShardIk.blockType), string.Empty);
    }

    public void RightSlotPressed()
    {
        if (ShouldWeHandleButtonPress() == false)
            return;

        // Tooltip for the output slot: there is no real item yet, so it uses the none key and the
        // next rarity's text, as in DoVisualRefresh.
        ShowOverUI.Show(toItemImage.transform.position, PlayerData.InventoryKey.GetNoneBlockKey(), TextManager.GetRarityText((ShardRarity)((int)ConfigData.GetShardRarity(currentShardIk.blockType) + 1)), TextManager.GetText("Random Shard"));
    }
}
