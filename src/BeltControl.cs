/*
 * Builds and runs a three-slot tool belt: a Fist slot, a Wrench slot and one block slot that
 * mirrors the player's belt item in StaticPlayer.playerData. SetupBelt must run first. It creates
 * the slots into beltSlots, wires clicks, drags and hold presses, and returns the belt height.
 * Tool presses and belt presses move a single highlight through SwapBeltHighlightSelection and
 * record the active slot in currentBeltSelectionNumber. Inventory changes reach the belt through
 * the public callbacks, which clear, restore or redraw the block slot and send the new belt item
 * through OutgoingMessages.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BeltControl : MonoBehaviour {
	/// <summary>
	/// Values double as indices into beltSlots and as the BeltPos child number minus one; SlotCount
	/// only sizes the array.
	/// </summary>
	public enum BeltToolSelection
	{
		Fist, Wrench,
		Block,
		SlotCount
	}

	//components
	private InventoryControl parentScript;
	private const string slotSelectedName = "Selected";
	private const string buttonName = "Button";
	private const string beltMainSlotName = "BeltMain";
	private const string beltItemSlotName = "Belt";
	private Transform beltParent;
	private const string usageSymbolName = "UsageSymbol";
	private Transform[] beltSlots;
	private GameObject currentBeltSelectionHighlight;

	//state
	private int currentBeltSelectionNumber;
	/// <summary>
	/// Block the player last put on the belt. When it comes back into stock while the belt is
	/// empty, InventoryItemAddedOrRemovedCallback puts it back.
	/// </summary>
	private PlayerData.InventoryKey lastKnownPlayerBlockSelection = PlayerData.InventoryKey.GetNoneBlockKey();
	/// <summary>
	/// Restores currentBeltSelectionNumber when SelectFromBelt can't place a block.
	/// </summary>
	private WorldController.SelectedTool lastSelectedActualTool;

	//hitbox data
	private int beltWidth;
	private int beltHeight;

	/// <summary>
	/// Set to true when a returning block is reselected while the block slot is active; this class
	/// never resets it.
	/// </summary>
	public bool beltItemNeedsToBeReselected;

	private void FindComponents()
	{

	}

	/// <summary>
	/// Expects children named BeltPos1 to BeltPos3 under this transform, which give each slot's
	/// position and size.
	/// </summary>
	public int SetupBelt(InventoryControl ic, GameObject mainSlotPrefab, GameObject itemSlotPrefab)
	{
		beltWidth = 0;
		beltHeight = 0;

		parentScript = ic;
		beltParent = transform;
		beltParent.localScale = Vector2.one / BaseMenuUI.globalScaleFactor;

		int positionIndex = 1;

		beltSlots = new Transform[(int)BeltToolSelection.SlotCount];

		//setup main two slots
		for (int i = 0; i < (int)BeltToolSelection.Block; i++) {
			// Copied into a local because a for loop's i is one shared variable; capturing i
			// directly would give both listeners its final value, 2.
			BeltToolSelection toolIndex = (BeltToolSelection)i;

			GameObject mainSlot = Instantiate(mainSlotPrefab);
			mainSlot.name = beltMainSlotName;
			mainSlot.transform.SetParent (beltParent);


			RectTransform posRT = beltParent.Find ("BeltPos" + positionIndex).GetComponent<RectTransform> ();
			
			// Overwritten on each slot, so the last BeltPos rectangle decides the size.
			beltHeight = BaseMenuUI.GetHeightInPixels (posRT);
			beltWidth = BaseMenuUI.GetWidthInPixels (posRT);

			mainSlot.transform.localPosition = posRT.localPosition; //this takes scale factor into account

			mainSlot.GetComponentInChildren<Button>().onClick.AddListener (() => ToolSlotButtonPressed(toolIndex));

			AddDragEvents (mainSlot, ref ic);

			beltSlots [positionIndex - 1] = mainSlot.transform;
			positionIndex++;
		}

		//setup belt slot
		for (int i = 0; i < 1; i++) {
			GameObject singleSlot = Instantiate(itemSlotPrefab);
			singleSlot.name = beltItemSlotName + positionIndex;
			singleSlot.transform.SetParent (beltParent);

			Destroy (singleSlot.transform.Find (usageSymbolName).gameObject);

			RectTransform posRT = beltParent.Find ("BeltPos" + positionIndex).GetComponent<RectTransform> ();
		
			beltHeight = BaseMenuUI.GetHeightInPixels (posRT);
			beltWidth = BaseMenuUI.GetWidthInPixels (posRT);

			Transform newItem = singleSlot.transform.FindChild ("NewItem");

			if (newItem != null) {
				newItem.gameObject.SetActive (false);
			}

			singleSlot.transform.localPosition = posRT.localPosition; //this takes scale factor into account

			Button mainButton = singleSlot.transform.Find (buttonName).GetComponent<Button>();

			mainButton.onClick.AddListener (() => BeltSlotButtonPressed());
			mainButton.interactable = true;


			AddDragEvents (mainButton.gameObject, ref ic);


			// Adds pointer down and up entries to the button's EventTrigger, so OnHoldClick sees
			// both ends of a press.
			EventTrigger trigger = mainButton.GetComponent<EventTrigger>();
			EventTrigger.Entry entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerDown;
			entry.callback.AddListener( ( eventData ) => { OnHoldClick((PointerEventData)eventData, true ); } );
			trigger.triggers.Add(entry);

			entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerUp;
			entry.callback.AddListener( ( eventData ) => { OnHoldClick((PointerEventData)eventData, false ); } );
			trigger.triggers.Add(entry);

			beltSlots [positionIndex - 1] = singleSlot.transform;
			positionIndex++;
		}

		FindComponents ();

		// With factor 2, a 100 by 80 rectangle gives height 50 and width 80 × 3 / 2 = 120, so the
		// width is three times the last slot's.
		beltHeight = Math.Abs ((int)(beltHeight / BaseMenuUI.globalScaleFactor));
		beltWidth = Math.Abs ((int)((beltWidth * 3.0f) / BaseMenuUI.globalScaleFactor));


		// Wrench goes first so that the Fist call, which swaps in the highlight, leaves Fist
		// selected; this matches currentBeltSelectionNumber's default of 0.
		AdjustWrenchSlot ();
		AdjustFistSlot ();

		RefreshBeltItems ();

		// Integer division: height 50 moves the belt to y = -25.
		beltParent.localPosition = new Vector3 (0, -beltHeight / 2, 0);

		return beltHeight;
	}

	private void AddDragEvents(GameObject draggableObject, ref InventoryControl ic)
	{
		EventTrigger trigger = draggableObject.AddComponent<EventTrigger>();
		EventTrigger.Entry entryBeginDrag = new EventTrigger.Entry();
		EventTrigger.Entry entryDrag = new EventTrigger.Entry();
		EventTrigger.Entry entryEndDrag = new EventTrigger.Entry();

		entryBeginDrag.eventID = EventTriggerType.BeginDrag;
		entryDrag.eventID = EventTriggerType.Drag;
		entryEndDrag.eventID = EventTriggerType.EndDrag;

		entryBeginDrag.callback.AddListener(ic.OnDrawerBeginDrag);
		entryDrag.callback.AddListener(ic.OnInventoryDrag);
		entryEndDrag.callback.AddListener(ic.OnDrawerEndDrag);

		trigger.triggers.Add(entryBeginDrag);
		trigger.triggers.Add(entryDrag);
		trigger.triggers.Add(entryEndDrag);
	}

	public int GetBeltWidthInPixels()
	{
		return beltWidth;
	}

	public int GetBeltHeightInPixels()
	{
		return beltHeight;
	}

	private void AdjustFistSlot()
	{
		beltSlots [(int)BeltToolSelection.Fist].transform.Find (parentScript.slotSpriteName).GetComponentInChildren<Image> ().sprite =
			ControllerHelper.uiSpriteStorage.GetToolSlotIcon(WorldController.SelectedTool.Fist);
		beltSlots [(int)BeltToolSelection.Fist].transform.Find (parentScript.slotSpriteName).GetComponentInChildren<Image> ().SetNativeSize ();

		SwapBeltHighlightSelection (beltSlots [(int)BeltToolSelection.Fist].transform.Find (slotSelectedName).gameObject);
	}

	private void AdjustWrenchSlot()
	{
		beltSlots [(int)BeltToolSelection.Wrench].transform.Find (parentScript.slotSpriteName).GetComponentInChildren<Image> ().sprite =
			ControllerHelper.uiSpriteStorage.GetToolSlotIcon(WorldController.SelectedTool.ToolWrench);
		beltSlots [(int)BeltToolSelection.Wrench].transform.Find (parentScript.slotSpriteName).GetComponentInChildren<Image> ().SetNativeSize ();

		// Hides the Wrench highlight without making it the tracked highlight.
		beltSlots [(int)BeltToolSelection.Wrench].transform.Find (slotSelectedName).gameObject.SetActive(false);
	}

	/// <summary>
	/// If ik is on the belt, the belt is emptied and the server is told. Otherwise, if the belt is
	/// empty, ik was the last belt block and it has stock again, ik is put back.
	/// </summary>
	public void InventoryItemAddedOrRemovedCallback(PlayerData.InventoryKey ik)
	{
		if (StaticPlayer.playerData.SeekFromBelt (ik)) {
			StaticPlayer.playerData.SetBeltItem (PlayerData.InventoryKey.GetNoneBlockKey ());
			OutgoingMessages.UpdateBeltItem (PlayerData.InventoryKey.GetNoneBlockKey ());

			RefreshBeltItems ();
			// RefreshBeltItems hides the block slot's Selected object. Swapping to that same
			// object turns it off and then on again, which restores the highlight.
			if (currentBeltSelectionNumber == (int)BeltToolSelection.Block) {
				SwapBeltHighlightSelection (beltSlots [(int)BeltToolSelection.Block].transform.Find (slotSelectedName).gameObject);
			}
		} else if (StaticPlayer.playerData.GetBeltItem () == PlayerData.InventoryKey.GetNoneBlockKey ()
			&& lastKnownPlayerBlockSelection == ik && StaticPlayer.playerData.GetCount (ik) > 0) {
			
			SetBlockItem (ik);
			if (currentBeltSelectionNumber == (int)BeltToolSelection.Block) {
				SelectFromBelt (ik);

				beltItemNeedsToBeReselected = true;

				SwapBeltHighlightSelection (beltSlots [(int)BeltToolSelection.Block].transform.Find (slotSelectedName).gameObject);
			}
			OutgoingMessages.UpdateBeltItem (ik);
		}
	}

	public void UpdateBeltItemAmountIfNeeded(PlayerData.InventoryKey ik, short newAmount, bool isTradingSituation = false)
	{
		if (StaticPlayer.playerData.SeekFromBelt (ik)) {
			parentScript.SetAmountText(beltSlots [(int)BeltToolSelection.Block].transform, newAmount, isTradingSituation);
		}
	}

	/// <summary>
	/// Puts ik on the belt only if its item type is allowed and the player holds at least one, or
	/// if ik is the empty key. Returns whether the belt changed. While the trade overlay is open,
	/// the slot shows the trade amount text.
	/// </summary>
	private bool SetBlockItem(PlayerData.InventoryKey ik)
	{
		if (ConfigData.ShouldAddToInventoryBelt(ik.itemType)) { //only permit the blocks for now
			if (StaticPlayer.playerData.GetCount(ik) > 0 || ik == PlayerData.InventoryKey.GetNoneBlockKey()) {
				StaticPlayer.playerData.RotateBeltWithNewItem (ik);
				if (parentScript.IsTradeOverlayOpen ()) {
					lastKnownPlayerBlockSelection = ik;


					RefreshBeltItems (true);
				} else {
					lastKnownPlayerBlockSelection = ik;

					RefreshBeltItems ();
				}

				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// If ik is already on the belt, the block slot is activated. If ik can be placed now, the slot
	/// is activated with itemChanged, which forces reselection. Otherwise the block is selected in
	/// the world directly. If the block slot was active, the highlight moves to Fist and the slot
	/// number falls back to lastSelectedActualTool.
	/// </summary>
	public void SelectFromBelt(PlayerData.InventoryKey ik)
	{

		if (StaticPlayer.playerData.SeekFromBelt (ik)) {
			BeltSlotActualAction (selectFromInventory: false);
		}
		else if (SetBlockItem (ik)) {
			BeltSlotActualAction (selectFromInventory: false, itemChanged: true);

		} else {
			if (currentBeltSelectionNumber == (int)BeltToolSelection.Block) {
				SwapBeltHighlightSelection (beltSlots [(int)BeltToolSelection.Fist].transform.Find (slotSelectedName).gameObject);

				currentBeltSelectionNumber = (int)lastSelectedActualTool;
			}

			ControllerHelper.worldController.SelectActiveBlock (ik.blockType,
				ik.itemType);
		}
	}

	private void ScaleBeltButton(Transform but, Vector3 scaleVector)
	{
		but.Find(buttonName).localScale = scaleVector;
		but.Find(slotSelectedName).localScale = scaleVector;
	}


	/// <summary>
	/// Keys whose item type isn't allowed on the belt are ignored.
	/// </summary>
	internal void SetLastBeltSelection(PlayerData.InventoryKey ik)
	{
		if (ConfigData.ShouldAddToInventoryBelt (ik.itemType)) {
			lastKnownPlayerBlockSelection = ik;
		}
	}

	/// <summary>
	/// Fist hides and Wrench shows the playerNamesManager wrenches. The choice is stored for
	/// SelectFromBelt's fallback. Any trade item selection and item info showover are then cleared.
	/// </summary>
	public void ToolSlotButtonPressed(BeltToolSelection tool) {
		if (!UIDrawer.parentUi.GetShouldWeHandleButtonPress()) {
			return;
		}

		ControllerHelper.audioManager.PlaySelectionClick ();

		if (tool == BeltToolSelection.Fist) {
			ControllerHelper.playerNamesManager.HideAllWrenches ();
			ControllerHelper.worldController.SelectTool (WorldController.SelectedTool.Fist);
			lastSelectedActualTool = WorldController.SelectedTool.Fist;
		} else if (tool == BeltToolSelection.Wrench) {
			ControllerHelper.playerNamesManager.ShowAllWrenches ();
			ControllerHelper.worldController.SelectTool (WorldController.SelectedTool.ToolWrench);
			lastSelectedActualTool = WorldController.SelectedTool.ToolWrench;
		}


		SwapBeltHighlightSelection (beltSlots [(int)tool].transform.Find (slotSelectedName).gameObject);

		currentBeltSelectionNumber = (int)tool;

		parentScript.ClearTradeItemSelection (true);
		parentScript.showoverControl.HideItemInfoShowOver ();
	}

	public void BeltSlotButtonPressed() {
		if (!parentScript.ShouldWeHandleButtonPress ()) {
			return;
		}

		ControllerHelper.audioManager.PlaySelectionClick ();
		ControllerHelper.playerNamesManager.HideAllWrenches ();


		if (parentScript.IsBeltButtonPressAllowed()) { //stuff breaks if action taken place

			BeltSlotActualAction ();
		}


	}

	/// <summary>
	/// &amp;&amp; binds tighter than ||, so the slot activates when itemChanged is true, or when it
	/// isn't already active and the belt holds a block. Pressing an active or empty block slot does
	/// nothing.
	/// </summary>
	private void BeltSlotActualAction(bool selectFromInventory = true, bool itemChanged = false)
	{
		if (ControllerHelper.rootUI.GetTopMostMenuItem () == typeof(ActionPopupUI)) {
			return;
		}

		PlayerData.InventoryKey ik = StaticPlayer.playerData.GetBeltItem ();

		if (currentBeltSelectionNumber != (int)BeltToolSelection.Block && ik != PlayerData.InventoryKey.GetNoneBlockKey () || itemChanged) {
			currentBeltSelectionNumber = (int)BeltToolSelection.Block;

			// During a trade the world block and the server are left alone; only the highlight and
			// inventory selection change.
			if (!InventoryControl.IsTradeOpen ()) {
				lastKnownPlayerBlockSelection = ik;

				ControllerHelper.worldController.SelectActiveBlock (ik.blockType, ik.itemType);

				OutgoingMessages.UpdateBeltItem (ik);
			}

			SwapBeltHighlightSelection (beltSlots [(int)BeltToolSelection.Block].transform.Find (slotSelectedName).gameObject);

			if (selectFromInventory && ik != PlayerData.InventoryKey.GetNoneBlockKey ()) {
				parentScript.SelectFromInventory (ik);
			}
		}
	}

	public void OnHoldClick(PointerEventData eventData, bool pointerDown)
	{
		// Only a non-empty belt forwards hold presses, along with the block slot's world position.
		if (StaticPlayer.playerData.GetBeltItem() != PlayerData.InventoryKey.GetNoneBlockKey()) {
			Vector2 location = beltSlots [(int)BeltToolSelection.Block].position;
			parentScript.OnBeltHoldClick(pointerDown, location);
		}
	}


	/// <summary>
	/// Only sets the amount from the inventory control's value when it is above zero or the trade
	/// overlay forces it; otherwise the old text stays. Without getActualAmountText, the player's
	/// count is shown.
	/// </summary>
	private void AdjustBeltSlot(Transform slot, PlayerData.InventoryKey ik, bool getActualAmountText = false)
	{	
		Transform blockButton = slot.Find (buttonName);
		blockButton.GetComponent<Image> ().sprite = ControllerHelper.uiSpriteStorage.GetInventoryButtonSpriteBasedOnBlockUsageType (ik);

		Transform slotSprite = slot.Find (parentScript.slotSpriteName);

		parentScript.ModifyBlockSprite (slotSprite, ik);

		Transform slotShadow = slot.Find (parentScript.slotSpriteShadowName);

		parentScript.ModifyShadowSprite (slotShadow, slotSprite, ik);


		slot.Find (slotSelectedName).gameObject.SetActive (false);


		if (getActualAmountText) {
			int amountText = parentScript.GetAmountTextForInventoryKey (ik);
			bool forceAmountText = parentScript.IsTradeOverlayOpen ();
			if (amountText > 0 || forceAmountText) {
				parentScript.SetAmountText (slot, amountText, forceAmountText);
			}
		} else {
			parentScript.SetAmountText (slot, StaticPlayer.playerData.GetCount (ik));
		}
			

	}

	//this should be optional
	private void RefreshBeltItems(bool getActualAmountText = false)
	{
		// Only the block slot depends on player data, so only it is redrawn.
		AdjustBeltSlot (beltSlots [(int)BeltToolSelection.Block].transform, 
			StaticPlayer.playerData.GetBeltItem (), getActualAmountText);
	}

	/// <summary>
	/// Keeps at most one highlight on. Either object may be null.
	/// </summary>
	private void SwapBeltHighlightSelection(GameObject newHighlightObject)
	{


		if (currentBeltSelectionHighlight != null) {
			currentBeltSelectionHighlight.SetActive (false);
		}

		currentBeltSelectionHighlight = newHighlightObject;

		if (currentBeltSelectionHighlight != null) {
			currentBeltSelectionHighlight.SetActive (true);
		}
	}
}
