/*
 * A prize-box editing popup lets the local player place an item stack in a world gift box, take it
 * back, and set how many items each visitor receives. SetGiftBoxValues must run first: it fills
 * the static box, item and map-point fields and requests an editing lock, whose result sets
 * isLocalPlayerUsing and gates every edit. DoVisualRefresh then reads that static data to lay out
 * the popup beside the shrunken inventory. Amount choices go through SliderUI, whose callbacks
 * move items between the player's inventory and the box and send the matching network message.
 * ClearData releases the lock and resets the shared fields when the popup closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System;
using TMPro;
using Prime31.ZestKit;

public class ItemGiftBoxUI : BaseMenuUI
{
	private static string headerText = TextManager.GetText ("Prize Box");
	private static string bodyText = TextManager.GetText ("Select an item to be set as a Reward. Visitors can take {0} every time they enter this World.");
	private static string itemsGivenText = TextManager.GetText ("Items given at once: {0}");
	
	/// <summary>
	/// Static, so SetGiftBoxValues can fill it before any instance is shown; itemData and
	/// giftBoxData refer to the same object, seen through two types.
	/// </summary>
	private static WorldItemBase itemData = null;
	/// <summary>
	/// Stays false until the lock request answers true; each edit path returns early while it is
	/// false.
	/// </summary>
	private static bool isLocalPlayerUsing = false;
	private static BasicTypes.Vector2i currentMapPoint = BasicTypes.Vector2i.GetZero ();
	
	private TextMeshProUGUI headerLabel;
	private TextMeshProUGUI bodyLabel;
	private TextMeshProUGUI itemsGivenLabel;
	private Button setAmountButton;
	private RectTransform selectionBorder;
	private GenericUIItemSlot slot;
	private Button closeButton;
	private TextMeshProUGUI tapToAddText;
	
	private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
	private static Vector3 visibleScale = Vector3.one;
	private static IGiftBox giftBoxData = null;
	
	private static Vector3 slotScale, itemScale;
	
	private ITween<Vector3> scaleUITween;
	
	private InventoryControl inventoryRef = null;
	private bool glowAnimationPlaying = false;
	
	/// <summary>
	/// Top edge the inventory may reach while the popup is open, in unscaled units: close-button
	/// height plus belt height.
	/// </summary>
	private float maxInventoryY;
	
	protected override void FindOwnComponents()
	{
		headerLabel = FindComponent<TextMeshProUGUI>(transform, "PopupBG/HeaderText");
		bodyLabel = FindComponent<TextMeshProUGUI>(transform, "PopupBG/BodyText");
		itemsGivenLabel = FindComponent<TextMeshProUGUI>(transform, "PopupBG/SetAmountLabel");
		setAmountButton = FindComponent<Button>(transform, "PopupBG/SetAmountButton");
		selectionBorder = FindComponent<RectTransform>(transform, "PopupBG/SelectionBorder");
		slot = FindComponent<GenericUIItemSlot>(transform, "PopupBG/GenericUIItemSlot");
		closeButton = FindComponent<Button>(transform, "PopupBG/PositiveButton");
		tapToAddText = FindComponent<TextMeshProUGUI>(slot.transform, "TapToAddText");
	}

    protected override void SetupMenu(int width, int height)
    {
		float scale = globalScaleFactor;
		visibleScale = new Vector3(scale, scale, 1);

		// Produces the slot and item scales that SetupSlotButton passes to every later
		// slot.UpdateItem call.
		slot.CalculateScales (transform, visibleScale, out slotScale, out itemScale, false);
		
		RectTransform rt = selectionBorder.transform as RectTransform;
		rt.localScale = slotScale;
		selectionBorder.gameObject.SetActive (false);

		this.transform.localScale = visibleScale;
		inventoryRef = ControllerHelper.rootUI.GetUIElementOfType<GameplayUI>().GetInventoryControl();

		
		RectTransform closeButtonTransform = closeButton.GetComponent<RectTransform>();
		// Dividing by globalScaleFactor converts the button's world y back to unscaled units, so
		// it can be compared with the inventory's own Y values.
		float position = closeButtonTransform.position.y / globalScaleFactor;
		maxInventoryY = position + inventoryRef.GetBeltHeight();
	}
	
	public override void DoVisualRefresh ()
	{
		gameObject.SetActive(true);
		this.transform.localScale = hiddenScale;
		headerLabel.text = headerText;
		int takeAmount = giftBoxData.GetTakeAmount();
		SetupTakeAmountUI(takeAmount);
		
		inventoryRef.StorageUIOpened();

		// Caps the inventory height at whichever is lower: the popup's limit or the inventory's
		// own maximum plus its belt.
		float height = maxInventoryY
			> inventoryRef.GetMaxInventoryY() + inventoryRef.GetBeltHeight() ? inventoryRef.GetMaxInventoryY()+ inventoryRef.GetBeltHeight() : maxInventoryY;
		inventoryRef.SetCustomVisibilityStateValue(height);

		// Shifts the popup down by half the height the inventory gave up; e.g. maxInventoryY 500
		// and a cap of 400 put it 50 scaled units below Screen.height/2.
		transform.localPosition = new Vector2(0, Screen.height/2 - (maxInventoryY - height)/2 * globalScaleFactor);

		this.transform.localScale = hiddenScale;
		// Shows the stored stack, or the "tap to add" hint when the box is empty.
		SetupSlotButton(giftBoxData.GetItemInventoryKey(), (short)giftBoxData.GetItemAmount());
	}
	
	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}

	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		yield return null;
		// The completion lambda captures nothing; it recovers the menu from tween.context, which
		// DefaultUIAnimation sets to this.
		DefaultUIAnimation(hiddenScale, MenuTweenState.Hidden, false, (ITween<Vector3> tween) => {ItemGiftBoxUI ui = (ItemGiftBoxUI)tween.context; ui.HideCompleted();});
		inventoryRef.TweenBeltAndButton(true);
	}

	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null;
		DefaultUIAnimation(visibleScale, MenuTweenState.Visible, false, (ITween<Vector3> tween) => {ItemGiftBoxUI ui = (ItemGiftBoxUI)tween.context; ui.ShowCompleted();});
		inventoryRef.TweenBeltAndButton(false);

		GameplayUI gameplayUI = ControllerHelper.rootUI.GetUIElementOfType<GameplayUI>();
		if(gameplayUI != null)
		{
			// Moves the gameplay UI to this menu's sibling index, clamped to 0, which changes the
			// draw order of the two.
			gameplayUI.transform.SetSiblingIndex(Math.Max(0,this.transform.GetSiblingIndex()));
		}
	}

	/// <summary>
	/// When forced, the new state and scale apply at once and any running tween is stopped.
	/// Otherwise the state is Tweening until doAfterTween sets the final state.
	/// </summary>
	private void DefaultUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
	{
		if(forced)
		{
			tweenState = newState;
			
			if(scaleUITween != null && scaleUITween.isRunning())
			{
				scaleUITween.stop(true, true);
			}
			
			transform.localScale = newLocalScale;
		}
		else
		{
			tweenState = MenuTweenState.Tweening;
			scaleUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
			scaleUITween.start();
		}
	}

	private void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;
		// Deactivated only after the shrink tween ends, so the hide animation stays visible.
		gameObject.SetActive(false);
		if (ControllerHelper.worldButtonsUI != null)
			ControllerHelper.worldButtonsUI.ForceUpdate();
	}
	
	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}

	private void Update()
	{
		// Checked every frame against the box's map point; the popup closes through the same
		// cleanup as the close button.
		if(ShouldCloseMenuByPlayerValues(currentMapPoint))
		{
			ClosePopup();
		}
	}
	
	//NOTE: the WorldItemBase should already be hydrated before calling this function!
	public static void SetGiftBoxValues (BasicTypes.Vector2i mapPoint, WorldItemBase wib, Action<bool> lockRequestResultAction = null)
	{
		itemData = wib;
		giftBoxData = (IGiftBox)wib;
		currentMapPoint = mapPoint;
        isLocalPlayerUsing = false;
		
		ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.OpenWrenchMenu, itemData.blockType);
		if(ControllerHelper.networkClient != null)
		{
			// The callback first records the lock result, then forwards it to the caller.
			// ClearData unregisters it, so a late answer cannot reopen editing.
			ControllerHelper.networkClient.actionManagedToLockWorldItemForEditing = (res) => {ItemLockResult(res); if(lockRequestResultAction != null) lockRequestResultAction(res);};
			OutgoingMessages.TryToSecureWorldItemForEditing(currentMapPoint);
		}
		else
		{
			// With no network client the lock is treated as refused, so the popup opens read-only.
			ItemLockResult(false);
			if(lockRequestResultAction != null)
				lockRequestResultAction(false);
		}
	}
	
	private static void ItemLockResult(bool canUse)
	{
		isLocalPlayerUsing = canUse;
	}

	private void ClearSelection()
	{
		selectionBorder.gameObject.SetActive(false);
		glowAnimationPlaying = false;
		// Ends the inventory's selection mode, so picks stop reaching
		// EmptySlotClickedWithSelection.
		inventoryRef.PrepareForStorageItemSelection(false);
	}
	
	private void ClearData()  //only for things that can hide the ShowItemUI
	{
		if (ControllerHelper.networkClient != null)
		{
			ControllerHelper.networkClient.actionManagedToLockWorldItemForEditing = null;
			OutgoingMessages.ReleaseWorldItem();
		}
		ClearSelection();
		currentMapPoint = BasicTypes.Vector2i.GetZero();
		itemData = null;
		giftBoxData = null;
        isLocalPlayerUsing = false;
		// Runs last, after the lock is released and the static data is reset.
		inventoryRef.StorageUIClosed();
	}
	
	private void ClosePopup()
	{
		ClearData();
		ControllerHelper.rootUI.OnOrOffMenu(this.GetType());
	}

	
	
	//NOTE: should be called when inventory's own logic has selected an item
	public void InventoryItemSelected(PlayerData.InventoryKey ik)
	{
		// Passes false so an animation already running is left alone and not restarted.
		HighlightSlot(false);
	}
	private void HighlightSlot(bool overrideExisting = true)
	{
		if(!isLocalPlayerUsing)return;
		
		if(!glowAnimationPlaying || overrideExisting)
		{
			selectionBorder.gameObject.SetActive(true);
			selectionBorder.localPosition = slot.gameObject.transform.localPosition;
			// A second call while the glow runs starts a coroutine that exits at once, because
			// WaitingSlotGlow checks the flag before looping.
			StartCoroutine(WaitingSlotGlow());
		}
	}
	private IEnumerator WaitingSlotGlow()
	{
		if(!glowAnimationPlaying)
		{
			glowAnimationPlaying = true;
			Image slotBG = slot.GetComponent<Image>();
			// At 1/1.4 per second, t goes from 0 to 1 in about 1.4 seconds. The alpha then fades
			// between the original value and 0.5, reversing at each end.
			float time = 1/1.4f;
			float t = 0;
			float direction = 1;
			Color startColor = slotBG.color;
			Color endColor = startColor;
			endColor.a = 0.5f;
			// Loops until ClearSelection clears the flag; the slot color is then restored to its
			// original value.
			while(glowAnimationPlaying)
			{
				t += time*Time.deltaTime*direction;
				slotBG.color = Color.Lerp(startColor, endColor, t);
				// Clamping before reversing keeps t inside 0..1, so Color.Lerp never sees a value
				// overshoot.
				if(t > 1 || t < 0) { t = Mathf.Clamp01(t); direction *= -1; }
				yield return null;
			}
			glowAnimationPlaying = false;
			slotBG.color = startColor;
		}
	}
	
	
	
	

	//called by the BaseMenuUI scripts:
	public override void HardwareBackButtonPressed()
	{
		PositiveButtonPressed();
	}



	
	//UI elements OnClick (set in the Editor):
	public void PositiveButtonPressed()
	{
		if(!ShouldWeHandleButtonPress())return;
		ControllerHelper.audioManager.PlayButtonClick();
		ClearData();
		ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemGiftBoxUI));
	}
	
	public void SetAmountButtonPressed()
	{
		if(!ShouldWeHandleButtonPress())return;
		ControllerHelper.audioManager.PlayButtonClick();
		
		short max = (short)giftBoxData.GetItemAmount();
		// An empty box would give a slider range of 1..0; forcing max to 1 keeps the range valid.
		if(max == 0)max = 1;
		
		SliderUI.SetSliderForCustom(PlayerData.InventoryKey.GetNoneBlockKey(), 1, max, World.BlockType.None, 
		                            TextManager.GetText("STACK SIZE"), TextManager.GetText("Set the amount of items taken on one access."),
		                            string.Empty, string.Empty, SetNewTakeAmount, null, false, typeof(ItemGiftBoxUI), (short)giftBoxData.GetTakeAmount());
		inventoryRef.FullHide();
		ControllerHelper.rootUI.SwapToMenu(typeof(ItemGiftBoxUI), typeof(SliderUI),false);
	}
	
	private void SetupTakeAmountUI(int takeAmount)
	{
		// With fewer than two items, only one can be taken; the button is greyed out and the
		// labels show 1 whatever amount is stored.
		if(giftBoxData.GetItemAmount() < 2)
		{
			takeAmount = 1;
			setAmountButton.image.sprite = ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(UISpriteStorage.ButtonSprites.InactiveButtonFloat);
			setAmountButton.enabled = false;
		}
		else
		{
			setAmountButton.image.sprite = ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(UISpriteStorage.ButtonSprites.SmallLightBlueButton);
			setAmountButton.enabled = true;
		}
		
		// Picks singular wording for 1 and "N items" otherwise; e.g. 3 gives "3 items".
		bodyLabel.text = string.Format(bodyText, (takeAmount == 1 ? "one item" : (takeAmount + " items")));
		itemsGivenLabel.text = string.Format(itemsGivenText, takeAmount);
	}
	
	//slot button click logic (from inventory or setting):
	public void OnItemSlotPressed()
	{
		if(!ShouldWeHandleButtonPress())return;
		
		if(!isLocalPlayerUsing)return;
		
		if(!ControllerHelper.worldController.world.DoesPlayerHaveRightToModifyItemData(currentMapPoint, StaticPlayer.playerData))
		{
			// Without modify rights, a slot tap just closes the popup and releases the lock.
			PositiveButtonPressed();
			return;
		}
		
		ControllerHelper.audioManager.PlayButtonClick();
		if(giftBoxData.GetItemAmount() > 0)//already has something
		{
			ClearSelection();
			
			short boxAmount = (short)giftBoxData.GetItemAmount();
			PlayerData.InventoryKey boxKey = giftBoxData.GetItemInventoryKey();
			// The slider's upper end is the box stack plus the player's own count of that item.
			// Box 3 and inventory 2 give max 5, and the slider starts at 3.
			short max = (short)(boxAmount + StaticPlayer.playerData.GetCount(boxKey));
			
			if(max > 1 && ConfigData.GetMaxItemsPerSlot(boxKey) == 1)max = 1; //the item is special and always has 1
			
			
			InventoryItemBase iib = giftBoxData.GetInventoryData();
			
			// Passing 0 means "leave nothing in the box", so the whole single item is taken.
			if(max == 1)MoveFromGiftBoxToInventoryWithInventoryData(boxKey, 0, iib);
			else
			{
				inventoryRef.FullHide();
				SliderUI.SetSliderForPick(boxKey, max, itemData.blockType, ItemActionVerb.Move, MoveFromGiftBoxToInventory, null, typeof(ItemGiftBoxUI), boxAmount);
				ControllerHelper.rootUI.SwapToMenu(typeof(ItemGiftBoxUI), typeof(SliderUI),false);
			}
		}
		else if(giftBoxData.GetItemAmount() == 0)//is empty
		{
			PrepareInventoryForStorage();
		}
	}
	
	//LocalInputManager's INVENTORY button from TouchControllerUI; still needs to be in UI item click/interaction logic:
	public void PrepareInventoryForStorage()
	{
		if(!isLocalPlayerUsing)return;
		
		// Only logs; execution continues into the selection logic.
		if(giftBoxData.GetItemAmount() != 0)Debug.LogError("Can't store to a non-empty slot, wrong function!");
		
		PlayerData.InventoryKey currentInventorySelection = inventoryRef.GetCurrentSelection();
		// If the inventory already has a selection, it is stored at once. Otherwise the inventory
		// waits for a pick and the slot glows.
		if(currentInventorySelection != PlayerData.InventoryKey.GetNoneBlockKey())
		{
			EmptySlotClickedWithSelection(currentInventorySelection);
		}
		else
		{
			inventoryRef.PrepareForStorageItemSelection(true, EmptySlotClickedWithSelection);
			HighlightSlot(true);
		}
	}
	
	private void EmptySlotClickedWithSelection(PlayerData.InventoryKey currentInventorySelection)
	{
		if(!isLocalPlayerUsing)return;
		
		short moveAmount = StaticPlayer.playerData.GetCount(currentInventorySelection);
		// A single item is stored directly; larger stacks go through a storage slider capped at
		// the player's count.
		if(moveAmount == 1)
		{
			MoveFromInventoryToGiftBox(currentInventorySelection, moveAmount);
			SetupSlotButton(currentInventorySelection, moveAmount);
			inventoryRef.PrepareForStorageItemSelection(false);
			ClearSelection();
			if(ControllerHelper.worldController != null && ControllerHelper.worldController.player != null)
			{
				ControllerHelper.worldController.player.StripItemOnInventoryRemove(currentInventorySelection);
			}
		}
		else
		{
			Action<PlayerData.InventoryKey, short> afterSetAmount = (key, amount) => 
			{
				// A slider result below 1 returns to this popup without moving anything.
				if(amount < 1)
					ControllerHelper.rootUI.SwapToMenu(typeof(SliderUI),typeof(ItemGiftBoxUI),false);
				else
				{
					MoveFromInventoryToGiftBox(key, amount);
					SetupSlotButton(key, amount);
				}
			};
			
			ClearSelection();
			inventoryRef.FullHide();
			SliderUI.SetSliderForStorage(currentInventorySelection, moveAmount, itemData.blockType, ItemActionVerb.Store, afterSetAmount, null, typeof(ItemGiftBoxUI), moveAmount);
			ControllerHelper.rootUI.SwapToMenu(typeof(ItemGiftBoxUI), typeof(SliderUI),false);
		}
	}
	
	private void SetupSlotButton(PlayerData.InventoryKey ik, short amount)
	{
		// A none key or a zero amount counts as empty, so the hint is shown.
		if(ik.blockType == World.BlockType.None || amount == 0)
		{
			tapToAddText.gameObject.SetActive(true);
		}
		else
		{
			tapToAddText.gameObject.SetActive(false);
		}
		
		slot.UpdateItem(slotScale, itemScale, ik, amount, false);
	}
	
	
	private void SetNewTakeAmount(PlayerData.InventoryKey ik, short takeAmount)
	{
		// The server is told after the local value changes, and the labels are read back from the
		// box.
		giftBoxData.SetTakeAmount(takeAmount);
		OutgoingMessages.SendSetGiftBoxTakeAmountMessage(currentMapPoint, itemData, PlayerTool.WrenchTool);
		SetupTakeAmountUI(giftBoxData.GetTakeAmount());
	}
	
	
	private void MoveFromInventoryToGiftBox(PlayerData.InventoryKey ik, short storeAmount)
	{
		PlayerData.InventoryKey boxKey = giftBoxData.GetItemInventoryKey();
		// Storing nothing, or storing without modify rights, leaves the box and inventory
		// untouched.
		if(!ControllerHelper.worldController.world.DoesPlayerHaveRightToModifyItemData(currentMapPoint, StaticPlayer.playerData) || storeAmount == 0)
		{
			return;
		}
		
		if(StaticPlayer.playerData.CanTransfer(ik, storeAmount))
		{
			if(giftBoxData.GetItemAmount() > 0)
			{
				if(ik == boxKey)
				{
					short currentAmount = (short)giftBoxData.GetItemAmount();
					giftBoxData.AdjustAmountInGiftBox((short)(currentAmount + storeAmount));
				}
				else//if it's a different item than the box has
				{
				}
			}
			else
			{
				giftBoxData.AddItemToGiftBox(ik, storeAmount, StaticPlayer.playerData.GetInventoryData(ik));
			}
			
			// Compared before RemoveItemsFromInventory, while the count still includes the items
			// being stored; this detects that the whole stack is leaving.
			if(storeAmount == StaticPlayer.playerData.GetCount(ik) && ControllerHelper.worldController != null && ControllerHelper.worldController.player != null)
			{
				ControllerHelper.worldController.player.StripItemOnInventoryRemove(ik);
			}
			StaticPlayer.playerData.RemoveItemsFromInventory(ik, storeAmount);
			
			ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.MoveItemToContainer);
			
			//update world item on remote
			OutgoingMessages.SendMoveFromInventoryToGiftBoxMessage(currentMapPoint, itemData, PlayerTool.WrenchTool);
		}
	}
	
	private void MoveFromGiftBoxToInventory(PlayerData.InventoryKey ik, short pickAmount)
	{
		MoveFromGiftBoxToInventoryWithInventoryData(ik, pickAmount, null);
	}
	
	private void MoveFromGiftBoxToInventoryWithInventoryData(PlayerData.InventoryKey ik, short pickAmount, InventoryItemBase inventoryItemBase)
	{
		short boxAmount = (short)giftBoxData.GetItemAmount();
		PlayerData.InventoryKey boxKey = giftBoxData.GetItemInventoryKey();
		
		// The slider value is how many items should stay in the box, so it becomes the number to
		// take. Box 10 with a slider at 4 takes 6; a slider at 13 gives -3.
		pickAmount = (short)(boxAmount - pickAmount);
		if(pickAmount == 0)
		{
			return;
		}
		// A negative difference means the player chose more than the box holds, so the extra is
		// stored from the inventory instead.
		if(pickAmount < 0)
		{
			MoveFromInventoryToGiftBox(ik, (short)(-pickAmount));
			return;
		}
		
		// The third argument is false; the result then picks one of the branches below.
		PickUpResult pickResult = StaticPlayer.playerData.CanPlayerPick(ik, pickAmount, false);
		
		if(pickResult == PickUpResult.All)
		{
			if(boxKey != ik)
			{
				Debug.LogError("item does NOT match pick up request. " + boxKey + " vs " + ik);
				return;
			}
			if(pickAmount > boxAmount)
			{
				Debug.LogError("amount does NOT match pick up request. " + boxAmount + " < " + pickAmount);
				return;
			}
			if(!ControllerHelper.worldController.world.DoesPlayerHaveRightToModifyItemData(currentMapPoint, StaticPlayer.playerData))
			{
				return;
			}
			// Taking the whole stack empties the box and resets the slot to the empty state;
			// otherwise the box keeps the remainder.
			if(pickAmount == boxAmount)
			{
				giftBoxData.RemoveItemFromGiftBox();
				StaticPlayer.playerData.AddItemToInventory(ik, pickAmount, inventoryItemBase);
				SetupSlotButton(PlayerData.InventoryKey.GetNoneBlockKey(), 0);
			}
			else
			{
				giftBoxData.AdjustAmountInGiftBox((short)(boxAmount - pickAmount));
				StaticPlayer.playerData.AddItemToInventory(ik, pickAmount, inventoryItemBase);
				SetupSlotButton(ik, (short)(boxAmount - pickAmount));
			}
			// Keeps the take amount within the stock left. Take 5 with 3 left becomes 3, and 0 or
			// 1 left becomes 1, never 0.
			if(giftBoxData.GetItemAmount() < giftBoxData.GetTakeAmount())
			{
				if(giftBoxData.GetItemAmount() <= 1)
				{
					giftBoxData.SetTakeAmount(1);
					SetupTakeAmountUI(giftBoxData.GetTakeAmount());
				}
				else
				{
					giftBoxData.SetTakeAmount(giftBoxData.GetItemAmount());
					SetupTakeAmountUI(giftBoxData.GetTakeAmount());
				}
			}
			
			
			ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.TakeItemFromContainer);
			
			//update world item on remote
			OutgoingMessages.SendMoveFromGiftBoxToInventoryMessage(currentMapPoint, itemData, PlayerTool.WrenchTool);
		}
		else if(pickResult == PickUpResult.NotEnough)
		{
			ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.StackFull, slot.transform);
		}
		else if(pickResult == PickUpResult.NoSpace)
		{
			ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.InventoryFull, slot.transform);
		}
		else
		{
			// Reached for any PickUpResult other than All, NotEnough or NoSpace.
			Debug.LogError("Player doesn't have space for: " + ik + " amount: " + pickAmount);
		}
	}
}
