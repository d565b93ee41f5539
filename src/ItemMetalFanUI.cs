/*
 * Shows a popup for choosing whether a huge metal fan points left or right. A static setter stores
 * the fan data, its map point and a callback before opening, and DoVisualRefresh copies the fan's
 * direction into a local field and moves the selection frame onto the matching button. The left
 * and right buttons change only that local field. Accept, when the player may modify item data at
 * that point, writes the direction to the fan, runs the callback and sends a world item update.
 * Closing clears the static fan data and callback.
 */
using System;
using System.Collections;
using Prime31.ZestKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemMetalFanUI : BaseMenuUI
{
	private void Update()
	{
		// Runs each frame while active, so the popup closes and clears its statics as soon as the
		// base check on the stored map point says so.
		if (base.ShouldCloseMenuByPlayerValues(ItemMetalFanUI.currentMapPoint))
		{
			this.CloseByNegative();
		}
	}

	protected override void FindOwnComponents()
	{
		this.positiveButton = base.FindComponent<Button>("PositiveButtonX");
		this.negativeButton = base.FindComponent<Button>("NegativeButtonX");
		this.closeButton = base.FindComponent<Button>("CloseButtonX");
		this.slotScaleGroup = base.FindComponent<RectTransform>("MetalFanScaleGroup");
		this.metalFanLeftButton = base.FindComponent<Button>("MetalFanScaleGroup/MetalFanLeftButton");
		this.metalFanRightButton = base.FindComponent<Button>("MetalFanScaleGroup/MetalFanRightButton");
		this.metalFanLeftImage = base.FindComponent<Image>("MetalFanScaleGroup/MetalFanLeftImage");
		this.metalFanRightImage = base.FindComponent<Image>("MetalFanScaleGroup/MetalFanRightImage");
		this.metalFanLeftShadowImage = base.FindComponent<Image>("MetalFanScaleGroup/MetalFanLeftShadowImage");
		this.metalFanRightShadowImage = base.FindComponent<Image>("MetalFanScaleGroup/MetalFanRightShadowImage");
		this.selection = base.FindComponent<Image>("MetalFanScaleGroup/SelectionX");
		this.topicText = base.FindComponent<TextMeshProUGUI>("HeaderText");
		this.bodyText = base.FindComponent<TextMeshProUGUI>("BodyText");
		this.positiveText = base.FindComponent<TextMeshProUGUI>("PositiveText");
		this.negativeText = base.FindComponent<TextMeshProUGUI>("NegativeText");
	}

	/// <summary>
	/// The group's scale of menuScaleFactor over the global factor, combined with the root's global
	/// factor when visible, gives the group an overall menuScaleFactor; the icons then get its
	/// inverse, so they draw at native size times pixelMultiplier.
	/// </summary>
	protected override void SetupMenu(int width, int height)
	{
		ItemMetalFanUI.screenWidth = width;
		ItemMetalFanUI.screenHeight = height;
		int sizeOfSlotInPixels = BaseMenuUI.GetSizeOfSlotInPixels(width, height);
		// A 64-pixel slot gives multiplier 2 and reads entry 1 of the menu scale factor table.
		int pixelMultiplier = sizeOfSlotInPixels / 32;
		float scaleFactor = BaseMenuUI.globalScaleFactor;
		float menuScaleFactor = BaseMenuUI.menuScaleFactorsBasedOnSpriteMultipliers[sizeOfSlotInPixels / 32 - 1];
		this.slotScaleGroup.localScale = Vector2.one * menuScaleFactor / scaleFactor;
		ItemMetalFanUI.visibleScale = new Vector3(scaleFactor, scaleFactor, 1f);
		ItemMetalFanUI.topic = TextManager.GetText("Item Direction");
		ItemMetalFanUI.body = TextManager.GetText("Choose the direction you want this Metal Fan to point towards.");
		ItemMetalFanUI.positive = TextManager.GetText("Accept");
		ItemMetalFanUI.negative = TextManager.GetText("Cancel");
		// Sprites and shadow positions are set only when generic storage exists; each shadow sits
		// at its image's position plus the inventory shadow offset divided by the global scale
		// factor.
		if (ControllerHelper.genericStorage != null)
		{
			this.metalFanLeftImage.sprite = ControllerHelper.genericStorage.GetBlockUISprite(ItemMetalFanUI.thisMenuBlockType, BlockDirection.Left);
			this.metalFanRightImage.sprite = ControllerHelper.genericStorage.GetBlockUISprite(ItemMetalFanUI.thisMenuBlockType, BlockDirection.Right);
			this.metalFanLeftShadowImage.sprite = ControllerHelper.genericStorage.GetBlockUISprite(ItemMetalFanUI.thisMenuBlockType, BlockDirection.Left);
			this.metalFanRightShadowImage.sprite = ControllerHelper.genericStorage.GetBlockUISprite(ItemMetalFanUI.thisMenuBlockType, BlockDirection.Right);
			this.metalFanLeftShadowImage.transform.localPosition = this.metalFanLeftImage.transform.localPosition + InventoryControl.inventoryShadowOffset / BaseMenuUI.globalScaleFactor;
			this.metalFanRightShadowImage.transform.localPosition = this.metalFanRightImage.transform.localPosition + InventoryControl.inventoryShadowOffset / BaseMenuUI.globalScaleFactor;
		}
		this.ReverseScaleAndSetPixelSize(this.metalFanLeftImage, menuScaleFactor, pixelMultiplier);
		this.ReverseScaleAndSetPixelSize(this.metalFanRightImage, menuScaleFactor, pixelMultiplier);
		this.ReverseScaleAndSetPixelSize(this.metalFanLeftShadowImage, menuScaleFactor, pixelMultiplier);
		this.ReverseScaleAndSetPixelSize(this.metalFanRightShadowImage, menuScaleFactor, pixelMultiplier);
		// The buttons and selection frame are reset to unit scale so they keep the group's scale
		// rather than the icons' inverse one.
		this.metalFanLeftButton.transform.localScale = Vector2.one;
		this.metalFanRightButton.transform.localScale = Vector2.one;
		this.selection.transform.localScale = Vector2.one;
	}

	/// <summary>
	/// With no fan data, blockDirection keeps its last value and the selection frame is not moved.
	/// </summary>
	public override void DoVisualRefresh()
	{
		// Starting from the hidden scale lets the show animation grow the menu from it.
		base.transform.localScale = ItemMetalFanUI.hiddenScale;
		this.topicText.text = ItemMetalFanUI.topic;
		this.bodyText.text = ItemMetalFanUI.body;
		this.positiveText.text = ItemMetalFanUI.positive;
		this.negativeText.text = ItemMetalFanUI.negative;
		if (ItemMetalFanUI.currentMetalFanData != null)
		{
			this.blockDirection = ItemMetalFanUI.currentMetalFanData.blockDirection;
			this.MoveSelectionTo(this.blockDirection);
		}
	}

	/// <summary>
	/// Always animated; doInstant is not passed on, and the completion handler deactivates the
	/// object.
	/// </summary>
	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		yield return null;
		Action<ITween<Vector3>> doAfterHideTween = delegate(ITween<Vector3> tween)
		{
			((ItemMetalFanUI)tween.context).HideCompleted();
		};
		this.ItemMetalFanUIAnimation(ItemMetalFanUI.hiddenScale, MenuTweenState.Hidden, false, doAfterHideTween);
		yield break;
	}

	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null;
		Action<ITween<Vector3>> doAfterShowTween = delegate(ITween<Vector3> tween)
		{
			((ItemMetalFanUI)tween.context).ShowCompleted();
		};
		this.ItemMetalFanUIAnimation(ItemMetalFanUI.visibleScale, MenuTweenState.Visible, doInstant, doAfterShowTween);
		yield break;
	}

	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}

	/// <summary>
	/// The forced path sets the final state and scale at once and stops a running tween; otherwise
	/// the state stays Tweening until the completion handler runs.
	/// </summary>
	private void ItemMetalFanUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
	{
		if (forced)
		{
			this.tweenState = newState;
			if (this.itemMetalFanUITween != null)
			{
				this.itemMetalFanUITween.stop(true);
			}
			base.transform.localScale = newLocalScale;
			return;
		}
		this.tweenState = MenuTweenState.Tweening;
		this.itemMetalFanUITween = base.transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
		this.itemMetalFanUITween.start();
	}

	private void HideCompleted()
	{
		this.tweenState = MenuTweenState.Hidden;
		base.gameObject.SetActive(false);
	}

	private void ShowCompleted()
	{
		this.tweenState = MenuTweenState.Visible;
	}

	/// <summary>
	/// Must run before the menu opens; the cast throws InvalidCastException if the item is not
	/// HugeMetalFanData, and doAfterPositive runs only from Accept.
	/// </summary>
	public static void SetItemMetalFanUIValues(WorldItemBase wib, BasicTypes.Vector2i mapPoint, Action doAfterPositive)
	{
		ItemMetalFanUI.currentMetalFanData = (HugeMetalFanData)wib;
		ItemMetalFanUI.positiveAction = doAfterPositive;
		ItemMetalFanUI.currentMapPoint = mapPoint;
	}

	private void ClosePopup()
	{
		ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemMetalFanUI));
	}

	/// <summary>
	/// Only Left and Right move the frame; any other direction leaves it where it was.
	/// </summary>
	private void MoveSelectionTo(BlockDirection direction)
	{
		if (direction == BlockDirection.Left)
		{
			this.selection.transform.localPosition = this.metalFanLeftButton.transform.localPosition;
			return;
		}
		if (direction == BlockDirection.Right)
		{
			this.selection.transform.localPosition = this.metalFanRightButton.transform.localPosition;
		}
	}

	/// <summary>
	/// The inverse scale cancels the group's scale, so a 16 by 16 sprite with multiplier 2 ends as
	/// a 32 by 32 rect.
	/// </summary>
	private void ReverseScaleAndSetPixelSize(Image imageToAdjust, float regularScale, int pixelMultiplier)
	{
		float inverseScale = 1f / regularScale;
		imageToAdjust.transform.localScale = new Vector3(inverseScale, inverseScale, inverseScale);
		imageToAdjust.SetNativeSize();
		imageToAdjust.rectTransform.sizeDelta *= (float)pixelMultiplier;
	}

	/// <summary>
	/// The popup closes first either way; without modify rights at the stored point the statics are
	/// cleared and nothing is sent.
	/// </summary>
	public void PositiveButtonClicked()
	{
		if (!base.ShouldWeHandleButtonPress())
		{
			return;
		}
		ControllerHelper.audioManager.PlayButtonClick();
		this.ClosePopup();
		if (!ControllerHelper.worldController.world.DoesPlayerHaveRightToModifyItemData(ItemMetalFanUI.currentMapPoint, StaticPlayer.playerData))
		{
			this.ClearStaticDataAfterButtonPress();
			return;
		}
		if (ItemMetalFanUI.currentMetalFanData != null)
		{
			ItemMetalFanUI.currentMetalFanData.blockDirection = this.blockDirection;
			// The callback runs after the direction is set and before the update message is sent.
			ItemMetalFanUI.positiveAction();
			OutgoingMessages.SendWorldItemUpdateMessage(ItemMetalFanUI.currentMapPoint, ItemMetalFanUI.currentMetalFanData, PlayerTool.WrenchTool);
			this.ClearStaticDataAfterButtonPress();
		}
	}

	public void NegativeButtonClicked()
	{
		if (!base.ShouldWeHandleButtonPress())
		{
			return;
		}
		ControllerHelper.audioManager.PlayButtonClick();
		this.CloseByNegative();
	}

	/// <summary>
	/// Unlike the lock menu, this does not check whether the menu is on top before cancelling.
	/// </summary>
	public override void HardwareBackButtonPressed()
	{
		this.NegativeButtonClicked();
	}

	private void CloseByNegative()
	{
		this.ClosePopup();
		this.ClearStaticDataAfterButtonPress();
	}

	/// <summary>
	/// The map point is kept; Update goes on reading the last value.
	/// </summary>
	private void ClearStaticDataAfterButtonPress()
	{
		ItemMetalFanUI.currentMetalFanData = null;
		ItemMetalFanUI.positiveAction = null;
	}

	/// <summary>
	/// Changes only the local selection; the fan data is untouched until Accept.
	/// </summary>
	public void LeftMetalFanButtonClicked()
	{
		if (!base.ShouldWeHandleButtonPress())
		{
			return;
		}
		ControllerHelper.audioManager.PlaySelectionClick();
		this.blockDirection = BlockDirection.Left;
		this.MoveSelectionTo(this.blockDirection);
	}

	public void RightMetalFanButtonClicked()
	{
		if (!base.ShouldWeHandleButtonPress())
		{
			return;
		}
		ControllerHelper.audioManager.PlaySelectionClick();
		this.blockDirection = BlockDirection.Right;
		this.MoveSelectionTo(this.blockDirection);
	}

	private static string topic = string.Empty;

	private static string body = string.Empty;

	private static string positive = string.Empty;

	private static string negative = string.Empty;

	private static int screenWidth = 0;

	private static int screenHeight = 0;

	private Button positiveButton;

	private Button negativeButton;

	private Button closeButton;

	private Button metalFanLeftButton;

	private Button metalFanRightButton;

	private Image metalFanLeftImage;

	private Image metalFanRightImage;

	private Image metalFanLeftShadowImage;

	private Image metalFanRightShadowImage;

	private Image selection;

	private RectTransform slotScaleGroup;

	private TextMeshProUGUI topicText;

	private TextMeshProUGUI bodyText;

	private TextMeshProUGUI positiveText;

	private TextMeshProUGUI negativeText;

	/// <summary>
	/// Overwritten from the fan data on each refresh when data is present.
	/// </summary>
	private BlockDirection blockDirection = BlockDirection.Left;

	private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;

	private static Vector3 visibleScale = Vector3.one;

	/// <summary>
	/// Static, so all instances share it; set by SetItemMetalFanUIValues and set to null on close.
	/// </summary>
	private static HugeMetalFanData currentMetalFanData = null;

	private static Action positiveAction = null;

	private readonly Vector3 metalFanShadowOffset = new Vector3(1f, -1f, 0f);

	private ITween<Vector3> itemMetalFanUITween;

	private float basicScaleFactor;

	private int metalFanSpriteScaleFactor;

	private static readonly World.BlockType thisMenuBlockType = World.BlockType.HugeMetalFan;

	private static BasicTypes.Vector2i currentMapPoint;
}
