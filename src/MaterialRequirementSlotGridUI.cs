/*
 * Lays out a horizontal row of item slots for a familiar food's requirements. Each slot has an
 * icon, an optional shadow, a slot background and a progress bar comparing the player's held count
 * with the required amount. DoInitialResize has to run first: it stores the slot scale, the item
 * scale and the block size multiplier, then formats the template element and hides it, so later
 * clones start from that state. UpdateInfo then reuses, adds or hides children and passes each to
 * UpdateChild, whose press handler opens a tooltip showing the item's complexity.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using TMPro;

public class MaterialRequirementSlotGridUI : MonoBehaviour {

    static readonly string defaultProgressText = TextManager.GetText("{0} / {1}");
    public GameObject clonableElement;

    Vector3 slotScale;
    Vector3 itemScale;

    int blockSizeMultiplier;

    //-------------------------
    public void UpdateInfo(FamiliarFoodDatas.FamiliarFoodData food)
    {
        var glg = GetComponent<HorizontalLayoutGroup>();
        var mats = food.GetItemRequirements();

        if (glg.transform.childCount < mats.Count)
        {
            for (int i = glg.transform.childCount; i < mats.Count; i++)
            {
                GameObject newObj = Instantiate(clonableElement);
                newObj.transform.SetParent(glg.transform, false);
            }
        }
        else if (mats.Count < glg.transform.childCount)
        {
            for (int i = mats.Count; i < glg.transform.childCount; i++)
            {
                glg.transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < mats.Count; i++)
        {
            UpdateChild(glg.transform.GetChild(i).gameObject, mats[i].itemType, mats[i].requiredAmount);
        }
    }

    //---------------
    void UpdateChild(GameObject childObj, PlayerData.InventoryKey ik, int amount)
    {
        childObj.SetActive(true);

        var itemSprite = BaseMenuUI.FindComponent<Image>(childObj.transform, "SlotGroup/ItemSprite");
        var itemSlot = BaseMenuUI.FindComponent<Image>(childObj.transform, "SlotGroup");

        itemSprite.transform.localScale = itemScale;

        itemSprite.sprite = ControllerHelper.genericStorage.GetSpriteForUI(ik, BlockDirection.None);

        Functions.SetImageHSL(ik.itemType, ik.blockType, itemSprite);
        itemSprite.SetNativeSize();

        // Native size is multiplied by the block size multiplier set in DoInitialResize; before
        // that call the multiplier is zero and the icon collapses to no size.
        itemSprite.rectTransform.sizeDelta *= blockSizeMultiplier;

        var itemShadow = BaseMenuUI.FindComponent<Image>(childObj.transform, "SlotGroup/ItemShadow");

        itemSlot.transform.localScale = slotScale;
        itemSlot.sprite = ControllerHelper.uiSpriteStorage.GetInventoryButtonSpriteBasedOnBlockUsageType(ik);

        if (ConfigData.useShadows == true)
        {
            itemShadow.gameObject.SetActive(true);
            itemShadow.transform.localScale = itemSprite.transform.localScale;

            itemShadow.sprite = itemSprite.sprite;
            itemShadow.SetNativeSize();
            itemShadow.rectTransform.sizeDelta = itemSprite.rectTransform.sizeDelta;
        }
        else
        {
            itemShadow.gameObject.SetActive(false);
        }

        //amount
        var progressLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(childObj.transform, "Progress/ProgressText");
        // The held count is capped at the requirement, so holding 15 of 10 shows '10 / 10' and a
        // full bar.
        int collection = StaticPlayer.playerData.GetCount(ik);

        if (collection > amount)
            collection = amount;

        progressLabel.text = string.Format(defaultProgressText, collection, amount);

        var progressBar = BaseMenuUI.FindComponent<Progressbar>(childObj.transform, "Progress");
        progressBar.SetProgress(collection / (float)amount);

        // The offset is a third of the slot's scaled height times the global scale. A 96-high slot
        // at scale 1 with a global scale of 1 gives 32, which puts the bar at y -32 and the slot
        // at the bar's height plus about 10.7.
        float progressbarOffset = itemSlot.rectTransform.sizeDelta.y * itemSlot.rectTransform.localScale.y / 3 * BaseMenuUI.globalScaleFactor;
        progressBar.transform.localPosition = new Vector2(0, -progressbarOffset);

        itemSlot.rectTransform.localPosition = new Vector2(0, progressBar.GetComponent<RectTransform>().sizeDelta.y + progressbarOffset/3);

        //setup explanation panel
        var tooltipButton = childObj.GetComponent<Button>();
        tooltipButton.onClick.RemoveAllListeners();
        tooltipButton.onClick.AddListener(() =>
        {
            // The lambda captures progressbarOffset, so the tooltip appears raised by the same
            // amount the bar was lowered.
            OnPressed(tooltipButton.transform.position + new Vector3(0, progressbarOffset, 0), ik);
        });
    }

    //------------------------------------
    public void OnPressed(Vector3 pos, PlayerData.InventoryKey ik)
    {
        ShowOverUI.Show(pos, ik, "Cmpl: " + ConfigData.GetBlockComplexity(ik.blockType), string.Empty);
    }

    //------------------------------------
    public void DoInitialResize(int blockSizeWithThisResolution, Vector3 parentVisibleScale, RectTransform parentTransform)
    {
        // Integer division by 32: a size of 64 gives multiplier 2 and scale table index 1. The
        // size must be at least 32 so the index stays non-negative.
        blockSizeMultiplier = blockSizeWithThisResolution / 32;

        float scaleFactor = BaseMenuUI.menuScaleFactorsBasedOnSpriteMultipliers[blockSizeMultiplier - 1];
        Vector3 sFactor = new Vector3(scaleFactor / parentVisibleScale.x, scaleFactor / parentVisibleScale.y, scaleFactor / parentVisibleScale.z);
        // This works out to 1 / scaleFactor on each axis, so a scale factor of 2 gives the item
        // icon a scale of 0.5. It is computed before the ancestor loop, so intermediate scales
        // affect only the slot scale.
        Vector3 sNegFactor = new Vector3(1 / sFactor.x / parentVisibleScale.x, 1 / sFactor.y / parentVisibleScale.y, 1 / sFactor.z / parentVisibleScale.z);
        // Divides out the local scale of every ancestor from this object's parent up to, but not
        // including, parentTransform.
        for (Transform trans = transform.parent; trans != null && trans != parentTransform; trans = trans.parent)
        {
            sFactor = new Vector3(sFactor.x / trans.localScale.x, sFactor.y / trans.localScale.y, sFactor.z / trans.localScale.z);
        }
        slotScale = sFactor;
        itemScale = sNegFactor;

        // A placeholder soil block with amount 1 formats the template once. Hiding the template
        // afterwards keeps it out of the row, while clones still copy its child scales.
        UpdateChild(clonableElement, new PlayerData.InventoryKey(World.BlockType.SoilBlock, PlayerData.InventoryItemType.Block), 1);

        clonableElement.SetActive(false);
    }
}
