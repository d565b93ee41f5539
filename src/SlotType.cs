/*
 * Byte names for a slot's owner: inventory at 0 or storage at 1.
 */
using UnityEngine;

public enum SlotType : byte
{
    Inventory,
    Storage
}
