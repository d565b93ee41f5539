using UnityEngine;

/// <summary>
/// Callback shape carrying the inventory key of an item added to or removed from inventory.
/// </summary>
public delegate void InventoryItemAddedOrRemoved(PlayerData.InventoryKey ik);
