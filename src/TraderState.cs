using UnityEngine;

/// <summary>
/// Byte stages of one trader in a trade, starting at 0 with the trade started, then items locked,
/// then confirmed.
/// </summary>
public enum TraderState : byte
{
    TradeStarted = 0,
    ItemsLocked,
    Confirmed
}
