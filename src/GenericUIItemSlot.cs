/*
 * Fills an inventory slot widget: the slot background, the item sprite with an optional shadow, a
 * blueprint marker and an amount label. The first UpdateItem works out scales from the parent
 * hierarchy on each call. CalculateScales produces the same two scales once so a caller can pass
 * them to the second UpdateItem, which also handles empty slots. Item sprites are sized at native
 * size times the slot pixel size divided by 32.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GenericUIItemSlot : MonoBehaviour
{
    public Image slot;
    public Image item;
    public Image shadow;
    public Image icon;
    public TextMeshProUGUI amountText;

    public void UpdateItem(Transform parentTransform, Vector3 parentVisibleScale, PlayerData.InventoryKey ik,
        short amount = -1, bool useDefaultSlotSize = true)
    {
        // The slot size comes either from the default for the screen height or from the current
        // screen's size. It must be at least 32 pixels, because a multiplier of 0 would index the
        // factor table at -1.
        int defSlotSizeInPix = useDefaultSlotSize ? BaseMenuUI.GetDefaultSizeOfSlotInPixels(Screen.height) : BaseMenuUI.GetSizeOfSlotInPixels(Screen.width, Screen.height);
        int selectedBlockSizeMultiplier = defSlotSizeInPix / 32;
        float menuScaleFactorsBasedOnSpriteMultiplier = BaseMenuUI.menuScaleFactorsBasedOnSpriteMultipliers[selectedBlockSizeMultiplier - 1];
        // With factor f and parent scale p on each axis, the slot scale starts at f/p and the item
        // scale 1/(f/p)/p works out to 1/f. For example, f 1.5 and p 2 give 0.75 and about 0.667.
        Vector3 decreaceMovementScale = new Vector3(menuScaleFactorsBasedOnSpriteMultiplier / parentVisibleScale.x, menuScaleFactorsBasedOnSpriteMultiplier / parentVisibleScale.y, menuScaleFactorsBasedOnSpriteMultiplier / parentVisibleScale.z);
        Vector3 itemScaleReverse = new Vector3(1 / decreaceMovementScale.x / parentVisibleScale.x, 1 / decreaceMovementScale.y / parentVisibleScale.y, 1 / decreaceMovementScale.z / parentVisibleScale.z);
        // Each ancestor from this object's parent up to, but not including, parentTransform
        // divides the slot scale further so its own scale cancels out. If parentTransform is not
        // an ancestor, the walk runs to the root; the item scale is not adjusted here.
        for (Transform trans = this.transform.parent; trans != null && trans != parentTransform; trans = trans.parent)
        {
            decreaceMovementScale = new Vector3(decreaceMovementScale.x / trans.localScale.x, decreaceMovementScale.y / trans.localScale.y, decreaceMovementScale.z / trans.localScale.z);
        }
        
        
        slot.transform.localScale = decreaceMovementScale;
        item.transform.localScale = itemScaleReverse;
        // With shadows on, the shadow takes the item's scale; otherwise it is deactivated.
        if (ConfigData.useShadows)
        {
            shadow.transform.localScale = item.transform.localScale;
        }
        else
        {
            shadow.gameObject.SetActive(false);
        }
        // The extra icon shows only for blueprints.
        if (ik.itemType == PlayerData.InventoryItemType.Blueprint) { icon.gameObject.SetActive(true); }
        else { icon.gameObject.SetActive(false); }
        slot.sprite = ControllerHelper.uiSpriteStorage.GetInventoryButtonSpriteBasedOnBlockUsageType(ik);
        item.sprite = ControllerHelper.genericStorage.GetSpriteForUI(ik);
        Functions.SetImageHSL(ik.itemType, ik.blockType, item);
        item.SetNativeSize();
        // A 16-pixel sprite with multiplier 3 ends 48 pixels wide.
        item.rectTransform.sizeDelta *= selectedBlockSizeMultiplier;
        if (ConfigData.useShadows)
        {
            shadow.sprite = item.sprite;
            shadow.SetNativeSize();
            shadow.rectTransform.sizeDelta = item.rectTransform.sizeDelta;
        }
        
        // The default amount of -1, and also 0, hide the label.
        if (amount < 1)
        {
            amountText.gameObject.SetActive(false);
        }
        else
        {
            amountText.gameObject.SetActive(true);
            amountText.text = amount.ToString();
        }
    }

    public void UpdateItem(Vector3 slotScale, Vector3 itemScale, PlayerData.InventoryKey ik, short amount = -1, bool useDefaultSlotSize = true)
    {
        int defSlotSizeInPix = useDefaultSlotSize ? BaseMenuUI.GetDefaultSizeOfSlotInPixels(Screen.height) : BaseMenuUI.GetSizeOfSlotInPixels(Screen.width, Screen.height);
        // This overload never reads the factor table, so it does not need the multiplier to be at
        // least 1 for indexing.
        int selectedBlockSizeMultiplier = defSlotSizeInPix / 32;
        slot.transform.localScale = slotScale;
        item.transform.localScale = itemScale;
        if (ConfigData.useShadows)
        {
            shadow.transform.localScale = item.transform.localScale;
        }
        if (ik.itemType == PlayerData.InventoryItemType.Blueprint) { icon.gameObject.SetActive(true); }
        else { icon.gameObject.SetActive(false); }
        // A None block type marks an empty slot. The slot sprite is still set, but the item and
        // shadow are disabled and the method returns before any item sprite is loaded, so the
        // disabled image keeps its previous sprite.
        bool isEmpty = ik.blockType == World.BlockType.None;
        slot.sprite = ControllerHelper.uiSpriteStorage.GetInventoryButtonSpriteBasedOnBlockUsageType(ik);
        item.enabled = !isEmpty;
        
        if (ConfigData.useShadows)
        {
            shadow.enabled = !isEmpty;
        }
        else
        {
            shadow.gameObject.SetActive(false);
        }

        if (isEmpty)
        {
            amountText.gameObject.SetActive(false);
            return;
        }

        if (amount < 1)
        {
            amountText.gameObject.SetActive(false);
        }
        else
        {
            amountText.gameObject.SetActive(true);
            amountText.text = amount.ToString();
        }
        item.sprite = ControllerHelper.genericStorage.GetSpriteForUI(ik);
        Functions.SetImageHSL(ik.itemType, ik.blockType, item);
        item.SetNativeSize();
        item.rectTransform.sizeDelta *= selectedBlockSizeMultiplier;
        if (ConfigData.useShadows)
        {
            shadow.sprite = item.sprite;
            shadow.SetNativeSize();
            shadow.rectTransform.sizeDelta = item.rectTransform.sizeDelta;
        }
    }

    public void CalculateScales(Transform parentTransform, Vector3 parentVisibleScale, out Vector3 slotScale, out Vector3 itemScale, bool useDefaultSlotSize = true)
    {
        int defSlotSizeInPix = useDefaultSlotSize ? BaseMenuUI.GetDefaultSizeOfSlotInPixels(Screen.height) : BaseMenuUI.GetSizeOfSlotInPixels(Screen.width, Screen.height);
        int selectedBlockSizeMultiplier = defSlotSizeInPix / 32;
        float menuScaleFactorsBasedOnSpriteMultiplier = BaseMenuUI.menuScaleFactorsBasedOnSpriteMultipliers[selectedBlockSizeMultiplier - 1];
        Vector3 decreaceMovementScale = new Vector3(menuScaleFactorsBasedOnSpriteMultiplier / parentVisibleScale.x, menuScaleFactorsBasedOnSpriteMultiplier / parentVisibleScale.y, menuScaleFactorsBasedOnSpriteMultiplier / parentVisibleScale.z);
        Vector3 itemScaleReverse = new Vector3(1 / decreaceMovementScale.x / parentVisibleScale.x, 1 / decreaceMovementScale.y / parentVisibleScale.y, 1 / decreaceMovementScale.z / parentVisibleScale.z);
        for (Transform trans = this.transform.parent; trans != null && trans != parentTransform; trans = trans.parent)
        {
            decreaceMovementScale = new Vector3(decreaceMovementScale.x / trans.localScale.x, decreaceMovementScale.y / trans.localScale.y, decreaceMovementScale.z / trans.localScale.z);
        }

        // Same formulas as the first UpdateItem, returned instead of applied so they can be
        // computed once and reused.
        slotScale = decreaceMovementScale;
        itemScale = itemScaleReverse;
    }
}
