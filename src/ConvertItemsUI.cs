/*
 * Drives a menu that turns a set number of one inventory item into one other item, or fuses shards
 * into one random shard of the next rarity. A static call to SetShardConversionUIValues stores the
 * source item and rate, and works out the result, before the menu refreshes. DoVisualRefresh then
 * fills texts, counts and icons from those statics. DoConvert checks the counts locally, sends the
 * request and waits for HandleGenericItemConversion, which applies the server's result to the
 * inventory and opens the claim menu. Show and hide are scale tweens whose completion handlers set
 * the final tween state.
 */
using System;
using System.Collections;
using Kernys.Bson;
using Prime31.ZestKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ConvertItemsUI : BaseMenuUI
{
	private Sprite resultItemSprite;

	private Vector3 visibleScale = Vector3.one;

	private Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;

	/// <summary>
	/// Static so the values set before the menu opens are read by whichever instance refreshes;
	/// these three fields are written together by SetShardConversionUIValues.
	/// </summary>
	private static PlayerData.InventoryKey currentItemIk;

	private static PlayerData.InventoryKey resultItemIk;

	private static int conversionRate;

	/// <summary>
	/// Whole multiples of the 32-pixel base slot, applied to every icon's native size.
	/// </summary>
	private static int selectedBlockSizeMultiplier = 1;

	public GameObject genericConvertAnimationBG;

	public GameObject unknownConvertAnimationBG;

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

	private ITween<Vector3> windowAnimation;

	protected override void SetupMenu(int width, int height)
	{
		int defaultSizeOfSlotInPixels = BaseMenuUI.GetDefaultSizeOfSlotInPixels(height);
		// Integer division drops the remainder: a 64-pixel slot gives 2, 96 gives 3, and 48 gives
		// 1.
		selectedBlockSizeMultiplier = defaultSizeOfSlotInPixels / 32;
		float scaleFactor = BaseMenuUI.globalScaleFactor;
		visibleScale = new Vector3(scaleFactor, scaleFactor, 1f);
		if (!ConfigData.useShadows)
		{
			fromItemShadow.gameObject.SetActive(false);
			toItemShadow.gameObject.SetActive(false);
		}
		UpdateSpriteIconAndItsDimensions(currentItemIk, fromItemImage, fromItemShadow);
		UpdateSpriteIconAndItsDimensions(new PlayerData.InventoryKey(World.BlockType.ShardMagic, PlayerData.InventoryItemType.Shard), toItemImage, toItemShadow);
	}

	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}

	public override void DoVisualRefresh()
	{
		gameObject.SetActive(true);
		// Starts at the hidden scale so the show tween grows the window from it.
		base.transform.localScale = hiddenScale;
		// UpdateCounts only ever turns this text red, so it is reset to white here before each
		// recount.
		fromAmountText.color = Color.white;
		SetTextsAndImagesBasedOnItemType();
		UpdateCounts();
		UpdateSpriteIconAndItsDimensions(currentItemIk, fromItemImage, fromItemShadow);
	}

	private void SetTextsAndImagesBasedOnItemType()
	{
		if (currentItemIk.itemType == PlayerData.InventoryItemType.Shard)
		{
			genericConvertAnimationBG.SetActive(false);
			unknownConvertAnimationBG.SetActive(true);
			ShardRarity shardRarity = ConfigData.GetShardRarity(currentItemIk.blockType);
			// The cases are matched against the rarity one step above the source shard, so the
			// picked sprite shows the rarity the fusion yields; any other value falls back to the
			// uncommon sprite.
			switch (shardRarity + 1)
			{
			case ShardRarity.Uncommon:
				resultItemSprite = uncommonUnknownShard;
				break;
			case ShardRarity.Rare:
				resultItemSprite = rareUnknownShard;
				break;
			case ShardRarity.UltraRare:
				resultItemSprite = ultraRareUnknownShard;
				break;
			default:
				resultItemSprite = uncommonUnknownShard;
				break;
			}
			// The text names the source rarity and the next one up, using the stored rate, for
			// example "Fuse 10 ... into 1 random ...".
			descriptionTextMesh.text = TextManager.GetText("Fuse " + conversionRate + " " + TextManager.GetRarityText(shardRarity) + " into 1 random " + TextManager.GetRarityText(shardRarity + 1) + ":");
			buttonTextMesh.text = TextManager.GetText("Fuse");
			titleTextMesh.text = TextManager.GetText("Fuse Shards");
		}
		else
		{
			// For non-shard items the result icon comes from the key that
			// SetResultItemBasedOnBaseItem worked out.
			resultItemSprite = ControllerHelper.genericStorage.GetSpriteForUI(resultItemIk, BlockDirection.None);
			genericConvertAnimationBG.SetActive(true);
			unknownConvertAnimationBG.SetActive(false);
			descriptionTextMesh.text = TextManager.GetText("Combine " + conversionRate + " " + TextManager.GetBlockTypeName(currentItemIk.blockType) + " into 1 " + TextManager.GetBlockTypeName(resultItemIk.blockType) + ":");
			buttonTextMesh.text = TextManager.GetText("Combine");
			titleTextMesh.text = TextManager.GetText("Combine Items");
		}
		SetResultItemSprite();
	}

	private void UpdateCounts()
	{
		short count = StaticPlayer.playerData.GetCount(currentItemIk);
		// With a rate of 5 and only 3 held, the text shows 3 in red; with 7 held it shows 5, the
		// amount to be used.
		if (count < conversionRate)
		{
			fromAmountText.color = Color.red;
			fromAmountText.text = count.ToString();
		}
		else
		{
			fromAmountText.text = conversionRate.ToString();
		}
		toAmountText.text = "1";
	}

	private void UpdateSpriteIconAndItsDimensions(PlayerData.InventoryKey itemIk, Image item, Image itemShadow)
	{
		// Dividing by the window's scale cancels it, so with a scale factor of 2 the icon gets 0.5
		// and keeps its pixel size times the multiplier.
		item.transform.localScale = Vector3.one / visibleScale.x;
		item.sprite = ControllerHelper.genericStorage.GetSpriteForUI(itemIk, BlockDirection.None);
		Functions.SetImageHSL(itemIk.itemType, itemIk.blockType, item);
		item.SetNativeSize();
		item.rectTransform.sizeDelta *= selectedBlockSizeMultiplier;
		if (ConfigData.useShadows)
		{
			// The shadow copies the icon's scale, sprite and size so both stay stacked exactly.
			itemShadow.transform.localScale = item.transform.localScale;
			itemShadow.sprite = item.sprite;
			itemShadow.SetNativeSize();
			itemShadow.rectTransform.sizeDelta = item.rectTransform.sizeDelta;
		}
	}

	private void SetResultItemSprite()
	{
		toItemImage.sprite = resultItemSprite;
		// Shard results use the fixed unknown-shard sprites, so no colour shift is applied to
		// them.
		if (currentItemIk.itemType != PlayerData.InventoryItemType.Shard)
		{
			Functions.SetImageHSL(resultItemIk.itemType, resultItemIk.blockType, toItemImage);
		}
		toItemImage.SetNativeSize();
		toItemImage.rectTransform.sizeDelta *= selectedBlockSizeMultiplier;
		if (ConfigData.useShadows)
		{
			toItemShadow.sprite = toItemImage.sprite;
			toItemShadow.SetNativeSize();
			toItemShadow.rectTransform.sizeDelta = toItemImage.rectTransform.sizeDelta;
		}
	}

	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		yield return null;
		// The handler gets the menu back from the tween's context, set in DoAnimation, rather than
		// capturing it.
		Action<ITween<Vector3>> doAfter = delegate(ITween<Vector3> tween)
		{
			ConvertItemsUI convertItemsUI = (ConvertItemsUI)tween.context;
			convertItemsUI.HideCompleted();
		};
		// On the non-instant path the state argument is not used; the state stays Tweening until
		// HideCompleted sets Hidden.
		DoAnimation(hiddenScale, MenuTweenState.Visible, false, doAfter);
	}

	private void HideCompleted()
	{
		// Deactivating the object here, after the tween, keeps the window visible while it
		// shrinks.
		tweenState = MenuTweenState.Hidden;
		gameObject.SetActive(false);
	}

	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null;
		Action<ITween<Vector3>> doAfter = delegate(ITween<Vector3> tween)
		{
			ConvertItemsUI convertItemsUI = (ConvertItemsUI)tween.context;
			convertItemsUI.ShowCompleted();
		};
		DoAnimation(visibleScale, MenuTweenState.Visible, false, doAfter);
	}

	public static void SetShardConversionUIValues(PlayerData.InventoryKey baseItem, int conversionRate)
	{
		currentItemIk = baseItem;
		ConvertItemsUI.conversionRate = conversionRate;
		SetResultItemBasedOnBaseItem();
	}

	public static void SetResultItemBasedOnBaseItem()
	{
		// Non-shard items look up their result by block type; shards get the none key, since the
		// fused shard is only known once the server replies.
		if (currentItemIk.itemType != PlayerData.InventoryItemType.Shard)
		{
			resultItemIk = ConfigData.GetConversionResultBySourceType(currentItemIk.blockType);
		}
		else
		{
			resultItemIk = PlayerData.InventoryKey.GetNoneBlockKey();
		}
	}

	public override void HardwareBackButtonPressed()
	{
		DoCancel();
	}

	public void DoCancel()
	{
		if (ShouldWeHandleButtonPress())
		{
			ControllerHelper.audioManager.PlayButtonClick();
			ShowOverUI.Hide();
			ControllerHelper.rootUI.OnOrOffMenu(typeof(ConvertItemsUI));
		}
	}

	public void DoConvert()
	{
		if (!ShouldWeHandleButtonPress())
		{
			return;
		}
		ShowOverUI.Hide();
		ControllerHelper.audioManager.PlayButtonClick();
		short count = StaticPlayer.playerData.GetCount(currentItemIk);
		if (count >= conversionRate)
		{
			// Either a free slot exists, or the whole stack is used up, which frees the slot the
			// result can take.
			if (StaticPlayer.playerData.GetCurrentFreeSlotsCount() > 0 || StaticPlayer.playerData.GetCount(currentItemIk) == conversionRate)
			{
				// The callback is set before the request is sent, so the reply is routed to this
				// menu.
				ControllerHelper.networkClient.actionShardsConverted = HandleGenericItemConversion;
				LoadingScreenController.ShowLoading("Loading", false, string.Empty, 0f, true);
				OutgoingMessages.ConvertItems(currentItemIk);
			}
			else
			{
				ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PurchaseFail, 0f, -1);
				BluePopupUI.SetPopupValue(PopupMode.JustAction, TextManager.GetText("Inventory is Full"), TextManager.GetText("Your inventory is full, please make room for one item and try again!"), "Ok", "Cancel", null, null, 0f, 0);
				ControllerHelper.rootUI.SwapToMenu(typeof(ConvertItemsUI), typeof(BluePopupUI), false);
			}
		}
		else
		{
			ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PurchaseFail, 0f, -1);
			// Choosing Ok closes this menu through the callback; the popup replaces it meanwhile.
			BluePopupUI.SetPopupValue(PopupMode.YesNo, "Not Enough of " + TextManager.GetBlockTypeName(currentItemIk.blockType), conversionRate + " Needed! ", "Ok", "Cancel", delegate
			{
				ControllerHelper.rootUI.OnOrOffMenu(typeof(ConvertItemsUI));
			}, null, 0f, 0);
			ControllerHelper.rootUI.SwapToMenu(typeof(ConvertItemsUI), typeof(BluePopupUI), false);
		}
	}

	private void HandleGenericItemConversion(BSONObject currentMessage)
	{
		LoadingScreenController.HideLoading();
		// Cleared first so a later reply does not reach this handler again.
		ControllerHelper.networkClient.actionShardsConverted = null;
		// Without an inventory key in the reply, only the loading screen is hidden and the
		// inventory stays as it was.
		if (currentMessage.ContainsKey(NetStrings.InventoryKey))
		{
			PlayerData.InventoryKey inventoryKey = PlayerData.InventoryKey.IntToInventoryKey((int)currentMessage[NetStrings.InventoryKey]);
			// The local inventory is changed only once the server has sent the result, taking off
			// exactly the rate and adding one item.
			StaticPlayer.playerData.RemoveItemsFromInventory(currentItemIk, (short)conversionRate);
			StaticPlayer.playerData.AddItemToInventory(inventoryKey, null);
			// The claim menu gets the source, the received key and the sprite shown here, so
			// shards show the rarity-based unknown icon.
			ConvertItemsClaimUI.SetValues(currentItemIk, inventoryKey, resultItemSprite);
			ControllerHelper.rootUI.OnOrOffMenu(typeof(ConvertItemsClaimUI));
			UpdateCounts();
		}
	}

	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}

	private void DoAnimation(Vector3 scale, MenuTweenState tweenState, bool doInstant, Action<ITween<Vector3>> doAfter)
	{
		if (doInstant)
		{
			// The instant path sets the final state and scale right away and stops any running
			// tween so it can't override them.
			this.tweenState = tweenState;
			if (windowAnimation != null)
			{
				windowAnimation.stop(true, false);
			}
			base.transform.localScale = scale;
			return;
		}
		// Tweening stays set until the completion handler passed by the caller sets Visible or
		// Hidden.
		this.tweenState = MenuTweenState.Tweening;
		windowAnimation = base.transform.ZKlocalScaleTo(scale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfter);
		windowAnimation.start();
	}

	public void LeftSlotPressed()
	{
		if (!ShouldWeHandleButtonPress())
		{
			return;
		}
		if (currentItemIk.itemType == PlayerData.InventoryItemType.Shard)
		{
			ShowOverUI.Show(fromItemImage.transform.position, currentItemIk, TextManager.GetShardRarity(currentItemIk.blockType), string.Empty);
		}
		else
		{
			ShowOverUI.Show(fromItemImage.transform.position, currentItemIk, null);
		}
	}

	public void RightSlotPressed()
	{
		if (!ShouldWeHandleButtonPress())
		{
			return;
		}
		if (currentItemIk.itemType == PlayerData.InventoryItemType.Shard)
		{
			// The result shard is not known yet, so the tooltip shows the none key labelled with
			// the next rarity and a random-shard text.
			ShowOverUI.Show(toItemImage.transform.position, PlayerData.InventoryKey.GetNoneBlockKey(), TextManager.GetRarityText(ConfigData.GetShardRarity(currentItemIk.blockType) + 1), TextManager.GetText("Random Shard"));
		}
		else
		{
			ShowOverUI.Show(toItemImage.transform.position, resultItemIk, null);
		}
	}
}
