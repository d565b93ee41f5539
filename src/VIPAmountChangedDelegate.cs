using UnityEngine;

/// <summary>
/// Callback shape carrying the ID of a player whose VIP amount changed.
/// </summary>
public delegate void VIPAmountChangedDelegate(string playerId);
