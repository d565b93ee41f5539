/*
 * Rarity grades for a rolled item; END_OF_ENUM equals 6, the count.
 */
using UnityEngine;

public enum ItemRollValuation
{
    None,
    Common,
    Rare,
    UltraRare,
    Uncommon,
    Legendary,
    END_OF_ENUM
}
