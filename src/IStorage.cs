/*
 * Contract for a storage container of inventory items addressed by zero-based slot. It reports
 * capacity and item count, and per slot the item key and an Int16 amount, so at most 32767.
 */
using UnityEngine;
using System;

public interface IStorage
{
    bool GetIsSomethingIn();
    Int32 GetMaxNumberOfItems();
    Int32 GetNumberOfItems();
    PlayerData.InventoryKey GetInventoryKeyOfSlot(Int32 zeroBasedSlotNumber);
    Int16 GetInventoryAmountOfSlot(Int32 zeroBasedSlotNumber);
    PlayerData.InventoryItemType[] GetProhibitedItemTypes();
    /// <summary>
    /// Prohibited item types and this per-key check both exist, so filtering can be done either
    /// way.
    /// </summary>
    Boolean IsAllowedToStoreItem(PlayerData.InventoryKey ik);
    /// <summary>
    /// Adding takes an item key, while adjusting and removing take a slot index.
    /// </summary>
    void AddItemToStorage(PlayerData.InventoryKey item, Int16 amount);
    void AdjustAmountInStorage(int zeroBasedSlotNumber, Int16 newAmount);
    void RemoveItemFromStorage(Int32 zeroBasedSlotNumber);
}
