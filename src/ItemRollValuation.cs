/*
 * Rarity grades for a rolled item; END_OF_ENUM equals 4, the count.
 */
using UnityEngine;

public enum ItemRollValuation
{
    None,
    Common,
    Rare,
    UltraRare,
    END_OF_ENUM
}
