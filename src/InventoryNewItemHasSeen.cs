using UnityEngine;

/// <summary>
/// Callback shape carrying the inventory key of a new item that has been seen.
/// </summary>
public delegate void InventoryNewItemHasSeen(PlayerData.InventoryKey ik);
