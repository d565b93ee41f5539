/*
 * Fills a grid with one entry per shard a blueprint requires. Each entry shows the block's icon,
 * an optional shadow and an 'x{amount}' label, and pressing it opens a tooltip with the shard's
 * rarity. UpdateInfo grows the grid by cloning the template element and hides spare children. It
 * then hands each needed child to UpdateChild, which reactivates and fills it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using TMPro;

public class MaterialRequirementGridUI : MonoBehaviour {

    static readonly string defaultProgressText = TextManager.GetText("x{0}");
    public GameObject clonableElement;

    //-------------------------
    public void UpdateInfo(Blueprints.Blueprint blueprint)
    {
        var glg = GetComponent<GridLayoutGroup>();
        var mats = blueprint.GetRequiredShards();

        // Children are reused across calls. With 2 existing and 4 required, two clones are added.
        // With 5 existing and 3 required, children 3 and 4 are hidden rather than destroyed.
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
            UpdateChild(glg.transform.GetChild(i).gameObject, mats[i].blockType, mats[i].requiredAmount);
        }
    }

    //---------------
    void UpdateChild(GameObject childObj, World.BlockType type, int amount)
    {
        // Reactivates a child that an earlier call with fewer requirements may have hidden.
        childObj.SetActive(true);

        var itemSprite = BaseMenuUI.FindComponent<Image>(childObj.transform, "ItemSprite");

        // Pairs the block type with its configured item type, so the sprite lookup, the colouring
        // and the tooltip all use the same key.
        PlayerData.InventoryKey ik = new PlayerData.InventoryKey(type, ConfigData.GetBlockTypeInventoryItemType(type));
        itemSprite.sprite = ControllerHelper.genericStorage.GetSpriteForUI(ik, BlockDirection.None);

        Functions.SetImageHSL(ik.itemType, type, itemSprite);
        itemSprite.SetNativeSize();

        var itemShadow = BaseMenuUI.FindComponent<Image>(childObj.transform, "ItemShadow");

        if (ConfigData.useShadows == true)
        {
            itemShadow.gameObject.SetActive(true);
            itemShadow.sprite = itemSprite.sprite;
            itemShadow.SetNativeSize();
        }
        else
        {
            itemShadow.gameObject.SetActive(false);
        }

        //amount
        var amountField = BaseMenuUI.FindComponent<TextMeshProUGUI>(childObj.transform, "ProgressText");
        amountField.text = string.Format(defaultProgressText, amount);

        //setup explanation panel
        var tooltipButton = childObj.GetComponent<Button>();
        // Children are reused, so old listeners are cleared first; otherwise one press would open
        // a tooltip for every shard this child showed in earlier updates.
        tooltipButton.onClick.RemoveAllListeners();
        tooltipButton.onClick.AddListener(() =>
        {
            OnPressed(tooltipButton.transform.position, ik);
        });
    }

    //------------------------------------
    public void OnPressed(Vector3 pos, PlayerData.InventoryKey ik)
    {
        ShowOverUI.Show(pos, ik, TextManager.GetShardRarity(ik.blockType), string.Empty);
    }
}
