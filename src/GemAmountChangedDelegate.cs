/*
 * Callback shape notified with a player's new gem total after it changes.
 */
using UnityEngine;

public delegate void GemAmountChangedDelegate(int newGemAmount);
