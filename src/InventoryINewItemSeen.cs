using UnityEngine;

/// <summary>
/// Callback shape carrying the inventory key of an item that is new.
/// </summary>
public delegate void InventoryINewItemSeen(PlayerData.InventoryKey ik);
