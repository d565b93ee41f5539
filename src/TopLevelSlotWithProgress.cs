/*
 * Sizes an inventory slot and its item image, fills their sprites and shows or hides a progress
 * bar. One UpdateItem overload works out the scales from the screen size and the transform chain.
 * The other applies scales it is given and can hide an empty item and show a plus icon. The
 * getters return the key and item stored by the last UpdateItem call.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopLevelSlotWithProgress : MonoBehaviour
{
	public Image slot;
	public Image item;
	public Image shadow;
	public Image plusIcon;
	public Progressbar progress;

	private PlayerData.InventoryKey itemType;
	private InventoryItemBase itemBase;

	/// <summary>
	/// Multiplies the item's native sprite size in the overload that takes precomputed scales.
	/// </summary>
	private static int blockSizeMultiplier;

	public void UpdateItem(
		Transform parentTransform,
		Vector3 parentVisibleScale,
		PlayerData.InventoryKey ik, 
		InventoryItemBase ib = null,
		bool useDefaultSlotSize = true)
	{
		this.itemType = ik;
		this.itemBase = ib;

		var slotSize = useDefaultSlotSize ? BaseMenuUI.GetDefaultSizeOfSlotInPixels(Screen.height) : BaseMenuUI.GetSizeOfSlotInPixels(Screen.width, Screen.height);

		// What size is our slot graphic? Dependent on the block size multiplier
		var spriteMultiplier = (slotSize / 32);
		// Integer division turns the slot size into a sprite multiplier that also indexes the
		// scale table. For example, a 64-pixel slot gives 2 and index 1. The slot must be at least
		// 32 pixels, and its multiplier must fit the table.
		var scaleVectorFloat = BaseMenuUI.menuScaleFactorsBasedOnSpriteMultipliers[spriteMultiplier - 1];
		
		// Update the scale of the slot image based on the screen size - use localScale so we can do certain multiplications
		var newSlotLocalScale = new Vector3(scaleVectorFloat / parentVisibleScale.x, scaleVectorFloat / parentVisibleScale.y, scaleVectorFloat / parentVisibleScale.z);

		// Update the scale of the item image based on the slot local scale and screen size  - use localScale so we can do certain multiplications
		var newItemLocalScale = new Vector3( 1.0f / newSlotLocalScale.x / parentVisibleScale.x, 1.0f / newSlotLocalScale.y /parentVisibleScale.y, 1.0f / newSlotLocalScale.z / parentVisibleScale.z);

		// Multiplying by the slot scale again leaves the item's x scale at 1 /
		// parentVisibleScale.x, for example 2 for a parent at 0.5. The item is a child of the
		// slot, so this puts it back at the parent's pixel size.
		newItemLocalScale = new Vector3( newItemLocalScale.x * newSlotLocalScale.x, newItemLocalScale.y * newSlotLocalScale.y, newItemLocalScale.z * newSlotLocalScale.z);

		Transform curTransform = transform.parent;
		// Each transform between this object and parentTransform has its local scale divided out.
		// For example, one in-between scale of 2 halves the slot scale. If parentTransform is not
		// an ancestor, the walk goes up to the root.
		while (curTransform != null && curTransform != parentTransform)
		{
			newSlotLocalScale = new Vector3(newSlotLocalScale.x * 1.0f/curTransform.localScale.x, newSlotLocalScale.y * 1.0f/curTransform.localScale.y, newSlotLocalScale.z * 1.0f/curTransform.localScale.z);
			curTransform = curTransform.parent;
		}

		slot.transform.localScale = newSlotLocalScale;

		// This object's own rect is given the slot's scaled size, so the layout reserves the space
		// the slot actually takes up.
		gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(
			slot.rectTransform.sizeDelta.x * newSlotLocalScale.x,
			slot.rectTransform.sizeDelta.y * newSlotLocalScale.y);

		// The item's localScale does not need to take into account its parent's scales (that we did for the slot in gameObject.GetComponent<RectTransform>().sizeDelta). This is because the item is actually a child of the slot
		item.transform.localScale = newItemLocalScale;

		if (ConfigData.useShadows)
		{
			shadow.transform.localScale = item.transform.localScale;
		}
		else
		{
			shadow.gameObject.SetActive(false);
		}

		//Now that we have our dimensions attached and in line with everyone else, we can update our image

		//unselected slot
		slot.sprite = ControllerHelper.uiSpriteStorage.GetEmptySlotGraphic();

		item.sprite = ControllerHelper.genericStorage.GetSpriteForUI(ik, BlockDirection.None);
		Functions.SetImageHSL(ik.itemType, ik.blockType, item);

		item.SetNativeSize();
		// The native size is multiplied by the sprite multiplier; a 16-pixel sprite with
		// multiplier 2 becomes 32.
		item.rectTransform.sizeDelta *= spriteMultiplier;

		if(ConfigData.useShadows)
		{
			shadow.sprite = item.sprite;
			shadow.SetNativeSize();
			// The shadow copies the item's sprite and final size so that it lines up behind it.
			shadow.rectTransform.sizeDelta = item.rectTransform.sizeDelta;
		}
	}

	/// <summary>
	/// Uses scales the caller has already worked out, so it does no screen or hierarchy maths.
	/// </summary>
	public void UpdateItem(
		Vector3 slotScale,
		Vector3 itemScale,
		PlayerData.InventoryKey ik, 
		InventoryItemBase ib = null,
		bool useDefaultSlotSize = true,
		bool showPlusIcon = false)
	{
		this.itemType = ik;
		this.itemBase = ib;

		// Update the scale of the slot image based on the screen size - use localScale so we can do certain multiplications
		slot.transform.localScale = slotScale;

		// Update the scale of the item image based on the slot local scale and screen size  - use localScale so we can do certain multiplications
		item.transform.localScale = itemScale;

		// The item's localScale does not need to take into account its parent's scales (that we did for the slot in gameObject.GetComponent<RectTransform>().sizeDelta). This is because the item is actually a child of the slot
		// So when you realize that nesting changes everything, it finally all makes sense!
		gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(
			slot.rectTransform.sizeDelta.x * slotScale.x,
			slot.rectTransform.sizeDelta.y * slotScale.y);

		if (ConfigData.useShadows)
		{
			shadow.transform.localScale = item.transform.localScale;
		}

		//unselected slot
		bool hideScreen = ik.blockType == World.BlockType.None;
		slot.sprite = ControllerHelper.uiSpriteStorage.GetEmptySlotGraphic();

		// A None block type hides the item and shadow images, but the sprite is still assigned
		// below.
		item.enabled = !hideScreen;

		if (ConfigData.useShadows)
		{
			shadow.enabled = !hideScreen;
		}
		else
		{
			shadow.gameObject.SetActive(false);
		}

		item.sprite = ControllerHelper.genericStorage.GetSpriteForUI( ik, BlockDirection.None);
		Functions.SetImageHSL(ik.itemType, ik.blockType, item);

		item.SetNativeSize();
		item.rectTransform.sizeDelta *= blockSizeMultiplier;

		if(ConfigData.useShadows)
		{
			shadow.sprite = item.sprite;
			shadow.SetNativeSize();
			shadow.rectTransform.sizeDelta = item.rectTransform.sizeDelta;
		}

		plusIcon.gameObject.SetActive(showPlusIcon);
	}

	/// <summary>
	/// Works out, for slots of the given size in pixels, the scales the other UpdateItem overload
	/// takes, the same way the first overload does, and keeps the size's sprite multiplier for it.
	/// </summary>
	public void CalculateScales(Transform parentTransform, Vector3 parentVisibleScale, out Vector3 slotScale, out Vector3 itemScale, int slotSizeInPixels)
	{
		blockSizeMultiplier = slotSizeInPixels / 32;
		var scaleVectorFloat = BaseMenuUI.menuScaleFactorsBasedOnSpriteMultipliers[blockSizeMultiplier - 1];

		slotScale = new Vector3(scaleVectorFloat / parentVisibleScale.x, scaleVectorFloat / parentVisibleScale.y, scaleVectorFloat / parentVisibleScale.z);
		itemScale = new Vector3(1.0f / parentVisibleScale.x, 1.0f / parentVisibleScale.y, 1.0f / parentVisibleScale.z);

		Transform curTransform = transform.parent;
		while (curTransform != null && curTransform != parentTransform)
		{
			slotScale = new Vector3(slotScale.x * 1.0f/curTransform.localScale.x, slotScale.y * 1.0f/curTransform.localScale.y, slotScale.z * 1.0f/curTransform.localScale.z);
			curTransform = curTransform.parent;
		}
	}

	public float GetUnscaledHeight()
	{
		// Returns the slot's height multiplied by its local y scale.
		return slot.rectTransform.sizeDelta.y * slot.rectTransform.localScale.y;
	}

	public PlayerData.InventoryKey GetItemType()
	{
		return itemType;
	}

	public InventoryItemBase GetItemBase()
	{
		return itemBase;
	}

	public void SetProgress(float val)
	{
		// Every call makes the bar visible again, even after HideProgress.
		progress.gameObject.SetActive(true);
		progress.SetProgress(val);
	}

	public void HideProgress()
	{
		progress.gameObject.SetActive(false);
	}
}
