/*
 * Lets the player edit a quest NPC item in a popup by choosing a left or right facing, a quest
 * line and a visual look, then confirming or cancelling. A caller first stores the item, its map
 * point and a confirm callback in static fields through SetItemQuestNPCUIValues. DoVisualRefresh
 * then copies the item's facing and quest settings into the selection marker and the dropdowns.
 * Button and dropdown handlers change only the pending copies. A completed confirm writes those
 * copies back to the item, runs the callback and sends an update message, and both a completed
 * confirm and a cancel clear the stored values.
 */
using BasicTypes;
using Prime31.ZestKit;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemQuestNPCUI : BaseMenuUI
{
	// Custom Variables Below




	// The rest of the variables below are used in  FindOwnComponents.

	private Button metalFanLeftButton;
	private Button metalFanRightButton;
	private Image metalFanLeftImage;
	private Image metalFanRightImage;
	private Image metalFanLeftShadowImage;
	private Image metalFanRightShadowImage;
	/// <summary>
	/// Marker placed over the left or right button to show which facing is pending.
	/// </summary>
	private Image selection;
	/// <summary>
	/// Parent of the buttons, images and marker; SetupMenu scales it by the adjusted multiplier
	/// divided by the global factor.
	/// </summary>
	private RectTransform slotScaleGroup;
	private TextMeshProUGUI topicText;
	private TextMeshProUGUI bodyText;
	private TextMeshProUGUI positiveText;
	private TextMeshProUGUI negativeText;
	private Dropdown questLineDropdown;
	private Dropdown questVisualTypeDropdown;

	private ITween<Vector3> itemQuestNPCUITween;

	// Static
	private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
	/// <summary>
	/// These are static so that SetItemQuestNPCUIValues can fill them before any instance
	/// refreshes. They persist between openings until ClearStaticDataAfterButtonPress resets them.
	/// </summary>
	private static string topic = string.Empty;
	private static string body = string.Empty;
	private static string positive = string.Empty;
	private static string negative = string.Empty;
	private static Vector3 visibleScale = Vector3.one;
	/// <summary>
	/// Used by the per-frame close check, the rights check and the outgoing update message.
	/// </summary>
	private static Vector2i currentMapPoint;
	private static readonly World.BlockType thisMenuBlockType = World.BlockType.QuestNPC;
	private static QuestNPCData currentQuestNPCData = null;
	private static Action positiveAction = null;
	/// <summary>
	/// Pending quest line ID; it reaches the item only when the player confirms.
	/// </summary>
	private static string questLine;
	/// <summary>
	/// Pending visual look, kept as the visual type dropdown's option index.
	/// </summary>
	private static int questVisualType;

	/// <summary>
	/// Pending facing; DoVisualRefresh reloads it from the stored item each time.
	/// </summary>
	private BlockDirection blockDirection = BlockDirection.Left;

	private void Update()
	{
		// Runs every frame while the object is active. Closing here goes through the cancel path,
		// so pending edits are dropped.
		if (ShouldCloseMenuByPlayerValues(currentMapPoint))
		{
			CloseByNegative();
		}
	}

	protected override void FindOwnComponents()
	{
		slotScaleGroup = FindComponent<RectTransform>("QuestNPCScaleGroup");
		metalFanLeftButton = FindComponent<Button>("QuestNPCScaleGroup/QuestNPCLeftButton");
		metalFanRightButton = FindComponent<Button>("QuestNPCScaleGroup/QuestNPCRightButton");
		metalFanLeftImage = FindComponent<Image>("QuestNPCScaleGroup/QuestNPCLeftImage");
		metalFanRightImage = FindComponent<Image>("QuestNPCScaleGroup/QuestNPCRightImage");
		metalFanLeftShadowImage = FindComponent<Image>("QuestNPCScaleGroup/QuestNPCLeftShadowImage");
		metalFanRightShadowImage = FindComponent<Image>("QuestNPCScaleGroup/QuestNPCRightShadowImage");
		selection = FindComponent<Image>("QuestNPCScaleGroup/SelectionX");
		topicText = FindComponent<TextMeshProUGUI>("HeaderText");
		bodyText = FindComponent<TextMeshProUGUI>("BodyText");
		positiveText = FindComponent<TextMeshProUGUI>("PositiveText");
		negativeText = FindComponent<TextMeshProUGUI>("NegativeText");
		questLineDropdown = FindComponent<Dropdown>("QuestLineDropdown");
		questVisualTypeDropdown = FindComponent<Dropdown>("QuestVisualTypeDropdown");
	}

	protected override void SetupMenu(int width, int height)
	{
		// The slot size in pixels is divided by 32 to get a whole multiplier, and that multiplier
		// minus one indexes the scale table, so the size must be at least 32. For example, 64
		// gives multiplier 2 and index 1.
		int pixelSize = GetSizeOfSlotInPixels(width, height);
		int pixelMultiplier = pixelSize / 32;

		float currentScaleFactor = globalScaleFactor;
		float adjustedScaleMultiplier = menuScaleFactorsBasedOnSpriteMultipliers[pixelSize / 32 - 1];

		// This divides out the global factor that visibleScale later applies to the whole menu.
		// With an adjusted multiplier of 2 and a global factor of 0.5, the group gets scale 4,
		// which the menu's 0.5 brings back to 2 on screen.
		slotScaleGroup.localScale = Vector3.one * adjustedScaleMultiplier / currentScaleFactor;
		visibleScale = new Vector3(currentScaleFactor, currentScaleFactor, 1f); // Won't contain any zeroes now.

		topic = TextManager.GetText("Item Direction");
		body = TextManager.GetText("Choose the direction you want this Quest NPC to point towards.");
		positive = TextManager.GetText("Accept");
		negative = TextManager.GetText("Cancel");

		questLineDropdown.ClearOptions();
		// The handler and DoVisualRefresh turn an option index back into an ID by calling GetIDs
		// again, so its order must stay the same as the order of these options.
		questLineDropdown.AddOptions(QuestGivers.GetIDs());
		questLineDropdown.transform.localScale = Vector3.one * adjustedScaleMultiplier / currentScaleFactor * 3f;
		// The listener ignores the index it is passed and reads the dropdown's value instead.
		questLineDropdown.onValueChanged.AddListener((int a) =>
		{
			QuestLineDropdownValueChangedHandler(questLineDropdown);
		});

		questVisualTypeDropdown.ClearOptions();
		questVisualTypeDropdown.AddOptions(QuestGivers.GetVisualTypes());
		questVisualTypeDropdown.transform.localScale = Vector3.one * adjustedScaleMultiplier / currentScaleFactor * 3f;
		questVisualTypeDropdown.onValueChanged.AddListener((int a) =>
		{
			QuestVisualTypeDropdownValueChangedHandler(questVisualTypeDropdown);
		});

		// Without the sprite storage the images keep whatever sprites and positions they already
		// had.
		if (ControllerHelper.genericStorage != null)
		{
			metalFanLeftImage.sprite = ControllerHelper.genericStorage.GetBlockUISprite(thisMenuBlockType, BlockDirection.Left);
			metalFanRightImage.sprite = ControllerHelper.genericStorage.GetBlockUISprite(thisMenuBlockType, BlockDirection.Right);
			metalFanLeftShadowImage.sprite = ControllerHelper.genericStorage.GetBlockUISprite(thisMenuBlockType, BlockDirection.Left);
			metalFanRightShadowImage.sprite = ControllerHelper.genericStorage.GetBlockUISprite(thisMenuBlockType, BlockDirection.Right);
			metalFanLeftShadowImage.transform.localPosition = metalFanLeftImage.transform.localPosition + InventoryControl.inventoryShadowOffset / globalScaleFactor;
			metalFanRightShadowImage.transform.localPosition = metalFanRightImage.transform.localPosition + InventoryControl.inventoryShadowOffset / globalScaleFactor;
		}

		// Each image gets the inverse of the adjusted multiplier, and the group's scale times the
		// menu's visible scale cancels out. The sprites therefore show at their native pixel size
		// times pixelMultiplier.
		ReverseScaleAndSetPixelSize(metalFanLeftImage, adjustedScaleMultiplier, pixelMultiplier, BlockDirection.Left);
		ReverseScaleAndSetPixelSize(metalFanRightImage, adjustedScaleMultiplier, pixelMultiplier, BlockDirection.Right);
		ReverseScaleAndSetPixelSize(metalFanLeftShadowImage, adjustedScaleMultiplier, pixelMultiplier, BlockDirection.Left);
		ReverseScaleAndSetPixelSize(metalFanRightShadowImage, adjustedScaleMultiplier, pixelMultiplier, BlockDirection.Right);

		metalFanLeftButton.transform.localScale = Vector3.one;
		metalFanRightButton.transform.localScale = Vector3.one;
		selection.transform.localScale = Vector3.one;
	}

	public override void DoVisualRefresh()
	{
		// The menu starts at hidden scale so that the show tween grows it from there.
		transform.localScale = hiddenScale;

		topicText.text = topic;
		bodyText.text = body;
		positiveText.text = positive;
		negativeText.text = negative;

		// With no stored item, only the texts change, and the marker and dropdowns keep their
		// previous state.
		if (currentQuestNPCData != null)
		{
			blockDirection = currentQuestNPCData.blockDirection;
			MoveSelectionTo(blockDirection);

			var questLineIDs = QuestGivers.GetIDs();
			int questLineIndex = 0;
			var questLineFound = false;
			// Linear search for the stored quest line. If it is not found, the index stays 0 and
			// questLine becomes the first ID, so the pending value matches the selected option; an
			// empty ID list leaves questLine unchanged.
			for (int i = 0; i < questLineIDs.Count; ++i)
			{
				if (questLineIDs[i] == questLine)
				{
					questLineIndex = i;
					questLineFound = true;
					break;
				}
			}
			if ((!questLineFound) && (questLineIDs.Count > 0))
			{
				questLine = questLineIDs[0];
			}
			questLineDropdown.value = questLineIndex;

			// The item's look type is used directly as a dropdown index, so the two must share the
			// same numbering.
			var questVisualTypeIndex = ((IQuestNPC)currentQuestNPCData).GetQuestNPCVisualLookType();
			questVisualTypeDropdown.value = questVisualTypeIndex;
		}
	}

	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		// Waits one frame, then tweens to hidden. doInstant is not passed on, so hiding always
		// animates, and the handler gets the menu back from the tween context to deactivate it.
		yield return null;

		Action<ITween<Vector3>> hideComplete = (ITween<Vector3> tween) =>
		{
			var menu = (ItemQuestNPCUI)(tween.context);
			menu.HideCompleted();
		};

		ItemQuestNPCUIAnimation(hiddenScale, MenuTweenState.Hidden, false, hideComplete);
	}

	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		// Waits one frame, then tweens to visible scale, or snaps there when doInstant is set.
		yield return null;

		Action<ITween<Vector3>> showComplete = (ITween<Vector3> tween) =>
		{
			var menu = (ItemQuestNPCUI)(tween.context);
			menu.ShowCompleted();
		};

		ItemQuestNPCUIAnimation(visibleScale, MenuTweenState.Visible, doInstant, showComplete);
	}

	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}

	// Custom methods below

	private void ItemQuestNPCUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
	{
		// The forced path snaps to the target scale and sets the final state itself, because the
		// completion handler is not called here.
		if (forced)
		{
			tweenState = newState;
			if (itemQuestNPCUITween != null)
			{
				itemQuestNPCUITween.stop(true, false);
			}

			transform.localScale = newLocalScale;
		}
		else
		{
			// The state stays Tweening until the completion handler sets Hidden or Visible.
			tweenState = MenuTweenState.Tweening;

			// setContext(this) lets the lambdas built in the animation coroutines find this
			// instance when the tween completes.
			itemQuestNPCUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).
				setContext(this).
				setCompletionHandler(doAfterTween);

			itemQuestNPCUITween.start();
		}
	}

	private void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;
		// Deactivating the object also stops Update, so the auto-close check pauses while the menu
		// is hidden.
		gameObject.SetActive(false);
	}

	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}

	public static void SetItemQuestNPCUIValues(WorldItemBase wib, Vector2i mapPoint, Action doAfterPositive)
	{
		// wib must be a QuestNPCData that also implements IQuestNPC, or these casts throw. Call
		// this before the menu refreshes so there is data to show.
		currentQuestNPCData = (QuestNPCData)wib;
		questLine = ((IQuestNPC)wib).GetQuestLineType();
		questVisualType = ((IQuestNPC)wib).GetQuestNPCVisualLookType();

		positiveAction = doAfterPositive;
		currentMapPoint = mapPoint;
	}

	private void ClosePopup()
	{
		ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemQuestNPCUI));
	}

	private void MoveSelectionTo(BlockDirection direction)
	{
		// Any direction other than Left or Right leaves the marker where it is.
		if (direction == BlockDirection.Left)
		{
			selection.transform.localPosition = metalFanLeftButton.transform.localPosition;
		}
		else if (direction == BlockDirection.Right)
		{
			selection.transform.localPosition = metalFanRightButton.transform.localPosition;
		}
	}

	private void ReverseScaleAndSetPixelSize(Image imageToAdjust, float regularScale, int pixelMultiplier, BlockDirection blockDirection)
	{
		float revRegScale = 1f / regularScale;
		// Left images get a negative x scale, which mirrors the sprite horizontally.
		imageToAdjust.transform.localScale = new Vector3(blockDirection == BlockDirection.Right ? revRegScale : -revRegScale,
			revRegScale, revRegScale);
		// SetNativeSize resets the size to the sprite's own pixel size first, so repeated calls do
		// not compound the multiplier.
		imageToAdjust.SetNativeSize();
		imageToAdjust.rectTransform.sizeDelta *= pixelMultiplier;
	}

	public void PositiveButtonClicked()
	{
		if (!ShouldWeHandleButtonPress())
		{
			return;
		}

		ControllerHelper.audioManager.PlayButtonClick();
		// The popup closes before the rights check, so a player without rights sees it close and
		// the edits are discarded.
		ClosePopup();
		if (!ControllerHelper.worldController.world.DoesPlayerHaveRightToModifyItemData(currentMapPoint, StaticPlayer.playerData))
		{
			ClearStaticDataAfterButtonPress();
			return; // No power to modify item
		}

		if (currentQuestNPCData != null)
		{
			currentQuestNPCData.blockDirection = blockDirection;
			((IQuestNPC)currentQuestNPCData).SetQuestLineType(questLine);
			((IQuestNPC)currentQuestNPCData).SetQuestNPCVisualLookType(questVisualType);

			// The callback runs before the update message is sent.
			positiveAction();
			OutgoingMessages.SendWorldItemUpdateMessage(currentMapPoint, currentQuestNPCData, PlayerTool.WrenchTool);
			ClearStaticDataAfterButtonPress();
		}
	}

	public void NegativeButtonClicked()
	{
		if (!ShouldWeHandleButtonPress())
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

	private void CloseByNegative()
	{
		ClosePopup();
		ClearStaticDataAfterButtonPress();
	}

	private void ClearStaticDataAfterButtonPress()
	{
		// Clear data.
		currentQuestNPCData = null;
		questLine = string.Empty;
		questVisualType = 0;
		positiveAction = null;
	}

	public void LeftQuestNPCButtonClicked()
	{
		if (!ShouldWeHandleButtonPress())
		{
			return;
		}

		ControllerHelper.audioManager.PlaySelectionClick();
		blockDirection = BlockDirection.Left;
		MoveSelectionTo(blockDirection);
	}

	public void RightQuestNPCButtonClicked()
	{
		if (!ShouldWeHandleButtonPress())
		{
			return;
		}

		ControllerHelper.audioManager.PlaySelectionClick();
		blockDirection = BlockDirection.Right;
		MoveSelectionTo(blockDirection);
	}

	private void QuestLineDropdownValueChangedHandler(Dropdown target)
	{
		var questLineIDs = QuestGivers.GetIDs();
		// The ID is found by position in a fresh GetIDs list, which depends on that list keeping
		// the order used to fill the options.
		questLine = questLineIDs[target.value];
	}

	private void QuestVisualTypeDropdownValueChangedHandler(Dropdown target)
	{
		questVisualType = target.value;
	}
}
