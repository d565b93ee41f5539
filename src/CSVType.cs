/*
 * Names each CSV data table the game loads, from block definitions to facial expressions, stored
 * as a byte.
 */
using UnityEngine;


public enum CSVType : byte
{
    Blocks,
    CommonValues,
    DefaultsForBlocks,
    IapItems,
    ItemPacks,
    DailyBonuses,
    ProfanityFilter,
    InventorySpace,
    LocalizationGeneric,
    LocalizationItems,
    FacialExpressions,
    Blueprints,
    Familiars,
    FamiliarFoods,
    QuestGivers,
    DailyQuests
}
