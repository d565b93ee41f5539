/*
 * Drives a single material slot for one inventory key: an icon, an optional shadow, and a 'held /
 * required' progress label and bar. Setup has to be called first, because it looks up the child
 * components and stores the key and amount that every other method reads. After that,
 * UpdateProgress can be called again to refresh the display. RequirementMet and
 * GetPercentageCollected read the player's current count directly.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MaterialRequirementSlotUI : MonoBehaviour {
    static readonly string defaultProgressText = TextManager.GetText("{0} / {1}");
    
    Image itemImage;
    Image itemShadow;
    Progressbar progressBar;
    TextMeshProUGUI progressLabel;
    
    PlayerData.InventoryKey materialIk;
    int amountRequired;

    //------------------
    void FindOwnComponents()
    {
        itemImage = BaseMenuUI.FindComponent<Image>(transform, "ItemSprite");
        itemShadow = BaseMenuUI.FindComponent<Image>(transform, "ItemShadow");
        progressBar = BaseMenuUI.FindComponent<Progressbar>(transform, "Progress");
        progressLabel = BaseMenuUI.FindComponent<TextMeshProUGUI>(transform, "Progress/ProgressText");
    }

    //------------------
    public void Setup(PlayerData.InventoryKey materialIk, int amountRequired)
    {
        FindOwnComponents();
        this.materialIk = materialIk;
        this.amountRequired = amountRequired;

        if (ConfigData.useShadows == false)
        {
            itemShadow.gameObject.SetActive(false);
        }

        SetImages();
        UpdateProgress();
    }

    //-----------------
    void SetImages()
    {
        itemImage.sprite = ControllerHelper.genericStorage.GetSpriteForUI(materialIk, BlockDirection.None);
        Functions.SetImageHSL(materialIk.itemType, materialIk.blockType, itemImage);
        itemImage.SetNativeSize();

        if (ConfigData.useShadows == true)
        {
            itemShadow.sprite = itemImage.sprite;
            itemShadow.SetNativeSize();
        }
    }
    
    //----------------
    public void UpdateProgress()
    {
        var collection = StaticPlayer.playerData.GetCount(materialIk);

        progressLabel.text = string.Format(defaultProgressText, collection, amountRequired);

        // A zero count skips the division, so a requirement of 0 with nothing held yields 0 rather
        // than NaN. Counts above the requirement are not capped: 15 of 10 gives 1.5 and '15 / 10'.
        if (collection != 0)
        {
            progressBar.currentValue = collection / (float)amountRequired;
        }
        else
        {
            progressBar.currentValue = 0;
        }
    }

    //-------------------
    public bool RequirementMet()
    {
        // The none-block key never counts as met, even if its count would satisfy the amount.
        if (materialIk != PlayerData.InventoryKey.GetNoneBlockKey() && StaticPlayer.playerData.GetCount(materialIk) >= amountRequired)
            return true;
        return false;
    }

    //-------------------
    public float GetPercentageCollected()
    {
        // Returns 1 for the none key, for a zero requirement or for a met requirement. Otherwise
        // it returns the fraction held, e.g. 3 held of 10 gives 0.3.
        if (materialIk != PlayerData.InventoryKey.GetNoneBlockKey() && amountRequired != 0 && RequirementMet() == false)
            return StaticPlayer.playerData.GetCount(materialIk) / (float)amountRequired;
        return 1;
    }

    //------------------
    public PlayerData.InventoryKey GetIK()
    {
        return materialIk;
    }

    //------------------
    public short GetRequirementAmount()
    {
        // Narrowing cast: only amounts up to 32767 come through unchanged.
        return (short)amountRequired;
    }

    //-------------------
    public void OnPressed()
    {
        ShowOverUI.Show(transform.position, materialIk, TextManager.GetShardRarity(materialIk.blockType), string.Empty);
    }
}
