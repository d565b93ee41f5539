/*
 * Holds the sprite sets the UI draws from and turns game values into the right sprite, colour or
 * material, mostly by using an enum value or a flag as an index into an inspector-filled array.
 * The enums here fix the order those arrays must have. Expression sprites are found by name suffix
 * and cached per locked state in two dictionaries. Flags are matched by the three-digit code at
 * the end of their names, which GetCountryCodesAndFullFlags, GetCountryName and FlagComparison
 * build on in turn. Lookups without a bounds check throw when an index is past the end, while the
 * rarity, quest, tag and achievement lookups fall back to null, white or the empty slot instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISpriteStorage : MonoBehaviour
{
    /// <summary>
    /// Searched by name suffix in GetExpression, body sprites before face sprites.
    /// </summary>
    public Sprite[] bodyExpressions;
    public Sprite[] faceExpressions;
    public Sprite smallHudButton;
    public Sprite chatSmallHudButton;
    public Sprite expressionsSmallHudButton;
    public Sprite buyMoreSlots;
    public Sprite[] inventorySlotBGs;
    public Sprite[] usageSymbols;
    public Sprite[] toolSprites;
    public Sprite[] toggleSprites;
    public Sprite[] onlineToggleSprites;
    public Sprite[] scrollElementsBGBeigeAndBrown;
    public Sprite[] genericButtonSprites;
    /// <summary>
    /// Each name must end in a three-digit code, which GetFullFlag, GetCountryCodesAndFullFlags and
    /// the country helpers rely on.
    /// </summary>
    public Sprite[] fullFlags;
    public Sprite[] arrowSprites;
    public Sprite[] achievementSprites;
    public Sprite[] achievementIcons;
    public Sprite[] miscSprites;

    public Material spriteHSVMaterial;

    // Indexed by ItemRollValuation
    public Sprite[] itemRaritySlots;
    public Sprite[] itemRarityBadges;
    public Color[] itemRarityColors;

    public Sprite[] dailyQuestSprites;          // indexed by DailyQuestIcon
    public QuestWaveRibbonSprites[] questWaveRibbonSprites; // indexed by quest wave
    public Sprite[] worldTagSprites;            // indexed by WorldTag
    public Sprite[] customItemSprites;          // named after the block type they stand for

    public Image[] storeImages;

    /// <summary>
    /// Results of GetExpression, one dictionary for normal and one for locked sprites, so each
    /// expression is searched for by name only once per state; a failed search is stored as null
    /// too.
    /// </summary>
    Dictionary<AnimationNames, Sprite> normalExpressionCacheDict = new Dictionary<AnimationNames, Sprite>();
    Dictionary<AnimationNames, Sprite> lockedExpressionCacheDict = new Dictionary<AnimationNames, Sprite>();

    /// <summary>
    /// Indexes into inventorySlotBGs. Several names share a value: Empty and Block are 0, and
    /// Weapon and TradeError are 2. Counting resumes from there, so Wearable is 3, Throwable 4,
    /// Consumable 5, TradeConfirmation 6 and BlockBackground 7, which means the array needs eight
    /// entries.
    /// </summary>
    public enum SlotSprites
    {
        Empty = 0, Block = 0,
        Seed,
        Weapon, TradeError = 2,
        Wearable,
        Throwable,
        Consumable,
        TradeConfirmation,
        BlockBackground
    }

    /// <summary>
    /// Indexes into arrowSprites, so its order must match that array.
    /// </summary>
    public enum ArrowSprites
    {
        ArrowWhite = 0,
        ArrowActiveOrange
    }

    /// <summary>
    /// Indexes into achievementSprites, so its order must match that array.
    /// </summary>
    public enum AchievementSprite
    {
        StarEmpty = 0,
        StarGold,
        RewardIconVIP,
        RewardIconXP,
        RewardIconItem,
        RewardIconGem,
    }

    /// <summary>
    /// Indexes into miscSprites; Available and Unavailable are other names for the trade icons,
    /// values 1 and 2, not extra entries.
    /// </summary>
    public enum MiscSprites
    {
        ScaleIcon = 0,
        TradeIconConfirmed,
        TradeIconError,
        ItemDarkBG,
        ItemDarkBGRed,
        LifeSkullEmpty,
        LifeSkullFilled,
        ExitIcon,
        green_header_slider,
        red_header_slider,
        Available = TradeIconConfirmed,
        Unavailable = TradeIconError
    }

    /// <summary>
    /// Indexes into genericButtonSprites; the ten named values 0 to 9 are the real entries, and the
    /// names after them reuse those values.
    /// </summary>
    public enum ButtonSprites
    {
        BasicButton = 0,
        AcceptButton,       //bg
        DeclineButton,      //bg
        InactiveButton,     //bg
        OrangeButtonFloat,
        InactiveButtonFloat,
        NegativeButtonFloat,
        GreenButton,
        BlueButton,
        PinkButton,
        // Names other screens use for the same sprites.
        Normal = AcceptButton,
        Standard_Normal = AcceptButton,
        Lock = InactiveButton,
        GREY = InactiveButton,
        Standard_Disabled = InactiveButton,
        ReadyndDisabledGrayButton = InactiveButton,
        YELLOW = OrangeButtonFloat,
        SmallLightBlueButton = BlueButton
    }

    /// <summary>
    /// Indexes into dailyQuestSprites through GetDailyQuestSprite.
    /// </summary>
    public enum DailyQuestIcon
    {
        Default = 0
    }

    /// <summary>
    /// Left, middle and right pieces for one quest wave's ribbon, kept together so
    /// GetQuestWaveRibbonSprites can hand out a whole set.
    /// </summary>
    [Serializable]
    public class QuestWaveRibbonSprites
    {
        public Sprite ribbonLeft;
        public Sprite ribbonMiddle;
        public Sprite ribbonRight;
    }

    /// <summary>
    /// Indexes into storeImages, which holds Image components rather than sprites.
    /// </summary>
    public enum StoreSprites
    {
        Gem = 0,
        VIP_BRONZE,
        VIP_SILVER,
        VIP_GOLD,
        VIP_RUBY,
        VIP_DIAMOND,
        DailyBonus
    }

    /// <summary>
    /// Picks the cache for the requested lock state and fills it on a miss by searching the sprite
    /// arrays for a name ending in a string built from the expression, then returns the cached
    /// value.
    /// </summary>
    public Sprite GetExpression(AnimationNames expression, bool isLocked = false)
    {
        Dictionary<AnimationNames, Sprite> spriteDict = normalExpressionCacheDict;
        string lockStr = string.Empty;

        if (isLocked)
        {
            spriteDict = lockedExpressionCacheDict;
            lockStr = "locked_";
        }

        if (!spriteDict.ContainsKey(expression))
        {
            // The enum name is lowercased before "face" is removed, so a value named FaceWave
            // would search for names ending in "wave", or "locked_wave" when locked.
            string searchString = lockStr + expression.ToString().ToLower().Replace("face", string.Empty);

            // Body sprites are searched first, so when both arrays have a match the body sprite
            // wins; within an array the first match in array order is taken.
            Sprite result = Array.Find(bodyExpressions, element => element.name.EndsWith(searchString));
            
            if (result == null)
            {
                result = Array.Find(faceExpressions, element => element.name.EndsWith(searchString));
            }

            // Stored even when null, so a missing sprite is logged only on the first request and
            // every later call returns null without searching again.
            spriteDict[expression] = result;

            if (result == null)
            {
                Debug.LogError("not found: "+searchString);
            }
        }

        return spriteDict[expression];
    }

    /// <summary>
    /// Slot background at index 0, shared by Empty and Block; GetItemRaritySlot also falls back to
    /// it.
    /// </summary>
    public Sprite GetEmptySlotGraphic()
    {
        return inventorySlotBGs[(int)SlotSprites.Empty];
    }

    /// <summary>
    /// Picks index 6 for a confirmed trade and index 2, the entry shared with Weapon, otherwise.
    /// </summary>
    public Sprite GetTradeStatusSlotSprite(bool confirmed)
    {
        if (confirmed)
        {
            return inventorySlotBGs[(int)SlotSprites.TradeConfirmation];
        }
        else
        {
            return inventorySlotBGs[(int)SlotSprites.TradeError];
        }
    }

    /// <summary>
    /// Maps the item type to a slot background; front and water blocks share the block slot, and
    /// any type not listed here gives null.
    /// </summary>
    public Sprite GetInventoryButtonSpriteBasedOnBlockUsageType(PlayerData.InventoryKey ik)
    {
        Sprite result = null;

        if (ik.itemType == PlayerData.InventoryItemType.BlockFront 
            || ik.itemType == PlayerData.InventoryItemType.BlockWater
            )
        {
            result = inventorySlotBGs[(int)SlotSprites.Block];
        }
        else if (ik.itemType == PlayerData.InventoryItemType.Seed)
        {
            result = inventorySlotBGs[(int)SlotSprites.Seed];
        }
        else if (ik.itemType == PlayerData.InventoryItemType.Weapon)
        {
            result = inventorySlotBGs[(int)SlotSprites.Weapon];
        }
        else if (ik.itemType == PlayerData.InventoryItemType.WearableItem)
        {

            result = inventorySlotBGs[(int)SlotSprites.Wearable];
        }
        else if (ik.itemType == PlayerData.InventoryItemType.Throwable)
        {

            result = inventorySlotBGs[(int)SlotSprites.Throwable];
        }
        else if (ik.itemType == PlayerData.InventoryItemType.Consumable)
        {

            result = inventorySlotBGs[(int)SlotSprites.Consumable];
        }
        else if (ik.itemType == PlayerData.InventoryItemType.BlockBackground)
        {

            result = inventorySlotBGs[(int)SlotSprites.BlockBackground];
        }

        return result;
    }

    /// <summary>
    /// usageSymbols is read as pairs, the even index when not in use and the odd one when in use: 0
    /// and 1 for weapons, 2 and 3 for wearables. Every other item type gets null.
    /// </summary>
    public Sprite GetInventoryUsageSymbol(PlayerData.InventoryKey ik, bool isWearingOrOn)
    {
        Sprite result = null;

        if (ik.itemType == PlayerData.InventoryItemType.Weapon)
        {
            if (isWearingOrOn)
            {
                result = usageSymbols[1];
            }
            else
            {
                result = usageSymbols[0];
            }
        }
        else if (ik.itemType == PlayerData.InventoryItemType.WearableItem)
        {
            if (isWearingOrOn)
            {
                result = usageSymbols[3];
            }
            else
            {
                result = usageSymbols[2];
            }
        }

        return result;

    }

    /// <summary>
    /// Hands take entry 0 and the wrench entry 1; other tools return null.
    /// </summary>
    public Sprite GetToolSlotIcon(WorldController.SelectedTool tool)
    {
        Sprite result = null;

        if (tool == WorldController.SelectedTool.ToolHands)
        {
            result = toolSprites[0];
        }
        else if (tool == WorldController.SelectedTool.ToolWrench)
        {
            result = toolSprites[1];
        }

        return result;
    }

    /// <summary>
    /// Index 1 stands for true and 0 for false; the online toggle below keeps the same order.
    /// </summary>
    public Sprite GetToggleIcon(bool isTrue)
    {
        return toggleSprites[isTrue ? 1 : 0];
    }

    public Sprite GetOnlineToggleIcon(bool isTrue)
    {
        return onlineToggleSprites[isTrue ? 1 : 0];
    }

    /// <summary>
    /// The array holds beige at 0 and brown at 1.
    /// </summary>
    public Sprite GetScrollElementsBG(bool wantBeige)
    {
        return scrollElementsBGBeigeAndBrown[wantBeige ? 0 : 1];
    }

    /// <summary>
    /// Casts the enum straight to an index, so an alias gives the same sprite as the value it
    /// equals, e.g. GREY and Lock both read entry 3.
    /// </summary>
    public Sprite GetGenericButtonSprite(UISpriteStorage.ButtonSprites buttonType)
    {
        return genericButtonSprites[(int)buttonType];
    }

    /// <summary>
    /// Pads the code to three digits, so 76 searches for "076", and returns the first flag whose
    /// name ends with it, or null when none does.
    /// </summary>
    public Sprite GetFullFlag(short iso3166_1Code)
    {
        string searchString = iso3166_1Code.ToString("D3");

        Sprite result = Array.Find(fullFlags, element => element.name.EndsWith(searchString));
        return result;

    }

    /// <summary>
    /// Builds a fresh map from code to flag on each call by parsing the last three characters of
    /// each flag name. A name not ending in three digits makes Int16.Parse throw, and when two
    /// names end in the same digits the later one wins.
    /// </summary>
    public Dictionary<short,Sprite> GetCountryCodesAndFullFlags()
    {
        Dictionary<short,Sprite> result = new Dictionary<short, Sprite>();

        for (int i = 0; i < fullFlags.Length; i++)
        {
            string tempStr = fullFlags[i].name;
            tempStr = tempStr.Substring(tempStr.Length-3);

            short x = Int16.Parse(tempStr);

            result[x] = fullFlags[i];
        }

        return result;
    }

    /// <summary>
    /// Rebuilds the code map, then takes the text between the first and second underscore of the
    /// flag's name, so a name like "a_B_001" gives "B". An unknown code or a name with no
    /// underscore gives an empty string.
    /// </summary>
    public string GetCountryName(short countryCode)
    {
        Dictionary<short,Sprite> tempDict = GetCountryCodesAndFullFlags();

        if (tempDict.ContainsKey(countryCode))
        {
            string tempStr = tempDict[countryCode].name;
            string[] tempStrArr = tempStr.Split( new Char [] {  '_' } );

            if (tempStrArr.Length > 1)
            {
                return tempStrArr[1];
            }

        }

        return string.Empty;
    }

    /// <summary>
    /// Comparison for sorting code and flag pairs, read through the shared ControllerHelper
    /// instance; it returns 0 for every pair when that is null. Codes in the list compare greater
    /// than codes outside it, and between two listed codes the one listed first compares greater:
    /// for lhs 840 and rhs 2 the loop reaches 2 first and returns -1. Unlisted pairs are ordered by
    /// country name in reverse, since rhs is compared to lhs.
    /// </summary>
    public static int FlagComparison(KeyValuePair<short,Sprite> lhs, KeyValuePair<short,Sprite> rhs)
    {
        UISpriteStorage uiSpriteStorage = ControllerHelper.uiSpriteStorage;
        
        short[] specialCountries = new short[] {999, //hacked all
                                                2,
                                                840,
                                                826,
                                                124,
                                                276,
                                                250,
                                                410,
                                                392,
                                                76,
                                                458,
                                                246,
                                                608,
                                                360,
                                                702,
                                                792,
                                                36,
                                                752,
                                                578,
                                                233,
                                                440,
                                                724,
                                                380,
                                                356,
                                                682,
                                                156,
                                                643,
                                               };

        if (uiSpriteStorage != null)
        {
            for (int i = 0; i < specialCountries.Length; i++)
            {
                if (lhs.Key == specialCountries[i])
                {
                    return 1;
                }

                if (rhs.Key == specialCountries[i])
                {
                    return -1;
                }
            }
            return uiSpriteStorage.GetCountryName(rhs.Key).CompareTo(uiSpriteStorage.GetCountryName(lhs.Key));
        }

        return 0;
    }
    
    public Sprite GetArrowSprite(UISpriteStorage.ArrowSprites sprite)
    {
        return arrowSprites[(int)sprite];
    }

    public Sprite GetAchievementSprite(UISpriteStorage.AchievementSprite sprite)
    {
        return achievementSprites[(int)sprite];
    }

    /// <summary>
    /// Achievement values are offset by one, so value 1 reads entry 0; value 0, negatives and
    /// values past the array's end give null.
    /// </summary>
    public Sprite GetAchievementIcon(PlayerData.Achievement achievement)
    {
        if (achievementIcons != null) {
            int index = (int)achievement - 1;
            if (index >= 0 && index < achievementIcons.Length) {
                return achievementIcons[index];
            }
        }
        
        return null;
    }


    public Sprite GetMiscSprite(UISpriteStorage.MiscSprites sprite)
    {
        return miscSprites[(int)sprite];
    }

    public Image GetStoreImages(UISpriteStorage.StoreSprites sprite)
    {
        return storeImages[(int)sprite];
    }

    /// <summary>
    /// Returns the sprite at the rarity's index, or the empty slot graphic when the array is
    /// missing, too short or has no sprite there.
    /// </summary>
    public Sprite GetItemRaritySlot(ItemRollValuation rarity)
    {
        if (itemRaritySlots != null && (int)rarity < itemRaritySlots.Length && itemRaritySlots[(int)rarity] != null)
        {
            return itemRaritySlots[(int)rarity];
        }

        return GetEmptySlotGraphic();
    }

    // Common items have no badge
    public Sprite GetItemRarityBadge(ItemRollValuation rarity)
    {
        // Only out-of-range rarities are caught here; an in-range entry left empty in the
        // inspector is returned as null.
        if (itemRarityBadges != null && (int)rarity < itemRarityBadges.Length)
        {
            return itemRarityBadges[(int)rarity];
        }

        return null;
    }

    /// <summary>
    /// Rarities past the end of the array, or a missing array, give white.
    /// </summary>
    public Color GetItemRarityColor(ItemRollValuation rarity)
    {
        if (itemRarityColors != null && (int)rarity < itemRarityColors.Length)
        {
            return itemRarityColors[(int)rarity];
        }

        return Color.white;
    }

    // Rare and ultra rare slots are tinted through the HSV material, the others are drawn plainly
    public Material GetItemRaritySlotMaterial(ItemRollValuation rarity)
    {
        if (rarity == ItemRollValuation.Rare || rarity == ItemRollValuation.UltraRare)
        {
            return spriteHSVMaterial;
        }

        return null;
    }

    /// <summary>
    /// Gives fixed colours from Functions.HSLToColor for the same two rarities that
    /// GetItemRaritySlotMaterial gives the HSV material; every other rarity gets white.
    /// </summary>
    public Color GetItemRarityHSLColor(ItemRollValuation rarity)
    {
        if (rarity == ItemRollValuation.Rare)
        {
            return Functions.HSLToColor(-160, 35, 0);
        }
        else if (rarity == ItemRollValuation.UltraRare)
        {
            return Functions.HSLToColor(96, 0, 0);
        }

        return Color.white;
    }

    /// <summary>
    /// Null when the icon has no entry or the array is missing.
    /// </summary>
    public Sprite GetDailyQuestSprite(UISpriteStorage.DailyQuestIcon icon)
    {
        if (dailyQuestSprites != null && (int)icon < dailyQuestSprites.Length)
        {
            return dailyQuestSprites[(int)icon];
        }

        return null;
    }

    /// <summary>
    /// Unlike the enum-indexed lookups this takes a plain int, so it also rejects negative waves.
    /// </summary>
    public QuestWaveRibbonSprites GetQuestWaveRibbonSprites(int wave)
    {
        if (questWaveRibbonSprites != null && wave >= 0 && wave < questWaveRibbonSprites.Length)
        {
            return questWaveRibbonSprites[wave];
        }

        return null;
    }

    /// <summary>
    /// Null when the tag's index is past the array's end or the array is missing.
    /// </summary>
    public Sprite GetTagSprite(WorldTag worldTag)
    {
        if (worldTagSprites != null && (int)worldTag < worldTagSprites.Length)
        {
            return worldTagSprites[(int)worldTag];
        }

        return null;
    }

    // A hand-made UI sprite for the item when there is one, else its usual UI sprite
    public Sprite GetCustomItemSpriteForUI(PlayerData.InventoryKey inventoryKey)
    {
        // The block type's name must equal the sprite's name exactly; null entries in the array
        // are skipped.
        string searchString = inventoryKey.blockType.ToString();

        Sprite result = customItemSprites != null ? Array.Find(customItemSprites, element => element != null && element.name == searchString) : null;

        if (result == null)
        {
            result = ControllerHelper.genericStorage.GetSpriteForUI(inventoryKey);
        }

        return result;
    }
}
