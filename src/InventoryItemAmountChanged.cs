using UnityEngine;

/// <summary>
/// Callback shape for a changed item count, giving both the new short amount and the int
/// difference.
/// </summary>
public delegate void InventoryItemAmountChanged(PlayerData.InventoryKey ik, short newAmount, int difference);
